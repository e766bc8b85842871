/*
 * Drives the activity window: it builds a side list of activity tabs, shows one activity page at a
 * time, fills each page with reward rows and handles the server replies for claiming them. Opening
 * goes SetPageVisible(true) → LoadAtlas → (async bundle load → BundleRequestFinished) →
 * AfterLoadAtlas → SwitchActivity, and quitting the UI queue unloads the bundle again. Reward rows
 * are pooled per activity in dictionaries keyed by day, level or ID, and are created only when
 * missing, never removed. Activity.DataDirty decides per activity whether a page rebuilds its rows
 * or only reapplies the dynamic atlas to rows it already has. The Update loop runs the eat-baozi
 * countdown while the page is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 活动页面
/// </summary>
public class ActivityUI : BaseUI, IDynamicUIRes
{


	/// <summary>
	/// Seconds between two baozi disappearing in the eat animation; also the timer's starting
	/// value.
	/// </summary>
	private const float Bao_Zi_Interval = 0.5f;

	/// <summary>
	/// Number of baozi sprites shown at the start of the eat animation; the BaoZiCount setter walks
	/// baoZis up to this index, so the array needs at least this many entries.
	/// </summary>
	private const int Bao_Zi_Count_Max = 5;

	#region [UI Element Define]

	/// <summary>
	/// Sprites on the page itself that take the dynamic atlas; SetSpriteAtlas sets them when the
	/// bundle loads and clears them on unload.
	/// </summary>
	public UISprite[] activityAtlasSprites;                 // 活动页图集     
	public UIGrid activitySummaryGrid;                            // 活动导航
	public UIScrollView activitySummaryScrollView;                // 活动导航
	public GameObject activityPageCommon;                  // 活动一般页面
	public GameObject activityPageDailyTask;                  // 活动每日任务
	public GameObject activityPageExchange;                  // 活动兑换码
	public GameObject activityPageAP;                  	   // 活动吃饱子
	public GameObject activityPageMonthCardPurchase;  	   // 活动月卡团购
	public GameObject activityPageGrowFund;               // 活动成长基金
	
	
	public UILabel titleLabel;                                    // 标题 
	
	// 开服登陆奖励
	public GameObject loginRewardRegion;                          // 开服登陆奖励区域
	public UITable loginRewardTable;                              // 登陆奖励列表

	// 月签到
	public GameObject monthCheckInRegion;                          // 月签到区域
	public UITable monthCheckInTable;                              // 月签到列表
	public UIScrollView monthCardScrollView;                              // 月签到列表
	
	// 城堡等级奖励
	public GameObject cityLevelUpRewardRegion;                    // 城堡等级奖励区域
	public UITable cityLevelUpRewardTable;                        // 城堡等级奖励列表
	
	// 主角等级奖励
	public GameObject heroLevelUpRewardRegion;                    // 主角等级奖励区域
	public UITable heroLevelUpRewardTable;                        // 主角等级奖励列表
	
	// 元宝奖励
	public GameObject ybRewardRegion;                             // 元宝奖励区域
	public UITable ybRewardTable;                                 // 元宝奖励列表
	
	// 在线奖励
	public GameObject onlineRewardRegion;                         // 在线奖励区域
	public UITable onlineRewardTable;                             // 在线奖励列表

	// 成长基金
	public GameObject growFundBuyContent;                         // 成长基金购买框
	public UITable growFundTable;                                 // 成长基金列表
	public UILabel needVipLabel;                                  // 需要VIP
	public UILabel myVipLabel;                                    // 我的VIP
	
	// 月卡团购 
	public UITable monthCardGroupPurchaseTable;                   // 月卡奖励列表
	public UILabel monthCardPurchaseCountLabel;                   // 月卡奖励购买数量
	
	
	
	// 每日任务
	public GameObject boxClosed;                                         // 每日任务关闭宝箱
	public GameObject boxOpen;                                         // 每日任务开启宝箱
	public UITable dailyTaskTable;                                // 每日任务列表
	public UILabel taskPromptLabel;                                    // 每日任务提示文本
	public UILabel boxRewardLabel;                                    // 宝箱奖励文本

	// 兑换码
	public UILabel exchangeCodeLabel;                                 // 兑换码
	public UIInput exchangeInput;                                 // 兑换输入

	// 领取AP
	public GameObject[] baoZis;
	public GameObject girlEye;
	public GameObject heart;
	public GameObject buttonStartEat;

	// AP
	public UILabel apLabel;
	/// <summary>
	/// Popup that shows the AP gained from eating, filled in by EatBaoZiFinish.
	/// </summary>
	public ResourceChangeItem apChangeItem;


	#endregion



	#region [Item Prefab]

	private GameObject activityItemPrefab;                      // 活动奖励Prefab
	private GameObject activitySummaryPrefab;						// 活动导航Prefab

	#endregion

	/// <summary>
	/// Selected tab; SwitchActivity, ItemOnClick and the reward callbacks all read its ActivityId,
	/// so it has to be set before any of them runs.
	/// </summary>
	private ActivitySummaryItem currentActivity;							// 当前奖励WIdget
	/// <summary>
	/// Row last clicked; OnlineRewardFinishCallback reads its OnlineRewardData.ID to mark the
	/// reward as received.
	/// </summary>
	private ActivityItem currentActivityItem;								// 当前活动奖励项

	/// <summary>
	/// SetPageVisible stores its arguments here because the atlas may load asynchronously, and
	/// AfterLoadAtlas passes them on to the base class once loading ends.
	/// </summary>
	private bool visible;													// 活动页面是否显示
	private int popStackCount;												// 关闭当前界面后返回几层界面
	private int changeVisibleCount;											// 关闭当前界面后第几层界面改变显示隐藏

	/// <summary>
	/// True until the first AfterLoadAtlas has built the tab list; after that, later openings only
	/// reapply the atlas to the existing tabs.
	/// </summary>
	private bool allDataDirty = true;
	/// <summary>
	/// Keeps RefreshYBRewardItem from building rows until the YBReward page has been opened once,
	/// so consumption events before then only update the status data.
	/// </summary>
	private bool neverEnterYBActivity = true;
	
	// 动态图集
	private AssetBundle assetBundle;                     // 后加资源
	/// <summary>
	/// Atlas loaded from assetBundle; null while unloaded, and every atlas-assigning loop skips its
	/// work in that case.
	/// </summary>
	private UIAtlas activityAtlas;   //动态图集

	/// <summary>
	/// Set in Start together with UISystem.Instance.activityUI, so both refer to the last instance
	/// started.
	/// </summary>
	public static ActivityUI instance = null;

	#region [Properties]

	public AssetBundle AssetBundle
	{
		set
		{
			this.assetBundle = value;
		}
		get
		{
			return this.assetBundle;
		}
	}

	public UISprite[] Sprites
	{
		get
		{
			return this.activityAtlasSprites;
		}
	}

	public Dictionary<ActivityId, ActivitySummaryItem> ActivitySummaryItemList
	{
		get
		{
			return this.activitySummaryItemList;
		}
	}
	
	/// <summary>
	/// Tab to select on the next opening; ShowPage sets it, and AfterLoadAtlas falls back to
	/// Activity.CheckHasFinishedActivity when it is None. A direct SetPageVisible(true) reuses
	/// whatever value was stored last.
	/// </summary>
	private ActivityId showPageStartActivityId;

	#endregion

	#region [Activity Page Widgets Pool]

	/// <summary>
	/// Row pools, one per activity, keyed the same way as that activity's entries in
	/// Activity.ActivityStatus, which lets a reward callback find the row by the ID decoded from
	/// the reply.
	/// </summary>
	private Dictionary<int, ActivityItem> loginRewardItems = new Dictionary<int, ActivityItem>();			// 开服登陆活动条目列表

	private Dictionary<int, ActivityItem> monthCheckInItems = new Dictionary<int, ActivityItem>();			// 月签到条目列表

	private Dictionary<int, ActivityItem> cityLevelUpRewardItems = new Dictionary<int, ActivityItem>();		// 城邑升级活动条目列表

	private Dictionary<int, ActivityItem> heroLevelUpRewardItems = new Dictionary<int, ActivityItem>();		// 主角等级活动条目列表

	private Dictionary<int, ActivityItem> ybRewardItems = new Dictionary<int, ActivityItem>();				// 元宝活动条目列表
	
	private Dictionary<int, ActivityItem> onlineRewardItems = new Dictionary<int, ActivityItem>();				// 在线活动条目列表
	
	private Dictionary<int, ActivityItem> monthCardGroupPurchaseItems = new Dictionary<int, ActivityItem>();				// 月卡团购

	private Dictionary<int, ActivityItem> growFundItems = new Dictionary<int, ActivityItem>();				// 成长基金活动条目列表

	private Dictionary<int, ActivityItem> dailyTaskItems = new Dictionary<int, ActivityItem>();				// 每日任务列表

	/// <summary>
	/// Tabs keyed by ActivityId; Dictionary.Add throws on a duplicate, so each ActivityId can
	/// appear only once in the activity index data.
	/// </summary>
	private Dictionary<ActivityId, ActivitySummaryItem> activitySummaryItemList = new Dictionary<ActivityId, ActivitySummaryItem>(4);		// 活动导航列表

	/// <summary>
	/// Tabs waiting for reuse; AddActivitySummary takes from here before creating new ones.
	/// </summary>
	private Queue<ActivitySummaryItem> recycledActivitySummaryItemQueue = new Queue<ActivitySummaryItem>(4);		// 回收的活动导航

	#endregion

	#region Input

	void Awake()
	{

	}

	/// <summary>
	/// Registers this instance globally, hides the page and loads both row prefabs from Resources
	/// if they are not already assigned.
	/// </summary>
	void Start()
	{
		UISystem.Instance.activityUI = this;
		instance = this;
		this.pageGameObject.SetActive(false);
		
		if (this.activitySummaryPrefab == null)
		{
			this.activitySummaryPrefab = Resources.Load("Prefab/ActivitySummaryItem") as GameObject;
		}

		if (this.activityItemPrefab == null)
		{
			this.activityItemPrefab = Resources.Load("Prefab/ActivityItem") as GameObject;
		}

		// Marks every ActivityId as dirty so the first visit to each page builds its rows;
		// Dictionary.Add throws if Activity.DataDirty already has a key, so this expects DataDirty
		// to be empty at this point.
		foreach(ActivityId id in Enum.GetValues(typeof(ActivityId)))
		{
			Activity.DataDirty.Add(Convert.ToInt32(id), true);
		}
		
		// Unloads the atlas bundle when this UI leaves the queue; LoadAtlas reloads it on the next
		// opening.
		Event_QuitQueue += HandleThisQuitQueue;

	}

	// @UI
	public void Init()
	{
		// Fills the AP label now and keeps it current through the AP and AP-limit events, then
		// subscribes to yuanbao consumption and runs RefreshYBRewardItem once with 0 so the YB
		// status starts out computed.
		this.boxRewardLabel.text = LocalizationTool.GetText("view_reward");

		this.UpdateAPLabel();
		Player.Instance.Event_APChanged += this.UpdateAPLabel;
		Player.Instance.Event_APLimitChanged += this.UpdateAPLabel;

		Player.Instance.Event_YuanBaoConsumed += this.RefreshYBRewardItem;
		this.RefreshYBRewardItem();
	}

	private void UpdateAPLabel()
	{
		// Shows current AP over the cap, where the cap is Constant.AP_MAX plus the VIP level's
		// ApPlus; for example AP 57, AP_MAX 100 and ApPlus 20 give "57/120".
		this.apLabel.text = string.Format("{0}/{1}", Player.AP, Constant.AP_MAX + DataManager.GetVipData(Player.Vip).ApPlus);
	}

	#endregion

	#region [Utility]
	
	/// <summary>
	/// Showing only starts LoadAtlas, and the base class makes the page visible later in
	/// AfterLoadAtlas, once the atlas is ready; hiding goes straight to the base class.
	/// </summary>
	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		this.visible = visible;
		this.popStackCount = popStackCount;
		this.changeVisibleCount = changeVisibleCount;
		
		if (visible)
		{
			LoadAtlas();
		}
		else
		{
			base.SetPageVisible(visible, popStackCount, changeVisibleCount);
		}
	}

	public void ShowPage( ActivityId aId = ActivityId.None )
	{
		// Stored for AfterLoadAtlas, which may run later, after the bundle callback.
		this.showPageStartActivityId = aId;
		SetPageVisible(true);
	}

	public void AfterLoadAtlas()
	{
		// Runs the base visibility change with the arguments that SetPageVisible saved.
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);
		if (allDataDirty)
		{
			// Builds the tab list only once per instance; tabs persist afterwards and only need
			// the newly loaded atlas reassigned.
			RefreshActivityIconList();
			allDataDirty = false;
		}
		else
		{
			foreach (ActivitySummaryItem item in this.activitySummaryItemList.Values)
			{
				if (this.activityAtlas != null)
				{
					foreach (UISprite sp in item.DynamicSprites)
					{
						sp.atlas = activityAtlas;
					}
				}
			}
		}
		
		ActivityId activityId = showPageStartActivityId;
		if( showPageStartActivityId == ActivityId.None )
		{
			// With no requested tab, selects whatever Activity.CheckHasFinishedActivity returns;
			// it is called in both branches, so its side effects happen on every opening.
			activityId = Activity.CheckHasFinishedActivity();
		}
		else
		{
			Activity.CheckHasFinishedActivity();
			
		}
		if( activityId != ActivityId.None)
		{
			// Moves the selection to the matching tab; if no tab has that id, the current
			// selection stays.
			foreach (ActivitySummaryItem item in this.activitySummaryItemList.Values)
			{
				if( item.ActivityId == activityId)
				{
					if (this.currentActivity != null)
					{
						this.currentActivity.Select(false);
					}
					this.currentActivity = item;
					this.currentActivity.Select(true);
					break;
				}
			}
		}
		
		// Always runs, so the page of the selected tab is rebuilt or re-atlased on every opening.
		this.SwitchActivity();
	}
	
	#endregion



	#region [Activity Summary]

	// 刷新活动列表
	public void RefreshActivityIconList()
	{
		// Creates a tab for each index entry whose Status is 1, in list order, and selects the
		// first one created if nothing is selected yet.
		SLGSanGuo.DataClass.ActivityIndexDatas activitys = DataManager.GetActivityIndexDatas();

		foreach (SLGSanGuo.DataClass.ActivityIndexData data in activitys.list)
		{
			// The entry with ID 1003 is left out unless Constant.CDKEY_SWITCH is on.
			if (data.ID == 1003 && !Constant.CDKEY_SWITCH)
			{
				continue;
			}

			if (data.Status == 1)
			{
				ActivitySummaryItem item = this.AddActivitySummary();

				if (this.activityAtlas != null)
				{
					foreach (UISprite sp in item.DynamicSprites)
					{
						sp.atlas = activityAtlas;
					}
				}

				// The numeric index ID is cast straight to ActivityId, so index IDs and enum
				// values must match.
				item.ActivityId = (ActivityId)data.ID;
				item.Event_OnClick += this.ActivitySummaryOnClick;

				// 加入到列表
				this.activitySummaryItemList.Add(item.ActivityId, item);
				
				// 判断第一条活动
				if (this.currentActivity == null)
				{
					this.currentActivity = item;
					this.currentActivity.Select(true);
				}
			}
		}
		// 设置活动列表
		this.activitySummaryGrid.Reposition();
		// Scroll position is reset after Reposition so the new layout starts from the top.
		activitySummaryScrollView.ResetPosition();
	}
	
	public void ActivitySummaryOnClick(ActivitySummaryItem item)
	{
		// Assumes a tab is already selected; RefreshActivityIconList guarantees this once at least
		// one tab exists.
		this.currentActivity.Select(false);
		
		this.currentActivity = item;
		this.currentActivity.Select(true);

		this.SwitchActivity();
	}

	public void SwitchActivity()
	{
		// The title key is "activity_name_" followed by the numeric ActivityId.
		this.titleLabel.text = LocalizationTool.GetText("activity_name_" + (int)(this.currentActivity.ActivityId));
	
		
		// Every page and every region of the common page is hidden first, so only the branch below
		// decides what is visible.
		this.activityPageCommon.SetActive(false);
		this.activityPageDailyTask.SetActive(false);
		this.activityPageExchange.SetActive(false);
		this.activityPageAP.SetActive(false);
		this.activityPageGrowFund.SetActive(false);
		this.activityPageMonthCardPurchase.SetActive(false);

		this.loginRewardRegion.SetActive(false);
		this.monthCheckInRegion.SetActive(false);
		this.cityLevelUpRewardRegion.SetActive(false);
		this.heroLevelUpRewardRegion.SetActive(false);
		this.ybRewardRegion.SetActive(false);
		this.onlineRewardRegion.SetActive(false);
		
		switch (this.currentActivity.ActivityId)
		{
			case ActivityId.LoginReward:				
				this.activityPageCommon.SetActive(true);
				this.loginRewardRegion.SetActive(true);
			
				// Dirty: status and rows are rebuilt, then the flag is cleared. Clean: the
				// existing rows only get the current atlas, which a reload may have replaced since
				// they were built.
				if (Activity.DataDirty[(int)currentActivity.ActivityId])
				{
					Activity.RefreshLoginRewardStatus();
					
					RefreshLoginRewardItem();

					Activity.SetDataDirty((int)currentActivity.ActivityId, false);
				}
				else
				{
					RefreshLoginRewardItemAtlas();
				}
				
				break;
				
			case ActivityId.MonthCheckIn:					// 月签到
				this.activityPageCommon.SetActive(true);
				this.monthCheckInRegion.SetActive(true);
				
				if (Activity.DataDirty[(int)currentActivity.ActivityId])
				{
					Activity.RefreshMonthCheckInStatus();
					
					RefreshMonthCheckInItem();
					
					Activity.SetDataDirty((int)currentActivity.ActivityId, false);
				}
				else
				{
					RefreshMonthCheckInItemAtlas();
				}
				// After resetting, the list scrolls 130 units per checked-in day, capped at the
				// last entry; for example 10 days of 30 entries moves 1300, while 29 or more days
				// stops at 130 × 29 = 3770.
				this.monthCardScrollView.ResetPosition();

				var mothcard = DataManager.GetOneMonthCheckInDatas(Player.TodayMonthId);
				if(Player.MonthCheckInDays < mothcard.Count-1)
				{
					monthCardScrollView.MoveRelative(new Vector3 (0 ,130 * Player.MonthCheckInDays,0));
				}
				else
				{
					monthCardScrollView.MoveRelative(new Vector3(0, 130*(mothcard.Count -1),0 ));
				}
				break;
				
			case ActivityId.DailyTask:						// 每日任务
				this.activityPageDailyTask.SetActive(true);
				// The prompt count is the number of daily tasks minus one, the same threshold the
				// chest uses.
				this.taskPromptLabel.text = string.Format(TextManager.GetText("activity_daily_task_prompt"), (Activity.ActivityStatus[ActivityId.DailyTask].Values.Count - 1));
				
				if (Activity.DataDirty[(int)currentActivity.ActivityId])
				{
					RefreshDailyTaskItem();
					
					Activity.SetDataDirty((int)currentActivity.ActivityId, false);
				}
				else
				{
					RefreshDailyTaskItemAtlas();
				}
				break;

			case ActivityId.ExchangeCode:
				this.activityPageExchange.SetActive(true);
				break;
			
			case ActivityId.ChiBaoZi:						// 领取AP
				this.activityPageAP.SetActive(true);
				// While the eat animation is running, switching back to this tab leaves it
				// untouched; otherwise the page is reset to match EatBaoZiState.
				if (!this.startBaoZi)
				{
					if (Activity.EatBaoZiState == 1)
					{
						this.EnableEatBaoZi(true);
					}
					else
					{
						this.EnableEatBaoZi(false);
					}
				}
				
				break;
			
			case ActivityId.CityLevelUp:						// 城邑等级
				this.activityPageCommon.SetActive(true);
				this.cityLevelUpRewardRegion.SetActive(true);
			
				if (Activity.DataDirty[(int)currentActivity.ActivityId])
				{
					Activity.RefreshCityLevelUpStatus();
					
					RefreshCityLevelUpRewardItem();
					
					Activity.SetDataDirty((int)currentActivity.ActivityId, false);
				}
				else
				{
					RefreshCityLevelUpRewardItemAtlas();
				}
				break;
				
			case ActivityId.GrowFund:							// 成长基金
				this.activityPageGrowFund.SetActive(true);
				this.growFundBuyContent.SetActive(!Player.BoughtGrowFund);
				this.needVipLabel.text = string.Format(TextManager.GetText("activity_grow_fund_need_vip"), Constant.GROW_FUND_NEED_VIP_LEVEL);
				this.myVipLabel.text = string.Format(TextManager.GetText("activity_grow_fund_vip"), Player.Vip);

				if (Activity.DataDirty[(int)currentActivity.ActivityId])
				{
					Activity.RefreshGrowFundStatus();
					
					RefreshGrowFundItem();
					
					Activity.SetDataDirty((int)currentActivity.ActivityId, false);
				}
				else
				{
					RefreshGrowFundItemAtlas();
				}
				break;

			case ActivityId.HeroLevelUp:						// 主角等级
				this.activityPageCommon.SetActive(true);
				this.heroLevelUpRewardRegion.SetActive(true);
				
				if (Activity.DataDirty[(int)currentActivity.ActivityId])
				{
					Activity.RefreshHeroLevelUpStatus();
					
					RefreshHeroLevelUpRewardItem();
					
					Activity.SetDataDirty((int)currentActivity.ActivityId, false);
				}
				else
				{
					RefreshHeroLevelUpRewardItemAtlas();
				}
				break;

			case ActivityId.OnlineReward:						// 在线活动
				this.activityPageCommon.SetActive(true);
				this.onlineRewardRegion.SetActive(true);
				
				if (Activity.DataDirty[(int)currentActivity.ActivityId])
				{
					Activity.RefreshOnlineRewardStatus();
					
					RefreshOnlineRewardItem();
					
					Activity.SetDataDirty((int)currentActivity.ActivityId, false);
				}
				else
				{
					RefreshOnlineRewardItemAtlas();
				}
				break;
			
			case ActivityId.YBReward:						// 元宝登陆活动
				this.activityPageCommon.SetActive(true);
				this.ybRewardRegion.SetActive(true);
				
				if (Activity.DataDirty[(int)currentActivity.ActivityId])
				{
					this.neverEnterYBActivity = false;
					RefreshYBRewardItem();
					
					Activity.SetDataDirty((int)currentActivity.ActivityId, false);
				}
				else
				{
					RefreshYBRewardItemAtlas();
				}
				break;
			
			case ActivityId.MonthCardGroupPurchase:					// 月卡团购
				// Draws the page with the cached purchase count, then asks the server for the
				// current count.
				this.SwitchToMonthCardPurchase();
			
				NetworkManager.GetMonthCardGroupPurchaseData(this.RequestPurchaseMonthCardCountFinish);
				break;
		}
	}

	/// <summary>
	/// Redraws only when the server count differs from the cached one, marking the selected
	/// activity dirty so its rows rebuild.
	/// </summary>
	private void RequestPurchaseMonthCardCountFinish(SimpleJson.JsonObject data)
	{
		int code = Convert.ToInt32 (data ["code"]);

		Debug.Log (string.Format ("RequestPurchaseMonthCardCountFinish --------------- with code:{0} data:{1}", code, data));

		if (NetworkManager.CODE_OK == code)
		{
			if (Activity.PurchaseMonthCardCount != Convert.ToInt32(data["cnt"]))
			{
				Activity.PurchaseMonthCardCount = Convert.ToInt32(data["cnt"]);
				Activity.SetDataDirty((int)this.currentActivity.ActivityId, true);
				this.SwitchToMonthCardPurchase();
			}
		}
	}

	private void SwitchToMonthCardPurchase()
	{
		this.activityPageMonthCardPurchase.SetActive(true);
		this.monthCardPurchaseCountLabel.text = string.Format(TextManager.GetText("month_card_group_purchase_count"), Activity.PurchaseMonthCardCount);
	
		if (Activity.DataDirty[(int)currentActivity.ActivityId])
		{
			Activity.RefreshMonthCardGroupPurchaseStatus();
			
			RefreshMonthCardGroupPurchaseItem();
			
			Activity.SetDataDirty((int)currentActivity.ActivityId, false);
		}
		else
		{
			RefreshMonthCardGroupPurchaseItemAtlas();
		}
	}

	#endregion
	
	

	#region [Items]

	/// <summary>
	/// 领取奖励按钮回调
	/// </summary>
	public void ItemOnClick(ActivityItem item)
	{
		// Stored for callbacks that need the clicked row later, such as
		// OnlineRewardFinishCallback.
		this.currentActivityItem = item;
		
		switch (this.currentActivity.ActivityId)
		{
			case ActivityId.DailyTask:
				// 发领取任务奖励
				if (Activity.ActivityStatus[this.currentActivity.ActivityId][item.ItemId].num >= Activity.ActivityStatus[this.currentActivity.ActivityId][item.ItemId].total)
				{
					// Daily tasks are claimable once progress num reaches total; otherwise a
					// dialog explains that the task is unfinished.
					NetworkManager.JobReward(item.ItemId, this.JobRewardRecvFinish);
				}
				else
				{
					UISystem.ShowDialog(LocalizationTool.GetText("task_unfinish"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
				}
				break;
			
			case ActivityId.LoginReward:
				// 发领取开服登陆奖励
				if (Activity.ActivityStatus[this.currentActivity.ActivityId][item.ItemId].state == ActivityState.Finish)
				{
					// Reward requests encode the activity as ActivityId × 10000 plus the entry's
					// day, level or ID, and ActivityRewardFinish splits this back apart; entry
					// numbers must stay below 10000 to survive the round trip.
					NetworkManager.ActivityReward(((int)currentActivity.ActivityId * 10000) + item.LoginRewardData.Day, ActivityRewardFinish);
				}
				else
				{
					UISystem.ShowDialog(LocalizationTool.GetText("login_not_enough"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
				}
				break;
				
			case ActivityId.MonthCheckIn:
				// 发领取月签到
				if (Activity.ActivityStatus[this.currentActivity.ActivityId][item.ItemId].state == ActivityState.Finish)
				{
					// Check-in sends no item id; MonthCheckInFinish works out the day from
					// Player.MonthCheckInDays.
					NetworkManager.MonthCheckIn(this.MonthCheckInFinish);
				}
				else
				{
					UISystem.ShowDialog(LocalizationTool.GetText("check_in_not_enough"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
				}
				break;

			case ActivityId.ExchangeCode:

				// No action here; codes are redeemed through CDKeyExchangeButtonOnClick.
				break;
				
			case ActivityId.CityLevelUp:
				// 发领取城邑等级奖励
				if (Activity.ActivityStatus[this.currentActivity.ActivityId][item.CityLevelUpRewardData.Level].state == ActivityState.Finish)
				{
					NetworkManager.ActivityReward(((int)currentActivity.ActivityId * 10000) + item.CityLevelUpRewardData.Level, ActivityRewardFinish);
				}
				else
				{
					UISystem.ShowDialog(LocalizationTool.GetText("task_unfinish"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
				}
				break;

			case ActivityId.GrowFund:
				// 发领取成长基金 
				if (Activity.ActivityStatus[this.currentActivity.ActivityId][item.GrowFundData.Level].state == ActivityState.Finish)
				{
					NetworkManager.ActivityReward(((int)currentActivity.ActivityId * 10000) + item.GrowFundData.Level, ActivityRewardFinish);
				}
				else
				{
					UISystem.ShowDialog(LocalizationTool.GetText("task_unfinish"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);

				}
				break;
				
			case ActivityId.HeroLevelUp:
				// 发领取主角等级奖励
				if (Activity.ActivityStatus[this.currentActivity.ActivityId][item.HeroLevelRewardData.ID].state == ActivityState.Finish)
				{
					NetworkManager.ActivityReward(((int)currentActivity.ActivityId * 10000) + item.HeroLevelRewardData.ID, ActivityRewardFinish);
				}
				else
				{
					UISystem.ShowDialog(LocalizationTool.GetText("task_unfinish"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
				}
				break;
				
			case ActivityId.OnlineReward:
				if (Activity.ActivityStatus [this.currentActivity.ActivityId] [item.OnlineRewardData.ID].state == ActivityState.Finish)
				{
					// The reply goes to the city UI's OnlineRewardFinish handler and not to a
					// handler in this class.
					NetworkManager.OnlineReward (UISystem.Instance.cityUI.OnlineRewardFinish);
				}
				else
				{
					UISystem.ShowDialog (LocalizationTool.GetText ("task_unfinish"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
				}
				break;

			case ActivityId.YBReward:
				// 发领取开服元宝奖励
				if (Activity.ActivityStatus[this.currentActivity.ActivityId][item.YBRewardData.ID].state == ActivityState.Finish)
				{
					NetworkManager.ActivityReward(((int)currentActivity.ActivityId * 10000) + item.YBRewardData.ID, ActivityRewardFinish);
				}
				else
				{
					UISystem.ShowDialog(LocalizationTool.GetText("task_unfinish"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
				}
				break;
			
			case ActivityId.MonthCardGroupPurchase:
				// 发领取开服月卡奖励
				if (Activity.ActivityStatus[this.currentActivity.ActivityId][item.MonthCardGroupPurchaseData.ID].state == ActivityState.Finish)
				{
					NetworkManager.ActivityReward(((int)currentActivity.ActivityId * 10000) + item.MonthCardGroupPurchaseData.ID, ActivityRewardFinish);
				}
				else
				{
					UISystem.ShowDialog(LocalizationTool.GetText("task_unfinish"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
				}
				break;
		}
	}

	// 开服登录奖励
	public void RefreshLoginRewardItem()
	{
		// Creates one row per login-reward day that has none yet, keyed by Day, then lays out the
		// table and applies the atlas; rows that already exist are not refreshed here.
		SLGSanGuo.DataClass.LoginRewardDatas datas = DataManager.GetLoginRewardDatas();

		foreach (SLGSanGuo.DataClass.LoginRewardData data in datas.dict.Values)
		{
			{
				// 如果该条数据未创建则创建
				if (!this.loginRewardItems.ContainsKey(data.Day))
				{
					// 添加开服登入奖励条目
					ActivityItem item = this.AddCommonActivityItem(this.loginRewardTable);
					item.ActId = ActivityId.LoginReward;
					item.ItemId = data.Day;
					item.LoginRewardData = data;
					this.loginRewardItems.Add(data.Day, item);

					item.Event_OnClick += this.ItemOnClick;
				}
			}
		}
		
		// 设置活动列表
		this.loginRewardTable.Reposition();
		
		this.RefreshLoginRewardItemAtlas();
		
	}
	
	// 刷新开服登录奖励条目的动态图
	public void RefreshLoginRewardItemAtlas()
	{
		// Shared by all activities: gives every dynamic sprite of the pooled rows the loaded
		// atlas, and does nothing while no atlas is loaded.
		this.SetDynamicSpritesAtlas(this.loginRewardItems);
	}

	public void SetDynamicSpritesAtlas(Dictionary<int, ActivityItem> items)
	{
		foreach (ActivityItem item in items.Values)
		{
			if (this.activityAtlas != null)
			{
				foreach(UISprite sp in item.DynamicSprites)
				{
					if (sp != null)
					{
						sp.atlas = activityAtlas;
					}
				}
			}
		}
	}

	// 月签到
	public void RefreshMonthCheckInItem()
	{
		// Rows come from this month's check-in data, keyed by Day; rows from another month's keys
		// are not removed.
		Dictionary<int, SLGSanGuo.DataClass.MonthCheckInData> datas = DataManager.GetOneMonthCheckInDatas(Player.TodayMonthId);

		foreach (SLGSanGuo.DataClass.MonthCheckInData data in datas.Values)
		{
			{
				// 如果该条数据未创建则创建
				if (!this.monthCheckInItems.ContainsKey(data.Day))
				{
					// 添加月签到条目
					ActivityItem item = this.AddCommonActivityItem(this.monthCheckInTable);
					item.ActId = ActivityId.MonthCheckIn;
					item.ItemId = data.Day;
					item.MonthCheckInData = data;
					this.monthCheckInItems.Add(data.Day, item);
					item.Event_OnClick += this.ItemOnClick;
				}
			}
		}
		
		// 设置活动列表
		this.monthCheckInTable.Reposition();
		
		this.RefreshMonthCheckInItemAtlas();
	}

	// 刷新动态图集
	public void RefreshMonthCheckInItemAtlas()
	{
		// Reapplies the atlas to existing check-in rows.
		this.SetDynamicSpritesAtlas(this.monthCheckInItems);
	}

	// 刷新每日任务
	public void RefreshDailyTaskItem()
	{
		// Only jobs that appear both in the daily job table and in the server's task status get a
		// row; new rows start from the current progress num, and every matching row then refreshes
		// its state.
		Dictionary<int, ActivityProgress> task = Activity.ActivityStatus[ActivityId.DailyTask];
		SLGSanGuo.DataClass.DailyJobDatas datas = DataManager.GetDailyJobDatas();

		foreach(SLGSanGuo.DataClass.DailyJobData data in datas.dict.Values)
		{
			if (task.ContainsKey(data.JobId))
			{
				if (!this.dailyTaskItems.ContainsKey(data.JobId))
				{
					// 添加每日任务条目
					ActivityItem item = this.AddCommonActivityItem(this.dailyTaskTable);
					item.ActId = ActivityId.DailyTask;
					item.ItemId = data.JobId;
					item.DailyTaskData = data;
					item.RefreshProgress(Activity.ActivityStatus[ActivityId.DailyTask][data.JobId].num);
					this.dailyTaskItems.Add(data.JobId, item);
					item.Event_OnClick += this.ItemOnClick;
				}
				
				// 刷新状态
				dailyTaskItems[data.JobId].RefreshDailyTask();
			}
		}
		
		// 设置活动列表
		this.dailyTaskTable.Reposition();
		
		// 宝箱显示处理
		if (!Activity.DailyTaskBoxRecv)
		{
			// Counts tasks that are finished or already claimed; once that count reaches the task
			// count minus one, for example 5 of 6, the closed chest shakes and the label changes.
			int count = 0;
			foreach (ActivityProgress progress in Activity.ActivityStatus[ActivityId.DailyTask].Values)
			{
				if (progress.state == ActivityState.Finish || progress.state == ActivityState.Received)
				{
					count++;
				}
			}

			if (count >= Activity.ActivityStatus[ActivityId.DailyTask].Values.Count - 1)
			{
				this.boxClosed.GetComponent<UIShake>().StartShake();
				this.boxRewardLabel.text = LocalizationTool.GetText("gain_reward");
			}
		}
		else
		{
			// The chest was already claimed, so the open chest is shown and its label hidden.
			this.boxOpen.SetActive(true);
			this.boxRewardLabel.gameObject.SetActive(false);
		}

		this.RefreshDailyTaskItemAtlas();
	}

	public void RefreshDailyTaskItemAtlas()
	{
		// Reapplies the atlas to existing daily-task rows.
		this.SetDynamicSpritesAtlas(this.dailyTaskItems);
	}

	public void OnlineRewardFinishCallback ()
	{
		// Marks the clicked online reward as received, updates the finished-activity check and
		// redraws the rows; currentActivity and currentActivityItem must still point at the online
		// reward page.
		Activity.ActivityStatus [this.currentActivity.ActivityId] [this.currentActivityItem.OnlineRewardData.ID].state = ActivityState.Received;
		Activity.CheckHasFinishedActivity();
		this.RefreshOnlineRewardItem ();
	}

	// 刷新在线奖励
	public void RefreshOnlineRewardItem ()
	{
		// Unlike most pages, existing rows here reload their data as well as refresh their finish
		// state.
		SLGSanGuo.DataClass.OnlineRewardDatas datas = DataManager.GetOnlineRewardDatas();
		
		foreach (SLGSanGuo.DataClass.OnlineRewardData data in datas.dict.Values)
		{
			{
				// 如果该条数据未创建则创建
				if (!this.onlineRewardItems.ContainsKey(data.ID))
				{
					// 添加在线奖励条目
					ActivityItem item = this.AddCommonActivityItem(this.onlineRewardTable);
					item.ActId = ActivityId.OnlineReward;
					item.ItemId = data.ID;
					item.OnlineRewardData = data;
					this.onlineRewardItems.Add(data.ID, item);
					item.Event_OnClick += this.ItemOnClick;
				}
				else
				{
					// Existing rows reload their online reward data, which new rows got at
					// creation.
					this.onlineRewardItems[data.ID].RefreshOnlineRewardData();
				}

				// 刷新状态
				this.onlineRewardItems[data.ID].RefreshFinishState();
			}
		}
		
		// 设置活动列表
		this.onlineRewardTable.Reposition();
		this.RefreshOnlineRewardItemAtlas();
	}

	// 刷新动态图集
	public void RefreshOnlineRewardItemAtlas()
	{
		// Reapplies the atlas to existing online-reward rows.
		this.SetDynamicSpritesAtlas(this.onlineRewardItems);
	}
	
	// 刷新开服成长基金
	public void RefreshGrowFundItem()
	{
		// Rows are keyed by fund Level; every row, new or old, refreshes its finish state.
		SLGSanGuo.DataClass.GrowFundDatas datas = DataManager.GetGrowFundDatas();
		
		foreach (SLGSanGuo.DataClass.GrowFundData data in datas.dict.Values)
		{
			{
				// 如果该条数据未创建则创建
				if (!this.growFundItems.ContainsKey(data.Level))
				{
					// 添加成长基金条目
					ActivityItem item = this.AddCommonActivityItem(this.growFundTable);
					item.ActId = ActivityId.GrowFund;
					item.ItemId = data.Level;
					item.GrowFundData = data;
					this.growFundItems.Add(data.Level, item);
					item.Event_OnClick += this.ItemOnClick;
				}
				
				
				// 刷新状态
				this.growFundItems[data.Level].RefreshFinishState();
			}
		}
		
		// 设置活动列表
		this.growFundTable.Reposition();
		this.RefreshGrowFundItemAtlas();
	}

	// 刷新动态图集
	public void RefreshGrowFundItemAtlas()
	{
		// Reapplies the atlas to existing grow-fund rows.
		this.SetDynamicSpritesAtlas(this.growFundItems);
	}

	// 月卡团购
	public void RefreshMonthCardGroupPurchaseItem()
	{
		// Rows are keyed by data ID; every row refreshes its finish state, so a changed purchase
		// count is reflected.
		SLGSanGuo.DataClass.MonthCardGroupPurchaseDatas datas = DataManager.GetMonthCardPurchaseDatas();

		foreach (SLGSanGuo.DataClass.MonthCardGroupPurchaseData data in datas.dict.Values)
		{
				// 如果该条数据未创建则创建
				if (!this.monthCardGroupPurchaseItems.ContainsKey(data.ID))
				{
					// 添加月卡团购条目
					ActivityItem item = this.AddCommonActivityItem(this.monthCardGroupPurchaseTable);
					item.ActId = ActivityId.MonthCardGroupPurchase;
					item.ItemId = data.ID;
					item.MonthCardGroupPurchaseData = data;
					this.monthCardGroupPurchaseItems.Add(data.ID, item);
					item.Event_OnClick += this.ItemOnClick;
				}


				// 刷新状态
				this.monthCardGroupPurchaseItems[data.ID].RefreshFinishState();
		}
		
		// 设置活动列表
		this.monthCardGroupPurchaseTable.Reposition();
		this.RefreshMonthCardGroupPurchaseItemAtlas();
	}
	
	// 刷新动态图集
	public void RefreshMonthCardGroupPurchaseItemAtlas()
	{
		// Reapplies the atlas to existing month-card rows.
		this.SetDynamicSpritesAtlas(this.monthCardGroupPurchaseItems);
	}

	/// <summary>
	/// Rows are keyed by city level, matching the level used in the reward request and in
	/// ActivityRewardFinish.
	/// </summary>
	public void RefreshCityLevelUpRewardItem()
	{
		SLGSanGuo.DataClass.CityLevelUpRewardDatas datas = DataManager.GetCityLevelUpRewardDatas();
		
		foreach (SLGSanGuo.DataClass.CityLevelUpRewardData data in datas.dict.Values)
		{
			{
				// 如果该条数据未创建则创建
				if (!this.cityLevelUpRewardItems.ContainsKey(data.Level))
				{
					// 添加城邑等级奖励条目
					ActivityItem item = this.AddCommonActivityItem(this.cityLevelUpRewardTable);
					item.ActId = ActivityId.CityLevelUp;
					item.ItemId = data.Level;
					item.CityLevelUpRewardData = data;
					this.cityLevelUpRewardItems.Add(data.Level, item);
					item.Event_OnClick += this.ItemOnClick;
				}

				
				// 刷新状态
				this.cityLevelUpRewardItems[data.Level].RefreshFinishState();
			}
		}
		
		// 设置活动列表
		this.cityLevelUpRewardTable.Reposition();
		this.RefreshCityLevelUpRewardItemAtlas();
	}

	// 刷新动态图集
	public void RefreshCityLevelUpRewardItemAtlas()
	{
		// Reapplies the atlas to existing city-level rows.
		this.SetDynamicSpritesAtlas(this.cityLevelUpRewardItems);
	}

	/// <summary>
	/// Rows are keyed by data ID, and each one refreshes its hero-level data on every call.
	/// </summary>
	public void RefreshHeroLevelUpRewardItem()
	{
		SLGSanGuo.DataClass.HeroLevelRewardDatas datas = DataManager.GetHeroLevelRewardDatas();
		
		foreach (SLGSanGuo.DataClass.HeroLevelRewardData data in datas.dict.Values)
		{
			{
				// 如果该条数据未创建则创建
				if (!this.heroLevelUpRewardItems.ContainsKey(data.ID))
				{
					// 添加主角等级奖励条目
					ActivityItem item = this.AddCommonActivityItem(this.heroLevelUpRewardTable);
					item.ActId = ActivityId.HeroLevelUp;
					item.ItemId = data.ID;
					item.HeroLevelRewardData = data;
					this.heroLevelUpRewardItems.Add(data.ID, item);
					item.Event_OnClick += this.ItemOnClick;
				}

				// 刷新状态
				this.heroLevelUpRewardItems[data.ID].RefreshHeroLevelUpRewardData();
			}

		}
		
		// 设置活动列表
		this.heroLevelUpRewardTable.Reposition();
		this.RefreshHeroLevelUpRewardItemAtlas();
	}
	
	// 刷新动态图集
	public void RefreshHeroLevelUpRewardItemAtlas()
	{
		// Reapplies the atlas to existing hero-level rows.
		this.SetDynamicSpritesAtlas(this.heroLevelUpRewardItems);
	}

	/// <summary>
	/// Called with the amount spent through the yuanbao event and with 0 otherwise; the amount adds
	/// to Activity.YBCut before the status is recomputed.
	/// </summary>
	public void RefreshYBRewardItem(int consumedYB = 0)
	{
		Activity.YBCut += consumedYB;

		Activity.RefreshYBRewardStatus();
		Activity.CheckHasFinishedActivity();

		// Rows are built only after the YB page has been opened once; until then only the status
		// above is refreshed.
		if (!this.neverEnterYBActivity)
		{
			SLGSanGuo.DataClass.YBRewardDatas datas = DataManager.GetYBRewardDatas();
			
			foreach (SLGSanGuo.DataClass.YBRewardData data in datas.dict.Values)
			{
				{
					// 如果该条数据未创建则创建
					if (!this.ybRewardItems.ContainsKey(data.ID))
					{
						// 添加条目
						ActivityItem item = this.AddCommonActivityItem(this.ybRewardTable);
						item.ActId = ActivityId.YBReward;
						item.ItemId = data.ID;
						item.YBRewardData = data;
						this.ybRewardItems.Add(data.ID, item);
						item.Event_OnClick += this.ItemOnClick;
					}
					else
					{
						// Existing rows update their progress; new rows get their data when
						// created.
						this.ybRewardItems[data.ID].RefreshYBRewardProgress();
					}
				}
			}
			
			// 设置活动列表
			this.ybRewardTable.Reposition();
		}
		this.RefreshYBRewardItemAtlas();
	}
	
	public void RefreshYBRewardItemAtlas()
	{
		// Reapplies the atlas to existing YB rows.
		this.SetDynamicSpritesAtlas(this.ybRewardItems);
	}


	#region [Prefab Add]

	/// <summary>
	/// 添加平常活动条目
	/// </summary>
	public ActivityItem AddCommonActivityItem(UITable table)
	{
		// Instantiates the row prefab under the given table; the caller fills in its ids and data
		// and registers it in a pool.
		GameObject item = NGUITools.AddChild(table.gameObject, this.activityItemPrefab);
		ActivityItem activityItem = item.GetComponent<ActivityItem>();
		return activityItem;
	}

	public ActivitySummaryItem AddActivitySummary()
	{
		ActivitySummaryItem summaryItem;
		// Reuses a queued tab by moving it back under the grid; otherwise instantiates the prefab
		// there.
		if (recycledActivitySummaryItemQueue.Count > 0)
		{
			summaryItem = recycledActivitySummaryItemQueue.Dequeue();
			summaryItem.transform.parent = activitySummaryGrid.transform;
		}
		else
		{
			GameObject item = NGUITools.AddChild(this.activitySummaryGrid.gameObject, this.activitySummaryPrefab);
			summaryItem = item.GetComponent<ActivitySummaryItem>();
		}
		return summaryItem;
	}
	#endregion


	#endregion


	#region [RPC Method]

	/// <summary>
	/// 处理任务进度列表
	/// </summary>
	public void InitTaskProgress(SimpleJson.JsonArray jobDatas)
	{
		// Rebuilds the daily-task status from the server array: isrecv 1 means Received, anything
		// else Begin, and Activity.RefreshAllDailyTaskState then recalculates every state. A
		// repeated jobid makes Dictionary.Add throw.
		if (!Activity.ActivityStatus.ContainsKey(ActivityId.DailyTask))
		{
			Activity.ActivityStatus.Add(ActivityId.DailyTask, new Dictionary<int, ActivityProgress>());
		}
		Activity.ActivityStatus[ActivityId.DailyTask].Clear();

		foreach (SimpleJson.JsonObject data in jobDatas)
		{
			ActivityProgress progress = new ActivityProgress();
			progress.jobId = Convert.ToInt32(data["jobid"]);
			progress.num = Convert.ToInt32(data["num"]);
			progress.total = Convert.ToInt32(data["total"]);
			progress.state = Convert.ToInt32(data["isrecv"]) == 1 ? ActivityState.Received : ActivityState.Begin;
			Activity.ActivityStatus[ActivityId.DailyTask].Add(Convert.ToInt32(data["jobid"]), progress);
		}

		Activity.RefreshAllDailyTaskState();
	}

	public void PushRefreshTaskProgress(SimpleJson.JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		
		Debug.Log(string.Format("RefreshTaskProgress --------------- with code:{0} data:{1}", code, data));
		
		if (NetworkManager.CODE_OK == code)
		{
			int jobId = Convert.ToInt32(data["jobid"]);
			int num = Convert.ToInt32(data["num"]);
			// The job has to be in the status already; the indexer throws for an unknown jobid.
			Activity.ActivityStatus[ActivityId.DailyTask][jobId].num = num;

			Activity.RefreshDailyTaskState(Activity.ActivityStatus[ActivityId.DailyTask][jobId]);
			if (dailyTaskItems.ContainsKey(jobId))
			{
				// Only rows that were already built are updated directly.
				this.dailyTaskItems[jobId].RefreshProgress(num);
			}

			// Marks the page dirty so the next visit rebuilds it from the new progress.
			Activity.DataDirty[(int)ActivityId.DailyTask] = true;
		}
	}

	public void PushRefreshChiBaoZi(SimpleJson.JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		
		Debug.Log(string.Format("PushRefreshEatBread --------------- with code:{0} data:{1}", code, data));
		
		if (NetworkManager.CODE_OK == code)
		{
			// Any value other than 1 closes eating with state 0; state 2 is set only at the end of
			// the animation.
			int eatbread_isopen = Convert.ToInt32(data["eatbread_isopen"]);
			if (eatbread_isopen == 1)
			{
				Activity.EatBaoZiState = 1;
			}
			else
			{
				Activity.EatBaoZiState = 0;
			}

			this.RefreshChiBaoZi();
		}
	}

	public void RefreshChiBaoZi()
	{
		// Resets the page to match the state, then refreshes the AP reward status and the
		// finished-activity check.
		if (Activity.EatBaoZiState == 1)
		{
			this.EnableEatBaoZi(true);
		}
		else
		{
			this.EnableEatBaoZi(false);
		}
		
		Activity.RefreshAPRewardStatus();
		Activity.CheckHasFinishedActivity();
	}

	#endregion

	#region [Message Callback RPC Method]

	/// <summary>
	/// Both branches hide the eye and heart; enabling shows the start button, fills all baozi and
	/// rearms the timer, while disabling hides every baozi and zeroes the timer.
	/// </summary>
	public void EnableEatBaoZi(bool enable)
	{
		if (enable)
		{
			this.buttonStartEat.SetActive(true);
			
			this.girlEye.SetActive(false);
			this.heart.SetActive(false);
			
			this.BaoZiCount = Bao_Zi_Count_Max;

			this.baoZiTimer = Bao_Zi_Interval;
		}
		else
		{
			this.buttonStartEat.SetActive(false);
			
			this.girlEye.SetActive(false);
			this.heart.SetActive(false);
			
			this.BaoZiCount = 0;
			this.baoZiTimer = 0;
		}
	}
	
	/// <summary>
	/// On success, shows the reward, marks the job as received and refreshes its row; the row has
	/// to exist in dailyTaskItems or the indexer throws.
	/// </summary>
	public void JobRewardRecvFinish(SimpleJson.JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);

		Debug.Log(string.Format("JobRewardRecvFinish --------------- with code:{0} data:{1}", code, data));
		
		if (NetworkManager.CODE_OK == code)
		{
			SimpleJson.JsonObject jobReward = data["reward"] as SimpleJson.JsonObject;
			
			UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), 
			                          LocalizationTool.GetText("confirm"), 
			                          ItemHelper.ReceiveItems(jobReward), 
			                          false);
			
			// The job id comes from the reply, not from currentActivityItem.
			Activity.ActivityStatus[ActivityId.DailyTask][Convert.ToInt32(data["jobid"])].state = ActivityState.Received;
			dailyTaskItems[Convert.ToInt32(data["jobid"])].RefreshFinishState();
			Activity.CheckHasFinishedActivity();
		}
	}
	
	public void ActivityRewardFinish(SimpleJson.JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);

		Debug.Log(string.Format("ActivityRewardFinish --------------- with code:{0} data:{1}", code, data));
		
		if (NetworkManager.CODE_OK == code)
		{
			int actId = Convert.ToInt32(data["actid"]);
			SimpleJson.JsonObject reward = data["reward"] as SimpleJson.JsonObject;
			UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), 
			                          LocalizationTool.GetText("confirm"), 
			                          ItemHelper.ReceiveItems(reward), 
			                          false);
			
			// Splits the encoded id from ItemOnClick: with an enum value of 3 and level 12 the
			// code is 30012, giving 30012 / 10000 = 3 and 30012 % 10000 = 12.
			ActivityId id = (ActivityId)(actId / 10000);
			int activityId = (int)(actId % 10000);
			// Login, city level, hero level, YB, grow fund and month card replies mark their entry
			// as received and refresh the pooled row; other ids only show the reward.
			switch (id)
			{
				case ActivityId.LoginReward:
					Activity.ActivityStatus[id][activityId].state = ActivityState.Received;
					this.loginRewardItems[activityId].RefreshFinishState();
					
					break;

				case ActivityId.CityLevelUp:
					Activity.ActivityStatus[id][activityId].state = ActivityState.Received;
					this.cityLevelUpRewardItems[activityId].RefreshFinishState();
					break;

				case ActivityId.HeroLevelUp:
					Activity.ActivityStatus[id][activityId].state = ActivityState.Received;
					this.heroLevelUpRewardItems[activityId].RefreshFinishState();
					break;

				case ActivityId.YBReward:
					Activity.ActivityStatus[id][activityId].state = ActivityState.Received;
					this.ybRewardItems[activityId].RefreshFinishState();
					break;
				
				case ActivityId.GrowFund:
					Activity.ActivityStatus[id][activityId].state = ActivityState.Received;
					this.growFundItems[activityId].RefreshFinishState();
					break;
					
				case ActivityId.MonthCardGroupPurchase:
					Activity.ActivityStatus[id][activityId].state = ActivityState.Received;
					this.monthCardGroupPurchaseItems[activityId].RefreshFinishState();
					break;
			}

			Activity.CheckHasFinishedActivity();
		}
	}
	
	public void MonthCheckInFinish(SimpleJson.JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		
		Debug.Log(string.Format("MonthCheckInFinish --------------- with code:{0} data:{1}", code, data));
		
		if (NetworkManager.CODE_OK == code)
		{
			SimpleJson.JsonObject reward = data["reward"] as SimpleJson.JsonObject;
			UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), 
			                          LocalizationTool.GetText("confirm"), 
			                          ItemHelper.ReceiveItems(reward), 
			                          false);
			// The day counter goes up first and the new value is the key, so checking in with 0
			// days done marks entry 1 as received.
			Player.MonthCheckInDays++;
			Activity.ActivityStatus[ActivityId.MonthCheckIn][Player.MonthCheckInDays].state = ActivityState.Received;
			this.monthCheckInItems[Player.MonthCheckInDays].RefreshFinishState();
			Activity.CheckHasFinishedActivity();
		}
	}


	public void JobBoxRewardFinish(SimpleJson.JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);

		Debug.Log(string.Format("JobBoxRewardFinish --------------- with code:{0} data:{1}", code, data));

		if (NetworkManager.CODE_OK == code)
		{
			SimpleJson.JsonObject reward = data["reward"] as SimpleJson.JsonObject;
			UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), 
			                          LocalizationTool.GetText("confirm"), 
			                          ItemHelper.ReceiveItems(reward), 
			                          false);
			
			// Records the claim, shows the open chest and stops the shake started in
			// RefreshDailyTaskItem.
			Activity.DailyTaskBoxRecv = true;
			this.boxOpen.SetActive(true);
			this.boxRewardLabel.gameObject.SetActive(false);
			this.boxClosed.GetComponent<UIShake>().StopShake();
			Activity.CheckHasFinishedActivity();
		}
	}

	public void CDKeyExchangeFinish(SimpleJson.JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		
		Debug.Log(string.Format("CDKeyExchangeFinish --------------- with code:{0} data:{1}", code, data));
		
		if (NetworkManager.CODE_OK == code)
		{
			SimpleJson.JsonObject reward = data["reward"] as SimpleJson.JsonObject;
			UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), 
			                          LocalizationTool.GetText("confirm"), 
			                          ItemHelper.ReceiveItems(reward), 
			                          false);
			// On success, clears both the label and the input so the same code is not sent again
			// by accident.
			this.exchangeCodeLabel.text = string.Empty;
			this.exchangeInput.value = string.Empty;
		}
	}

	public void EatBaoZiFinish(SimpleJson.JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		
		Debug.Log(string.Format("EatBaoZiFinish --------------- with code:{0} data:{1}", code, data));
		
		if (NetworkManager.CODE_OK == code)
		{
			int bread = Convert.ToInt32(data["bread"]);
			// Adds the AP gained to Player.APFloat and shows it as "+N" in the change popup.
			Player.APFloat += bread;
			this.apChangeItem.changeNumberLabel.text = string.Format("+{0}", bread);
			this.apChangeItem.gameObject.SetActive(true);

			// 刷新领取AP的状态显示
			ActivitySummaryItemList[ActivityId.ChiBaoZi].ShowDot(false);
			
			Activity.RefreshAPRewardStatus();
			Activity.CheckHasFinishedActivity();
		}
	}

	#endregion


	#region [UI Messge CallBacks Methods]

	/// <summary>
	/// Once the chest is claimed, clicks do nothing; before that they either request the chest, if
	/// all tasks but one are finished or claimed, or preview the reward of gift 2001.
	/// </summary>
	public void DailyTaskBoxOnClick()
	{
		// 判断宝箱是否已领取
		if (!Activity.DailyTaskBoxRecv)
		{
			// 判断是否已可以领取
			int count = 0;
			foreach (ActivityProgress progress in Activity.ActivityStatus[ActivityId.DailyTask].Values)
			{
				if (progress.state == ActivityState.Finish || progress.state == ActivityState.Received)
				{
					count++;
				}
			}
		
			// 如果可以领取则发领取协议
			if (count >= Activity.ActivityStatus[ActivityId.DailyTask].Values.Count - 1)
			{
				NetworkManager.JobBoxReward(this.JobBoxRewardFinish);
			}
			else // 如果不可以领取则显示奖励包
			{
				UISystem.ShowRewardDialog(LocalizationTool.GetText("finish_reward"), 
				                          LocalizationTool.GetText("confirm"),  
				                          ItemHelper.ConvertPairDataToRewardData(DataManager.GetGiftData(2001).RewardList), 
				                          false);
			}
		}
	}

	/// <summary>
	/// Sends the purchase; BuyGrowFundFinish updates the state when the reply comes back.
	/// </summary>
	public void BuyGrowFundOnClick()
	{
		// 发购买协议
		NetworkManager.BuyGrowFund(this.BuyGrowFundFinish);
	}
	
	public void BuyGrowFundFinish(SimpleJson.JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		
		Debug.Log(string.Format("BuyGrowFundFinish --------------- with code:{0} data:{1}", code, data));
		
		if (NetworkManager.CODE_OK == code)
		{
			// The reply carries the new yuanbao balance, which replaces the local one.
			Player.YuanBao = Convert.ToInt32(data["diamond"]);
			Player.BoughtGrowFund = true;
			
			// 刷新数据
			this.growFundBuyContent.SetActive(!Player.BoughtGrowFund);
			
			// Marks the fund dirty and rebuilds right away so the rows show their claimable state,
			// then hides the city UI's grow fund button.
			Activity.SetDataDirty((int)ActivityId.GrowFund, true);
			
			this.RefreshGrowFundItem();
			
			UISystem.Instance.cityUI.HideGrowFundButton();
		}
	}

	public void CDKeyExchangeButtonOnClick()
	{
		// Sends the text shown in exchangeCodeLabel; CDKeyExchangeFinish clears both fields on
		// success.
		NetworkManager.CDKeyExchange(this.exchangeCodeLabel.text, this.CDKeyExchangeFinish);
	}
	
	// 关闭活动页面按钮回调
	public void CloseOnClick()
	{
		// Hides the page through SetPageVisible with changeVisibleCount 1, which goes straight to
		// the base class.
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SetPageVisible(false, 0, 1);
	}

	public void EatBaoZiButtonOnClick()
	{
		// The request goes out and the animation starts at the same time; the animation does not
		// wait for the reply.
		if (Activity.EatBaoZiState == 1)
		{
			NetworkManager.EatBaoZi(this.EatBaoZiFinish);
			this.StartEatBaoZi();
		}
	}

	#endregion

	#region [EatBaoZi]

	/// <summary>
	/// Eat animation state: the count of baozi still shown, whether the animation runs, and the
	/// seconds left until the next step.
	/// </summary>
	private int baoZiCount;
	private bool startBaoZi;
	private float baoZiTimer = Bao_Zi_Interval;

	public int BaoZiCount
	{
		set
		{
			// Stores the count, shows the first N baozi and hides the rest up to Bao_Zi_Count_Max;
			// values above that index past the loop bounds of baoZis.
			this.baoZiCount = value;
			
			int i = 0;
			for (; i < this.baoZiCount; ++i)
			{
				this.baoZis[i].SetActive(true);
			}
			
			for (; i < Bao_Zi_Count_Max; ++i)
			{
				this.baoZis[i].SetActive(false);
			}
		}
		get
		{
			return this.baoZiCount;
		}
	}

	public void StartEatBaoZi()
	{
		// Hides the start button so eating cannot start twice; UpdateEatBaoZiFX does the rest.
		this.startBaoZi = true;
		this.buttonStartEat.SetActive(false);
	}
	
	public void Update()
	{
		// The eat animation advances only while the page object is active, so it pauses while the
		// page is hidden.
		if (this.pageGameObject.activeSelf)
		{
			this.UpdateEatBaoZiFX();
		}
	}

	public void UpdateEatBaoZiFX()
	{
		// From EnableEatBaoZi(true), one baozi disappears every 0.5 s: 5 at 0 s, 4 at 0.5 s, down
		// to 0 at 2.5 s, and the next tick at about 3 s ends eating. Timing follows frame
		// deltaTime.
		if ((Activity.EatBaoZiState == 1) && this.startBaoZi)
		{
			// Decrease Timer
			if (this.baoZiTimer > 0)
			{
				this.baoZiTimer -= Time.deltaTime;
			}
			else
			{
				if (this.BaoZiCount > 0)
				{
					// Play FeiBao Sound
					SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
			
					this.BaoZiCount--;
					this.baoZiTimer = Bao_Zi_Interval;
				}
				else
				{
					this.startBaoZi = false;
					// State 2 keeps the page from re-enabling eating until the server sends a new
					// state.
					Activity.EatBaoZiState = 2;
					// Play Voice
					SoundSystem.Instance.PlayNPCSound(npcClipName.sound_npc_xiaochan_4);

					this.girlEye.SetActive(true);
					this.heart.SetActive(true);
					// 刷新领取AP的状态显示
					Activity.RefreshAPRewardStatus();
					Activity.CheckHasFinishedActivity();
				}
			}
		}
	}

	#endregion

	#region [Atlas Load]

	/// <summary>
	/// Bound to Event_QuitQueue in Start; unloads the atlas when this UI leaves the queue.
	/// </summary>
	private void HandleThisQuitQueue(BaseUI cityUI)
	{
		this.UnLoadAtlas();
	}

	public void LoadAtlas(bool justLoad = false)
	{
		// Loads the bundle only when none is held; otherwise goes straight to AfterLoadAtlas, so
		// reopening skips the load.
		if (this.AssetBundle == null)
		{
			ArtResManager.LoadAtlasRes(ArtResManager.Activity_Res_Path, this.BundleRequestFinished);
		}
		else
		{
			AfterLoadAtlas();
		}
	}

	void BundleRequestFinished(string error, string text, AssetBundle recieveBundle)
	{
		// Keeps the bundle, takes the UIAtlas from the "Activity" asset inside it, gives it to the
		// page's own sprites, then continues opening.
		this.AssetBundle = recieveBundle;

		this.activityAtlas = (assetBundle.Load("Activity", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();

		this.SetSpriteAtlas(activityAtlas);

		this.AfterLoadAtlas();
	}

	public void UnLoadAtlas()
	{
		// Clears the atlas on the page's own sprites before the bundle is unloaded and the atlas
		// reference dropped; pooled rows regain it through the atlas refresh methods on the next
		// opening.
		this.SetSpriteAtlas(null);

		if (this.AssetBundle != null)
		{
			ArtResManager.UnloadAtlasRes(ArtResManager.Activity_Res_Path, AssetBundle, true);
			this.AssetBundle = null;
		}

		if (this.activityAtlas != null)
		{
			this.activityAtlas = null;
		}
	}

	public void SetSpriteAtlas(UIAtlas atlas)
	{
		// Null entries in the sprite array are skipped.
		foreach (UISprite sp in this.Sprites)
		{	
			if (sp != null)
			{	
				sp.atlas = atlas;
			}
		}
	}
	#endregion
}
