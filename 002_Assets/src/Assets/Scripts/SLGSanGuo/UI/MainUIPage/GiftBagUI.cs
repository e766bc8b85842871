/*
 * Drives a purchase page with three views: a single gift bag, a pair of month cards, and a
 * one-time level-up reward. An entry method picks the callback to run once the shared LessUsed
 * atlas is provided. That callback shows the page and fills it: RefreshGiftData pulls recharge and
 * gift records, rebuilds reward rows from a pool and sets buttons through RefreshConfirmButton.
 * Buy clicks either start a payment, whose server reply hands the order to the Android SDK, or
 * claim something already paid for, and each server callback updates Player state and redraws or
 * hides the page. Init has to run before the first refresh, and RechargeId has to be set before
 * entering the gift view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SLGSanGuo.DataClass;
using GOLib.ExtendType;

/// <summary>
/// Sprites and AssetBundle expose the atlasSprites whose atlas is swapped when the LessUsed bundle
/// is loaded or unloaded.
/// </summary>
public class GiftBagUI : BaseUI, IDynamicUIRes {

	/// <summary>
	/// Static record of the recharge ID passed to the last PayStart. PayStartFinish reads it to
	/// choose between the current gift's record and the second month card's record, because only
	/// the second card's button pays with an ID other than rechargeData.ID.
	/// </summary>
	private static int payRechargeId = 0;

	public GameObject giftBagPage;
	public GameObject monthCardPage;
	public GameObject levelUpRewardPage;

	public UISprite[] atlasSprites;
	#region 礼包（新）
	public UILabel titleLabel;
	public UILabel titleLabelMonthCard;
	public UILabel titleLabelMonthCard2;
	public UILabel priceLabel;
	public UILabel priceLabelMonthCard;
	public UILabel priceLabelMonthCard2;
	public UIGrid itemList;
	public UIGrid monthCard2ItemList;
	/// <summary>
	/// Set by callers through RechargeId before EnterMeFromMonthCardOrGiftBag; CurrentGift reloads
	/// rechargeData only when this differs from the cached record's ID.
	/// </summary>
	private int rechargeId;

	private NewRechargeData rechargeData;
	/// <summary>
	/// Loaded once in Init and not replaced afterwards; it backs the second month card's price,
	/// daily reward rows and purchase.
	/// </summary>
	private NewRechargeData rechargeDataMonthCard2;
	private GiftData giftData;
	private GameObject giftDataItemPrefab;

	public GameObject buyObj;
	public GameObject redButton;
	public GameObject grayButton;
	public UILabel buyLabel;
	public UILabel gainLabel;

	public GameObject buyObjMonthCard;
	public GameObject redButtonMonthCard;
	public GameObject grayButtonMonthCard ;
	public GameObject startVFX;
	public UILabel buyLabelMonthCard;
	public UILabel gainLabelMonthCard;
	public UISprite itemSprite;
	public UISprite buyButton;
	public UISprite getButton;
	public UISprite alreadyButton;

	public GameObject buyObjMonthCard2;
	public GameObject redButtonMonthCard2;
	public GameObject grayButtonMonthCard2 ;
	public GameObject startVFX2;
	public UILabel buyLabelMonthCard2;
	public UILabel gainLabelMonthCard2;
	public UISprite itemSprite2;
	public UISprite buyButton2;
	public UISprite getButton2;
	public UISprite alreadyButton2;

	public UILabel monthCardDaysLabel;
	public UILabel monthCardDaysLabel2;

	// 升级奖励
	public UIButtonStateEx levelUpRewardButton;

	public ProFlareBatch flareBatch;

	#endregion

	/// <summary>
	/// Arguments of the last SetPageVisible call, kept so the atlas-loaded callback can replay them
	/// to the base class once the atlas is ready.
	/// </summary>
	private bool visible;
	private int popStackCount;
	private int changeVisibleCount;

	/// <summary>
	/// Rows currently shown in either grid. RemoveAllGiftBagItems moves every one of them into the
	/// recycle queue, and AddGiftItem takes from that queue before instantiating new rows.
	/// </summary>
	private List<GiftBagItem> giftBagItemList = new List<GiftBagItem>(4);

	private Queue<GiftBagItem> recycledGiftBagItemQueue = new Queue<GiftBagItem>(4);
	/// <summary>
	/// Parent for pooled rows while they are not in use, which takes them out of both grids.
	/// </summary>
	public Transform recycle;

	private AssetBundle assetBundle;
	public AssetBundle AssetBundle{
		get { return this.assetBundle; }
		set { this.assetBundle = value; }
	}
	
	private UIAtlas activityAtlas;	

	public UISprite[] Sprites {
		get { return atlasSprites;}
	}

	public int RechargeId {
		get {
			return this.rechargeId;
		}
		set {
			this.rechargeId = value;
		}
	}

	/// <summary>
	/// Chosen by the Enter methods before the page is shown, then passed to the atlas provider as
	/// the step to run once the atlas is available.
	/// </summary>
	private System.Action onAtlasLoaded;

	// Use this for initialization
	void Start () {
		// Registers itself with UISystem so other UI can call into it, and starts hidden until an
		// Enter method shows it.
		UISystem.Instance.giftBagUI = this;
		pageGameObject.SetActive(false);
	}

	/// <summary>
	/// Showing is deferred: only the atlas request is made here, and base.SetPageVisible runs later
	/// inside onAtlasLoaded. Hiding calls the base at once and then cancels the atlas request for
	/// this page.
	/// </summary>
	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0) {
		this.visible = visible;
		this.popStackCount = popStackCount;
		this.changeVisibleCount = changeVisibleCount;
		if (visible) {
			DynamicAtlasProvider.Instance.ProvideAtlasForPage(DynamicAtlasEnum.LessUsed, pageGameObject, atlasSprites, onAtlasLoaded);
		} else {
			base.SetPageVisible(visible, popStackCount, changeVisibleCount);
			DynamicAtlasProvider.Instance.CancelProvideAtlasForPage(DynamicAtlasEnum.LessUsed, pageGameObject);
		}
	}

	/// <summary>
	/// CurrentGift runs first so the correct sub-page is already active when the atlas callback
	/// shows the page.
	/// </summary>
	public void EnterMeFromMonthCardOrGiftBag() {
		CurrentGift();

		this.onAtlasLoaded = OnAtlasLoadFinishForMonthCardOrGift;
		SetPageVisible(true);
	}

	public void EnterMeFromLevelUpReward() {
		this.onAtlasLoaded = OnAtlasLoadFinishForLevelUpReward;
		SetPageVisible(true);
	}

	private void OnAtlasLoadFinishForMonthCardOrGift() {
		base.SetPageVisible(this.visible, this.popStackCount, this.changeVisibleCount);
		RefreshGiftData();
	}

	/// <summary>
	/// Shows only the level-up sub-page; no gift data is refreshed on this path.
	/// </summary>
	private void OnAtlasLoadFinishForLevelUpReward() {
		base.SetPageVisible(this.visible, this.popStackCount, this.changeVisibleCount);

		monthCardPage.SetActive(false);
		giftBagPage.SetActive(false);
		levelUpRewardPage.SetActive(true);
	}

	private void UpdateLevelUpRewardButton() {
		// Press is true while the reward is claimable: not yet gained and city level at least
		// NEWB_REWARD_LEVEL. Example, if the required level were 10: level 12 and not gained gives
		// true; level 8, or any level once gained, gives false.
		this.levelUpRewardButton.Press = !Player.HasGainedLevelUpReward && City.CityLevel >= Constant.NEWB_REWARD_LEVEL;
	}

	/// <summary>
	/// Same steps as OnAtlasLoadFinishForMonthCardOrGift, but reached from LoadAtlas and
	/// BundleRequestFinished instead of the atlas provider.
	/// </summary>
	private void AfterLoadAtlas() {
		base.SetPageVisible(this.visible, this.popStackCount, this.changeVisibleCount);
		RefreshGiftData();
	}

	/// <summary>
	/// Loads the row prefab and the second month card's record only when not already held.
	/// RefreshGiftData and AddGiftItem depend on both, so Init has to run before the first refresh.
	/// It also hooks the day-count labels and the level-up button to Player and City events.
	/// </summary>
	public void Init() {

		if (this.giftDataItemPrefab == null) {
			this.giftDataItemPrefab = Resources.Load("Prefab/GiftBagItem") as GameObject;
		}

		if (this.rechargeDataMonthCard2 == null) {
			this.rechargeDataMonthCard2 = DataManager.GetNewRechargeData(Constant.MONTH_CARD_RECHARGE_ID2);
		}

		this.buyLabel.text = LocalizationTool.GetText("buy");

		this.buyLabelMonthCard.text = LocalizationTool.GetText("buy");

		this.buyLabelMonthCard2.text = LocalizationTool.GetText("buy");

		Player.Instance.Event_MonthCardDaysChanged += MonthCardDaysChanged;
		Player.Instance.Event_SuperMonthCardDaysChanged += SuperMonthCardDaysChanged;

		flareBatch.GameCamera = GameSystem.Instance.mainCamera;
		flareBatch.FlareCamera = GameSystem.Instance.mainCamera;

		// Sets the button state now; the City level event keeps it current afterwards.
		UpdateLevelUpRewardButton();
		City.Instance.Event_LevelChanged += UpdateLevelUpRewardButton;
	}

	/// <summary>
	/// Caches the recharge record by ID, resolves its gift, then selects the sub-page: the month
	/// card ID shows the month card page holding both cards, and any other ID shows the gift bag
	/// page.
	/// </summary>
	public void CurrentGift() {
		if (this.rechargeData == null || this.rechargeData.ID != this.RechargeId) {
			this.rechargeData = DataManager.GetNewRechargeData(this.RechargeId);
		}

		this.giftData = DataManager.GetGiftData(this.rechargeData.Gifts);

		if (this.rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID) {
			monthCardPage.SetActive(true);
			giftBagPage.SetActive(false);
			levelUpRewardPage.SetActive(false);
		} else {
			monthCardPage.SetActive(false);
			giftBagPage.SetActive(true);
			levelUpRewardPage.SetActive(false);
		}
	}

	public void RefreshGiftData() {
		CurrentGift();

		// Earlier rows go back to the pool before new ones are added, so repeated refreshes do not
		// stack rows.
		RemoveAllGiftBagItems();

		// Each channel case fills the labels from PriceName: both card prices on the month card
		// page, one price otherwise.
		if (NetworkManager.channel == "a-lormevel") {
			if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID) {
				priceLabelMonthCard.text = rechargeData.PriceName;
				priceLabelMonthCard2.text = rechargeDataMonthCard2.PriceName;
			} else {
				priceLabel.text = rechargeData.PriceName;
			}
		} else if (NetworkManager.channel.Contains("lormevel-")) {
			if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID) {
				priceLabelMonthCard.text = rechargeData.PriceName;
				priceLabelMonthCard2.text = rechargeDataMonthCard2.PriceName;
			} else {
				priceLabel.text = rechargeData.PriceName;
			}
		} else {
			if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID) {
				priceLabelMonthCard.text = rechargeData.PriceName;
				priceLabelMonthCard2.text = rechargeDataMonthCard2.PriceName;
			} else {
				priceLabel.text = rechargeData.PriceName;
			}
		}

		if (this.giftData != null) {
			// The title key is built from the gift ID; for example, gift 7 reads the text for
			// super_gift_bag_7.
			titleLabel.text = LocalizationTool.GetText(string.Format("super_gift_bag_{0}", this.giftData.ID));

			// Each reward entry carries the item type in d1 and two values in d2, passed to Init
			// as its first and third arguments.
			foreach (Pair<int, Pair<int,int>> entry in this.giftData.RewardList) {
				GiftBagItem item = this.AddGiftItem(this.itemList);
				item.Init(entry.d2.d1, (ItemType)entry.d1, entry.d2.d2);
				this.giftBagItemList.Add(item);
			}
			// Reposition lays out the grid after all rows are parented to it.
			this.itemList.Reposition();
		}

		if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID) {
			// The second card's reward rows come from its DailyGiftID, not from its Gifts field.
			GiftData gift2 = DataManager.GetGiftData(this.rechargeDataMonthCard2.DailyGiftID);
			foreach (Pair<int, Pair<int,int>> entry in gift2.RewardList) {
				GiftBagItem item = this.AddGiftItem(this.monthCard2ItemList);
				item.Init(entry.d2.d1, (ItemType)entry.d1, entry.d2.d2);
				this.giftBagItemList.Add(item);
			}
			this.monthCard2ItemList.Reposition();
		}

		// Buttons are set before the month card titles and day counts are written.
		this.RefreshConfirmButton();

		if (this.rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID) {
			this.titleLabelMonthCard.text = LocalizationTool.GetText("month_card");
			this.titleLabelMonthCard2.text = LocalizationTool.GetText("month_card2");
		
			this.monthCardDaysLabel.text = string.Format(LocalizationTool.GetText("month_card_days"), Player.MonthCardDays);
			this.monthCardDaysLabel2.text = string.Format(LocalizationTool.GetText("month_card_days"), Player.SuperMonthCardDays);
		}
	}

	/// <summary>
	/// Reparenting a pooled row keeps its world transform, so its local scale can differ under the
	/// new grid; resetting to 1 covers both reused and new rows.
	/// </summary>
	public GiftBagItem AddGiftItem(UIGrid pGrid) {
		GiftBagItem item;
		if (this.recycledGiftBagItemQueue.Count > 0) {
			item = this.recycledGiftBagItemQueue.Dequeue();
			item.transform.parent = pGrid.transform;
		} else {
			GameObject instance = NGUITools.AddChild(pGrid.gameObject, this.giftDataItemPrefab);
			item = instance.GetComponent<GiftBagItem>();
		}

		item.transform.localScale = new Vector3(1,1,1);

		return item;
	}

	/// <summary>
	/// Rows are parked under recycle, and the list is cleared after the loop because it cannot
	/// change while being enumerated.
	/// </summary>
	public void RemoveAllGiftBagItems() {
		foreach (GiftBagItem item in this.giftBagItemList) {
			this.recycledGiftBagItemQueue.Enqueue(item);
			item.transform.parent = this.recycle;
		}
		this.giftBagItemList.Clear();
	}

	/// <summary>
	/// Three outcomes: claim through the server when the level is high enough and the reward is not
	/// yet gained, show a level-too-low dialog when the level is short, and do nothing once the
	/// reward is gained.
	/// </summary>
	public void ButtonLevelUpRewardOnClick () {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		
		if (City.CityLevel >= Constant.NEWB_REWARD_LEVEL && !Player.HasGainedLevelUpReward) {
			//try to gain the level up reward
			NetworkManager.GainLevelUpReward(GainLevelUpRewardCallback);
		} else if (City.CityLevel < Constant.NEWB_REWARD_LEVEL) {
			UISystem.ShowDialog(LocalizationTool.GetText("newb_reward_level_not_enough"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
		}
	}

	/// <summary>
	/// Only a CODE_OK reply shows the rewards, marks the reward gained and updates the button;
	/// other codes are only logged. Both close actions of the reward dialog hide this page.
	/// </summary>
	private void GainLevelUpRewardCallback(SimpleJson.JsonObject data) {
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GainLevelUpRewardCallback --------------- with code:{0} data:{1}", code,
		                        data));
		if (NetworkManager.CODE_OK == code) {
			SimpleJson.JsonObject reward = data["reward"] as SimpleJson.JsonObject;

			UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"), ItemHelper.ReceiveItems (reward, false), false, null,
			                          OnLevelUpRewardDialogClose, OnLevelUpRewardDialogClose);
			
			Player.HasGainedLevelUpReward = true;
			UpdateLevelUpRewardButton();
		}
	}

	private void OnLevelUpRewardDialogClose() {
		this.SetPageVisible(false);
	}

	/// <summary>
	/// PayGiftIds holds three states for a gift: absent means not bought, so payment starts; false
	/// means paid but not collected, so it is claimed; true means collected, so the click does
	/// nothing.
	/// </summary>
	public void BuyOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if (Player.PayGiftIds.ContainsKey(this.rechargeData.ID)) {
			if (!Player.PayGiftIds[this.rechargeData.ID]) {
				NetworkManager.PayGiftRecv(this.rechargeData.ID, this.PayGiftRecvFinish);
			}
		} else {
			payRechargeId = this.rechargeData.ID;
			NetworkManager.Instance.PayStart(this.rechargeData.Price, this.rechargeData.ID, this.PayStartFinish);
		}
	}

	/// <summary>
	/// With days left on the first card, the click claims its diamonds, or shows a dialog if they
	/// were already claimed. With no days left, or on a gift that is not the month card, it starts
	/// a payment for rechargeData.
	/// </summary>
	public void BuyMonthCardOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if (this.rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID && Player.MonthCardDays > 0) {
			if (this.rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID) {
				if (Player.MonthCardRecv) {
					UISystem.ShowDialog(LocalizationTool.GetText("has_gain"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
				} else {
					NetworkManager.MonthCardRecv(this.MonthCardRecvFinish);
				}
			}
		} else {
			payRechargeId = this.rechargeData.ID;
			NetworkManager.Instance.PayStart(this.rechargeData.Price, this.rechargeData.ID, this.PayStartFinish);
		}
	}

	/// <summary>
	/// Same flow as the first card, but it uses the super card's days and claim flag, and payment
	/// goes through rechargeDataMonthCard2. This is why payRechargeId can differ from
	/// rechargeData.ID.
	/// </summary>
	public void BuyMonthCard2OnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if (this.rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID && Player.SuperMonthCardDays > 0) {
			if (this.rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID) {
				if (Player.SuperMonthCardRecv) {
					UISystem.ShowDialog(LocalizationTool.GetText("has_gain"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
				} else {
					NetworkManager.SuperMonthCardRecv(this.SuperMonthCardRecvFinish);
				}
			}
		} else {
			payRechargeId = this.rechargeDataMonthCard2.ID;
			NetworkManager.Instance.PayStart(this.rechargeDataMonthCard2.Price, this.rechargeDataMonthCard2.ID, this.PayStartFinish);
		}
	}

	/// <summary>
	/// On success, the server's orderGo value and, when present, agame_pay_notify are handed to the
	/// SDK together with the player UID and the chosen record's name and price.
	/// </summary>
	private void PayStartFinish(SimpleJson.JsonObject data) {
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("PayStartFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code) {

			NewRechargeData rechargeDataTemp = this.rechargeData;
			// Only the second month card ID switches the record; any other ID uses the current
			// rechargeData.
			if (payRechargeId == Constant.MONTH_CARD_RECHARGE_ID2) {
				rechargeDataTemp = this.rechargeDataMonthCard2;
			}

			string orderGO = data["orderGo"].ToString();
			// Stays empty when the reply has no agame_pay_notify key.
			string callbackUrl = string.Empty;
			if (data.ContainsKey("agame_pay_notify")) {
				callbackUrl = data["agame_pay_notify"].ToString();
			}

			if (NetworkManager.channel.Contains("lormevel-")) {
				AndroidInterfaces.CallSdkPay(Player.UID.ToString(), rechargeDataTemp.Name, rechargeDataTemp.Price, orderGO, callbackUrl);
			} else {
				AndroidInterfaces.CallSdkPay(Player.UID.ToString(), rechargeDataTemp.Name, rechargeDataTemp.Price, orderGO, callbackUrl);
			}
		}
	}

	/// <summary>
	/// Records a paid gift-bag ID as false (paid, not collected) so RefreshConfirmButton turns it
	/// into a collect button. An ID already present is not added again, and IDs that are not gift
	/// bags are not recorded.
	/// </summary>
	public void PaySuccessFinish(SimpleJson.JsonObject data) {
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("PaySuccessFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code) {
			SimpleJson.JsonObject detail = data["detail"] as SimpleJson.JsonObject;
			int payId = System.Convert.ToInt32(detail["payid"]);
			if (Player.IsGiftBagRechargeId(payId) && !Player.PayGiftIds.ContainsKey(payId)) {
				Player.PayGiftIds.Add(payId, false);
			}

			this.RefreshConfirmButton();

		}
	}

	/// <summary>
	/// The diamond amount is added to YuanBao and shown in a dialog. The page closes only when the
	/// super card is also collected or has no days, leaving nothing else to claim; that check runs
	/// before MonthCardRecv is set.
	/// </summary>
	private void MonthCardRecvFinish(SimpleJson.JsonObject data) {
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("MonthCardRecvFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code) {
			Player.YuanBao += System.Convert.ToInt32(data["diamond"]);

			if (Player.SuperMonthCardRecv || Player.SuperMonthCardDays <= 0) {
				this.SetPageVisible(false);
				UISystem.Instance.cityUI.ShowMonthCardDot(false);
			}

			UISystem.ShowDialog(string.Format(LocalizationTool.GetText("gain_month_card_diamond"), System.Convert.ToInt32(data["diamond"]) ), 
			                    string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
			Player.MonthCardRecv = true;

			this.RefreshConfirmButton();
		}
	}

	/// <summary>
	/// Mirror of MonthCardRecvFinish for the super card, except that the reward is an item set
	/// passed through ItemHelper.ReceiveItems instead of diamonds.
	/// </summary>
	private void SuperMonthCardRecvFinish(SimpleJson.JsonObject data) {
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("SuperMonthCardRecvFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code) {

			if (Player.MonthCardRecv || Player.MonthCardDays <= 0) {
				this.SetPageVisible(false);
				UISystem.Instance.cityUI.ShowMonthCardDot(false);
			}

			Player.SuperMonthCardRecv = true;
			SimpleJson.JsonObject reward = data["reward"] as SimpleJson.JsonObject;

			UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"), ItemHelper.ReceiveItems(reward), false, string.Empty, null, null);

			this.RefreshConfirmButton(); 
		}
	}

	/// <summary>
	/// Marks the current gift collected and shows a success dialog whose callback shows the hero
	/// soul conversion tip for the received items. It then lets cityUI recheck its gift bag button
	/// and hides the page.
	/// </summary>
	private void PayGiftRecvFinish(SimpleJson.JsonObject data) {
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("PayGiftRecvFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code) {
			Player.PayGiftIds[this.rechargeData.ID] = true;

			if (data.ContainsKey("reward")) {
				SimpleJson.JsonObject reward = data["reward"] as SimpleJson.JsonObject;
				RewardDataObject rewardResult = ItemHelper.ReceiveItems(reward);
				UISystem.ShowDialog(LocalizationTool.GetText("receive_gift_success"), string.Empty, ConfirmStyle.NoButton, XiaoChanStyle.auto, null,
				                    () => {
					UISystem.Instance.rewardDlg.ShowHeroConvertToHeroSoulTip(rewardResult.convertedHeroSoulList);
				});
			}

			if (Player.IsGiftBagRechargeId(this.rechargeData.ID)) {
				UISystem.Instance.cityUI.CheckGiftBagButton();
			}
			this.SetPageVisible(false);
		}
	}

	public void BlackOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		this.SetPageVisible(false);
	}

	/// <summary>
	/// Returns early until CurrentGift has loaded a record. The first branch covers a paid but
	/// uncollected gift bag. The second resets all red and gray buttons, then sets each month card
	/// from its days left and claim flag, or shows the buy group for an unbought gift.
	/// </summary>
	public void RefreshConfirmButton() {
		if (rechargeData == null) {
			return;
		}

		/*
		 * 礼包
		 */
		if (Player.PayGiftIds.ContainsKey(this.rechargeData.ID) && !Player.PayGiftIds[this.rechargeData.ID] && this.rechargeData.ID != Constant.MONTH_CARD_RECHARGE_ID) {
			this.buyObj.SetActive(false);
			
			this.redButton.SetActive(true);
			this.grayButton.SetActive(false);
			
			this.gainLabel.gameObject.SetActive(true);
			this.gainLabel.text = LocalizationTool.GetText("gain");

			itemSprite.color = Constant.ColorByteToFloat(255, 255, 255, 255);
		} else {
			this.redButton.SetActive(true);
			this.redButtonMonthCard.SetActive(true);
			this.redButtonMonthCard2.SetActive(true);
			this.grayButton.SetActive(false);
			this.grayButtonMonthCard.SetActive(false);
			this.grayButtonMonthCard2.SetActive(false);

			/*
			 * 月卡1
			 */
			if (this.rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID) {
				// Example: with 5 days left and no claim yet, the get button, effect and
				// full-colour icon show and the city dot is lit. After claiming, the already
				// button shows and the icon dims to 125 of 255; the dot is cleared only if the
				// super card is also claimed.
				if (Player.MonthCardDays > 0) {
					this.buyObjMonthCard.SetActive(false);

					/*
					 * 按钮
					 */
					this.gainLabelMonthCard.gameObject.SetActive(true);
					this.gainLabelMonthCard.text = LocalizationTool.GetText("gain");
					this.getButton.gameObject.SetActive(true);
					this.buyButton.gameObject.SetActive(false);
					this.alreadyButton.gameObject.SetActive(false);

					if (Player.MonthCardRecv) {
						this.redButtonMonthCard.SetActive(false);
						this.startVFX.SetActive(false);

						itemSprite.color = Constant.ColorByteToFloat(125, 125, 125, 255);

						this.getButton.gameObject.SetActive(false);
						this.alreadyButton.gameObject.SetActive(true);

						if (Player.SuperMonthCardRecv) {
							UISystem.Instance.cityUI.ShowMonthCardDot(false);
						}
					} else {
						this.startVFX.SetActive(true);
						UISystem.Instance.cityUI.ShowMonthCardDot(true);

						itemSprite.color = Constant.ColorByteToFloat(255, 255, 255, 255);
					}
				} else {
					this.gainLabelMonthCard.text = LocalizationTool.GetText("buy");
					this.buyObjMonthCard.SetActive(true);

					/*
					 * 按钮
					 */
					this.gainLabelMonthCard.gameObject.SetActive(false);
					this.alreadyButton.gameObject.SetActive(false);
					this.getButton.gameObject.SetActive(false);
					this.buyButton.gameObject.SetActive(true);

					itemSprite.color = Constant.ColorByteToFloat(255, 255, 255, 255);
					startVFX.SetActive(true);
				}

				// Same rules for the super card with its own buttons, effect and icon; either card
				// left unclaimed turns the city dot on.
				if (Player.SuperMonthCardDays > 0) {
					this.buyObjMonthCard2.SetActive(false);

					/*
					 * 按钮
					 */
					this.gainLabelMonthCard2.gameObject.SetActive(true);
					this.gainLabelMonthCard2.text = LocalizationTool.GetText("gain");
					this.alreadyButton2.gameObject.SetActive(false);
					this.buyButton2.gameObject.SetActive(false);
					this.getButton2.gameObject.SetActive(true);

					if (Player.SuperMonthCardRecv) {
						this.redButtonMonthCard2.SetActive(false);
						this.startVFX2.SetActive(false);

						this.getButton2.gameObject.SetActive(false);
						this.alreadyButton2.gameObject.SetActive(true);

						itemSprite2.color = Constant.ColorByteToFloat(125, 125, 125, 255);

						if (Player.MonthCardRecv) {
							UISystem.Instance.cityUI.ShowMonthCardDot(false);
						}
					} else {
						UISystem.Instance.cityUI.ShowMonthCardDot(true);
						this.startVFX2.SetActive(true);

						itemSprite2.color = Constant.ColorByteToFloat(255, 255, 255, 255);
					}
				} else {
					this.gainLabelMonthCard2.text = LocalizationTool.GetText("buy");
					this.buyObjMonthCard2.SetActive(true);

					/*
					 * 按钮
					 */
					this.gainLabelMonthCard2.gameObject.SetActive(false);
					this.alreadyButton2.gameObject.SetActive(false);
					this.getButton2.gameObject.SetActive(false);
					this.buyButton2.gameObject.SetActive(true);

					itemSprite2.color = Constant.ColorByteToFloat(255, 255, 255, 255);
					startVFX2.SetActive(true);
				}
			} else {
				this.buyObj.SetActive(true);
				this.gainLabel.gameObject.SetActive(false);
			}
		}	
	}

	/// <summary>
	/// Event handlers hooked in Init; they refresh only the day-count text, not the buttons.
	/// </summary>
	public void MonthCardDaysChanged() {
		this.monthCardDaysLabel.text = string.Format(LocalizationTool.GetText("month_card_days"), Player.MonthCardDays);
	}

	public void SuperMonthCardDaysChanged() {
		this.monthCardDaysLabel2.text = string.Format(LocalizationTool.GetText("month_card_days"), Player.SuperMonthCardDays);
	}

	private void HandleThisQuitQueue(BaseUI cityUI) {
		UnLoadAtlas();
	}

	/// <summary>
	/// Loads the LessUsed atlas bundle on first use, or goes straight to AfterLoadAtlas when a
	/// bundle is already held.
	/// </summary>
	public void LoadAtlas(bool justLoad=false) {
		if(AssetBundle == null) {
			ArtResManager.LoadAtlasRes( ArtResManager.LessUsed_Res_Path, BundleRequestFinished);
		} else {
			AfterLoadAtlas();
		}
	}
	
	/// <summary>
	/// Stores the bundle, takes the UIAtlas from its LessUsed prefab and assigns it to every sprite
	/// in atlasSprites, then shows and fills the page.
	/// </summary>
	void BundleRequestFinished(string error , string text, AssetBundle recieveBundle) {
		AssetBundle = recieveBundle;
		
		activityAtlas = (assetBundle.Load("LessUsed", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		SetSpriteAtlas(activityAtlas);
		
		////load after atlas load
		AfterLoadAtlas();

	}
	
	/// <summary>
	/// Clears the sprites' atlas before the bundle is unloaded, so the sprites no longer point at
	/// it.
	/// </summary>
	public void UnLoadAtlas() {
		SetSpriteAtlas(null);
		if(AssetBundle!=null) {
			ArtResManager.UnloadAtlasRes(ArtResManager.LessUsed_Res_Path, AssetBundle, true);
		}
		if(activityAtlas!=null) {
			activityAtlas = null;
		}
	}
	
	/// <summary>
	/// Passing null detaches every listed sprite from its atlas.
	/// </summary>
	public void SetSpriteAtlas(UIAtlas atlas) {	
        foreach (UISprite sprite in Sprites) {
			sprite.atlas = atlas;
		}
	}
}
