/*
 * Shows one shop cell. Reset binds a CommonShopData record, builds the icon, name, price and the
 * sold-out and cut-icon marks, and keeps the price label red or yellow as the paying resource's
 * count changes. Clicking checks the balance and hero ownership. It then either opens a
 * confirmation that calls marketUI.BuyItem or explains why the purchase can't go ahead.
 * RefreshAnimation pops the cell in by tweening ObjectScale and Alpha, and clicks are ignored
 * until the scale tween completes. Alpha scales each child widget's alpha as recorded by
 * RenewWidgetArray, so that record must be taken while the widgets are at their normal alpha.
 */
using UnityEngine;
using Holoville.HOTween;

public class MarketItem:MonoBehaviour
{
	public Transform iconRoot;

	public GameObject soldOutObject;
	public GameObject cutIconObject;

	public UISprite blackSprite;//黑色特效遮罩
	public UISprite whiteSprite;//白色特效遮罩

	public UISprite infoSprite;

	public UILabel itemTitleNameLabel;

	public UILabel moneyNumberLabel;

	public UISprite moneyIconSprite;

	BaseAdaptedItemData mItemData;

	public ItemType ItemType
	{
		get{ return mItemData.ItemType; }
	}

	//当前位置
	public int Index
	{
		get{ return mCommonShopData.pos; }
	}

	CommonShopData mCommonShopData;

	//商品id
	public int ItemId
	{
		get{ return mCommonShopData.rid; }
	}

	//商品数量，对宝石之类的数值
	public int SellingResourceAmount
	{
		get{ return mCommonShopData.num; }
	}

	//代价类型的id
	public ResourceId MoneyResourceId
	{
		get{ return (ResourceId)mCommonShopData.currency; }
	}

	//代价数量
	public int MoneyResourceAmount
	{
		get{ return mCommonShopData.price; }
	}


	public bool IsSold
	{
		// Setting this writes the inverse into the record's canBuy and refreshes the sold-out
		// mark.
		get{ return !mCommonShopData.canBuy; }
		set
		{ 
			mCommonShopData.canBuy = !value;
			UpdateCover();
		}
	}
	public bool IsCut
	{
		get{ return mCommonShopData.isCut; }
		set
		{ 
			mCommonShopData.isCut = value;
			UpdateCutIcon();
		}
	}

	//0~1,不透明~透明
	float alpha=1f;
	/// <summary>
	/// Multiplies each widget's recorded alpha, so a widget captured at 0.8 shows 0.4 when Alpha is
	/// 0.5. Before RenewWidgetArray has run, setting it only stores the value.
	/// </summary>
	public float Alpha
	{
		get{ return alpha; }
		set
		{ 
			alpha = value;
			if (widgetArray != null)
			{
				for (int i = 0; i < widgetArray.Length; i++)
				{
					widgetArray[i].alpha = widgetAlphaArray[i]*value;
				}
			}
		}
	}

	#region 动效

	UIWidget[] widgetArray;
	float[] widgetAlphaArray;

	/// <summary>
	/// 只能用来设置整体的放缩比例,设置物体大小请到他本身的script Title 可专门处理
	/// </summary>
	public Vector3 ObjectScale
	{
		get{ return gameObject.transform.localScale; }
		set
		{
			gameObject.transform.localScale = value;
		}
	}

	public Color CoverColor
	{
		get{ return whiteSprite.color; }
		set{ whiteSprite.color = value; }
	}

	bool isAnimationPlaying;

	public bool IsAnimationPlaying
	{
		get { return isAnimationPlaying; }
	}

	#endregion

	Resource lastMoneyResource;
	void Start()
	{
		Init();
	}

	bool hasInited = false;
	/// <summary>
	/// Records widget alphas and hides the white overlay once. Start and Reset both call it, so
	/// whichever runs first does the work.
	/// </summary>
	public void Init()
	{
		if (!hasInited)
		{
			RenewWidgetArray();
			whiteSprite.gameObject.SetActive(false);
			hasInited = true;
		}
	}

	/// <summary>
	/// Takes the widgets' current alphas as the full-opacity baseline. If this runs while Alpha is
	/// below 1, those dimmed values become the new baseline.
	/// </summary>
	void RenewWidgetArray()
	{
		widgetArray = GetComponentsInChildren<UIWidget>(true);
		widgetAlphaArray = new float[widgetArray.Length];
		for (int i = 0; i < widgetArray.Length; i++)
		{
			widgetAlphaArray[i] = widgetArray[i].alpha;
		}
	}

	/// <summary>
	/// !!!重要方法。
	/// 调用该脚本时所有信息设置就依靠这个方法。
	/// 设置对应的cell信息。
	/// </summary>
	/// <param name="whichShopData">Which shop data.</param>
	public void Reset(CommonShopData whichShopData)
	{			
		Init();
		mCommonShopData = whichShopData;

		soldOutObject.SetActive(!mCommonShopData.canBuy);
		cutIconObject.SetActive(mCommonShopData.isCut);

		mItemData = null;

		//create data
		mItemData = ItemHelper.CreateAdaptedItemData(mCommonShopData.rid, (ItemType)mCommonShopData.type);

		ItemHelper.GetIconItem(mItemData, iconRoot, true, false);
		moneyIconSprite.spriteName = GameSystem.Resources[(ResourceId)mCommonShopData.currency].SpriteNameText;
		moneyIconSprite.MakePixelPerfect();
		moneyNumberLabel.text = mCommonShopData.price.ToString();

		//item name
		if (mItemData.ItemType != ItemType.Hero)
		{
			// Non-hero items show a count, for example "Name x5" for num 5; heroes show only the
			// name.
			itemTitleNameLabel.text = mItemData.Name + "x" + mCommonShopData.num.ToString();
		}
		else
		{
			itemTitleNameLabel.text = mItemData.Name;
		}

		// The info button appears only for these four item types.
		if (mItemData.ItemType == ItemType.Hero || mItemData.ItemType == ItemType.Prop || mItemData.ItemType == ItemType.Soldier || mItemData.ItemType == ItemType.HeroSoul)
		{
			infoSprite.gameObject.SetActive(true);
		}
		else
		{
			infoSprite.gameObject.SetActive(false);
		}

		// Moves the count-change subscription from the previous currency to the current one, so a
		// reused cell stops recoloring for its old currency.
		if (lastMoneyResource != null)
		{
			lastMoneyResource.Event_CountChanged -= UpdateMoneyNumberLabelColor;
		}
		lastMoneyResource = GameSystem.Resources[(ResourceId)mCommonShopData.currency];
		if (lastMoneyResource != null)
		{
			lastMoneyResource.Event_CountChanged += UpdateMoneyNumberLabelColor;
		}

		UpdateMoneyNumberLabelColor();

		// Re-read after the icon is built under iconRoot, so the icon's widgets also follow Alpha.
		RenewWidgetArray();
	}

	/// <summary>
	/// buy it
	/// </summary>
	public void ItemOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		// A click on a sold cell, or during the refresh animation, only plays the sound.
		if (IsSold || IsAnimationPlaying)
		{
			return;
		}

		if (mCommonShopData != null)
		{
			// With enough currency, an already owned hero is refused. Otherwise a confirmation
			// opens, with the owned-amount text appended when the item provides one, and BuyItem
			// runs only if the player confirms.
			if (GameSystem.Resources[MoneyResourceId].ResourceCount >= MoneyResourceAmount)
			{
				if (mItemData.ItemType == ItemType.Hero && GameSystem.Heros[(HeroId)mItemData.ItemId].Gained)
				{
					UISystem.ShowDialog(
						LocalizationTool.GetText("has_gain_this_hero"),
						string.Empty,
						ConfirmStyle.Yes,
						XiaoChanStyle.normal,
						null,
						null,
						string.Empty,
						string.Empty,
						true);
					return;
				}

				string currentOwnString = mItemData.GetCurrentOwnText();

				if (!string.IsNullOrEmpty(currentOwnString))
				{
					UISystem.ShowDialog(
						LocalizationTool.GetText("buy_confirm_content") + "\n" + currentOwnString,
						LocalizationTool.GetText("buy_confirm_title"),
						ConfirmStyle.Yes,
						XiaoChanStyle.normal,
						(result)=>
						{
							if (result)
							{
								UISystem.Instance.marketUI.BuyItem(this);
							}
						},
						null,
						string.Empty,
						string.Empty,
						true);
				}
				else
				{
					UISystem.ShowDialog(
						LocalizationTool.GetText("buy_confirm_content"),
						LocalizationTool.GetText("buy_confirm_title"),
						ConfirmStyle.Yes,
						XiaoChanStyle.normal,
						(result)=>
						{
							if (result)
							{
								UISystem.Instance.marketUI.BuyItem(this);
							}
						},
						null,
						string.Empty,
						string.Empty,
						true);
				}

			}
			//如果是直接扣除玉符的购买方式,随机推荐充值界面。
			else if(MoneyResourceId == ResourceId.Diamond)
			{
				UISystem.ShowDialog(
					LocalizationTool.GetText("diamond_not_enough"),
					null,
					ConfirmStyle.Yes,
					XiaoChanStyle.naughty,
					RechargeUI.JumpToRechargeUI,
					null,
					LocalizationTool.GetText("jump_to"),
					string.Empty,
					true
				);
			}
			else
			{
				// For any currency other than diamonds, the message only names the resource that
				// is short.
				var resource = GameSystem.Resources[MoneyResourceId];
				UISystem.ShowDialog( string.Format(LocalizationTool.GetText("shop_no_enough_money") , resource.NameText), 
				                  string.Empty, 
				                 ConfirmStyle.Yes,
				                 XiaoChanStyle.normal,
				                 null,
				                 null,
				                 string.Empty,
				                 string.Empty,
				                 true);
			}
		}
	}

	public void UpdateCover()
	{
		soldOutObject.SetActive(IsSold);
	}

	public void UpdateCutIcon()
	{
		cutIconObject.SetActive(IsCut);
	}

	/// <summary>
	/// The label turns red when the price is above the player's count or the currency is unknown,
	/// and yellow otherwise. Its alpha is saved and restored because assigning a color also sets
	/// the widget's alpha.
	/// </summary>
	public void UpdateMoneyNumberLabelColor()
	{
		float labelAlpha = moneyNumberLabel.alpha;
		if (GameSystem.Resources.ContainsKey(MoneyResourceId))
		{
			if (MoneyResourceAmount > GameSystem.Resources[MoneyResourceId].ResourceCount)
			{
				moneyNumberLabel.color = Color.red;
			}
			else
			{
				moneyNumberLabel.color = new Color(252f/255,254f/255,0);
			}
		}
		else
		{
			moneyNumberLabel.color = Color.red;
		}
		moneyNumberLabel.alpha = labelAlpha;
	}

	/// <summary>
	/// Matches the resource's count-change event signature; the argument is ignored.
	/// </summary>
	public void UpdateMoneyNumberLabelColor(Resource whichResource)
	{
		UpdateMoneyNumberLabelColor();
	}

	/// <summary>
	/// 添加背景遮盖罩
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public void ShowBlackCover(bool flag)
	{
		blackSprite.gameObject.SetActive(flag);
	}

	#region 刷新时的动画
	Tweener scaleTween;
	Tweener alphaTween;
	/// <summary>
	/// 刷新时调用动画。运动方式: 从大到小并逐渐出现。
	/// Refreshes the animation.
	/// </summary>
	/// <param name="delay">Delay.</param>
	public void RefreshAnimation(float delay)
	{
		isAnimationPlaying = true;

		ObjectScale = new Vector3(1.3f, 1.3f, 1.3f);
		TweenParms tweenParms = new TweenParms().Prop("ObjectScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutBack).Delay(delay);
		tweenParms.OnComplete(()=> {
			isAnimationPlaying = false;
		});
		scaleTween = HOTween.To(this, 0.5f, tweenParms);

		Alpha = 0f;
		tweenParms = new TweenParms().Prop("Alpha", 1f).Ease(EaseType.Linear).Delay(delay);
		alphaTween = HOTween.To(this, 0.5f, tweenParms);
	}

	/// <summary>
	/// 重置该动画，避免重复。
	/// </summary>
	public void ResetAnimation()
	{
		// Both tweens are killed before the values are snapped back, so a running tween cannot
		// overwrite normal scale and full alpha.
		if (scaleTween != null)
		{
			scaleTween.Kill();
			scaleTween = null;
		}
		if (alphaTween != null)
		{
			alphaTween.Kill();
			alphaTween = null;
		}
		ObjectScale = Vector3.one;
		Alpha = 1f;
		isAnimationPlaying = false;
	}
	#endregion





	/// <summary>
	/// 小问号
	/// </summary>
	public void ItemInfoOnClick()
	{
		if (mItemData != null)
		{
			mItemData.ShowInfoDialog();
		}
	}
}
