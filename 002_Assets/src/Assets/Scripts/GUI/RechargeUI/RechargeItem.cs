/*
 * Shows one purchasable recharge pack and starts the purchase when it is clicked. Setting
 * RechargeId loads the pack's NewRechargeData, reusing the cached record while the id matches, and
 * fills the title, price and image. It then calls RefreshItem, which picks the badge and bonus
 * text from the paid ids, the time-limited offer flag, HasReward and VIP level. ItemOnClick sends
 * a pay-start request. On a success code, PayStartFinish passes the returned order id and callback
 * to the native payment SDK, and on iPhone also starts an in-app purchase.
 */
using UnityEngine;
using SimpleJson;

public class RechargeItem : MonoBehaviour {
	public GameObject cutIcon;
	public UILabel itemTitleLabel;
	public UISprite itemIconSprite;
	public UILabel moneyNumberLabel;
	public UILabel rewardPrompt;
	public GameObject doubleIcon;
	public GameObject limitTimeIcon;
	public GameObject firstPayIcon;
	
	private int rechargeId;
	private bool hasReward;
	private NewRechargeData rechargeData;
	
	/// <summary>
	/// All three badges are hidden first so at most one is visible; LabelIcon.None leaves all of
	/// them hidden.
	/// </summary>
	public void SetLabelIcon(LabelIcon icon)
	{
		doubleIcon.SetActive(false);
		limitTimeIcon.SetActive(false);
		firstPayIcon.SetActive(false);
		if(icon == LabelIcon.Double)
		{
			doubleIcon.SetActive(true);
		}
		else if(icon == LabelIcon.LimitTime)
		{
			limitTimeIcon.SetActive(true);
		}
		else if(icon == LabelIcon.FirstPay)
		{
			firstPayIcon.SetActive(true);
		}
	}
	
	public int RechargeId
	{
		get
		{
			return rechargeId;
		}
		set
		{
			rechargeId = value;
			// Reloads only when nothing is cached or the cached record belongs to a different id.
			if(rechargeData == null || rechargeData.ID != rechargeId)
			{
				rechargeData = DataManager.GetNewRechargeData(rechargeId);
			}
			if(rechargeData != null)
			{
				// The pack number is placed before the localized currency name.
				itemTitleLabel.text = string.Format("{1}{0}", LocalizationTool.GetText("resource_name_9999"),rechargeData.Number.ToString());
				RefreshItem();
				moneyNumberLabel.text = rechargeData.PriceName;
				itemIconSprite.spriteName = rechargeData.Image;
				itemIconSprite.MakePixelPerfect();
			}
		}
	}
	
	/// <summary>
	/// Needs rechargeData loaded, which the RechargeId setter does before calling this. Priority
	/// runs: time-limited bonus, then first-pay bonus, then HasReward, then VIP bonus. A pack
	/// already in PaidIds, with no reward and VIP 0, shows no prompt.
	/// </summary>
	public void RefreshItem()
	{
		if(Player.HasRechargeLimitTimeReward && !Player.PaidIds.Contains(rechargeId))
		{
			SetLabelIcon(LabelIcon.LimitTime);
			rewardPrompt.gameObject.SetActive(true);
			rewardPrompt.text = string.Format(LocalizationTool.GetText("reward_yuan_bao"), rechargeData.LimitTimeReward.ToString());
			return;
		}
		else if (!Player.PaidIds.Contains(rechargeId))
		{
			SetLabelIcon(LabelIcon.FirstPay);
			rewardPrompt.gameObject.SetActive(true);
			rewardPrompt.text = string.Format(LocalizationTool.GetText("reward_yuan_bao"), rechargeData.OverTimeReward.ToString());
			return;
		}
		else if(HasReward == true)
		{
			SetLabelIcon(LabelIcon.Double);
			rewardPrompt.gameObject.SetActive(true);
			rewardPrompt.text = string.Format(LocalizationTool.GetText("reward_yuan_bao"), rechargeData.Reward.ToString());
		}
		else if(Player.Vip > 0)
		{
			SetLabelIcon(LabelIcon.None);
			rewardPrompt.gameObject.SetActive(true);
			// The VIP bonus is Number times WC_PAY_EXTRA_YB times Vip, divided by 100. For
			// example, Number 60 with a constant of 10 and Vip 3 gives 1800 / 100 = 18.
			rewardPrompt.text = string.Format(LocalizationTool.GetText("reward_yuan_bao"), rechargeData.Number * Constant.WC_PAY_EXTRA_YB * Player.Vip / 100);
		}else
		{
			SetLabelIcon(LabelIcon.None);
			rewardPrompt.gameObject.SetActive(false);
		}
	}
	
	public bool HasReward
	{
		get
		{
			return hasReward;
		}
		set
		{
			hasReward = value;
			// Until a RechargeId is set, the flag is only stored and the display is left alone.
			if(rechargeId != 0)
			{
				if(hasReward == true)
				{
					if(rechargeData == null || rechargeData.ID != rechargeId)
					{
						rechargeData = DataManager.GetNewRechargeData(rechargeId);
					}
					doubleIcon.gameObject.SetActive(true);
					rewardPrompt.gameObject.SetActive(true);
					rewardPrompt.text = string.Format(LocalizationTool.GetText("reward_yuan_bao"), rechargeData.Reward.ToString());
				}
				else
				{
					doubleIcon.gameObject.SetActive(false);
					rewardPrompt.gameObject.SetActive(false);
				}
			}
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	//item被按下，调用充值接口
	public void ItemOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// The price goes to the server as a string together with the pack ID; PayStartFinish
		// receives the response.
		NetworkManager.Instance.PayStart(rechargeData.Price.ToString(),rechargeData.ID ,PayStartFinish);
	}

	//自有支付结果通知
	private void PayStartFinish(JsonObject data)
	{
		// The code is read first; the order fields are read only when it equals CODE_OK.
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log( string.Format( "PayStartFinish --------------- with code:{0} data:{1}" ,code ,data ) );
		if( NetworkManager.CODE_OK == code )
		{
			string orderid = data["orderGo"].ToString();
			string callback = data["agame_pay_notify"].ToString();
			// The order id and callback from the response go to the native SDK call along with the
			// player id, pack name and price.
			AndroidInterfaces.CallSdkPay( Player.UID.ToString() , rechargeData.Name, rechargeData.Price , orderid , callback);

			//ios 支付相关
			if( Application.platform == RuntimePlatform.IPhonePlayer )
			{
				IAPManager.GetInstance().StartPurchase(rechargeData);
			}
		}
	}
}
