/*
 * Runs the siege screen for one NPC city. It covers a city view with gate flags, declaring
 * families and a phase countdown, plus a per-gate army page that lists pre-war attackers and
 * defenders or replays the in-war rounds. It also holds a region for arranging the soldiers and
 * heroes to send, and the recall, rank and daily reward pages. Most actions send a NetworkManager
 * request and do their work in a callback that checks code against CODE_OK and then rebuilds lists
 * or GameSystem state. The phase held in AttackCityState decides which buttons and panels each
 * refresh shows, and Update counts down the replayed rounds, moves the two battle armies and plays
 * each round's row and result. Rows are pooled: removed items are parented under recycle and
 * queued for reuse instead of being destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using GOLib.Common;
using SLGSanGuo.DataClass;
using UnityEngine;

public class AttackCityUI : BaseUI
{
    /// <summary>
    /// Localisation keys whose texts take the formatted remaining time as their argument in
    /// RefreshStateCountDownLabel, one for the sending phase and one for the pre-war phase.
    /// </summary>
    private const string AC_WAR_START_END_TIME="ac_war_start_end_time"; 
    private const string AC_END_TIME = "ac_end_time";
    /// <summary>
    /// Cap on pooled progress row objects; RefreshAttackProgressList never keeps more than this
    /// many in use, and the wrap content refills them as longer histories scroll.
    /// </summary>
    private const int Max_AttackProgress_Count = 11;
    /// <summary>
    /// Negative, so RefreshClouds passes a positive -delta: the clouds scroll view moves 7 units
    /// per second along x, about 0.117 per frame at 60 frames per second.
    /// </summary>
    public const float CLOUD_MOVE_SPEED = -7;
    /// <summary>
    /// Length of one replayed war round in seconds; Update counts warRoundTimer down from it and
    /// ComputeAcIndex divides elapsed siege seconds by it.
    /// </summary>
    private const float WAR_ROUND_INTERVAL = 15;
    /// <summary>
    /// Units per second that both battle armies close in at; starting 450 from the centre, each
    /// reaches x 0 after 3 seconds.
    /// </summary>
    public const float ARMY_MOVE_SPEED = 150;
    /// <summary>
    /// Start offset from the centre: the defender begins at +450 and the attacker at -450, both in
    /// Init and on every InitArmy.
    /// </summary>
    public static int ARMY_INIT_POS_X = 450;

    public UIAtlas attackCityAtlas;
    public UISprite[] dynamicSprites;
    public static AttackCityUI instance;
    /// <summary>
    /// Raised by SetAtkCityArmysFinish after the troop layout has been saved on the server.
    /// </summary>
    public Action Event_SetPreTroopFinish;

    public bool ShowPKLog { get { return showPKLog; } set { showPKLog = value; } }
    public int SentTroopCount { get { return sentTroopCount; } set { sentTroopCount = value; } }
    private GameObject attackCityArmyItemPrefab;
    private GameObject attackCityProgressItemPrefab;

    public GameObject cityPage;
    public UILabel acStateLabel;
    public UILabel aCStateCountDownLabel;
    public GameObject iconContainer;

    public GameObject buttonRank;
    public GameObject buttonRecallArmy;
    public GameObject buttonDailyReward;

    public GameObject glowBlue;
    public GameObject glowRed;
    public UILabel cityNameLabel;
    public UILabel cityLogsLabel;
    public UIScrollView cityLogsScrollView;
    public UILabel declareWarFamilysLabel1;
    public UILabel declareWarFamilysLabel2;
    public UIScrollView declareWarFamilysScrollView;
    public GameObject buttonDeclareWar;
    /// <summary>
    /// Current siege phase; assigning through the AttackCityState property instead of this field
    /// also refreshes labels, banners and buttons.
    /// </summary>
    private AttackCityState attackCityState = AttackCityState.Close;
    private double sendArmyTimeEnd;
    /// <summary>
    /// Siege start in seconds, set from tSiegeStart / 1000 and compared with server time in
    /// ComputeAcIndex.
    /// </summary>
    private double acStartTime;

    public GameObject resultAttackWin;
    public GameObject resultDefenceWin;

    public ManyActorAnimItem eastFlags;
    public ManyActorAnimItem southFlags;
    public ManyActorAnimItem westFlags;
    public ManyActorAnimItem northFlags;

    public FamilyIconContent cityFamilyIconContent;
    public UILabel cityFamilyLabel;

    public GameObject[] gateSmokes;
    public GameObject[] gateFires;

    public GameObject armysPage;
    public GameObject armysPageBlack;
    public UILabel armyPageTitleLabel;
    public GameObject armyAndBattleInfoRegion;
    public GameObject sendArmyRegion;
    public GameObject troopDetailPage;
    public GameObject adjustPosRegion;

    public GameObject pageBottom;

    public UIButtonState attackTab;
    public UIButtonState defenceTab;
    public UILabel totalAttackFightForceLabel;
    public UILabel totalDefenceFightForceLabel;

    public GameObject preAttackers;
    public GameObject preDefencers;
    public GameObject attackProgress;

    public UIGrid preAttackerList;
    public UIGrid preDefencerList;
    public PreAttackCityDetailContent preAttackCityDetailContent;
    public UILabel preAttackCityFightCountLabel;
    public UIGrid attackProgressList;
    public UIWrapContent attackProgressWrapcontent;
    public UIScrollView preAttackerScrollView;
    public UIScrollView preDefencerScrollView;
    public UIScrollView attackProgressScrollView;

    public GameObject armyPageTroopsBar;
    public GameObject armyPageSendTroopsBar;
    public UILabel totalFightForceLabel;
    public UITable preSendArmyList;
    public Transform recycle;
    public UILabel troopCountLabel;

    public SpeedUpDialog speedUpDialog;

    public GameObject sendPromptLabel;

    public GameObject recallArmyPage;
    public UIGrid recallArmyList;
    public GameObject recallArmyPageBar;

    public GameObject rankPageBar;
    public GameObject rankBarInfo;
    public UIButtonStateEx rankRewardButtonState;
    public UILabel selfRankInfo1;
    public UILabel selfRankInfo2;
    public UILabel selfRankInfo3;
    public UITable detailArmysTable;
    public HeadIconForScaleItem ownerIconItem;
    public UILabel ownerNameLabel;
    public UILabel familyLabel;
    public UILabel fightingForceLabel;
    public UILabel towerValueLabel;
    public UILabel wallValueLabel;

    public UIScrollView clouds;

    public UILabel battleFieldPrompt;
    public GameObject battleField;
    public GameObject armyContainer;
    public ParticleSystem warMaskSmoke;
    public ParticleSystem warThrows;

    public Transform helpTransform;

    /// <summary>
    /// Pre-war rows for the chosen gate keyed by TroopId; each GetCityGatePreWarDataFinish fills
    /// one of the two dictionaries, and a repeated TroopId within one reply would make
    /// Dictionary.Add throw.
    /// </summary>
    private Dictionary<int, AttackCityArmyItem> attackArmyItems = new Dictionary<int, AttackCityArmyItem>();
    private Dictionary<int, AttackCityArmyItem> defenceArmyItems = new Dictionary<int, AttackCityArmyItem>();
    private GameObject armyGroupItemPrefab;
    /// <summary>
    /// Set by RefreshCityInfos from the family's OwnCityList; it picks the opening tab, the troop
    /// limit shown and whether defenders can be viewed.
    /// </summary>
    private bool isOurCity = true;
    /// <summary>
    /// True once the saved troop layout has been loaded during this visit; AfterLoadAtlas resets it
    /// on each show.
    /// </summary>
    private bool hasGetAtkCityArmys = false;
    /// <summary>
    /// Which pre-war list is showing; replies to GetCityGatePreWarData are filed under the value it
    /// has when they arrive.
    /// </summary>
    private bool showAttackerTab = true;
    private int chosenCityNo;
    /// <summary>
    /// Gate picked on the city page; its int value indexes the per-gate totals and is sent with
    /// every gate request.
    /// </summary>
    private GateId chosenGateId;
    /// <summary>
    /// Total power of the selected soldiers, kept by UpdateTotalFightingPower and sent with
    /// ACSendTroop.
    /// </summary>
    private int myPreSendTroopFightForce;
    /// <summary>
    /// Token count worked out from a 501 reply and held until the retry is sent or the offer is
    /// dropped.
    /// </summary>
    private int needMarchTokenCount=0;
    private Dictionary<int, AttackCityArmyItem> recallArmyItems = new Dictionary<int, AttackCityArmyItem>();
    /// <summary>
    /// Per-gate power sums indexed by (int)GateId; -1 marks a gate whose list has not been loaded
    /// since ShowPage, and such a gate is shown as ?????.
    /// </summary>
    private int[] attackerTotalFightForce = new int[6];
    private int[] defencerTotalFightForce = new int[6];
    private long arriveTimeStamp;
    private int sentTroopCount;
    /// <summary>
    /// Pool of AttackCityArmyItem rows shared by the attack, defence and recall lists;
    /// RemoveAllAttackCityArmyItems fills it and AddAttackCityArmyItem draws from it first.
    /// </summary>
    private Queue<AttackCityArmyItem> armyItemQueue = new Queue<AttackCityArmyItem>(4);
    private int chosenTroopId;
    private int chosenSpeedUpTroopId;
    private AttackCityArmyItem chosenArmyItem;
    private AttackCityArmyItem checkDetailArmyItem;
    private GameObject enemyArmyItemPrefab;
    private GameObject enemyArmySubItemPrefab;
    /// <summary>
    /// Detail rows in use on the troop detail page, with separate pools for soldier rows and hero
    /// sub-rows that RefreshTroop refills before each rebuild.
    /// </summary>
    private List<ArmySimpleInfoItem> soldierDetailItemList = new List<ArmySimpleInfoItem>(5);
    private List<ArmySimpleInfoItem> heroDetailItemList = new List<ArmySimpleInfoItem>(5);
    private Queue<ArmySimpleInfoItem> recycledSoldierItemQueue = new Queue<ArmySimpleInfoItem>(5);
    private Queue<ArmySimpleInfoItem> recycledHeroItemQueue = new Queue<ArmySimpleInfoItem>(10);
    private List<ArmySimpleInfoItem> needRepositionItemPrior1 = new List<ArmySimpleInfoItem>(5);
    private List<ArmySimpleInfoItem> needRepositionItemPrior2 = new List<ArmySimpleInfoItem>(5);

    /// <summary>
    /// Deferred work flags: Update performs the list refresh or WrapContent once on the next frame
    /// and clears the flag, whether or not the page is visible.
    /// </summary>
    private bool needRefreshAttackProgressList;
    private bool needWrapContent;
    /// <summary>
    /// Running side totals for the in-war replay, seeded from the server totals and reduced by
    /// RefreshProgressFightForce as each round's loser is taken off.
    /// </summary>
    private int acProgressTotalAtkPower;
    private int acProgressTotalDefPower;
    private GameObject attackCityArmyPrefab;
    private GameObject attackArmy;
    private GameObject defenceArmy;
    private Vector3 attackArmyPos = new Vector3();
    private Vector3 defenceArmyPos = new Vector3();
    /// <summary>
    /// True once the gate's first round is due and the replay has begun; until then Update keeps
    /// polling CheckWarProgressStart.
    /// </summary>
    private bool progressStarted;
    private bool warVFXStart;
    /// <summary>
    /// True until the first round of a replay has placed both armies; later rounds replace only the
    /// losing side.
    /// </summary>
    private bool isFirstBattle = true;
    /// <summary>
    /// Whether the row for the current round has been added, so Update adds it once per round.
    /// </summary>
    private bool hasShowRoundItem;
    /// <summary>
    /// Seconds left in the current replayed round; -1 means no round is counting down.
    /// </summary>
    private float warRoundTimer = -1;
    /// <summary>
    /// Round being replayed: ComputeAcIndex sets it from the siege clock, CheckWarProgressStart
    /// rebases it onto this gate's list and ShowNextWarProgressResult advances it.
    /// </summary>
    private int acPlayIndex = -1;
    /// <summary>
    /// All rounds the server returned for the gate, and separately the rounds already shown as
    /// rows, in showing order; the wrap content reads only the second list.
    /// </summary>
    private List<AttackCityProgressData> acProgressDatas = new List<AttackCityProgressData>();
    private List<AttackCityProgressData> showedACProgressDatas = new List<AttackCityProgressData>();

    private Queue<AttackCityProgressItem> recycledAttackProgressItemQueue = new Queue<AttackCityProgressItem>();
    private List<AttackCityProgressItem> usedAttackProgressItemList = new List<AttackCityProgressItem>();
    /// <summary>
    /// Requested visibility, recorded before the dynamic atlas loads and applied by the after-load
    /// callbacks.
    /// </summary>
    private bool mPageVisible;
    private bool showPKLog;

    private bool needGetArmyInfo = false;
    /// <summary>
    /// Server milliseconds for the end of troop sending and for the siege start, read by the two
    /// countdown methods.
    /// </summary>
    private long sendArmyEndTime;
    private long attackCityStartTime;
    private bool mIsInited = false;
    private SelfRankData selfRankData = new SelfRankData();
    /// <summary>
    /// Set only by AfterSendTroopConfirmCallback so that the next close of the send region reloads
    /// the default tab instead of the one showing.
    /// </summary>
    private bool isAfterSendToCloseSendRegion = false;

    public AttackCityState AttackCityState
    {
        get { return attackCityState; }
        set
        {
            // Each assignment first clears the result banners and rank button and refreshes the
            // state text, countdown and world map, then turns the phase-specific parts back on.
            attackCityState = value;
            resultAttackWin.SetActive(false);
            resultDefenceWin.SetActive(false);
            buttonRank.SetActive(false);
            acStateLabel.text = GetACStateStr();
            RefreshStateCountDownLabel();

            UISystem.Instance.worldMapUI.RefreshACState();

            // Entering DeclareAndSendArmy clears the family's DeclareWarCityId, which
            // RefreshButtonDeclareWar and the send check read, so each declaration phase starts
            // with no declared city.
            if (this.AttackCityState == AttackCityState.DeclareAndSendArmy)
            {
                if (Player.Family != null)
                {
                    Player.Family.DeclareWarCityId = 0;
                }
            }
            else if (this.AttackCityState == AttackCityState.Result)
            {
                // warResult 1 shows the attacker-win banner and 2 the defender-win banner; any
                // other value shows neither.
                resultAttackWin.SetActive(CitySummary.Instance.warResult == 1);
                resultDefenceWin.SetActive(CitySummary.Instance.warResult == 2);
                buttonRank.SetActive(true);
            }
            RefreshButtonDeclareWar();

            UpdatePreAttackCityFightCount();
        }
    }

    public string GetACStateStr()
    {
        // Only states above zero get text, looked up under ac_state_ plus the numeric state, e.g.
        // state 3 reads ac_state_3; all others give an empty string.
        if (attackCityState > 0)
        {
            return TextManager.GetText(String.Format("ac_state_{0}", (int)attackCityState));
        }
        return String.Empty;
    }

    /// <summary>
    /// Formats the remaining time as days, hours, minutes and seconds for the two timed phases and
    /// blanks the label in every other phase; Update calls it every frame while the page is
    /// visible.
    /// </summary>
    public void RefreshStateCountDownLabel()
    {
        if (this.AttackCityState == AttackCityState.DeclareAndSendArmy)
        {
            // Goes through UISystem's attackCityUI, which Start points at this instance; once the
            // end time has passed the TimeSpan is negative and its parts print as negative
            // numbers.
            TimeSpan time = UISystem.Instance.attackCityUI.GetLeftSendArmyTime();
            aCStateCountDownLabel.text = String.Format(LocalizationTool.GetText(AC_END_TIME),
                String.Format(LocalizationTool.GetText("time_style_ddhhmmss_"),
                time.Days, time.Hours, time.Minutes, time.Seconds));
        }
        else if (this.AttackCityState == AttackCityState.PreWar)
        {
            TimeSpan time = UISystem.Instance.attackCityUI.GetLeftPreWarTime();
            aCStateCountDownLabel.text = String.Format(LocalizationTool.GetText(AC_WAR_START_END_TIME),
                String.Format(LocalizationTool.GetText("time_style_ddhhmmss_"),
                time.Days, time.Hours, time.Minutes, time.Seconds));
        }
        else
        {
            aCStateCountDownLabel.text = String.Empty;
        }
    }

    public double SendArmyTimeEnd { get { return sendArmyTimeEnd; } set { sendArmyTimeEnd = value; } }
    public double AcStartTime { get { return acStartTime; } set { acStartTime = value; } }
    public bool NeedGetArmyInfo { get { return needGetArmyInfo; } set { needGetArmyInfo = value; } }
    public bool IsInited { get { return mIsInited; } }

    /// <summary>
    /// sendArmyEndTime is in server milliseconds; e.g. an end 90,061,000 ms ahead gives 1 day, 1
    /// hour, 1 minute and 1 second.
    /// </summary>
    public TimeSpan GetLeftSendArmyTime()
    {
        return TimeSpan.FromMilliseconds(sendArmyEndTime - GameSystem.GetCurrentServerTimeLong());
    }

    /// <summary>
    /// attackCityStartTime holds the raw tSiegeStart milliseconds stored by SetACStartTimeDateTime.
    /// </summary>
    public TimeSpan GetLeftPreWarTime()
    {
        return TimeSpan.FromMilliseconds(attackCityStartTime - GameSystem.GetCurrentServerTimeLong());
    }

    /// <summary>
    /// Registers this object as the static instance and as UISystem's attackCityUI, hides every
    /// page and bar, loads the row prefabs only when unset, and makes the pre-send table order its
    /// rows with ArmyGroupUI.SortBySoldierId_DESC.
    /// </summary>
    void Start()
    {
        instance = this;
        UISystem.Instance.attackCityUI = this;
        attackCityState = AttackCityState.Close;
        pageGameObject.SetActive(false);
        armysPage.SetActive(false);
        recallArmyPage.SetActive(false);
        pageBottom.SetActive(false);
        armyPageTroopsBar.SetActive(false);
        armyPageSendTroopsBar.SetActive(false);
        recallArmyPageBar.SetActive(false);
        rankPageBar.SetActive(false);

        if (attackCityArmyItemPrefab == null)
        {
            attackCityArmyItemPrefab = Resources.Load("Prefab/AttackCityArmyItem") as GameObject;
        }
        if (attackCityProgressItemPrefab == null)
        {
            attackCityProgressItemPrefab = Resources.Load("Prefab/AttackCityProgressItem") as GameObject;
        }
        // The attack tab starts pressed and the defence tab released, matching the pre-war lists
        // shown when a foreign city opens.
        attackTab.Press = true;
        defenceTab.Press = false;
        preSendArmyList.sorting = UITable.Sorting.Custom;
        preSendArmyList.onCustomSort = ArmyGroupUI.SortBySoldierId_DESC;

        speedUpDialog.gameObject.SetActive(false);

        declareWarFamilysLabel1.text = String.Empty;
        declareWarFamilysLabel2.text = String.Empty;
    }

    /// <summary>
    /// Loads the remaining prefabs, builds the send-army table, spawns the two battle armies and
    /// asks the server for the current phase; each call adds more army children and event
    /// subscriptions, and IsInited reports that it has run.
    /// </summary>
    public void Init()
    {
        if (enemyArmyItemPrefab == null)
        {
            enemyArmyItemPrefab = Resources.Load("Prefab/EnemyArmyItem") as GameObject;
        }
        if (enemyArmySubItemPrefab == null)
        {
            enemyArmySubItemPrefab = Resources.Load("Prefab/EnemyArmySubItem") as GameObject;
        }
        if (attackCityArmyPrefab == null)
        {
            attackCityArmyPrefab = Resources.Load("Prefab/AttackCityArmy") as GameObject;
        }

        InitSendArmyInfo();

        // The defender sits at +450 at 0.85 scale; the attacker at -450 gets a negative x scale,
        // so it is mirrored to face the defender.
        defenceArmy = NGUITools.AddChild(armyContainer, attackCityArmyPrefab);
        defenceArmyPos.x = ARMY_INIT_POS_X;
        defenceArmy.transform.localPosition = defenceArmyPos;
        defenceArmy.transform.localScale = new Vector3(0.85f, 0.85f, 1);

        attackArmy = NGUITools.AddChild(armyContainer, attackCityArmyPrefab);
        attackArmyPos.x = -ARMY_INIT_POS_X;
        attackArmy.transform.localPosition = attackArmyPos;
        attackArmy.transform.localScale = new Vector3(-0.85f, 0.85f, 1);

        // The particle objects are activated but stopped at once; CheckWarVFX starts them when the
        // attacker has advanced far enough.
        warMaskSmoke.gameObject.SetActive(true);
        warThrows.gameObject.SetActive(true);
        ResetWarVFX();

        // NeedGetArmyInfo lets the saved troop layout be fetched here; HandleAtkCityArmysData
        // clears it once the reply contains a troop entry.
        if (NeedGetArmyInfo)
        {
            GetAtkCityArmysInfo();
        }
        // The reply lands in GetAttackCityStateCallback, which assigns AttackCityState and so runs
        // all the setter's refreshes.
        NetworkManager.GetAttackCityState(GetAttackCityStateCallback);
        // The wrap content calls InitializeAttackProgressItem to fill each row with its round
        // data.
        attackProgressWrapcontent.onInitializeItem = InitializeAttackProgressItem;

        // When the army info page enters the queue while this page is visible, any open save
        // dialog is closed.
        UISystem.Instance.armyInfoUI.Event_EnterQueue += (BaseUI a) =>
            {
                if (IsVisible)
                {
                    UISystem.CloseSaveDialog();
                }
            };

        preAttackCityDetailContent.Init();
        Player.Instance.Event_PreAttackCityFightCountChanged += UpdatePreAttackCityFightCount;
        UpdatePreAttackCityFightCount();

        mIsInited = true;
    }

    /// <summary>
    /// Stops both particle systems and re-arms CheckWarVFX for the next approach of the armies.
    /// </summary>
    private void ResetWarVFX()
    {
        warMaskSmoke.Stop();
        warThrows.Stop();
        warVFXStart = false;
    }

    /// <summary>
    /// Starts the smoke and throw effects once per approach, when the attacker's x reaches -200;
    /// moving at 150 per second from -450, that is about 1.67 seconds into a round.
    /// </summary>
    private void CheckWarVFX()
    {
        if(!warVFXStart && attackArmyPos.x >= -200)
        {
            if (!warMaskSmoke.isPlaying)
            {
                warMaskSmoke.GetComponent<ParticleSystem>().Play();
            }
            if (!warThrows.isPlaying)
            {
                warThrows.GetComponent<ParticleSystem>().Play();
            }
            warVFXStart = true;
        }
    }

    /// <summary>
    /// Full entry to the siege screen for a city: it syncs the world map to the city's state,
    /// refreshes city info and panels, and shows the page through SetPageVisible, which waits for
    /// the dynamic atlas.
    /// </summary>
    public void ShowPage(int cityNo)
    {
        UISystem.Instance.worldMapUI.CurrentStateId = DataManager.GetNPCCityData(cityNo).State;
        UISystem.Instance.worldMapUI.RefreshStateTexture(UISystem.Instance.worldMapUI.CurrentStateId);

        RefreshDeclareWarFamilys();
        // ChosenCityNo must be set before the steps below, since RefreshButtonDeclareWar, the
        // daily reward check and later requests read it.
        ChosenCityNo = cityNo;
        RefreshCityInfos(ChosenCityNo);
        troopDetailPage.SetActive(false);
        CheckAttackCityState();
        SetPageVisible(true);
        cityPage.SetActive(true);
        armysPage.SetActive(false);
        recallArmyPage.SetActive(false);
        iconContainer.SetActive(true);
        
        resultAttackWin.SetActive(false);
        resultDefenceWin.SetActive(false);
        buttonRank.SetActive(false);
        if (this.AttackCityState == AttackCityState.Result)
        {
            resultAttackWin.SetActive(CitySummary.Instance.warResult == 1);
            resultDefenceWin.SetActive(CitySummary.Instance.warResult == 2);
            buttonRank.SetActive(true);
        }
        RefreshButtonDeclareWar();

        // The tab flag starts on defence, and the per-gate totals for entries 0 to 4 are marked
        // unknown with -1, so each gate shows ????? until its list is loaded.
        showAttackerTab = false;
        for (int i = 0; i < 5; i++)
        {
            attackerTotalFightForce[i] = -1;
            defencerTotalFightForce[i] = -1;
        }

        if(CitySummary.Instance.HasDailyReward(ChosenCityNo))
        {
            buttonDailyReward.SetActive(true);
        }
        else
        {
            buttonDailyReward.SetActive(false);
        }
        // The recall button is hidden during PreWar and InWar and is otherwise shown only when
        // CitySummary reports nRecall above zero.
        if (this.AttackCityState == AttackCityState.PreWar || this.AttackCityState == AttackCityState.InWar)
        {
            buttonRecallArmy.SetActive(false);
        }
        else
        {
            buttonRecallArmy.SetActive(CitySummary.Instance.nRecall > 0);
        }

        // Gate smoke shows only while the war is on and at least one family has declared.
        if (this.AttackCityState == AttackCityState.InWar && CitySummary.Instance.declareFamilys.Count>0)
        {
            foreach (var gateSmoke in gateSmokes)
            {
                gateSmoke.SetActive(true);
            }
        }
        else
        {
            foreach (var gateSmoke in gateSmokes)
            {
                gateSmoke.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Lighter entry that leaves the world map alone: it shows the city page and loads the atlas,
    /// and AfterLoadAtlasForFamilyUsed then makes the page visible and turns on AttackCityMode.
    /// </summary>
    public void ShowPageForFamilyUsed(int cityNo)
    {
        ChosenCityNo = cityNo;
        RefreshCityInfos(ChosenCityNo);
        troopDetailPage.SetActive(false);
        CheckAttackCityState();
        cityPage.SetActive(true);
        iconContainer.SetActive(true);
        mPageVisible = true;
        DynamicAtlasProvider.Instance.ProvideAtlasForPage(DynamicAtlasEnum.AttackCity, pageGameObject, dynamicSprites, AfterLoadAtlasForFamilyUsed);
    }

    /// <summary>
    /// Counterpart of ShowPageForFamilyUsed: it hides the page and cancels the atlas without
    /// restoring the main, city and world map pages that SetPageVisible(false) restores.
    /// </summary>
    public void ClosePageForFamilyUsed()
    {
        base.SetPageVisible(false);
        DynamicAtlasProvider.Instance.CancelProvideAtlasForPage(DynamicAtlasEnum.AttackCity, pageGameObject);
        GameSystem.AttackCityMode = false;
        mPageVisible = false;
    }

    /// <summary>
    /// In InWar and Result the gate area shows the round progress list; in other phases it shows
    /// the pre-war attacker and defender lists.
    /// </summary>
    public void CheckAttackCityState()
    {
        if (this.AttackCityState == AttackCityState.InWar || this.AttackCityState == AttackCityState.Result)
        {
            attackProgress.SetActive(true);
            preAttackers.SetActive(false);
            preDefencers.SetActive(false);
        }
        else
        {
            attackProgress.SetActive(false);
            preAttackers.SetActive(true);
            preDefencers.SetActive(true);
        }
    }

    /// <summary>
    /// Showing is deferred: mPageVisible records the request and AfterLoadAtlas applies it once
    /// DynamicAtlasProvider has supplied the atlas. Hiding is immediate, returns control to the
    /// main, city and world map pages and turns AttackCityMode off.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        mPageVisible = visible;
        if (visible)
        {
            DynamicAtlasProvider.Instance.ProvideAtlasForPage(
                DynamicAtlasEnum.AttackCity, 
                pageGameObject, 
                dynamicSprites, 
                AfterLoadAtlas);

            // War music plays in every phase except Close.
            if(UISystem.Instance.attackCityUI.AttackCityState!=AttackCityState.Close)
            {
                SoundSystem.Instance.PlayBgmAttackCityWar();
            }
        }
        else
        {
            base.SetPageVisible(false);
            DynamicAtlasProvider.Instance.CancelProvideAtlasForPage(DynamicAtlasEnum.AttackCity, pageGameObject);
            
            base.SetPageVisible(visible, popStackCount, changeVisibleCount);
            UISystem.Instance.mainUI.SetPageVisible(true);
            UISystem.Instance.cityUI.SetPageVisible(true);
            UISystem.Instance.worldMapUI.EnterFromAttackCity();
            GameSystem.AttackCityMode = false;
        }
    }

    /// <summary>
    /// mPageVisible is read again because the page may have been hidden while the atlas loaded;
    /// only a show that is still wanted pops other pages, resets hasGetAtkCityArmys so the layout
    /// is fetched again, and enters AttackCityMode.
    /// </summary>
    private void AfterLoadAtlas()
    {
        base.SetPageVisible(mPageVisible);
        if (mPageVisible)
        {
            hasGetAtkCityArmys = false;
            
            UISystem.PopPage(0);                        //去掉pageStack中所有的id=0的UI
            base.SetPageVisible(mPageVisible);
            GameSystem.AttackCityMode = true;

            // The once-only help tip is recorded as shown before it is displayed, so it appears on
            // the first visit only.
            if (!OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.attackCity))
            {
                OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.attackCity, true);
                UISystem.ShowHelpTipOnceDialog(LocalizationTool.GetText("once_help_tip_attackCity"),
                LocalizationTool.GetText("once_help_title_attackCity"),
                helpTransform);
            }
        }
    }

    private void AfterLoadAtlasForFamilyUsed()
    {
        if (mPageVisible)
        {
            hasGetAtkCityArmys = false;
            base.SetPageVisible(mPageVisible);
            GameSystem.AttackCityMode = true;
        }
    }

    /// <summary>
    /// Each frame while visible, refreshes the countdown and, in InWar or Result with the army page
    /// open, drives the round replay. A round lasts WAR_ROUND_INTERVAL seconds: its row appears
    /// once 1.5 seconds have passed, and when the timer reaches zero the result shows and the next
    /// round begins. The deferred list refresh and wrap run even when the page is hidden.
    /// </summary>
    public void Update()
    {
        if (IsVisible)
        {
            RefreshStateCountDownLabel();
            if (this.AttackCityState == AttackCityState.InWar || this.AttackCityState == AttackCityState.Result)
            {
                if (armysPage.activeSelf)
                {
                    RefreshClouds();
                    if (acProgressDatas.Count > 0)
                    {
                        // Until the gate's first round is due, CheckWarProgressStart is polled
                        // every frame.
                        if (!progressStarted)
                        {
                            CheckWarProgressStart();
                        }
                        else if (acPlayIndex < acProgressDatas.Count)
                        {
                            CheckWarVFX();
                            if (warRoundTimer > 0)
                            {
                                warRoundTimer -= Time.deltaTime;
                                // hasShowRoundItem stops the row from being added twice; with a 15
                                // second round it appears once the timer drops below 13.5.
                                if (!hasShowRoundItem && warRoundTimer < (WAR_ROUND_INTERVAL - 1.5f))
                                {
                                    ShowNextWarProgressItem(acPlayIndex);
                                }
                                if (warRoundTimer <= 0)
                                {
                                    // The timer is set to -1 before ShowNextWarProgressResult,
                                    // which restarts it at 15 if another round remains.
                                    warRoundTimer = -1;
                                    ShowNextWarProgressResult();
                                }
                            }
                            UpdateArmyPos();
                        }
                    }
                }
            }
        }

        if (needRefreshAttackProgressList)
        {
            RefreshAttackProgressList();
            needRefreshAttackProgressList = false;
        }

        if (needWrapContent)
        {
            attackProgressWrapcontent.WrapContent();
            needWrapContent = false;
        }
    }

    private void RefreshClouds()
    {
        float delta = CLOUD_MOVE_SPEED * RealTime.deltaTime;
        clouds.MoveRelative(new Vector3(-delta, 0, 0));
    }

    /// <summary>
    /// A family-owned city shows the owner's icon and a name made of server id, the server_short
    /// text and family name; otherwise the icon is reset with 999999 and the label shows
    /// ownerFamilyName alone.
    /// </summary>
    public void RefreshOwnerInfo()
    {
        if (CitySummary.Instance.ownerFamilyId > 0)
        {
            cityFamilyIconContent.Reset(CitySummary.Instance.icon, CitySummary.Instance.outline,
                CitySummary.Instance.iconStr);
            cityFamilyLabel.text = String.Format("{0}{1} {2}", CitySummary.Instance.ownerServerId,
                                                 TextManager.GetText("server_short"), CitySummary.Instance.ownerFamilyName);
        }
        else
        {
            cityFamilyIconContent.Reset(999999, CitySummary.Instance.outline,
                CitySummary.Instance.iconStr);
            cityFamilyLabel.text = String.Format("{0}", CitySummary.Instance.ownerFamilyName);
        }
    }

    /// <summary>
    /// Besides the name and owner, sets isOurCity from the family's OwnCityList, which chooses the
    /// blue or red glow here and steers many later choices.
    /// </summary>
    public void RefreshCityInfos(int cityNo)
    {
        cityNameLabel.text = TextManager.GetText(String.Format("npc_city_name_{0}", cityNo));
        RefreshOwnerInfo();
        
        if (Player.Family != null && Player.Family.OwnCityList.Contains(cityNo))
        {
            isOurCity = true;
            glowBlue.SetActive(true);
            glowRed.SetActive(false);
        }
        else
        {
            isOurCity = false;
            glowBlue.SetActive(false);
            glowRed.SetActive(true);
        }

        acStateLabel.text = GetACStateStr();
        RefreshFlags();
        UpdatePreAttackCityFightCount();
    }

    /// <summary>
    /// Toggles between the arranging region and the gate info region and titles the page with the
    /// gate name. The saved troop layout is requested only on the first switch after the page
    /// became visible, since hasGetAtkCityArmys stays true until AfterLoadAtlas resets it.
    /// </summary>
    public void ArmyPageSwitchRegionToSendArmy(bool showSendArmy)
    {
        sendArmyRegion.SetActive(showSendArmy);
        armyAndBattleInfoRegion.SetActive(!showSendArmy);
        armyPageTroopsBar.SetActive(!showSendArmy);
        armyPageSendTroopsBar.SetActive(showSendArmy);

        string gateTitle = TextManager.GetText(String.Format("gate_{0}", (int)chosenGateId));

        if (showSendArmy)
        {
            armyPageTitleLabel.text = String.Format(TextManager.GetText("arrange_armys_gate"), gateTitle);
        }
        else
        {
            armyPageTitleLabel.text = gateTitle;
        }

        if(showSendArmy && !hasGetAtkCityArmys)
        {
            // get all army info
            NetworkManager.GetAtkCityArmys(GetAtkCityArmysFinish);
        }
    }

    /// <summary>
    /// Fetches the saved troop layout without touching the table widgets, unlike
    /// GetAtkCityArmysFinish.
    /// </summary>
    public void GetAtkCityArmysInfo()
    {
        NetworkManager.GetAtkCityArmys(HandleAtkCityArmysData);
    }

    /// <summary>
    /// Rebuilds the visible tab's list for the chosen gate. Rows of all three lists go back to the
    /// pool first, then the shown side's total for the gate restarts at 0 and adds each entry's
    /// power; e.g. powers 1200 and 800 give 2000. The count label pairs the row count with that
    /// side's gate limit.
    /// </summary>
    public void GetCityGatePreWarDataFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("GetCityGatePreWarDatafinish --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            RemoveAllAttackCityArmyItems();
            var arr = data["data"] as JsonArray;
            if (arr != null)
            {
                // The side is read from showAttackerTab when the reply arrives, not when the
                // request was made.
                if (showAttackerTab)
                {
                    attackerTotalFightForce[(int)chosenGateId] = 0;
                }
                else
                {
                    defencerTotalFightForce[(int)chosenGateId] = 0;
                }
                foreach (JsonObject item in arr)
                {
                    int boshu = Convert.ToInt32(item["boshu"]);
                    int serverId = Convert.ToInt32(item["serverid"]);
                    int uid = Convert.ToInt32(item["uid"]);
                    int troopId = Convert.ToInt32(item["troopid"]);
                    string nick = item["nick"].ToString();
                    string teamName = item["teamName"].ToString();
                    int power = Convert.ToInt32(item["power"]);
                    int icon = Convert.ToInt32(item["icon"]);
                    long arriveTime = Convert.ToInt64(item["tArrive"]);

                    UIGrid parentUiGrid = preAttackerList;
                    if (!showAttackerTab)
                    {
                        parentUiGrid = preDefencerList;
                    }
                    AttackCityArmyItem armyItem = AddAttackCityArmyItem(parentUiGrid);
                    armyItem.SetSendInfoContent(boshu, serverId, uid, troopId, nick, icon, power, arriveTime, teamName, showAttackerTab);
                    if (showAttackerTab)
                    {
                        attackerTotalFightForce[(int)chosenGateId] += power;
                        attackArmyItems.Add(armyItem.TroopId, armyItem);
                    }
                    else
                    {
                        defencerTotalFightForce[(int)chosenGateId] += power;
                        defenceArmyItems.Add(armyItem.TroopId, armyItem);
                    }
                }
                if (showAttackerTab)
                {
                    preAttackerList.Reposition();
                    preAttackerScrollView.ResetPosition();

                    troopCountLabel.text = String.Format("{0}/{1}", attackArmyItems.Count, Constant.AC_GATE_ATTACK_TROOP_COUNT_MAX);
                }
                else
                {
                    preDefencerList.Reposition();
                    preDefencerScrollView.ResetPosition();

                    troopCountLabel.text = String.Format("{0}/{1}", defenceArmyItems.Count, Constant.AC_GATE_DEFENCE_TROOP_COUNT_MAX);
                }
                RefreshArmyPageFightForce();
            }
        }
    }

    /// <summary>
    /// Builds the recall list: one row per troop, with fight force computed from the troop array
    /// and the first hid above zero found across its soldier entries, or 0 if there is none.
    /// </summary>
    public void RecallListFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("RecallListFinish --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            RemoveAllAttackCityArmyItems();
            var arr = data["data"] as JsonArray;
            if (arr != null)
            {
                foreach (JsonObject item in arr)
                {
                    int heroId = 0;
                    int troopId = Convert.ToInt32(item["troopid"]);
                    var heroSendDateArr = item["troop"] as JsonArray;
                    int fightForce = GameSystem.CalculateArmyFightingForce(GameSystem.ConstructSolderList(heroSendDateArr, ConstructType.AttackCityMoveg), ConstructType.AttackCityMoveg);
                    // The two breaks stop both loops at the first hero id above zero.
                    foreach (JsonObject sItem in heroSendDateArr)
                    {
                        var heroArr = sItem["heros"] as JsonArray;
                        foreach (JsonObject hItem in heroArr)
                        {
                            heroId = Convert.ToInt32(hItem["hid"]);
                            if (heroId > 0)
                            {
                                break;
                            }
                        }
                        if (heroId > 0)
                        {
                            break;
                        }
                    }

                    AttackCityArmyItem armyItem = AddAttackCityArmyItem(recallArmyList);
                    armyItem.SetRecallInfoContent(troopId, heroId, fightForce);
                    recallArmyItems.Add(armyItem.TroopId, armyItem);
                }
                recallArmyList.Reposition();
                recallArmyList.GetComponentInParent<UIScrollView>().ResetPosition();
            }
        }
    }

    /// <summary>
    /// Besides storing the layout, refreshes every ArmyGroupItem, marks the layout as fetched and
    /// recomputes the position labels before laying out the table.
    /// </summary>
    public void GetAtkCityArmysFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("GetAtkCityArmysFinish --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            HandleAtkCityArmysData(data);

            ArmyGroupItem[] armys = preSendArmyList.GetComponentsInChildren<ArmyGroupItem>();
            foreach (ArmyGroupItem army in armys)
            {
                army.UpdateAll();
            }

            hasGetAtkCityArmys = true;
            RefreshArmyBattlePos();
            preSendArmyList.Reposition();
            preSendArmyList.GetComponentInParent<UIScrollView>().ResetPosition();
        }
    }

    /// <summary>
    /// Replaces both the saved selection (attackCityPkSoldiers) and the edited copy (NewPkSoldiers)
    /// with the server's troop array: entries with pos above zero are selected at that position,
    /// and each soldier's prepared hero list is set from the ids in heros.
    /// </summary>
    public void HandleAtkCityArmysData(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("HandleAtkCityArmysData --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            //从selectButton进来时，设置atkCity全局变量为true，保留GameSystem.Soldiers中的数值
            bool oldAttackCityMode = GameSystem.AttackCityMode;
            // AttackCityMode is forced on while the soldier storages are written and restored to
            // its earlier value afterwards, so the caller's mode is unchanged.
            GameSystem.AttackCityMode = true;

            GameSystem.attackCityPkSoldiers.Clear();
            GameSystem.NewPkSoldiers.Clear();
            var troopArr = data["troop"] as JsonArray;
            foreach (JsonObject troopDate in troopArr)
            {
                SoldierId soldierId = (SoldierId)Convert.ToInt32(troopDate["sid"]);
                int pos = Convert.ToInt32(troopDate["pos"]);
                if (pos > 0)
                {   // auto go to the specific battle position
                    // Both dictionaries receive the same pairs, so CheckPKArmyChanged reports no
                    // change right after a load.
                    GameSystem.attackCityPkSoldiers.Add(soldierId, pos);
                    GameSystem.NewPkSoldiers.Add(soldierId, pos);
                    GameSystem.Soldiers[soldierId].AttackCityPreparedSoldierStorage.IsSelected = true;
                }
                GameSystem.Soldiers[soldierId].Level = GameSystem.Soldiers[soldierId].Level;        //取得兵营组等级，更新网络上的兵营等级

                //取得英雄，并将它们放入soldierStorage中
                var heroArr = troopDate["heros"] as JsonArray;
                var heroes = new List<Hero>();
                for (int i = 0; i < heroArr.Count; ++i)
                {
                    heroes.Add(GameSystem.Heros[(HeroId)Convert.ToInt32(heroArr[i])]);
                }
                GameSystem.Soldiers[soldierId].AttackCityPreparedSoldierStorage.SetHerosToList(heroes);
                // Cleared only when the troop array has at least one entry.
                NeedGetArmyInfo = false;
            }

            GameSystem.AttackCityMode = oldAttackCityMode;
        }
    }

    /// <summary>
    /// Opens a gate's army page. In InWar or Result it shows the battlefield and requests the
    /// gate's round data; otherwise it shows the pre-war lists and loads the default tab, attackers
    /// for a foreign city and defenders for our own.
    /// </summary>
    public void ShowArmysPage()
    {
        armyPageTitleLabel.text = TextManager.GetText(String.Format("gate_{0}", chosenGateId));
        armysPage.SetActive(true);
        adjustPosRegion.SetActive(true);
        ArmyPageSwitchRegionToSendArmy(false);

        // Clearing the round list and progressStarted halts Update's replay until
        // GetCityGateInWarDataFinish refills the list.
        acProgressDatas.Clear();
        progressStarted = false;
        attackProgressWrapcontent.SortBasedOnScrollMovement();
        attackProgressScrollView.ResetPosition();

        if (this.AttackCityState == AttackCityState.InWar || this.AttackCityState == AttackCityState.Result)
        {
            battleField.SetActive(true);
            armysPageBlack.SetActive(false);
            cityPage.SetActive(false);
            iconContainer.SetActive(false);
            pageBottom.SetActive(false);
            // The adjust region moves to y -45 for the battlefield layout and to y 39 for the
            // pre-war layout.
            Vector3 localPos = adjustPosRegion.transform.localPosition;
            localPos.y = -45;
            adjustPosRegion.transform.localPosition = localPos;

            NetworkManager.GetCityGateInWarData(isOurCity, ChosenCityNo, (int)chosenGateId, GetCityGateInWarDataFinish);
        }
        else
        {
            battleField.SetActive(false);
            armysPageBlack.SetActive(true);
            pageBottom.SetActive(true);
            Vector3 localPos = adjustPosRegion.transform.localPosition;
            localPos.y = 39;
            adjustPosRegion.transform.localPosition = localPos;

            // The count uses attackArmyItems in both cases until the reply replaces it; only the
            // limit follows isOurCity.
            troopCountLabel.text = String.Format("{0}/{1}", attackArmyItems.Count, isOurCity?
                 Constant.AC_GATE_DEFENCE_TROOP_COUNT_MAX : Constant.AC_GATE_ATTACK_TROOP_COUNT_MAX);
            // -1 means this gate's total is not known since ShowPage, so ????? is shown until the
            // list arrives.
            if (attackerTotalFightForce[(int)chosenGateId] == -1)
            {
                totalAttackFightForceLabel.text = "?????";
            }
            if (defencerTotalFightForce[(int)chosenGateId] == -1)
            {
                totalDefenceFightForceLabel.text = "?????";
            }
            RefreshACArmyItems(!isOurCity);
            AttackerTabPressed(!isOurCity);
        }
    }

    /// <summary>
    /// getAttackData true asks for the attacker list; the request's first argument is its negation,
    /// and the reply fills whichever tab is showing when it arrives.
    /// </summary>
    private void RefreshACArmyItems(bool getAttackData)
    {
        NetworkManager.GetCityGatePreWarData(!getAttackData, ChosenCityNo, (int)chosenGateId, GetCityGatePreWarDataFinish);
    }

    /// <summary>
    /// Rounds elapsed since the siege start: e.g. 47 seconds after tSiegeStart gives 47 / 15 =
    /// 3.13, truncated to 3. Result returns 10000 so that every round counts as already played,
    /// other phases give 0, and a start still in the future is clamped to 0.
    /// </summary>
    public int ComputeAcIndex()
    {
        int index = 0;
        if (this.AttackCityState == AttackCityState.InWar)
        {
            index = (int)((GameSystem.GetCurrentServerTime()-this.AcStartTime) / WAR_ROUND_INTERVAL);
        }
        else if(this.AttackCityState == AttackCityState.Result)
        {
            index = 10000;
        }
        if (index < 0)
        {
            index = 0;
        }

        return index;
    }

    /// <summary>
    /// Resets the gate's replay from the server: it stores the siege start in seconds and in
    /// milliseconds, computes the round reached, copies every round into acProgressDatas, seeds the
    /// running totals and returns both armies to their start points. The prompt is cleared when
    /// rounds exist; otherwise it explains why nothing fights, checking the inner city first, then
    /// a missing attacker, then a missing defender.
    /// </summary>
    public void GetCityGateInWarDataFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("GetCityGateInWarDataFinish --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            RecycleAllAttackCityProgressItems();
            // tSiegeStart is in milliseconds; dividing by 1000d puts it on the scale
            // ComputeAcIndex subtracts it from.
            AcStartTime = Convert.ToInt64(data["tSiegeStart"]) / 1000d;
            SetACStartTimeDateTime(Convert.ToInt64(data["tSiegeStart"]));
            acPlayIndex = ComputeAcIndex();
            UnityEngine.Debug.Log("acPlayIndex: "+acPlayIndex);
            acProgressDatas.Clear();
            showedACProgressDatas.Clear();
            var arr = data["data"] as JsonArray;
            foreach (JsonObject item in arr)
            {
                AttackCityProgressData acProgressData = new AttackCityProgressData();
                acProgressData.roundId = Convert.ToInt32(item["round"]);
                acProgressData.pkLogId = Convert.ToInt32(item["pkLogid"]);
                acProgressData.attackerName = item["atkNick"].ToString();
                acProgressData.defencerName = item["defNick"].ToString();
                acProgressData.atkPower = Convert.ToInt32(item["atkPower"]);
                acProgressData.defPower = Convert.ToInt32(item["defPower"]);
                acProgressData.atkDeadCount = Convert.ToInt32(item["atkDead"]);
                acProgressData.defDeadCount = Convert.ToInt32(item["defDead"]);
                acProgressData.atkIsWin = Convert.ToInt32(item["atkIsWin"]) == 1;
                acProgressDatas.Add(acProgressData);
            }

            acProgressTotalAtkPower = Convert.ToInt32(data["atkPowerTotal"]);
            acProgressTotalDefPower = Convert.ToInt32(data["defPowerTotal"]);
            totalDefenceFightForceLabel.text = acProgressTotalDefPower.ToString();
            totalAttackFightForceLabel.text = acProgressTotalAtkPower.ToString();
            RefreshProgressFightForce(acPlayIndex);

            defenceArmyPos.x = ARMY_INIT_POS_X;
            defenceArmy.transform.localPosition = defenceArmyPos;
            attackArmyPos.x = -ARMY_INIT_POS_X;
            attackArmy.transform.localPosition = attackArmyPos;
            ResetWarVFX();

            // hint text for the battle field
            if(acProgressDatas.Count > 0)
            {
                battleFieldPrompt.text = string.Empty;
            }
            else if(chosenGateId == GateId.InnerCity)
            {
                if (CitySummary.Instance.warResult == 1)
                {
                    battleFieldPrompt.text = TextManager.GetText("ac_no_defencer_inner_city");
                }
                else
                {
                    battleFieldPrompt.text = TextManager.GetText("ac_no_attacker_inner_city");
                }
            }
            else if(acProgressTotalAtkPower <= 0)
            {
                battleFieldPrompt.text = TextManager.GetText("ac_no_attacker_gate");
            }
            else if(acProgressTotalDefPower <= 0)
            {
                battleFieldPrompt.text = TextManager.GetText("ac_no_defencer_gate");
            }

            // The city logs are brought up to the siege round index computed above, before
            // rebasing.
            CitySummary.Instance.RefreshLogs(acPlayIndex);
        }
    }

    /// <summary>
    /// Called each frame until the gate's first round is due. A roundId counts siege rounds on the
    /// same clock as acPlayIndex, so first roundId minus one is compared with the index, and once
    /// it is reached the index is rebased onto this gate's list. E.g. first roundId 4 and index 5
    /// give 5 - 3 = 2: rows 0 and 1 show as history and row 2 plays. In Result the index stays past
    /// the list, so every row shows as history and only the final prompt is set.
    /// </summary>
    private void CheckWarProgressStart()
    {
        if (acProgressDatas[0].roundId - 1 > acPlayIndex)    //本回合还没轮到
        {
            if (chosenGateId == GateId.InnerCity)
            {
                battleFieldPrompt.text = TextManager.GetText("ac_inner_city_not_battle");
            }
        }
        else     //本回合轮到你
        {
            acPlayIndex -= acProgressDatas[0].roundId - 1;
            progressStarted = true;
            defenceArmy.SetActive(true);
            attackArmy.SetActive(true);
            warRoundTimer = WAR_ROUND_INTERVAL;
            isFirstBattle = true;

            if (this.AttackCityState == AttackCityState.InWar || this.AttackCityState == AttackCityState.Result)
            {
                ShowHistoryWarProgressArmy();

                if (acPlayIndex < acProgressDatas.Count)
                {
                    // begin this round
                    ShowNextWarProgressArmy();
                }
                
                else
                {
                    RefreshBattleFieldPrompt();
                }
            }
        }
    }

    /// <summary>
    /// Sets the closing prompt from the gate's last round: when that is the siege's last round
    /// (totalPKRound) the overall warResult decides, otherwise that round's atkIsWin says whether
    /// the gate fell or held; the inner city has its own texts in each case.
    /// </summary>
    private void RefreshBattleFieldPrompt()
    {
        if(acProgressDatas[acProgressDatas.Count - 1].roundId == CitySummary.Instance.totalPKRound)
        {
            if (CitySummary.Instance.warResult == 1)     //进攻方赢，防守方全删完了
            {
                if (chosenGateId == GateId.InnerCity)
                {
                    battleFieldPrompt.text = TextManager.GetText("ac_all_defencer_dead");
                }
                else
                {
                    battleFieldPrompt.text = TextManager.GetText("ac_gate_retreat_both");
                }
            }
            else     //防守方赢
            {
                if (chosenGateId == GateId.InnerCity)
                {
                    battleFieldPrompt.text = TextManager.GetText("ac_all_attacker_dead");
                }
                else
                {
                    battleFieldPrompt.text = TextManager.GetText("ac_gate_stand");
                }
            }
        }
        else if(acProgressDatas[acProgressDatas.Count - 1].atkIsWin)     //本关攻破
        {
            if(chosenGateId == GateId.InnerCity)
            {
                battleFieldPrompt.text = TextManager.GetText("ac_all_defencer_dead");
            }
            else
            {
                battleFieldPrompt.text = TextManager.GetText("ac_gate_lose");
            }
        }
        else
        {
            if (chosenGateId == GateId.InnerCity)
            {
                battleFieldPrompt.text = TextManager.GetText("ac_all_attacker_dead");
            }
            else
            {
                battleFieldPrompt.text = TextManager.GetText("ac_gate_stand");
            }
        }
    }

    /// <summary>
    /// Ends the current round: marks it to show its result, refreshes every visible row, takes the
    /// loser's power off the totals and advances. If rounds remain the timer restarts and the next
    /// pair is set up; after the last one the losing army is hidden, or both when the final round
    /// was the siege's last, and the effects stop.
    /// </summary>
    public void ShowNextWarProgressResult()
    {
        if (acPlayIndex < acProgressDatas.Count)
        {
            acProgressDatas[acPlayIndex].needShowResult = true;
            for (int i = 0; i < usedAttackProgressItemList.Count; i++)
            {
                usedAttackProgressItemList[i].ShowResult();
            }
            RefreshProgressFightForce(acPlayIndex);
            // Logs are refreshed up to this round's zero-based siege round, roundId - 1.
            CitySummary.Instance.RefreshLogs(acProgressDatas[acPlayIndex].roundId - 1);
            acPlayIndex++;
            if (acPlayIndex < acProgressDatas.Count)
            {
                warRoundTimer = WAR_ROUND_INTERVAL;
                // go to next round
                ShowNextWarProgressArmy();
            }
            else
            {
                bool winDeleted = acProgressDatas[acProgressDatas.Count - 1].roundId ==
                    CitySummary.Instance.totalPKRound;
                if (winDeleted)
                {
                    defenceArmy.SetActive(false);
                    attackArmy.SetActive(false);
                }
                else
                {
                    bool atkIsWin = acProgressDatas[acPlayIndex - 1].atkIsWin;
                    if (atkIsWin)
                    {
                        defenceArmy.SetActive(false);
                    }
                    else
                    {
                        attackArmy.SetActive(false);
                    }
                }
                ResetWarVFX();
                RefreshBattleFieldPrompt();
            }
        }
    }

    /// <summary>
    /// The first round of a replay places both sides with random soldier types from
    /// RandomTool.IntRange; later rounds reset only the side that lost the previous round, since
    /// InitArmy's flag is that round's atkIsWin, so an attacker win brings in a new defender from
    /// +450.
    /// </summary>
    private void ShowNextWarProgressArmy()
    {
        if (acPlayIndex < acProgressDatas.Count)
        {
            if (isFirstBattle)
            {
                isFirstBattle = false;
                SoldierId randomSoldierId = (SoldierId)GOLib.Tool.RandomTool.IntRange(2001, 2005);
                InitArmy(true, randomSoldierId);
                randomSoldierId = (SoldierId)GOLib.Tool.RandomTool.IntRange(2001, 2005);
                InitArmy(false, randomSoldierId);
            }
            else
            {
                bool atkIsWin = acProgressDatas[acPlayIndex - 1].atkIsWin;
                SoldierId randomSoldierId = (SoldierId)GOLib.Tool.RandomTool.IntRange(2001, 2005);
                InitArmy(atkIsWin, randomSoldierId);
            }
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_battle1_2);
            // The second battle sound follows one second later through PlayBattleSoundDelay.
            GOLib.Tool.CoroutineTool.DoCoroutine(PlayBattleSoundDelay(), null);
			hasShowRoundItem = false;
        }
    }

    /// <summary>
    /// Skips the delayed sound if the page was hidden during the wait.
    /// </summary>
    private IEnumerator PlayBattleSoundDelay()
    {
        yield return new WaitForSeconds(1.0f);
        if (IsVisible)
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_battle1_3);
        }
    }

    /// <summary>
    /// Adds rows for rounds finished before the replay reached this gate, each showing its result
    /// at once.
    /// </summary>
    private void ShowHistoryWarProgressArmy()
    {
        attackProgressWrapcontent.SortBasedOnScrollMovement();
        attackProgressScrollView.ResetPosition();

        for (int i = 0; i < acPlayIndex; i++)
        {
            // The bound check matters in Result, where acPlayIndex can far exceed the number of
            // rounds.
            if (i < acProgressDatas.Count)
            {
                ShowNextWarProgressItem(i, true);
            }
        }
    }

    /// <summary>
    /// Appends a round to the shown list and lays the rows out again. A history row also takes the
    /// loser's power off the totals; a live row, once more than nine are shown, springs the scroll
    /// view to y = -15 + (count - 9) * itemSize, e.g. the 11th row with itemSize 40 targets 65.
    /// </summary>
    private void ShowNextWarProgressItem(int index, bool showResult=false)
    {
        AttackCityProgressData data = acProgressDatas[index];
        data.needShowResult = showResult;
        showedACProgressDatas.Add(data);
        if (showResult)
        {
            RefreshProgressFightForce(index);
        }
        else
        {
            if (showedACProgressDatas.Count > 9)
            {
                SpringPanel.Begin(attackProgressScrollView.gameObject, new Vector3(0, -15 + (showedACProgressDatas.Count - 9) * attackProgressWrapcontent.itemSize, 0), 13);
                needWrapContent = true;
            }
        }
        hasShowRoundItem = true;
        RefreshAttackProgressList();
    }

    /// <summary>
    /// Keeps the number of row objects equal to the shown count capped at 11, adding or recycling
    /// the difference; e.g. 14 shown rounds with 9 rows in use adds 2. Wrap indices run from
    /// -(count - 1) to 0, so realIndex -k shows the k-th shown round.
    /// </summary>
    private void RefreshAttackProgressList()
    {
        int showedCount = Max_AttackProgress_Count < showedACProgressDatas.Count ? Max_AttackProgress_Count : showedACProgressDatas.Count;
        int countDis = showedCount - usedAttackProgressItemList.Count;
        if (countDis >= 0)
        {
            for (int i = 0; i < countDis; i++)
            {
                AddAttackProgressItem();
            }
        }
        else
        {
            for (int i = 0; i < -countDis; i++)
            {
                RecycleAttackProgressItem();
            }
        }

        attackProgressWrapcontent.minIndex = -(showedACProgressDatas.Count - 1);
        attackProgressWrapcontent.maxIndex = 0;
        attackProgressWrapcontent.SortBaseOnScrollMovementAppropriately();
    }

    /// <summary>
    /// Takes a pooled row if one is queued and moves it under the list, otherwise instantiates one;
    /// both paths record it as in use.
    /// </summary>
    private void AddAttackProgressItem()
    {
        AttackCityProgressItem item = null;
        if (recycledAttackProgressItemQueue.Count > 0)
        {
            item = recycledAttackProgressItemQueue.Dequeue();
            item.transform.parent = attackProgressList.transform;
            usedAttackProgressItemList.Add(item);
        }
        else
        {
            GameObject go;
            go = NGUITools.AddChild(attackProgressList.gameObject, attackCityProgressItemPrefab);
            item = go.GetComponent<AttackCityProgressItem>();
            usedAttackProgressItemList.Add(item);
        }
    }

    /// <summary>
    /// Returns the oldest in-use row, at index 0, to the pool and parks it under recycle.
    /// </summary>
    private void RecycleAttackProgressItem()
    {
        if (usedAttackProgressItemList.Count > 0)
        {
            AttackCityProgressItem item = usedAttackProgressItemList[0];
            item.transform.parent = recycle;
            usedAttackProgressItemList.Remove(item);
            recycledAttackProgressItemQueue.Enqueue(item);
        }
    }

    /// <summary>
    /// Negates realIndex to index showedACProgressDatas and ignores indices outside it; bounds are
    /// invalidated so the scroll view measures the refilled row.
    /// </summary>
    private void InitializeAttackProgressItem(GameObject itemObj, int wrapIndex, int realIndex)
    {
        if (-realIndex >= 0 && -realIndex < this.showedACProgressDatas.Count)
        {
            AttackCityProgressItem item = itemObj.GetComponent<AttackCityProgressItem>();
            item.Reset(showedACProgressDatas[-realIndex]);
            attackProgressScrollView.InvalidateBounds();
        }
    }

    /// <summary>
    /// The inner city always shows ?????. For other gates, a round the attacker won subtracts
    /// defPower from the defence total and any other round subtracts atkPower from the attack
    /// total, never going below 0: e.g. defence 800 after a win with defPower 300 shows 500, and
    /// with defPower 900 shows 0.
    /// </summary>
    private void RefreshProgressFightForce(int index)
    {
        if(chosenGateId == GateId.InnerCity)
        {
            totalAttackFightForceLabel.text = "?????";
            totalDefenceFightForceLabel.text = "?????";
        }
        else if (index < acProgressDatas.Count)
        {
            if (acProgressDatas[index].atkIsWin)
            {
                acProgressTotalDefPower -= acProgressDatas[index].defPower;
                if (acProgressTotalDefPower < 0)
                {
                    acProgressTotalDefPower = 0;
                }
                totalDefenceFightForceLabel.text = acProgressTotalDefPower.ToString();
            }
            else
            {
                acProgressTotalAtkPower -= acProgressDatas[index].atkPower;
                if (acProgressTotalAtkPower < 0)
                {
                    acProgressTotalAtkPower = 0;
                }
                totalAttackFightForceLabel.text = acProgressTotalAtkPower.ToString();
            }
        }
    }

    // named convention: OnClick, when button is put to use and
    // need sound and visual feedback
    public void ButtonHeroGroupOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.heroGroupUI.EnterMeFromAttackCityPage();
    }

    /// <summary>
    /// The gate id comes from the clicked object's Tag intValue. Before the war, a foreign city's
    /// inner city is refused with a dialog; every other choice opens the army page.
    /// </summary>
    public void CityGateOnClick(GameObject obj)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        chosenGateId = (GateId)obj.GetComponent<Tag>().intValue;

        if (this.AttackCityState != AttackCityState.InWar && 
            this.AttackCityState != AttackCityState.Result &&
            chosenGateId == GateId.InnerCity &&
            (!this.isOurCity))
        {
            UISystem.ShowDialog(TextManager.GetText("ac_only_attack_gate"),
                                String.Empty,
                                ConfirmStyle.Yes, XiaoChanStyle.normal, null, null);
        }
        else
        {
            ShowArmysPage();
        }
    }

    /// <summary>
    /// Requires the city to be in Player.OpendACCityId and the player to hold the declareWar family
    /// permission before asking for confirmation; DeclareConfirmCallback then sends the request.
    /// </summary>
    public void DeclareWarOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_battle1_1);
        if (Player.OpendACCityId.Contains(ChosenCityNo))
        {
            if (UISystem.Instance.familyUI.CheckHasPermission(FamilyPermission.declareWar))
                UISystem.ShowDialog(String.Format(TextManager.GetText("ac_confirm_declare"),
                                cityNameLabel.text),
                                String.Empty,
                                ConfirmStyle.YesNo, XiaoChanStyle.normal, DeclareConfirmCallback, null);
            else
            {
                UISystem.ShowDialog(TextManager.GetText("only_family_owner_can_declare"), String.Empty,
                                ConfirmStyle.Yes, XiaoChanStyle.normal);
            }
        }
        else
        {
            UISystem.ShowDialog(TextManager.GetText("ac_this_city_not_open_ac"), String.Empty,
                                ConfirmStyle.Yes, XiaoChanStyle.normal, null, null);
        }
    }

    private void DeclareConfirmCallback(bool result)
    {
        if (result)
        {
            NetworkManager.AcDeclareWar(ChosenCityNo, isOurCity, AcDeclareWarFinish);
        }
    }

    /// <summary>
    /// On success the player's family is appended to CitySummary.declareFamilys locally, the labels
    /// are rebuilt, DeclareWarCityId records this city and the declare button is hidden.
    /// </summary>
    public void AcDeclareWarFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("AcDeclareWarFinish --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            DeclareWarFamily newDeclareFamily = new DeclareWarFamily();
            newDeclareFamily.serverId = Player.ServerId;
            newDeclareFamily.familyId = Player.FamilyId;
            if (Player.Family != null)
            {
                newDeclareFamily.familyName = Player.Family.Name;
            }
            CitySummary.Instance.declareFamilys.Add(newDeclareFamily);
            RefreshDeclareWarFamilys();

            if (Player.Family != null)
            {
                Player.Family.DeclareWarCityId = ChosenCityNo;
            }

            buttonDeclareWar.SetActive(false);
            UISystem.ShowDialog(String.Format(TextManager.GetText("ac_declare_war_success"), cityNameLabel.text), 
                String.Empty,
                ConfirmStyle.Yes, XiaoChanStyle.normal, null, null);
        }
    }

    /// <summary>
    /// Shown only in DeclareAndSendArmy for a player with declareWar permission whose family has
    /// not declared on any city and does not own this one; with permission but no family the button
    /// stays shown.
    /// </summary>
    private void RefreshButtonDeclareWar()
    {
        if (this.AttackCityState == AttackCityState.DeclareAndSendArmy)
        {
            if (UISystem.Instance.familyUI.CheckHasPermission(FamilyPermission.declareWar))
            {
                buttonDeclareWar.SetActive(true);
                if (Player.Family != null)
                {
                    if (Player.Family.DeclareWarCityId != 0 || Player.Family.OwnCityList.Contains(ChosenCityNo))
                    {
                        buttonDeclareWar.SetActive(false);
                    }
                }
            }
            else
            {
                buttonDeclareWar.SetActive(false);
            }
        }
        else
        {
            buttonDeclareWar.SetActive(false);
        }
    }

    /// <summary>
    /// Splits the declaring families across two labels by alternating index: with A, B and C, label
    /// 1 gets A and C and label 2 gets B, each line reading server id, the server_short text and
    /// the family name. With none, label 1 shows no_declare_war_family.
    /// </summary>
    public void RefreshDeclareWarFamilys()
    {
        string familysText1 = String.Empty;
        string familysText2 = String.Empty;
        int index = 0;
        foreach (var declareFamily in CitySummary.Instance.declareFamilys)
        {
            if (index % 2 == 0)
            {
                familysText1 = String.Format("{0}{1}\n", familysText1,
                                            String.Format("{0}{1} {2}", declareFamily.serverId,
                                                          TextManager.GetText("server_short"), declareFamily.familyName));
            }
            else
            {
                familysText2 = String.Format("{0}{1}\n", familysText2,
                                            String.Format("{0}{1} {2}", declareFamily.serverId,
                                                          TextManager.GetText("server_short"), declareFamily.familyName));
            }
            index++;
        }
        
        if (index > 0)
        {
            declareWarFamilysLabel1.text = familysText1;
            declareWarFamilysLabel2.text = familysText2;
        }
        else
        {
            declareWarFamilysLabel1.text = TextManager.GetText("no_declare_war_family");
            declareWarFamilysLabel2.text = String.Empty;
        }
        
        declareWarFamilysScrollView.contentPivot = UIWidget.Pivot.Top;
        declareWarFamilysScrollView.ResetPosition();
    }

    /// <summary>
    /// Pops pages down to this one, parks the gate flags and hides the page, which hands control
    /// back to the main, city and world map pages.
    /// </summary>
    public void CloseOnClick(GameObject obj)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.PopPageStopAt(this);
        ResetFlags();
        SetPageVisible(false);
    }

    public void HelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_attack_city"),
            LocalizationTool.GetText("help_title_attack_city"));
    }

    /// <summary>
    /// Only flips the tab visuals, the shown list and showAttackerTab; loading the list is up to
    /// the caller.
    /// </summary>
    public void AttackerTabPressed(bool attackPressed)
    {
        attackTab.Press = attackPressed;
        defenceTab.Press = !attackPressed;
        showAttackerTab = attackPressed;
        preAttackers.SetActive(attackPressed);
        preDefencers.SetActive(!attackPressed);
    }

    /// <summary>
    /// Ignored in InWar and Result. A refetch is sent only when switching from the defence tab, and
    /// the count label is written at once from the rows currently held.
    /// </summary>
    public void AttackerTabOnClick(GameObject obj)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowAdjustArmyPosSaveDialog(false);
        bool isInWarMode = (this.AttackCityState == AttackCityState.InWar || 
            this.AttackCityState == AttackCityState.Result);
        if (!isInWarMode)
        {
            if (!showAttackerTab)
            {
                RefreshACArmyItems(true);
            }
            AttackerTabPressed(true);
            RefreshArmyPageFightForce();
            troopCountLabel.text = String.Format("{0}/{1}", attackArmyItems.Count, Constant.AC_GATE_ATTACK_TROOP_COUNT_MAX);
        }
    }

    /// <summary>
    /// Defenders can be viewed only for our own city; a foreign city gets a dialog instead.
    /// </summary>
    public void DefencerTabOnClick(GameObject obj)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowAdjustArmyPosSaveDialog(false);
        bool isInWarMode = (this.AttackCityState == AttackCityState.InWar || 
            this.AttackCityState == AttackCityState.Result);
        if (!isInWarMode)
        {
            if (isOurCity)
            {
                if (showAttackerTab)
                {
                    RefreshACArmyItems(false);
                }
                AttackerTabPressed(false);
                RefreshArmyPageFightForce();
                troopCountLabel.text = String.Format("{0}/{1}", defenceArmyItems.Count, Constant.AC_GATE_DEFENCE_TROOP_COUNT_MAX);
            }
            else
            {
                UISystem.ShowDialog(TextManager.GetText("only_own_family_can_see"), String.Empty,
                                ConfirmStyle.Yes, XiaoChanStyle.normal, null, null);
            }
        }
    }

    /// <summary>
    /// Gate ids at or below zero show ????? on both sides. Otherwise a loaded attacker total is
    /// written, and the defender total is written only for our own city, with foreign cities always
    /// showing ?????.
    /// </summary>
    private void RefreshArmyPageFightForce()
    {
        if ((int)chosenGateId > 0)
        {
            if (attackerTotalFightForce[(int)chosenGateId] != -1)
            {
                totalAttackFightForceLabel.text = attackerTotalFightForce[(int)chosenGateId].ToString();
            }
            if (isOurCity)
            {
                if (defencerTotalFightForce[(int)chosenGateId] != -1)
                {
                    totalDefenceFightForceLabel.text = defencerTotalFightForce[(int)chosenGateId].ToString();
                }
            }
            else
            {
                totalDefenceFightForceLabel.text = "?????";
            }
        }
        else
        {
            totalAttackFightForceLabel.text = "?????";
            totalDefenceFightForceLabel.text = "?????";
        }
    }

    /// <summary>
    /// Arranging troops requires a family; without one a dialog explains it.
    /// </summary>
    public void ArmysPageArrangeTroopsButtonOnClick(GameObject obj)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Player.Family != null)
        {
            ArmyPageSwitchRegionToSendArmy(true);
        }
        else
        {
            UISystem.ShowDialog(TextManager.GetText("ac_no_family_no_attack"), string.Empty,
                                ConfirmStyle.Yes, XiaoChanStyle.normal, null, null);
        }
    }

    public void RecallArmyPageRecallButtonOnClick(GameObject obj)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        NetworkManager.AcRecallTroop(ChosenCityNo, AcRecallTroopFinish);
    }

    /// <summary>
    /// After a recall, each returned soldier count (num) is added back to its population and each
    /// returned hero leaves MyAttackCityStorage; the rows go back to the pool and the recall page
    /// and button are hidden.
    /// </summary>
    private void AcRecallTroopFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("AcRecallTroopFinish --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            JsonArray armyArray = data["armys"] as JsonArray;
            foreach (JsonObject item in armyArray)
            {
                GameSystem.Soldiers[(SoldierId)Convert.ToInt32(item["sid"])].PopulationCount += 
                    Convert.ToInt32(item["num"]);
            }
            JsonArray heroArray = data["heros"] as JsonArray;
            for (int i = 0; i < heroArray.Count; ++i)
            {
                GameSystem.MyAttackCityStorage.RemoveHero(GameSystem.Heros[(HeroId)Convert.ToInt32(heroArray[i])]);
            }
            RemoveAllAttackCityArmyItems();
            troopDetailPage.SetActive(false);
            ShowRecallArmyPage(false);
            buttonRecallArmy.SetActive(false);
            UISystem.ShowDialog(TextManager.GetText("ac_troop_recalled"), string.Empty,
                                ConfirmStyle.Yes, XiaoChanStyle.normal, null, null);
        }
    }

    /// <summary>
    /// Checks in order that the player has a family, that CheckHasArmy(true) passes, that the
    /// family declared on this city or owns it, and that a non-owner is not sending to the inner
    /// city; only then is the confirmation shown.
    /// </summary>
    public void ArmysPageSendTroopsButtonOnClick(GameObject obj)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Player.Family == null)
        {
            UISystem.ShowDialog(TextManager.GetText("ac_no_family_no_attack"), string.Empty,
                                ConfirmStyle.Yes, XiaoChanStyle.normal, null, null);
        }
        else if (GameSystem.Instance.CheckHasArmy(true))
        {
            bool ownCity = false;
            if (Player.Family.OwnCityList.Contains(ChosenCityNo))
            {
                ownCity = true;
            }
            if (Player.Family.DeclareWarCityId == ChosenCityNo || ownCity)
            {
                if (chosenGateId == GateId.InnerCity && !ownCity)
                {
                    UISystem.ShowDialog(TextManager.GetText("ac_only_attack_gate"),
                                        String.Empty,
                                        ConfirmStyle.Yes, XiaoChanStyle.normal, null, null);
                }
                else
                {
                    UISystem.ShowDialog(TextManager.GetText("attack_city_send_army_prompt"), string.Empty,
                                        ConfirmStyle.YesNo, XiaoChanStyle.normal, SendTroopsConfirmCallback, null);
                }
            }
            else
            {
                UISystem.ShowDialog(TextManager.GetText("ac_no_declare_no_attack"), string.Empty,
                                ConfirmStyle.Yes, XiaoChanStyle.normal, null, null);
            }
        }
    }

    /// <summary>
    /// The first attempt sends 0 march tokens; the reply may ask for more through
    /// ACSendTroopFinish's 501 branch.
    /// </summary>
    public void SendTroopsConfirmCallback(bool result)
    {
        if (result)
        {
            NetworkManager.ACSendTroop(ChosenCityNo, (int)chosenGateId, isOurCity, 
                myPreSendTroopFightForce, 0, ACSendTroopFinish);
        }
    }

    /// <summary>
    /// On success, each soldier in NewPkSoldiers has its prepared count taken from its total
    /// population and its prepared heroes cleared, the heroes listed in acTroop are added to
    /// MyAttackCityStorage, and the token count is set from userMarchToken.
    /// </summary>
    private void ACSendTroopFinish(JsonObject data, JsonObject msg)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("ACSendTroopFinish --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            foreach (KeyValuePair<SoldierId, int> item in GameSystem.NewPkSoldiers)
            {
                GameSystem.Soldiers[item.Key].PopulationCount -=
                    GameSystem.Soldiers[item.Key].AttackCityPreparedSoldierStorage.PopulationCount;
                GameSystem.Soldiers[item.Key].AttackCityPreparedSoldierStorage.SetHerosToList(new List<Hero>());
            }
            JsonArray heroArray = data["acTroop"] as JsonArray;
            for (int i = 0; i < heroArray.Count; ++i)
            {
                JsonObject heroData = heroArray[i] as JsonObject;
                JsonArray heroes = heroData["heros"] as JsonArray;
                for (int j = 0; j < heroes.Count; ++j)
                {
                    JsonObject heroJson = heroes[j] as JsonObject;
                    GameSystem.MyAttackCityStorage.AddHero(
                    GameSystem.Heros[(HeroId)Convert.ToInt32(heroJson["hid"])]);
                }
            }
            GameSystem.Props[PropId.MovingAccelerationProp].PropCount = Convert.ToInt32(data["userMarchToken"]);

            UpdateTotalFightingPower();
            UISystem.ShowDialog(TextManager.GetText("send_troop_success"), string.Empty,
                                ConfirmStyle.Yes, XiaoChanStyle.normal, AfterSendTroopConfirmCallback, null);
        }
        else if(501 == code)
        {
            //行军令不足：501 获取花费需要的令并询问
            long tNeedMore = Convert.ToInt32(data["tNeedMore"]);
            PropData prop = DataManager.GetPropData(1006);
            // Tokens needed are the whole quotient of tNeedMore by Value * 1000, plus one: e.g.
            // tNeedMore 5000 with Value 3 gives 1 + 1 = 2, and 6000 gives 3.
            needMarchTokenCount = (int)(tNeedMore / (prop.Value*1000) + 1);
            // A retry is offered only when the player holds enough tokens; otherwise the dialog
            // reports the count needed and the stored count is reset.
            if (needMarchTokenCount <= GameSystem.Props[PropId.MovingAccelerationProp].PropCount )
            {
                UISystem.ShowDialog(string.Format(TextManager.GetText("ac_need_march_token"), needMarchTokenCount), 
                                    string.Empty,
                                    ConfirmStyle.YesNo, XiaoChanStyle.normal, ConfirmCallbackNeedMarchToken, null);
            }
            else
            {
                UISystem.ShowDialog(string.Format(TextManager.GetText("ac_march_token_not_enough"), needMarchTokenCount), 
                                    string.Empty,
                                    ConfirmStyle.Yes, XiaoChanStyle.normal, null, null);
                needMarchTokenCount = 0;
            }
        }
    }

    /// <summary>
    /// Resends with the stored token count and resets it to 0 right away; the reply returns to
    /// ACSendTroopFinish.
    /// </summary>
    private void ConfirmCallbackNeedMarchToken(bool result)
    {
        if (result)
        {
            NetworkManager.ACSendTroop(ChosenCityNo, (int)chosenGateId, isOurCity, myPreSendTroopFightForce,
                needMarchTokenCount, ACSendTroopFinish);
            needMarchTokenCount = 0;
        }
    }

    /// <summary>
    /// Runs whatever the dialog result, and flags the send region's close so that it reloads the
    /// default tab.
    /// </summary>
    private void AfterSendTroopConfirmCallback(bool result)
    {
        isAfterSendToCloseSendRegion = true;
        ArmysPageCloseOnClick(null);
    }

    /// <summary>
    /// Two-step back. From the send region it drops unsaved edits if the save dialog was open,
    /// returns to the gate lists, reloads one of them and refreshes the city summary; from the gate
    /// lists it returns to the city page.
    /// </summary>
    public void ArmysPageCloseOnClick(GameObject obj)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (sendArmyRegion.activeSelf)
        {
            if(UISystem.Instance.saveDialog.IsVisible)
            {
                UISystem.Instance.saveDialog.Show(false);
                CancelSaveDialog();
            }
            ArmyPageSwitchRegionToSendArmy(false);
            if(isAfterSendToCloseSendRegion)
            {
                isAfterSendToCloseSendRegion = false;
                RefreshACArmyItems(!isOurCity);
                AttackerTabPressed(!isOurCity);
            }
            else
            {
                RefreshACArmyItems(showAttackerTab);
            }
            if (Player.Family != null)
            {
                NetworkManager.GetCitySummery(ChosenCityNo, Player.Family.OwnCityList.Contains(ChosenCityNo), CitySummary.GetCitySummeryFinish);
            }
        }
        else
        {
            cityPage.SetActive(true);
            iconContainer.SetActive(true);
            armysPage.SetActive(false);
            pageBottom.SetActive(false);

            armyPageTroopsBar.SetActive(false);
            armyPageSendTroopsBar.SetActive(false);

            ShowAdjustArmyPosSaveDialog(false);
            ResetWarVFX();
        }
    }

    public void ArmysPageHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (sendArmyRegion.activeSelf)
        {
            UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_ac_set_armys"),
                                   LocalizationTool.GetText("help_title_ac_set_armys"));
        }
        else
        {
            UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_ac_gate_armys"),
                                       LocalizationTool.GetText("help_title_ac_gate_armys"));
        }
    }

    public void RecallArmysPageCloseOnClick(GameObject obj)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowRecallArmyPage(false);
    }

    public void RecallArmysPageHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_recall"),
                                   LocalizationTool.GetText("help_title_recall"));
    }

    /// <summary>
    /// Adds one ArmyGroupItem for each soldier type that has an entry in soldierUnlockTable at or
    /// below the current city level, then listens for level changes to add newly unlocked types.
    /// </summary>
    public void InitSendArmyInfo()
    {
        armyGroupItemPrefab = Resources.Load("Prefab/ArmyGroupItem") as GameObject;

        foreach (KeyValuePair<SoldierId, Soldier> soldierInfo in GameSystem.Soldiers)
        {
            if (!GameSystem.soldierUnlockTable.ContainsKey(soldierInfo.Key) ||
                GameSystem.soldierUnlockTable[soldierInfo.Key] > City.CityLevel)
            {
                continue;
            }
            AddArmyGroupItemToTable(preSendArmyList.gameObject, soldierInfo.Value);
        }

        preSendArmyList.Reposition();

        UpdateTotalFightingPower();
        City.Instance.Event_LevelChanged += CityLevelChanged;
    }

    /// <summary>
    /// Names the row with the soldier id in front, links it into the soldier's prepared storage so
    /// other methods can reach it, and recomputes the total power whenever that storage's power,
    /// selection or heroes change.
    /// </summary>
    public ArmyGroupItem AddArmyGroupItemToTable(GameObject parentObj, Soldier whichSoldier)
    {
        GameObject armyGroupItem = NGUITools.AddChild(parentObj, armyGroupItemPrefab);
        armyGroupItem.name = Convert.ToInt32(whichSoldier.Id).ToString() + "_" + armyGroupItem.name;
        ArmyGroupItem armyGroupItemData =
            armyGroupItem.GetComponent<ArmyGroupItem>();
        armyGroupItemData.Reset(whichSoldier, 1);
        whichSoldier.AttackCityPreparedSoldierStorage.ArmyGroupItem = armyGroupItemData;
        armyGroupItemData.SoldierStorage.Event_FightingPower_Changed += UpdateTotalFightingPower;
        armyGroupItemData.SoldierStorage.Event_IsSelected_Changed += UpdateTotalFightingPower;
        armyGroupItemData.SoldierStorage.Event_Heros_Changed += UpdateTotalFightingPower;
        armyGroupItemData.UpdateAll();

        return armyGroupItemData;
    }

    /// <summary>
    /// Adds rows only for soldiers unlocked exactly at this level that have no row yet, so repeated
    /// calls add nothing twice.
    /// </summary>
    public void AddNewArmyGroupItemForLevel(int level)
    {
        foreach (KeyValuePair<SoldierId, int> soldierInfo in GameSystem.soldierUnlockTable)
        {
            if (soldierInfo.Value == level &&
                GameSystem.Soldiers[soldierInfo.Key].AttackCityPreparedSoldierStorage.ArmyGroupItem == null)
            {
                AddArmyGroupItemToTable(preSendArmyList.gameObject, GameSystem.Soldiers[soldierInfo.Key]);
            }
        }
        preSendArmyList.Reposition();
    }

    public void CityLevelChanged()
    {
        AddNewArmyGroupItemForCurrentLevel();
    }

    public void AddNewArmyGroupItemForCurrentLevel()
    {
        AddNewArmyGroupItemForLevel(City.CityLevel);
        preSendArmyList.repositionNow = true;
    }

    /// <summary>
    /// Sums prepared power over NewPkSoldiers only, that is over the soldiers currently selected;
    /// this total is what ACSendTroop sends.
    /// </summary>
    public void UpdateTotalFightingPower()
    {
        myPreSendTroopFightForce = 0;
        foreach (KeyValuePair<SoldierId, int> item in GameSystem.NewPkSoldiers)
        {
            myPreSendTroopFightForce += GameSystem.Soldiers[item.Key].AttackCityPreparedSoldierStorage.FightingPower;
        }
        totalFightForceLabel.text = myPreSendTroopFightForce.ToString();
    }

    /// <summary>
    /// Overload that fits hero events; the hero argument is ignored.
    /// </summary>
    public void UpdateTotalFightingPower(Hero whichHero)
    {
        UpdateTotalFightingPower();
    }

    /// <summary>
    /// Compares the edited selection with the last saved one: a different count, a missing soldier
    /// or a different position each count as a change.
    /// </summary>
    public bool CheckPKArmyChanged()
    {
        if (GameSystem.NewPkSoldiers.Count != GameSystem.attackCityPkSoldiers.Count)
        {
            return true;
        }
        foreach (KeyValuePair<SoldierId, int> item in GameSystem.NewPkSoldiers)
        {
            if (!GameSystem.attackCityPkSoldiers.ContainsKey(item.Key) ||
                GameSystem.attackCityPkSoldiers[item.Key] != GameSystem.NewPkSoldiers[item.Key])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Offers saving only while the edited selection differs from the saved one, and hides the save
    /// dialog otherwise.
    /// </summary>
    public void UpdateSaveDialogStateForPkArmys()
    {
        if (CheckPKArmyChanged())
        {
            UISystem.ShowSaveDialog(ConfirmSaveDialog);
        }
        else
        {
            UISystem.Instance.saveDialog.Show(false);
        }
    }

    /// <summary>
    /// Writes each selected soldier's position into its row label and stores the highest position
    /// in GameSystem.attackCityArmyBattlePos; e.g. positions 1, 3 and 2 give 3, and an empty
    /// selection gives 0.
    /// </summary>
    public void RefreshArmyBattlePos()
    {
        int pos = 0;
        foreach (SoldierId soldierId in GameSystem.NewPkSoldiers.Keys)
        {
            if (GameSystem.Soldiers[soldierId].AttackCityPreparedSoldierStorage.ArmyGroupItem != null)
            {
                GameSystem.Soldiers[soldierId].AttackCityPreparedSoldierStorage.ArmyGroupItem.NumLabel =
                    String.Format("{0}", GameSystem.NewPkSoldiers[soldierId]);
            }

            if (GameSystem.NewPkSoldiers[soldierId] > pos)
            {
                pos = GameSystem.NewPkSoldiers[soldierId];
            }
        }
        GameSystem.attackCityArmyBattlePos = pos;
    }

    /// <summary>
    /// Saving sends every soldier type, not only the selected ones: unselected types go with pos 0,
    /// each with its prepared population and heroes.
    /// </summary>
    private void ConfirmSaveDialog(bool result)
    {
        if (result)
        {
            List<SetPreTroopData> datas = new List<SetPreTroopData>();
            foreach (KeyValuePair<SoldierId, Soldier> item in GameSystem.Soldiers)
            {
                SetPreTroopData data = new SetPreTroopData();
                data.sid = (int)item.Key;
                data.num = item.Value.AttackCityPreparedSoldierStorage.PopulationCount;
                if (GameSystem.NewPkSoldiers.ContainsKey(item.Key))
                {
                    data.pos = GameSystem.NewPkSoldiers[item.Key];
                }
                else
                {
                    data.pos = 0;
                }
                data.heros.AddRange(item.Value.AttackCityPreparedSoldierStorage.Heros);
                datas.Add(data);
            }
            NetworkManager.SetAtkCityArmys(datas, SetAtkCityArmysFinish);
        }
        else
        {
            CancelSaveDialog();
        }
    }

    /// <summary>
    /// Undoes edits: it deselects everything in NewPkSoldiers, copies back the saved
    /// attackCityPkSoldiers and selects those, then refreshes the positions and the total power.
    /// </summary>
    private void CancelSaveDialog()
    {
        foreach (KeyValuePair<SoldierId, int> item in GameSystem.NewPkSoldiers)
        {
            GameSystem.Soldiers[item.Key].AttackCityPreparedSoldierStorage.IsSelected = false;
        }
        GameSystem.NewPkSoldiers.Clear();
        foreach (KeyValuePair<SoldierId, int> item in GameSystem.attackCityPkSoldiers)
        {
            GameSystem.NewPkSoldiers.Add(item.Key, item.Value);
            GameSystem.Soldiers[item.Key].AttackCityPreparedSoldierStorage.IsSelected = true;
        }
        RefreshArmyBattlePos();
        UpdateTotalFightingPower();
    }

    /// <summary>
    /// On success the edited selection becomes the saved one, prepared hero lists are replaced from
    /// the reply, each resource under resource is set to its returned count by numeric id,
    /// Event_SetPreTroopFinish fires and the hero choosing page closes if it is open.
    /// </summary>
    public void SetAtkCityArmysFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("SetAtkCityArmysFinish --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            GameSystem.attackCityPkSoldiers.Clear();
            foreach (KeyValuePair<SoldierId, int> item in GameSystem.NewPkSoldiers)
            {
                GameSystem.attackCityPkSoldiers.Add(item.Key, item.Value);
            }
            var troopArr = data["troop"] as JsonArray;
            for (int i = 0; i < troopArr.Count; ++i)
            {
                JsonObject troopData = troopArr[i] as JsonObject;
                List<Hero> heroes = new List<Hero>();
                var heroArr = troopData["heros"] as JsonArray;
                for (int j = 0; j < heroArr.Count; ++j)
                {
                    heroes.Add(GameSystem.Heros[(HeroId)Convert.ToInt32(heroArr[j])]);
                }
                GameSystem.Soldiers[(SoldierId)Convert.ToInt32(troopData["sid"])].
                    AttackCityPreparedSoldierStorage.SetHerosToList(heroes);
            }

            JsonObject cost = data["resource"] as JsonObject;
            foreach (KeyValuePair<string, object> node in cost)
            {
                GameSystem.SetResourceCount((ResourceId)Convert.ToInt32(node.Key), Convert.ToInt32(node.Value));
            }

            if (Event_SetPreTroopFinish != null)
            {
                Event_SetPreTroopFinish();
            }

            if(UISystem.Instance.heroChoosingUI.IsVisible)
            {
                UISystem.Instance.heroChoosingUI.SetPageVisible(false);
            }
        }
    }

    /// <summary>
    /// Parks every flag, then outside Result places one flag per army at each gate. Positions come
    /// from GetRow and GetColumn scaled by 16 and 12, each gate with its own sign combination: e.g.
    /// east index 13 is row 2, column 2, giving y = 32 + 24 = 56 and x = 75.2 - 46.8 = 28.4.
    /// </summary>
    public void RefreshFlags()
    {
        ResetFlags();
        if(this.AttackCityState!=AttackCityState.Result)
        {
            Vector3 flagPos = new Vector3();
            float deltaY = 12;
            float deltaX = 16;

            if (CitySummary.Instance.gateArmys[GateId.EastGate] > 0)
            {
                for (int i = 0; i < CitySummary.Instance.gateArmys[GateId.EastGate]; i++)
                {
                    flagPos.y = GetRow(i) * deltaX + deltaY * GetColumn(i);
                    flagPos.x = GetRow(i) * deltaX * 2.35f - 1.95f * deltaY * GetColumn(i);
                    eastFlags.SetPosition(i, flagPos);
                }
            }

            if (CitySummary.Instance.gateArmys[GateId.SouthGate] > 0)
            {
                for (int i = 0; i < CitySummary.Instance.gateArmys[GateId.SouthGate]; i++)
                {
                    flagPos.y = -GetRow(i) * deltaX - deltaY * GetColumn(i);
                    flagPos.x = GetRow(i) * deltaX * 2.35f - 1.95f * deltaY * GetColumn(i);
                    southFlags.SetPosition(i, flagPos);
                }
            }

            if (CitySummary.Instance.gateArmys[GateId.WestGate] > 0)
            {
                for (int i = 0; i < CitySummary.Instance.gateArmys[GateId.WestGate]; i++)
                {
                    flagPos.y = -GetRow(i) * deltaX - deltaY * GetColumn(i);
                    flagPos.x = -GetRow(i) * deltaX * 2.35f + 1.95f * deltaY * GetColumn(i);
                    westFlags.SetPosition(i, flagPos);
                }
            }

            if (CitySummary.Instance.gateArmys[GateId.NorthGate] > 0)
            {
                for (int i = 0; i < CitySummary.Instance.gateArmys[GateId.NorthGate]; i++)
                {
                    flagPos.y = GetRow(i) * deltaX + deltaY * GetColumn(i);
                    flagPos.x = -GetRow(i) * deltaX * 2.35f + 1.95f * deltaY * GetColumn(i);
                    northFlags.SetPosition(i, flagPos);
                }
            }
        }
    }

    /// <summary>
    /// Rows hold indices 0 to 11, 12 to 22, 23 to 31, and 32 onward.
    /// </summary>
    private int GetRow(int index)
    {
        if (index < 12)
            return 1;
        if (index < 23)
            return 2;
        if (index < 32)
            return 3;
        return 4;
    }

    /// <summary>
    /// The column restarts on each row but begins one further in for every row: index 12 gives 1,
    /// index 23 gives 2 and index 32 gives 3.
    /// </summary>
    private int GetColumn(int index)
    {
        if (index < 12)
            return index;
        if (index < 23)
            return index - 12 + 1;
        if (index < 32)
            return index - 23 + 2;
        return index - 32 + 3;
    }

    /// <summary>
    /// Moves the flags of all four gates to x -5000, looping over the sprite count of eastFlags.
    /// </summary>
    public void ResetFlags()
    {
        Vector3 flagPos = new Vector3(-5000f, 0, 0);
        for (int i = 0; i < eastFlags.sprites.Length; i++)
        {
            eastFlags.SetPosition(i, flagPos);
            southFlags.SetPosition(i, flagPos);
            westFlags.SetPosition(i, flagPos);
            northFlags.SetPosition(i, flagPos);
        }
    }

    /// <summary>
    /// Reused rows keep the three handlers attached when they were created, so handlers are added
    /// only to new rows.
    /// </summary>
    public AttackCityArmyItem AddAttackCityArmyItem(UIGrid grid)
    {
        AttackCityArmyItem item;
        if (armyItemQueue.Count > 0)
        {
            item = armyItemQueue.Dequeue();
            item.transform.parent = grid.transform;
        }
        else
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, attackCityArmyItemPrefab);
            item = go.GetComponent<AttackCityArmyItem>();
            item.Event_AdjustPosOnClick += AdjustPosOnClick;
            item.Event_HeadIconOnClick += ACArmyItemHeadIconOnClick;
            item.Event_SpeedUpButtonOnClick += ACArmyItemSpeedUpOnClick;
        }
        return item;
    }

    /// <summary>
    /// Same pooling as AddAttackProgressItem, but the row is not added to
    /// usedAttackProgressItemList.
    /// </summary>
    public AttackCityProgressItem AddAttackCityProgressItem()
    {
        AttackCityProgressItem item;
        if (recycledAttackProgressItemQueue.Count > 0)
        {
            item = recycledAttackProgressItemQueue.Dequeue();
            item.transform.parent = attackProgressList.transform;
        }
        else
        {
            GameObject go = NGUITools.AddChild(attackProgressList.gameObject, attackCityProgressItemPrefab);
            item = go.GetComponent<AttackCityProgressItem>();
        }
        return item;
    }

    /// <summary>
    /// Returns every in-use progress row to the pool under recycle and empties the in-use list.
    /// </summary>
    public void RecycleAllAttackCityProgressItems()
    {
        int count = usedAttackProgressItemList.Count;
        for (int i = 0; i < count; i++)
        {
            recycledAttackProgressItemQueue.Enqueue(usedAttackProgressItemList[i]);
            usedAttackProgressItemList[i].transform.parent = recycle;
        }
        usedAttackProgressItemList.Clear();
    }

    /// <summary>
    /// Turns off the adjust button on every other defence row and then selects this row;
    /// ChosenTroopId's setter decides whether the move dialog opens.
    /// </summary>
    public void AdjustPosOnClick(AttackCityArmyItem item)
    {
        foreach (AttackCityArmyItem temp in defenceArmyItems.Values)
        {
            if(temp != item)
            {
                temp.SetAdjustPosButtonState(false);
            }
        }

        chosenArmyItem = item;
        ChosenTroopId = item.TroopId;
    }

    /// <summary>
    /// Remembers the row so that RefreshTroop can take the owner details from it when the reply
    /// arrives.
    /// </summary>
    public void ACArmyItemHeadIconOnClick(AttackCityArmyItem item)
    {
        checkDetailArmyItem = item;
        NetworkManager.ACGetTroopDetail(item.TroopId, ACGetTroopDetailFinish);
    }

    /// <summary>
    /// Closes any move dialog, remembers the troop and opens the speed-up dialog with
    /// SpeedUpConfirm as its callback.
    /// </summary>
    public void ACArmyItemSpeedUpOnClick(AttackCityArmyItem item)
    {
        ShowAdjustArmyPosSaveDialog(false);
        ChosenSpeedUpTroopId = item.TroopId;
        speedUpDialog.Refresh(item);
        speedUpDialog.SetConfirmCallback(SpeedUpConfirm);
        speedUpDialog.Show(true);
    }

    /// <summary>
    /// Only a confirmation with a positive useCount sends a request.
    /// </summary>
    public void SpeedUpConfirm(bool speedUp)
    {
        if (speedUp)
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_soldier_confirm);
            if (speedUpDialog.useCount > 0)
            {
                NetworkManager.UseMarchOrder(ChosenSpeedUpTroopId, 1006, speedUpDialog.useCount,
                    UseMarchOrderFinish);
            }
        }
    }

    /// <summary>
    /// The prop and count used are read back from the sent message; the dialog shows Value * useNum
    /// / 3600, e.g. Value 7200 with 2 used shows 4. The gate list and city summary are then
    /// reloaded.
    /// </summary>
    public void UseMarchOrderFinish(JsonObject data, JsonObject sendMsg)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("UseMarchOrderFinish --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            PropData usedProp = DataManager.GetPropData(Convert.ToInt32(sendMsg["propID"]));
            int useNum = Convert.ToInt32(sendMsg["useNum"]);
            GameSystem.Props[PropId.MovingAccelerationProp].PropCount -= useNum;
            UISystem.ShowDialog(
                String.Format(TextManager.GetText("ac_speed_up_success"), usedProp.Value * useNum / 3600), 
                string.Empty, 
                ConfirmStyle.Yes, 
                XiaoChanStyle.normal, null, null);
            RefreshACArmyItems(showAttackerTab);
            if (Player.Family != null)
            {
                NetworkManager.GetCitySummery(ChosenCityNo, Player.Family.OwnCityList.Contains(ChosenCityNo), CitySummary.GetCitySummeryFinish);
            }
        }
    }

    public void TroopDetailCloseOnClick()
    {
        armyAndBattleInfoRegion.SetActive(true);
        troopDetailPage.SetActive(false);
    }

    /// <summary>
    /// Passes the troop array of a successful reply to RefreshTroop.
    /// </summary>
    public void ACGetTroopDetailFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("ACGetTroopDetailFinish --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            JsonArray troopDataArr = data["troop"] as JsonArray;
            RefreshTroop(troopDataArr);
        }
    }

    /// <summary>
    /// Fills the troop detail page. Every detail row returns to its pool, the header comes from the
    /// clicked row for sent armies or from the player otherwise, and only entries with pos above
    /// zero become standalone Soldier and Hero objects. Fight force is the row's value for sent
    /// armies or is recomputed from the array otherwise, and layout is finished over three chained
    /// coroutines.
    /// </summary>
    public void RefreshTroop(JsonArray troopDatas)
    {
        troopDetailPage.SetActive(true);

        //Recycle
        foreach (ArmySimpleInfoItem item in heroDetailItemList)
        {
            recycledHeroItemQueue.Enqueue(item);
            item.transform.parent = recycle;
        }
        foreach (ArmySimpleInfoItem item in soldierDetailItemList)
        {
            recycledSoldierItemQueue.Enqueue(item);
            item.subItemTable.Reposition();
            item.transform.parent = recycle;
        }
        soldierDetailItemList.Clear();
        heroDetailItemList.Clear();

        if (checkDetailArmyItem.IsSendArmy)
        {
            ownerIconItem.HeadIconId = checkDetailArmyItem.playerIconItem.HeadIconId;
            ownerNameLabel.text = checkDetailArmyItem.playerNameLabel.text;
            familyLabel.text = checkDetailArmyItem.FamilyName;
        }
        else
        {
            ownerIconItem.HeadIconId = Player.HeadIconId;
            ownerNameLabel.text = Player.PlayerName;
            if (Player.Family != null)
            {
                familyLabel.text = Player.Family.Name;
            }
        }
        // Tower and wall bonuses are always written as 0%.
        towerValueLabel.text = LocalizationTool.GetText("defender_attack") + 0 + "%";
        wallValueLabel.text = LocalizationTool.GetText("defender_defence") + 0 + "%";

        List<Soldier> troopTakeOut = new List<Soldier>();
        List<int> tPos = new List<int>();
        foreach (JsonObject oneTroopData in troopDatas)
        {
            var castPos = Convert.ToInt32(oneTroopData["pos"]);
            if (castPos > 0)
            {
                SoldierId soldierId = (SoldierId)Convert.ToInt32(oneTroopData["sid"]);
                Soldier soldier = new Soldier(soldierId, true);
                soldier.PopulationCount = Convert.ToInt32(oneTroopData["num"]);
                soldier.Level = Convert.ToInt32(oneTroopData["trainLv"]);
                troopTakeOut.Add(soldier);
                tPos.Add(Convert.ToInt32(oneTroopData["pos"]));
                if (oneTroopData.ContainsKey("elv"))
                {
                    soldier.ELevel = Convert.ToInt32(oneTroopData["elv"]);
                }
                //技能信息
                if (oneTroopData.ContainsKey("skills"))
                {
                    soldier.SetOwnedSkill(Convert.ToString(oneTroopData["skills"]));
                }

                JsonArray heroArr = oneTroopData["heros"] as JsonArray;
                foreach (JsonObject heroData in heroArr)
                {
                    HeroId heroId = (HeroId)Convert.ToInt32(heroData["hid"]);
                    int heroLevel = Convert.ToInt32(heroData["hlv"]);
                    Hero hero = new Hero(heroId, heroLevel, true);

                    int dWisdom = 0;
                    int dLeader = 0;
                    int dForce = 0;

                    // Each stat delta is added to the base value only when its key is present;
                    // absent keys leave the final value as the Hero constructor set it.
                    if (heroData.ContainsKey("sWisdom"))
                    {
                        dWisdom = Convert.ToInt32(heroData["sWisdom"]);
                        hero.FinalWisdom = hero.BaseWisdom + dWisdom;
                    }
                    if (heroData.ContainsKey("sLeader"))
                    {
                        dLeader = Convert.ToInt32(heroData["sLeader"]);
                        hero.FinalLeadership = hero.BaseLeadership + dLeader;
                    }
                    if (heroData.ContainsKey("sForce"))
                    {
                        dForce = Convert.ToInt32(heroData["sForce"]);
                        hero.FinalForce = hero.BaseForce + dForce;
                    }
                    if (heroData.ContainsKey("star"))
                    {
                        hero.ELevel = Convert.ToInt32(heroData["star"]);
                    }
                    soldier.AttackCityPreparedSoldierStorage.AddHero(hero);
                }

            }
        }

        if (checkDetailArmyItem.IsSendArmy)
        {
            fightingForceLabel.text = checkDetailArmyItem.FightForce.ToString();
        }
        else
        {
            List<Soldier> tempList = GameSystem.ConstructSolderList(troopDatas, ConstructType.AttackCityMoveg);
            fightingForceLabel.text = GameSystem.CalculateArmyFightingForce(tempList, ConstructType.AttackCityMoveg).ToString();
        }

        // Soldiers with no population and no heroes are skipped; troopTakeOut and tPos are filled
        // together, so index i pairs a soldier with its position.
        for (int i = 0; i < troopTakeOut.Count; i++)
        {
            Soldier s = troopTakeOut[i];
            if (s.AttackCityPreparedSoldierStorage.PopulationCount > 0 || s.AttackCityPreparedSoldierStorage.Heros.Count > 0)
            {
                AddSoldierItem(s, tPos[i]);
            }
        }

        StartCoroutine(RepositionItemPrior1());
    }

    /// <summary>
    /// Names the row with the position zero-padded to three digits, e.g. 3 becomes 003 and 12
    /// becomes 012, so that name order follows position order up to 999.
    /// </summary>
    public void AddSoldierItem(Soldier soldier, int pos)
    {
        ArmySimpleInfoItem newItem = null;
        if (recycledSoldierItemQueue.Count > 0)
        {
            newItem = recycledSoldierItemQueue.Dequeue();
            newItem.transform.parent = (detailArmysTable).transform;
        }
        else
        {
            GameObject go;
            go = NGUITools.AddChild((detailArmysTable).gameObject, enemyArmyItemPrefab);
            newItem = go.GetComponent<ArmySimpleInfoItem>();
        }
        newItem.gameObject.name = string.Format("{0:000}", pos);
        soldierDetailItemList.Add(newItem);
        newItem.DataObject = soldier;

        foreach (Hero hero in soldier.AttackCityPreparedSoldierStorage.Heros)
        {
            AddHeroItem(hero, newItem.subItemTable);
        }

        newItem.RepositionChild();
    }

    /// <summary>
    /// Reused rows get unit scale and zero position by hand, as NGUITools.AddChild gives new ones.
    /// </summary>
    public void AddHeroItem(Hero hero, UITable parentObj)
    {
        ArmySimpleInfoItem newItem = null;
        if (recycledHeroItemQueue.Count > 0)
        {
            newItem = recycledHeroItemQueue.Dequeue();
            newItem.transform.parent = parentObj.transform;
            newItem.transform.localScale = Vector3.one;
            newItem.transform.localPosition = Vector3.zero;
        }
        else
        {
            GameObject go;
            go = NGUITools.AddChild(parentObj.gameObject, enemyArmySubItemPrefab);
            newItem = go.GetComponent<ArmySimpleInfoItem>();
        }
        newItem.name = string.Format("{0}.HeroDetailItemList", (int)hero.Id);
        heroDetailItemList.Add(newItem);
        newItem.DataObject = hero;

        newItem.RepositionChild();
    }

    /// <summary>
    /// Each step waits one yield before laying out its items and then starts the next, with the
    /// table reposition and scroll reset coming in the third.
    /// </summary>
    private IEnumerator RepositionItemPrior1()
    {
        yield return new WaitForSeconds(0.000f);
        foreach (ArmySimpleInfoItem item in needRepositionItemPrior1)
        {
            item.RepositionChild();
        }
        needRepositionItemPrior1.Clear();
        StartCoroutine(RepositionItemPrior2());
    }

    private IEnumerator RepositionItemPrior2()
    {
        yield return new WaitForSeconds(0.000f);
        foreach (ArmySimpleInfoItem item in needRepositionItemPrior2)
        {
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;
            item.RepositionChild();
        }
        needRepositionItemPrior2.Clear();
        StartCoroutine(RepositionItemPrior3());
    }

    private IEnumerator RepositionItemPrior3()
    {
        yield return new WaitForSeconds(0.000f);
        (detailArmysTable).Reposition();
        (detailArmysTable).transform.parent.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Returns the rows of the attack, defence and recall lists to the shared pool under recycle
    /// and empties all three dictionaries.
    /// </summary>
    public void RemoveAllAttackCityArmyItems()
    {
        foreach (AttackCityArmyItem item in attackArmyItems.Values)
        {
            armyItemQueue.Enqueue(item);
            item.transform.parent = recycle;
        }
        attackArmyItems.Clear();
        foreach (AttackCityArmyItem item in defenceArmyItems.Values)
        {
            armyItemQueue.Enqueue(item);
            item.transform.parent = recycle;
        }
        defenceArmyItems.Clear();
        foreach (AttackCityArmyItem item in recallArmyItems.Values)
        {
            armyItemQueue.Enqueue(item);
            item.transform.parent = recycle;
        }
        recallArmyItems.Clear();
    }

    /// <summary>
    /// defenceSide true resets the defender to +450 and false resets the attacker to -450, each
    /// taking the given soldier type.
    /// </summary>
    private void InitArmy(bool defenceSide, SoldierId sId)
    {
        if(defenceSide)
        {
            defenceArmy.GetComponent<AttackCityArmy>().SoldierId = sId;
            defenceArmyPos.x = ARMY_INIT_POS_X;
            defenceArmy.transform.localPosition = defenceArmyPos;
        }
        else
        {
            attackArmy.GetComponent<AttackCityArmy>().SoldierId = sId;
            attackArmyPos.x = -ARMY_INIT_POS_X;
            attackArmy.transform.localPosition = attackArmyPos;
        }
    }

    /// <summary>
    /// Moves each army toward x 0 at 150 per second and clamps it there; e.g. 0.1 seconds moves 15,
    /// taking the attacker from -450 to -435.
    /// </summary>
    private void UpdateArmyPos()
    {
        float delta = ARMY_MOVE_SPEED * RealTime.deltaTime;
        if(attackArmyPos.x < 0)
        {
            attackArmyPos.x += delta;
            if (attackArmyPos.x >= 0)
            {
                attackArmyPos.x = 0;
            }
            attackArmy.transform.localPosition = attackArmyPos;
        }
        if (defenceArmyPos.x > 0)
        {
            defenceArmyPos.x -= delta;
            if (defenceArmyPos.x <= 0)
            {
                defenceArmyPos.x = 0;
            }
            defenceArmy.transform.localPosition = defenceArmyPos;
        }
    }

    public int ChosenCityNo
    {
        get { return chosenCityNo; }
        set { chosenCityNo = value; }
    }

    public int ChosenSpeedUpTroopId
    {
        get { return chosenSpeedUpTroopId; }
        set { chosenSpeedUpTroopId = value; }
    }

    /// <summary>
    /// Setting also opens or closes the move dialog, but only for our own city and a chosen row
    /// that belongs to the player and has arrived: 0 closes it, a new troop opens it, and the same
    /// troop toggles it by the dialog's visibility. A row that is not the player's or has not
    /// arrived closes it, and the value is stored in every case.
    /// </summary>
    public int ChosenTroopId
    {
        get
        {
            return chosenTroopId;
        }
        set
        {
            if(Player.Family != null)
            {
                if (Player.Family.OwnCityList.Contains(ChosenCityNo))
                {
                    if(chosenArmyItem != null)
                    {
                        if(chosenArmyItem.PeerUid == Player.UID && chosenArmyItem.CheckArrived())
                        {
                            if(value == 0)
                            {
                                ShowAdjustArmyPosSaveDialog(false);
                            }
                            else if(value != chosenTroopId)
                            {
                                ShowAdjustArmyPosSaveDialog(true);
                            }
                            else if(UISystem.Instance.saveDialog5Btn.IsVisible)
                            {
                                ShowAdjustArmyPosSaveDialog(false);
                            }
                            else
                            {
                                ShowAdjustArmyPosSaveDialog(true);
                            }
                        }
                        else
                        {
                            ShowAdjustArmyPosSaveDialog(false);
                        }
                    }
                }
            }
            chosenTroopId = value;
        }
    }

    /// <summary>
    /// Opening requires DeclareAndSendArmy and preselects the current gate by button number;
    /// closing also turns off every defence row's adjust button.
    /// </summary>
    public void ShowAdjustArmyPosSaveDialog(bool show)
    {
        if(show)
        {
            if(this.AttackCityState != AttackCityState.DeclareAndSendArmy)
            {
                return;
            }

            // These button numbers must stay in step with AdjustArmyPosCallback and with the order
            // of the gate labels passed below.
            int firstOccupiedGate = 0;
            switch (this.chosenGateId)
            {
                case GateId.NorthGate:
                    firstOccupiedGate = 1;
                    break;
                case GateId.WestGate:
                    firstOccupiedGate = 2;
                    break;
                case GateId.InnerCity:
                    firstOccupiedGate = 3;
                    break;
                case GateId.SouthGate:
                    firstOccupiedGate = 4;
                    break;
                case GateId.EastGate:
                    firstOccupiedGate = 5;
                    break;
            }

            UISystem.ShowSaveDialog5Btn(
                TextManager.GetText("ac_adjust_troop"),
                TextManager.GetText(string.Format("gate_{0}", 4)),
                TextManager.GetText(string.Format("gate_{0}", 3)),
                TextManager.GetText(string.Format("gate_{0}", 5)),
                TextManager.GetText(string.Format("gate_{0}", 2)),
                TextManager.GetText(string.Format("gate_{0}", 1)),
                AdjustArmyPosCallback,
                firstOccupiedGate);
        }
        else
        {
            foreach (AttackCityArmyItem temp in defenceArmyItems.Values)
            {
                temp.SetAdjustPosButtonState(false);
            }

            UISystem.CloseSaveDialog5Btn();
        }
    }

    /// <summary>
    /// Inverse of the mapping in ShowAdjustArmyPosSaveDialog; any other button id leaves 0 and
    /// sends nothing.
    /// </summary>
    public void AdjustArmyPosCallback(int btnId)
    {
        GateId newGateId = 0;
        switch (btnId)
        {
            case 1:
                newGateId = GateId.NorthGate;
                break;
            case 2:
                newGateId = GateId.WestGate;
                break;
            case 3:
                newGateId = GateId.InnerCity;
                break;
            case 4:
                newGateId = GateId.SouthGate;
                break;
            case 5:
                newGateId = GateId.EastGate;
                break;
        }
        if (newGateId != 0)
        {
            NetworkManager.ACTroopTransfer(chosenTroopId, (int)newGateId, ACTroopTransferFinish);
        }
    }

    /// <summary>
    /// On success the dialog closes, the default tab is reloaded and the city summary is requested
    /// again so the moved troop shows at its new gate.
    /// </summary>
    public void ACTroopTransferFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("ACTroopTransferFinish --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            ShowAdjustArmyPosSaveDialog(false);
            RefreshACArmyItems(!isOurCity);
            AttackerTabPressed(!isOurCity);
            if (Player.Family != null)
            {
                NetworkManager.GetCitySummery(ChosenCityNo, Player.Family.OwnCityList.Contains(ChosenCityNo), CitySummary.GetCitySummeryFinish);
            }
        }
    }

    /// <summary>
    /// Shows or hides the recall page with its bar, requesting the recall list each time it opens.
    /// </summary>
    public void ShowRecallArmyPage(bool show)
    {
        recallArmyPage.SetActive(show);
        pageBottom.SetActive(show);
        recallArmyPageBar.SetActive(show);
        if (show)
        {
            NetworkManager.RecallList(ChosenCityNo, RecallListFinish);
        }
    }

    /// <summary>
    /// A reward already received only shows a dialog; otherwise the claim is sent.
    /// </summary>
    public void ButtonRankRewardOnClick(GameObject obj)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (selfRankData.rewardIsRecv)
        {
            UISystem.ShowDialog(TextManager.GetText("ac_has_got_reward"), string.Empty,
                                ConfirmStyle.Yes, XiaoChanStyle.normal, null, null);
        }
        else
        {
            NetworkManager.AcRankReward(ChosenCityNo, AcRankRewardFinish);
        }
    }

    /// <summary>
    /// The rank bar appears only for a positive rank, and the button shows pressed once the reward
    /// has been received.
    /// </summary>
    private void RefreshRankRewardGainButton()
    {
        if (selfRankData.rank > 0)
        {
            rankBarInfo.SetActive(true);
            if (selfRankData.rewardIsRecv)
            {
                rankRewardButtonState.Press = true;
            }
            else
            {
                rankRewardButtonState.Press = false;
            }
        }
        else
        {
            rankBarInfo.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the ranking page only when nRank is positive; the close handler is removed before
    /// being added, so repeated opens keep a single subscription.
    /// </summary>
    public void ButtonRankOnClick(GameObject obj)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (CitySummary.Instance.nRank > 0)
        {
            UISystem.Instance.rankingUI.SetPageVisible(true);
            pageBottom.SetActive(true);
            armyPageTroopsBar.SetActive(false);
            rankPageBar.SetActive(true);

            RefreshRankRewardGainButton();
            selfRankInfo1.gameObject.SetActive(false);
            selfRankInfo2.gameObject.SetActive(false);
            selfRankInfo3.gameObject.SetActive(false);

            UISystem.Instance.rankingUI.Event_RankPageClose -= RankPageClose;
            UISystem.Instance.rankingUI.Event_RankPageClose += RankPageClose;
            NetworkManager.AcRankData(ChosenCityNo, AcRankDataFinish);
        }
        else
        {
            UISystem.ShowDialog(TextManager.GetText("ac_no_rank_data"), string.Empty,
                                ConfirmStyle.Yes, XiaoChanStyle.normal, null, null);
        }
    }

    /// <summary>
    /// Fills the shared ranking list, the single KO entry and the player's own rank. The KO fields
    /// besides koUid are read only when winuid is non-zero, and otherwise keep their earlier
    /// values.
    /// </summary>
    private void AcRankDataFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("AcRankDataFinish --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            var rankingDataList = UISystem.Instance.rankingUI.AcRankingList;
            rankingDataList.Clear();
            var rankArr = data["rank"] as JsonArray;
            foreach (JsonObject item in rankArr)
            {
                var rankingData = new ACRankingData();
                rankingData.nkill = Convert.ToInt32(item["nkill"]);
                rankingData.playerId = Convert.ToInt32(item["uid"]);
                rankingData.playerName = item["nick"].ToString();
                rankingData.playerIcon = Convert.ToInt32(item["icon"]);
                rankingData.serverid = Convert.ToInt32(item["serverid"]);
                rankingData.teamid = Convert.ToInt32(item["teamid"]);
                rankingData.ranking = Convert.ToInt32(item["urank"]);
                rankingDataList.Add(rankingData);
            }

            var koData = data["kill"] as JsonObject;
            var rankingDataKo = UISystem.Instance.rankingUI.KoRankingData;
            rankingDataKo.koUid = Convert.ToInt32(koData["winuid"]);
            if (Convert.ToInt32(koData["winuid"]) != 0)
            {
                rankingDataKo.nkill = Convert.ToInt32(koData["nkill"]);
                rankingDataKo.playerId = Convert.ToInt32(koData["uid"]);
                rankingDataKo.playerName = koData["nick"].ToString();
                rankingDataKo.playerIcon = Convert.ToInt32(koData["icon"]);
                rankingDataKo.serverid = Convert.ToInt32(koData["serverid"]);
                rankingDataKo.teamid = Convert.ToInt32(koData["teamid"]);
            }

            var selfRankObj = data["self"] as JsonObject;
            selfRankData.rank = Convert.ToInt32(selfRankObj["urank"]);
            selfRankData.kill = Convert.ToInt32(selfRankObj["ukill"]);
            selfRankData.rewardIsRecv = Convert.ToInt32(selfRankObj["isrecv"]) == 1;

            RefreshRankRewardGainButton();

            selfRankInfo1.gameObject.SetActive(true);
            selfRankInfo2.gameObject.SetActive(true);
            selfRankInfo3.gameObject.SetActive(true);

            this.selfRankInfo1.text =
                String.Format(TextManager.GetText("ac_reward_self_info_1"), 
                selfRankData.kill, selfRankData.rank);
            this.selfRankInfo2.text =
                String.Format(TextManager.GetText("ac_reward_self_info_2"), 
                selfRankData.kill, GetACRankReward(selfRankData.rank));
            // The third line appears only when the KO entry's playerId is the player's own UID.
            if (rankingDataKo.playerId == Player.UID)
            {
                this.selfRankInfo3.gameObject.SetActive(true);
                this.selfRankInfo3.text =
                    String.Format(TextManager.GetText("ac_reward_self_info_3"), GetACRankKoReward());
            }
            else
            {
                this.selfRankInfo3.gameObject.SetActive(false);
            }

            UISystem.Instance.rankingUI.RefreshForACRankingData();
        }
    }

    /// <summary>
    /// Returns the first type 1 entry whose inclusive RankFrom to RankTo range holds the rank, e.g.
    /// 4 to 10 matches rank 7; no match gives 0.
    /// </summary>
    private int GetACRankReward(int rank)
    {
        int count = 0;
        AttackCityRewardDatas rewardDatas = DataManager.GetAttackCityRewardDatas();
        foreach (var rankData in rewardDatas.list)
        {
            if (rankData.RankingType == 1)
            {
                if (rank >= rankData.RankFrom && rank <= rankData.RankTo)
                {
                    count = rankData.Reward1Count;
                    break;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Scans from the end, so the last type 2 entry supplies the count; none gives 0.
    /// </summary>
    private int GetACRankKoReward()
    {
        int count = 0;
        AttackCityRewardDatas rewardDatas = DataManager.GetAttackCityRewardDatas();
        for (int i = rewardDatas.list.Count - 1; i >= 0; --i )
        {
            if (rewardDatas.list[i].RankingType == 2)
            {
                count = rewardDatas.list[i].Reward1Count;
                break;
            }
        }
        return count;
    }

    /// <summary>
    /// Marks the reward as received and presses the button without fetching the rank data again.
    /// </summary>
    public void AcRankRewardFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("AcRankDataFinish --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            JsonObject reward = data["reward"] as JsonObject;
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"),
                ItemHelper.ReceiveItems(reward, false, false));
            selfRankData.rewardIsRecv = true;
            RefreshRankRewardGainButton();
        }
    }

    public void ButtonDailyRewardOnClick(GameObject obj)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        NetworkManager.AcDailyReward(ChosenCityNo, AcDailyRewardFinish);
    }

    /// <summary>
    /// On success shows the reward, records it in CitySummary for this city and hides the button.
    /// </summary>
    public void AcDailyRewardFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("AcDailyRewardFinish  --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            JsonObject reward = data["reward"] as JsonObject;
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"),
                ItemHelper.ReceiveItems(reward, false, false));
            CitySummary.Instance.GainDailyReward(ChosenCityNo);
            buttonDailyReward.SetActive(false);
        }
    }

    /// <summary>
    /// Assigning through the property runs the setter's refreshes for the new phase.
    /// </summary>
    private void GetAttackCityStateCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(
            String.Format("GetAttackCityStateCallback --------------- with code:{0} data:{1}",
                          code, data));
        if (NetworkManager.CODE_OK == code)
        {
            UISystem.Instance.attackCityUI.AttackCityState = (AttackCityState)Convert.ToInt32(data["phase"]);
        }
    }

    public void RankPageClose()
    {
        pageBottom.SetActive(false);
        rankPageBar.SetActive(false);
    }

    public void ButtonRecallOnClick(GameObject obj)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowRecallArmyPage(true);
    }

    public void ShowPageBottomArmyPageSendTroopsBar(bool show)
    {
        armyPageSendTroopsBar.SetActive(show);
    }

    /// <summary>
    /// Stores server milliseconds read by GetLeftSendArmyTime.
    /// </summary>
    public void SetSendArmyEndTimeDateTime(long ms)
    {
        sendArmyEndTime = ms;
    }

    public void SetACStartTimeDateTime(long ms)
    {
        attackCityStartTime = ms;
    }

    /// <summary>
    /// Collects every attack row owned by the player; the detail opens with all of them if at least
    /// one has arrived, and otherwise a dialog says none has.
    /// </summary>
    public void ShowPreAttackCityDetail(AttackCityArmyItem attackTarget)
    {
        List<AttackCityArmyItem> myAttackers = new List<AttackCityArmyItem>();
        bool hasArrived = false;
        foreach (var attacker in attackArmyItems.Values)
        {
            if (attacker.PeerUid == Player.UID)
            {
                myAttackers.Add(attacker);
                if(!hasArrived)
                {
                    hasArrived = attacker.CheckArrived();
                }
            }
        }
        if(hasArrived)
        {
            preAttackCityDetailContent.ShowMyAttackCityArmy(myAttackers, attackTarget);
        }
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("no_arrived_army"), 
                null,
                ConfirmStyle.NoButton, XiaoChanStyle.naughty);
        }
    }

    /// <summary>
    /// The remaining pre-fight count shows only for a foreign city during DeclareAndSendArmy.
    /// </summary>
    private void UpdatePreAttackCityFightCount()
    {
        if (!isOurCity && this.AttackCityState == AttackCityState.DeclareAndSendArmy)
        {
            preAttackCityFightCountLabel.gameObject.SetActive(true);
            preAttackCityFightCountLabel.text = String.Format(LocalizationTool.GetText("left_pre_fight_count_"), Player.LeftPreAttackCityFightCount);
        }
        else
        {
            preAttackCityFightCountLabel.gameObject.SetActive(false);
        }
    }
}
