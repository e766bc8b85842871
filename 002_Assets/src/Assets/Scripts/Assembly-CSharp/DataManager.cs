/*
 * Caches the data tables in a static class. Every getter goes through LoadTable, which keeps each
 * loaded table in a dictionary by name and reloads it only when the entry is missing or null. Row
 * getters pass through Find, which turns a missing dictionary or key into null. Text data is not
 * loaded here; it is handed in through SetTextDatas. Recharge rows are copied once from the
 * RechargeDatas table into a separate NewRechargeDatas set, and RequestNewRechargeDatas can merge
 * server rows into it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using SimpleJson;
using SLGSanGuo.DataClass;

/// <summary>
/// The data tables: each table "XDatas" is loaded once, when first asked for, from the asset "XDatas" in the data bundle "XDatas.unity3d" (unless it names another bundle), and kept.
/// </summary>
public static class DataManager
{
	public static Action Event_TextData_Loaded;

	public static bool textDataLoaded;

	private static TextDatas textDatas;

	/// <summary>
	/// Keyed by table name, not bundle name: the per-building level tables share one bundle, but
	/// each gets its own entry.
	/// </summary>
	private static Dictionary<string, UnityEngine.Object> tables = new Dictionary<string, UnityEngine.Object>();

	/// <summary>
	/// Built lazily from RechargeDatas as new objects filled by CopyData, so server merges change
	/// these rows and not the loaded table's.
	/// </summary>
	private static NewRechargeDatas newRechargeDatas;

	public static TextDatas TextDatas
	{
		get { return textDatas; }
	}

	public static void SetTextDatas(TextDatas datas)
	{
		textDatas = datas;
	}

	private static T LoadTable<T>(string tableName, string bundleName = null) where T : UnityEngine.Object
	{
		UnityEngine.Object table;
		// A cached entry that compares equal to null, as a destroyed Unity object does, triggers a
		// reload.
		if (!tables.TryGetValue(tableName, out table) || table == null)
		{
			// The bundle defaults to the table name, e.g. "HeroDatas" loads from
			// HeroDatas.unity3d. A failed or wrong-typed load is logged, returns null and is not
			// cached, so the next call tries again.
			table = AssetManager.LoadData((bundleName ?? tableName) + ".unity3d", tableName);
			if (!(table is T))
			{
				Debug.LogError("DataManager: table " + tableName + " not loaded");
				return null;
			}
			tables[tableName] = table;
		}
		return table as T;
	}

	/// <summary>
	/// Returns null when the dictionary is null or lacks the key, so an unknown id gives null
	/// rather than an exception.
	/// </summary>
	private static TData Find<TData>(Dictionary<int, TData> dict, int key) where TData : class
	{
		TData data;
		if (dict != null && dict.TryGetValue(key, out data))
		{
			return data;
		}
		return null;
	}

	#region Building

	public static BuildingDatas GetBuildingDatas()
	{
		return LoadTable<BuildingDatas>("BuildingDatas");
	}

	public static BuildingData GetBuildingData(int buildingId)
	{
		return Find(GetBuildingDatas().dict, buildingId);
	}

	// One level table per building ("BuildingLevelDatas_<building id>", all in the bundle "BuildingLevelDatas"), indexed by level.
	public static BuildingLevelDatas GetBuildingLevelDatas(int buildingId)
	{
		// E.g. building 3 loads the table BuildingLevelDatas_3 from BuildingLevelDatas.unity3d.
		return LoadTable<BuildingLevelDatas>("BuildingLevelDatas_" + buildingId, "BuildingLevelDatas");
	}

	public static WorkerDatas GetWorkerDatas()
	{
		return LoadTable<WorkerDatas>("WorkerDatas");
	}

	public static WorkerData GetWorkerData(int workerId)
	{
		return Find(GetWorkerDatas().dict, workerId);
	}

	public static ResourceDatas GetResourceDatas()
	{
		return LoadTable<ResourceDatas>("ResourceDatas");
	}

	public static PropDatas GetPropDatas()
	{
		return LoadTable<PropDatas>("PropDatas");
	}

	public static PropData GetPropData(int propId)
	{
		return Find(GetPropDatas().dict, propId);
	}

	#endregion

	#region City

	public static CityLevelDatas GetCityLevelDatas()
	{
		return LoadTable<CityLevelDatas>("CityLevelDatas");
	}

	public static CityLevelData GetCityLevelData(int level)
	{
		return Find(GetCityLevelDatas().dict, level);
	}

	public static NPCCityDatas GetNPCCityDatas()
	{
		return LoadTable<NPCCityDatas>("NPCCityDatas");
	}

	public static NPCCityData GetNPCCityData(int cityId)
	{
		return Find(GetNPCCityDatas().dict, cityId);
	}

	public static NPCData GetNPCData(int npcId)
	{
		return Find(LoadTable<NPCDatas>("NPCDatas").dict, npcId);
	}

	public static EventData GetEventData(int eventId)
	{
		return Find(LoadTable<EventDatas>("EventDatas").dict, eventId);
	}

	// The event row of a kind of random event.
	public static EventData GetEventData(RandomEventType eventType)
	{
		// Returns the first row whose Event field equals the enum's number, or null if none
		// matches.
		return LoadTable<EventDatas>("EventDatas").list.Find(data => data.Event == (int)eventType);
	}

	// ID is the tax level.
	public static VassalData GetVassalData(int taxLevel)
	{
		return Find(LoadTable<VassalDatas>("VassalDatas").dict, taxLevel);
	}

	#endregion

	#region Hero & Soldier

	public static HeroDatas GetHeroDatas()
	{
		return LoadTable<HeroDatas>("HeroDatas");
	}

	public static HeroData GetHeroData(int heroId)
	{
		return Find(GetHeroDatas().dict, heroId);
	}

	// ID is the hero level.
	public static HeroUpgradeData GetHeroUpgradeData(int level)
	{
		return Find(LoadTable<HeroUpgradeDatas>("HeroUpgradeDatas").dict, level);
	}

	/// <summary>
	/// The highest level key in the upgrade table, capped at Constant.MAX_HERO_LEVEL. The search
	/// starts at 0, so an empty table yields 0 unless the cap is below it.
	/// </summary>
	public static int GetHeroMaxLevel()
	{
		int maxLevel = 0;
		foreach (int level in LoadTable<HeroUpgradeDatas>("HeroUpgradeDatas").dict.Keys)
		{
			maxLevel = Mathf.Max(maxLevel, level);
		}
		return Mathf.Min(maxLevel, Constant.MAX_HERO_LEVEL);
	}

	public static HeroEvolutionData GetHeroEvolutionData(Hero hero)
	{
		// Scans the rows in order and returns the first that matches both the hero's quality and
		// its ELevel, or null.
		foreach (HeroEvolutionData data in LoadTable<HeroEvolutionDatas>("HeroEvolutionDatas").list)
		{
			if (data.Quality == hero.HeroData.Quality && data.Level == hero.ELevel)
			{
				return data;
			}
		}
		return null;
	}

	public static HeroTrainDatas GetHeroTrainDatas()
	{
		return LoadTable<HeroTrainDatas>("HeroTrainDatas");
	}

	public static HeroTrainData GetHeroTrainData(int level)
	{
		return Find(GetHeroTrainDatas().dict, level);
	}

	public static SkillData GetSkillData(int skillId)
	{
		return Find(LoadTable<SkillDatas>("SkillDatas").dict, skillId);
	}

	public static SoldierDatas GetSoldierDatas()
	{
		return LoadTable<SoldierDatas>("SoldierDatas");
	}

	public static SoldierData GetSoldierData(int soldierId)
	{
		return Find(GetSoldierDatas().dict, soldierId);
	}

	public static AcademyData GetAcademyData(int academyId)
	{
		return Find(LoadTable<AcademyDatas>("AcademyDatas").dict, academyId);
	}

	// ID is the soldier's training level.
	public static ArmyTrainData GetArmyTrainData(int level)
	{
		return Find(LoadTable<ArmyTrainDatas>("ArmyTrainDatas").dict, level);
	}

	#endregion

	#region Activity

	public static ActivityIndexDatas GetActivityIndexDatas()
	{
		return LoadTable<ActivityIndexDatas>("ActivityIndexDatas");
	}

	public static LoginRewardDatas GetLoginRewardDatas()
	{
		return LoadTable<LoginRewardDatas>("LoginRewardDatas");
	}

	// The check-in rows of one month, indexed by day.
	public static Dictionary<int, MonthCheckInData> GetOneMonthCheckInDatas(int month)
	{
		// A new dictionary is built on each call; if one month repeats a day, the last row wins.
		Dictionary<int, MonthCheckInData> monthDatas = new Dictionary<int, MonthCheckInData>();
		foreach (MonthCheckInData data in LoadTable<MonthCheckInDatas>("MonthCheckInDatas").list)
		{
			if (data.Month == month)
			{
				monthDatas[data.Day] = data;
			}
		}
		return monthDatas;
	}

	public static DailyJobDatas GetDailyJobDatas()
	{
		return LoadTable<DailyJobDatas>("DailyJobDatas");
	}

	public static OnlineRewardDatas GetOnlineRewardDatas()
	{
		return LoadTable<OnlineRewardDatas>("OnlineRewardDatas");
	}

	public static OnlineRewardData GetOnlineRewardData(int id)
	{
		return Find(GetOnlineRewardDatas().dict, id);
	}

	public static GrowFundDatas GetGrowFundDatas()
	{
		return LoadTable<GrowFundDatas>("GrowFundDatas");
	}

	public static MonthCardGroupPurchaseDatas GetMonthCardPurchaseDatas()
	{
		return LoadTable<MonthCardGroupPurchaseDatas>("MonthCardGroupPurchaseDatas");
	}

	public static CityLevelUpRewardDatas GetCityLevelUpRewardDatas()
	{
		return LoadTable<CityLevelUpRewardDatas>("CityLevelUpRewardDatas");
	}

	public static HeroLevelRewardDatas GetHeroLevelRewardDatas()
	{
		return LoadTable<HeroLevelRewardDatas>("HeroLevelRewardDatas");
	}

	public static YBRewardDatas GetYBRewardDatas()
	{
		return LoadTable<YBRewardDatas>("YBRewardDatas");
	}

	public static AttackCityRewardDatas GetAttackCityRewardDatas()
	{
		return LoadTable<AttackCityRewardDatas>("AttackCityRewardDatas");
	}

	#endregion

	#region Family

	// ID is the family level.
	public static FamilyLevelData GetFamilyLevelData(int level)
	{
		return Find(LoadTable<FamilyLevelDatas>("FamilyLevelDatas").dict, level);
	}

	// The check-in rewards of one family level, one a day in table order.
	public static List<FamilySigningData> GetFamilySigningData(int familyLevel)
	{
		// Rows keep table order. FindAll returns an empty list, not null, when none match.
		return LoadTable<FamilySigningDatas>("FamilySigningDatas").list.FindAll(data => data.Level == familyLevel);
	}

	#endregion

	#region Shop & Vip

	public static GiftData GetGiftData(int giftId)
	{
		return Find(LoadTable<GiftDatas>("GiftDatas").dict, giftId);
	}

	public static SecretShopDatas GetSecretShopDatas()
	{
		return LoadTable<SecretShopDatas>("SecretShopDatas");
	}

	public static TraderDatas GetTraderDatas()
	{
		return LoadTable<TraderDatas>("TraderDatas");
	}

	public static VipDatas GetVipDatas()
	{
		return LoadTable<VipDatas>("VipDatas");
	}

	public static VipData GetVipData(int vipLevel)
	{
		return Find(GetVipDatas().dict, vipLevel);
	}

	private static NewRechargeDatas NewRechargeDatas
	{
		get
		{
			// Filled once; later calls return the same object, which RequestNewRechargeDatas then
			// updates.
			if (newRechargeDatas == null)
			{
				newRechargeDatas = new NewRechargeDatas();
				foreach (NewRechargeData data in LoadTable<RechargeDatas>("RechargeDatas").list)
				{
					NewRechargeData rechargeData = new NewRechargeData();
					rechargeData.CopyData(data);
					newRechargeDatas.list.Add(rechargeData);
					// Dictionary.Add throws on a duplicate ID in the table.
					newRechargeDatas.dict.Add(rechargeData.ID, rechargeData);
				}
			}
			return newRechargeDatas;
		}
	}

	public static NewRechargeData GetNewRechargeData(int rechargeId)
	{
		return Find(NewRechargeDatas.dict, rechargeId);
	}

	// Asks the server for the current recharge list once and merges it in (rows already handed out are updated in place).
	public static void RequestNewRechargeDatas(Action callback)
	{
		// After one successful merge, calls return at once and the callback runs synchronously.
		if (NewRechargeDatas.isDataUpdated)
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}

		NetworkManager.GetNewRechargeDatas(delegate(JsonObject data)
		{
			// On any other code nothing is merged and isDataUpdated stays false, so the next call
			// asks again; the callback still runs.
			if (Convert.ToInt32(data["code"]) == NetworkManager.CODE_OK)
			{
				foreach (JsonObject item in (JsonArray)data["list"])
				{
					NewRechargeData received = new NewRechargeData();
					// Copies each JSON key that matches a public field name, converted to that
					// field's type. Fields without a key keep the values the new object started
					// with.
					foreach (FieldInfo field in typeof(NewRechargeData).GetFields())
					{
						if (item.ContainsKey(field.Name))
						{
							field.SetValue(received, Convert.ChangeType(item[field.Name], field.FieldType));
						}
					}

					// Uses the backing field directly, because reading the property at the start
					// of the request already built it.
					NewRechargeData rechargeData = Find(newRechargeDatas.dict, received.ID);
					if (rechargeData == null)
					{
						rechargeData = received;
						newRechargeDatas.list.Add(rechargeData);
						newRechargeDatas.dict.Add(rechargeData.ID, rechargeData);
					}
					else
					{
						// Existing rows are updated in place, so references handed out earlier see
						// the new values.
						rechargeData.CopyData(received);
					}
				}
				newRechargeDatas.isDataUpdated = true;
			}

			if (callback != null)
			{
				callback();
			}
		});
	}

	#endregion

	#region Task

	public static TaskData GetTaskData(int taskId)
	{
		return Find(LoadTable<TaskDatas>("TaskDatas").dict, taskId);
	}

	public static TutorialDatas GetTutorialDatas()
	{
		return LoadTable<TutorialDatas>("TutorialDatas");
	}

	#endregion
}
