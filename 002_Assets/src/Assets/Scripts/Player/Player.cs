/*
 * Holds the logged-in player's client-side state in one lazily created object and exposes it
 * through static properties, so callers never hold a reference to it. The InitSync* and
 * InitDiamondDrawData methods fill that state from server JSON. Many setters store a value and
 * then raise a matching Action event, and some push changes straight into the city UI. Update
 * advances time-based state: it asks the server for an AP refresh once the recovery interval has
 * passed, counts down the tax timer and re-raises the PK-timeout event. Network callbacks for AP
 * purchase, family quit, dismiss and info, and the share reward write their results back through
 * the same properties. SubmitUserInfoToAGame flattens part of the state into a string for the
 * Android bridge.
 */
using UnityEngine;
using SLGSanGuo.DataClass;
using System;
using System.Collections.Generic;
using SimpleJson;
using GOLib.Tool;

/// <summary>
/// Every member below is static and reaches its data through Instance, so the first access of any
/// property creates the single object; there is no other way to reset it.
/// </summary>
public class Player
{
    static Player instance;
    /// <summary>
    /// Subscribers attach with += and the setters below raise these only after the new value is
    /// stored, so a handler reading the property sees the new value; each raise checks for null
    /// first because nothing subscribes by default.
    /// </summary>
    public Action<int> Event_YuanBaoConsumed;
    public Action Event_UpperChanged;
    public Action Event_APChanged;
    public Action Event_APLimitChanged;
    public Action Event_OutPKTimeChanged;
    public Action Event_NewbProtectedStateChanged;
    public Action Event_TaxTimerUpdate;
    public Action Event_MonthCardDaysChanged;
    public Action Event_SuperMonthCardDaysChanged;
    public Action Event_GetFamilyInfo;
    public Action Event_FamilyQuited;
    public Action Event_FamilyDismissed;
    public Action Event_FamilyTeamStateChanged;
    public Action Event_VipLevelChanged;
    public Action Event_VipExpChanged;
    public Action Event_MarketRefreshRemainingCountChanged;
    public Action Event_FamilyLost;
    public Action<bool> Event_GrapgicSettingChanged;
    public Action<bool> Event_GraphicPM_Changed;
    public Action<bool> Event_GraphicSunShine_Changed;
    public Action<int> Event_InvadeWinTimesChanged;
    public Action<int> Event_RobberWinTimesChanged;
    public Action Event_TraderBuyCountChanged;
    public Action Event_TraderRefreshCountChanged;
    public Action Event_SecretShopBuyCountChanged;
    public Action Event_SecretShopRefreshCountChanged;
    public Action Event_FamilyShopResetCountChanged;
    public Action Event_CityNoChanged;
    public Action Event_LastSecretShopShowTimeChanged;
    public Action Event_LastFreeDrawTimeChanged;
    public Action Event_TotalFightingPowerChanged;
    public Action Event_MyHeadIconChanged;
    public Action Event_PreAttackCityFightCountChanged;
    public Action Event_LevelUpRewrdStateChanged;
    public Action<Hero> Event_HireFamousHero;

    // basic information
    int uid;
    int serverId;
    string serverName;
    string playerName;
    long createTime;
    /// <summary>
    /// Keeps the city number currently assigned to the player; the CityNo setter replaces this
    /// initial value and also recomputes the state and area texts from it.
    /// </summary>
    int cityNo = SecurityTool.EncryptInt(0);

    // status information
    int upperId;
    int upperClass;
    string upperCityNameText;
    string upperPlayerNameText;
    int preUpperId;
    int preUpperClass;
    string preUpperCityNameText;
    string preUpperPlayerNameText;

    string belongStateText;
    string belongAreaText;
    /// <summary>
    /// Filled by outside code through the OpendACCityId getter, which hands out this same list
    /// rather than a copy.
    /// </summary>
    List<int> opendACCityId = new List<int>(108);
    int renamedTimes;

    // AP information
    int ap;
    float apFloat;
    long apLastSyncTimes;
    int apBuyTimes;
    bool isRefreshing;

    /// <summary>
    /// outPKDateTime is the local DateTime form of outPKTime, built by SetOutPKTime;
    /// newbProtectedDateTime is only changed through the NewbProtectedTime property and is not
    /// derived from newbProtectedTime.
    /// </summary>
    DateTime outPKDateTime = DateTime.Now;
    DateTime newbProtectedDateTime = DateTime.Now;

    long outPKTime;
    long newbProtectedTime;

    int marketRefreshCount;

    int invadeWinTimes;
    int robberWinTimes;

    int headIconId;

    /// <summary>
    /// Time left before the next tax collection, set in InitSyncPlayerData and reduced by
    /// RealTime.deltaTime in Update while it is positive.
    /// </summary>
    float taxTimer;

    // Reward information
    long tLimitTimeReward;
    bool isPaidReward;
    bool monthCardRecv;
    bool superMonthCardRecv;
    int rewardPayID;
    int monthCardDays;
    int superMonthCardDays;
    int monthCheckInDays;
    bool isMonthCheckin;
    int todayMonthId;
    int todayDayId;
    /// <summary>
    /// paidIds lists pay ids already bought; payGiftIds maps a gift-bag pay id to whether its
    /// reward has been received (true) or is still waiting (false).
    /// </summary>
    List<int> paidIds = new List<int>();
    Dictionary<int, bool> payGiftIds = new Dictionary<int, bool>();

    // VIP
    int vip;
    int vipExp;
    /// <summary>
    /// Keyed by VIP level; InitSyncVipGiftData rebuilds it with one entry per VIP data row and
    /// marks the levels the server reports as gained.
    /// </summary>
    Dictionary<int, VipGift> vipGiftDict = new Dictionary<int, VipGift>();

    int rechargeTotal;

    // Family
    Family family;
    int familyId;
    FamilyRole familyRole;
    bool todayFamilyCheckIn;
    FamilyTeamState familyTeamState;

    // Invade & Rob
    bool isInvadeLosed;

    // Trader
    int mTraderBuyCount;
    int mTraderResetCount;

    // SrecetShop
    int mSecretShopBuyCount;
    int mSecretShopResetCount;

    // FamlifShop
    int mFamilyShopResetCount;

    int mPreAttackCityFightCount;

    // Configuration
    bool enableEnhancedGraphic;
    bool enableGraphicPM;
    bool enableGraphicSunShine;

    // Secret Shop
    long lastSecretShopShowTime;

    long lastFreeDrawTime;

    // OLRW
    long olRwStartTime;
    int olRwID;

    // GrowFund
    bool boughtGrowFund;



    // For Trial
    int currentTotalBuildingLevel;
    int maxTotalBuildingLevel;
    int maxHeroCount;

    int totalFightingPower;

    int moneyPacketSendCount;
    int heroPayShow;
    bool opTotalPayShow;
    bool hasGainedLevelUpReward;
    int wxShareCount;
    string userInfoString;

    /// <summary>
    /// Holds the last string built by SubmitUserInfoToAGame, including one that was built but not
    /// sent to the Android bridge.
    /// </summary>
    public static string UserInfoString
    {
        get
        {
            return Instance.userInfoString;
        }
        set
        {
            Instance.userInfoString = value;
        }
    }


    public Player()
    {

    }

    /// <summary>
    /// Created on first use; because every static accessor goes through here, there is always
    /// exactly one Player for the session.
    /// </summary>
    public static Player Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Player();
            }
            return instance;	// 准备就绪就把instance实例返回出去，以便之前的初始化赋值
        }
    }

    public static int UID
    {
        get
        {
            return Instance.uid;
        }
        set
        {
            Instance.uid = value;
        }
    }

    public static int ServerId
    {
        get
        {
            return Instance.serverId;
        }
        set
        {
            Instance.serverId = value;
        }
    }

    public static string ServerName
    {
        get
        {
            return Instance.serverName;
        }
        set
        {
            Instance.serverName = value;
        }
    }

    public static string PlayerName
    {
        get
        {
            return Instance.playerName;
        }
        set
        {
            Instance.playerName = value;
        }
    }

    /// <summary>
    /// The setter needs DataManager to return city data for the new number, since d.State is read
    /// without a check; the two localization keys are built from the state and the city number, and
    /// only then is Event_CityNoChanged raised, so handlers see the refreshed texts.
    /// </summary>
    public static int CityNo
    {
        get
        {
            return Instance.cityNo;
        }
        set
        {
            Instance.cityNo = value;
            NPCCityData d = DataManager.GetNPCCityData(Instance.cityNo);
            Instance.belongStateText = LocalizationTool.GetText(string.Format("state_{0}", d.State));
            Instance.belongAreaText = LocalizationTool.GetText(string.Format("npc_city_name_{0}", Instance.cityNo));
            if (Instance.Event_CityNoChanged != null)
            {
                Instance.Event_CityNoChanged();
            }
        }
    }

    /// <summary>
    /// Not stored on Player: reads and writes go straight to the Diamond entry of GameSystem's
    /// resource table, so no Player event fires when it changes.
    /// </summary>
    public static int YuanBao
    {
        get
        {
            return GameSystem.Resources[ResourceId.Diamond].ResourceCount;
        }
        set
        {
            GameSystem.SetResourceCount(ResourceId.Diamond, value);
        }
    }

    /// <summary>
    /// Only UpperId raises Event_UpperChanged; the other upper fields are written directly by
    /// InitSyncUpperData before this setter runs.
    /// </summary>
    public static int UpperId
    {
        get
        {
            return Instance.upperId;
        }
        set
        {
            Instance.upperId = value;
            if (Instance.Event_UpperChanged != null)
            {
                Instance.Event_UpperChanged();
            }
        }
    }

    public static int PreUpperId
    {
        get { return Instance.preUpperId; }
    }

    public static int PreUpperClass
    {
        get { return Instance.preUpperClass; }
    }

    public static string PreUpperCityNameText
    {
        get { return Instance.preUpperCityNameText; }
    }

    public static string PreUpperPlayerNameText
    {
        get { return Instance.preUpperPlayerNameText; }
    }

    public static string BelongStateText
    {
        get
        {
            return Instance.belongStateText;
        }
    }

    public static string BelongAreaText
    {
        get
        {
            return Instance.belongAreaText;
        }
    }

    public static List<int> OpendACCityId
    {
        get
        {
            return Instance.opendACCityId;
        }
    }

    public static string UpperCityNameText
    {
        get
        {
            return Instance.upperCityNameText;
        }
    }

    public static string UpperPlayerNameText
    {
        get
        {
            return Instance.upperPlayerNameText;
        }
    }

    /// <summary>
    /// Non-positive values are passed to the city UI as 0, so -3 and 0 both hide or reset the
    /// hero-pay button the same way, while 5 is passed through as 5.
    /// </summary>
    public static int HeroPayShow
    {
        get
        {
            return Instance.heroPayShow;
        }
        set
        {
            Instance.heroPayShow = value;
            if (HeroPayShow > 0)
            {
                UISystem.Instance.cityUI.ShowHeroPayButton(HeroPayShow);
            }
            else
            {
                UISystem.Instance.cityUI.ShowHeroPayButton(0);
            }
        }
    }

    /// <summary>
    /// Every assignment is forwarded to the city UI button immediately, even when the value does
    /// not change.
    /// </summary>
    public static bool OpTotalPayShow
    {
        get
        {
            return Instance.opTotalPayShow;
        }
        set
        {
            Instance.opTotalPayShow = value;
            UISystem.Instance.cityUI.ShowOpTotalPayButton(OpTotalPayShow);
        }
    }

    /// <summary>
    /// 是否有英雄头像
    /// </summary>
    /// <param name="headIconId"></param>
    /// <returns></returns>
    public static bool IsHeroHeadIcon(int headIconId)
    {
        int iconType = headIconId / 10000;
        return iconType == 2;
    }

    /// <summary>
    /// 获得真实头像
    /// </summary>
    /// <param name="headIconId"></param>
    /// <returns></returns>
    public static int RealHeadIconId(int headIconId)
    {
        return headIconId % 10000;
    }

    public static int RenamedTimes
    {
        get
        {
            return Instance.renamedTimes;
        }
        set
        {
            Instance.renamedTimes = value;
        }
    }

    public static int AP
    {
        get
        {
            return Instance.ap;
        }
    }

    /// <summary>
    /// Truncates toward zero when filling the integer AP, so 37.9 gives AP 37; Event_APChanged
    /// fires on every assignment, including one with the same value.
    /// </summary>
    public static float APFloat
    {
        get
        {
            return Instance.apFloat;
        }
        set
        {
            Instance.apFloat = value;
            Instance.ap = (int)value;
            if (Instance.Event_APChanged != null)
            {
                Instance.Event_APChanged();
            }
        }
    }

    /// <summary>
    /// The limit is the base maximum plus the ApPlus bonus of the VIP data row for the current Vip
    /// level, so it rises as soon as Vip changes.
    /// </summary>
    public static int AP_Limit
    {
        get
        {
            return Constant.AP_MAX + DataManager.GetVipData(Vip).ApPlus;
        }
    }

    public static long APLastSyncTimes
    {
        get
        {
            return Instance.apLastSyncTimes;
        }
        set
        {
            Instance.apLastSyncTimes = value;
        }
    }

    public static int APBuyTimes
    {
        get
        {
            return Instance.apBuyTimes;
        }
        set
        {
            Instance.apBuyTimes = value;
        }
    }

    public static int RewardPayID
    {
        get
        {
            return Instance.rewardPayID;
        }
        set
        {
            Instance.rewardPayID = value;
        }
    }

    /// <summary>
    /// Only sends the request; the local family state is cleared in DismissFamilyFinish, and only
    /// when the server answers with CODE_OK.
    /// </summary>
    public static void DismissFamily()
    {
        NetworkManager.DismissFamily(DismissFamilyFinish);
    }

    /// <summary>
    /// The quit is refused locally while the family team storage still holds a current hero: a
    /// dialog is shown and no request is sent.
    /// </summary>
    public static void QuitFamily()
    {
        if (GameSystem.MyFamilyTeamStorage.CurrentHero != null)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_not_quit"), null);
            return;
        }
        
        NetworkManager.QuitFamily(QuitFamilyFinish);
    }

    public static long TLimitTimeReward
    {
        get
        {
            return Instance.tLimitTimeReward;
        }
        set
        {
            Instance.tLimitTimeReward = value;
        }
    }

    public static List<int> PaidIds
    {
        get
        {
            return Instance.paidIds;
        }
        set
        {
            Instance.paidIds = value;
        }
    }


    public static Dictionary<int, bool> PayGiftIds
    {
        get
        {
            return Instance.payGiftIds;
        }
        set
        {
            Instance.payGiftIds = value;
        }
    }

    public static bool IsPaidReward
    {
        get
        {
            return Instance.isPaidReward;
        }
        set
        {
            Instance.isPaidReward = value;
        }
    }

    public static bool MonthCardRecv
    {
        get
        {
            return Instance.monthCardRecv;
        }
        set
        {
            Instance.monthCardRecv = value;
        }
    }

    /// <summary>
    /// InitSyncPlayerData writes monthCardDays and superMonthCardDays directly to the fields, so
    /// these two change events fire only when outside code assigns through the properties.
    /// </summary>
    public static int MonthCardDays
    {
        get
        {
            return Instance.monthCardDays;
        }
        set
        {
            Instance.monthCardDays = value;
            if (Instance.Event_MonthCardDaysChanged != null)
            {
                Instance.Event_MonthCardDaysChanged();
            }
        }
    }

    public static bool SuperMonthCardRecv
    {
        get
        {
            return Instance.superMonthCardRecv;
        }
        set
        {
            Instance.superMonthCardRecv = value;
        }
    }

    public static int SuperMonthCardDays
    {
        get
        {
            return Instance.superMonthCardDays;
        }
        set
        {
            Instance.superMonthCardDays = value;
            if (Instance.Event_SuperMonthCardDaysChanged != null)
            {
                Instance.Event_SuperMonthCardDaysChanged();
            }
        }
    }

    public static int MonthCheckInDays
    {
        get
        {
            return Instance.monthCheckInDays;
        }
        set
        {
            Instance.monthCheckInDays = value;
        }
    }

    public static bool IsMonthCheckin
    {
        get
        {
            return Instance.isMonthCheckin;
        }
        set
        {
            Instance.isMonthCheckin = value;
        }
    }

    public static int TodayMonthId
    {
        get
        {
            return Instance.todayMonthId;
        }
        set
        {
            Instance.todayMonthId = value;
        }
    }

    public static int TodayDayId
    {
        get
        {
            return Instance.todayDayId;
        }
        set
        {
            Instance.todayDayId = value;
        }
    }

    public static Family Family
    {
        get
        {
            return Instance.family;
        }
        set
        {
            Instance.family = value;
        }
    }

	/// <summary>
	/// Event_FamilyLost fires on any change of the id, including joining (0 to an id) and leaving
	/// (an id to 0); assigning the same id again raises nothing.
	/// </summary>
	public static int FamilyId
	{
		get
		{
			return Instance.familyId;
		}
		set
		{
			bool changed = Instance.familyId != value;
			Instance.familyId = value;
			if (changed && Instance.Event_FamilyLost != null)
			{
				Instance.Event_FamilyLost();
			}
		}
	}

    public static FamilyRole FamilyRole
    {
        get
        {
            return Instance.familyRole;
        }
        set
        {
            Instance.familyRole = value;
        }
    }

    public static bool TodayCheckIn
    {
        get
        {
            return Instance.todayFamilyCheckIn;
        }
        set
        {
            Instance.todayFamilyCheckIn = value;
        }
    }

    /// <summary>
    /// Raises Event_VipLevelChanged only when the level differs, so VipExp can reassign the same
    /// level without a spurious event.
    /// </summary>
    public static int Vip
    {
        get
        {
            return Instance.vip;
        }
        set
        {
            bool vip_changed = Instance.vip != value;
            Instance.vip = value;
            if (vip_changed && Instance.Event_VipLevelChanged != null)
            {
                Instance.Event_VipLevelChanged();
            }
        }
    }

    /// <summary>
    /// The level is derived from the experience on every assignment, so after setting VipExp the
    /// Vip property reflects the VIP table rather than any value assigned to Vip before.
    /// </summary>
    public static int VipExp
    {
        get
        {
            return Instance.vipExp;
        }
        set
        {
            Instance.vipExp = value;
            Vip = GetVipLevelFromVipExp(Instance.vipExp);
            if (Instance.Event_VipExpChanged != null)
            {
                Instance.Event_VipExpChanged();
            }
        }
    }

    public static Dictionary<int, VipGift> VipGiftDict
    {
        get
        {
            return Instance.vipGiftDict;
        }
    }

    public static int RechargeTotal
    {
        get
        {
            return Instance.rechargeTotal;
        }
        set
        {
            Instance.rechargeTotal = value;
        }
    }

    public static int TraderBuyCount
    {
        get
        {
            return Instance.mTraderBuyCount;
        }
        set
        {
            Instance.mTraderBuyCount = value;
            // Reads the field instance directly instead of Instance, so it relies on the singleton
            // already being created, which the Instance call on the line above guarantees.
            if (instance.Event_TraderBuyCountChanged != null)
            {
                instance.Event_TraderBuyCountChanged();
            }
        }
    }

    public static int TraderResetCount
    {
        get
        {
            return Instance.mTraderResetCount;
        }
        set
        {
            Instance.mTraderResetCount = value;
            if (instance.Event_TraderRefreshCountChanged != null)
            {
                instance.Event_TraderRefreshCountChanged();
            }
        }
    }

    /// <summary>
    /// The price grows linearly with resets already done today: with 2 resets the next one costs 3
    /// × TRADER_PRICE_PARAM.
    /// </summary>
    public static int TraderResetCost
    {
        get
        {
            return (TraderResetCount + 1) * Constant.TRADER_PRICE_PARAM;
        }
    }

    public static int SecretShopBuyCount
    {
        get
        {
            return Instance.mSecretShopBuyCount;
        }
        set
        {
            Instance.mSecretShopBuyCount = value;
            if (Instance.Event_SecretShopBuyCountChanged != null)
            {
                Instance.Event_SecretShopBuyCountChanged();
            }
        }
    }

    public static int SecretShopResetCount
    {
        get
        {
            return Instance.mSecretShopResetCount;
        }
        set
        {
            Instance.mSecretShopResetCount = value;
            if (Instance.Event_SecretShopRefreshCountChanged != null)
            {
                Instance.Event_SecretShopRefreshCountChanged();
            }
        }
    }

    /// <summary>
    /// Uses the same formula and constant as TraderResetCost, driven by the secret shop's own reset
    /// count.
    /// </summary>
    public static int SecretShopResetCost
    {
        get
        {
            return (SecretShopResetCount + 1) * Constant.TRADER_PRICE_PARAM;
        }
    }

    public static int FamilyShopResetCount
    {
        get
        {
            return Instance.mFamilyShopResetCount;
        }
        set
        {
            Instance.mFamilyShopResetCount = value;
            if (Instance.Event_FamilyShopResetCountChanged != null)
            {
                Instance.Event_FamilyShopResetCountChanged();
            }
        }
    }

    /// <summary>
    /// Base cost plus a fixed step per reset: after 2 resets the cost is FAMILY_SHOP_REFRESH_COST +
    /// 2 × FAMILY_SHOP_REFRESH_COST_ADD.
    /// </summary>
    public static int FamilyShopResetCost
    {
        get
        {
            return Constant.FAMILY_SHOP_REFRESH_COST + FamilyShopResetCount * Constant.FAMILY_SHOP_REFRESH_COST_ADD;
        }
    }

    /// <summary>
    /// Base reset count plus the ArenaReset bonus of the current VIP level's data row.
    /// </summary>
    public static int MaxTournamentResetCount
    {
        get
        {
            return Constant.TOURNAMENT_RESET_COUNT_MAX + DataManager.GetVipData(Vip).ArenaReset;
        }
    }

    public static int PreAttackCityFightCount
    {
        get
        {
            // Uses the field instance rather than Instance, so both getter and setter need the
            // singleton to exist already.
            return instance.mPreAttackCityFightCount;
        }
        set
        {
            instance.mPreAttackCityFightCount = value;
            if (instance.Event_PreAttackCityFightCountChanged != null)
            {
                instance.Event_PreAttackCityFightCountChanged();
            }
        }
    }

    /// <summary>
    /// Goes negative if the stored count ever exceeds the maximum; HasPreAttackCityFightCount below
    /// is the check to use before starting a fight.
    /// </summary>
    public static int LeftPreAttackCityFightCount
    {
        get
        {
            return Constant.MAX_PRE_ATTACK_CITY_FIGHT_COUNT - PreAttackCityFightCount;
        }
    }

    public static bool HasPreAttackCityFightCount
    {
        get
        {
            return Constant.MAX_PRE_ATTACK_CITY_FIGHT_COUNT > PreAttackCityFightCount;
        }
    }

    /// <summary>
    /// outPKTime is milliseconds after 1970-01-01; that date is created with an unspecified kind,
    /// which ToLocalTime treats as UTC, so the result is a local DateTime comparable with
    /// DateTime.Now in GetLeftOutPKTime.
    /// </summary>
    public static void SetOutPKTime(long outPKTime)
    {
        Instance.outPKTime = outPKTime;
        DateTime Origin = new DateTime(1970, 1, 1, 0, 0, 0).ToLocalTime();
        Instance.outPKDateTime = Origin.AddMilliseconds(Instance.outPKTime);
        if (Instance.Event_OutPKTimeChanged != null)
        {
            Instance.Event_OutPKTimeChanged();
        }
    }

    /// <summary>
    /// The end of protection is the registration time plus a fixed 259200000 offset. The per-frame
    /// check is attached only while that end is still ahead of the server clock, and it is removed
    /// before being added so repeated calls never subscribe it twice. The state event fires on
    /// every call, whether or not protection is still running.
    /// </summary>
    public static void SetNewbProtectedTime(long pTime)
    {
        Instance.newbProtectedTime = pTime + 259200000;
        if (Instance.newbProtectedTime - GameSystem.GetCurrentServerTimeLong() > 0)
        {
            GameSystem.Instance.Event_Update -= CheckNewbProtectedTime;
            GameSystem.Instance.Event_Update += CheckNewbProtectedTime;
        }
        if (Instance.Event_NewbProtectedStateChanged != null)
        {
            Instance.Event_NewbProtectedStateChanged();
        }
    }

    /// <summary>
    /// Runs from GameSystem's update event; once the end time has passed it unsubscribes itself
    /// first and then raises the state event, so the event fires once per expiry.
    /// </summary>
    static void CheckNewbProtectedTime()
    {
        if (Instance.newbProtectedTime - GameSystem.GetCurrentServerTimeLong() < 0)
        {
            GameSystem.Instance.Event_Update -= CheckNewbProtectedTime;
            if (Instance.Event_NewbProtectedStateChanged != null)
            {
                Instance.Event_NewbProtectedStateChanged();
            }
        }
    }

    public static DateTime OutPKDateTime
    {
        get
        {
            return Instance.outPKDateTime;
        }
        set
        {
            Instance.outPKDateTime = value;
        }
    }

    public static DateTime NewbProtectedTime
    {
        get
        {
            return Instance.newbProtectedDateTime;
        }
        set
        {
            Instance.newbProtectedDateTime = value;
        }
    }

    public static long OlRwStartTime
    {
        get
        {
            return Instance.olRwStartTime;
        }
        set
        {
            Instance.olRwStartTime = value;
        }
    }

    public static int OlRwID
    {
        get
        {
            return Instance.olRwID;
        }
        set
        {
            Instance.olRwID = value;
        }
    }

    /// <summary>
    /// Only a true value changes the UI, by hiding the grow-fund button; setting false does not
    /// show it again.
    /// </summary>
    public static bool BoughtGrowFund
    {
        get
        {
            return Instance.boughtGrowFund;
        }
        set
        {
            Instance.boughtGrowFund = value;
            if (Instance.boughtGrowFund)
            {
                UISystem.Instance.cityUI.HideGrowFundButton();
            }
        }
    }

    public static int HeadIconId
    {
        get
        {
            return Instance.headIconId;
        }
        set
        {
            Instance.headIconId = value;
            if (Instance.Event_MyHeadIconChanged != null)
            {
                Instance.Event_MyHeadIconChanged();
            }
        }
    }

    /// <summary>
    /// Raises Event_TaxTimerUpdate on every assignment, and Update assigns it every call while it
    /// is positive, so subscribers are notified once per update during the countdown.
    /// </summary>
    public static float TaxTimer
    {
        get
        {
            return Instance.taxTimer;
        }
        set
        {
            Instance.taxTimer = value;
            if (Instance.Event_TaxTimerUpdate != null)
            {
                Instance.Event_TaxTimerUpdate();
            }
        }
    }

    /// <summary>
    /// After raising the state event it always asks the city UI to re-evaluate the family
    /// notification dot, even when no handler is attached.
    /// </summary>
    public static FamilyTeamState FamilyTeamState
    {
        get
        {
            return Instance.familyTeamState;
        }
        set
        {
            Instance.familyTeamState = value;
            if (Instance.Event_FamilyTeamStateChanged != null)
            {
                Instance.Event_FamilyTeamStateChanged();
            }
            UISystem.Instance.cityUI.CheckFamilyDotVisibility();
        }
    }

    public static int MarketRefreshCount
    {
        get
        {
            return Instance.marketRefreshCount;
        }
        set
        {
            Instance.marketRefreshCount = value;
            if (Instance.Event_MarketRefreshRemainingCountChanged != null)
            {
                Instance.Event_MarketRefreshRemainingCountChanged();
            }
        }
    }

    public static int InvadeWinTimes
    {
        get
        {
            return Instance.invadeWinTimes;
        }
        set
        {
            Instance.invadeWinTimes = value;
            if (Instance.Event_InvadeWinTimesChanged != null)
            {
                Instance.Event_InvadeWinTimesChanged(value);
            }
        }
    }

    public static int RobberWinTimes
    {
        get
        {
            return Instance.robberWinTimes;
        }
        set
        {
            Instance.robberWinTimes = value;
            if (Instance.Event_RobberWinTimesChanged != null)
            {
                Instance.Event_RobberWinTimesChanged(value);
            }
        }
    }

    public static bool IsInvadeLosed
    {
        get
        {
            return Instance.isInvadeLosed;
        }
        set
        {
            Instance.isInvadeLosed = value;
        }
    }

    /// <summary>
    /// Each graphics setter stores the flag, saves it through PlayerProfile and then raises its
    /// event with the new value, so the saved setting and the live one stay the same.
    /// </summary>
    public static bool EnableEnhancedGraphic
    {
        get
        {
            return Instance.enableEnhancedGraphic;
        }
        set
        {
            Instance.enableEnhancedGraphic = value;
            PlayerProfile.SaveGraphicQuality(value);
            if (Instance.Event_GrapgicSettingChanged != null)
            {
                Instance.Event_GrapgicSettingChanged(value);
            }
        }
    }

    public static bool EnableGraphicSunShine
    {
        get
        {
            return Instance.enableGraphicSunShine;
        }
        set
        {
            Instance.enableGraphicSunShine = value;
            PlayerProfile.SaveGraphicSunShine(value);
            if (Instance.Event_GraphicSunShine_Changed != null)
            {
                Instance.Event_GraphicSunShine_Changed(value);
            }
        }
    }

    public static bool EnableGraphicPM
    {
        get
        {
            return Instance.enableGraphicPM;
        }
        set
        {
            Instance.enableGraphicPM = value;
            PlayerProfile.SaveGraphicPM(value);
            if (Instance.Event_GraphicPM_Changed != null)
            {
                Instance.Event_GraphicPM_Changed(value);
            }
        }
    }

    public static long LastSecretShopShowTime
    {
        get
        {
            return Instance.lastSecretShopShowTime;
        }
        set
        {
            Instance.lastSecretShopShowTime = value;
            if (Instance.Event_LastSecretShopShowTimeChanged != null)
            {
                Instance.Event_LastSecretShopShowTimeChanged();
            }
        }
    }

    public static long LastFreeDrawTime
    {
        get
        {
            return Instance.lastFreeDrawTime;
        }
        set
        {
            Instance.lastFreeDrawTime = value;
            if (Instance.Event_LastFreeDrawTimeChanged != null)
            {
                Instance.Event_LastFreeDrawTimeChanged();
            }
        }
    }

    public static int CurrentTotalBuildingLevel
    {
        get
        {
            return Instance.currentTotalBuildingLevel;
        }
        set
        {
            Instance.currentTotalBuildingLevel = value;
        }
    }

    public static int MaxTotalBuildingLevel
    {
        get
        {
            return Instance.maxTotalBuildingLevel;
        }
        set
        {
            Instance.maxTotalBuildingLevel = value;
        }
    }

    public static int MaxHeroCount
    {
        get
        {
            return Instance.maxHeroCount;
        }
        set
        {
            Instance.maxHeroCount = value;
        }
    }

    /// <summary>
    /// Read-only here; the value only changes through RenewTotalFightingPower.
    /// </summary>
    public static int TotalFightingPower
    {
        get
        {
            return Instance.totalFightingPower;
        }
    }

    public static int MoneyPacketSendCount
    {
        get
        {
            return Instance.moneyPacketSendCount;
        }
        set
        {
            Instance.moneyPacketSendCount = value;
        }
    }

    public static int WXShareCount
    {
        get
        {
            return Instance.wxShareCount;
        }
        set
        {
            Instance.wxShareCount = value;
        }
    }

    public static bool HasGainedLevelUpReward
    {
        get
        {
            return Instance.hasGainedLevelUpReward;
        }
        set
        {
            Instance.hasGainedLevelUpReward = value;
            if (Instance.Event_LevelUpRewrdStateChanged != null)
            {
                Instance.Event_LevelUpRewrdStateChanged();
            }
        }
    }

    /// <summary>
    /// Order matters: the city level is read first because the resource and soldier unlock states
    /// depend on it, and the tax timer is computed as LastTaxesTime + COLLECT_TAX_INTERVAL_OLD -
    /// current server time, so LastTaxesTime has to be set before this call. Keys read without
    /// ContainsKey must be present in the payload, while the guarded ones are optional.
    /// </summary>
    public static void InitSyncPlayerData(JsonObject data)
    {
        int cityLevel = Convert.ToInt32(data["cityLevel"]);
        GameSystem.ResourceUnlockState(cityLevel);
        GameSystem.SoldierUnlockState(cityLevel);
        GameSystem.LastResourceSyncTime = Convert.ToInt64(data["lastSync"]);
        TaxTimer = Convert.ToSingle(GameSystem.LastTaxesTime - GameSystem.GetCurrentServerTime() + Constant.COLLECT_TAX_INTERVAL_OLD);
        Instance.createTime = Convert.ToInt64(data["regTime"]);
        City.CityLevel = cityLevel;
        City.CityClass = Convert.ToInt32(data["class"]);
        PlayerName = Convert.ToString(data["nick"]);
        // Goes through the CityNo setter, which looks up the NPC city data and raises
        // Event_CityNoChanged.
        CityNo = Convert.ToInt32(data["cityNO"]);
        YuanBao = Convert.ToInt32(data["diamond"]);
        City.SubCityCount = Convert.ToInt32(data["subNum"]);

        RenamedTimes = Convert.ToInt32(data["renameNum"]);

        APFloat = Convert.ToSingle(data["apValue"]);
        APLastSyncTimes = Convert.ToInt64(data["apTime"]);

        HeadIconId = Convert.ToInt32(data["headIcon"]);

        SetOutPKTime(Convert.ToInt64(data["outPkTime"]));
        // The same regTime read above as createTime is used as the start of new-player protection.
        if (data.ContainsKey("regTime"))
        {
            SetNewbProtectedTime(Convert.ToInt64(data["regTime"]));
        }

        // Vip is set here and then overwritten by the level that VipExp derives from the VIP
        // table, so the derived level is the one that remains.
        Vip = Convert.ToInt32(data["vip"]);
        VipExp = Convert.ToInt32(data["vipExp"]);
        RechargeTotal = Convert.ToInt32(data["payTotal"]);

        InvadeWinTimes = Convert.ToInt32(data["nInvadeWin"]);
        RobberWinTimes = Convert.ToInt32(data["nRobberWin"]);
        // These three are written to the fields, so the month-card day events do not fire during
        // the initial sync.
        Instance.monthCardDays = Convert.ToInt32(data["monthCardDays"]);
        Instance.superMonthCardDays = Convert.ToInt32(data["nSuperMCard"]);
        Instance.monthCheckInDays = Convert.ToInt32(data["nMonthCheckin"]);

        FamilyId = Convert.ToInt32(data["teamid"]);

        // The list is cleared before refilling so a repeated sync does not keep stale ids; each
        // element must be an object holding "payid".
        Instance.paidIds.Clear();
        JsonArray arry = data["paidPayid"] as JsonArray;
        foreach (JsonObject jo in arry)
        {
            Instance.paidIds.Add(Convert.ToInt32(jo["payid"]));
        }

        // Dictionary.Add throws if the server sends the same payid twice; "isrecv" of 1 marks the
        // reward as received and anything else marks it as waiting.
        Instance.payGiftIds.Clear();
        JsonArray arry1 = data["payGiftIDs"] as JsonArray;
        foreach (JsonObject jo in arry1)
        {
            Instance.payGiftIds.Add(Convert.ToInt32(jo["payid"]), Convert.ToInt32(jo["isrecv"]) == 1);
        }

        UISystem.Instance.vassalsUI.LastTaxTime = Convert.ToInt64(data["levyTime"]);
        Activity.YBCut = Convert.ToInt32(data["ybCut"]);

        if (data.ContainsKey("bInvadeLose"))
        {
            IsInvadeLosed = Convert.ToInt32(data["bInvadeLose"]) > 0 ? true : false;
        }

        // Loaded through the properties, so each value is saved back to PlayerProfile and its
        // change event fires with the loaded value.
        EnableGraphicPM = PlayerProfile.LoadGraphicPM();
        EnableGraphicSunShine = PlayerProfile.LoadGraphicSunShine();

        // Attached after Vip and VipExp were assigned above, so only later VIP level changes make
        // these handlers raise Event_APChanged; every call to this method attaches one more
        // handler.
        Instance.Event_VipLevelChanged += () =>
        {
            if (Instance.Event_APChanged != null)
            {
                Instance.Event_APChanged();
            }
        };

        LastSecretShopShowTime = Convert.ToInt64(data["mysticShopTime"]);

        if (data.ContainsKey("olRwTime"))
        {
            OlRwStartTime = Convert.ToInt64(data["olRwTime"]);
        }

        // The server value is advanced by one to give the id to use next, and a server value of 0
        // (giving 1) is replaced by 1001: 1003 becomes 1004, 0 becomes 1001.
        if (data.ContainsKey("olRwID"))
        {
            OlRwID = Convert.ToInt32(data["olRwID"]) + 1;
            if (OlRwID == 1)
            {
                OlRwID = 1001;
            }
        }

        if (data.ContainsKey("buyGrowFund"))
        {
            BoughtGrowFund = Convert.ToInt32(data["buyGrowFund"]) == 1;
        }

        if (data.ContainsKey("newbBonus"))
        {
            HasGainedLevelUpReward = (Convert.ToInt32(data["newbBonus"]) != 0);
        }

        // Like the handler above, this makes later VIP level changes also raise
        // Event_APLimitChanged, because AP_Limit depends on the VIP data row.
        Instance.Event_VipLevelChanged += () => 
        {
            if (Instance.Event_APLimitChanged != null)
            {
                Instance.Event_APLimitChanged();
            }
        };
    }

    public static void InitDiamondDrawData(JsonObject data)
    {
        LastFreeDrawTime = Convert.ToInt64(data["lastFreeTime"]);
    }

    /// <summary>
    /// The current upper values are copied into the pre* fields before being overwritten, and
    /// UpperId is assigned last so that handlers of Event_UpperChanged can read both the previous
    /// and the new upper. The city name text is the nick followed by the class text from City.
    /// </summary>
    public static void InitSyncUpperData(JsonObject data)
    {
        Instance.preUpperId = Instance.upperId;
        Instance.preUpperPlayerNameText = Instance.upperPlayerNameText;
        Instance.preUpperClass = Instance.upperClass;
        Instance.preUpperCityNameText = Instance.upperCityNameText;
        Instance.upperPlayerNameText = data["upperNick"].ToString();
        Instance.upperClass = Convert.ToInt32(data["upperClass"]);
        Instance.upperCityNameText = string.Format("{0}{1}", Instance.upperPlayerNameText, City.GetCityClassText(Instance.upperClass));
        UpperId = Convert.ToInt32(data["upperID"]);
    }

    /// <summary>
    /// Reads MonthCardDays and SuperMonthCardDays, so InitSyncPlayerData should already have run
    /// for the dot decision to use real card data. Most flags here are stored in the fields, so
    /// their change events do not fire.
    /// </summary>
    public static void InitSyncDailyData(JsonObject data)
    {
        APBuyTimes = Convert.ToInt32(data["apBuyTimes"]);
        Instance.isPaidReward = Convert.ToInt32(data["isPaidReward"]) == 1 ? true : false;
        Instance.rewardPayID = Convert.ToInt32(data["rewardPayID"]);
        Instance.isMonthCheckin = Convert.ToInt32(data["isMonthCheckin"]) == 1 ? true : false;
        Instance.monthCardRecv = Convert.ToInt32(data["monthCardRecv"]) == 1 ? true : false;
        Instance.superMonthCardRecv = Convert.ToInt32(data["isSuperMCard"]) == 1 ? true : false;
        // The dot is shown when either card still has days and today's reward for that card has
        // not been received; with 10 month-card days and monthCardRecv false it shows even if the
        // super card has 0 days.
        if ((MonthCardDays > 0 && !MonthCardRecv) || (SuperMonthCardDays > 0 && !SuperMonthCardRecv))
        {
            UISystem.Instance.cityUI.ShowMonthCardDot(true);
        }
        else
        {
            UISystem.Instance.cityUI.ShowMonthCardDot(false);
        }

        Instance.tLimitTimeReward = Convert.ToInt64(data["tLimitTimeReward"]);
        Instance.todayFamilyCheckIn = Convert.ToInt32(data["teamCheckin"]) == 1 ? true : false;
        Activity.DailyTaskBoxRecv = Convert.ToInt32(data["jobBoxRecv"]) == 1 ? true : false;
        // The state is 0 when the event is closed, 1 when it is open and not yet received, and 2
        // when it is open and received.
        if (Convert.ToInt32(data["eatbread_isopen"]) == 1)
        {
            Activity.EatBaoZiState = Convert.ToInt32(data["eatbread_isrecv"]) == 1 ? 2 : 1;
        }
        else
        {
            Activity.EatBaoZiState = 0;
        }

        MarketRefreshCount = Convert.ToInt32(data["nShopRefresh"]);
        UISystem.Instance.tournamentUI.ResetCount = Convert.ToInt32(data["arenaReset"]);
        UISystem.Instance.tournamentUI.FightCount = Convert.ToInt32(data["arenaPk"]);
        UISystem.Instance.tournamentUI.BoxReceive = Convert.ToInt32(data["arenaBoxRecv"]);
        UISystem.Instance.tournamentUI.WinCount = Convert.ToInt32(data["arenaWin"]);

        // Each optional daily counter is assigned only when its key is present, so a missing key
        // keeps yesterday's value instead of resetting it to 0.
        if (data.ContainsKey("nTraderBuy"))
        {
            TraderBuyCount = Convert.ToInt32(data["nTraderBuy"]);
        }

        if (data.ContainsKey("nTraderReset"))
        {
            TraderResetCount = Convert.ToInt32(data["nTraderReset"]);
        }

        if (data.ContainsKey("nMysticBuy"))
        {
            SecretShopBuyCount = Convert.ToInt32(data["nMysticBuy"]);
        }

        if (data.ContainsKey("nMysticReset"))
        {
            SecretShopResetCount = Convert.ToInt32(data["nMysticReset"]);
        }

        if (data.ContainsKey("nFamilyShopResetCount"))
        {
            FamilyShopResetCount = Convert.ToInt32(data["nFamilyShopResetCount"]);
        }

        if (data.ContainsKey("nMoneyPacket"))
        {
            MoneyPacketSendCount = Convert.ToInt32(data["nMoneyPacket"]);
        }

        if (data.ContainsKey("nShare"))
        {
            WXShareCount = Convert.ToInt32(data["nShare"]);
        }

        if (data.ContainsKey("heroPayShow"))
        {
            Player.HeroPayShow = Convert.ToInt32(data["heroPayShow"]);
        }

        if (data.ContainsKey("opTotalPayShow"))
        {
            OpTotalPayShow = Convert.ToInt32(data["opTotalPayShow"]) == 1;
        }

        if (data.ContainsKey("nSiegePK"))
        {
            PreAttackCityFightCount = Convert.ToInt32(data["nSiegePK"]);
        }
    }

    /// <summary>
    /// The dictionary is rebuilt from the VIP data table with one ungained VipGift per VIP level,
    /// then each level the server lists is marked gained. A listed level that is not in the table
    /// throws KeyNotFoundException, and two table rows with the same VIP value would make Add
    /// throw.
    /// </summary>
    public static void InitSyncVipGiftData(JsonArray datas)
    {
        VipGiftDict.Clear();
        VipDatas vipAssets = DataManager.GetVipDatas();
        foreach (KeyValuePair<int, VipData> kv in vipAssets.dict)
        {
            VipGift cVipGifit = new VipGift(kv.Value.VIP);
            VipGiftDict.Add(kv.Value.VIP, cVipGifit);
        }

        foreach (JsonObject jo in datas)
        {
            VipGiftDict[Convert.ToInt32(jo["vip"])].Gained = true;
        }
    }

    /// <summary>
    /// The price grows with purchases already made today: with 0 buys it is 1 × BUY_AP_PRICE_PARAM,
    /// and after 2 buys it is 3 × BUY_AP_PRICE_PARAM.
    /// </summary>
    public static int BuyAPYuanBaoCost()
    {
        return (APBuyTimes + 1) * Constant.BUY_AP_PRICE_PARAM;
    }

	/// <summary>
	/// On CODE_OK the AP value, sync time, buy count and diamonds are all taken from the response,
	/// and only then is the optional callback invoked; on any other code the response is only
	/// logged and the callback never runs.
	/// </summary>
	public static void BuyAP(Action callback = null)
    {
        NetworkManager.RestoreAP(delegate (JsonObject data)
        {
            int code = Convert.ToInt32(data["code"]);
            Debug.Log(string.Format("HandleBuyAPFinish --------------- with code:{0} data:{1}", code, data));

            if (NetworkManager.CODE_OK == code)
            {
                //{"newAPValue"="100";"newAPTime"="1383015691";"buyTimes"="1";"newDiamond"="5"}
                APFloat = Convert.ToSingle(data["newAPValue"]);
                APLastSyncTimes = Convert.ToInt64(data["newAPTime"]);
                APBuyTimes = Convert.ToInt32(data["buyTimes"]);

                YuanBao = Convert.ToInt32(data["newDiamond"]);

                if (callback != null)
                {
                    callback();
                }
            }
        });
    }

    /// <summary>
    /// The AP refresh guard uses integer division on the stored sync time, so with apLastSyncTimes
    /// 5000 and now 305 the timer is 300. The isRefreshing flag keeps one request in flight, and
    /// RefreshAPFinish clears it whatever the result code, so a failed refresh is retried on a
    /// later call.
    /// </summary>
    public static void Update()
    {
        double now = GameSystem.GetCurrentServerTime();

        double ap_timer = now - Instance.apLastSyncTimes / 1000;

        if (Instance.isRefreshing == false && ap_timer >= Constant.AP_RECOVER_INTERVAL)
        {
            Instance.isRefreshing = true;
            NetworkManager.RefreshAP(RefreshAPFinish);
        }

        // The last step can overshoot: 0.01 minus a delta of 0.016 leaves -0.006, and the
        // countdown then stops because the timer is no longer positive.
        if (TaxTimer > .0f)
        {
            TaxTimer -= RealTime.deltaTime;
        }

        // Once the PK deadline has passed, this raises Event_OutPKTimeChanged on every Update call
        // until SetOutPKTime moves the deadline forward.
        if (GetLeftOutPKTime().TotalSeconds < .0d)
        {
            if (Instance.Event_OutPKTimeChanged != null)
            {
                Instance.Event_OutPKTimeChanged();
            }
        }
    }

    /// <summary>
    /// Besides the AP values, a successful reply also re-anchors GameSystem's server clock: the
    /// server time is paired with the local DateTime.Now at the moment the reply is handled.
    /// </summary>
    static void RefreshAPFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("RefreshAPFinish --------------- with code:{0} data:{1}", code, data));
        Instance.isRefreshing = false;
        if (NetworkManager.CODE_OK == code)
        {
            APFloat = Convert.ToSingle(data["lastAPValue"]);
            APLastSyncTimes = Convert.ToInt64(data["lastAPTime"]);
            GameSystem.GameStartServerTime = Convert.ToInt64(data["serverTime"]);
            GameSystem.GameStartLocalTime = DateTime.Now;
        }
    }

    /// <summary>
    /// Negative once the deadline has passed; both sides use the local clock, unlike the
    /// server-clock checks used for new-player protection.
    /// </summary>
    public static TimeSpan GetLeftOutPKTime()
    {
        return (OutPKDateTime - DateTime.Now);

    }

    public static long GetLeftNewbProtectedTime()
    {
        return (Instance.newbProtectedTime - GameSystem.GetCurrentServerTimeLong());
    }

    /// <summary>
    /// Protection time is shown only while it is still running and the tutorial has been finished.
    /// </summary>
    public static bool ShowNewbProtectedTime()
    {
        return (Instance.newbProtectedTime - GameSystem.GetCurrentServerTimeLong() > 0 && TutorialManager.TutorialFinish);
    }

    /// <summary>
    /// On success the family id is cleared through the property, so Event_FamilyLost fires before
    /// Event_FamilyDismissed, and the role is reset to Free.
    /// </summary>
    static void DismissFamilyFinish(JsonObject data)
    {
        //{"code"="1"}
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("DismissFamilyFinish --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK)
        {
            FamilyId = 0;
            Player.Family = null;
            Player.FamilyRole = FamilyRole.Free;

            if (Instance.Event_FamilyDismissed != null)
            {
                Instance.Event_FamilyDismissed();
            }
        }
    }

    /// <summary>
    /// On success the id is cleared through the property, so Event_FamilyLost fires before
    /// Event_FamilyQuited; FamilyRole is not changed here.
    /// </summary>
    static void QuitFamilyFinish(JsonObject data)
    {
        //QuitFamilyFinish --------------- with code:1 data:{"code"="1"}
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("QuitFamilyFinish --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            FamilyId = 0;
            Player.Family = null;
            if (Instance.Event_FamilyQuited != null)
            {
                Instance.Event_FamilyQuited();
            }
        }
    }

    /// <summary>
    /// With no family loaded a new one is parsed and Event_GetFamilyInfo fires. If the loaded
    /// family has a different id than the reply, it is updated in place and the chat list is parsed
    /// with true, otherwise with false. In every successful case the member list is parsed, the
    /// player's role is copied from the member whose uid matches (field only, no event), and
    /// FamilyId is set last so Event_FamilyLost fires only if the id changed. The callback runs
    /// only on CODE_OK.
    /// </summary>
    public static void RequestFamilyInfo(long chatTime, Action callback)
    {
        NetworkManager.GetFamilyInfo(chatTime, delegate(JsonObject data)
        {
            int code = Convert.ToInt32(data["code"]);
            Debug.Log(string.Format("GetFamilyInfoFinish --------------- with code:{0} data:{1}", code, data));
            if (code == NetworkManager.CODE_OK)
            {
                JsonObject info = data["info"] as JsonObject;
                JsonArray members = data["member"] as JsonArray;
                JsonArray chats = data["chat"] as JsonArray;

                // 重登或是收打郡城
                if (Family == null)
                {
                    Player.Family = Family.Parse(info);
                    Family.ParseChatList(chats, false);

                    if (Instance.Event_GetFamilyInfo != null)
                    {
                        Instance.Event_GetFamilyInfo();
                    }
                }
                else if (Family.ID != Convert.ToInt32(info["teamid"])) // 玩家离开军团导致数据更新
                {
                    Family.ParseData(info);
                    Family.ParseChatList(chats, true);
                }
                else // 更新军团数据
                {
                    Family.ParseData(info);
                    Family.ParseChatList(chats, false);
                }

                Family.ParseMemberList(members);

                foreach (FamilyMember member in Family.MemberList)
                {
                    if (Instance.uid == member.uid)
                    {
                        Instance.familyRole = member.role;
                    }
                }

                Player.FamilyId = Player.Family.ID;

                if (callback != null)
                {
                    callback();
                }
            }
        });
    }

    /// <summary>
    /// Counts every table row whose VIPExp threshold the experience reaches, starting from -1, so
    /// with thresholds 0, 100 and 500 an exp of 150 passes two rows and gives level 1. Experience
    /// below every threshold gives -1, and since the loop never stops early the rows need not be
    /// sorted.
    /// </summary>
    public static int GetVipLevelFromVipExp(int exp)
    {
        VipDatas vipAssets = DataManager.GetVipDatas();

        int vip_level = -1;

        for (int i = 0; i < vipAssets.list.Count; i++)
        {
            if (exp >= vipAssets.list[i].VIPExp)
            {
                ++vip_level;
            }
        }

        return vip_level;
    }

    /// <summary>
    /// The stored reward time is compared with the server time multiplied by 1000, so the reward
    /// counts as available until that moment passes.
    /// </summary>
    public static bool HasRechargeLimitTimeReward
    {
        get
        {
            return (Instance.tLimitTimeReward > (long)(GameSystem.GetCurrentServerTime() * 1000));
        }
    }

    /// <summary>
    /// Returns the key of the first bought gift bag whose reward is still waiting, in the
    /// dictionary's enumeration order, or 0 when none is waiting.
    /// </summary>
    public static int CanGainGiftBagRechargeId
    {
        get
        {
            foreach (KeyValuePair<int, bool> kv in Instance.payGiftIds)
            {
                if (kv.Value == false)
                {
                    return kv.Key;
                }
            }

            return 0;
        }
    }

    /// <summary>
    /// Nothing can be bought while any bought bag is still waiting to be received. Otherwise it
    /// returns the lowest id from NEW_PLAYER_GIFT_BAG_RECHARGE_ID_1 to _3 not yet in payGiftIds,
    /// stepping by one, so with only ID_1 received it returns ID_1 + 1; when all are present it
    /// returns 0.
    /// </summary>
    public static int CanBuyGiftBagRechargeId
    {
        get
        {
            foreach (KeyValuePair<int, bool> kv in Instance.payGiftIds)
            {
                if (kv.Value == false)
                {
                    return 0;
                }
            }

            for (int i = Constant.NEW_PLAYER_GIFT_BAG_RECHARGE_ID_1; i <= Constant.NEW_PLAYER_GIFT_BAG_RECHARGE_ID_3; i++)
            {
                if (Instance.payGiftIds.ContainsKey(i) == false)
                {
                    return i;
                }
            }

            return 0;
        }
    }

    /// <summary>
    /// Equivalent to an inclusive range check between the first and third gift-bag ids.
    /// </summary>
    public static bool IsGiftBagRechargeId(int rechargeId)
    {
        for (int i = Constant.NEW_PLAYER_GIFT_BAG_RECHARGE_ID_1; i <= Constant.NEW_PLAYER_GIFT_BAG_RECHARGE_ID_3; i++)
        {
            if (rechargeId == i)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sums the invade fighting power of every soldier type that is a key in
    /// GameSystem.newNormalPkSoldiers; the int value in each pair is not used. The total is stored
    /// and the event raised even when it has not changed.
    /// </summary>
    public static void RenewTotalFightingPower()
    {
        int fp = 0;

        foreach (KeyValuePair<SoldierId, int> kv in GameSystem.newNormalPkSoldiers)
        {
            fp += GameSystem.Soldiers[kv.Key].InvadeSoldierStorage.FightingPower;
        }

        Instance.totalFightingPower = fp;

        if (Instance.Event_TotalFightingPowerChanged != null)
        {
            Instance.Event_TotalFightingPowerChanged();
        }
    }

    /// <summary>
    /// The hero argument is ignored; this overload only exists so the recalculation can be attached
    /// where an Action&lt;Hero&gt; is expected.
    /// </summary>
    public static void RenewTotalFightingPower(Hero h)
    {
        RenewTotalFightingPower();
    }

    /// <summary>
    /// A request is sent only while the share count is 0; the callback sets it to 1 on success, so
    /// later calls send nothing.
    /// </summary>
    public static void GainShareWXReward()
    {
        if (WXShareCount == 0)
        {
            NetworkManager.GainShareWXReward(GainShareWXRewardCallback);
        }
    }

    static void GainShareWXRewardCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GainShareWXRewardCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            WXShareCount = 1;
            JsonObject reward = data["reward"] as JsonObject;
            UISystem.ShowRewardDialog(LocalizationTool.GetText("share_success"), LocalizationTool.GetText("confirm"), ItemHelper.ReceiveItems(reward), false);
        }
    }

    /// <summary>
    /// Checks in order: self, then no family id means enemy, then membership in the loaded family
    /// means partner. A family id with no Family object loaded yet also gives enemy.
    /// </summary>
    public static RelationshipType CheckRelationship(int playerId)
    {
        // 玩家影响
        if (playerId == UID)
        {
            return RelationshipType.self;
        }

        // 没加入军团
        if (FamilyId == 0)
        {
            return RelationshipType.enemy;
        }

        // 玩家的军团信息
        if (Player.Family != null)
        {
            return Family.ContainsPlayer(playerId) ? RelationshipType.partner : RelationshipType.enemy;
        }

        return RelationshipType.enemy;
    }

    /// <summary>
    /// Either enough VIP level or enough city level unlocks it, but in both cases only after the
    /// tutorial index has reached the finish index.
    /// </summary>
    public static bool CanAutoStroll()
    {
        return (Vip >= Constant.VIP_AUTO_STROLL || City.CityLevel >= Constant.AUTO_TIGER_MACHINE_CITY_LEVEL) && (TutorialManager.CurrentIndex >= TutorialManager.Index_TutorialFinish);
    }

    /// <summary>
    /// 向A单机提交用户数据
    /// </summary>
    public static void SubmitUserInfoToAGame(int sceneId, bool isSDKRequireQuit = false)
    {
        if (NetworkManager.Instance.neverEnterGame)
        {
            return;
        }
        JsonObject userInfo = new JsonObject();
        userInfo["sceneValue"] = sceneId;
        userInfo["ingot"] = YuanBao;
        userInfo["playerId"] = UID;
        
        if(Family != null)
        {
            userInfo["factionName"] = Family.Name;
        }
        else
        {
            userInfo["factionName"] = "0";
        }
        
        userInfo["vipLevel"] = Vip;
        userInfo["serverId"] = ServerId;
        userInfo["serverName"] = ServerName;
        if (City.CityLevel > 0)
        {
            userInfo["playerLevel"] = City.CityLevel;
        }
        else
        {
            userInfo["playerLevel"] = 1;
        }

        if (PlayerName != string.Empty)
        {
            userInfo["playerName"] = PlayerName;
        }
        else
        {
            userInfo["playerName"] = "0";
        }
        // createTime is divided by 1000 with integer division before being turned into text, so
        // any remainder below 1000 is dropped.
        userInfo["roleCTime"] = (Instance.createTime/1000).ToString();
        userInfo["campId"] = "0";
        userInfo["roleSex"] = "0";
        userInfo["careerId"] = "0";
        userInfo["experience"] = "0";
        userInfo["coin"] = GameSystem.Resources[ResourceId.Gold].ResourceCount;
        userInfo["payment"] = RechargeTotal;
        userInfo["professionid"] = "0";
        userInfo["profession"] = "无";
        userInfo["power"] = TotalFightingPower;
        userInfo["partyid"] = FamilyId;
        userInfo["partyroleid"] = (int)FamilyRole;

        if(Family != null) {
            userInfo["partyrolename"] = Family.Name;
        } else {
            userInfo["partyrolename"] = "无";
        }
        
        JsonObject friendlist = new JsonObject();
        friendlist["roleid"] = UID;
        friendlist["intimacy"] = "0";
        friendlist["nexusid"] = "0";
        friendlist["nexusname"] = "无";

        userInfo["friendlist"] = friendlist;


        //拼接上传数据字符串（除friendlist）
        UserInfoString = "{";
        bool first = false;
        foreach (KeyValuePair<string, object> kv in userInfo)
        {

            if (first)
            {
                UserInfoString += ",";
            }

            if (!first)
            {
                first = true;
            }

            if (kv.Key == "friendlist")
            {
                UserInfoString += string.Format("\"{0}\":{1}", kv.Key, "无");
            }
            else
            {
                UserInfoString += string.Format("\"{0}\":\"{1}\"", kv.Key,kv.Value);                
            }

            
        }

        UserInfoString += "}";

        Debug.LogWarning("userInfo.ToString() : " + UserInfoString);

        // Scene 3, or a quit required by the SDK, leaves the string built and stored in
        // UserInfoString but does not pass it to the Android bridge.
        if (sceneId != 3 && !isSDKRequireQuit)
        {
            AndroidInterfaces.CallSubmitUserInfo(UserInfoString);
        }
        
    }
}
