/*
 * Holds game-wide tuning values, lookup tables and small conversion helpers as static members of
 * Constant. Some values are compile-time constants, while most are defaults that SyncGlobalData
 * overwrites from a server JSON object. Initialize counts the numbered localization keys of each
 * text family, builds the two 24-entry hour tables for family teams and fills the per-quality
 * color arrays. The hour lookups and those color arrays only hold real data after Initialize has
 * run. Initialize does not reset its counters, and SyncGlobalData appends to the skill unlock
 * list, so repeated calls add to earlier results.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;
using SLGSanGuo.Data;

public class Constant
{



    /// <summary>
    /// Probes keys of the form prefix_1, prefix_2 and so on for eighteen prefixes in lockstep, one
    /// number per pass. Each family's counter grows until its first missing number.
    /// </summary>
    public static void Initialize()
    {
        // A flag turns true at the first missing key of its family and then blocks that counter
        // for good. For example, if event_hero_get_1 to _3 exist but _4 does not, the count stays
        // 3 even if _6 exists.
        bool arrive1 = false;
        bool arrive2 = false;
        bool arrive3 = false;
        bool arrive4 = false;
        bool arrive5 = false;
        bool arrive6 = false;
        bool arrive7 = false;
        bool arrive8 = false;
        bool arrive9 = false;
        bool arrive10 = false;
        bool arrive11 = false;
        bool arrive12 = false;
        bool arrive13 = false;
        bool arrive14 = false;
        bool arrive15 = false;
        bool arrive16 = false;
        bool arrive17 = false;
        bool arrive18 = false;
        // Numbering starts at 1, so each family can count at most 998 keys.
        for (int i = 1; i < 999; i++)
        {
            string key1 = string.Format("event_hero_get_{0}", i);
            string key2 = string.Format("event_hero_own_{0}", i);
            string key3 = string.Format("event_hero_upgrade_{0}", i);
            string key4 = string.Format("event_resource_get_{0}", i);
            string key5 = string.Format("event_resource_get_double_{0}", i);
            string key6 = string.Format("event_prop_get_{0}", i);
            string key7 = string.Format("event_bandit_{0}", i);
            string key8 = string.Format("event_nothing_{0}", i);
            string key9 = string.Format("event_collection_{0}", i);
            string key10 = string.Format("event_complete_{0}", i);
            string key11 = string.Format("event_task_{0}", i);
            string key12 = string.Format("event_herosoul_get_{0}", i);
            string key13 = string.Format("event_market_{0}", i);
            string key14 = string.Format("event_knighterrant_{0}", i);
            string key15 = string.Format("tax_note3_{0}", i);
            string key16 = string.Format("tax_note4_{0}", i);
            string key17 = string.Format("welcome_content_{0}", i);
            string key18 = string.Format("event_secret_shop_{0}", i);
            if (!arrive1 && LocalizationTool.HasKey(key1))
            {
                LOC_EVENT_HERO_GET_MAX_NUMBER++;
            }
            else
            {
                arrive1 = true;
            }
            if (!arrive2 && LocalizationTool.HasKey(key2))
            {
                LOC_EVENT_HERO_OWN_MAX_NUMBER++;
            }
            else
            {
                arrive2 = true;
            }
            if (!arrive3 && LocalizationTool.HasKey(key3))
            {
                LOC_EVENT_HERO_UPGRADE_MAX_NUMBER++;
            }
            else
            {
                arrive3 = true;
            }
            if (!arrive4 && LocalizationTool.HasKey(key4))
            {
                LOC_EVENT_RESOURCE_GET_MAX_NUMBER++;
            }
            else
            {
                arrive4 = true;
            }
            if (!arrive5 && LocalizationTool.HasKey(key5))
            {
                LOC_EVENT_RESOURCE_GET2_MAX_NUMBER++;
            }
            else
            {
                arrive5 = true;
            }
            if (!arrive6 && LocalizationTool.HasKey(key6))
            {
                LOC_EVENT_PROP_GET_MAX_NUMBER++;
            }
            else
            {
                arrive6 = true;
            }
            if (!arrive7 && LocalizationTool.HasKey(key7))
            {
                LOC_EVENT_ROBBER_MAX_NUMBER++;
            }
            else
            {
                arrive7 = true;
            }
            if (!arrive18 && LocalizationTool.HasKey(key18))
            {
                LOC_EVENT_SECRET_SHOP_MAX_NUMBER++;
            }
            else
            {
                arrive18 = true;
            }
            if (!arrive8 && LocalizationTool.HasKey(key8))
            {
                LOC_EVENT_NOTHING_MAX_NUMBER++;
            }
            else
            {
                arrive8 = true;
            }
            if (!arrive9 && LocalizationTool.HasKey(key9))
            {
                LOC_EVENT_COLLECTION_MAX_NUMBER++;
            }
            else
            {
                arrive9 = true;
            }
            if (!arrive10 && LocalizationTool.HasKey(key10))
            {
                LOC_EVENT_COMPLETE_MAX_NUMBER++;
            }
            else
            {
                arrive10 = true;
            }
            if (!arrive11 && LocalizationTool.HasKey(key11))
            {
                LOC_EVENT_GOT_TASK_MAX_NUMBER++;
            }
            else
            {
                arrive11 = true;
            }
            if (!arrive12 && LocalizationTool.HasKey(key12))
            {
                LOC_EVENT_HERO_SOUL_GET_MAX_NUMBER++;
            }
            else
            {
                arrive12 = true;
            }
            if (!arrive13 && LocalizationTool.HasKey(key13))
            {
                LOC_EVENT_DISCOUNT_MAX_NUMBER++;
            }
            else
            {
                arrive13 = true;
            }
            if (!arrive14 && LocalizationTool.HasKey(key14))
            {
                LOC_EVENT_KILL_ROBBER_MAX_NUMBER++;
            }
            else
            {
                arrive14 = true;
            }
            if (!arrive15 && LocalizationTool.HasKey(key15))
            {
                LOC_TAX_NOTE3_MAX_NUMBER++;
            }
            else
            {
                arrive15 = true;
            }
            if (!arrive16 && LocalizationTool.HasKey(key16))
            {
                LOC_TAX_NOTE4_MAX_NUMBER++;
            }
            else
            {
                arrive16 = true;
            }
			if (!arrive17 && LocalizationTool.HasKey(key17))
			{
				LOC_WELCOME_MAX_NUMBER++;
			}
			else
			{
				arrive17 = true;
			}
            // The exit test leaves out arrive6, arrive12 and arrive18. The prop, hero soul and
            // secret shop families keep counting only while at least one of the fifteen tested
            // families is still running, and they stop when the loop breaks.
            if (arrive1 && arrive2 && arrive3 && arrive4 && arrive5 && arrive7 && arrive8 && arrive9 && arrive10 && arrive11 && arrive13 && arrive14 && arrive15 && arrive16 && arrive17)
            {
                break;
            }

        }
        // The start list is indexed by local hour 0 to 23: hours 0–12 map to 13, hours 13–18 map
        // to 19, and hours 19–23 map to 0. The three loops add 13, 6 and 5 entries, 24 in total.
        // For example, hour 15 gives a start of 19.
        for (int i = 0; i < 13; i++)
        {
            familyTeamStartHourList.Add(13);
        }
        for (int i = 13; i < 19; i++)
        {
            familyTeamStartHourList.Add(19);
        }
        for (int i = 19; i < 24; i++)
        {
            familyTeamStartHourList.Add(0);
        }
        // The end list uses the same hour bands, mapping to 16, 22 and 3. Each end is three hours
        // after the start of the same band, and the last one wraps past midnight.
        for (int i = 0; i < 13; i++)
        {
            familyTeamEndHourList.Add(16);
        }
        for (int i = 13; i < 19; i++)
        {
            familyTeamEndHourList.Add(22);
        }
        for (int i = 19; i < 24; i++)
        {
            familyTeamEndHourList.Add(3);
        }

        // These colors set explicit alpha bytes, which ColorByteToFloat scales into the 0–1 range
        // just like the RGB channels.
        propItemTopColorArray[0]= ColorByteToFloat(242,223,158,32);
        propItemTopColorArray[1]= ColorByteToFloat(199,248,255,35);
        propItemTopColorArray[2]= ColorByteToFloat(255,201,240,42);
        propItemTopColorArray[3]= ColorByteToFloat(225,210,147,215);

        propItemBottomColorArray[0]= ColorByteToFloat(122,202,30,134);
        propItemBottomColorArray[1]= ColorByteToFloat(69,91,118,134);
        propItemBottomColorArray[2]= ColorByteToFloat(171,3,43,115);
        propItemBottomColorArray[3]= ColorByteToFloat(248,186,22,255);

        // No alpha is passed here, so these fills take the default 255 and come out fully opaque.
        heroFillTopColorArray[0] = ColorByteToFloat(185, 228, 187);
        heroFillTopColorArray[1] = ColorByteToFloat(244, 244, 244);
        heroFillTopColorArray[2] = ColorByteToFloat(244, 244, 244);
        heroFillTopColorArray[3] = ColorByteToFloat(244, 244, 244);

        heroFillBottomColorArray[0] = ColorByteToFloat(198, 249, 149);
        heroFillBottomColorArray[1] = ColorByteToFloat(149, 191, 249);
        heroFillBottomColorArray[2] = ColorByteToFloat(240, 149, 249);
        heroFillBottomColorArray[3] = ColorByteToFloat(255, 164, 0);

        heroEvoDecorationColorArray[0] = ColorByteToFloat(90,173,56,89);
        heroEvoDecorationColorArray[1] = ColorByteToFloat(94,163,224,128);
        heroEvoDecorationColorArray[2] = ColorByteToFloat(241,105,249,111);
        heroEvoDecorationColorArray[3] = ColorByteToFloat(255,164,105,130);

    }

	/// <summary>
	/// Prefers the deploy limit from the city level data table. The fixed ladder below is used only
	/// when no row exists for the level. For example, level 8 falls through to 4 because 8 is below
	/// 10, and level 12 gives 5.
	/// </summary>
	public static int CityLevelToHeroMaxCount(int  whichLevel)
	{

		CityLevelData data = DataManager.GetCityLevelData(whichLevel);
		if (data != null)
		{
			return  data.DeployLimit;
		}
		// Zero and negative levels without a table row allow no heroes.
		if (whichLevel < 1)
		{
			return  0;
		}
		if (whichLevel < 3)
		{
			return  1;
		}
		if (whichLevel < 5)
		{
			return  2;
		}
		if (whichLevel < 7)
		{
			return  3;
		}
		if (whichLevel < CITY_PAGE_SCROLL_THRESHOLD)
		{
			return  4;
		}
		return  5;
	}

	/// <summary>
	/// Maps a duration to a band-based index and returns twice that index. The bands join up at
	/// their edges: 1000 gives round(940/186 + 1) = 6, so the cost is 12. 3600 gives round(19.03 +
	/// 1) = 20, so the cost is 40. 86400 gives 240 + 20 = 260, so the cost is 520, which is where
	/// the last band starts.
	/// </summary>
	public static int  TimeToDiamondCost(float  time)
	{
		int  index = 0;
		// Any time at or below RESOURCE_REFRESH_INTERVAL costs nothing, and this includes zero and
		// negative input.
		if (time <= RESOURCE_REFRESH_INTERVAL)
		{
			index = 0;
		}
		else if (time <= 3600)
		{
			index = Mathf.RoundToInt((float)(time - RESOURCE_REFRESH_INTERVAL) / 186f + 1f);
		}
		else if (time <= 86400)
		{
			index = Mathf.RoundToInt((float)(time - 3600) / 345f + 20f);
		}
		else
		{
			index = Mathf.RoundToInt((float)(time - 86400) / 700f + 260f);
		}
		return  index * 2;
	}

	/// <summary>
	/// Overwrites the static defaults with server values. The keys read before the first
	/// ContainsKey check have no presence check, so each of them must be in the object. Every later
	/// key is optional, and if it is absent the current value stays in place.
	/// </summary>
	public static void  SyncGlobalData(JsonObject  globalData)
	{
		Debug.Log(string.Format("SyncGlobalDataFinish ---------- {0}", globalData));
		AP_MAX = Convert.ToInt32(globalData["apMax"]);
		BUY_AP_PRICE_PARAM = Convert.ToInt32(globalData["apPriceParam"]);
		AP_COST_OF_STROLL = Convert.ToInt32(globalData["apStrollCut"]);
		AP_COST_OF_ROBBER = Convert.ToInt32(globalData["apRobberCut"]);
		AP_COST_OF_INVADE = Convert.ToInt32(globalData["apInvadeCut"]);
		AP_RECOVER_INTERVAL = Convert.ToInt32(globalData["apRecoverCycle"]);
		COLLECT_TAX_INTERVAL_OLD = Convert.ToSingle(globalData["taxCollectCycle"]);
		COLLECT_TAX_INTERVAL = Convert.ToSingle(globalData["levyInterval"]);
		// Appends the three unlock levels and does not clear the list first. A second sync grows
		// the list to six entries, and indices 0–2 still hold the first values.
		HERO_SKILL_UNLOCKED_LEVEL_LIST.Add(Convert.ToInt32(globalData["heroSkillUnlock1"]));
		HERO_SKILL_UNLOCKED_LEVEL_LIST.Add(Convert.ToInt32(globalData["heroSkillUnlock2"]));
		HERO_SKILL_UNLOCKED_LEVEL_LIST.Add(Convert.ToInt32(globalData["heroSkillUnlock3"]));
		// Only the value 1 turns the switch on. Any other number turns it off.
		CDKEY_SWITCH = Convert.ToInt32(globalData["cdkeySwitch"]) == 1;
		TAX_AVAILABLE_ROBBER_THRESHOLD = Convert.ToInt32(globalData["helpSubRobberMax"]);
		SECRET_SHOP_STATIC_VIP_LEVEL = Convert.ToInt32(globalData["vipOpenMysticShop"]);
		TOURNAMENT_FIGHT_COUNT_MAX = Convert.ToInt32(globalData["arenaPkNum"]);
		TOURNAMENT_RESET_COUNT_MAX = Convert.ToInt32(globalData["arenaResetNum"]);
		if (globalData.ContainsKey("familyTeamSwitch"))
		{
			ENABLE_FAMILY_TEAM = Convert.ToInt32(globalData["familyTeamSwitch"]);
		}

		if (globalData.ContainsKey("outLogSwitch"))
		{
			EANBLE_OUTLOG = Convert.ToInt32(globalData["outLogSwitch"]);
			// Any nonzero value turns out-logging on. A later zero only updates the field and
			// makes no call that turns logging back off.
			if (EANBLE_OUTLOG != 0)
			{
				CellPhoneOutLog.EnableOutLog();
			}
		}
		if (globalData.ContainsKey("teamCreateYB"))
		{
			CREATE_FAMILY_COST = Convert.ToInt32(globalData["teamCreateYB"]);
		}
		if (globalData.ContainsKey("teamRenameYB"))
		{
			CHANGE_FAMILY_NAME_COST = Convert.ToInt32(globalData["teamRenameYB"]);
		}
		if (globalData.ContainsKey("maxBuildLevel"))
		{
			MAX_BUILDING_LEVEL = Convert.ToInt32(globalData["maxBuildLevel"]);
		}
		if (globalData.ContainsKey("maxHeroLevel"))
		{
			MAX_HERO_LEVEL = Convert.ToInt32(globalData["maxHeroLevel"]);
		}
		if (globalData.ContainsKey("maxSoldierLevel"))
		{
			MAX_SOLDIER_TRAIN_LEVEL = Convert.ToInt32(globalData["maxSoldierLevel"]);
		}
		if (globalData.ContainsKey("atkCitySendMax"))
		{
			AC_SEND_TROOP_COUNT_MAX = Convert.ToInt32(globalData["atkCitySendMax"]);
		}
		if (globalData.ContainsKey("randomAPConsume"))
		{
			TIGER_MACHINE_AP_CONSUMPTION = Convert.ToInt32(globalData["randomAPConsume"]);
		}
		if (globalData.ContainsKey("traderPriceParam"))
		{
			TRADER_PRICE_PARAM = Convert.ToInt32(globalData["traderPriceParam"]);
		}
		if (globalData.ContainsKey("traderBuyMax"))
		{
			TRADER_BUY_MAX = Convert.ToInt32(globalData["traderBuyMax"]);
		}
		if (globalData.ContainsKey("mysticPriceParam"))
		{
			SECRET_SHOP_PRICE_PARM = Convert.ToInt32(globalData["mysticPriceParam"]);
		}
		if (globalData.ContainsKey("mysticBuyMax"))
		{
			SECRET_SHOP_BUY_MAX = Convert.ToInt32(globalData["mysticBuyMax"]);
		}
		if (globalData.ContainsKey("vipJumpWar"))
		{
			VIP_JUMP_WAR = Convert.ToInt32(globalData["vipJumpWar"]);
		}
		if (globalData.ContainsKey("vipAutoStroll"))
		{
			VIP_AUTO_STROLL = Convert.ToInt32(globalData["vipAutoStroll"]);
		}
		if (globalData.ContainsKey("vipFastRecruit"))
		{
			VIP_FAST_RECRUIT = Convert.ToInt32(globalData["vipFastRecruit"]);
		}
		if (globalData.ContainsKey("autoTigerMachineCityLevel"))
		{
			AUTO_TIGER_MACHINE_CITY_LEVEL = Convert.ToInt32(globalData["autoTigerMachineCityLevel"]);
		}
		if (globalData.ContainsKey("familyShopRefreshCost"))
		{
			FAMILY_SHOP_REFRESH_COST = Convert.ToInt32(globalData["familyShopRefreshCost"]);
		}
		if (globalData.ContainsKey("familyShopRefreshCostAdd"))
		{
			FAMILY_SHOP_REFRESH_COST_ADD = Convert.ToInt32(globalData["familyShopRefreshCostAdd"]);
		}
		if (globalData.ContainsKey("siegeAttackMax"))
		{
			AC_GATE_ATTACK_TROOP_COUNT_MAX = Convert.ToInt32(globalData["siegeAttackMax"]);
		}
		if (globalData.ContainsKey("siegeDefendMax"))
		{
			AC_GATE_DEFENCE_TROOP_COUNT_MAX = Convert.ToInt32(globalData["siegeDefendMax"]);
		}
		if (globalData.ContainsKey("mysticShopDuration"))
		{
			SECRET_SHOP_DURATION = Convert.ToInt64(globalData["mysticShopDuration"]);
		}
		if (globalData.ContainsKey("wxShare"))
		{
			ENABLE_WX_SHARE = Convert.ToInt32(globalData["wxShare"]);
		}
		if (globalData.ContainsKey("heroPayMinJifen"))
		{
			HERO_PAY_MIN_JIFEN = Convert.ToInt32(globalData["heroPayMinJifen"]);
		}
		if (globalData.ContainsKey("growFundYB"))
		{
			GROW_FUND_YB_PRICE = Convert.ToInt32(globalData["growFundYB"]);
		}
		if (globalData.ContainsKey("growFundVIP"))
		{
			GROW_FUND_NEED_VIP_LEVEL = Convert.ToInt32(globalData["growFundVIP"]);
		}
		if (globalData.ContainsKey("moneyPacketVIP"))
		{
			MONEY_PACKET_VIP_LEVEL = Convert.ToInt32(globalData["moneyPacketVIP"]);
		}
		if (globalData.ContainsKey("maxWorldChatDataCount"))
		{
			MAX_WORLD_CHAT_DATA_COUNT = Convert.ToInt32(globalData["maxWorldChatDataCount"]);
		}
		if (globalData.ContainsKey("maxPrivateChatDataCount"))
		{
			MAX_PRIVATE_CHAT_DATA_COUNT = Convert.ToInt32(globalData["maxPrivateChatDataCount"]);
		}
		if (globalData.ContainsKey("teamMinLv"))
		{
			ENTER_FAMILY_LEVEL = Convert.ToInt32(globalData["teamMinLv"]);
		}
		if (globalData.ContainsKey("wcPayExtraYB"))
		{
			WC_PAY_EXTRA_YB = Convert.ToInt32(globalData["wcPayExtraYB"]);
		}
		if (globalData.ContainsKey("numSiegePK"))
		{
			MAX_PRE_ATTACK_CITY_FIGHT_COUNT = Convert.ToInt32(globalData["numSiegePK"]);
		}
		if (globalData.ContainsKey("freeDrawTime"))
		{
			FREE_DRAW_INTERVAL = Convert.ToInt64(globalData["freeDrawTime"]);
		}
		if (globalData.ContainsKey("commonDrawYB"))
		{
			DIAMOND_DRAW_COST = Convert.ToInt32(globalData["commonDrawYB"]);
			// The six-draw price is six single draws at 90 percent, using integer math.
			// Multiplying before dividing means truncation happens once: 10 gives 540/10 = 54, and
			// 15 gives 810/10 = 81.
			DIAMOND_DRAW_6_COST = DIAMOND_DRAW_COST * 6 * 9 / 10;
		}
		if (globalData.ContainsKey("drawLockInterval"))
		{
			DRAW_LOCK_INTERVAL = Convert.ToInt32(globalData["drawLockInterval"]);
		}

		if (globalData.ContainsKey("tutorial_fix"))
		{
			TUTORIAL_FIX = Convert.ToInt32(globalData["tutorial_fix"]);
		}
		if (globalData.ContainsKey("newbRewardLevel"))
		{
			NEWB_REWARD_LEVEL = Convert.ToInt32(globalData["newbRewardLevel"]);
		}
        if (globalData.ContainsKey("drawCardOn"))
        {
            WHETHER_DRAW_CARD_OPEN = Convert.ToInt32(globalData["drawCardOn"]);
        }
    }

	/// <summary>
	/// Converts a skill slot index into the level that unlocks it. Any index outside the list
	/// returns 999, and that includes every index before SyncGlobalData has filled the list.
	/// </summary>
	public static int  TranslateSkillIndexToUnlockedLevel(int  index)
	{
		if (index >= 0 && index < HERO_SKILL_UNLOCKED_LEVEL_LIST.Count)
		{
			return  HERO_SKILL_UNLOCKED_LEVEL_LIST[index];
		}
		return  999;
	}

	/// <summary>
	/// Scales 0–255 byte channels into Unity's 0–1 float range. Alpha defaults to 255, which is
	/// fully opaque.
	/// </summary>
	public static Color  ColorByteToFloat(byte  r, byte  g, byte  b, byte  a = 255)
	{
		return  new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}


	/// <summary>
	/// Builds a hash that depends only on the characters of the string. The multiplier is itself
	/// multiplied by 378551 after each character, and the products wrap on overflow in C#'s default
	/// unchecked context. For example, "A" gives 0 * 63689 + 65 = 65, and an empty string gives 0.
	/// </summary>
	public static int  GetStringHashCode(string  str)
	{
		int  prime1 = 378551;
		int  prime2 = 63689;
		int  hash = 0;
		for (int  i = 0; str.Length > i; i++)
		{
			hash = hash * prime2 + Convert.ToInt32(str[i]);
			prime2 *= prime1;
		}
		// Clearing the sign bit keeps the result between 0 and int.MaxValue even when the wrapped
		// sum is negative.
		return  hash & 0x7fffffff;
	}

	/// <summary>
	/// Converts a timestamp to local time and uses its hour as the index into the start table.
	/// Before Initialize the list is empty, and the lookup throws. For example, a local time of
	/// 20:30 gives a start of 0.
	/// </summary>
	public static int  TranslateTimeStampToFamilyTeamStartHour(long  time)
	{
		DateTime dtStart = StampToDateTime(time);
		int  currentHour = dtStart.Hour;
		return familyTeamStartHourList[currentHour];
	}

	/// <summary>
	/// Works the same way as the start lookup but reads the end table, so the same 20:30 gives 3.
	/// </summary>
	public static int  TranslateTimeStampToFamilyTeamEndHour(long  time)
	{
		DateTime dtStart = StampToDateTime(time);
		int  currentHour = dtStart.Hour;
		return familyTeamEndHourList[currentHour];
	}

	/// <summary>
	/// Treats the stamp as milliseconds since the Unix epoch. One millisecond is 10000 ticks of 100
	/// nanoseconds each. The epoch is first converted to the local time zone, so the result is a
	/// local time. For example, 3600000 lands one hour after the local rendering of the epoch.
	/// </summary>
	public static  DateTime  StampToDateTime(long  timeStamp)
	{
		DateTime  dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
		long  lTime = timeStamp * 10000;
		TimeSpan  toNow = new TimeSpan(lTime);
		return  dateTimeStart.Add(toNow);
	}

	public const int SCREEN_WIDTH = 720;

	public const int SCREEN_HEIGHT = 1280;

	/// <summary>
	/// Besides its name, this value also serves as the level boundary in CityLevelToHeroMaxCount,
	/// where levels from 10 up get 5 heroes.
	/// </summary>
	public const int CITY_PAGE_SCROLL_THRESHOLD = 10;

	public const int HERO_DETAIL_PAGE_SCROLL_THRESHOLD = 100;

	public const float CITY_COLLECT_RES_COOL_DOWN_TIME = 1;

	public const int CITY_COLLECT_RES_CRAZY_TIMES = 100;

	public const int CITY_COLLECT_RES_CRAZY_BASE_AMOUNT = 100;

	public const float CITY_COLLECT_RES_CRAZY_TIME = 5;

	public const int NEED_EQUIPMENT_COUNT_MAX = 3;

	public const int RESOURCE_PRODUCE_RANK_MAX = 4;

	/// <summary>
	/// Each LOC counter starts at 0, and Initialize raises it to the number of consecutive keys
	/// found from suffix 1 upward.
	/// </summary>
	public static int  LOC_EVENT_HERO_GET_MAX_NUMBER = 0;

	public static int  LOC_EVENT_HERO_OWN_MAX_NUMBER = 0;

	public static int  LOC_EVENT_HERO_UPGRADE_MAX_NUMBER = 0;

	public static int  LOC_EVENT_RESOURCE_GET_MAX_NUMBER = 0;

	public static int  LOC_EVENT_PROP_GET_MAX_NUMBER = 0;

	public static int  LOC_EVENT_RESOURCE_GET2_MAX_NUMBER = 0;

	public static int  LOC_EVENT_ROBBER_MAX_NUMBER = 0;

	public static int  LOC_EVENT_SECRET_SHOP_MAX_NUMBER = 0;

	public static int  LOC_EVENT_NOTHING_MAX_NUMBER = 0;

	public static int  LOC_EVENT_COLLECTION_MAX_NUMBER = 0;

	public static int  LOC_EVENT_COMPLETE_MAX_NUMBER = 0;

	public static int  LOC_EVENT_DISCOUNT_MAX_NUMBER = 0;

	public static int  LOC_EVENT_KILL_ROBBER_MAX_NUMBER = 0;

	public static int  LOC_EVENT_GOT_TASK_MAX_NUMBER = 0;

	public static int  LOC_EVENT_HERO_SOUL_GET_MAX_NUMBER = 0;

	public static int  LOC_TAX_NOTE3_MAX_NUMBER = 0;

	public static int  LOC_TAX_NOTE4_MAX_NUMBER = 0;

	public static int  LOC_WELCOME_MAX_NUMBER = 0;

	/// <summary>
	/// Sixty seconds is also the length of the free band in TimeToDiamondCost.
	/// </summary>
	public const float RESOURCE_REFRESH_INTERVAL = 60;

	public const float SHOP_REFRESH_INTERVAL = 10800;

	/// <summary>
	/// Both tax intervals are server-overridable. SyncGlobalData reads them unconditionally from
	/// taxCollectCycle and levyInterval.
	/// </summary>
	public static float  COLLECT_TAX_INTERVAL_OLD = 3600;

	public static float  COLLECT_TAX_INTERVAL = 600;

	/// <summary>
	/// The action point values here are defaults that SyncGlobalData always replaces, because their
	/// keys are read without a presence check.
	/// </summary>
	public static int  AP_MAX = 30;

	public static int  BUY_AP_PRICE_PARAM = 50;

	public static int  YUAN_BAO_COST_OF_REFRESH_SHOP = 10;

	public static int  AP_COST_OF_STROLL = 2;

	public static int  AP_COST_OF_ROBBER = 1;

	public static int  AP_COST_OF_INVADE = 3;

	public static int  AP_RECOVER_INTERVAL = 361;

	public const int PRE_BATTLE_AUTO_START_TIME = 15;

	public const float RESOURCE_CHANGED_DISPLAY_INTERVAL = 0.4f;

	public const float REFRESH_TASK_STATE_DURATION = 3;

	public const int PLAYER_UID_START = 10000;

	public const int SERVER_BROADCAST_NEW_PLAYER = 1;

	public const int SERVER_BROADCAST_CITY_UPGRADE = 2;

	public const int SERVER_BROADCAST_BUILDING_UPGRADE = 3;

	public const int SERVER_BROADCAST_RECRUIT_HERO = 4;

	public const int SERVER_BROADCAST_CLEAR_FOG = 5;

	public const int SERVER_BROADCAST_CONQUER = 6;

	public const int SERVER_BROADCAST_SYSTEM = 7;

	public const int SERVER_BROADCAST_HERO_UP = 8;

	public const int SERVER_BROADCAST_FAMILY = 9;

	public static Color  COLOR_S = new Color(0.9176f, 0.8588f, 0.0953f);

	public static Color  COLOR_A = new Color(1f, 0.4275f, 0.9255f);

	public static Color  COLOR_B = new Color(0.3137f, 0.5451f, 1);

	public static Color  COLOR_C = new Color(0.0627f, 0.9176f, 0.0953f);

	/// <summary>
	/// Index 0 is quality C and index 3 is S. Static field initializers run in textual order, so
	/// the COLOR_ fields above must stay declared before this array. Otherwise the array would
	/// capture default colors.
	/// </summary>
	public static Color[] HERO_QUALITY_COLOR_ARRAY = new Color[]
	{
		COLOR_C,
		COLOR_B,
		COLOR_A,
		COLOR_S
	};

	/// <summary>
	/// Each dark color is 30 percent of the matching quality color's RGB. Alpha takes the
	/// three-argument constructor's default of 1. The same declaration order requirement applies
	/// here.
	/// </summary>
	public static Color[] HERO_QUALITY_COLOR_DARK_ARRAY = new Color[]
	{
		new Color(COLOR_C.r * 0.3f, COLOR_C.g * 0.3f, COLOR_C.b * 0.3f),
		new Color(COLOR_B.r * 0.3f, COLOR_B.g * 0.3f, COLOR_B.b * 0.3f),
		new Color(COLOR_A.r * 0.3f, COLOR_A.g * 0.3f, COLOR_A.b * 0.3f),
		new Color(COLOR_S.r * 0.3f, COLOR_S.g * 0.3f, COLOR_S.b * 0.3f)
	};


	/// <summary>
	/// These arrays hold default (all-zero) colors until Initialize fills all four slots.
	/// </summary>
	public static Color[] heroFillTopColorArray = new Color[4];

	public static Color[] heroFillBottomColorArray = new Color[4];
	
	public static Color[] heroEvoDecorationColorArray = new Color[4];
	

	/// <summary>
	/// These are string.Format templates that wrap their argument in a hex color tag followed by a
	/// closing [-] tag.
	/// </summary>
	public static string  Str_COLOR_S = "[E66E19]{0}[-]";

	public static string  Str_COLOR_A = "[C800FF]{0}[-]";

	public static string  Str_COLOR_B = "[00AAFF]{0}[-]";

	public static string  Str_COLOR_C = "[32F046]{0}[-]";

	public static string  Str_COLOR_Prepare = "[FFF600]{0}[-]";

	public static Color  green_font_color = new Color(0.3137f, 0.549f, 0);

	public static string[] qualityOutlineSpriteNameArray = new string[]
	{
		"comp_44",
		"comp_43",
		"comp_42",
		"comp_41"
	};

    public static string[] qualityOutlineSpriteNameArray2 = new string[]
    {
        "comp_67",
        "comp_66", 
		"comp_68",
		"comp_20"
    };

    public static string[] soulTopSpriteNameArray = new string[] { "hero_soul_outline_1", "img_soul_fg_3", "img_soul_fg_4", "img_soul_fg_6"};

	public static string[] soulBottomSpriteNameArray = new string[] { "hero_soul_bg_1", "hero_soul_bg_2", "hero_soul_bg_3", "hero_soul_bg_4" };


    /// <summary>
    /// The four slots stay default colors until Initialize assigns them, each with its own alpha
    /// byte.
    /// </summary>
    public static Color[] propItemTopColorArray = new Color[4];

    public static Color[] propItemBottomColorArray = new Color[4];

	public static string[] evolutionOnceDecorationSpriteNameArray =  new string[] { 	"hero_evolution_once_decoration_1", 
                                                                                     	"hero_evolution_once_decoration_2", 											
                                                                                    	"hero_evolution_once_decoration_3",
                                                                                     	"hero_evolution_once_decoration_4"
																						};

	public static string[] evolutionTwiceDexorationSpriteNameArray =  new string[] { 	"hero_evolution_twice_decoration_1", 
                                                                                      	"hero_evolution_twice_decoration_2", 	
                                                                                      	"hero_evolution_twice_decoration_3",
                                                                                      	"hero_evolution_twice_decoration_4"
                                                                                   	};


	public static  int PK_ARMY_MAX_COUNT = 5;

	public static  int PK_ARMY_HERO_MAX_COUNT = 4;

	public static  int MONTH_CARD_RECHARGE_ID = 2001;
	
	public static  int MONTH_CARD_RECHARGE_ID2 = 2002;

	public static  int NEW_PLAYER_GIFT_BAG_RECHARGE_ID_1 = 3001;
	
	public static  int NEW_PLAYER_GIFT_BAG_RECHARGE_ID_2 = 3002;
	
	public static  int NEW_PLAYER_GIFT_BAG_RECHARGE_ID_3 = 3003;

	public static  int MAX_SOLDIER_TRAIN_LEVEL = 40;

	public static  int MAX_HERO_LEVEL = 60;

	public static  int MAX_BUILDING_LEVEL = 50;

	/// <summary>
	/// The list starts empty with capacity 3. SyncGlobalData appends three entries to it on each
	/// call.
	/// </summary>
	public static  List<int > HERO_SKILL_UNLOCKED_LEVEL_LIST = new List<int >(3);

	public static  int HERO_START_TRAIN_LEVEL = 30;

	public static  bool CDKEY_SWITCH = true;

	public static int TAX_AVAILABLE_ROBBER_THRESHOLD = 0;

	public static int SECRET_SHOP_STATIC_VIP_LEVEL = 8;

	public static int TOURNAMENT_FIGHT_COUNT_MAX = 0;

	public static int TOURNAMENT_RESET_COUNT_MAX = 0;

	public static int ENABLE_FAMILY_TEAM = 0;

	public static int ENTER_FAMILY_LEVEL = 2;

	public static int AC_SEND_TROOP_COUNT_MAX = 1;

	public static int AC_GATE_ATTACK_TROOP_COUNT_MAX = 40;

	public static int AC_GATE_DEFENCE_TROOP_COUNT_MAX = 20;

	public static int TIGER_MACHINE_AP_CONSUMPTION = 3;

	public static int EANBLE_OUTLOG = 0;

	public static int CREATE_FAMILY_COST = 500;

	public static int CHANGE_FAMILY_NAME_COST = 500;

	public static int TRADER_PRICE_PARAM = 10;

	public static int TRADER_BUY_MAX = 10;

	public static int SECRET_SHOP_PRICE_PARM = 10;

	public static int SECRET_SHOP_BUY_MAX = 10;

	public static int VIP_JUMP_WAR = 4;

	public static int VIP_AUTO_STROLL = 5;

	public static int VIP_FAST_RECRUIT = 6;

	public static int AUTO_TIGER_MACHINE_CITY_LEVEL = 7;

	public static int FAMILY_SHOP_REFRESH_COST = 10;

	public static int FAMILY_SHOP_REFRESH_COST_ADD = 0;

	public static int MONEY_PACKET_VIP_LEVEL = 6;

	public static int GROW_FUND_YB_PRICE = 0;

	public static int GROW_FUND_NEED_VIP_LEVEL = 0;

	public static int MAX_EVOLVE_LEVEL = 5;

	public static int MAX_WORLD_CHAT_DATA_COUNT = 50;

	public static int MAX_PRIVATE_CHAT_DATA_COUNT = 50;

	/// <summary>
	/// SECRET_SHOP_DURATION is a long because SyncGlobalData reads it with Convert.ToInt64.
	/// </summary>
	public static long SECRET_SHOP_DURATION = 3600000;

	public static int ENABLE_WX_SHARE = 0;

	public static int HERO_PAY_MIN_JIFEN = 300;

	public static int WC_PAY_EXTRA_YB = 5;

	public static int MAX_PRE_ATTACK_CITY_FIGHT_COUNT = 3;

	public static long FREE_DRAW_INTERVAL = 60000;

	public static int MAX_HERO_GROUP_COUNT = 5;

	public static int DIAMOND_DRAW_COST = 10;

	/// <summary>
	/// The default of 54 equals 10 * 6 * 9 / 10, the same formula SyncGlobalData applies to
	/// DIAMOND_DRAW_COST.
	/// </summary>
	public static  int DIAMOND_DRAW_6_COST = 54;

	public static int WHETHER_DRAW_CARD_OPEN = 0;

	public static int DRAW_LOCK_INTERVAL = 30;

	public static float NORMAL_DRAW_LOCK_INTERVAL = 1.5f;

	public static int TUTORIAL_FIX = 1;

	public static int NEWB_REWARD_LEVEL = 3;

	/// <summary>
	/// These lists are empty until Initialize adds one entry per hour, and the two public timestamp
	/// lookups depend on that.
	/// </summary>
	private static List<int > familyTeamStartHourList = new List<int >();

	private static List<int > familyTeamEndHourList = new List<int >();
}
