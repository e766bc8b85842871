/*
 * Runs the recharge page: a list of recharge items, a VIP progress bar and a countdown prompt for
 * a limited-time offer. Start registers the page with UISystem and replaces the static
 * JumpToRechargeUI no-op with a handler that returns to the city view and opens this page. Init
 * numbers the items from 1001 and subscribes to VIP experience changes. RechargeResultFinish
 * applies a confirmed payment to player state and clears a one-time pay reward. It also passes ids
 * above 2000 to the gift-bag page, refreshes items on a first purchase and reports the price to an
 * analytics call. Showing the page also asks the in-app purchase manager for products.
 */
using System;

using UnityEngine;

using SimpleJson;

public class RechargeUI : BaseUI
{
    /// <summary>
    /// Starts as a no-op, so callers that fire before Start do nothing. Start replaces it with the
    /// real handler, and passing false still does nothing.
    /// </summary>
    public static System.Action<bool> JumpToRechargeUI = (flag) => { };

    public RechargeItem[] itemList;
    public UILabel currentVipLabel;
    public UILabel nextVipLabel;
    public UILabel sliderValueLabel;
    public UISprite sliderForegroundSprite;
    public UISlider slider;
    public UILabel tipLabel1;
    public UILabel tipLabel2;
    public UISprite tipSprite3;
    public UILabel tipLabel4;
    public UILabel tipLabel5;
    public UILabel promptLabel;

    private MarketItem boughtItem;
    private static Action<bool> pq;

    // 限时特惠礼包 开  跳转到充值界面要显示提示
    private bool needShowLimitRechargePrompt = true;

    private void Start()
    {
        UISystem.Instance.rechargeUI = this;

        pageGameObject.SetActive(false);
        this.promptLabel.gameObject.SetActive(false);

        JumpToRechargeUI = (flag) =>
        {
            if (flag)
            {
                UISystem.Instance.mainUI.ButtonCityOnClick();

                SetPageVisible(true);
            }
        };
    }

	private void Update()
	{
        // The check runs every frame only while the page is visible and the offer has not yet been
        // seen to expire.
        if (this.IsVisible && this.needShowLimitRechargePrompt)
        {
            // Server time is multiplied by 1000 so it is in the same unit as TLimitTimeReward. A
            // positive difference means the offer is still running.
            long leftTime = Player.TLimitTimeReward - (long)(GameSystem.GetCurrentServerTime() * 1000);
            if (leftTime > 0)
            {
                this.promptLabel.gameObject.SetActive(true);
                this.promptLabel.text = string.Format(TextManager.GetText("limit_recharge_prompt"), CommonTools.TimeToFormat2(leftTime, true, true));
            }
            else
            {
                this.promptLabel.gameObject.SetActive(false);
                // Nothing in this class sets the flag back, so after the offer ends the prompt is
                // hidden and the items are refreshed once.
                this.needShowLimitRechargePrompt = false;

                // 刷新充值列表
                for (int i = 0; i < this.itemList.Length; i++)
                {
                    this.itemList[i].RefreshItem();
                }
            }
        }
	}

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        if (visible)
        {
            // Product details are requested each time the page opens, before the base class shows
            // it.
            IAPManager.GetInstance().RequestProducts();
        }

        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
    }

    public void Init()
    {
        for (int i = 0; i < itemList.Length; i++)
        {
            // An item is marked as carrying a reward only while the player has not claimed the pay
            // reward and RewardPayID matches the item's id. For example, 1003 marks itemList[2].
            if (!Player.IsPaidReward && Player.RewardPayID == 1001 + i)
            {
                itemList[i].HasReward = true;
            }

            // Item ids run from 1001 in array order, and RechargeResultFinish matches payments
            // against them.
            itemList[i].RechargeId = 1001 + i;
        }

        // The VIP bar is redrawn whenever VIP experience changes, and it is drawn once now for the
        // current values.
        Player.Instance.Event_VipExpChanged += this.UpdateVipInfo;
        this.UpdateVipInfo();

        DataManager.RequestNewRechargeDatas(null);
    }

    public void BlackOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        SetPageVisible(false);
    }

    public void VipInfoOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        this.SetPageVisible(false);
        UISystem.Instance.vipUI.SetPageVisible(true);
    }

    public void RechargeResultFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("RechargeResultFinish --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            JsonObject infoObject = data["detail"] as JsonObject;

            // Player currency, VIP level, experience and month-card days are overwritten with the
            // server's values rather than added to.
            Player.YuanBao =  Convert.ToInt32(infoObject["userYB"]);
            Player.Vip = Convert.ToInt32(infoObject["vip"]);
            Player.VipExp = Convert.ToInt32(infoObject["vipExp"]);
            Player.MonthCardDays = Convert.ToInt32(infoObject["monthCardDays"]);
            Player.SuperMonthCardDays = Convert.ToInt32(infoObject["nSuperMCard"]);
            int payId = Convert.ToInt32(infoObject["payid"]) ;
            // Ids above 2000 belong to gift bags. They are forwarded to the gift-bag page and get
            // the "buy_success" dialog instead of "recharge_success".
            if (payId > 2000)
            {
                UISystem.Instance.giftBagUI.PaySuccessFinish(data);
            }

			// delete paid reward item
            for (int i = 0; i < itemList.Length; i++)
			{
                // Only the first matching item is checked. Its reward flag is cleared and the
                // player is marked as having claimed the pay reward.
                if (itemList[i].RechargeId == payId) 
				{
					if (itemList[i].HasReward)
					{
						itemList[i].HasReward = false;
						Player.IsPaidReward = true;
					}
					break;
				}
			}
            if (payId > 2000)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("buy_success"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);

            }
            else
            {
                UISystem.ShowDialog(LocalizationTool.GetText("recharge_success"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
            }

            // Items are refreshed only the first time an id is paid, since that is the only case
            // where PaidIds changes.
            if (!Player.PaidIds.Contains(payId))
            {
                Player.PaidIds.Add(payId);
                for (int i = 0; i < itemList.Length; i++)
                {
                    itemList[i].RefreshItem();
                }
            }

            // postback 存储的价格
            double price = Convert.ToDouble(DataManager.GetNewRechargeData(payId).Price);

            // The price comes from the recharge data for payId, so that entry must exist for every
            // id paid here.
            DataEyeTools.onChargeSuccess(string.Empty, string.Format("{0}", payId), price, "CNY", "UC");
        }
    }

    /// <summary>
    /// Fills the VIP bar from Player.Vip and VipExp. When a next level exists, the bar shows
    /// progress toward its threshold; at the last level, it shows full.
    /// </summary>
    private void UpdateVipInfo()
    {
        currentVipLabel.text = string.Format("VIP{0}", Player.Vip);

        int currentRechargeExp;
        int nextRechargeExp;

        // 当前vip等级的经验
        currentRechargeExp = DataManager.GetVipData(Player.Vip).VIPExp;

        // 达到当前vip等级的下一级经验
        if (Player.Vip < DataManager.GetVipDatas().list.Count - 1)
        {
            nextRechargeExp = DataManager.GetVipData(Player.Vip + 1).VIPExp;

            this.nextVipLabel.gameObject.SetActive(true);
            this.nextVipLabel.text = string.Format("VIP{0}", (Player.Vip + 1));
            // The ratio is total experience over the next level's threshold. Example: 50 of 500
            // gives 0.1.
            this.slider.value = Player.VipExp / Convert.ToSingle(nextRechargeExp);
            // Lerp clamps its factor, so the bar is red at 0, fully white from 0.2 up, and halfway
            // between at 0.1.
            this.sliderForegroundSprite.color = Color.Lerp(Constant.ColorByteToFloat(255, 16, 00, 255), Color.white, this.slider.value / 0.2f);
            this.sliderValueLabel.text = string.Format("{0}/{1}", Player.VipExp, nextRechargeExp);

            this.tipLabel2.gameObject.SetActive(true);
            this.tipSprite3.gameObject.SetActive(true);
            this.tipLabel4.gameObject.SetActive(true);
            this.tipLabel5.gameObject.SetActive(true);
            this.tipLabel1.text = LocalizationTool.GetText("to_recharge");
            // Shows how much experience is still needed, for example 500 − 50 = 450.
            this.tipLabel2.text = (nextRechargeExp - Player.VipExp).ToString();
        }
        else
        {
            nextRechargeExp = 0;
            
            this.nextVipLabel.gameObject.SetActive(false);
            // At the top level, the bar is full and the label repeats the current level's
            // threshold on both sides.
            this.slider.value = 1f;
            this.sliderValueLabel.text = string.Format("{0}/{1}", currentRechargeExp, currentRechargeExp);

            this.tipLabel2.gameObject.SetActive(false);
            this.tipSprite3.gameObject.SetActive(false);
            this.tipLabel4.gameObject.SetActive(false);
            this.tipLabel5.gameObject.SetActive(false);
            this.tipLabel1.text = LocalizationTool.GetText("already_vip_max");
        }
    }
}
