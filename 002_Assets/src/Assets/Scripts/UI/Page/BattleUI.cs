/*
 * Drives the battle screen from army setup, through an animated replay of a fight result sent by
 * the server, to an animated result scroll. During setup the player places army types into
 * numbered slots; StartBattleOnClick sends that layout to the server, and FightCallback turns the
 * reply into BattleManager rounds, skills and events and sets startTimer. Update then counts down
 * to BattleStart and runs the state machine that ChangeState and EnterState drive, one round per
 * acting pair. BattleFinish finally opens the result page, whose tweens chain through onFinished
 * callbacks. myArmy, enemyArmy and their position fields are shared scratch state, so each round
 * must start with InitRoundArmy.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GOLib.Common;
using GOLib.ExtendType;
using SimpleJson;
using Holoville.HOTween;

/// <summary>
/// 战斗界面
/// </summary>
public class BattleUI : BaseUI
{
    #region Constants
    /// <summary>
    /// 士兵移动速度
    /// </summary>
    public const float ARMY_MOVE_SPEED_X = 200;

    /// <summary>
    /// 近方y轴坐标差
    /// </summary>
    public const int NEAR_Y = 25;

    /// <summary>
    /// 远方y轴坐标差
    /// </summary>
    public const int FAR_Y = 40;

    /// <summary>
    /// 起始y轴差为0，各y轴坐标差为此值
    /// </summary>
    public const int ARMY_POS_Y_DISTANCE = -105;

    /// <summary>
    /// Distance from the centre at which each side's armies wait: my side at -310 and the enemy at
    /// +310. UpdatePosition also divides by it to find how far an army has walked. ExitBattleField
    /// uses 1.5 times this value (465) as the point where a retreating army has left the field.
    /// </summary>
    public static int ARMY_INIT_POS_X = 310;

    /// <summary>
    /// During StandOut my army walks until its x reaches this value, and only then do the round's
    /// opening skills start. From -310 at 200 units per second, that takes about 0.3 seconds.
    /// </summary>
    private float SKILL_POS_X = -250;
    /// <summary>
    /// Base x for skill particles on the left side. SkillVFXPos negates it to +250 when the effect
    /// hits the right side.
    /// </summary>
    private int VFX_POS_X_COMMON_LEFT = -250;
    /// <summary>
    /// SkillVFXPos uses this value in place of VFX_POS_X_COMMON_LEFT, but only for the water
    /// effect.
    /// </summary>
    private int VFX_POS_X_WATER;
    /// <summary>
    /// SetPageVisible cycles the battle field background through this many sprites, named
    /// battle_field1 to battle_field3.
    /// </summary>
    private int BATTLE_FIELD_BG_MAX_COUNT = 3;
    /// <summary>
    /// Points in the cheer cycle, counted on cheerTimer. It rests at 1 after a cheer, starts a
    /// cheer when it reaches 4 and ends the cheer at 5.5. Armies therefore idle for three seconds
    /// and cheer for one and a half. CHEER_TIME_1 is also the startTimer value at which the opening
    /// cheer and pre-fight skill messages begin.
    /// </summary>
    private const float CHEER_TIME_1 = 1;
    private const float CHEER_TIME_2 = 4;
    private const float CHEER_TIME_3 = 5.5f;
    #endregion

    #region Properties
    /// <summary>
    /// Peer uid that RealStartBattle passes to the PVP fight request. BattleFieldPrepare stores it
    /// here after opening the page.
    /// </summary>
    public int PkPeerUId
    {
        get { return pkPeerUId; }
        set { pkPeerUId = value; }
    }
	
	public GameObject PrefabFootArmyNear
	{
		get { return prefabFootArmyNear; }
	}

    /// <summary>
    /// 暂时使用，flareBatch的亮度（“光芒”特效的太阳光晕）
    /// </summary>
    public float FlareBrightness
    {
        get { return mFlareBrightness; }
        // HOTween tweens this property by its name, given as a string in RefreshResultPage, so
        // renaming it would silently stop the flare fade. Each write goes to both the flare's
        // global brightness and its tint alpha, keeping the two in step from 0 to 1.
        set 
        {
            mFlareBrightness = value;
            flareCaster.GlobalBrightness = value;
            flareCaster.GlobalTintColor.a = value;
        }
    }

    /// <summary>
    /// Returns the live array, not a copy. Entries stay null until InitMyArmys or InitReplayMyArmys
    /// first creates an item for that index.
    /// </summary>
    public BattleArmyItem[] MyArmys
    {
        get
        {
            return myArmys;
        }
    }
    #endregion

    #region Inspector properties
    public GameObject battleSoundObject;
    public UISprite battleFieldBG;
    public GameObject battleProgressPage;
    public GameObject battleResultPage;
    public GameObject battleResultPageOfPK;//pk results page
    public GameObject tea;//pk tea

    public GameObject battleField;
    /// <summary>
    /// Parents for the army items, indexed like myArmys and enemyArmys. The item at index i of both
    /// sides is created under container i, so there must be at least as many containers as the five
    /// items each side can use.
    /// </summary>
    public GameObject[] armyContainers;

    public ParticleSystem warMaskSmoke;
    public ParticleSystem warThrows;

    //skill particals
    public ParticleSystem skillVFX_rock_left;
    public ParticleSystem skillVFX_rock_right;
    public ParticleSystem skillVFX_fire_left;
    public ParticleSystem skillVFX_fire_right;
    public ParticleSystem skillVFX_splashLighting_left;
    public ParticleSystem skillVFX_splashLighting_right;
    public ParticleSystem skillVFX_bladeLight1_left;
    public ParticleSystem skillVFX_bladeLight1_right;
    public ParticleSystem skillVFX_bladeLight2_left;
    public ParticleSystem skillVFX_bladeLight2_right;
    public ParticleSystem skillVFX_bladeLight3_left;
    public ParticleSystem skillVFX_bladeLight3_right;
    public ParticleSystem skillVFX_bloodThirsty;
    public ParticleSystem skillVFX_water_left;
    public ParticleSystem skillVFX_water_right;
    public ParticleSystem skillVFX_arrowRain_left;
    public ParticleSystem skillVFX_arrowRain_right;
    public ParticleSystem skillVFX_trample;
    public ParticleSystem skillVFX_lightningChain;
    public ParticleSystem skillVFX_storm;

    /// <summary>
    /// Scroll view around battleMessage. RefreshBattleMessage pins its content to the bottom once
    /// the text needs vertical scrolling, and ResetBattleMessage pins it back to the top.
    /// </summary>
    public UIScrollView battleMessagePanel;
    public UILabel battleMessage;
    public GameObject buttonBattleFinish;
    public GameObject buttonSkipBattle;

    // BattleProgressPage
    public HeadIconForScaleItem myHeadiconItem;
    public GameObject myHp;
    public UILabel myName;
    public HeadIconForScaleItem enemyHeadiconItem;
    public GameObject enemyHp;
    public UILabel enemyName;
    public UILabel roundCount;
    public GameObject armyRects;
    public GameObject buttonStartBattle;
    /// <summary>
    /// Setup slots, indexed by a slot number from GameSystem.normalPkSoldiers minus one.
    /// ArmyUpOnClick and ArmyDownOnClick show and hide each slot's icon as its army goes onto or
    /// leaves the field.
    /// </summary>
    public PreBattleArmyItem[] preBattleArmyItems;
    public GameObject armyCirclesLeft;
    public GameObject armyCirclesRight;
    public GameObject buttonQuitBattle;
    public UIScale buttonArmyDetail;
    public GameObject buttonExpand;
    public GameObject battleMessageScrollBar;
    /// <summary>
    /// Per-position info labels: index 0 belongs to battle position 1. HideArmyDetails walks
    /// Constant.PK_ARMY_MAX_COUNT entries of each array, so both arrays must be at least that long.
    /// </summary>
    public BattleFieldArmyInfo[] battleFieldArmyInfoLeft;
    public BattleFieldArmyInfo[] battleFieldArmyInfoRight;

    public UIPanel resultClippingPanel;
    #endregion

    #region Fields
    private GameObject prefabFootArmyNear;

    /// <summary>
    /// One battle item per army type on each side, created lazily and reused across battles. The
    /// array index is the order of creation, not the battle row; the row lives in each item's Pos,
    /// numbered from 1.
    /// </summary>
    private BattleArmyItem[] myArmys = new BattleArmyItem[Constant.PK_ARMY_MAX_COUNT];
    private BattleArmyItem[] enemyArmys = new BattleArmyItem[Constant.PK_ARMY_MAX_COUNT];

    /// <summary>
    /// The two items acting in the current round, chosen by InitRoundArmy. SetArmyToPos also
    /// assigns myArmy, so during setup it points at the last item placed.
    /// </summary>
    private BattleArmyItem myArmy;
    private BattleArmyItem enemyArmy;

    /// <summary>
    /// Working positions of the acting pair. UpdatePosition changes them and copies them to the
    /// transforms every frame, so InitRoundArmy must reload them from the transforms whenever a new
    /// pair is picked.
    /// </summary>
    private Vector3 myArmyPos = new Vector3();
    private Vector3 enemyArmyPos = new Vector3();

    /// <summary>
    /// Current battle state. Change it only through ChangeState, so that EnterState runs;
    /// UpdateBattle reads it every frame.
    /// </summary>
    private BattleState currentState = BattleState.None;

    private BattlePageFlow battleFlow = BattlePageFlow.End;

    public GameObject scrollAxis;
    public GameObject scrollBG;
    public GameObject scrollBottom;
    public GameObject detailContent;
    public GameObject winTitle;
    public GameObject failTitle;
    public GameObject winTitleOfPK;
    public GameObject failTitleOfPK;

    public GameObject gainResourceRegion;
    public GameObject battleArmyInfoRegion;
    public GameObject failRegion;
    public GameObject winRegion;
    public UILabel congratulationLabel;
    public UILabel gainResourceLabel;
    public ResourceItem[] resList;
    public GameObject invadeReward;
    public UISprite getAwardSprite;
    public UILabel getAwardLabel;
    public GameObject attackRobberReward;
    public UISprite rewardIcon1;
    public UILabel rewardCount1;
    public UILabel rewardName1;
    public UISprite rewardIcon2;
    public UILabel rewardCount2;
    public UILabel rewardName2;
    public GameObject winBorderObject;
    public GameObject loseBorderObject;
    public GameObject winBackgroundObject1;
    public GameObject winBackgroundObject2;
    public GameObject winBackgroundObject3;
    public GameObject winBackgroundObject4;
    public GameObject loseBackgroundObject1;
    public GameObject loseBackgroundObject2;
    public GameObject loseBackgroundObject3;
    public GameObject loseBackgroundObject4;

    public GameObject resourceRegion;
    public UILabel  preAttackCitySuccesssLabel;
    public GameObject preAttackCitySuccessContent;

    public GameObject gainResourceButton;
    public GameObject battleArmyInfoButton;
    public UIScrollView myArmyListScrollView;

    /// <summary>
    /// Count pairs per soldier type, built from the server's army records in FightCallback. The
    /// keys decide which rows RefreshResultInfoPage lists, and ComputeArmyLose sums d1 - d2 over
    /// the values. The enemy dictionary is filled the same way from the other side's records.
    /// </summary>
    public Dictionary<SoldierId, Pair<int, int>> soldierCountChange = new Dictionary<SoldierId, Pair<int, int>>();
    public Dictionary<SoldierId, Pair<int, int>> enemySoldierCountChange = new Dictionary<SoldierId, Pair<int, int>>();

    public UILabel killEnemyCount;
    public UILabel myLoseSoldierCount;
    public UILabel cureCount;
    public UIPanel myInfoPanel;
    public UITable myArmyList;
    public ProFlareBatch flareBatch;
    public ProFlare flareCaster;
    /// <summary>
    /// Flare fade started by RefreshResultPage. SetPageVisible kills it before resetting the
    /// brightness, so that a fade left over from the last result cannot brighten the next battle.
    /// </summary>
    private Tweener mFlareTween;
    private float mFlareBrightness;

    /// <summary>
    /// Result details set by FightCallback: subLevel, the two dead counts and the two rescue
    /// counts. FightCallback zeroes them before each parse, so a key missing from the reply shows
    /// as 0 rather than as the previous battle's value.
    /// </summary>
    private int subLevel = 0;
    private int defSoldierDeadCount = 0;
    private int atkSoldierDeadCount = 0;
    private int rescueNum = 0;
    private int defRescueNum = 0;

    /// <summary>
    /// Resources gained, keyed by id, filled from the reply's ress list. The result page fills its
    /// resource slots from it in enumeration order. tutorialGainRes does the same for the tutorial
    /// reward list.
    /// </summary>
    private Dictionary<ResourceId, int> gainRes = new Dictionary<ResourceId, int>(6);//最多6种资源
    private Dictionary<ResourceId, int> tutorialGainRes = new Dictionary<ResourceId, int>(2);

    public Transform recycle;
    private GameObject prefabAllyArmySimpleItem;
    /// <summary>
    /// Pool of result-list rows. RemoveAllArmyItem moves rows here under recycle, and
    /// RefreshResultInfoPage takes from it before creating new rows, so reopening the result page
    /// does not keep adding objects.
    /// </summary>
    private Queue<ArmySimpleInfoItem> recycledItemQueue;
    private List<ArmySimpleInfoItem> armyItemList;
    private string subNick = string.Empty;

    /// <summary>
    /// Y of the meeting point for the current pair, taken from GetFightPoint. UpdatePosition bends
    /// both armies toward it, and the smoke and debris particles sit 45 units above it.
    /// </summary>
    private int currentFightPointY;
    private int pkPeerUId;
    private Cheer cheer;
    /// <summary>
    /// Set once the one-second mark of the start countdown has been handled, so the opening cheer
    /// and skill messages fire only once per battle. FightCallback clears it.
    /// </summary>
    private bool preSkillLaunched;
    private bool armyDetailIsShow;
    private GameObject resultTitle;
    /// <summary>
    /// True from ResultPageVFX until the scroll-bottom tween finishes. While it is set,
    /// BattleResultOnClick ignores clicks and Update keeps the army list hidden.
    /// </summary>
    private bool showingResultVFX;
    /// <summary>
    /// Grows by one each time the page opens; its remainder by BATTLE_FIELD_BG_MAX_COUNT picks the
    /// background.
    /// </summary>
    private int battleFieldBGIndex;
    /// <summary>
    /// Start and end values of the expand panel's height and position tweens, copied in Init.
    /// SetPageVisible restores them each time the page opens, so Init must run before the first
    /// open.
    /// </summary>
    private IntRange cachedTweenHeightValue;
    private Vector3[] cachedTweenPositioValue;
    /// <summary>
    /// Helper object that exists only to time MovedetailPanel's finish callback. TPFinish destroys
    /// it.
    /// </summary>
    private GameObject tempObj;

    /// <summary>
    /// Countdown for the skill display in LaunchSkill. The state change happens only when a
    /// positive value crosses zero, so setting it to 0 or -1 means no timed exit.
    /// </summary>
    private float skillTimer = -1;
    /// <summary>
    /// Battle slot to item: index p-1 holds the item standing at position p during setup, or null
    /// when the slot is free. ArmyUpOnClick takes the first null entry.
    /// </summary>
    private BattleArmyItem[] armyBattlePos = new BattleArmyItem[Constant.PK_ARMY_MAX_COUNT];
    /// <summary>
    /// Meeting-point y for each pair of rows. Indexes 0-4 repeat the five row y values, for the
    /// case where the sum of the two positions is even. Indexes 5-8 hold the half-way points
    /// between neighbouring rows: 0-based index 5 is (int)(0.5 * -105) = -52 and index 8 is
    /// (int)(3.5 * -105) = -367.
    /// </summary>
    private int[] fightPointY = new int[9];
    /// <summary>
    /// Resting y of each row: 0, -105, -210, -315 and -420 for positions 1 to 5.
    /// </summary>
    private int[] fightInitPosY = new int[5];
    /// <summary>
    /// The cheer clock, advanced every frame while it is above zero. The cheer phase is judged
    /// against the CHEER_TIME thresholds; -1 stops it.
    /// </summary>
    private float cheerTimer = -1;
    /// <summary>
    /// Countdown that FightCallback sets to 1.5. Update runs the opening cheer at the one-second
    /// mark and calls BattleStart when it reaches zero; -1 means idle.
    /// </summary>
    private float startTimer = -1;
    /// <summary>
    /// True while the page is in setup mode. The help and detail buttons work only then, and a
    /// replay or a fight reply clears it.
    /// </summary>
    private bool showRuleText = true;
    /// <summary>
    /// False while ResultPageVFX keeps the army list hidden. Update turns the list back on in the
    /// first frame after showingResultVFX clears.
    /// </summary>
    private bool showArmyList = true;
    #endregion

    #region Unity methods
    /// <summary>
    /// Registers the page with UISystem, loads the army and list-row prefabs, and builds the row y
    /// tables. It leaves the page hidden until SetPageVisible(true) is called.
    /// </summary>
    void Start()
    {
        UISystem.Instance.battleUI = this;
        pageGameObject.SetActive(false);

        battleSoundObject.SetActive(false);

        prefabFootArmyNear = Resources.Load("Prefab/BattleArmyNear") as GameObject;

        prefabAllyArmySimpleItem = Resources.Load("Prefab/AllyArmySimpleItem") as GameObject;
        recycledItemQueue = new Queue<ArmySimpleInfoItem>();
        armyItemList = new List<ArmySimpleInfoItem>();

        // Row y values step by ARMY_POS_Y_DISTANCE: i = 3 gives -315 in both tables.
        for (int i = 0; i < 5; i++)
        {
            fightInitPosY[i] = i * ARMY_POS_Y_DISTANCE;//a little uglt
            fightPointY[i] = i * ARMY_POS_Y_DISTANCE;
        }

        // Half-row points between neighbouring rows. For i = 6: (1 + 0.5) * -105 = -157.5, which
        // the int cast truncates to -157, between rows 2 (-105) and 3 (-210).
        for (int i = 5; i < 9; i++)
        {
            fightPointY[i] = (int)((i - 5 + 0.5f) * ARMY_POS_Y_DISTANCE);
        }
    }

    /// <summary>
    /// Per-frame driver, active only while the page is visible. It runs the start countdown, steps
    /// the battle state machine, runs the cheer cycle, and brings back the army list once the
    /// result animation is done.
    /// </summary>
    public void Update()
    {
        if (IsVisible)
        {
            //start
            if (currentState == BattleState.None && startTimer > 0)
            {
                // The countdown only runs from BattleState.None with a positive startTimer, so it
                // starts only after FightCallback has set the timer to 1.5.
                startTimer -= Time.deltaTime;

                //play pre skill msgs
                if (!preSkillLaunched && startTimer <= CHEER_TIME_1)
                {
                    // When one side has zero fighting force there is no cheer and no pre-skill
                    // message. The countdown simply runs on to zero and BattleStart takes the
                    // zero-force path.
                    if (BattleManager.zeroFightForce == 0)
                    {
                        // Entering the cheer at 4 means it lasts until 5.5, so this opening cheer
                        // is 1.5 seconds long.
                        cheerTimer = CHEER_TIME_2;
                        cheer = Cheer.Cheering;
                        AllArmyCheer(true);

                        bool preSkillMsgShow = BattleManager.PreSkillMsgShow();
                        // If there are no pre-skill messages to show, the timer is forced to -1.
                        // The check below then starts the battle in this same frame instead of
                        // waiting out the last second.
                        if (!preSkillMsgShow)
                        {
                            startTimer = -1;
                        }
                    }

                    preSkillLaunched = true;
                }

                // Setting the timer to -1 before BattleStart stops this block from running again
                // once the state is back at None.
                if (startTimer <= 0)
                {
                    startTimer = -1;
                    BattleStart();
                }
            }

            // Runs every frame, even during setup. In BattleState.None none of its cases match, so
            // nothing happens until a round begins.
            UpdateBattle();

            // Cheer cycle. Example: after a cheer the timer is reset to 1 and counts up to 4,
            // about three seconds later, when cheering starts. At 5.5 it returns to 1 and cheering
            // stops.
            if (cheer == Cheer.NoCheer)
            {
                if (cheerTimer > 0)
                {
                    cheerTimer += Time.deltaTime;
                    if (cheerTimer >= CHEER_TIME_2)
                    {
                        cheer = Cheer.Cheering;
                        AllArmyCheer(true);
                    }
                }
            }
            else
            {
                if (cheerTimer > 0)
                {
                    cheerTimer += Time.deltaTime;
                    if (cheerTimer >= CHEER_TIME_3)
                    {
                        cheerTimer = CHEER_TIME_1;
                        cheer = Cheer.NoCheer;
                        AllArmyCheer(false);
                    }
                }
            }

            // Brings the army list back once only after the result scroll animation ends. Doing it
            // earlier would show the list while the scroll is still unrolling.
            if (!showingResultVFX && !showArmyList)
            {
                showArmyList = true;
                myArmyList.gameObject.SetActive(true);
            }
        }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Must run before the page is first shown. It initialises BattleManager and the resource slots
    /// and caches the expand panel tween values that SetPageVisible restores on every open.
    /// </summary>
    public void Init()
    {
        BattleManager.Init();
        foreach(ResourceItem item in resList)
        {
            item.Init();
        }

        //cache value for HOTween
        TweenHeight tweenHeight = buttonExpand.GetComponent<UIPlayTween>().tweenTarget.GetComponent<TweenHeight>();
        // The values are copied now because the tweens are later reset and reconfigured on each
        // open, and the originals are needed to put them back.
        cachedTweenHeightValue = new IntRange();
        cachedTweenHeightValue.min = tweenHeight.from;
        cachedTweenHeightValue.max = tweenHeight.to;

        TweenPosition tweenPosition = buttonExpand.GetComponent<UIPlayTween>().tweenTarget.GetComponent<TweenPosition>();
        cachedTweenPositioValue = new Vector3[2];
        cachedTweenPositioValue[0] = tweenPosition.from;
        cachedTweenPositioValue[1] = tweenPosition.to;
    }

    /// <summary>
    /// Switches between the three stages the page shows: the live battle, the result scroll (PK or
    /// normal layout) and the end state, where only the finish button remains on the field.
    /// </summary>
    public void ShowBattlePage(BattlePageFlow flow)
    {
        battleProgressPage.SetActive(true);

        battleFlow = flow;
        switch (battleFlow)
        {
            case BattlePageFlow.Battle:
                battleResultPage.SetActive(false);
                battleResultPageOfPK.SetActive(false);
                break;
            case BattlePageFlow.Result:
                {
                    if(UISystem.Instance.preBattleUI.BattleType == BattleType.PK)
                    {
                        battleResultPageOfPK.SetActive(true);

                        RefreshResultPageOfPK();

                        buttonBattleFinish.SetActive(true);
                    }
                    else
                    {
                        battleResultPage.SetActive(true);

                        RefreshResultPage();
                    }
                }
                break;
            case BattlePageFlow.End:
                battleResultPage.SetActive(false);
                battleResultPageOfPK.SetActive(false);
                buttonBattleFinish.SetActive(true);
                // Closing the result during the robber tutorial step advances the tutorial here,
                // not in the click handler.
                if (TutorialManager.CurrentIndex == TutorialManager.Index_StartFightVSRobber)
                {
                    TutorialManager.NextStep();
                }
                break;
        }
    }
	
	/// <summary>
	/// PK result layout: win or lose music, title, border and background sets, then the shared
	/// title and scroll animation. resultTitle must be set before ResultPageVFX, which animates it.
	/// </summary>
	public void RefreshResultPageOfPK()
	{
		if (BattleManager.battleWin)
		{
	        SoundSystem.Instance.StopBgmBattle();
	        StartCoroutine(SoundSystem.Instance.PlayBgmBattleWinDelay(0.8f));
			winTitleOfPK.SetActive(true);
			failTitleOfPK.SetActive(false);
		    // ResultPageVFX and its callbacks animate whichever title object is stored here.
		    resultTitle = winTitleOfPK;

			winBorderObject.SetActive(true);
			winBackgroundObject1.SetActive(true);
			winBackgroundObject2.SetActive(true);
			winBackgroundObject3.SetActive(true);
			winBackgroundObject4.SetActive(true);
			loseBorderObject.SetActive(false);
			loseBackgroundObject1.SetActive(false);
			loseBackgroundObject2.SetActive(false);
			loseBackgroundObject3.SetActive(false);
			loseBackgroundObject4.SetActive(false);
		}
		else
		{
	        SoundSystem.Instance.StopBgmBattle();
	        StartCoroutine(SoundSystem.Instance.PlayBgmBattleLoseDelay(0.8f));
			winTitleOfPK.SetActive(false);
			failTitleOfPK.SetActive(true);
		    resultTitle = failTitleOfPK;

			winBorderObject.SetActive(false);
			winBackgroundObject1.SetActive(false);
			winBackgroundObject2.SetActive(false);
			winBackgroundObject3.SetActive(false);
			winBackgroundObject4.SetActive(false);
			loseBorderObject.SetActive(true);
			loseBackgroundObject1.SetActive(true);
			loseBackgroundObject2.SetActive(true);
			loseBackgroundObject3.SetActive(true);
			loseBackgroundObject4.SetActive(true);
		}
		
		// Unlike RefreshResultPage, this path does not call RefreshResultInfoPage, so the soldier
		// rows and counts are not refreshed for PK results.
		ResultPageVFX();
	}

    /// <summary>
    /// Normal result layout. It sets the win or lose visuals, then fills rewards and stats
    /// according to the context: an attack-city log replay, a live battle as attacker (with reward
    /// panels chosen by battle type), or anything else, which shows no reward.
    /// </summary>
    public void RefreshResultPage()
    {
        if (BattleManager.battleWin)
        {
            SoundSystem.Instance.StopBgmBattle();
            StartCoroutine(SoundSystem.Instance.PlayBgmBattleWinDelay(0.8f));
            winRegion.SetActive(true);
            failRegion.SetActive(false);
            winTitle.SetActive(true);
            failTitle.SetActive(false);
            preAttackCitySuccessContent.SetActive(false);
            congratulationLabel.gameObject.SetActive(true);

            resultTitle = winTitle;

            // The flare starts dark and HOTween raises FlareBrightness to 1 over one second after
            // a 1.2 second delay, so it peaks about 2.2 seconds after the result opens.
            FlareBrightness = 0;
            TweenParms tp = new TweenParms();
            tp.Prop("FlareBrightness", 1.0f);
            tp.Delay(1.2f);
            mFlareTween = HOTween.To(this, 1.0f, tp);

            winBorderObject.SetActive(true);
            winBackgroundObject1.SetActive(true);
            winBackgroundObject2.SetActive(true);
            winBackgroundObject3.SetActive(true);
            winBackgroundObject4.SetActive(true);
            loseBorderObject.SetActive(false);
            loseBackgroundObject1.SetActive(false);
            loseBackgroundObject2.SetActive(false);
            loseBackgroundObject3.SetActive(false);
            loseBackgroundObject4.SetActive(false);
        }
        else
        {
            SoundSystem.Instance.StopBgmBattle();
            StartCoroutine(SoundSystem.Instance.PlayBgmBattleLoseDelay(0.8f));
            winRegion.SetActive(false);
            failRegion.SetActive(true);
            winTitle.SetActive(false);
            failTitle.SetActive(true);
            resultTitle = failTitle;

            winBorderObject.SetActive(false);
            winBackgroundObject1.SetActive(false);
            winBackgroundObject2.SetActive(false);
            winBackgroundObject3.SetActive(false);
            winBackgroundObject4.SetActive(false);
            loseBorderObject.SetActive(true);
            loseBackgroundObject1.SetActive(true);
            loseBackgroundObject2.SetActive(true);
            loseBackgroundObject3.SetActive(true);
            loseBackgroundObject4.SetActive(true);
        }

        // An attack-city log replay takes precedence over the attacker and defender branches. Only
        // its pre-attack-city case shows the gained resources.
        if (UISystem.Instance.attackCityUI.ShowPKLog)
        {
            if (UISystem.Instance.preBattleUI.BattleType != BattleType.PreAttackCity)
            {
                RefreshResultInfoPage(false);
            }
            else
            {
                if (BattleManager.battleWin)
                {
                    congratulationLabel.gameObject.SetActive(false);
                    preAttackCitySuccessContent.SetActive(true);
                    preAttackCitySuccesssLabel.text = string.Format(LocalizationTool.GetText("pre_attack_city_success_"), UISystem.Instance.preBattleUI.PreAttackCityTarget);
                }

                attackRobberReward.SetActive(false);

                // Fills the resource slots in the enumeration order of gainRes and hides every
                // unused slot. With two gained resources, slots 0 and 1 show them and the rest are
                // hidden.
                int index = 0;
                foreach (KeyValuePair<ResourceId, int> kpt in gainRes)
                {
                    resList[index].gameObject.SetActive(true);
                    resList[index].nameLabel.text = GameSystem.Resources[kpt.Key].NameText;
                    resList[index].sprite.spriteName = GameSystem.Resources[kpt.Key].SpriteNameText;
                    resList[index].sprite.MakePixelPerfect();
                    resList[index].NumberText = kpt.Value.ToString();
                    index++;
                }
                for (; index < resList.Length; index++)
                {
                    resList[index].gameObject.SetActive(false);
                }

                RefreshResultInfoPage(true);
            }
        }
        else if (BattleManager.iAmAttacker)
        {
            // The win message depends on whether the player's sub-city count has already reached
            // its limit. Below the limit, the city detail page is forced to refresh its sub-city
            // data.
            if (City.SubCityCount >= City.SubCityLimit)
            {
                congratulationLabel.text = LocalizationTool.GetText("battle_win_no_gain");
            }
            else
            {
                UISystem.Instance.cityDetailUI.ForceUpdateSubCity();
                congratulationLabel.text = LocalizationTool.GetText("battle_win_gain");
            }

            if (UISystem.Instance.preBattleUI.BattleType == BattleType.Invade)
            {
                invadeReward.SetActive(true);
                attackRobberReward.SetActive(false);

                gainResourceLabel.gameObject.SetActive(true);
                gainResourceLabel.text = LocalizationTool.GetText("battle_win_gain_resource");

                var cld = DataManager.GetCityLevelData(subLevel);
                string title = City.GetCityClassText(cld.Class);

                // The award text is the sub-city nick, its class title, and a bracketed localized
                // name looked up with the key city_level_name_ followed by the level number.
                getAwardLabel.text = string.Format("{0}{1}\n({2})", subNick, title, LocalizationTool.GetText("city_level_name_" + subLevel.ToString()));

                // The class icon index is capped at 9: class 4 uses icon_city_class_4, and class
                // 12 also uses icon_city_class_9.
                getAwardSprite.spriteName = string.Format("icon_city_class_{0}", (cld.Class < 9 ? cld.Class : 9));
            }
            else if (UISystem.Instance.preBattleUI.BattleType == BattleType.AttackRobber)
            {
                invadeReward.SetActive(false);
                attackRobberReward.SetActive(true);

                congratulationLabel.gameObject.SetActive(true);
                congratulationLabel.text = LocalizationTool.GetText("battle_win_gain_award");

                gainResourceLabel.text = LocalizationTool.GetText("battle_win_gain_resource");

                // Robber rewards come from the robber item currently selected on the pre-battle
                // page, not from the server reply. That item must still be set when the result is
                // drawn.
                ResourceId rewardId1 = PreBattleUI.currentRobberItem.Robber.rewardId1;
                ResourceId rewardId2 = PreBattleUI.currentRobberItem.Robber.rewardId2;
                int rewardCountValue1 = PreBattleUI.currentRobberItem.Robber.rewardCount1;
                int rewardCountValue2 = PreBattleUI.currentRobberItem.Robber.rewardCount2;

                rewardIcon1.spriteName = GameSystem.Resources[rewardId1].SpriteNameText;
                rewardCount1.text = string.Format("X {0}", rewardCountValue1);
                rewardName1.text = GameSystem.Resources[rewardId1].NameText;

                rewardIcon2.spriteName = GameSystem.Resources[rewardId2].SpriteNameText;
                rewardCount2.text = string.Format("X {0}", rewardCountValue2);
                rewardName2.text = GameSystem.Resources[rewardId2].NameText;
            }
            else if (UISystem.Instance.preBattleUI.BattleType == BattleType.TutorialVSZhangJiaoAgain)
            {
                invadeReward.SetActive(false);
                attackRobberReward.SetActive(true);

                gainResourceLabel.text = LocalizationTool.GetText("battle_win_gain_resource");

                // Only the first two tutorial rewards are shown: the first fills the slot-1
                // widgets, the second fills slot 2 and ends the loop, and any further entries are
                // ignored.
                int index = 0;
                foreach (KeyValuePair<ResourceId, int> kpt in tutorialGainRes)
                {
                    if (index == 0)
                    {
                        ResourceId rewardId1 = kpt.Key;
                        int rewardCountValue1 = kpt.Value;

                        rewardIcon1.spriteName = GameSystem.Resources[rewardId1].SpriteNameText;
                        rewardCount1.text = string.Format("X {0}", rewardCountValue1);
                        rewardName1.text = GameSystem.Resources[rewardId1].NameText;
                    }
                    else
                    {
                        ResourceId rewardId2 = kpt.Key;
                        int rewardCountValue2 = kpt.Value;

                        rewardIcon2.spriteName = GameSystem.Resources[rewardId2].SpriteNameText;
                        rewardCount2.text = string.Format("X {0}", rewardCountValue2);
                        rewardName2.text = GameSystem.Resources[rewardId2].NameText;
                        break;
                    }

                    index++;
                }
                congratulationLabel.text = LocalizationTool.GetText("battle_win_gain_award");
            }

            // The attacker paths fill the same resource slots from gainRes whatever the battle
            // type, then open the info page with its reward section.
            int index1 = 0;
            foreach (KeyValuePair<ResourceId, int> kpt in gainRes)
            {
                resList[index1].gameObject.SetActive(true);
                resList[index1].nameLabel.text = GameSystem.Resources[kpt.Key].NameText;
                resList[index1].sprite.spriteName = GameSystem.Resources[kpt.Key].SpriteNameText;
                resList[index1].sprite.MakePixelPerfect();
                resList[index1].NumberText = kpt.Value.ToString();
                index1++;
            }
            for (; index1 < resList.Length; index1++)
            {
                resList[index1].gameObject.SetActive(false);
            }

            RefreshResultInfoPage(true);
        }
        else
        {
            // Defenders see the info page without a reward section.
            RefreshResultInfoPage(false);
        }
    }

    /// <summary>
    /// 刷新结果页的信息内容页
    /// </summary>
    public void RefreshResultInfoPage(bool showReward = true)
    {
        // Stats are shown from the viewer's side: as attacker, the kill count is the defender's
        // dead, and as defender it is the attacker's dead. If either side had zero fighting force,
        // all three counts show 0.
        if (BattleManager.zeroFightForce == 0)
        {
            killEnemyCount.text = string.Format("{0}", BattleManager.iAmAttacker ? defSoldierDeadCount : atkSoldierDeadCount);
            myLoseSoldierCount.text = string.Format("{0}", ComputeArmyLose());
            cureCount.text = string.Format("{0}", BattleManager.iAmAttacker ? rescueNum : defRescueNum);
        }
        else
        {
            killEnemyCount.text = "0";
            myLoseSoldierCount.text = "0";
            cureCount.text = "0";
        }

        // Rebuilds the soldier rows, one for each entry in GameSystem.Soldiers that has a key in
        // soldierCountChange, in GameSystem.Soldiers order. Pooled rows are reused before new ones
        // are created.
        RemoveAllArmyItem();
        foreach (Soldier soldier in GameSystem.Soldiers.Values)
        {
            if (soldierCountChange.ContainsKey(soldier.Id))
            {
                ArmySimpleInfoItem armyItem = null;
                if (recycledItemQueue.Count > 0)
                {
                    armyItem = recycledItemQueue.Dequeue();
                    armyItem.transform.parent = myArmyList.transform;
                }
                else
                {
                    GameObject obj = NGUITools.AddChild(myArmyList.gameObject, prefabAllyArmySimpleItem);
                    armyItem = obj.GetComponent<ArmySimpleInfoItem>();
                }

                armyItem.NameText = soldier.NameText;
                armyItem.SpriteNameText = soldier.SpriteNameText;

                // The outer check already confirmed the key, so the choice rests on
                // zeroFightForce. In the zero-force case both numbers show the current invade
                // storage population instead of the counts from the server.
                if (soldierCountChange.ContainsKey(soldier.Id) && BattleManager.zeroFightForce == 0)
                {
                    armyItem.NumberText = string.Format("{0}", soldierCountChange[soldier.Id].d1);
                    armyItem.NumberText2 = string.Format("{0}", soldierCountChange[soldier.Id].d2);
                }
                else
                {
                    armyItem.NumberText = string.Format("{0}", soldier.InvadeSoldierStorage.PopulationCount);
                    armyItem.NumberText2 = string.Format("{0}", soldier.InvadeSoldierStorage.PopulationCount);
                }
                armyItemList.Add(armyItem);
            }
        }

        myArmyList.Reposition();

        // The detail content sits at y 0, the resource view, when rewards are shown, and at y 700,
        // the army info view, when they are not. MovedetailPanel tweens between the same two
        // values.
        Vector3 pos = detailContent.transform.localPosition;

        if (showReward)
        {
            pos.y = 0;

            gainResourceButton.SetActive(true);
            if (TutorialManager.CurrentIndex == TutorialManager.Index_StartFightVSZhangJiao + 1)
            {
                battleArmyInfoButton.SetActive(false);
            }
            else
            {
                battleArmyInfoButton.SetActive(true);
            }
        }
        else
        {
            pos.y = 700;

            gainResourceButton.SetActive(false);
        }

        detailContent.transform.localPosition = pos;

        // PK shows the tea object in place of the detail content. ResultPageVFX hides both
        // straight away, and ScrollBGAlphaFinish repeats this choice when the scroll opens.
        if (UISystem.Instance.preBattleUI.BattleType == BattleType.PK)
        {
            detailContent.gameObject.SetActive(false);
            tea.gameObject.SetActive(true);
        }
        else
        {
            detailContent.gameObject.SetActive(true);
            tea.gameObject.SetActive(false);
        }

        ResultPageVFX();
    }

    /// <summary>
    /// Starts two tween chains for the result. The title chain: the title fades in, drops from 3x
    /// scale to 1x and moves from y 252 to 302, then the scroll axis pops open. The background
    /// chain: the clipping panel fades in over 0.9 seconds, then the scroll bottom unrolls. The
    /// army list and both contents stay hidden until the chains show them.
    /// </summary>
    public void ResultPageVFX()
    {
        showingResultVFX = true;

        showArmyList = false;
        myArmyList.gameObject.SetActive(false);

        scrollAxis.SetActive(false);
        scrollBG.SetActive(false);
        detailContent.gameObject.SetActive(false);
        tea.gameObject.SetActive(false);

        // Rolls the scroll bottom up to y 268 so that ScrollBGAlphaFinish can unroll it downward
        // from there.
        Vector3 pos = scrollBottom.transform.localPosition;
        pos.y = 268;
        scrollBottom.transform.localPosition = pos;

        pos = resultTitle.transform.localPosition;
        pos.y = 252;
        resultTitle.transform.localPosition = pos;

        // The title starts at y 252 and tweens to 302 in 0.2 seconds, while HOTween shrinks it
        // from 3x to 1x over 0.3 seconds.
        pos.y = 302;
        TweenPosition.Begin(resultTitle, 0.2f, pos);
        TweenAlpha tweenAlpha = TweenAlpha.Begin(resultTitle, 0.3f, 1);
        tweenAlpha.from = 0;
        // The last argument registers the callback as one-shot, so repeated result pages do not
        // stack callbacks on the same tween.
        EventDelegate.Add(tweenAlpha.onFinished, TitleScaleFinish, true);
        resultTitle.transform.localScale = new Vector3(3,3,1);
        TweenParms tparms = new TweenParms();
        tparms.Prop("localScale", new Vector3(1, 1, 1)).Ease(EaseType.EaseInOutQuad).Delay(0);
        HOTween.To(resultTitle.transform, 0.3f, tparms);
        Debug.LogWarning(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
        // The background chain runs in parallel with the title chain, and its 0.9 second fade is
        // what gates the scroll unrolling.
        tweenAlpha = TweenAlpha.Begin(resultClippingPanel.gameObject, 0.9f, 1);
        tweenAlpha.from = 0;
        EventDelegate.Add(tweenAlpha.onFinished, ScrollBGAlphaFinish, true);
    }

    /// <summary>
    /// Fades the title from 1 to 1 for 0.3 seconds. The visible alpha does not change; the tween
    /// only adds a pause before the next step.
    /// </summary>
    private void TitleScaleFinish()
    {
        TweenAlpha tweenAlpha = TweenAlpha.Begin(resultTitle, 0.3f, 1);
        tweenAlpha.from = 1;
        EventDelegate.Add(tweenAlpha.onFinished, TitleScaleFinish2, true);
    }

    /// <summary>
    /// Re-issues the move to y 302 so that its onFinished hook can start the scroll axis animation.
    /// </summary>
    private void TitleScaleFinish2()
    {
        Vector3 pos = resultTitle.transform.localPosition;
        pos.y = 302;
        TweenPosition tweenPos = TweenPosition.Begin(resultTitle, 0.2f, pos);
        EventDelegate.Add(tweenPos.onFinished, TitlePosFinish, true);
    }

    /// <summary>
    /// Shows the scroll axis and scales it from 0.5x to a 1.1x overshoot in 0.25 seconds;
    /// ScrollBGScaleFinish then settles it at 1x.
    /// </summary>
    private void TitlePosFinish()
    {
        scrollAxis.SetActive(true);

        Vector3 pos = scrollBottom.transform.localPosition;
        pos.y = 268;
        scrollBottom.transform.localPosition = pos;

        TweenScale tweenScale = TweenScale.Begin(scrollAxis, 0.25f, new Vector3(1.1f, 1.1f, 1));
        tweenScale.from = new Vector3(0.5f, 0.5f, 1);
        EventDelegate.Add(tweenScale.onFinished, ScrollBGScaleFinish, true);
    }

    /// <summary>
    /// Settles the overshoot back to 1x in 0.15 seconds.
    /// </summary>
    private void ScrollBGScaleFinish()
    {
        TweenScale tweenScale = TweenScale.Begin(scrollAxis, 0.15f, new Vector3(1, 1, 1));
    }

    /// <summary>
    /// Shows the scroll background, picks the tea or detail content for this battle type, and
    /// unrolls the scroll bottom from y 268 to -390 over 0.6 seconds.
    /// </summary>
    private void ScrollBGAlphaFinish()
    {
        scrollBG.SetActive(true);

        if (UISystem.Instance.preBattleUI.BattleType == BattleType.PK)
        {
            detailContent.gameObject.SetActive(false);
            tea.gameObject.SetActive(true);
        }
        else
        {
            detailContent.gameObject.SetActive(true);
            tea.gameObject.SetActive(false);
        }

        // TweenPosition.Begin takes the target value, and from is then overwritten with 268, so
        // the tween runs downward from the rolled-up position.
        Vector3 pos = scrollBottom.transform.localPosition;
        pos.y = -390;

        TweenPosition tweenPos = TweenPosition.Begin(scrollBottom, 0.6f, pos);
        pos.y = 268;
        tweenPos.from = pos;

        EventDelegate.Add(tweenPos.onFinished, ScrollBGPosFinish, true);
    }

    /// <summary>
    /// The end of the background chain. It allows the result to be closed and, on the two
    /// end-battle tutorial steps, advances the tutorial.
    /// </summary>
    private void ScrollBGPosFinish()
    {
        showingResultVFX = false;
        if (TutorialManager.CurrentIndex == TutorialManager.Index_EndBattle 
            || TutorialManager.CurrentIndex == TutorialManager.Index_EndBattleAgain)
        {
            TutorialManager.NextStep();
        }
    }

    /// <summary>
    /// Total of d1 - d2 over every pair in soldierCountChange. For example, pairs (120, 85) and
    /// (40, 40) give 35 + 0 = 35. An empty dictionary gives 0.
    /// </summary>
    public int ComputeArmyLose()
    {
        int result = 0;
        Dictionary<SoldierId, Pair<int, int>> valueSet = soldierCountChange;

        foreach (Pair<int, int> p in valueSet.Values)
        {
            result += p.d1 - p.d2;
        }
        return result;
    }

    /// <summary>
    /// Moves every active row into the pool, reparenting it under recycle, then empties the active
    /// list. Pooled rows are reused by the next RefreshResultInfoPage.
    /// </summary>
    public void RemoveAllArmyItem()
    {
        foreach (ArmySimpleInfoItem item in armyItemList)
        {
            recycledItemQueue.Enqueue(item);
            item.transform.parent = recycle;
        }
        armyItemList.Clear();
    }

    /// <summary>
    /// Builds the setup screen. It frees all battle slots, resets every setup slot, then for each
    /// entry of GameSystem.normalPkSoldiers fills setup slot Value - 1. Army types with troops get
    /// a hidden battle item and a left info label; empty types are marked as not available.
    /// </summary>
    public void InitMyArmys()
    {
        for (int i = 0; i < armyBattlePos.Length; i++)
        {
            armyBattlePos[i] = null;
        }

        foreach (PreBattleArmyItem item in preBattleArmyItems)
        {
            item.SoldierId = SoldierId.None;
            item.armyIcon.gameObject.SetActive(false);
            item.numLabel.gameObject.SetActive(false);
            item.EnableArmy = true;
        }

        int index = 0; 
        // Index counts only army types that have troops. When a sixth such type comes up, the loop
        // ends there, so later entries do not get their setup slot filled either.
        foreach (KeyValuePair<SoldierId, int> kp in GameSystem.normalPkSoldiers)
        {
            preBattleArmyItems[kp.Value - 1].armyIcon.gameObject.SetActive(true);
            preBattleArmyItems[kp.Value - 1].numLabel.gameObject.SetActive(true);
            preBattleArmyItems[kp.Value - 1].SoldierId = kp.Key;
            preBattleArmyItems[kp.Value - 1].NumberText = string.Format("{0}x{1}", GameSystem.Soldiers[kp.Key].SimpleNameText, GameSystem.Soldiers[kp.Key].InvadeSoldierStorage.PopulationCount);//new

            // Item index i takes the i-th non-empty army type, so item numbering is independent of
            // the setup slot numbers.
            if (!GameSystem.Soldiers[kp.Key].InvadeSoldierStorage.IsEmpty)
            {
                if (index >= 5)
                {
                    break;
                }
                else
                {
                    if (myArmys[index] == null)
                    {
                        // New items for my side get a negative x scale, so the same prefab faces
                        // the opposite way from enemy items, which keep the prefab's scale.
                        myArmys[index] = NGUITools.AddChild(armyContainers[index], prefabFootArmyNear).GetComponent<BattleArmyItem>();
                        Vector3 scale = myArmys[index].transform.localScale;
                        scale.x = -Mathf.Abs(scale.x);
                        myArmys[index].transform.localScale = scale;
                    }
                    // Position 0 makes SetArmyToPos skip the row y and the slot bookkeeping. The
                    // item is then hidden, so it only appears when the player picks it in
                    // ArmyUpOnClick.
                    SetArmyToPos(myArmys[index], GameSystem.Soldiers[kp.Key], 0);
                    myArmys[index].gameObject.SetActive(false);
                    myArmys[index].Run = false;

                    Soldier s = GameSystem.Soldiers[kp.Key];
                    if (s != null)
                    {
                        battleFieldArmyInfoLeft[index].SoldierLabel = string.Format("{0}{1}{2} [ffe700]x{3}[-]", s.SimpleNameText, s.DisplayLevel, TextManager.GetText("level"), s.InvadeSoldierStorage.PopulationCount);
                        battleFieldArmyInfoLeft[index].HeroLabel = string.Empty;
                        foreach (Hero h in s.InvadeSoldierStorage.Heros)
                        {
                            battleFieldArmyInfoLeft[index].HeroLabel = string.Format("{0}{1}  ", battleFieldArmyInfoLeft[index].HeroLabel, h.NameText);
                        }
                    }

                    ++index;
                }
            }
            else
            {
                preBattleArmyItems[kp.Value - 1].EnableArmy = false;
            }
        }

        // Hides items left from a larger earlier army, so they do not remain on the field.
        for (; index < Constant.PK_ARMY_MAX_COUNT; index++)
        {
            if (myArmys[index] != null)
            {
                myArmys[index].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Lays out my side for a replay. The first five soldiers with troops or heroes get items at
    /// their server positions. The active items are then sorted by position and renumbered 1 to n
    /// without gaps, so the left info labels line up with the rows.
    /// </summary>
    public void InitReplayMyArmys()
    {
        int index = 0;
        // soldierIndex advances for every soldier, skipped ones included, because MySoldierPos
        // lists one position per soldier of the army list.
        int soldierIndex = 0;
        List<Soldier> soldiers = UISystem.Instance.preBattleUI.CurrentOriginMyArmys;
        foreach (Soldier soldier in soldiers)
        {
            if (soldier.InvadeSoldierStorage.PopulationCount > 0 || soldier.InvadeSoldierStorage.Heros.Count > 0)
            {
                if (index >= 5)
                {
                    break;
                }
                else
                {
                    if (myArmys[index] == null)
                    {
                        myArmys[index] = NGUITools.AddChild(armyContainers[index], prefabFootArmyNear).GetComponent<BattleArmyItem>();
                        Vector3 scale = myArmys[index].transform.localScale;
                        scale.x = -Mathf.Abs(scale.x);
                        myArmys[index].transform.localScale = scale;
                    }
                    myArmy = myArmys[index];

                    myArmy.gameObject.SetActive(true);
                    myArmy.Run = false;
                    myArmy.Soldier = soldier;
                    myArmy.Pos = UISystem.Instance.preBattleUI.MySoldierPos[soldierIndex];
                    myArmy.Reset();

                    myArmyPos.x = -ARMY_INIT_POS_X;
                    myArmyPos.y = (myArmy.Pos - 1) * ARMY_POS_Y_DISTANCE;

                    myArmy.transform.localPosition = myArmyPos;

                    ++index;
                }
            }

            ++soldierIndex;
        }

        for (; index < Constant.PK_ARMY_MAX_COUNT; index++)
        {
            if (myArmys[index] != null)
            {
                myArmys[index].gameObject.SetActive(false);
            }
        }

        // Sorting by Pos into a fixed array needs every active Pos to be between 1 and
        // PK_ARMY_MAX_COUNT and unique; a duplicate would overwrite an entry.
        BattleArmyItem[] armyOrder = new BattleArmyItem[Constant.PK_ARMY_MAX_COUNT];
        foreach (BattleArmyItem army in myArmys)
        {
            if (army != null && army.gameObject.activeSelf)
            {
                armyOrder[army.Pos - 1] = army;
            }
        }

        soldierIndex = 0;
        foreach (BattleArmyItem army in armyOrder)
        {
            if (army != null && army.gameObject.activeSelf)
            {
                Soldier s = null;
                foreach (Soldier soldier in soldiers)
                {
                    if(soldier.Id == army.SoldierId)
                    {
                        s = soldier;
                        break;
                    }
                }
                if (s != null)
                {
                    battleFieldArmyInfoLeft[soldierIndex].SoldierLabel = string.Format("{0}{1}{2} x{3}", s.SimpleNameText, s.DisplayLevel, TextManager.GetText("level"), s.InvadeSoldierStorage.PopulationCount);
                    battleFieldArmyInfoLeft[soldierIndex].HeroLabel = string.Empty;
                    foreach (Hero h in s.InvadeSoldierStorage.Heros)
                    {
                        battleFieldArmyInfoLeft[soldierIndex].HeroLabel = string.Format("{0}{1}  ", battleFieldArmyInfoLeft[soldierIndex].HeroLabel, h.NameText);
                    }
                }

                // Positions are renumbered without gaps: armies at server positions 2 and 5 become
                // rows 1 and 2, at y 0 and -105.
                ++soldierIndex;
                army.Pos = soldierIndex;

                myArmyPos.x = -ARMY_INIT_POS_X;
                myArmyPos.y = (army.Pos - 1) * ARMY_POS_Y_DISTANCE;

                army.transform.localPosition = myArmyPos;
            }
        }
    }

    /// <summary>
    /// Same layout as InitReplayMyArmys but for the enemy: the source is CurrentOriginEnemyArmys,
    /// the items keep the prefab's facing, and the rows sit at x +310. battleStarted is not read.
    /// </summary>
    public void InitEnemyArmys(bool battleStarted)
    {
        int index = 0;
        int soldierIndex = 0;
        List<Soldier> soldiers = UISystem.Instance.preBattleUI.CurrentOriginEnemyArmys;
		// Returns without touching the items when no enemy list has been built, so whatever the
		// items showed before stays visible.
		if(soldiers == null)
		{
			return;
		}
        foreach (Soldier soldier in soldiers)
        {
            if (soldier.InvadeSoldierStorage.PopulationCount > 0 || soldier.InvadeSoldierStorage.Heros.Count > 0)
            {
                if (index >= 5)
                {
                    break;
                }
                else
                {
                    if (enemyArmys[index] == null)
                    {
                        // Enemy items share the containers of my side's items at the same index.
                        enemyArmys[index] = NGUITools.AddChild(armyContainers[index], prefabFootArmyNear).GetComponent<BattleArmyItem>();
                    }
                    enemyArmy = enemyArmys[index];

				    enemyArmy.gameObject.SetActive(true);
                    enemyArmy.Run = false;
                    enemyArmy.Soldier = soldier;
                    enemyArmy.Pos = UISystem.Instance.preBattleUI.EnemySoldierPos[soldierIndex];
                    enemyArmy.Reset();
                    ++index;
                }
            }

            ++soldierIndex;
        }

        for (; index < Constant.PK_ARMY_MAX_COUNT; index++)
        {
            if (enemyArmys[index] != null)
            {
                enemyArmys[index].gameObject.SetActive(false);
            }
        }

        // As on my side, items are sorted by Pos and renumbered from 1, and each label is written
        // to the right info slot for its row.
        BattleArmyItem[] armyOrder = new BattleArmyItem[Constant.PK_ARMY_MAX_COUNT];
        foreach (BattleArmyItem army in enemyArmys)
        {
            if (army != null && army.gameObject.activeSelf)
            {
                armyOrder[army.Pos - 1] = army;
            }
        }

        soldierIndex = 0;
        foreach (BattleArmyItem army in armyOrder)
        {
            if (army != null && army.gameObject.activeSelf)
            {
                Soldier s = null;
                foreach (Soldier soldier in soldiers)
                {
                    if (soldier.Id == army.SoldierId)
                    {
                        s = soldier;
                        break;
                    }
                }
                if (s != null)
                {
                    battleFieldArmyInfoRight[soldierIndex].SoldierLabel = string.Format("{0}{1}{2} x{3}", s.SimpleNameText, s.DisplayLevel, TextManager.GetText("level"), s.InvadeSoldierStorage.PopulationCount);
                    battleFieldArmyInfoRight[soldierIndex].HeroLabel = string.Empty;
                    foreach (Hero h in s.InvadeSoldierStorage.Heros)
                    {
                        battleFieldArmyInfoRight[soldierIndex].HeroLabel = string.Format("{0}{1} ", battleFieldArmyInfoRight[soldierIndex].HeroLabel, h.NameText);
                    }
                }

                ++soldierIndex;
                army.Pos = soldierIndex;

                enemyArmyPos.x = ARMY_INIT_POS_X;
                enemyArmyPos.y = (army.Pos - 1) * ARMY_POS_Y_DISTANCE;
                army.transform.localPosition = enemyArmyPos;
            }
        }
    }

    /// <summary>
    /// Picks the active items whose SoldierId matches each side's id for this round and takes their
    /// current transform positions as the working positions. If there is no match, the previous
    /// item stays selected.
    /// </summary>
    public void InitRoundArmy(SoldierId myId, SoldierId enemyId)
    {
        foreach (BattleArmyItem army in myArmys)
        {
            if (army != null && army.gameObject.activeSelf && myId == army.SoldierId)
            {
                myArmy = army;
                myArmyPos = army.transform.localPosition;
                break;
            }
        }

        foreach (BattleArmyItem army in enemyArmys)
        {
            if (army != null && army.gameObject.activeSelf && enemyId == army.SoldierId)
            {
                enemyArmy = army;
                enemyArmyPos = army.transform.localPosition;
                break;
            }
        }
    }

    /// <summary>
    /// Returns the field to a clean battle view. It hides the result pages and the skip and finish
    /// buttons, stops and hides the battle and skill particles, and clears every army's buff
    /// effects.
    /// </summary>
    public void ResetBase()
    {
        ShowBattlePage(BattlePageFlow.Battle);

        buttonSkipBattle.SetActive(false);
        buttonBattleFinish.SetActive(false);

        warMaskSmoke.Stop();
        warMaskSmoke.gameObject.SetActive(false);

        warThrows.Stop();
        warThrows.gameObject.SetActive(false);

        skillVFX_rock_left.Stop();
        skillVFX_rock_left.gameObject.SetActive(false);

        skillVFX_trample.Stop();
        skillVFX_trample.gameObject.SetActive(false);

        skillVFX_water_right.Stop();
        skillVFX_water_right.gameObject.SetActive(false);
        skillVFX_water_left.Stop();
        skillVFX_water_left.gameObject.SetActive(false);

        skillVFX_storm.Stop();
        skillVFX_storm.gameObject.SetActive(false);

        skillVFX_fire_left.Stop();
        skillVFX_fire_left.gameObject.SetActive(false);

        skillVFX_splashLighting_left.Stop();
        skillVFX_splashLighting_left.gameObject.SetActive(false);

        skillVFX_lightningChain.Stop();
        skillVFX_lightningChain.gameObject.SetActive(false);

        skillVFX_bladeLight1_left.Stop();
        skillVFX_bladeLight1_left.gameObject.SetActive(false);
        skillVFX_bladeLight1_right.Stop();
        skillVFX_bladeLight1_right.gameObject.SetActive(false);

        skillVFX_bladeLight2_left.Stop();
        skillVFX_bladeLight2_left.gameObject.SetActive(false);
        skillVFX_bladeLight2_right.Stop();
        skillVFX_bladeLight2_right.gameObject.SetActive(false);

        skillVFX_bladeLight3_left.Stop();
        skillVFX_bladeLight3_left.gameObject.SetActive(false);
        skillVFX_bladeLight3_right.Stop();
        skillVFX_bladeLight3_right.gameObject.SetActive(false);

        skillVFX_arrowRain_left.Stop();
        skillVFX_arrowRain_left.gameObject.SetActive(false);
        skillVFX_arrowRain_right.Stop();
        skillVFX_arrowRain_right.gameObject.SetActive(false);

        // Clearing buff effects on both sides stops buff effects from one battle showing on reused
        // items in the next.
        foreach (BattleArmyItem army in myArmys)
        {
            if (army != null)
            {
                army.ClearVFXs();
            }
        }
        foreach (BattleArmyItem army in enemyArmys)
        {
            if (army != null)
            {
                army.ClearVFXs();
            }
        }
    }

    /// <summary>
    /// Prepares for a fresh run: clean field, enemy layout, state None and an empty message log.
    /// Both health bars are reset to full.
    /// </summary>
    public void Reset(bool battleStarted)
    {
        ResetBase();

        InitEnemyArmys(battleStarted);
        ChangeState(BattleState.None);
        ResetBattleMessage();
        // BattleManager is reset with the inverse flag, so the setup-time call from SetPageVisible
        // passes true and the call from BattleStart passes false.
        BattleManager.Reset(!battleStarted);
        RefreshHpBar(true, 1.0f);
        RefreshHpBar(false, 1.0f);
    }

    /// <summary>
    /// Closes every detail view and arrow on both sides, up to PK_ARMY_MAX_COUNT positions each.
    /// </summary>
    private void HideArmyDetails()
    {
        for (int i = 0; i < Constant.PK_ARMY_MAX_COUNT; i++)
        {
            battleFieldArmyInfoRight[i].DetailIsShow = false;
            battleFieldArmyInfoRight[i].ShowDetail(false);
            battleFieldArmyInfoLeft[i].ShowDetail(false);
            battleFieldArmyInfoLeft[i].HideAllArrow();
        }
    }

    /// <summary>
    /// On show, rotates the background, switches the game state to battle and sets the page up
    /// either for army setup or for a log replay, resetting the message area, music and flare. On
    /// hide, it returns the game to the menu state and may reopen the city page so the robber
    /// notice can be shown.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        UISystem.Instance.mainUI.ShowTopResourceList(!visible);

        if (visible)
        {
            // Background choice: index 0 shows battle_field1, 1 shows 2, 2 shows 3, and 3 wraps
            // back to battle_field1.
            battleFieldBG.spriteName = string.Format("battle_field{0}", battleFieldBGIndex % BATTLE_FIELD_BG_MAX_COUNT + 1);
            battleFieldBGIndex++;

            HideArmyDetails();
            GameSystem.ChangeState(GameState.Battle);

            roundCount.text = string.Format("{0}", BattleManager.NumToChineseNum(0));

            // Mail and attack-city log replays skip setup: their layout comes from the server
            // lists, so InitReplayMyArmys is used instead of the setup slots.
            if (!UISystem.Instance.mailUI.showPkLog && !UISystem.Instance.attackCityUI.ShowPKLog)
            {
                armyCirclesLeft.SetActive(true);
                armyCirclesRight.SetActive(true);
                buttonStartBattle.SetActive(true);
                armyRects.SetActive(true);
                buttonQuitBattle.SetActive(true);
                buttonExpand.SetActive(false);
                battleMessageScrollBar.SetActive(false);
                buttonArmyDetail.gameObject.SetActive(true);

                InitMyArmys();

                showRuleText = true;
            }
            else
            {
                showRuleText = false;

                HidePrepareContent();

                InitReplayMyArmys();

                buttonExpand.SetActive(true);
                battleMessageScrollBar.SetActive(true);
                buttonArmyDetail.gameObject.SetActive(false);
            }

            // The expand tweens are turned off and reset to the cached start values, and the
            // target sprite is set straight to the start height and position, so an expansion left
            // from the last visit does not carry over.
            buttonExpand.GetComponent<UIToggle>().value = true;
            UISprite sprite = buttonExpand.GetComponent<UIPlayTween>().tweenTarget.GetComponent<UISprite>();
            TweenHeight height = buttonExpand.GetComponent<UIPlayTween>().tweenTarget.GetComponent<TweenHeight>();
            height.enabled = false;
            height.from = cachedTweenHeightValue.min;
            height.to = cachedTweenHeightValue.max;
            height.ResetToBeginning();
            sprite.height = cachedTweenHeightValue.min;

            TweenPosition position = buttonExpand.GetComponent<UIPlayTween>().tweenTarget.GetComponent<TweenPosition>();
            position.enabled = false;
            position.from = cachedTweenPositioValue[0];
            position.to = cachedTweenPositioValue[1];
            position.ResetToBeginning();
            sprite.transform.localPosition = cachedTweenPositioValue[0];
            
            armyDetailIsShow = false;
            buttonArmyDetail.StartScale();

            // Runs after the layout above because it lays out the enemy and resets BattleManager
            // for a run that has not started yet.
            Reset(false);

            battleMessage.text = LocalizationTool.GetText("battle_prompt");
            battleMessagePanel.ResetPosition();

            // Starting at 1 gives a three-second pause before the first idle cheer.
            cheerTimer = CHEER_TIME_1;

            SoundSystem.Instance.PlayBgmBattle();
            battleSoundObject.SetActive(false);

			flareBatch.FlareCamera = Camera.main;
			flareBatch.GameCamera = Camera.main;
			
			// The tween is killed before the brightness is set to 0, or a running fade would raise
			// the flare again on the new battle.
			if(mFlareTween != null)
			{
				mFlareTween.Kill();
			}
            FlareBrightness = 0;
        }
        else
        {
            // Leaving the battle page returns the game to the menu state and the pre-battle music.
            GameSystem.ChangeState(GameState.Menu);
            SoundSystem.Instance.PlayBgmPrebattle(false);

			// If BattleUI  -->  ShowWorldPage FindRobberTips.
			if(UISystem.Instance.cityUI.NeedShowRobberBoss)
			{
				if(UISystem.PopPageStopAt(UISystem.Instance.mainUI))
				{
					UISystem.Instance.cityUI.SetPageVisible(true, 0, 0);
				}
			}
        }
    }

    /// <summary>
    /// Sets Run on every army item on both sides. Once a round is past RoundReady, the acting pair
    /// is skipped so a cheer cannot override their walking.
    /// </summary>
    public void AllArmyCheer(bool cheer)
    {
        foreach (BattleArmyItem army in myArmys)
        {
            if (army != null)
            {
                if (currentState == BattleState.None || currentState == BattleState.RoundReady || army != myArmy)
                {
                    army.Run = cheer;
                }
            }
        }

        foreach (BattleArmyItem army in enemyArmys)
        {
            if (army != null)
            {
                if (currentState == BattleState.None || currentState == BattleState.RoundReady || army != enemyArmy)
                {
                    army.Run = cheer;
                }
            }
        }
    }

    /// <summary>
    /// Per-frame part of the state machine. StandOut and EnterBattleField move the acting pair,
    /// LaunchSkill waits out skillTimer, Battle steps BattleManager.Fighting, and ExitBattleField
    /// walks the pair back. RoundReady and None do nothing here.
    /// </summary>
    public void UpdateBattle()
    {
        switch (currentState)
        {
            case BattleState.RoundReady:
                {
                }
                break;
            case BattleState.LaunchSkill:
                {
                    // Only a positive timer counts down, so the zero written by EnterState when no
                    // skill fired leaves this state alone.
                    if (skillTimer > 0)
                    {
                        skillTimer -= Time.deltaTime;
                        if (skillTimer <= 0)
                        {
                            // A flag set during the skill display (ShowBuffVFX with armyBack)
                            // makes the pair leave instead of fighting.
                            if (myArmy.armyBack || enemyArmy.armyBack)
                            {
                                ChangeState(BattleState.ExitBattleField);
                            }
                            else
                            {
                                ChangeState(BattleState.EnterBattleField);
                            }
                        }
                    }
                }
                break;
            case BattleState.StandOut:
            case BattleState.EnterBattleField:
                {
                    // StandOut moves the pair only while my army is left of SKILL_POS_X.
                    // EnterBattleField always moves it.
                    if (currentState != BattleState.StandOut || myArmyPos.x < SKILL_POS_X)
                    {
                        UpdatePosition(true);

                        // On reaching -250 in StandOut, the skills get two seconds before the
                        // timer releases the pair.
                        if (currentState == BattleState.StandOut && myArmyPos.x >= SKILL_POS_X)
                        {
                            skillTimer = 2;
                            ChangeState(BattleState.LaunchSkill);
                        }

                        // Smoke and debris start once my army passes x -200, placed 45 units above
                        // the meeting point. The isPlaying checks stop them restarting every
                        // frame.
                        if (myArmyPos.x >= -200)
                        {
                            if (!warMaskSmoke.isPlaying)
                            {
                                warMaskSmoke.gameObject.SetActive(true);
                                warMaskSmoke.gameObject.GetComponent<ParticleSystem>().Play();

                                Vector3 pos = warMaskSmoke.transform.localPosition;
                                pos.y = currentFightPointY + 45;
                                warMaskSmoke.transform.localPosition = pos;
                            }

                            if (!warThrows.isPlaying)
                            {
                                warThrows.gameObject.SetActive(true);
                                warThrows.gameObject.GetComponent<ParticleSystem>().Play();

                                Vector3 pos = warThrows.transform.localPosition;
                                pos.y = currentFightPointY + 45;
                                warThrows.transform.localPosition = pos;
                            }
                        }

                        // Reaching the centre starts the fight. Because both sides move by the
                        // same amount each frame, the enemy is at the same distance from the
                        // centre.
                        if (myArmyPos.x >= 0)
                        {
                            battleSoundObject.SetActive(true);

                            ChangeState(BattleState.Battle);
                        }
                    }
                }
                break;
            case BattleState.Battle:
                {
                    // Fighting returns true when the round's records are used up. The ids from
                    // ArmysStatusAfterBattle then decide both which items to hide and whether the
                    // pair walks off.
                    bool roundEnd = BattleManager.Fighting();
                    if (roundEnd)
                    {
                        SoldierId atkSoldierId, defSoldierId;
                        BattleManager.ArmysStatusAfterBattle(out atkSoldierId, out defSoldierId);

                        HideDeadArmy(atkSoldierId, defSoldierId);

                        // If either id is SoldierId.None the pair walks back first; otherwise the
                        // next round begins straight away.
                        if (atkSoldierId == SoldierId.None || defSoldierId == SoldierId.None)
                        {
                            ChangeState(BattleState.ExitBattleField);
                        }
                        else
                        {
                            ChangeState(BattleState.RoundReady);
                        }
                    }
                }
                break;
            case BattleState.ExitBattleField:
                {
                    UpdatePosition(false);

                    // Ends the walk-off as soon as any army passes its edge: x 310 out from the
                    // centre for a normal retreat, or 465 for an army flagged armyBack. Only
                    // armies without the flag are snapped back to their rest row.
                    if ((!myArmy.armyBack && myArmyPos.x < -ARMY_INIT_POS_X) || (myArmy.armyBack && myArmyPos.x < -ARMY_INIT_POS_X * 1.5f) 
                     || (!enemyArmy.armyBack && enemyArmyPos.x > ARMY_INIT_POS_X) || (enemyArmy.armyBack && enemyArmyPos.x > ARMY_INIT_POS_X * 1.5f))
                    {
                        if (!myArmy.armyBack)
                        {
                            myArmyPos.x = -ARMY_INIT_POS_X;
                            myArmyPos.y = fightInitPosY[myArmy.Pos - 1];
                            myArmy.transform.localPosition = myArmyPos;
                        }

                        if (!enemyArmy.armyBack)
                        {
                            enemyArmyPos.x = ARMY_INIT_POS_X;
                            enemyArmyPos.y = fightInitPosY[enemyArmy.Pos - 1];
                            enemyArmy.transform.localPosition = enemyArmyPos;
                        }

                        // RoundReady is entered before the armyBack flags are cleared, and its
                        // EnterState already picks the next pair.
                        ChangeState(BattleState.RoundReady);

                        myArmy.armyBack = false;
                        enemyArmy.armyBack = false;
                    }
                }
                break;
        }

    }

    /// <summary>
    /// Moves the acting pair along x by 200 units per second, toward the centre when front is true
    /// and away from it otherwise. While leaving, armies flagged armyBack move three times as fast.
    /// </summary>
    private void UpdatePosition(bool front)
    {
        float moveVec = ARMY_MOVE_SPEED_X * Time.deltaTime;
        if (!front)
        {
            moveVec = -moveVec;
        }

        // At 60 frames per second the step is about 3.3 units, or about 10 for an army flagged
        // armyBack.
        if (!front && myArmy.armyBack)
        {
            myArmyPos.x += (moveVec * 3);
        }
        else
        {
            myArmyPos.x += (moveVec);
        }
        // When the two rows differ, y is interpolated by how far the army has walked. Example: row
        // 1 (y 0), meeting point -52, x -155 gives a rate of (310 - 155) / 310 = 0.5, so y = -26.
        // Armies in the same row keep their y.
        if (myArmy.Pos != enemyArmy.Pos)
        {
            float posXRate = (ARMY_INIT_POS_X + myArmyPos.x) / ARMY_INIT_POS_X;
            float yDist = currentFightPointY - fightInitPosY[myArmy.Pos - 1];

            myArmyPos.y = fightInitPosY[myArmy.Pos - 1] + yDist * posXRate;
        }
        myArmy.transform.localPosition = myArmyPos;

        if (!front && enemyArmy.armyBack)
        {
            enemyArmyPos.x -= (moveVec * 3);
        }
        else
        {
            enemyArmyPos.x -= (moveVec);
        }
        if (myArmy.Pos != enemyArmy.Pos)
        {
            float posXRate = (ARMY_INIT_POS_X - enemyArmyPos.x) / ARMY_INIT_POS_X;
            float yDist = currentFightPointY - fightInitPosY[enemyArmy.Pos - 1];

            enemyArmyPos.y = fightInitPosY[enemyArmy.Pos - 1] + yDist * posXRate;
        }
        enemyArmy.transform.localPosition = enemyArmyPos;
    }

    /// <summary>
    /// Runs the exit and enter handlers only on a real change, so a request for the current state
    /// does nothing.
    /// </summary>
    public void ChangeState(BattleState newState)
    {
        if (newState != currentState)
        {
            ExitState(currentState);
            currentState = newState;
            EnterState(currentState);
        }
    }

    /// <summary>
    /// Switches on currentState, which ChangeState sets before calling this. Entering RoundReady
    /// picks the next round or finishes the battle. StandOut starts the pair walking. LaunchSkill
    /// plays the opening skills. Battle starts the round's fight. ExitBattleField stops the battle
    /// sound and particles.
    /// </summary>
    public void EnterState(BattleState state)
    {
        switch (currentState)
        {
            case BattleState.RoundReady:
                myArmy.Run = false;
                enemyArmy.Run = false;

                // Entering RoundReady with no rounds left leads straight to BattleFinish, which
                // sets the state back to None.
                if (!BattleManager.BattleOver())
                {
                    NextRoundStart();
                }
                else
                {
                    BattleFinish();
                }
                break;
            case BattleState.StandOut:
                myArmy.Run = true;
                enemyArmy.Run = true;
                break;
            case BattleState.LaunchSkill:
                // If the skills already decided the round, any side whose id is not None is
                // flagged armyBack and the pair walks off without fighting. If nothing was shown,
                // the pair skips the two-second wait.
                bool skillLaunched = BattleManager.CurrentRound().ShowRoundStartSkill();
                //返回能否退出战场
                if (BattleManager.CurrentRound().RoundFinished())
                {
                    SoldierId atkId, defId;
                    BattleManager.ArmysStatusAfterBattle(out atkId, out defId);
                    SoldierId myArmySoldierId = BattleManager.iAmAttacker ? atkId : defId;
                    SoldierId enemyArmySoldierId = BattleManager.iAmAttacker ? defId : atkId;
                    if (myArmySoldierId != SoldierId.None)
                    {
                        myArmy.armyBack = true;
                    }

                    if (enemyArmySoldierId != SoldierId.None)
                    {
                        enemyArmy.armyBack = true;
                    }

                    ChangeState(BattleState.ExitBattleField);
                }
                else
                {
                    // Writing 0 to skillTimer stops the LaunchSkill countdown from firing after
                    // this early move to EnterBattleField.
                    if (!skillLaunched)
                    {
                        skillTimer = 0;
                        ChangeState(BattleState.EnterBattleField);
                    }
                }
                break;
            case BattleState.EnterBattleField:
                break;
            // The fight playback starts exactly when my army reaches the centre.
            case BattleState.Battle:
                BattleManager.CurrentRoundStartFight();
                break;
            case BattleState.ExitBattleField:
                {
                    battleSoundObject.SetActive(false);

                    warMaskSmoke.Stop();
                    warThrows.Stop();
                }
                break;
        }
    }

    /// <summary>
    /// Every case is empty, so leaving a state has no side effect.
    /// </summary>
    public void ExitState(BattleState state)
    {
        switch (currentState)
        {
            case BattleState.RoundReady:
                break;
            case BattleState.StandOut:
                break;
            case BattleState.EnterBattleField:
                break;
            case BattleState.Battle:
                break;
            case BattleState.ExitBattleField:
                break;
        }
    }

    /// <summary>
    /// Called when the start countdown ends. It resets the field, then either starts round one
    /// through RoundReady or, when a side had zero fighting force, writes the matching message and
    /// ends at once.
    /// </summary>
    public void BattleStart()
    {
        Reset(true);

        if(BattleManager.zeroFightForce == 0)
        {
            battleFlow = BattlePageFlow.Battle;
            ChangeState(BattleState.RoundReady);
        }
        else
        {
            // zeroFightForce 1 means my side had no force; any other non-zero value means the
            // enemy had none.
            BattleManager.strBuilder.Append(string.Format("{0}", BattleManager.zeroFightForce == 1 ? LocalizationTool.GetText("my_fight_force_zero") : LocalizationTool.GetText("enemy_fight_force_zero")));
            BattleFinish();
        }
    }

    /// <summary>
    /// Opens the page as the attacker: the VS header is filled in, then the page is shown, and the
    /// peer uid is stored for the PVP fight request.
    /// </summary>
    public void BattleFieldPrepare(int peerUid, int atkIcon, int defIcon, string atkNick, string defNick)
    {
        BattleManager.iAmAttacker = true;
        UISystem.Instance.battleUI.InitVSInfo(peerUid, atkIcon, defIcon, atkNick, defNick);
        SetPageVisible(true, 0, 0);
        UISystem.Instance.battleUI.PkPeerUId = peerUid;
    }

    /// <summary>
    /// Fills the header from whichever side the player is on. For peer uids from 0 to 9999 the
    /// defender icon comes from its nickname through TranslateNPCNameToHeadiconId; for other uids,
    /// negative ones included, the icon number given is used.
    /// </summary>
    public void InitVSInfo(int peerUid, int atkIcon, int defIcon, string atkNick, string defNick)
    {
        if (BattleManager.iAmAttacker)
        {
            myHeadiconItem.HeadIconId = atkIcon;
            myName.text = atkNick;

            // Example: peerUid 42 takes the icon from defNick, while peerUid 50000 and -1 use
            // defIcon.
            if (peerUid >= 0 && peerUid < 10000)
            {
                enemyHeadiconItem.HeadIconId = HeadIconChoosingUI.TranslateNPCNameToHeadiconId(defNick);
            }
            else
            {
                enemyHeadiconItem.HeadIconId = defIcon;
            }

            enemyName.text = defNick;
        }
        else
        {
            if (peerUid >= 0 && peerUid < 10000)
            {
                myHeadiconItem.HeadIconId = HeadIconChoosingUI.TranslateNPCNameToHeadiconId(defNick);
            }
            else
            {
                myHeadiconItem.HeadIconId = defIcon;
            }

            myName.text = defNick;
            enemyHeadiconItem.HeadIconId = atkIcon;
            enemyName.text = atkNick;
        }
    }

    /// <summary>
    /// Clamps the rate to [0, 1] and writes it to the bar's x scale. A rate of 1.3 becomes 1.
    /// </summary>
    public void RefreshHpBar(bool mySide, float rate)
    {
        if (rate < 0)
        {
            rate = 0;
        }
        else if (rate > 1.0f)
        {
            rate = 1.0f;
        }

        if (mySide)
        {
            Vector3 scale = myHp.transform.localScale;
            scale.x = rate;
            myHp.transform.localScale = scale;
        }
        else
        {
            Vector3 scale = enemyHp.transform.localScale;
            // The enemy bar uses a negative scale so it shrinks from the other end: a rate of 0.4
            // gives scale x -0.4.
            scale.x = -rate;
            enemyHp.transform.localScale = scale;
        }
    }

    /// <summary>
    /// Ends the battle view: hides the skip button, silences the battle sound, adds the finish line
    /// to the log and stops all effects. It then sets the state to None, empties the loser's health
    /// bar and opens the result one second later.
    /// </summary>
    public void BattleFinish()
    {
        buttonSkipBattle.SetActive(false);

        battleSoundObject.SetActive(false);

        BattleManager.strBuilder.Append(string.Format("\n{0}", LocalizationTool.GetText("battle_finish") ));
        RefreshBattleMessage();

        warMaskSmoke.Stop();
        warThrows.Stop();
        warMaskSmoke.gameObject.SetActive(false);
        warThrows.gameObject.SetActive(false);

        HideSkillVFX();
        ChangeState(BattleState.None);

        // Only the losing side's bar is set to zero; the winner keeps the fill it had.
        if (BattleManager.battleWin)
        {
            RefreshHpBar(false, 0);
        }
        else
        {
            RefreshHpBar(true, 0);
        }

        StartCoroutine(ShowBattleResultPage());
    }

    /// <summary>
    /// The one-second delay lets the final log line and emptied bar be seen before the result
    /// scroll covers them.
    /// </summary>
    private IEnumerator ShowBattleResultPage()
    {
        yield return new WaitForSeconds(1.0f);
        ShowBattlePage(BattlePageFlow.Result);
    }

    /// <summary>
    /// Advances BattleManager to the next round, shows its 1-based number in the numeral style of
    /// NumToChineseNum, selects the acting pair and its meeting point, and starts the walk-out.
    /// </summary>
    public void NextRoundStart()
    {
        SoundSystem.Instance.PlayBattleSFX(sfxClipName.sfx_battle1_3);
        int roundIndex = BattleManager.NextRound();
        // NextRound returns a 0-based index, so index 0 shows as round 1.
        roundCount.text = string.Format("{0}", BattleManager.NumToChineseNum(roundIndex + 1));
        SoldierId mySoldierId;
        SoldierId enemySoldierId;
        BattleManager.GetCurrentBattleArmyId(out mySoldierId, out enemySoldierId);
        InitRoundArmy(mySoldierId, enemySoldierId);

        HideSkillVFX();

        // The meeting point depends on the pair's rows, which InitRoundArmy has just selected, so
        // it must be computed after that call.
        currentFightPointY = GetFightPoint(myArmy.GetComponent<BattleArmyItem>().Pos, enemyArmy.GetComponent<BattleArmyItem>().Pos);
        ChangeState(BattleState.StandOut);
    }

    /// <summary>
    /// Closes the result scroll only after its animation finishes. The axis shrinks back to 0.5x,
    /// the page moves to the end stage, setup help is turned back on, and tutorial close steps
    /// advance.
    /// </summary>
    public void BattleResultOnClick()
    {
        if (!showingResultVFX)
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

            // Only x and y are reset; z keeps whatever value it had.
            Vector3 dd = scrollAxis.transform.localScale;
            dd.x = 0.5f;
            dd.y = 0.5f;
            scrollAxis.transform.localScale = dd;
            ShowBattlePage(BattlePageFlow.End);
            showRuleText = true;
            if (TutorialManager.CurrentIndex == TutorialManager.Index_CloseBattleResult
                || TutorialManager.CurrentIndex == TutorialManager.Index_CloseBattleResultAgain)
            {
                TutorialManager.NextStep();
            }
        }
    }

    public void BattleFinishOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        RealQuitBattle();
    }

    /// <summary>
    /// Hides the page and reopens the screen the battle came from. Log replays from mail or attack
    /// city also clear their flags, so the next open runs in setup mode. Robber battles update the
    /// robber list from the result, and tutorial steps advance.
    /// </summary>
    public void RealQuitBattle()
    {
        SetPageVisible(false, 0, 0);

        if (UISystem.Instance.mailUI.showPkLog)
        {
            UISystem.Instance.cityUI.SetPageVisible(true, 0, 0);
            UISystem.Instance.mailUI.SetPageVisible(true, 0, 0);
            UISystem.Instance.mailUI.showPkLog = false;
        }
        if (UISystem.Instance.attackCityUI.ShowPKLog)
        {
            UISystem.Instance.cityUI.SetPageVisible(true, 0, 0);
            UISystem.Instance.worldMapUI.SetPageVisible(true, 0, 0);
            UISystem.Instance.attackCityUI.ComputeAcIndex();
            UISystem.Instance.attackCityUI.SetPageVisible(true, 0, 0);
            UISystem.Instance.attackCityUI.ShowPKLog = false;
        }

        // The return route is chosen by battle type: PK returns to its source page, robber battles
        // update the pre-battle robber list, and the tutorial rematch reopens the city on its
        // step.
        if (UISystem.Instance.preBattleUI.BattleType == BattleType.PK)
        {
            BackToPKPage();
        }
        else if (UISystem.Instance.preBattleUI.BattleType == BattleType.AttackRobber)
        {
            if (BattleManager.battleWin)
            {
                UISystem.Instance.preBattleUI.RemoveDefeatedRobber();
            }
            else
            {
                UISystem.Instance.preBattleUI.RefreshRobberItem();
            }

            if (TutorialManager.CurrentIndex == TutorialManager.Index_GoBackToCityAfterBattleAgain)
            {
                TutorialManager.NextStep();
            }
        }
        else if (UISystem.Instance.preBattleUI.BattleType == BattleType.TutorialVSZhangJiaoAgain)
        {
            if (TutorialManager.CurrentIndex == TutorialManager.Index_GoBackToCityAfterBattle)
            {
                UISystem.Instance.cityUI.SetPageVisible(true, 0, 0);
                TutorialManager.NextStep();
            }
        }

        GameSystem.ChangeState(GameState.Menu);
    }

    /// <summary>
    /// Reopens the city and then the page the PK was started from: ranking with player info,
    /// family, or tournament. Other PK sources open nothing here.
    /// </summary>
    public void BackToPKPage()
    {
        if (UISystem.Instance.preBattleUI.PkType == PKType.FromRanking)
        {
            UISystem.Instance.cityUI.SetPageVisible(true, 0, 0);
            UISystem.Instance.rankingUI.SetPageVisible(true, 0, 0);
            UISystem.Instance.playerInfoUI.SetPageVisible(true, 0, 0);
        }
        else if(UISystem.Instance.preBattleUI.PkType == PKType.FromFamily)
        {
            UISystem.Instance.cityUI.SetPageVisible(true, 0, 0);
            UISystem.Instance.familyUI.SetPageVisible(true, 0, 0);
        }
        else if (UISystem.Instance.preBattleUI.PkType == PKType.FromTournament)
        {
            UISystem.Instance.cityUI.SetPageVisible(true, 0, 0);
            UISystem.Instance.tournamentUI.SetPageVisible(true, 0, 0);
        }
    }

    /// <summary>
    /// Skips to the end: SkipBattle applies every remaining round at once, and BattleFinish then
    /// shows the result.
    /// </summary>
    public void SkipBattleOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        SkipBattle();
        BattleFinish();
    }

    /// <summary>
    /// Sets the state to None first so the per-frame update stops moving armies. BattleManager then
    /// jumps to the end, the round label shows the returned count, and the items each round names
    /// are hidden in round order.
    /// </summary>
    public void SkipBattle()
    {
        ChangeState(BattleState.None);
        int roundCount = BattleManager.SkipBattle();
        this.roundCount.text = string.Format("{0}", BattleManager.NumToChineseNum(roundCount));
        foreach (BattleRound round in BattleManager.BattleRounds)
        {
            HideDeadArmy(round.AEMT, round.DEMT);
        }
    }

    /// <summary>
    /// 原数据隐藏死掉的军队
    /// </summary>
    /// <param name="AEMT"></param>
    /// <param name="DEMT"></param>
    private void HideDeadArmy(SoldierId AEMT, SoldierId DEMT)
    {
        // The AEMT and DEMT ids are mapped to sides by the player's role. An id other than
        // SoldierId.None hides that side's item for it and clears its effects.
        SoldierId mySoldierId = BattleManager.iAmAttacker ? AEMT : DEMT;
        SoldierId enemySoldierId = BattleManager.iAmAttacker ? DEMT : AEMT;

        if (mySoldierId != SoldierId.None)
        {
            ShowArmy(true, mySoldierId, false);
        }
        if (enemySoldierId != SoldierId.None)
        {
            ShowArmy(false, enemySoldierId, false);
        }
    }
    #region armyitem related
    /// <summary>
    /// my=true:战场上的我方，my=false:战场上的敌人
    /// </summary>
    /// <param name="my"></param>
    /// <param name="sid"></param>
    /// <param name="show"></param>
    /// <param name="pos"></param>
    /// <returns></returns>
    public BattleArmyItem ShowArmy(bool my, SoldierId sid, bool show, int pos = 0)
    {
        // Finds the first item on the chosen side with this SoldierId, shows or hides it, and
        // returns it, or null when none matches. Showing also places it with SetArmyToPos; hiding
        // with a position above 0 frees that setup slot.
        BattleArmyItem armyResult = null;
        BattleArmyItem[] armyArray = myArmys;
        if (!my)
        {
            armyArray = enemyArmys;
        }
        // Hiding clears the item's buff effects before the item is deactivated, so no effect is
        // left where the item stood.
        foreach (BattleArmyItem army in armyArray)
        {
            if (army != null && sid == army.SoldierId)
            {
                if (!show)
                {
                    army.ClearVFXs();
                }
                army.gameObject.SetActive(show);
                armyResult = army;
                break;
            }
        }
        if (armyResult != null)
        {
            if (show)
            {
                if (my)
                {
                    SetArmyToPos(armyResult, GameSystem.Soldiers[sid], pos);
                }
                else
                {
                    // Enemy soldier data is looked up by id in CurrentOriginEnemyArmys. If it is
                    // not there, a warning is logged and the player's own GameSystem.Soldiers
                    // entry for that id is used instead.
                    bool soldierFound = false;
                    for (int i = 0; i < UISystem.Instance.preBattleUI.CurrentOriginEnemyArmys.Count; ++i)
                    {
                        if (UISystem.Instance.preBattleUI.CurrentOriginEnemyArmys[i].Id == sid)
                        {
                            SetArmyToPos(armyResult, UISystem.Instance.preBattleUI.CurrentOriginEnemyArmys[i], pos);
                            soldierFound = true;
                            break;
                        }
                    }
                    if (!soldierFound)
                    {
                        Debug.LogWarning("ShowArmy : cannot find id in UISystem.Instance.preBattleUI.CurrentOriginEnemyArmys, id: " + sid);
                        SetArmyToPos(armyResult, GameSystem.Soldiers[sid], pos);
                    }
                }
            }
            else
            {
                // Freeing slot pos - 1 lets ArmyUpOnClick reuse it; position 0 means the item held
                // no slot.
                if (pos > 0)
                {
                    armyBattlePos[pos - 1] = null;
                }
            }
        }
        return armyResult;
    }

    /// <summary>
    /// 添加武将数据，调用这个方法时战斗双方数据应该全部生成完毕
    /// </summary>
    /// <param name="mySide"></param>
    /// <param name="heroDatas"></param>
    /// <param name="armyDatas"></param>
    public void AddHeroAndArmyDatas(bool mySide, JsonArray heroDatas, JsonArray armyDatas)
    {
        // Rebuilds one side's soldiers, origin soldiers, positions and heroes in the pre-battle
        // page's shared lists from the server arrays. It then sets zeroFightForce when that side
        // has no fighting force at all. Both sides' data should be built before this is used for
        // display.
        List<Soldier> soldierArmys = null;
        List<Soldier> originSoldierAmrys = null;
        List<int> soldierPositions = null;
        Dictionary<HeroId, Hero> battleHero = null;
        if (mySide)
        {
            battleHero = UISystem.Instance.preBattleUI.MyBattleHero;
            soldierArmys = UISystem.Instance.preBattleUI.CurrentMyArmys;
            originSoldierAmrys = UISystem.Instance.preBattleUI.CurrentOriginMyArmys;
            soldierPositions = UISystem.Instance.preBattleUI.MySoldierPos;
        }
        else
        {
            battleHero = UISystem.Instance.preBattleUI.EnemyBattleHero;
            soldierArmys = UISystem.Instance.preBattleUI.CurrentEnemyArmys;
            originSoldierAmrys = UISystem.Instance.preBattleUI.CurrentOriginEnemyArmys;
            soldierPositions = UISystem.Instance.preBattleUI.EnemySoldierPos;
        }

        // All four collections belong to the pre-battle page and are cleared here, so anything
        // read from them earlier is lost.
        battleHero.Clear();
        soldierArmys.Clear();
        soldierPositions.Clear();
        originSoldierAmrys.Clear();

        bool distinctOriginArmys = false;

        foreach (JsonObject msgObjArmy in (JsonArray)armyDatas)
        {
            // Entries with a position of 0 or less are skipped and add neither a soldier nor a
            // position, which keeps the two lists aligned.
            if (Convert.ToInt32(msgObjArmy["pos"]) > 0)
            {
                SoldierId armyId = (SoldierId)Convert.ToInt32(msgObjArmy["sid"]);
                Soldier armyData = new Soldier(armyId, true);
                armyData.Level = Convert.ToInt32(msgObjArmy["trainLv"]);
                armyData.PopulationCount = Convert.ToInt32(msgObjArmy["num"]);
                soldierArmys.Add(armyData);

                //士兵装备
                if (msgObjArmy.ContainsKey("elv"))
                {
                    armyData.ELevel = Convert.ToInt32(msgObjArmy["elv"]);
                }
                if (msgObjArmy.ContainsKey("skills"))
                {
                    armyData.SetOwnedSkill(Convert.ToString(msgObjArmy["skills"]));
                }

                // 记录士兵的站位
                soldierPositions.Add(Convert.ToInt32(msgObjArmy["pos"]));

                object testBeginArmyCount;
                // A begin count means the starting troops differ from the current ones, so a
                // separate origin soldier is built with that count and the same level, equipment
                // level and skills.
                if (msgObjArmy.TryGetValue("begin", out testBeginArmyCount))
                {
                    distinctOriginArmys = true;

                    SoldierId originArmyId = (SoldierId)Convert.ToInt32(msgObjArmy["sid"]);
                    Soldier originArmyData = new Soldier(originArmyId, true);
                    originArmyData.Level = Convert.ToInt32(msgObjArmy["trainLv"]);
                    originArmyData.PopulationCount = Convert.ToInt32(msgObjArmy["begin"]);

                    if (msgObjArmy.ContainsKey("elv"))
                    {
                        originArmyData.ELevel = Convert.ToInt32(msgObjArmy["elv"]);
                    }
                    if (msgObjArmy.ContainsKey("skills"))
                    {
                        originArmyData.SetOwnedSkill(Convert.ToString(msgObjArmy["skills"]));
                    }

                    originSoldierAmrys.Add(originArmyData);
                }
            }
        }

        // If no entry had a begin count, the origin list holds the same Soldier objects as the
        // current list. Heroes are then added to the same objects by both loops below.
        if (!distinctOriginArmys)
        {
            originSoldierAmrys.Clear();
            originSoldierAmrys.AddRange(soldierArmys);
        }

        // heroId is the dictionary key, so a second hero with the same id makes Dictionary.Add
        // throw.
        foreach (JsonObject msgObjHero in (JsonArray)heroDatas)
        {
            HeroId heroId = (HeroId)Convert.ToInt32(msgObjHero["heroid"]);
            int heroLv = Convert.ToInt32(msgObjHero["herolv"]);
            SoldierId armyId = (SoldierId)Convert.ToInt32(msgObjHero["armyid"]);
            Hero hero = new Hero(heroId, heroLv, true);
            battleHero.Add(heroId, hero);

            int wisdomDelta = 0;
            int lShipDelta = 0;
            int forceDelta = 0;
            // Each stat bonus present is added to the hero's base stat: base force 80 with sForce
            // 12 gives a final force of 92. Missing keys leave the final stats untouched.
            if (msgObjHero.ContainsKey("sWisdom"))
            {
                wisdomDelta = Convert.ToInt32(msgObjHero["sWisdom"]);
                hero.FinalWisdom = hero.BaseWisdom + wisdomDelta;
            }
            if (msgObjHero.ContainsKey("sLeader"))
            {
                lShipDelta = Convert.ToInt32(msgObjHero["sLeader"]);
                hero.FinalLeadership = hero.BaseLeadership + lShipDelta;
            }
            if (msgObjHero.ContainsKey("sForce"))
            {
                forceDelta = Convert.ToInt32(msgObjHero["sForce"]);
                hero.FinalForce = hero.BaseForce + forceDelta;
            }
            if (msgObjHero.ContainsKey("star"))
            {
                hero.ELevel = Convert.ToInt32(msgObjHero["star"]);
            }

            // A hero joins the first soldier of the matching type, in the attack-city storage for
            // attack-city log replays or in the invade storage otherwise.
            foreach (Soldier soldier in soldierArmys)
            {
                if (soldier.Id == armyId)
                {
                    if (UISystem.Instance.attackCityUI.ShowPKLog)
                    {
                        soldier.AttackCityPreparedSoldierStorage.AddHero(hero);
                    }
                    else
                    {
                        soldier.InvadeSoldierStorage.AddHero(hero);
                    }
                    break;
                }
            }

            foreach (Soldier soldier in originSoldierAmrys)
            {
                if (soldier.Id == armyId)
                {
                    if (UISystem.Instance.attackCityUI.ShowPKLog)
                    {
                        soldier.AttackCityPreparedSoldierStorage.AddHero(hero);
                    }
                    else
                    {
                        soldier.InvadeSoldierStorage.AddHero(hero);
                    }
                    break;
                }
            }
        }

        //战力为0的军队
        int force = GameSystem.CalculateArmyFightingForce(soldierArmys, 1);

        // If the current armies compute to no force, the origin armies are tried, so a side that
        // lost all its troops still counts as having fought.
        if (force <= 0)
        {
            force = GameSystem.CalculateArmyFightingForce(originSoldierAmrys, 1);
        }

        // My side sets 1 and the enemy side sets -1. FightCallback calls this for my side first,
        // so when both are zero the enemy's -1 is what remains.
        if (force <= 0)//which means the army has no soldier and hero!!
        {
            if (mySide)
            {
                BattleManager.zeroFightForce = 1;
            }
            else
            {
                BattleManager.zeroFightForce = -1;
            }
        }
    }

    /// <summary>
    /// Handles the server's fight reply. On success it rebuilds both armies, updates AP, robber or
    /// tournament state, the VS header, the result counters and resources, and parses the rounds,
    /// skills, events and per-type count changes into BattleManager. It then arms startTimer so
    /// Update begins the replay. On failure it only shows the finish button. Both paths switch the
    /// page to replay mode.
    /// </summary>
    public void FightCallback(JsonObject data, BattleType battleType)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FightCallback --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK)
        {
            object temp;

            JsonArray atkHeroDataList = (JsonArray)data["atkHeros"];
            JsonArray atkArmyDataList = (JsonArray)data["atkArmys"];
            JsonArray defHeroDataList = (JsonArray)data["defHeros"];
            JsonArray defArmyDataList = (JsonArray)data["defArmys"];
            // Cleared before the two AddHeroAndArmyDatas calls, because they only ever set a
            // non-zero value.
            BattleManager.zeroFightForce = 0;
            if (BattleManager.iAmAttacker)
            {
                AddHeroAndArmyDatas(true, atkHeroDataList, atkArmyDataList); //我的军队
                AddHeroAndArmyDatas(false, defHeroDataList, defArmyDataList); //敌人军队
            }
            else
            {
                AddHeroAndArmyDatas(true, defHeroDataList, defArmyDataList); //我的军队
                AddHeroAndArmyDatas(false, atkHeroDataList, atkArmyDataList); //敌人军队
            }

            // AP is updated only for live battles; mail and attack-city log replays leave it
            // alone.
            if (!UISystem.Instance.mailUI.showPkLog && !UISystem.Instance.attackCityUI.ShowPKLog && data.TryGetValue("newAPValue", out temp))
            {
                Player.APFloat = Convert.ToSingle(data["newAPValue"]);
            }

            JsonObject battleResult = (JsonObject)data["battleResult"];
            // This local flag is the raw result, 1 meaning the attacker won, and is used for the
            // robber and tournament updates. BattleManager.battleWin is flipped for defenders
            // further down.
            bool battleWin = Convert.ToInt32(battleResult["result"]) == 1;

            // A won robber fight marks the robber defeated and raises the count-changed event. A
            // lost one copies the robber's surviving troop counts back into its soldiers.
            if (battleType == BattleType.AttackRobber)
            {
                if (battleWin)
                {
                    PreBattleUI.currentRobberItem.Robber.defeated = battleWin;

                    if (UISystem.Instance.preBattleUI.Event_RobberCountChanged != null)
                    {
                        UISystem.Instance.preBattleUI.Event_RobberCountChanged();
                    }
                }
                else
                {
                    // Only robber soldiers whose id appears in robberArmys get a new count; all
                    // others keep theirs.
                    JsonArray enemyArmyDataList = (JsonArray)data["robberArmys"];

                    foreach (JsonObject msgObjArmy in enemyArmyDataList)
                    {
                        foreach (Soldier soldier in PreBattleUI.currentRobberItem.Robber.soldiers)
                        {
                            if ((SoldierId)Convert.ToInt32(msgObjArmy["sid"]) == soldier.Id)
                            {
                                soldier.PopulationCount = Convert.ToInt32(msgObjArmy["num"]);
                                break;
                            }
                        }
                    }
                }

                if (GameSystem.HasRobberAlive())
                {
                    UISystem.Instance.mainUI.CheckHomeButtonShake();
                }
                UISystem.Instance.armyGroupUI.CheckButtonShakeNotify();
            }
            else if (battleType == BattleType.PK && UISystem.Instance.preBattleUI.PkType == PKType.FromTournament)
            {
                UISystem.Instance.tournamentUI.FightCount++;
                if (battleWin)
                {
                    UISystem.Instance.tournamentUI.SelectPlayerItem.IsWin = battleWin;
                    UISystem.Instance.tournamentUI.WinCount++;
                }
            }

            int atkIcon = Convert.ToInt32(data["atkIcon"]);
            int defIcon = Convert.ToInt32(data["defIcon"]);
            string atkNick = data["atkNick"].ToString();
            string defNick = data["defNick"].ToString();
            int peerUid = Convert.ToInt32(data["peerUid"]);
            // The robber header uses the robber's name, and its icon number is the digit 2 placed
            // before the leader hero id: id 15 gives 215. The peer uid of -1 makes InitVSInfo use
            // that number directly.
            if (battleType == BattleType.AttackRobber)
            {
                peerUid = -1;
                defNick = PreBattleUI.currentRobberItem.Robber.name;
                defIcon = Convert.ToInt32(string.Format("2{0}", PreBattleUI.currentRobberItem.Robber.leaderHeroId));
            }
            else if (battleType == BattleType.Invade || battleType == BattleType.PreAttackCity)
            {
                if (!UISystem.Instance.mailUI.showPkLog)
                {
                    if (BattleManager.iAmAttacker)
                    {
                        defIcon = UISystem.Instance.preBattleUI.PeerHeadIconId;
                    }
                    else
                    {
                        atkIcon = UISystem.Instance.preBattleUI.PeerHeadIconId;
                    }
                }
            }

            // The header is left untouched from the start-fight tutorial step through the
            // close-result step, and rebuilt outside that range.
            if (TutorialManager.CurrentIndex > TutorialManager.Index_CloseBattleResult
                || TutorialManager.CurrentIndex < TutorialManager.Index_StartFightVSZhangJiao)
            {
                InitVSInfo(peerUid, atkIcon, defIcon, atkNick, defNick);
            }

            // These result fields are reset before parsing, so a key missing from this reply does
            // not show the last battle's value.
            subNick = string.Empty;
            subLevel = 0;
            atkSoldierDeadCount = 0;
            defSoldierDeadCount = 0;
            rescueNum = 0;
            defRescueNum = 0;

            if (data.TryGetValue("subInfo", out temp))
            {
                JsonObject subInfo = (JsonObject)data["subInfo"];
                subNick = Convert.ToString(subInfo["subNick"]);
                subLevel = Convert.ToInt32(subInfo["subLevel"]);
            }

            // Gained resources are added to the player's stock as they are read. A resource id
            // repeated in the list makes Dictionary.Add throw partway through.
            if (data.TryGetValue("ress", out temp))
            {
                gainRes.Clear();
                JsonArray gainResources = (JsonArray)data["ress"];
                foreach (JsonObject res in gainResources)
                {
                    gainRes.Add((ResourceId)Convert.ToInt32(res["rid"]), Convert.ToInt32(res["num"]));
                    GameSystem.ChangeResourceCount((ResourceId)Convert.ToInt32(res["rid"]), Convert.ToInt32(res["num"]));
                }
            }

            if (data.TryGetValue("turorialRess", out temp))
            {
                tutorialGainRes.Clear();
                JsonArray gainResources = (JsonArray)data["turorialRess"];
                foreach (JsonObject res in gainResources)
                {
                    tutorialGainRes.Add((ResourceId)Convert.ToInt32(res["rid"]), Convert.ToInt32(res["num"]));
                    GameSystem.ChangeResourceCount((ResourceId)Convert.ToInt32(res["rid"]), Convert.ToInt32(res["num"]));
                }
            }

            // When peerDead and defDead are both present, defDead is read second and wins.
            if (data.TryGetValue("peerDead", out temp))
            {
                defSoldierDeadCount = Convert.ToInt32(data["peerDead"]);
            }
            if (data.TryGetValue("defDead", out temp))
            {
                defSoldierDeadCount = Convert.ToInt32(data["defDead"]);
            }
            if (data.TryGetValue("atkDead", out temp))
            {
                atkSoldierDeadCount = Convert.ToInt32(data["atkDead"]);
            }

            if (data.TryGetValue("rescueNum", out temp))
            {
                rescueNum = Convert.ToInt32(data["rescueNum"]);
            }
            if (data.TryGetValue("defRescue", out temp))
            {
                defRescueNum = Convert.ToInt32(data["defRescue"]);
            }

            switch(battleType)
            {
                case BattleType.Invade:
                case BattleType.PreAttackCity:
                    if (data.TryGetValue("nInvadeWin", out temp))
                    {
                        Player.InvadeWinTimes = Convert.ToInt32(data["nInvadeWin"]);
                    }

                    break;
                case BattleType.AttackRobber:
                    if (data.TryGetValue("nRobberWin", out temp))
                    {
                        Player.RobberWinTimes = Convert.ToInt32(data["nRobberWin"]);
                    }

                    break;
            }

            // Soul and extra rewards are applied only when the player attacked.
            if (BattleManager.iAmAttacker)
            {
                if (data.TryGetValue("selfSoul", out temp))
                {
                    GameSystem.ChangeResourceCount(ResourceId.Soul, Convert.ToInt32(data["selfSoul"]));
                }

                if (data.TryGetValue("reward", out temp))
                {
                    JsonArray gainResources = (JsonArray)data["reward"];
                    foreach (JsonObject res in gainResources)
                    {
                        ResourceId rId = (ResourceId)Convert.ToInt32(res["id"]);
                        int rCount = Convert.ToInt32(res["num"]);
                        GameSystem.ChangeResourceCount(rId, rCount);
                    }
                }
            }
            // Stored from the player's side: a defender's win is the attacker's loss, so the raw
            // result is flipped.
            BattleManager.battleWin = Convert.ToInt32(battleResult["result"]) == 1;
            if (!BattleManager.iAmAttacker)
            {
                BattleManager.battleWin = !BattleManager.battleWin;
            }

            if (battleResult.TryGetValue("records", out temp))
            {
                //执行战斗
                JsonArray rounds = (JsonArray)battleResult["records"];
                // Records are present only when there is a replay. Without them, BattleManager's
                // round data is left as it was.
                BattleManager.battleRounds = new BattleRound[rounds.Count];

                // Pre-fight skills and events are parsed here; the pre-fight event lists are
                // cleared first, because ParseEventData only adds and would throw on a repeated
                // key.
                JsonArray skills = (JsonArray)battleResult["pskills"];
                BattleManager.preFightSkillDatas = new FightSkillData[skills.Count];
                ParseFightSkillDatas(skills, BattleManager.preFightSkillDatas);

                JsonObject reBattleEvents = (JsonObject)battleResult["pevents"];

                JsonObject tempEvents = (JsonObject)reBattleEvents["aevents"];
                BattleManager.preAttackBattleEvents.events.Clear();
                ParseEventData(tempEvents, BattleManager.preAttackBattleEvents);

                tempEvents = (JsonObject)reBattleEvents["devents"];
                BattleManager.preDefenceBattleEvents.events.Clear();
                ParseEventData(tempEvents, BattleManager.preDefenceBattleEvents);

                // These flags are declared outside the round loop. Each battle record sets them
                // from the keys it contains, and their combination picks the fight type.
                bool mySideSoldier = false;
                bool mySideHero = false;
                for (int i = 0; i < rounds.Count; i++)
                {
                    JsonObject round = (JsonObject)rounds[i];
                    BattleManager.battleRounds[i] = new BattleRound();
                    BattleManager.battleRounds[i].ASID = (SoldierId)Convert.ToInt32(round["ASID"]);
                    BattleManager.battleRounds[i].DSID = (SoldierId)Convert.ToInt32(round["DSID"]);

                    if (round.TryGetValue("AEMT", out temp))
                    {
                        BattleManager.battleRounds[i].AEMT = (SoldierId)Convert.ToInt32(round["AEMT"]);
                    }
                    if (round.TryGetValue("DEMT", out temp))
                    {
                        BattleManager.battleRounds[i].DEMT = (SoldierId)Convert.ToInt32(round["DEMT"]);
                    }

                    //记录战斗
                    JsonArray fights = (JsonArray)round["rec"];

                    //获得战斗记录数量
                    int fightCount = 0;
                    // Only battle, skill and buff records go into fightDatas. Event records go
                    // into the round's event lists, so counting first gives an exact array size.
                    for (int j = 0; j < fights.Count; j++)
                    {
                        JsonObject fight = (JsonObject)fights[j];
                        if (((string)fight["type"]) == "battle" || ((string)fight["type"]) == "skill" || ((string)fight["type"]) == "buff")
                        {
                            fightCount++;
                        }
                    }

                    BattleManager.battleRounds[i].fightDatas = new FightSkillData[fightCount];
                    FightSkillData[] tempFightSkillData = BattleManager.battleRounds[i].fightDatas;

                    int dataIndex = 0;

                    for (int j = 0; j < fights.Count; j++)
                    {
                        JsonObject fight = (JsonObject)fights[j];
                        // AS and DS set the flags, and AH and DH clear them while filling the same
                        // id, loss and new-count fields with hero HP values.
                        if (((string)fight["type"]) == "battle")
                        {
                            tempFightSkillData[dataIndex] = new FightSkillData();
                            tempFightSkillData[dataIndex].dataType = FightDataType.fight;
                            if (fight.TryGetValue("AS", out temp))
                            {
                                JsonObject sid = (JsonObject)fight["AS"];
                                tempFightSkillData[dataIndex].attackId = Convert.ToInt32(sid["id"]);
                                tempFightSkillData[dataIndex].aLossNum = Convert.ToInt32(sid["LN"]);
                                tempFightSkillData[dataIndex].aNewNum = Convert.ToInt32(sid["NN"]);
                                mySideSoldier = true;
                            }
                            if (fight.TryGetValue("DS", out temp))
                            {
                                JsonObject sid = (JsonObject)fight["DS"];
                                tempFightSkillData[dataIndex].defenceId = Convert.ToInt32(sid["id"]);
                                tempFightSkillData[dataIndex].dLossNum = Convert.ToInt32(sid["LN"]);
                                tempFightSkillData[dataIndex].dNewNum = Convert.ToInt32(sid["NN"]);
                                mySideHero = true;
                            }
                            if (fight.TryGetValue("AH", out temp))
                            {
                                JsonObject hid = (JsonObject)fight["AH"];
                                tempFightSkillData[dataIndex].attackId = Convert.ToInt32(hid["id"]);
                                tempFightSkillData[dataIndex].aLossNum = Convert.ToInt32(hid["LHP"]);
                                tempFightSkillData[dataIndex].aNewNum = Convert.ToInt32(hid["NHP"]);
                                mySideSoldier = false;
                            }
                            if (fight.TryGetValue("DH", out temp))
                            {
                                JsonObject hid = (JsonObject)fight["DH"];
                                tempFightSkillData[dataIndex].defenceId = Convert.ToInt32(hid["id"]);
                                tempFightSkillData[dataIndex].dLossNum = Convert.ToInt32(hid["LHP"]);
                                tempFightSkillData[dataIndex].dNewNum = Convert.ToInt32(hid["NHP"]);
                                mySideHero = false;
                            }

                            // Both flags set gives SoldierToSoldier, only the second gives
                            // HeroToSoldier, only the first gives SoldierToHero, and neither gives
                            // HeroToHero.
                            if (mySideSoldier && mySideHero)
                            {
                                tempFightSkillData[dataIndex].fightType = FightType.SoldierToSoldier;
                            }
                            else if (!mySideSoldier && mySideHero)
                            {
                                tempFightSkillData[dataIndex].fightType = FightType.HeroToSoldier;
                            }
                            else if (mySideSoldier && !mySideHero)
                            {
                                tempFightSkillData[dataIndex].fightType = FightType.SoldierToHero;
                            }
                            else
                            {
                                tempFightSkillData[dataIndex].fightType = FightType.HeroToHero;
                            }

                            dataIndex++;
                        }
                        else if (((string)fight["type"]) == "skill")
                        {
                            tempFightSkillData[dataIndex] = new FightSkillData();
                            tempFightSkillData[dataIndex].dataType = FightDataType.skill;
                            ParseFightSkillData(fight, tempFightSkillData[dataIndex]);

                            dataIndex++;
                        }
                        else if (((string)fight["type"]) == "buff")
                        {
                            // Buff records are stored as skill-type data, read from their nested
                            // buff object.
                            tempFightSkillData[dataIndex] = new FightSkillData();
                            tempFightSkillData[dataIndex].dataType = FightDataType.skill;

                            JsonObject buff = (JsonObject)fight["buff"];
                            ParseFightSkillData(buff, tempFightSkillData[dataIndex]);

                            dataIndex++;
                        }
                        else if (((string)fight["type"]) == "event")
                        {
                            // Event records fill the round's attacker and defender event lists and
                            // take no fightDatas slot.
                            JsonObject tempEv = (JsonObject)fight["aevents"];
                            ParseEventData(tempEv, BattleManager.battleRounds[i].aEvents);
                            tempEv = (JsonObject)fight["devents"];
                            ParseEventData(tempEv, BattleManager.battleRounds[i].dEvents);
                        }
                    }
                }

                //士兵变化
                Dictionary<SoldierId, Pair<int, int>> valueSet = soldierCountChange;
                Dictionary<SoldierId, Pair<int, int>> valueSet1 = enemySoldierCountChange;
                // The server's armySelf and armyPeer lists are swapped into the two dictionaries
                // according to role. For a defender, armySelf fills enemySoldierCountChange and
                // armyPeer fills soldierCountChange.
                if (BattleManager.iAmAttacker == false)
                {
                    valueSet1 = soldierCountChange;
                    valueSet = enemySoldierCountChange;
                }
                if (data.TryGetValue("armySelf", out temp))
                { 
                    valueSet.Clear();

                    JsonArray records = (JsonArray)data["armySelf"];

                    for (int i = 0; i < records.Count; i++)
                    {
                        JsonObject record = (JsonObject)records[i];

                        if (battleType == BattleType.Invade
                            || battleType == BattleType.AttackRobber
                            || battleType == BattleType.PreAttackCity)
                        {
                            // In live invade, robber and pre-attack battles, the attacker's stored
                            // population is set to the reply's count for each soldier type, so the
                            // home army matches the server immediately.
                            if (!UISystem.Instance.mailUI.showPkLog
                             && !UISystem.Instance.attackCityUI.ShowPKLog
                             && BattleManager.iAmAttacker)
                            {
                                //战后，强制同步士兵数据（不显示回放）
                                GameSystem.Soldiers[(SoldierId)Convert.ToInt32(record["sid"])].PopulationCount = Convert.ToInt32(record["num"]);
                            }
                        }

                        // A soldier id repeated in one list makes Dictionary.Add throw.
                        valueSet.Add((SoldierId)Convert.ToInt32(record["sid"]), new Pair<int, int>(Convert.ToInt32(record["begin"]), Convert.ToInt32(record["end"])));
                    }
                }
                if (data.TryGetValue("armyPeer", out temp))
                {
                    valueSet1.Clear();

                    JsonArray records = (JsonArray)data["armyPeer"];

                    for (int i = 0; i < records.Count; i++)
                    {
                        JsonObject record = (JsonObject)records[i];
                        valueSet1.Add((SoldierId)Convert.ToInt32(record["sid"]), new Pair<int, int>(Convert.ToInt32(record["begin"]), Convert.ToInt32(record["end"])));
                    }
                }
            }

            // Arms the Update countdown: at 1 second the opening cheer and skill messages play,
            // and at 0 BattleStart runs. preSkillLaunched is cleared so that step runs once for
            // this battle.
            startTimer = 1.5f;
            preSkillLaunched = false;
        }
        else
        {
            // A failed fight shows only the finish button, so the player can leave; no countdown
            // is armed.
            buttonBattleFinish.SetActive(true);
        }
        // Both outcomes leave setup mode: help is disabled, the message expander and scroll bar
        // appear, and the log is cleared.
        showRuleText = false;
        buttonExpand.SetActive(true);
        battleMessageScrollBar.SetActive(true);
        buttonArmyDetail.gameObject.SetActive(false);
        ResetBattleMessage();
    }

    /// <summary>
    /// Fills the given array slot by slot, one new entry for each JSON skill. The array must be at
    /// least skills.Count long.
    /// </summary>
    public void ParseFightSkillDatas(JsonArray skills, FightSkillData[] tempFightSkillData)
    {
        for (int i = 0; i < skills.Count; i++)
        {
            tempFightSkillData[i] = new FightSkillData();
            ParseFightSkillData((JsonObject)skills[i], tempFightSkillData[i]);
        }

        return;
    }

    /// <summary>
    /// Reads one skill record into the given object. Optional fields (soldier id, round, xparam)
    /// keep their previous values when absent. Effects are read only when the skill launched
    /// successfully.
    /// </summary>
    public void ParseFightSkillData(JsonObject skillObj, FightSkillData tempFightSkillData)
    {
        tempFightSkillData.id = Convert.ToInt32(skillObj["skillID"]);
        tempFightSkillData.isMySkill = Convert.ToInt32(skillObj["isOwnSkill"]) == 1;
        tempFightSkillData.launchSuccess = Convert.ToInt32(skillObj["launch"]) == 1;
        tempFightSkillData.launchHeroId = Convert.ToInt32(skillObj["heroID"]);

		// The launching soldier id is optional; without it the field is left unchanged.
		if (skillObj.ContainsKey("soldierID") == true)
		{
			tempFightSkillData.launchSoldierId = Convert.ToInt32(skillObj["soldierID"]);
		}
		
        object temp;
        if (skillObj.TryGetValue("round", out temp))
        {
            tempFightSkillData.launchIndex = Convert.ToInt32(skillObj["round"]);
        }

        if (skillObj.TryGetValue("xparam", out temp))
        {
            tempFightSkillData.xParam = Convert.ToInt32(skillObj["xparam"]);
        }

        // The effects array is sized to the JSON list, and each effect's value is read as a double
        // and narrowed to float.
        if (tempFightSkillData.launchSuccess == true && skillObj.TryGetValue("skillEffects", out temp))
        {
            JsonArray effects = (JsonArray)skillObj["skillEffects"];
            tempFightSkillData.effects = new SkillEffectData[effects.Count];
            for (int i = 0; i < effects.Count; i++)
            {
                JsonObject effect = (JsonObject)effects[i];
                tempFightSkillData.effects[i] = new SkillEffectData();
                tempFightSkillData.effects[i].eId = Convert.ToInt32(effect["id"]);
                tempFightSkillData.effects[i].state = Convert.ToInt32(effect["state"]);
                tempFightSkillData.effects[i].range = Convert.ToInt32(effect["range"]);
                tempFightSkillData.effects[i].ValueType = Convert.ToInt32(effect["define"]);
				tempFightSkillData.effects[i].effectValue = (float)Convert.ToDouble(effect["value"]);

                if (effect.TryGetValue("asid", out temp))
                {
                    tempFightSkillData.effects[i].aSId = Convert.ToInt32(effect["asid"]);
                }
                if (effect.TryGetValue("dsid", out temp))
                {
                    tempFightSkillData.effects[i].dSId = Convert.ToInt32(effect["dsid"]);
                }
                if (effect.TryGetValue("ahid", out temp))
                {
                    tempFightSkillData.effects[i].aHId = Convert.ToInt32(effect["ahid"]);
                }
                if (effect.TryGetValue("dhid", out temp))
                {
                    tempFightSkillData.effects[i].dHId = Convert.ToInt32(effect["dhid"]);
                }
            }
        }
    }

    /// <summary>
    /// Turns the nested JSON into events: each outer key becomes an int key, each inner key a
    /// SoldierId, and each inner array a list of ints. Outer values that are not objects are logged
    /// and skipped. Events.Add throws on a key already present, so the target should be empty.
    /// </summary>
    public void ParseEventData(JsonObject eventObj, BattleEvents battleEvents)
    {
        foreach (KeyValuePair<string, object> kp1 in eventObj)
        {
            Dictionary<SoldierId, List<int>> newEventData = new Dictionary<SoldierId, List<int>>();

            JsonObject targetArmyEvents = kp1.Value as JsonObject;
            // Skipping bad entries lets the rest of the event data still load.
            if (targetArmyEvents == null)
            {
                Debug.LogError("Invalid battle event data");
                continue;
            }
            foreach (KeyValuePair<string, object> kp2 in targetArmyEvents)
            {
                List<int> buffList = new List<int>();
                JsonArray buffs = kp2.Value as JsonArray;
                Debug.Log("SoldierId: " + (SoldierId)Convert.ToInt32(kp2.Key) + ", " + buffs.ToString());
                foreach (object buffId in buffs)
                {
                    buffList.Add(Convert.ToInt32(buffId));
                }
                newEventData.Add((SoldierId)Convert.ToInt32(kp2.Key), buffList);
            }
            // The inner dictionary is added even when it is empty.
            battleEvents.events.Add(Convert.ToInt32(kp1.Key), newEventData);
        }
    }

    /// <summary>
    /// Empties the log and pins it to the top, so the next text starts at the first line.
    /// </summary>
    public void ResetBattleMessage()
    {
        battleMessage.text = string.Empty;
        battleMessagePanel.contentPivot = UIWidget.Pivot.Top;
        battleMessagePanel.ResetPosition();
    }

    /// <summary>
    /// Copies BattleManager's log into the label. Once the text is taller than the panel, the
    /// bottom is pinned so the newest line stays in view.
    /// </summary>
    public void RefreshBattleMessage()
    {
        battleMessage.text = BattleManager.strBuilder.ToString();
        if (battleMessagePanel.shouldMoveVertically)
        {
            battleMessagePanel.contentPivot = UIWidget.Pivot.Bottom;
        }
        battleMessagePanel.ResetPosition();
    }

    #region Skill VFXs

    /// <summary>
    /// Stops and hides the round's skill particles, so the next round's skills start from a clean
    /// field.
    /// </summary>
    private void HideSkillVFX()
    {
        skillVFX_water_right.Stop();
        skillVFX_water_left.Stop();

        skillVFX_storm.Stop();

        skillVFX_arrowRain_left.Stop();
        skillVFX_arrowRain_right.Stop();

        skillVFX_bladeLight1_left.Stop();
        skillVFX_bladeLight1_right.Stop();

        skillVFX_rock_left.Stop();
        skillVFX_rock_right.Stop();

        skillVFX_trample.Stop();

        skillVFX_fire_left.Stop();
        skillVFX_fire_right.Stop();

        skillVFX_splashLighting_left.Stop();
        skillVFX_splashLighting_right.Stop();

        skillVFX_lightningChain.Stop();

        skillVFX_water_right.gameObject.SetActive(false);
        skillVFX_water_left.gameObject.SetActive(false);

        skillVFX_storm.gameObject.SetActive(false);

        skillVFX_arrowRain_left.gameObject.SetActive(false);
        skillVFX_arrowRain_right.gameObject.SetActive(false);

        skillVFX_bladeLight1_left.gameObject.SetActive(false);
        skillVFX_bladeLight1_right.gameObject.SetActive(false);
        skillVFX_bladeLight2_left.gameObject.SetActive(false);
        skillVFX_bladeLight2_right.gameObject.SetActive(false);
        skillVFX_bladeLight3_left.gameObject.SetActive(false);
        skillVFX_bladeLight3_right.gameObject.SetActive(false);

        skillVFX_bloodThirsty.gameObject.SetActive(false);

        skillVFX_rock_left.gameObject.SetActive(false);
        skillVFX_rock_right.gameObject.SetActive(false);

        skillVFX_trample.gameObject.SetActive(false);

        skillVFX_fire_left.gameObject.SetActive(false);
        skillVFX_fire_right.gameObject.SetActive(false);

        skillVFX_splashLighting_left.gameObject.SetActive(false);
        skillVFX_splashLighting_right.gameObject.SetActive(false);

        skillVFX_lightningChain.gameObject.SetActive(false);
    }

    /// <summary>
    /// with pos set
    /// </summary>
    /// <param name="vfxId"></param>
    /// <param name="show"></param>
    /// <param name="hitRight"></param>
    public void ShowSkillVFX(SkillVFX vfxId, bool show, bool hitRight)
    {
        // Turns one skill effect on or off for the side that is hit and places it with SkillVFXPos
        // when it is shown. Water uses the storm object for both sides, and bloodThirsty and
        // trample use one object whichever side is hit.
        switch (vfxId)
        {
            case SkillVFX.rock:
                if (hitRight)
                {
                    skillVFX_rock_right.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_rock_right.gameObject, hitRight);
                    }
                }
                else
                {
                    skillVFX_rock_left.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_rock_left.gameObject, hitRight);
                    }
                }
                break;
            // The storm particle is the one shown for the water skill.
            case SkillVFX.water:
                {
                    skillVFX_storm.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_storm.gameObject, hitRight);
                    }
                }
                break;
            case SkillVFX.fire:
                if (hitRight)
                {
                    skillVFX_fire_right.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_fire_right.gameObject, hitRight);
                    }
                }
                else
                {
                    skillVFX_fire_left.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_fire_left.gameObject, hitRight);
                    }
                }
                break;
            case SkillVFX.flashLighting:
                skillVFX_lightningChain.gameObject.SetActive(show);
                if(show)
                {
                    SkillVFXPos(vfxId, skillVFX_lightningChain.gameObject, hitRight);
                }
                break;
            case SkillVFX.arrowRain:
                if (hitRight)
                {
                    skillVFX_arrowRain_right.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_arrowRain_right.gameObject, hitRight);
                    }
                }
                else
                {
                    skillVFX_arrowRain_left.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_arrowRain_left.gameObject, hitRight);
                    }
                }
                break;
            case SkillVFX.bladeLight1:
                if (hitRight)
                {
                    skillVFX_bladeLight1_right.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_bladeLight1_right.gameObject, hitRight);
                    }
                }
                else
                {
                    skillVFX_bladeLight1_left.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_bladeLight1_left.gameObject, hitRight);
                    }
                }
                break;
            case SkillVFX.bladeLight2:
                if (hitRight)
                {
                    skillVFX_bladeLight2_right.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_bladeLight2_right.gameObject, hitRight);
                    }
                }
                else
                {
                    skillVFX_bladeLight2_left.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_bladeLight2_left.gameObject, hitRight);
                    }
                }
                break;
            case SkillVFX.bladeLight3:
                if (hitRight)
                {
                    skillVFX_bladeLight3_right.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_bladeLight3_right.gameObject, hitRight);
                    }
                }
                else
                {
                    skillVFX_bladeLight3_left.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_bladeLight3_left.gameObject, hitRight);
                    }
                }
                break;
            // Both branches show the same object; only the placement done by SkillVFXPos depends
            // on the side.
            case SkillVFX.bloodThirsty:
                if (hitRight)
                {
                    skillVFX_bloodThirsty.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_bloodThirsty.gameObject, hitRight);
                    }
                }
                else
                {
                    skillVFX_bloodThirsty.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_bloodThirsty.gameObject, hitRight);
                    }
                }
                break;
            case SkillVFX.trample:
                if (hitRight)
                {
                    skillVFX_trample.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_trample.gameObject, hitRight);
                    }
                }
                else
                {
                    skillVFX_trample.gameObject.SetActive(show);
                    if(show)
                    {
                        SkillVFXPos(vfxId, skillVFX_trample.gameObject, hitRight);
                    }
                }
                break;
        }
    }
    
    /// <summary>
    /// target side area, not scale size
    /// </summary>
    /// <param name="vfx"></param>
    /// <param name="hitRight"></param>
    private void SkillVFXPos(SkillVFX vfxId, GameObject vfx, bool hitRight)
    {
        // Places an effect on the hit side. x is the base value, negated when the right side is
        // hit, and y is the row of the army the effect targets. The fire effect is mirrored to
        // face the target.
        int skillVfxCommonPosXAbs = VFX_POS_X_COMMON_LEFT;
        if (vfxId == SkillVFX.water)
        {
            skillVfxCommonPosXAbs = VFX_POS_X_WATER;
        }
        else if (vfxId == SkillVFX.fire)
        {
            // Fire gets an x scale of -1 when the right side is hit and 1 otherwise, so that it
            // faces its target.
            Vector3 scale = vfx.transform.localScale;
            if (hitRight)
            {
                scale.x = -1;
            }
            else
            {
                scale.x = 1;
            }
            vfx.transform.localScale = scale;
        }

        // With the default base of -250, an effect on the left sits at x -250 and one on the right
        // at +250.
        Vector3 pos = vfx.transform.localPosition;
        if (hitRight)
        {
            pos.x = -skillVfxCommonPosXAbs;
        }
        else
        {
            pos.x = skillVfxCommonPosXAbs;
        }

        // The first id from GetCurrentBattleArmyId is looked up in myArmys, or the second in
        // enemyArmys when the right side is hit.
        SoldierId atkSoldierId;
        SoldierId defSoldierId;
        BattleManager.GetCurrentBattleArmyId(out atkSoldierId, out defSoldierId);

        SoldierId mySoldierId = atkSoldierId;
        if (hitRight)
        {
            mySoldierId = defSoldierId;
        }

        BattleArmyItem[] armyArray = myArmys;
        if (hitRight)
        {
            armyArray = enemyArmys;
        }
        float armyPosY = vfx.transform.localPosition.y;
        // Lightning chain and arrow rain also take the target's x, so they land on the army
        // itself. If no active item matches, the effect keeps its current y.
        foreach (BattleArmyItem army in armyArray)
        {
            if (army != null && army.gameObject.activeSelf && army.SoldierId == mySoldierId)
            {
                if (vfxId == SkillVFX.flashLighting || vfxId == SkillVFX.arrowRain)
                {
                    pos.x = army.transform.localPosition.x;
                }
                armyPosY = army.transform.localPosition.y;
                break;
            }
        }
        pos.y = armyPosY;

        vfx.transform.localPosition = pos;
    }

    /// <summary>
    /// Buff-type ids replace any earlier instance of the same effect on the army, returning it to
    /// VFXManager, or just remove it when show is false. The armyBack id instead flags the army to
    /// retreat in this round.
    /// </summary>
    public void ShowBuffVFX(SkillVFX vfxId, BattleArmyItem army, bool show = true)
    {
        switch (vfxId)
        {
            case SkillVFX.buff:
            case SkillVFX.swordBuff:
            case SkillVFX.shieldBuff:
            case SkillVFX.debuff:
            case SkillVFX.swordDebuff:
            case SkillVFX.shieldDebuff:
            case SkillVFX.xuanYun:
            case SkillVFX.zuZhou:
            case SkillVFX.zhuFu:
            case SkillVFX.respawn:
            case SkillVFX.magicShield:
                // The old instance is collected before the new one is added, so army.vfxs holds
                // one controller per id and Add cannot find the key already present.
                if (show)
                {
                    if (army.vfxs.ContainsKey(vfxId))
                    {
                        VFXManager.GetInstance().CollectVFXInstance(vfxId, army.vfxs[vfxId]);
                        army.vfxs.Remove(vfxId);
                    }
                    VFXController vfxController = VFXManager.GetInstance().PlayVFX(vfxId, army.transform.localPosition, false, 1, 1);
                    army.vfxs.Add(vfxId, vfxController);
                }
                else
                {
                    if (army.vfxs.ContainsKey(vfxId))
                    {
                        VFXManager.GetInstance().CollectVFXInstance(vfxId, army.vfxs[vfxId]);
                        army.vfxs.Remove(vfxId);
                    }
                }
                break;
            // The flag is read by LaunchSkill and ExitBattleField and cleared when the pair is
            // back in RoundReady.
            case SkillVFX.armyBack:
                army.armyBack = true;
                break;
        }
    }
    #endregion

    #endregion


    #region ArmyPrepare
    /// <summary>
    /// Shows the skip button; the page itself never calls it.
    /// </summary>
    public void ShowSkipButton()
    {
        buttonSkipBattle.SetActive(true);
    }

    public void ButtonBattleArmyInfoOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        MovedetailPanel(true);
    }

    public void ButtonGainResourceOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        MovedetailPanel(false);
    }

    /// <summary>
    /// Slides the detail content between y 0 (resources) and y 700 (army info) over 0.2 seconds. A
    /// helper tween of 0.18 seconds on a throwaway object calls TPFinish just before the slide
    /// ends.
    /// </summary>
    private void MovedetailPanel(bool up)
    {
        Vector3 from = Vector3.zero;
        Vector3 to = Vector3.zero;
        if(up)
        {
            from.y = 0;
            to.y = 700;
        }
        else
        {
            from.y = 700;
            to.y = 0;
        }
        TweenPosition tweenPosition = TweenPosition.Begin(detailContent, 0.2f, from);
        tweenPosition.to = to;

        // The helper exists only to deliver the finish message to this component by name, so the
        // name in callWhenFinished must match the TPFinish method.
        tempObj = new GameObject();
        TweenPosition tt = TweenPosition.Begin(tempObj, 0.18f, from);
        tt.to = to;
        tt.eventReceiver = gameObject;
        tt.callWhenFinished = "TPFinish";
    }

    /// <summary>
    /// Invalidates the info panel after the slide, then destroys the helper object.
    /// </summary>
    private void TPFinish()
    {
        myInfoPanel.Invalidate(true);
        DestroyObject(tempObj);
    }

    /// <summary>
    /// Moves a picked army type onto the field. It takes the first free slot, places the item
    /// there, fills the left label, and sets the advantage arrow against the enemy in the same row.
    /// Tutorial pick steps advance.
    /// </summary>
    public void ArmyUpOnClick(PreBattleArmyItem sender)
    {
        if (sender.SoldierId != SoldierId.None && sender.armyIcon.gameObject.activeSelf)
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
            sender.armyIcon.gameObject.SetActive(false);

            // Takes the lowest free slot: with slots 1 and 3 filled, the army goes to slot 2. If
            // every slot is full, pos stays 0 and nothing is placed.
            int pos = 0;
            for (int i = 0; i < armyBattlePos.Length; ++i)
            {
                if (armyBattlePos[i] == null)
                {
                    pos = i + 1; break;
                }
            }
            if (pos > 0)
            {
                ShowArmy(true, sender.SoldierId, true, pos);
                Soldier s = GameSystem.Soldiers[sender.SoldierId];
                if (s != null)
                {
                    if (armyDetailIsShow)
                    {
                        battleFieldArmyInfoLeft[pos - 1].ShowDetail(true);
                    }
                    battleFieldArmyInfoLeft[pos - 1].SoldierLabel = string.Format("{0}{1}{2} x{3}", s.SimpleNameText, s.DisplayLevel, TextManager.GetText("level"), s.InvadeSoldierStorage.PopulationCount);
                    battleFieldArmyInfoLeft[pos - 1].HeroLabel = string.Empty;
                    foreach (Hero h in s.InvadeSoldierStorage.Heros)
                    {
                        battleFieldArmyInfoLeft[pos - 1].HeroLabel = string.Format("{0}{1}  ", battleFieldArmyInfoLeft[pos - 1].HeroLabel, h.NameText);
                    }
                }

                //找到敌人军队位置
                BattleArmyItem enemyArmy = null;
                // The enemy in the same row is found by matching Pos among the active enemy items.
                foreach (BattleArmyItem armyItem in enemyArmys)
                {
                    if (armyItem != null && armyItem.gameObject.activeSelf)
                    {
                        if (armyItem.Pos == pos)
                        {
                            enemyArmy = armyItem; break;
                        }
                    }
                }

                //设置箭头
                if (enemyArmy != null)
                {
                    // BattleManager.Ke compares the two army types. A result of 0 hides the
                    // arrows, and any other result shows the arrow chosen by ShowArrow(result ==
                    // 1).
                    if (armyBattlePos[pos - 1] != null && armyBattlePos[pos - 1].gameObject.activeSelf)
                    {
                        int soldierType = GameSystem.Soldiers[armyBattlePos[pos - 1].SoldierId].SoldierData.ArmyType;
                        int enemySoldierType = GameSystem.Soldiers[enemyArmy.SoldierId].SoldierData.ArmyType;
                        int my_level = BattleManager.Ke((ArmyType)soldierType, (ArmyType)enemySoldierType);
                        if (my_level == 0)
                        {
                            battleFieldArmyInfoLeft[pos - 1].HideAllArrow();
                        }
                        else
                        {
                            battleFieldArmyInfoLeft[pos - 1].ShowArrow(my_level == 1);
                        }
                    }
                }
                else
                {
                    battleFieldArmyInfoLeft[pos - 1].HideAllArrow();
                }
            }

            // Each army pick during the tutorial pick steps advances the tutorial.
            if (TutorialManager.CurrentIndex == TutorialManager.Index_PickLiuBei
                || TutorialManager.CurrentIndex == TutorialManager.Index_PickSunJian
                || TutorialManager.CurrentIndex == TutorialManager.Index_PickCaocao
                || TutorialManager.CurrentIndex == TutorialManager.Index_PickArmy1)
            {
                TutorialManager.NextStep();
            }
        }
    }

    /// <summary>
    /// Removes the army standing at the tag's position, shows its icon again in the setup slot, and
    /// closes that row's detail view and arrow. The tag's bool gates the removal; the click sound
    /// plays either way.
    /// </summary>
    public void ArmyDownOnClick(Tag sender)
    {
        if (sender.boolValue)
        {
            foreach (BattleArmyItem item in myArmys)
            {
                if (item != null && item.gameObject.activeSelf && sender.intValue == item.Pos)
                {
                    ShowArmy(true, item.SoldierId, false, item.Pos);
                    foreach (PreBattleArmyItem pbai in preBattleArmyItems)
                    {
                        if (pbai.SoldierId == item.SoldierId)
                        {
                            pbai.armyIcon.gameObject.SetActive(true);
                            break;
                        }
                    }
                    break;
                }
            }
            battleFieldArmyInfoLeft[sender.intValue - 1].ShowDetail(false);
            battleFieldArmyInfoLeft[sender.intValue - 1].HideAllArrow();
        }
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
    }

    /// <summary>
    /// Leaving from setup returns to the PK source page for PK, or to the pre-battle page
    /// otherwise.
    /// </summary>
    public void QuitBattleOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false, 0, 0);

        if (UISystem.Instance.preBattleUI.BattleType == BattleType.PK)
        {
            BackToPKPage();
        }
        else
        {
            UISystem.Instance.preBattleUI.SetPageVisible(true, 0, 0);
        }
    }

    /// <summary>
    /// Collects each active item as SoldierId to position. It starts at once when at least
    /// ValidPkSoldierCount types are on the field, asks for confirmation when fewer are, and
    /// prompts the player to place an army when none are.
    /// </summary>
    public void StartBattleOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        Dictionary<SoldierId, int> fightSoldiers = new Dictionary<SoldierId, int>();

        foreach (BattleArmyItem item in myArmys)
        {
            if (item != null && item.gameObject.activeSelf)
            {
                fightSoldiers.Add(item.SoldierId, item.Pos);
            }
        }

        if (fightSoldiers.Count > 0)
        {
            // Example: with three valid army types and two placed, the confirmation dialog opens,
            // and ConfirmBattleCallback starts the fight if the player agrees.
            if (fightSoldiers.Count >= GameSystem.ValidPkSoldierCount())
            {
                RealStartBattle(fightSoldiers);
                if (TutorialManager.CurrentIndex == TutorialManager.Index_StartFightVSZhangJiao
                    || TutorialManager.CurrentIndex == TutorialManager.Index_StartFightVSRobber)
                {
                    TutorialManager.NextStep();
                }
            }
            else
            {
                UISystem.ShowDialog(LocalizationTool.GetText("not_all_army_battle"),
                                          string.Empty,
                                          ConfirmStyle.YesNo,
                                          XiaoChanStyle.normal,
                                          ConfirmBattleCallback);
            }
        }
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("please_up_army"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
        }
    }

    /// <summary>
    /// 弹窗，确定未排兵是否开始战斗
    /// </summary>
    /// <param name="result"></param>
    private void ConfirmBattleCallback(bool result)
    {
        // Rebuilds the map at confirmation time, so any change made while the dialog was open is
        // included.
        if (result)
        {
            Dictionary<SoldierId, int> fightSoldiers = new Dictionary<SoldierId, int>();

            foreach (BattleArmyItem item in myArmys)
            {
                if (item != null && item.gameObject.activeSelf)
                {
                    fightSoldiers.Add(item.SoldierId, item.Pos);
                }
            }
            RealStartBattle(fightSoldiers);
        }
    }

    /// <summary>
    /// Sends the fight request: tournament fights go by rival id, other PK fights by PkPeerUId, and
    /// every other battle type goes through the pre-battle page. All of them reply through the
    /// pre-battle page's callback.
    /// </summary>
    private void RealStartBattle(Dictionary<SoldierId, int> fightSoldiers)
    {
        HidePrepareContent();

        if (UISystem.Instance.preBattleUI.BattleType == BattleType.PK)
        {
			if(UISystem.Instance.preBattleUI.PkType == PKType.FromTournament)
			{
				TournamentPlayerItem item = UISystem.Instance.tournamentUI.SelectPlayerItem;
				NetworkManager.TournamentFight(item.RivalId, fightSoldiers, UISystem.Instance.preBattleUI.FightCallback);            
			}
			else
			{
				NetworkManager.PVPFight(PkPeerUId, fightSoldiers, UISystem.Instance.preBattleUI.FightCallback);
			}
        }
        else
        {
            UISystem.Instance.preBattleUI.CallFight(fightSoldiers);
        }
    }

    /// <summary>
    /// 隐藏已经放置到位置的内容
    /// </summary>
    private void HidePrepareContent()
    {
        // Hides the setup circles, slots, start and quit buttons once the layout has been sent or
        // a replay starts.
        armyCirclesLeft.SetActive(false);
        armyCirclesRight.SetActive(false);
        buttonStartBattle.SetActive(false);
        armyRects.SetActive(false);
        buttonQuitBattle.SetActive(false);
    }

    /// <summary>
    /// 士兵移到指定战斗位置pos,如果pos==0，就"站在"pos为0的位置
    /// </summary>
    /// <param name="armyObj"></param>
    /// <param name="soldier"></param>
    /// <param name="pos"></param>
    public void SetArmyToPos(BattleArmyItem armyObj, Soldier soldier, int pos)
    {
        // Takes over myArmy and myArmyPos as scratch state, so it must not run while a round is
        // being played. Items stand at x -310; the row y is set only for positions above 0, and
        // position 0 keeps the previous y.
        myArmy = armyObj;
        myArmy.gameObject.SetActive(true);
        myArmy.Soldier = soldier;
        myArmy.Pos = pos;
        myArmy.Reset();

        myArmyPos.x = -ARMY_INIT_POS_X;

        // Positions are 1-based: position 3 gives y -210.
        if (myArmy.Pos > 0)
        {
            myArmyPos.y = fightInitPosY[myArmy.Pos - 1];
        }

        myArmy.transform.localPosition = myArmyPos;

        // Recording the item in its slot lets ArmyUpOnClick skip that slot and lets ShowArmy free
        // it later.
        if (pos > 0)
        {
            armyBattlePos[pos - 1] = myArmy;
        }
    }

    /// <summary>
    /// 获取两方在战斗时的战斗点
    /// </summary>
    /// <param name="pos1"></param>
    /// <param name="pos2"></param>
    /// <returns></returns>
    private int GetFightPoint(int pos1, int pos2)
    {
        // Even position sums give the shared row, odd sums the half-way point between rows. Rows 2
        // and 4 sum to 6, index 2, y -210. Rows 2 and 3 sum to 5, giving 2 + 5 = 7 and index 6, y
        // -157. Both positions must be between 1 and 5.
        int temp1 = (pos1 + pos2) / 2;
        int temp2 = (pos1 + pos2) % 2;
        if (temp2 != 0)
        {
            temp1 += 5;
        }
        {
            return fightPointY[temp1 - 1];
        }
    }
    #endregion


    #region battle events
    /// <summary>
    /// Applies one side's events: for each soldier id, the first active item with that id gets
    /// every event in the list.
    /// </summary>
    public void ShowBattleEvent(bool mySide, Dictionary<SoldierId, List<int>> battleEvents)
    {
        BattleArmyItem[] armyArray = myArmys;
        if (!mySide)
        {
            armyArray = enemyArmys;
        }

        foreach (KeyValuePair<SoldierId, List<int>> item in battleEvents)
        {
            foreach (BattleArmyItem army in armyArray)
            {
                if (army != null && army.gameObject.activeSelf && item.Key == army.SoldierId)
                {
                    foreach (int skill in item.Value)
                    {
                        // The sign selects the action: 7 shows effect 7 on the army, and -7
                        // removes it.
                        if (skill > 0)
                        {
                            ShowBuffVFX((SkillVFX)skill, army, true);
                        }
                        else
                        {
                            ShowBuffVFX((SkillVFX)(-skill), army, false);
                        }
                    }
                    break;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Help is available only in setup mode.
    /// </summary>
    public void BattleHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (showRuleText)
        {
            UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_fight"), LocalizationTool.GetText("help_title_fight"));
        }
    }

    /// <summary>
    /// In setup mode, flips the detail view for every active army on both sides, using each army's
    /// Pos to pick its info label.
    /// </summary>
    public void BattleDetailOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (showRuleText)
        {
            armyDetailIsShow = !armyDetailIsShow;
            foreach (BattleArmyItem army in myArmys)
            {
                if (army != null && army.gameObject.activeSelf)
                {
                    battleFieldArmyInfoLeft[army.Pos - 1].ShowDetail(armyDetailIsShow);
                }
            }
            foreach (BattleArmyItem army in enemyArmys)
            {
                if (army != null && army.gameObject.activeSelf)
                {
                    battleFieldArmyInfoRight[army.Pos - 1].ShowDetail(armyDetailIsShow);
                }
            }
        }
    }
    #endregion
}
