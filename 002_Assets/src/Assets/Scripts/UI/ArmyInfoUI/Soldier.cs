/*
 * Models one soldier type: its data row, Level and ELevel kept in SecurityTool's encoded form,
 * stats chosen by ELevel stage plus the current level's training bonus, localized names, hero and
 * soldier caps, owned skills, academy research, and two hero storages. Training is a server round
 * trip. StartTraining sends the request; an OK reply sets resource counts and starts a timer on
 * GameSystem.Event_Update. When the end time passes, the timer asks the server to finish, which
 * either restarts the timer with the time left or stops training and sets the new Level. A temp
 * soldier skips the city, VIP and academy hooks and has no research list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GOLib.Tool;
using SimpleJson;
using SLGSanGuo.DataClass;

public class Soldier : Population
{
	public const int MAX_ELEVEL = 2;

	public Action Event_Level_Changed;
	public Action Event_ELevel_Changed;
	public Action Event_HeroMaxCount_Changed;
	public Action Event_MaxSoldierCount_Changed;
	public Action Event_Training_Started;
	public Action Event_Training_Finished;

	public List<ResourceId> requiredResourceId = new List<ResourceId>();
	public List<int> requiredResourceAmount = new List<int>();
	public List<string> simpleNameTextList = new List<string>();

	private SoldierId id;
	private SoldierData soldierData;
	private bool isTemp;

	/// <summary>
	/// Initialised encoded rather than 0, since the getters decode these fields and a raw 0 would
	/// not decode to 0.
	/// </summary>
	private int level = SecurityTool.EncryptInt(0);
	private int eLevel = SecurityTool.EncryptInt(0);
	private int heroMaxCount;

	private string nameText;
	private string simpleNameText;
	private string descriptionText;

	private List<int> ownedSkillIdList = new List<int>();
	private List<ArmyAcademyResearch> researchList;

	private BaseSoldierStorage invadeSoldierStorage;
	private BaseSoldierStorage attackCityPreparedSoldierStorage;

	private bool isTraining = false;
	private double mTrainEndTime;

	public Soldier(SoldierId _id, bool _isTemp)
	{
		id = _id;
		isTemp = _isTemp;
		soldierData = DataManager.GetSoldierData((int)_id);

		ConsumeFoodSingleCount = soldierData.ConsumeFood;
		descriptionText = LocalizationTool.GetText("army_description_" + (int)_id);
		// Fetches MAX_ELEVEL + 1 short names, one for each stage 0 to 2, which UpdateNameText
		// indexes, so they must exist before it runs.
		for (int i = 0; i <= MAX_ELEVEL; i++)
		{
			simpleNameTextList.Add(LocalizationTool.GetText(string.Format("army_simple_name_{0}_{1}", (int)_id, i)));
		}
		UpdateNameText();

		// Every resource in the data row is required with an amount of 1.
		for (int i = 0; i < soldierData.ResourceList.Count; i++)
		{
			requiredResourceId.Add((ResourceId)soldierData.ResourceList[i]);
			requiredResourceAmount.Add(1);
		}

		invadeSoldierStorage = new BaseSoldierStorage(this, HeroStorageType.invadeSoldier);
		attackCityPreparedSoldierStorage = new BaseSoldierStorage(this, HeroStorageType.attackCityPreparedSoldier);

		// A temp soldier gets the fixed PK_ARMY_HERO_MAX_COUNT cap and no subscriptions, so
		// researchList stays null and the research methods return early.
		if (isTemp)
		{
			heroMaxCount = Constant.PK_ARMY_HERO_MAX_COUNT;
		}
		else
		{
			RenewHeroMaxCount();
			City.Instance.Event_LevelChanged += RenewHeroMaxCount;
			City.Instance.Event_LevelChanged += OnMaxSoldierCountChanged;
			Player.Instance.Event_VipLevelChanged += OnMaxSoldierCountChanged;

			researchList = new List<ArmyAcademyResearch>();
			if (soldierData.AcademyList != null)
			{
				for (int i = 0; i < soldierData.AcademyList.Count; i++)
				{
					researchList.Add(new ArmyAcademyResearch(soldierData.AcademyList[i], this));
				}
			}
			GameSystem.Buildings[BuildingId.ArmyAcademy].Event_LevelChanged += RenewResearchState;
			RenewResearchState();
		}
	}

	#region Property
	public SoldierId Id
	{
		get { return id; }
	}

	public SoldierData SoldierData
	{
		get { return soldierData; }
	}

	public int Level
	{
		get { return SecurityTool.DecryptInt(level); }
		set
		{
			// Each set fires Event_Level_Changed, even when the value is the same.
			level = SecurityTool.EncryptInt(value);
			if (Event_Level_Changed != null)
			{
				Event_Level_Changed();
			}
		}
	}

	public int DisplayLevel
	{
		// Level counts from 0, and the shown level is one higher.
		get { return Level + 1; }
	}

	public int ELevel
	{
		get { return SecurityTool.DecryptInt(eLevel); }
		set
		{
			eLevel = SecurityTool.EncryptInt(value);
			// Names and research state follow the new stage before listeners hear of the change.
			UpdateNameText();
			RenewResearchState();
			if (Event_ELevel_Changed != null)
			{
				Event_ELevel_Changed();
			}
		}
	}

	public int MaxSoldierLevel
	{
		get
		{
			if (soldierData.MaxLevelArray == null || soldierData.MaxLevelArray.Length == 0)
			{
				return Constant.MAX_SOLDIER_TRAIN_LEVEL;
			}
			// The stage's cap, itself capped by MAX_SOLDIER_TRAIN_LEVEL; with no array, the
			// constant alone applies.
			return Mathf.Min(soldierData.MaxLevelArray[StageIndex(soldierData.MaxLevelArray)], Constant.MAX_SOLDIER_TRAIN_LEVEL);
		}
	}

	public string NameText
	{
		get { return nameText; }
	}

	public string SimpleNameText
	{
		get { return simpleNameText; }
	}

	public string SpriteNameText
	{
		get { return soldierData.Image; }
	}

	public string DescriptionText
	{
		get { return descriptionText; }
	}

	public int BaseHP
	{
		get { return soldierData.HPArray[StageIndex(soldierData.HPArray)]; }
	}

	public int BaseAttack
	{
		get { return soldierData.AttackArray[StageIndex(soldierData.AttackArray)]; }
	}

	public int BaseDefence
	{
		get { return soldierData.DefenceArray[StageIndex(soldierData.DefenceArray)]; }
	}

	public int FinalHP
	{
		// The stage's base stat plus the current level's training bonus; missing training data
		// means no bonus.
		get { return BaseHP + (CurrentArmyTrainData != null ? CurrentArmyTrainData.HPPlus : 0); }
	}

	public int FinalAttack
	{
		get { return BaseAttack + (CurrentArmyTrainData != null ? CurrentArmyTrainData.AttackPlus : 0); }
	}

	public int FinalDefence
	{
		get { return BaseDefence + (CurrentArmyTrainData != null ? CurrentArmyTrainData.DefensePlus : 0); }
	}

	// the training data of the current level: its bonus, and the cost and time of training up from it
	public ArmyTrainData CurrentArmyTrainData
	{
		get { return DataManager.GetArmyTrainData(Level); }
	}

	public ArmyTrainData NextArmyTrainData
	{
		get { return DataManager.GetArmyTrainData(Level + 1); }
	}

	public int HeroMaxCount
	{
		get { return heroMaxCount; }
		set
		{
			heroMaxCount = value;
			if (Event_HeroMaxCount_Changed != null)
			{
				Event_HeroMaxCount_Changed();
			}
		}
	}

	public int MaxSoldierCount
	{
		get
		{
			CityLevelData cityLevelData = DataManager.GetCityLevelData(City.CityLevel);
			VipData vipData = DataManager.GetVipData(Player.Vip);
			if (cityLevelData == null)
			{
				return 0;
			}
			// The city level's soldier limit times 1 plus the VIP PeoplePlus, truncated by the
			// cast, so 1000 with a multiplier of 1.25 gives 1250. No city data gives 0, and no VIP
			// data gives no bonus.
			return (int)(cityLevelData.SoldierLimit * (1f + (vipData != null ? vipData.PeoplePlus : 0)));
		}
	}

	public bool EnableShow
	{
		get { return Unlocked; }
	}

	public BaseSoldierStorage InvadeSoldierStorage
	{
		get { return invadeSoldierStorage; }
	}

	public BaseSoldierStorage AttackCityPreparedSoldierStorage
	{
		get { return attackCityPreparedSoldierStorage; }
	}

	public List<int> OwnedSkillIdList
	{
		get { return ownedSkillIdList; }
	}

	public List<ArmyAcademyResearch> ResearchList
	{
		get { return researchList; }
	}

	public TrainingItem TrainingItem { get; set; }
	#endregion

	#region Training
	public bool IsTraining
	{
		get { return isTraining; }
	}

	public int TrainingRemainingTime
	{
		get
		{
			// Seconds left, rounded by Convert and floored at 0; when not training the end time is
			// 0, so this reads 0.
			int result = Convert.ToInt32(mTrainEndTime - GameSystem.GetCurrentServerTime());
			return result > 0 ? result : 0;
		}
	}

	public float TrainingCompleteRate
	{
		get
		{
			// CD is in minutes, hence the × 60, so a CD of 10 with 150 s left gives 1 − 150/600 =
			// 0.75. When not training, or with no usable CD, it reads as complete.
			if (isTraining && CurrentArmyTrainData != null && CurrentArmyTrainData.CD > 0)
			{
				return Mathf.Clamp01(1 - Convert.ToSingle(mTrainEndTime - GameSystem.GetCurrentServerTime()) / (CurrentArmyTrainData.CD * 60));
			}
			return 1;
		}
	}

	public int InstantFinishDiamondCost
	{
		get { return Constant.TimeToDiamondCost(TrainingRemainingTime); }
	}

	public void StartTraining()
	{
		NetworkManager.ArmyTrain(id, HandleTrainStartFinish);
	}

	public void InstantFinishTraining()
	{
		NetworkManager.ArmyTrainFinishCD(id, true, HandleTrainFinishCDFinish);
	}

	/// <param name="pTrainEndTime">server time (in seconds) when the training ends</param>
	public void ContinueTraining(double pTrainEndTime)
	{
		isTraining = true;
		mTrainEndTime = pTrainEndTime;
		// Removing before adding keeps a single subscription however often training is continued.
		GameSystem.Instance.Event_Update -= UpdateTrainingTimer;
		GameSystem.Instance.Event_Update += UpdateTrainingTimer;

		if (Event_Training_Started != null)
		{
			Event_Training_Started();
		}
	}

	public void StopTraining()
	{
		bool wasTraining = isTraining;
		isTraining = false;
		mTrainEndTime = 0;
		GameSystem.Instance.Event_Update -= UpdateTrainingTimer;

		// The finished event fires only when training was actually running.
		if (wasTraining && Event_Training_Finished != null)
		{
			Event_Training_Finished();
		}
	}

	private void UpdateTrainingTimer()
	{
		// Unsubscribes before asking, so the finish request goes out once rather than on every
		// frame while the reply is pending.
		if (mTrainEndTime - GameSystem.GetCurrentServerTime() < 0)
		{
			GameSystem.Instance.Event_Update -= UpdateTrainingTimer;
			NetworkManager.ArmyTrainFinishCD(id, false, HandleTrainFinishCDFinish);
		}
	}

	private void HandleTrainStartFinish(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("HandleTrainStartFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code)
		{
			JsonObject res = data["res"] as JsonObject;
			// rids and nums are parallel arrays of resource ids and their new counts.
			JsonArray rids = res["rids"] as JsonArray;
			JsonArray nums = res["nums"] as JsonArray;
			for (int i = 0; i < rids.Count; i++)
			{
				GameSystem.SetResourceCount((ResourceId)Convert.ToInt32(rids[i]), Convert.ToInt32(nums[i]));
			}

			// tTrainEnd arrives in milliseconds, and the timer works in seconds.
			ContinueTraining(Convert.ToDouble(data["tTrainEnd"]) / 1000d);
		}
	}

	private void HandleTrainFinishCDFinish(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("HandleTrainFinishCDFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code)
		{
			// A positive leftTime means the server has not finished, so the timer restarts one
			// second past that time and the next request comes after the server's end.
			int leftTime = Convert.ToInt32(data["leftTime"]);
			if (leftTime > 0)
			{
				ContinueTraining(GameSystem.GetCurrentServerTime() + leftTime + 1);
				return;
			}

			if (Convert.ToInt32(data["isInstant"]) == 1)
			{
				// An instant finish returns the new diamond balance, which replaces
				// Player.YuanBao.
				Player.YuanBao = Convert.ToInt32(data["diamond"]);
			}

			// Stopping first means Event_Training_Finished fires before Event_Level_Changed, so
			// level listeners see IsTraining as false.
			StopTraining();
			Level = Convert.ToInt32(data["trainLv"]);
		}
	}
	#endregion

	#region Skill and research
	/// <summary>
	/// The server sends the owned skills as a list of ids, e.g. "101,102".
	/// </summary>
	public void SetOwnedSkill(string skills)
	{
		ownedSkillIdList.Clear();
		if (!string.IsNullOrEmpty(skills))
		{
			// Brackets, bars and spaces also split, so "[101, 102]" and "101|102" parse too.
			// Non-numbers, 0 and repeats are dropped, and null or empty input leaves the list
			// empty.
			string[] skillIds = skills.Split(new char[] { ',', '|', '[', ']', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < skillIds.Length; i++)
			{
				int skillId;
				if (int.TryParse(skillIds[i], out skillId) && skillId != 0 && !ownedSkillIdList.Contains(skillId))
				{
					ownedSkillIdList.Add(skillId);
				}
			}
		}
		RenewResearchState();
	}

	public void AddOwnedSkill(int skillId)
	{
		if (!ownedSkillIdList.Contains(skillId))
		{
			ownedSkillIdList.Add(skillId);
		}
		// Research state is rechecked even when the skill was already owned.
		RenewResearchState();
	}

	/// <param name="researchType">1: soldier transfer, 2: skill</param>
	/// <param name="researchValue">the target ELevel or the target skill id</param>
	/// <param name="endTime">server time (in milliseconds) when the research ends</param>
	public void ContinueResearch(int researchType, int researchValue, long endTime)
	{
		if (researchList == null)
		{
			return;
		}

		// Only the first research matching both type and value resumes, and a call with no match
		// is ignored.
		for (int i = 0; i < researchList.Count; i++)
		{
			if (researchList[i].ResearchType == researchType && researchList[i].AcademyData.ResearchValue == researchValue)
			{
				researchList[i].ContinueResearch(endTime);
				return;
			}
		}
	}

	private void RenewResearchState()
	{
		if (researchList == null)
		{
			return;
		}

		for (int i = 0; i < researchList.Count; i++)
		{
			// Research in progress is left alone, and only idle entries recheck their state.
			if (!researchList[i].IsResearching)
			{
				researchList[i].CheckState();
			}
		}
	}

	/// <summary>
	/// Overload matching the academy's level-change event.
	/// </summary>
	private void RenewResearchState(Building academy)
	{
		RenewResearchState();
	}
	#endregion

	private void RenewHeroMaxCount()
	{
		// The city-level count, never above PK_ARMY_HERO_MAX_COUNT, the cap a temp soldier gets
		// outright.
		HeroMaxCount = Mathf.Min(Constant.CityLevelToHeroMaxCount(City.CityLevel), Constant.PK_ARMY_HERO_MAX_COUNT);
	}

	/// <summary>
	/// MaxSoldierCount is computed on each read, so city and VIP changes only need to be relayed.
	/// </summary>
	private void OnMaxSoldierCountChanged()
	{
		if (Event_MaxSoldierCount_Changed != null)
		{
			Event_MaxSoldierCount_Changed();
		}
	}

	private void UpdateNameText()
	{
		// ELevel clamps to 0..MAX_ELEVEL, so ELevel 5 uses stage 2's names.
		int stage = Mathf.Clamp(ELevel, 0, MAX_ELEVEL);
		nameText = LocalizationTool.GetText(string.Format("army_name_{0}_{1}", (int)id, stage));
		simpleNameText = simpleNameTextList[stage];
	}

	private int StageIndex(Array stageValues)
	{
		// Clamps ELevel to the array's last index, so ELevel 2 with a two-entry array reads index
		// 1.
		return Mathf.Clamp(ELevel, 0, stageValues.Length - 1);
	}
}
