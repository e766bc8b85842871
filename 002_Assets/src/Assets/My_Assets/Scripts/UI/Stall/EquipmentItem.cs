/*
 * Workshop row for one craftable equipment resource. Assigning Equipment moves the count-change
 * subscription to the new resource, redraws the row, and rebuilds the AdjustNumberControl. In that
 * control, each recipe ingredient is an input at its rate and the equipment is the single output.
 * When the control reports an amount, the row asks WorkShop to produce it and refreshes the stock.
 * When an input hits its lower limit, the row flashes a "resource not enough" notice and can offer
 * a jump to the market.
 */
using UnityEngine;
using System;

public class EquipmentItem : MonoBehaviour
{
	private const float PRESSED_START_TIME = 0.3f;
	private const float COUNT_INVERVAL = 0.07f;
	public UISprite equipSprite;
	public UILabel numberLabel;
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel resNotEnoughText;
	public GameObject resourceNotEnoughContent;
	public TweenAlphaAddon resourceNotEnoughTween;

	public UISprite outlineSprite;
	public UISprite iconBackgroundSprite;
	//运动曲线
	public TweenPosition bodyPositionTween;
	public TweenAlphaAddon bottomAlphaTween;

	/// <summary>
	/// 与装备相关的资源
	/// </summary>
	public RequiredResourceItem[] requiredResourceItemArray = new RequiredResourceItem[2];

	/// <summary>
	/// 自身持有的装备资源
	/// </summary>
	private Resource equipment;
	/// <summary>
	/// The old resource is unsubscribed before the new one is subscribed; without this, count
	/// changes on an earlier equipment would keep rewriting this row's label.
	/// </summary>
	public Resource Equipment
	{
		get
		{
			return equipment;
		}
		set
		{
			if (equipment != null)
			{
				equipment.Event_CountChanged -= CountChanged;
			}
			equipment = value;
			if (equipment != null)
			{
				equipment.Event_CountChanged += CountChanged;
			}
			Refresh();
			InitAdjustNumberControl();
		}
	}


	/// <summary>
	/// 调节条对象
	/// </summary>
	public AdjustNumberControl adjustNumberControl;

	protected void Start()
	{
		resourceNotEnoughContent.SetActive(false);
	}

	/// <summary>
	/// Only redraws the stock label; the argument is unused by CountChanged.
	/// </summary>
	public void Reset()
	{
		CountChanged(null);
	}

	private void OnEnable()
	{
	}

	public void Refresh()
	{
		equipSprite.spriteName = equipment.SpriteNameText;
		nameLabel.text = equipment.NameText;
		equipSprite.MakePixelPerfect();
		CountChanged(null);
		descriptionLabel.text = equipment.DescriptionText;

		// Quality is 1-based and clamped to the bounds of qualityColorList, so quality 0 gives
		// index 0. The clamped index is then used on outlineSpriteList.
		int qualityIndex = Equipment.ResourceData.Quality-1;
		if (qualityIndex < 0)
		{
			qualityIndex = 0;
		}
		else if (qualityIndex >= UISystem.Instance.workshopUI.qualityColorList.Count)
		{
			qualityIndex = UISystem.Instance.workshopUI.qualityColorList.Count - 1;
		}

		outlineSprite.spriteName = UISystem.Instance.heroUI.outlineSpriteList[qualityIndex].spriteName;
		// Exactly two slots are filled, from the first two ConsumeResourceList entries (d1 is the
		// resource id, d2 the amount). A slot without an entry gets a null Resource.
		for (int i = 0; i < 2; i++)
		{
			if (i < Equipment.ResourceData.ConsumeResourceList.Count)
			{
				Resource resource = GameSystem.Resources[(ResourceId)Equipment.ResourceData.ConsumeResourceList[i].d1];
				requiredResourceItemArray[i].Resource = resource;
				requiredResourceItemArray[i].RequiredAmount = Equipment.ResourceData.ConsumeResourceList[i].d2;
			}
			else
			{
				requiredResourceItemArray[i].Resource = null;
			}
		}
	}

	private void ConfirmJumpToShop(bool result)
	{
		// Cancels pending production and resets the workshop rows and the save dialog before
		// switching to the market.
		WorkShop.Instance.CancelProduceEquip();
		UISystem.Instance.workshopUI.ResetEquipments();
		UISystem.Instance.saveDialog.Show(false);
		MarketUI.JumpToMarket(result);
	}  
    
	public void CountChanged(Resource res)
	{
		// Reads equipment directly, so this needs Equipment to be set.
		numberLabel.text = string.Format("{0}: {1}", LocalizationTool.GetText("stock"), equipment.ResourceCount.ToString());
	}

	public void InitAdjustNumberControl()
	{
		// Clearing the lists and replacing both events with empty lambdas drops handlers from an
		// earlier Equipment. Each handler is then attached once per call at the end.
		adjustNumberControl.inputList.Clear();
		adjustNumberControl.outputList.Clear();

		adjustNumberControl.Event_Alert = (msg, obj) =>
			{
			};
		adjustNumberControl.Event_Transformed = amount =>
			{
			};

		if (Equipment != null)
		{
			// Each recipe entry becomes an input whose rate is the per-unit amount and whose floor
			// is 0. For example, a recipe of 2 wood per brick gives the wood input a rate of 2.
			for (int i = 0; i < Equipment.ResourceData.ConsumeResourceList.Count; i++)
			{
				Resource resource = GameSystem.Resources[(ResourceId)Equipment.ResourceData.ConsumeResourceList[i].d1];
				int rate = Equipment.ResourceData.ConsumeResourceList[i].d2;
				AdjustUnit input = new AdjustUnit();
				input.unitObject = resource;
				input.getCurrentAmount = obj => (obj as Resource).ResourceCount;
				input.getLowerLimit = obj => { return 0; };
				input.rate = rate;
				adjustNumberControl.inputList.Add(input);
			}

			AdjustUnit output = new AdjustUnit();
			output.unitObject = Equipment;
			output.getCurrentAmount = obj => (obj as Resource).ResourceCount;
			output.getLowerLimit = obj => { return 0; };
			adjustNumberControl.outputList.Add(output);
		}
		adjustNumberControl.Event_Transformed += AmountChangeHandler;
		adjustNumberControl.Event_Alert += AlertMsgHandler;
	}

	/// <summary>
	/// 数量改变处理
	/// </summary>
	/// <param name="amount"></param>
	private void AmountChangeHandler(int amount)
	{
		Resource lackResource;
		// The lacking resource reported here is not used; shortages reach this row through the
		// Alert event instead.
		WorkShop.Instance.ProduceEquip(equipment.Id, amount, out lackResource);
		CountChanged(null);
		// |#63|制作十个制砖机引导
		if (equipment.Id == ResourceId.Brick && 
			TutorialManager.CurrentIndex == TutorialManager.Index_ProduceBrick &&
			GameSystem.Resources[equipment.Id].ResourceCount >= 10)
		{
			// Advances the tutorial only during the brick step and only once brick stock is at
			// least 10; it also stops the adjust buttons from responding.
			TutorialManager.NextStep();
			adjustNumberControl.StopButtonResponse();
		}

		// A zero amount gives no sound.
		if (amount != 0)
		{
			SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_number_change);
		}
	}

	/// <summary>
	/// 警讯信息事件监听
	/// </summary>
	/// <param name="msg"></param>
	private void AlertMsgHandler(AlertMsg msg, object eventObject)
	{
		// Only InputReachLowerLimitAndDoNothing has an effect; None, AdjustNumberResumed and any
		// other message do nothing.
		if (msg == AlertMsg.None)
		{
			return;
		}
		else if (msg == AlertMsg.AdjustNumberResumed)
		{
			return;
		}
		else if (msg == AlertMsg.InputReachLowerLimitAndDoNothing)
		{
			Resource lackResource = eventObject as Resource;
			resNotEnoughText.text = string.Format("{0}{1}", LocalizationTool.GetText("resource"), LocalizationTool.GetText("not_enough"));
			resourceNotEnoughContent.SetActive(true);
			resourceNotEnoughTween.ResetToBeginning();
			resourceNotEnoughTween.PlayForward();
			// Registered as one-shot, so repeated alerts do not pile up handlers that hide the
			// notice.
			EventDelegate.Add(resourceNotEnoughTween.onFinished, OnResourceNotEnoughTweenFinished, true);
			// City-occupy and exclusive resources only show the notice; any other lacking resource
			// also gets a dialog whose confirm goes to the market.
			if (lackResource.ResourceData.ResourceType != (int)ResourceType.CityOccupy && lackResource.ResourceData.ResourceType != (int)ResourceType.ExclusiveResource)
			{
				string text = string.Format(LocalizationTool.GetText("resource_not_enough"), lackResource.NameText);
				UISystem.ShowDialog(text, null, ConfirmStyle.Yes, XiaoChanStyle.naughty, ConfirmJumpToShop, null, LocalizationTool.GetText("jump_to"));
			}
		}
	}

	private void OnResourceNotEnoughTweenFinished()
	{
		resourceNotEnoughContent.SetActive(false);
	}

	/// <summary>
	/// The body slides in after delay and the bottom fades 0.2 seconds later; a delay of 0.1 starts
	/// the fade at 0.3.
	/// </summary>
	public void FadeInAnimation(float delay)
	{
		bodyPositionTween.ResetToBeginning();
		bodyPositionTween.delay = delay;
		bodyPositionTween.PlayForward();
		bottomAlphaTween.ResetToBeginning();
		bottomAlphaTween.delay = 0.2f + delay;
		bottomAlphaTween.PlayForward();

	}
}
