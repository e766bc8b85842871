/*
 * Drives the vassal page: it requests the vassal list from the server, shows it in a pooled,
 * wrapping scroll list sorted by robber count, totals each resource's tax rate into a second
 * pooled grid, and runs the cooldown of the tax button. Server replies flow through
 * GetVassalDataCallback or TaxVassalsCallback, which rebuild vassalList and then call
 * RefreshVassals, RefreshVassalResourceRate and RefreshTitle in that order. Init must run before
 * the page is first shown, because it fills both item pools and subscribes the list and event
 * handlers. Per-frame work is split: UpdateFunc runs only while the page is visible, while the tax
 * countdown hangs on GameSystem's update event and keeps counting when the page is hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public class VassalsUI : BaseUI
{
	/// <summary>
	/// Size of the pool of vassal rows; RefreshVassals never shows more rows than this, however
	/// many vassals the server returns.
	/// </summary>
	public const int Max_Vassal_Item_Count = 6;
	/// <summary>
	/// Seconds between calls that ask every shown row to check its resource animation.
	/// </summary>
	public const float Tax_Increased_Check_Interval = 3f;
	public UILabel title;
	public UIGrid vassalsGrid;
	public UIScrollView vassalScrollView;
	public UIGrid resourcesGrid;
	public UIWrapContent wrapContent;
	public Transform recycled;
	public UILabel buttonTaxLabel;
	public UILabel buttonTaxTimeLabel;
	public UISprite backgroundBlackSprite;
	public UISprite backgroundBrownSprite;
	public UISprite foregroundGreenSprite;
	public UISprite foregroundGreySprite;
	public UISprite foregroundRed;
	public GameObject noVassalObject;
	public UILabel noVassalTextLabel;
	public UISprite naughtyFaceSprite;
	public UIShake invadeButtonShake;
	public Transform helpTransform;

	/// <summary>
	/// Filled in Start from the inspector sprites, so any code can read these colours through the
	/// class without a reference to the page.
	/// </summary>
	public static Color BackgroundBlack;
	public static Color BackgroundBrown;
	public static Color ForegroundGreen;
	public static Color ForegroundGrey;
	public static Color ForegroundRed;

	private GameObject vassalItemPrefab;
	private GameObject vassalResourceItemPrefab;

	private float taxDuration;
	private long lastTaxTime;

	private bool isButtonTaxEnable;

	/// <summary>
	/// Server data for the vassals, rebuilt on each reply and sorted by SortByRobber; index i is
	/// drawn by the wrap row whose real index is -i.
	/// </summary>
	private List<Vassal> vassalList = new List<Vassal>();
	/// <summary>
	/// Rows parented under vassalsGrid and in use; rows move between this list and the recycled
	/// one, and none are created after InitVassalItems.
	/// </summary>
	private List<VassalItem> vassalItemList = new List<VassalItem>();
	private List<VassalItem> recycledVassalItemList = new List<VassalItem>();

	private List<VassalResourceRateItem> vassalResourceRateItemList = new List<VassalResourceRateItem>();
	private List<VassalResourceRateItem> recycledVassalResourceRateItemList = new List<VassalResourceRateItem>();
	/// <summary>
	/// Per-resource sum of tax rates, rebuilt from scratch on every RefreshVassalResourceRate call.
	/// </summary>
	private Dictionary<ResourceId, int> vassalResourceRateDict = new Dictionary<ResourceId, int>();
	
	//触发为税收提升的判定计时器
	private float taxIncreasedTimer; 

	/// <summary>
	/// Starts as a no-op; SetPageVisible adds the two visible-only checks on the first opening, and
	/// they are never removed.
	/// </summary>
	private Action UpdateFunc = () => { };
	private bool isPageFirstOpen = true;
	/// <summary>
	/// Set by RefreshVassals and consumed on the next visible frame, so the scroll view is reset
	/// after the wrap content has rebuilt its rows.
	/// </summary>
	private bool needRepositionVassals;

	public long LastTaxTime
	{
		// Converting the stored value to seconds elapsed: the server time is multiplied by 1000
		// before subtraction, e.g. server time 1000 and value 940000 give (1000000 - 940000) /
		// 1000 = 60. The getter reads the field just assigned, so the assignment must stay first.
		set
		{
			lastTaxTime = value;
			TaxDuration =
				Convert.ToSingle(GameSystem.GetCurrentServerTime() * 1000 - Convert.ToDouble(LastTaxTime)) / 1000;
		}

		get
		{
			return lastTaxTime;
		}
	}

	public float TaxDuration
	{
		set
		{
			taxDuration = value;
		}

		get
		{
			return taxDuration;
		}
	}

	/// <summary>
	/// Hides the page right after registering with UISystem, so the page starts closed.
	/// </summary>
	private void Start()
	{
		UISystem.Instance.vassalsUI = this;

		pageGameObject.SetActive(false);

		BackgroundBlack = backgroundBlackSprite.color;
		BackgroundBrown = backgroundBrownSprite.color;
		ForegroundGreen = foregroundGreenSprite.color;
		ForegroundGrey = foregroundGreySprite.color;
		ForegroundRed = foregroundRed.color;
	}

	void Update()
	{
		if(IsVisible)
		{
			UpdateFunc();
		}
	}

	/// <summary>
	/// Fills both pools under the recycled parent and hooks the handlers; calling it twice would
	/// add a second set of pooled rows and double every subscription.
	/// </summary>
	public void Init()
	{
		InitVassalItems();
		InitVassalResourceItems();

		wrapContent.onInitializeItem += InitializeVassalItem;
		City.Instance.Event_LevelChanged += UpdateNoVassalText;
		City.Instance.Event_SubCityCountChanged += UpdateInvadeButtonShake;
		Player.Instance.Event_VipLevelChanged += RefreshTitle;

		// With a custom sort, each Reposition orders the resource rows by SortByResourceRateDesc,
		// highest rate first.
		resourcesGrid.sorting = UIGrid.Sorting.Custom;
		resourcesGrid.onCustomSort = SortByResourceRateDesc;
	}

	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);

		if(visible)
		{
			// The first-time help tip is shown once ever, because the shown flag is saved before
			// the dialog opens.
			if(!OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.vassal))
			{
				OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.vassal, true);
				UISystem.ShowHelpTipOnceDialog(LocalizationTool.GetText("once_help_tip_vassal"), LocalizationTool.GetText("once_help_title_vassal"), helpTransform);
			}
			UpdateNoVassalText();
			// Kept hidden until the server reply reaches RefreshVassals, which decides whether the
			// empty-state view is needed.
			noVassalObject.SetActive(false);

			RefreshPage();

			// Only on the first opening: the tax countdown starts from taxDuration as it stands
			// then, e.g. after LastTaxTime was set, and the visible-only checks are added to
			// UpdateFunc exactly once.
			if(isPageFirstOpen)
			{
				ContinueTaxTimerOnFirstOpen();
				isPageFirstOpen = false;
				UpdateFunc += CkeckTaxIncreasedTimer;
				UpdateFunc += CheckIfNeedRepositionVassals;
			}
		}
		
	}

	#region UI CALLBACKS
	/// <summary>
	/// Clicks do nothing until the cooldown has enabled the button. With no vassals, or with any
	/// vassal whose robber count is above the threshold, a dialog is shown and no request is sent.
	/// </summary>
	public void TaxOnClick()
	{
		if(isButtonTaxEnable)
		{
			SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

			if(vassalList.Count > 0)
			{
				bool isExistRobberExceed = false;
				for(int i = 0; i < vassalList.Count;i++)
				{
					if(vassalList[i].robberCount > Constant.TAX_AVAILABLE_ROBBER_THRESHOLD)
					{
						isExistRobberExceed = true;
						break;
					}
				}
				
				if(isExistRobberExceed)
				{
					UISystem.ShowDialog(LocalizationTool.GetText("vassal_has_tax"));
				}
				else
				{
					NetworkManager.TaxVassals(TaxVassalsCallback);
				}
			}
			else
			{
				UISystem.ShowDialog(LocalizationTool.GetText("no_vassal_to_tax"));
			}
		}
	}

	public void GoInvadeOnClick()
	{
		UISystem.Instance.mainUI.ButtonArmyOnClick();
	}

	public void CloseOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		SetPageVisible(false);
	}
	#endregion

	/// <summary>
	/// Asynchronous: the page shows its old data until GetVassalDataCallback runs with a success
	/// code.
	/// </summary>
	public void RefreshPage()
	{
		NetworkManager.GetVassalData(GetVassalDataCallback);
	}

	/// <summary>
	/// Moves rows between the pool and the visible list until they match the vassal count, capped
	/// at the pool size; e.g. 8 vassals with 0 rows in use and 6 pooled adds 6. Then it sorts the
	/// data and sets the wrap range.
	/// </summary>
	private void RefreshVassals()
	{
		int deltaCount = 0;

		deltaCount = vassalList.Count - vassalItemList.Count;
		if(deltaCount > 0)
		{
			if(deltaCount > recycledVassalItemList.Count)
			{
				deltaCount = recycledVassalItemList.Count;
			}
			for(int index = 0; index < deltaCount; index++)
			{
				AddNewItemToVassalItemList();
			}
		}
		else
		{
			if(-deltaCount > vassalItemList.Count)
			{
				deltaCount = vassalItemList.Count;
			}
			for(int index = 0; index < -deltaCount; index++)
			{
				RecycleItemFromVassalItemList();
			}
		}

		vassalList.Sort(SortByRobber);

		// Wrap content counts real indices downward here, so 3 vassals give minIndex -2 and real
		// indices 0, -1 and -2, which InitializeVassalItem maps back to list indices 0 to 2.
		wrapContent.minIndex = -(vassalList.Count - 1);
		wrapContent.enabled = true;
		needRepositionVassals = true;

		// Makes the wrap content lay out its rows again, so each row is rebound to its vassal
		// through InitializeVassalItem.
		wrapContent.SortBasedOnScrollMovement();

		if(vassalList.Count > 0)
		{
			noVassalObject.SetActive(false);
		}
		else
		{
			noVassalObject.SetActive(true);
			// Flips the face sprite on each refresh that finds no vassals, so it alternates
			// between shown and hidden.
			naughtyFaceSprite.gameObject.SetActive(!naughtyFaceSprite.gameObject.activeSelf);
		}
	}

	/// <summary>
	/// Callback of the wrap content; a real index outside the list leaves the row unchanged.
	/// </summary>
	private void InitializeVassalItem(GameObject itemObj, int wrapIndex, int realIndex)
	{
		if(-realIndex >= 0 && -realIndex < vassalList.Count)
		{
			VassalItem vItem = itemObj.GetComponent<VassalItem>();
			vItem.Vassal = vassalList[-realIndex];
		}
	}

	/// <summary>
	/// Sums each vassal's rate for its resource, namely the tax-level table entry indexed by the
	/// resource id plus the VIP bonus, added once per vassal. E.g. two vassals on resource 3 with
	/// table values 5 and 7 and bonus 1 give 14, and the row shows 14*60 = 840.
	/// </summary>
	private void RefreshVassalResourceRate()
	{
		vassalResourceRateDict.Clear();

		for(int index = 0; index < vassalList.Count; index++)
		{
			if(vassalResourceRateDict.ContainsKey(vassalList[index].vassalResourceId))
			{
				vassalResourceRateDict[vassalList[index].vassalResourceId] += DataManager.GetVassalData(vassalList[index].taxLevel).ResourceIdToCount[Convert.ToInt32(vassalList[index].vassalResourceId)] + DataManager.GetVipData(Player.Vip).SubTaxSpeedPlus;
			}
			else
			{
				vassalResourceRateDict.Add(vassalList[index].vassalResourceId, DataManager.GetVassalData(vassalList[index].taxLevel).ResourceIdToCount[Convert.ToInt32(vassalList[index].vassalResourceId)] + DataManager.GetVipData(Player.Vip).SubTaxSpeedPlus);
			}
		}

		int deltaCount = 0;

		deltaCount = vassalResourceRateDict.Count - vassalResourceRateItemList.Count;

		// The resource pool holds one row per game resource, which is enough as long as every
		// vassal resource id is a key of GameSystem.Resources.
		if(deltaCount > 0)
		{
			for(int index = 0; index < deltaCount; index++)
			{
				AddNewItemToVassalResourceRateList();
			}
		}
		else
		{
			for(int index = 0; index < -deltaCount; index++)
			{
				RecycleItemFromVassalResourceRateItem();
			}
		}
		// Rows are filled in dictionary order; the custom sort applied by Reposition below then
		// sorts them by the rate just set.
		int i = 0;
		foreach (KeyValuePair<ResourceId,int> kvp in vassalResourceRateDict)
		{
			vassalResourceRateItemList[i].VassalResource = GameSystem.Resources[kvp.Key];
			vassalResourceRateItemList[i].Rate = kvp.Value*60;
			i++;
		}


		resourcesGrid.Reposition();

		resourcesGrid.GetComponentInParent<UIScrollView>().ResetPosition();
	}

	private void RefreshTitle()
	{
		// E.g. 3 vassals with a limit of 5 shows the localized sub-city text followed by " 3/5".
		title.text = String.Format(LocalizationTool.GetText("sub_city") + " {0}/{1}", vassalList.Count, City.SubCityLimit);
	}

	#region 下次tax的倒计时计算部分
	//重置税收计时器
	private void ResetTaxTimer()
	{
		// Restarts the cooldown at zero after a successful tax. The handler is removed before it
		// is added so it is subscribed exactly once, even if it was still running.
		TaxDuration = 0;
		isButtonTaxEnable = false;
		GameSystem.Instance.Event_Update -= CkeckTaxTimer;
		GameSystem.Instance.Event_Update += CkeckTaxTimer;
	}

	private void ContinueTaxTimerOnFirstOpen()
	{
		// If the full interval has already passed, the button is usable at once and no countdown
		// handler is hooked.
		if(taxDuration > Constant.COLLECT_TAX_INTERVAL)
		{
			isButtonTaxEnable = true;
		}
		else
		{
			isButtonTaxEnable = false;

			GameSystem.Instance.Event_Update += CkeckTaxTimer;
		}

		// Called once here so the label matches the state at once, before the first update tick.
		UpdateTaxTimer();
	}

	//判断税收按钮是否可用
	private void CkeckTaxTimer()
	{
		// Uses unscaled real time, so the countdown runs regardless of the game time scale. Once
		// past the interval, the handler unhooks itself.
		taxDuration += RealTime.deltaTime;
		if(taxDuration > Constant.COLLECT_TAX_INTERVAL)
		{
			isButtonTaxEnable = true;

			GameSystem.Instance.Event_Update -= CkeckTaxTimer;
		}

		UpdateTaxTimer();
	}

	//更新倒计时时间
	private void UpdateTaxTimer()
	{
		if(taxDuration > Constant.COLLECT_TAX_INTERVAL)
		{
			buttonTaxLabel.gameObject.SetActive(true);
			buttonTaxTimeLabel.gameObject.SetActive(false);
		}
		else
		{
			buttonTaxLabel.gameObject.SetActive(false);
			buttonTaxTimeLabel.gameObject.SetActive(true);


			string durationString;
			// Remaining seconds, rounded to the nearest integer by Convert.ToInt32; e.g. 3600 -
			// 3000.4 gives 600, shown as "10:00". Minutes are not capped at 59, so 7200 seconds
			// left shows "120:00".
			int duration = Convert.ToInt32(Constant.COLLECT_TAX_INTERVAL - taxDuration);
			int minute = duration / 60;
			int second = duration % 60;
			durationString = String.Format("{0:00}:{1:00}", minute, second);

			buttonTaxTimeLabel.text = durationString;
		}
	}

	//检查税收提升提示
	private void CkeckTaxIncreasedTimer()
	{
		taxIncreasedTimer += RealTime.deltaTime;
		if(taxIncreasedTimer > Tax_Increased_Check_Interval)
		{
			// Reset to zero rather than reduced by the interval, so any time beyond 3 seconds is
			// dropped.
			taxIncreasedTimer = 0;
			for(int i = 0;i<vassalItemList.Count; i++)
			{
				vassalItemList[i].CheckResourceValueAnimation();
			}
		}
	}
	#endregion

	//检查是否需要Reposition Vassals
	private void CheckIfNeedRepositionVassals()
	{
		if(needRepositionVassals)
		{
			needRepositionVassals = false;

			vassalScrollView.ResetPosition();
		}
	}

	/// <summary>
	/// Creates the six rows under the recycled parent; they are only moved between parents
	/// afterwards, never destroyed.
	/// </summary>
	private void InitVassalItems()
	{
		vassalItemPrefab = Resources.Load("Prefab/VassalItem") as GameObject;

		for(int i = 0;i<Max_Vassal_Item_Count; i++)
		{
			GameObject instance = NGUITools.AddChild(recycled.gameObject, vassalItemPrefab);

			VassalItem vItem = instance.GetComponent<VassalItem>();

			instance.name = i.ToString();
			recycledVassalItemList.Add(vItem);
		}
	}

	private void InitVassalResourceItems()
	{
		vassalResourceItemPrefab = Resources.Load("Prefab/VassalResourceRateItem") as GameObject;

		for(int i = 0;i<GameSystem.Resources.Count; i++)
		{
			GameObject instance = NGUITools.AddChild(recycled.gameObject, vassalResourceItemPrefab);

			VassalResourceRateItem vrItem = instance.GetComponent<VassalResourceRateItem>();

			instance.name = i.ToString();
			recycledVassalResourceRateItemList.Add(vrItem);
		}
	}

	private VassalItem AddNewItemToVassalItemList()
	{
		// Always takes the first pooled row; returns null with a warning when the pool is empty,
		// and callers ignore the return value.
		if(recycledVassalItemList.Count > 0)
		{
			VassalItem vItem = recycledVassalItemList[0];
			vItem.transform.parent = vassalsGrid.transform;
			
			recycledVassalItemList.Remove(vItem);
			vassalItemList.Add(vItem);
			
			return vItem;
		}
		else
		{
			Debug.LogWarning("AddNewItemToVassalItemList : No More Item can be Added");
			return null;
		}
	}

	private void RecycleItemFromVassalItemList()
	{
		if(vassalItemList.Count > 0)
		{
			// Returns the first row in use to the pool; rows are interchangeable, because the wrap
			// content rebinds data by position.
			VassalItem vItem = vassalItemList[0];
			vItem.transform.parent = recycled;
			
			vassalItemList.Remove(vItem);
			recycledVassalItemList.Add(vItem);
		}
		else
		{
			Debug.LogWarning("RecycleVassalItemFromVassalItemList : No More Item can be Recycled");
		}
	}

	private VassalResourceRateItem AddNewItemToVassalResourceRateList()
	{
		if(recycledVassalResourceRateItemList.Count > 0)
		{
			VassalResourceRateItem vrItem = recycledVassalResourceRateItemList[0];
			vrItem.transform.parent = resourcesGrid.transform;
			
			recycledVassalResourceRateItemList.Remove(vrItem);
			vassalResourceRateItemList.Add(vrItem);
			
			return vrItem;
		}
		else
		{
			Debug.LogWarning("AddNewItemToVassalResourceRateList : No More Item can be Added");
			return null;
		}
	}

	private void RecycleItemFromVassalResourceRateItem()
	{
		if(vassalResourceRateItemList.Count > 0)
		{
			VassalResourceRateItem vrItem = vassalResourceRateItemList[0];
			vrItem.transform.parent = recycled;
			
			vassalResourceRateItemList.Remove(vrItem);
			recycledVassalResourceRateItemList.Add(vrItem);
		}
		else
		{
			Debug.LogWarning("RecycleItemFromVassalResourceRateItem : No More Item can be Recycled");
		}
	}

	/// <summary>
	/// Removes the vassal locally and redraws without asking the server; City.SubCityCount is kept
	/// equal to the list length, as in the server callbacks.
	/// </summary>
	public void BootOutVassal(Vassal whichVassal)
	{
		vassalList.Remove(whichVassal);
		City.SubCityCount = vassalList.Count;

		RefreshVassals();
		RefreshVassalResourceRate();
		RefreshTitle();
	}

	private void UpdateNoVassalText()
	{
		// Cities below level 2 get the tip explaining that vassals are not yet possible instead of
		// the plain empty-list tip.
		if(City.CityLevel < 2)
		{
			noVassalTextLabel.text = LocalizationTool.GetText("cannot_vassal_tip");
		}
		else
		{
			noVassalTextLabel.text = LocalizationTool.GetText("no_vassal_tip");
		}
	}

	private void UpdateInvadeButtonShake()
	{
		// The invade button shakes while there is still room for another sub-city.
		if(City.SubCityCount < City.SubCityLimit)
		{
			invadeButtonShake.StartShake(false);
		}
		else
		{
			invadeButtonShake.StopShake();
		}
	}

	#region Sorting Methods
	//Sort by Vassal.ResourceRate Desc
	private int SortByResourceRateDesc(Transform a, Transform b)
	{
		// Negated difference, so a higher rate sorts first; e.g. rates 840 and 120 give -720.
		return -(a.GetComponent<VassalResourceRateItem>().Rate - b.GetComponent<VassalResourceRateItem>().Rate);
	}
	#endregion

	#region Server Callback
	private void GetVassalDataCallback(JsonObject data)
	{
		// Any code other than CODE_OK leaves the current list and UI unchanged.
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GetVassalDataCallback --------------- with code:{0} data:{1}",code,data));
		if(code == NetworkManager.CODE_OK)
		{
			vassalList.Clear();

			JsonArray users = data["users"] as JsonArray;
			for(int i = 0; i< users.Count; i++)
			{
				Vassal vassal = new Vassal();
				JsonObject user = users[i] as JsonObject;
				vassal.playerId = Convert.ToInt32(user["subID"]);
				vassal.playerName = Convert.ToString(user["subNick"]);
				vassal.currrentLevel = Convert.ToInt32(user["subLevel"]);
				vassal.tBid = Convert.ToInt32(user["tbid"]);
				vassal.taxStartTime = Convert.ToInt64(user["taxTime"]);
				vassal.vassalResourceId = (ResourceId)Convert.ToInt32(user["taxResID"]);
				vassal.taxLevel = Convert.ToInt32(user["taxlv"]);
				vassal.robberCount = Convert.ToInt32(user["robberNum"]);
				vassal.headIcon = Convert.ToInt32(user["headIcon"]);

				vassalList.Add(vassal);
			}

			// Count and list are set before the refresh calls, since RefreshTitle and the wrap
			// range read vassalList.Count.
			City.SubCityCount = vassalList.Count;
			RefreshVassals();

			RefreshVassalResourceRate();
			RefreshTitle();
		}
	}

	private void TaxVassalsCallback(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("TaxVassalsCallback --------------- with code:{0} data:{1}",code,data));
		if(code == NetworkManager.CODE_OK)
		{
			JsonObject reward = data["reward"] as JsonObject;
			// Parallel arrays: id[i] is a resource id and num[i] the amount added to it and shown
			// as a change.
			JsonArray id = reward["id"] as JsonArray;
			JsonArray num = reward["num"] as JsonArray;

			for(int i = 0; i< id.Count; i++)
			{
				GameSystem.ChangeResourceCount((ResourceId)Convert.ToInt32(id[i]), Convert.ToInt32(num[i]));

				UISystem.DisplayResourceChanged(GameSystem.Resources[(ResourceId)Convert.ToInt32(id[i])], Convert.ToInt32(num[i]));
			}

			vassalList.Clear();

			JsonArray users = data["users"] as JsonArray;
			for(int i = 0; i< users.Count; i++)
			{
				Vassal vassal = new Vassal();
				JsonObject user = users[i] as JsonObject;
				vassal.playerId = Convert.ToInt32(user["subID"]);
				vassal.playerName = Convert.ToString(user["subNick"]);
				vassal.currrentLevel = Convert.ToInt32(user["subLevel"]);
				vassal.tBid = Convert.ToInt32(user["tbid"]);
				vassal.taxStartTime = Convert.ToInt64(user["taxTime"]);
				vassal.vassalResourceId = (ResourceId)Convert.ToInt32(user["taxResID"]);
				vassal.taxLevel = Convert.ToInt32(user["taxlv"]);
				vassal.robberCount = Convert.ToInt32(user["robberNum"]);
				// The last tax amount per vassal is read only in this reply; rows built from
				// GetVassalDataCallback leave it at its default.
				vassal.lastTaxCount = Convert.ToInt32(user["taxNum"]);
				vassal.headIcon = Convert.ToInt32(user["headIcon"]);

				vassalList.Add(vassal);
			}

			// Sets the elapsed time from the server's levy time, but ResetTaxTimer below sets it
			// back to zero and restarts the countdown.
			LastTaxTime = Convert.ToInt64(data["levyTime"]);

			City.SubCityCount = vassalList.Count;

			RefreshVassals();

			RefreshVassalResourceRate();
			RefreshTitle();

			ResetTaxTimer();
		}
	}
	#endregion

	public void VassalHelpOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_vassal"), LocalizationTool.GetText("help_title_vassal") );
	}
	/// <summary>
	/// Descending by robber count, then by tBid: e.g. a with 2 robbers and tBid 5 against b with 1
	/// robber and tBid 9 gives -(100000 - 4) = -99996, so a comes first. Robber count wins only
	/// while tBid differences stay below 100000.
	/// </summary>
	private int SortByRobber(Vassal a, Vassal b)
	{
		return -((a.robberCount-b.robberCount)*100000 + (a.tBid-b.tBid));
	}
}
