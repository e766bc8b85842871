/*
 * Binds one activity row to its widgets. Each data setter stores the row, writes the title from a
 * localized format and shows the row's gift. The login, month check-in and YB setters also call
 * RefreshFinishState at once; the others leave state and progress to a later Refresh call.
 * RefreshFinishState looks up Activity.ActivityStatus by ActId and ItemId, so both must be set
 * before it runs, and several kinds also read their data row there. Reward cells are pooled
 * GiftBagItem children, reused on every refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using SLGSanGuo.DataClass;

/// <summary>
/// One reward entry of an activity: what it asks, how far the player is, its rewards and the receive button.
/// </summary>
public class ActivityItem : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel progressLabel;
	public UIGrid rewardGrid;
	public GameObject receiveButton;
	public GameObject unfinishedButton;
	public GameObject receivedObject;
	public UISprite[] dynamicSprites;

	/// <summary>
	/// Raised by ButtonOnClick, with this item as the argument.
	/// </summary>
	public event System.Action<ActivityItem> Event_OnClick;

	/// <summary>
	/// Shared by all items; it is loaded from Resources at Prefab/GiftBagItem on the first
	/// ShowRewards call.
	/// </summary>
	private static GameObject rewardItemPrefab;

	/// <summary>
	/// Reward cells under rewardGrid. ShowRewards only adds or hides cells, so the pool keeps its
	/// largest size.
	/// </summary>
	private List<GiftBagItem> rewardItems = new List<GiftBagItem>();

	/// <summary>
	/// Together with itemId, this is the key into Activity.ActivityStatus used by GetProgress and
	/// RefreshProgress.
	/// </summary>
	private ActivityId actId;
	private int itemId;

	private LoginRewardData loginRewardData;
	private MonthCheckInData monthCheckInData;
	private DailyJobData dailyTaskData;
	private OnlineRewardData onlineRewardData;
	private GrowFundData growFundData;
	private MonthCardGroupPurchaseData monthCardGroupPurchaseData;
	private CityLevelUpRewardData cityLevelUpRewardData;
	private HeroLevelRewardData heroLevelRewardData;
	private YBRewardData ybRewardData;

	#region [Properties]

	public UISprite[] DynamicSprites
	{
		get { return this.dynamicSprites; }
	}

	public ActivityId ActId
	{
		get { return this.actId; }
		set { this.actId = value; }
	}

	public int ItemId
	{
		get { return this.itemId; }
		set { this.itemId = value; }
	}

	public LoginRewardData LoginRewardData
	{
		get { return this.loginRewardData; }
		set
		{
			this.loginRewardData = value;
			// RefreshFinishState runs below, so ActId and ItemId must already be set. The row's
			// Day is the format argument.
			this.titleLabel.text = string.Format(LocalizationTool.GetText("activity_login_reward_desc"), value.Day);
			// Cleared because RefreshFinishState has no login case and would otherwise leave an
			// older text in place.
			this.progressLabel.text = string.Empty;
			this.ShowGift(value.GiftID);
			this.RefreshFinishState();
		}
	}

	public MonthCheckInData MonthCheckInData
	{
		get { return this.monthCheckInData; }
		set
		{
			this.monthCheckInData = value;
			this.titleLabel.text = string.Format(LocalizationTool.GetText("activity_month_check_in_desc"), value.Day);
			// Cleared for the same reason: check-in has no progress case either.
			this.progressLabel.text = string.Empty;
			this.ShowGift(value.GiftID);
			this.RefreshFinishState();
		}
	}

	public DailyJobData DailyTaskData
	{
		get { return this.dailyTaskData; }
		set
		{
			this.dailyTaskData = value;
			// The key is built from the job id, e.g. JobId 3 reads daily_job_desc_3. State and
			// progress wait for RefreshDailyTask.
			this.titleLabel.text = LocalizationTool.GetText("daily_job_desc_" + value.JobId);
			this.ShowGift(value.GiftID);
		}
	}

	public OnlineRewardData OnlineRewardData
	{
		get { return this.onlineRewardData; }
		set
		{
			this.onlineRewardData = value;
			// OnlineSecond is multiplied by 1000 as a long before formatting, e.g. 300 becomes
			// 300000, with no int overflow.
			this.titleLabel.text = string.Format(LocalizationTool.GetText("activity_online_reward_desc"), CommonTools.TimeToFormat2(value.OnlineSecond * 1000L));
			this.ShowGift(value.GiftID);
		}
	}

	public GrowFundData GrowFundData
	{
		get { return this.growFundData; }
		set
		{
			this.growFundData = value;
			this.titleLabel.text = string.Format(LocalizationTool.GetText("activity_grow_fund_desc"), value.Level);
			this.ShowGift(value.GiftID);
		}
	}

	public MonthCardGroupPurchaseData MonthCardGroupPurchaseData
	{
		get { return this.monthCardGroupPurchaseData; }
		set
		{
			this.monthCardGroupPurchaseData = value;
			this.titleLabel.text = string.Format(LocalizationTool.GetText("activity_month_card_group_purchase_desc"), value.Number);
			this.ShowGift(value.GiftID);
		}
	}

	public CityLevelUpRewardData CityLevelUpRewardData
	{
		get { return this.cityLevelUpRewardData; }
		set
		{
			this.cityLevelUpRewardData = value;
			this.titleLabel.text = string.Format(LocalizationTool.GetText("activity_city_level_up_desc"), City.GetCityLevelNameText(value.Level));
			this.ShowGift(value.GiftID);
		}
	}

	public HeroLevelRewardData HeroLevelRewardData
	{
		get { return this.heroLevelRewardData; }
		set
		{
			this.heroLevelRewardData = value;

			string heroNames = string.Empty;
			foreach (int heroId in value.HeroIdList)
			{
				// Each name is bracketed with a trailing space, e.g. two heroes give "[A] [B] " as
				// the first format argument.
				heroNames += string.Format("[{0}] ", GameSystem.Heros[(HeroId)heroId].NameText);
			}
			this.titleLabel.text = string.Format(LocalizationTool.GetText("activity_hero_level_up_desc"), heroNames, value.Level);
			this.ShowGift(value.GiftID);
		}
	}

	public YBRewardData YBRewardData
	{
		get { return this.ybRewardData; }
		set
		{
			this.ybRewardData = value;
			this.titleLabel.text = string.Format(LocalizationTool.GetText("activity_yb_reward_desc"), value.YB);
			this.ShowGift(value.GiftID);
			this.RefreshFinishState();
		}
	}

	#endregion

	#region [Refresh]

	// The receive button as the activity's progress says (unfinished, ready to receive, or received), and the progress text.
	public void RefreshFinishState()
	{
		ActivityProgress progress = this.GetProgress();
		// With no progress entry, the unfinished button is shown.
		this.ShowState(progress != null ? progress.state : ActivityState.UnFinish);

		// Progress text per kind; kinds without a case keep whatever text the label already has.
		switch (this.actId)
		{
			case ActivityId.DailyTask:
				if (progress != null)
				{
					this.RefreshProgress(progress.num);
				}
				break;

			case ActivityId.OnlineReward:
				this.RefreshOnlineRewardData();
				break;

			case ActivityId.CityLevelUp:
				// Clamped to the goal, e.g. city level 12 against a required 10 shows 10/10. This
				// case needs cityLevelUpRewardData to be set.
				this.progressLabel.text = string.Format("{0}/{1}", Mathf.Min(City.CityLevel, this.cityLevelUpRewardData.Level), this.cityLevelUpRewardData.Level);
				break;

			case ActivityId.GrowFund:
				this.progressLabel.text = string.Format("{0}/{1}", Mathf.Min(City.CityLevel, this.growFundData.Level), this.growFundData.Level);
				break;

			case ActivityId.MonthCardGroupPurchase:
				this.progressLabel.text = string.Format("{0}/{1}", Mathf.Min(Activity.PurchaseMonthCardCount, this.monthCardGroupPurchaseData.Number), this.monthCardGroupPurchaseData.Number);
				break;

			case ActivityId.HeroLevelUp:
				// Counts the listed heroes that are gained and at or above the required level,
				// e.g. 2 of 3 shows 2/3. No clamp is needed, since reached never exceeds the list
				// size.
				int reached = 0;
				foreach (int heroId in this.heroLevelRewardData.HeroIdList)
				{
					Hero hero = GameSystem.Heros[(HeroId)heroId];
					if (hero.Gained && hero.Level >= this.heroLevelRewardData.Level)
					{
						reached++;
					}
				}
				this.progressLabel.text = string.Format("{0}/{1}", reached, this.heroLevelRewardData.HeroIdList.Count);
				break;

			case ActivityId.YBReward:
				// YBCut against the row's YB, clamped the same way; ybRewardData must be set.
				this.progressLabel.text = string.Format("{0}/{1}", Mathf.Min(Activity.YBCut, this.ybRewardData.YB), this.ybRewardData.YB);
				break;
		}
	}

	public void RefreshProgress(int num)
	{
		// Needs a DailyTask status entry for itemId, because the dictionary indexers throw when it
		// is missing. num is clamped, e.g. 7 of 5 shows 5/5.
		int total = Activity.ActivityStatus[ActivityId.DailyTask][this.itemId].total;
		this.progressLabel.text = string.Format("{0}/{1}", Mathf.Min(num, total), total);
	}

	/// <summary>
	/// This method and the two Refresh wrappers below only rerun RefreshFinishState.
	/// </summary>
	public void RefreshDailyTask()
	{
		this.RefreshFinishState();
	}

	public void RefreshOnlineRewardData()
	{
		// Only the row whose ID equals Player.OlRwID shows the time text from the city UI; every
		// other row is blank.
		if (this.onlineRewardData != null && this.onlineRewardData.ID == Player.OlRwID)
		{
			this.progressLabel.text = UISystem.Instance.cityUI.CurrentOnlineRewardTime();
		}
		else
		{
			this.progressLabel.text = string.Empty;
		}
	}

	public void RefreshHeroLevelUpRewardData()
	{
		this.RefreshFinishState();
	}

	public void RefreshYBRewardProgress()
	{
		this.RefreshFinishState();
	}

	// The accumulated recharge activity: the server says what was paid, what each step needs and gives.
	public void RefreshOpTotalPayData(int paid, int money, string msg, List<int> rewardTypeList, List<int> rewardIdList, List<int> rewardNumList)
	{
		this.titleLabel.text = msg;
		this.progressLabel.text = string.Format("{0}/{1}", Mathf.Min(paid, money), money);

		// The three lists are read in parallel by index. The type list sets the count, so the id
		// and number lists must be at least as long.
		List<RewardData> rewards = new List<RewardData>(rewardTypeList.Count);
		for (int i = 0; i < rewardTypeList.Count; i++)
		{
			rewards.Add(new RewardData((ItemType)rewardTypeList[i], rewardIdList[i], rewardNumList[i]));
		}
		this.ShowRewards(rewards);

		// This path shows only Finish or UnFinish, never Received.
		this.ShowState(paid >= money ? ActivityState.Finish : ActivityState.UnFinish);
	}

	#endregion

	#region [UI Callbacks]

	public void ButtonOnClick()
	{
		// Plays the press sound before raising Event_OnClick; the event does nothing when nobody
		// has subscribed.
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		if (this.Event_OnClick != null)
		{
			this.Event_OnClick(this);
		}
	}

	#endregion

	private ActivityProgress GetProgress()
	{
		Dictionary<int, ActivityProgress> progressDict;
		ActivityProgress progress;
		// Null when the activity or its item has no entry.
		if (Activity.ActivityStatus.TryGetValue(this.actId, out progressDict) && progressDict.TryGetValue(this.itemId, out progress))
		{
			return progress;
		}
		return null;
	}

	private void ShowState(ActivityState state)
	{
		// Exactly one of the three objects is active; Begin, like UnFinish, shows the unfinished
		// button.
		this.receiveButton.SetActive(state == ActivityState.Finish);
		this.receivedObject.SetActive(state == ActivityState.Received);
		this.unfinishedButton.SetActive(state != ActivityState.Finish && state != ActivityState.Received);
	}

	private void ShowGift(int giftId)
	{
		GiftData gift = DataManager.GetGiftData(giftId);
		// An unknown gift id gives an empty list, which hides every cell.
		this.ShowRewards(gift != null ? ItemHelper.ConvertPairDataToRewardData(gift.RewardList).rewardList : new List<RewardData>());
	}

	private void ShowRewards(List<RewardData> rewards)
	{
		if (rewardItemPrefab == null)
		{
			rewardItemPrefab = Resources.Load("Prefab/GiftBagItem") as GameObject;
		}

		int i = 0;
		for (; i < rewards.Count; i++)
		{
			if (i >= this.rewardItems.Count)
			{
				GameObject itemObject = NGUITools.AddChild(this.rewardGrid.gameObject, rewardItemPrefab);
				this.rewardItems.Add(itemObject.GetComponent<GiftBagItem>());
			}
			this.rewardItems[i].gameObject.SetActive(true);
			this.rewardItems[i].Init(rewards[i].id, rewards[i].type, rewards[i].num);
		}

		// Hides leftover cells, e.g. a pool of 5 with 3 rewards hides cells 3 and 4.
		for (; i < this.rewardItems.Count; i++)
		{
			this.rewardItems[i].gameObject.SetActive(false);
		}

		this.rewardGrid.Reposition();
	}
}
