/*
 * Keeps one lazily created store of reward progress for each activity, keyed first by activity id
 * and then by an entry id such as a day, level or reward id. InitSyncActivityData builds an empty
 * map for each configured activity, loads the received flags from the server, then runs the
 * refresh methods. Each refresh turns player, city, hero or config data into Finish or UnFinish
 * and mostly leaves Received entries untouched. SetDataDirty reruns one activity's refresh later.
 * CheckHasFinishedActivity then scans every state to set the red dots on the activity summary
 * items and the city activity button.
 */
using System;
using System.Collections.Generic;
using SLGSanGuo.DataClass;

public class Activity
{
	/// <summary>
	/// Created on the first read of Instance; every static property below goes through it.
	/// </summary>
	private static Activity instance;
	public static Activity Instance {
		get {
			if (instance == null) {
				instance = new Activity ();
			}
			return instance;
		}
	}
	
	/// <summary>
	/// The outer key is the activity. The inner key is the entry within it: a day, level, reward
	/// id, job id, or 0 for ChiBaoZi. Refresh methods index the outer key directly, so it must
	/// already have been added by InitSyncActivityData.
	/// </summary>
	private Dictionary<ActivityId, Dictionary<int, ActivityProgress>> activityStatus = new Dictionary<ActivityId, Dictionary<int, ActivityProgress>>();
	
	private bool  dailyTaskBoxRecv = false;
	/// <summary>
	/// A value of 1 makes the single ChiBaoZi entry Finish in RefreshAPRewardStatus.
	/// </summary>
	private int eatBaoZiState = 0;
	/// <summary>
	/// Compared with each YBRewardData.YB threshold in RefreshYBRewardStatus.
	/// </summary>
	private int ybCut = 0;
	/// <summary>
	/// Compared with each MonthCardGroupPurchaseData.Number in RefreshMonthCardGroupPurchaseStatus.
	/// </summary>
	private int purchaseMonthCardCount = 0;
	
	public Activity ()
	{
		
	}

	public static int EatBaoZiState
	{
		get
		{
			return Instance.eatBaoZiState;
		}
		set 
		{
			Instance.eatBaoZiState = value;
		}
	}
	
	public static bool DailyTaskBoxRecv
	{
		get
		{
			return Instance.dailyTaskBoxRecv;
		}
		set
		{
			Instance.dailyTaskBoxRecv = value;
		}
	}
	
	public static int YBCut
	{
		get
		{
			return Instance.ybCut;
		}
		set
		{
			Instance.ybCut = value;
		}
	}
	
	public static int PurchaseMonthCardCount {
		get{return Instance.purchaseMonthCardCount;}
		set{Instance.purchaseMonthCardCount = value;}
	}
	
	public static Dictionary<ActivityId, Dictionary<int, ActivityProgress>> ActivityStatus
	{
		get 
		{
			return Instance.activityStatus;
		}
	}
	
	/// <summary>
	/// Capacity matches the number of ActivityId names. Keys are activity ids cast to int and are
	/// written only by SetDataDirty.
	/// </summary>
	private Dictionary<int, bool> dataDirty = new Dictionary<int, bool>(Enum.GetNames(typeof(ActivityId)).Length);
	
	public static Dictionary<int, bool> DataDirty
	{
		get
		{
			return Instance.dataDirty;
		}
	}
	
	
	
	/// <summary>
	/// Stores the flag. Only a true value triggers a refresh of that activity and a dot recompute.
	/// Ids with no case below, such as YBReward or ChiBaoZi, get only the dot recompute.
	/// </summary>
	public static void SetDataDirty(int id,bool dirty)
	{
		Instance.dataDirty[id] = dirty;
		if(dirty)
		{
			switch((ActivityId)id)
			{
			case ActivityId.LoginReward:
				RefreshLoginRewardStatus();
				break;
			case ActivityId.MonthCheckIn:
				RefreshMonthCheckInStatus();
				break;
			case ActivityId.DailyTask:
				RefreshAllDailyTaskState();
				break;
			case ActivityId.CityLevelUp:
				RefreshCityLevelUpStatus();
				break;
			case ActivityId.GrowFund:
				RefreshGrowFundStatus();
				break;
			case ActivityId.HeroLevelUp:
				RefreshHeroLevelUpStatus();
				break;
			case ActivityId.OnlineReward:
				RefreshOnlineRewardStatus();
				break;
			case ActivityId.MonthCardGroupPurchase:
				RefreshMonthCardGroupPurchaseStatus();
				break;
			}
			CheckHasFinishedActivity();
		}
	}
	
	
	public static void InitSyncActivityData(SimpleJson.JsonObject data)
	{
		ActivityIndexDatas indexDatas = DataManager.GetActivityIndexDatas();
		// Ensures every configured activity has an inner map, so the refresh calls below can index
		// it without a missing key.
		foreach(ActivityIndexData item in indexDatas.list)
		{
			if(!Instance.activityStatus.ContainsKey((ActivityId)item.ID))
			{
				Instance.activityStatus.Add((ActivityId)item.ID,new Dictionary<int, ActivityProgress>());
			}
		}
		SimpleJson.JsonArray act = data["status"] as SimpleJson.JsonArray;
		
		foreach(SimpleJson.JsonObject item in act)
		{
			// actid packs two ids: actid/10000 selects the activity and actid%10000 the entry. For
			// example, 30005 gives activity 3 and entry 5.
			int actID = Convert.ToInt32(item["actid"]);
			ActivityProgress pro = new ActivityProgress();
			// Only isrecv == 1 counts as Received. Anything else starts as UnFinish and is refined
			// by the refresh calls below.
			pro.state = Convert.ToInt32(item["isrecv"]) == 1 ? ActivityState.Received : ActivityState.UnFinish;
			ActivityId key =  (ActivityId)(actID/10000);
			int id = Convert.ToInt32(item["actid"])%10000;
			// Server entries for activities that are not in the configured index list are dropped.
			if(Instance.activityStatus.ContainsKey(key))
			{
				if(Instance.activityStatus[key].ContainsKey(id))
				{
					Instance.activityStatus[key][id] = pro;
				}
				else
				{
					Instance.activityStatus[key].Add(id,pro);
				}
				
			}
		}
		
		// OnlineReward and MonthCardGroupPurchase are not refreshed here; they are updated only
		// through SetDataDirty.
		RefreshLoginRewardStatus();
		RefreshAllDailyTaskState();
		RefreshCityLevelUpStatus();
		RefreshHeroLevelUpStatus();
		RefreshYBRewardStatus();
		RefreshAPRewardStatus();
		RefreshMonthCheckInStatus();
		RefreshGrowFundStatus();
		// Runs last so the dots reflect every state set above.
		CheckHasFinishedActivity();
	}
	/// <summary>
	/// Cached login day count; -1 means it has not yet been computed. After the first refresh,
	/// every configured day is a key, so recomputing would simply return the highest configured
	/// day. The value is therefore kept.
	/// </summary>
	private static int loginDays = -1;
	public static void RefreshLoginRewardStatus()
	{
		Dictionary<int, ActivityProgress> loginRewardActProgressDatas = Instance.activityStatus[ActivityId.LoginReward];
		// On the first call, the highest day key present becomes the count. From
		// InitSyncActivityData these are the server-sent entries. If none exist, it stays -1 and
		// every day becomes UnFinish.
		if(loginDays < 0)
		{
			foreach(int day in loginRewardActProgressDatas.Keys)
			{
				if(day > loginDays)
				{
					loginDays = day;
				}
			}
		}
		LoginRewardDatas datas = DataManager.GetLoginRewardDatas();
		foreach(LoginRewardData item in datas.dict.Values)
		{
			if(!loginRewardActProgressDatas.ContainsKey(item.Day))
			{
				loginRewardActProgressDatas.Add(item.Day,new ActivityProgress());
			}
			if(loginRewardActProgressDatas[item.Day].state != ActivityState.Received)
			{
				// With loginDays 3, unreceived days 1–3 become Finish and day 4 onward UnFinish.
				loginRewardActProgressDatas[item.Day].state = item.Day <= loginDays ? ActivityState.Finish : ActivityState.UnFinish;
			}
		}
	}
	
	/// <summary>
	/// Uses the config for today's month. Days up to Player.MonthCheckInDays count as received. The
	/// following day becomes claimable only if today's check-in is not yet done.
	/// </summary>
	public static void RefreshMonthCheckInStatus()
	{
		Dictionary<int, ActivityProgress> loginRewardActProgressDatas = Instance.activityStatus[ActivityId.MonthCheckIn];
		int day = Player.MonthCheckInDays;
		Dictionary<int, MonthCheckInData> monthCheckInDatas = DataManager.GetOneMonthCheckInDatas(Player.TodayMonthId); 			
		foreach(MonthCheckInData item in monthCheckInDatas.Values)
		{
			if(!loginRewardActProgressDatas.ContainsKey(item.Day))
			{
				loginRewardActProgressDatas.Add(item.Day,new ActivityProgress());
			}
			if(loginRewardActProgressDatas[item.Day].state != ActivityState.Received)
			{
				// With MonthCheckInDays 5 and IsMonthCheckin false, days 1–5 become Received, day
				// 6 Finish and day 7 onward UnFinish.
				loginRewardActProgressDatas[item.Day].state = item.Day <= day ? ActivityState.Received : ActivityState.UnFinish;
				if(item.Day == day +1 && !Player.IsMonthCheckin)
				{
					loginRewardActProgressDatas[item.Day].state = ActivityState.Finish;
				}
			}
		}
	}
	
	public static void RefreshCityLevelUpStatus()
	{
		Dictionary<int, ActivityProgress> cityLevelUpProgressDatas = Instance.activityStatus[ActivityId.CityLevelUp];
		
		CityLevelUpRewardDatas datas = DataManager.GetCityLevelUpRewardDatas();
		foreach(CityLevelUpRewardData item in datas.dict.Values)
		{
			if(!cityLevelUpProgressDatas.ContainsKey(item.Level))
			{
				cityLevelUpProgressDatas.Add(item.Level,new ActivityProgress());
			}
			if(cityLevelUpProgressDatas[item.Level].state != ActivityState.Received)
			{
				// A level reward becomes claimable once the city reaches that level, for example
				// level 10 at city level 12.
				if(item.Level <= City.CityLevel)
				{
					cityLevelUpProgressDatas[item.Level].state = ActivityState.Finish;
				}
				else
				{
					cityLevelUpProgressDatas[item.Level].state = ActivityState.UnFinish;
				}
			}
		}
	}
	
	/// <summary>
	/// Unlike the other refreshes, this one overwrites Received too, since the whole state comes
	/// from Player.OlRwID. It reads the remaining time from the city UI, which must exist.
	/// </summary>
	public static void RefreshOnlineRewardStatus()
	{
		Dictionary<int, ActivityProgress> onlineRewardActProgressDatas = Instance.activityStatus[ActivityId.OnlineReward];
		
		OnlineRewardDatas datas = DataManager.GetOnlineRewardDatas();
		foreach(OnlineRewardData item in datas.dict.Values)
		{
			if(!onlineRewardActProgressDatas.ContainsKey(item.ID))
			{
				onlineRewardActProgressDatas.Add(item.ID,new ActivityProgress());
			}
			if(item.ID < Player.OlRwID)
			{
				onlineRewardActProgressDatas[item.ID].state = ActivityState.Received;
			}
			else if(item.ID == Player.OlRwID)
			{
				string currtime = UISystem.Instance.cityUI.CurrentOnlineRewardTime();
				// An empty remaining-time string means the current reward's countdown has run out,
				// so it can be claimed.
				if(currtime == string.Empty)
				{
					onlineRewardActProgressDatas[item.ID].state = ActivityState.Finish;
				}
				else
				{
					onlineRewardActProgressDatas[item.ID].state = ActivityState.UnFinish;
				}
				
			}
			else
			{
				onlineRewardActProgressDatas[item.ID].state = ActivityState.UnFinish;
			}
			
		}
	}
	
	public static void RefreshGrowFundStatus ()
	{
		Dictionary<int, ActivityProgress> growFundActProgressDatas = Instance.activityStatus [ActivityId.GrowFund];
		GrowFundDatas datas = DataManager.GetGrowFundDatas();
		foreach (GrowFundData item in datas.dict.Values) {
			if (!growFundActProgressDatas.ContainsKey (item.Level)) {
				growFundActProgressDatas.Add (item.Level, new ActivityProgress ());
			}
			// Without the fund purchase, every level is forced to UnFinish, including entries that
			// were marked Received.
			if (Player.BoughtGrowFund) {
				if (growFundActProgressDatas [item.Level].state != ActivityState.Received) {
					if (item.Level <= City.CityLevel) {
						growFundActProgressDatas [item.Level].state = ActivityState.Finish;
					} else {
						growFundActProgressDatas [item.Level].state = ActivityState.UnFinish;
					}
				}
			}
			else
			{
				growFundActProgressDatas[item.Level].state = ActivityState.UnFinish;
			}
		}
	}
	
	public static void RefreshMonthCardGroupPurchaseStatus ()
	{
		Dictionary<int, ActivityProgress> activities = Instance.activityStatus [ActivityId.MonthCardGroupPurchase];
		MonthCardGroupPurchaseDatas monthCardWelfare = DataManager.GetMonthCardPurchaseDatas ();
		foreach(MonthCardGroupPurchaseData item in monthCardWelfare.dict.Values){
			if(!activities.ContainsKey(item.ID))
			{
				activities.Add(item.ID,new ActivityProgress());
			}
			if(activities[item.ID].state != ActivityState.Received)
			{
				// With Number 10 and a purchase count of 12, the entry becomes Finish.
				if(item.Number <= PurchaseMonthCardCount)
				{
					activities[item.ID].state = ActivityState.Finish;
				}
				else
				{
					activities[item.ID].state = ActivityState.UnFinish;
				}
			}
		}
	}
	
	public static void RefreshHeroLevelUpStatus()
	{
		Dictionary<int, ActivityProgress> heroLevelUpActProgressDatas = Instance.activityStatus[ActivityId.HeroLevelUp];
		HeroLevelRewardDatas datas = DataManager.GetHeroLevelRewardDatas();
		foreach(HeroLevelRewardData item in datas.dict.Values)
		{
			if(!heroLevelUpActProgressDatas.ContainsKey(item.ID))
			{
				heroLevelUpActProgressDatas.Add(item.ID,new ActivityProgress());
			}
			if(heroLevelUpActProgressDatas[item.ID].state != ActivityState.Received)
			{
				if(HeroLevelIsEnough(item.ID))
				{
					heroLevelUpActProgressDatas[item.ID].state = ActivityState.Finish;
				}
				else
				{
					heroLevelUpActProgressDatas[item.ID].state = ActivityState.UnFinish;
				}
			}
		}
		
	}
	
	public static void RefreshYBRewardStatus()
	{
		Dictionary<int, ActivityProgress> ybRewardActProgressDatas = Instance.activityStatus[ActivityId.YBReward];
		YBRewardDatas datas = DataManager.GetYBRewardDatas();
		foreach(YBRewardData item in datas.dict.Values)
		{
			if(!ybRewardActProgressDatas.ContainsKey(item.ID))
			{
				ybRewardActProgressDatas.Add(item.ID,new ActivityProgress());
			}
			if(ybRewardActProgressDatas[item.ID].state != ActivityState.Received)
			{
				// With YB 500 and YBCut 600, the entry becomes Finish.
				ybRewardActProgressDatas[item.ID].state = YBCut >= item.YB ? ActivityState.Finish : ActivityState.UnFinish;
			}
		}
	}
	
	public static void RefreshAPRewardStatus()
	{
		Dictionary<int, ActivityProgress>  actProgressDatas = Instance.activityStatus[ActivityId.ChiBaoZi];
		// ChiBaoZi has a single entry under key 0.
		if(!actProgressDatas.ContainsKey(0))
		{
			actProgressDatas.Add(0, new ActivityProgress());
		}
		if(actProgressDatas[0].state != ActivityState.Received)
		{
			actProgressDatas[0].state = EatBaoZiState == 1 ? ActivityState.Finish : ActivityState.UnFinish;
		}
	}
	
	/// <summary>
	/// Returns true only when every hero in HeroIdList is gained and at least the required level.
	/// An empty list returns true. Throws if id is not in the config dictionary.
	/// </summary>
	public static bool HeroLevelIsEnough(int id)
	{
		HeroLevelRewardDatas datas = DataManager.GetHeroLevelRewardDatas();
		HeroLevelRewardData data = datas.dict[id];
		foreach(int h in data.HeroIdList)
		{
			if(!GameSystem.Heros[(HeroId)h].Gained || GameSystem.Heros[(HeroId)h].Level < data.Level)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Unlike the other refreshes, this one never adds entries. Only jobs already in the map, with
	/// their num and total, are updated.
	/// </summary>
	public static void RefreshAllDailyTaskState()
	{
		Dictionary<int, ActivityProgress> dailyTaskProgressDatas = Instance.activityStatus[ActivityId.DailyTask];
		DailyJobDatas datas = DataManager.GetDailyJobDatas();
		foreach(DailyJobData item in datas.dict.Values)
		{
			if(dailyTaskProgressDatas.ContainsKey(item.JobId))
			{
				if(dailyTaskProgressDatas[item.JobId].state != ActivityState.Received)
				{
					dailyTaskProgressDatas[item.JobId].state = dailyTaskProgressDatas[item.JobId].num >=  dailyTaskProgressDatas[item.JobId].total ? ActivityState.Finish : ActivityState.UnFinish;
				}
			}
			
		}
	}
	
	/// <summary>
	/// Single-entry form of the daily task rule; it also recomputes the dots.
	/// </summary>
	public static void RefreshDailyTaskState(ActivityProgress progress)
	{
		if(progress.state != ActivityState.Received)
		{
			progress.state = progress.num >= progress.total ? ActivityState.Finish : ActivityState.UnFinish;
		}
		
		CheckHasFinishedActivity();
	}
	
	/// <summary>
	/// Returns the first activity, in dictionary order, that has a Finish entry or a ready daily
	/// box, or None. As a side effect it sets the summary item dots and the city button dot, so
	/// both UIs must exist.
	/// </summary>
	public static ActivityId CheckHasFinishedActivity()
	{
		ActivityId id = ActivityId.None;
		foreach(KeyValuePair<ActivityId, Dictionary<int, ActivityProgress>> item in Instance.activityStatus)
		{
			if(UISystem.Instance.activityUI.ActivitySummaryItemList.ContainsKey(item.Key))
			{
				// Clears the dot first, so it stays on only if a reason is found below.
				UISystem.Instance.activityUI.ActivitySummaryItemList[item.Key].ShowDot(false);
			}
			foreach(KeyValuePair<int, ActivityProgress> act in item.Value)
			{
				if(act.Value.state == ActivityState.Finish)
				{
					if(id == ActivityId.None)
					{
						id = item.Key;
					}
					if(UISystem.Instance.activityUI.ActivitySummaryItemList.ContainsKey(item.Key))
					{
						UISystem.Instance.activityUI.ActivitySummaryItemList[item.Key].ShowDot(true);
					}
					// One Finish entry is enough to mark the activity, so the scan stops there.
					break;
				}
			}
			//任务
			if(item.Key == ActivityId.DailyTask && !DailyTaskBoxRecv)
			{
				int finishCount = 0;
				foreach(ActivityProgress a in Instance.activityStatus[ActivityId.DailyTask].Values)
				{
					// Received tasks count toward the daily box, as well as finished ones.
					if(a.state == ActivityState.Finish || a.state == ActivityState.Received)
					{
						finishCount++;
					}
				}
				
				// The box is ready one task short of the total. For example, with 6 tasks, 5
				// finished or received is enough.
				if(finishCount >= ActivityStatus[ActivityId.DailyTask].Values.Count - 1 )
				{
					if(id == ActivityId.None)
					{
						id = item.Key;
					}
					if(UISystem.Instance.activityUI.ActivitySummaryItemList.ContainsKey(item.Key))
					{
						UISystem.Instance.activityUI.ActivitySummaryItemList[item.Key].ShowDot(true);
					} 
				} 
			}
			
		}
		UISystem.Instance.cityUI.ShowActivityDot(id== ActivityId.None? false :true);
		return id;
	}
	
}
