/*
 * Drives the city screen, a three-page horizontally scrolling view. The middle page holds most
 * function buttons. The screen also runs the stroll feature, which asks the server for a random
 * event and shows it on a slot-style tiger machine, and it manages the robber and robber-boss
 * buttons, the secret-shop and online-reward timers, and the collapsible upper and lower button
 * groups with their summary red dots. Start wires the scroll panel callbacks, and Init subscribes
 * to player, city, tutorial and other UI events. Showing the page waits for the city atlas, and
 * then OnAtlasLoaded restores the page state. Per-frame timers run through UpdateAction only while
 * the page is visible.
 */
using System;
using SLGSanGuo.DataClass;
using SimpleJson;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GOLib.Tool;

public class CityUI : BaseUI, IDynamicUIRes {
    private static CityUI instance;
    /// <summary>
    /// Sprites handed to the atlas provider for the LessUsed atlas when the robber-boss intro
    /// plays.
    /// </summary>
    public UISprite[] dynamicSprites;
    /// <summary>
    /// Sprites that receive the City atlas. Sprites exposes them to both SetSpriteAtlas and the
    /// page atlas provider in SetPageVisible.
    /// </summary>
    public UISprite[] dynamicCitySprites;
    //For Cloud Drag Clamp
    public CityBgCloud[] movingCloudArray;

    //City
    public CityContent cityContent;

    //Tax
    public TaxContent taxContent;

    /// <summary>
    /// Label that UpdateMyCityLabelPosition keeps at myCityTransform's world position on every clip
    /// move. Its text comes from UpdateMyCityName.
    /// </summary>
    public GameObject myCityLabel;
    public Transform myCityTransform;
    /// <summary>
    /// Sliding buttons of the collapsible groups. InitSlidingButton sorts each list by screen
    /// position before it gives every button its indices.
    /// </summary>
    public List<ButtonSliding> upperHorizontalButtonList = new List<ButtonSliding>();
    public List<ButtonSliding> upperVerticalButtonList = new List<ButtonSliding>();

    public List<ButtonSliding> lowerHorizontalButtonList = new List<ButtonSliding>();

    public List<ButtonSliding> lowerVerticalButtonList = new List<ButtonSliding>();
    public SmokeVFX smokeVFX;
    public CityFireVFX cityFireVFX;

    //Page Nav
    public UIScrollView cityBgScrollView;
    public UIScrollView cityContentScrollView;

    public UIScrollView cityFgScrollView;
    /// <summary>
    /// Page the content view last settled on, as 0, 1 or 2. Most button handlers act only when it
    /// is 1.
    /// </summary>
    private int currentPageIndex = 1;

    /// <summary>
    /// Clip offset x divided by 720 at drag start, a fractional page position such as 1.0 for
    /// exactly page 1.
    /// </summary>
    private float dragStartPageFloatIndex = 1f;

    /// <summary>
    /// Page counter the spring aims at. It only moves by relative steps, so it can go below 0 or
    /// above 2. CheckIsPageIndex maps it onto the three pages, so each move still steps one page
    /// from wherever the view is.
    /// </summary>
    private int targetPageIndex = 1;

    /// <summary>
    /// Neighbour page the current movement heads to. HandleOnDragMove recomputes it on every spring
    /// update to decide which page's widgets fade.
    /// </summary>
    private int trendPageIndex = 1;

    /// <summary>
    /// False from drag start until MovePageFinish runs. It starts false, so buttons gated on it
    /// ignore clicks until the page has settled at least once.
    /// </summary>
    private bool isPageMoveFinished;


    //RandomEvent
    public RandomEventItem randomEventItem;

    public RandomEventTigerMachine randomEventTigerMachine;
    public BoxCollider2D randomEventBgCollider;
    public GameObject randomEventButton;

    public GameObject marketButton;
    public GameObject marketDot;

    public GameObject mailboxButton;
    public GameObject mailDot;
    public Animator mailFlashAnimation;


    public GameObject worldMapButton;


    public GameObject rankingButton;

    public GameObject familyButton;

    public GameObject familyDot;

    public GameObject attackRobberButton;
    public GameObject robberBossButton;

    public GameObject rechargeButton;

    public GameObject monthCardButton;
    public GameObject monthCardDot;

    public GameObject giftBagButton;
    public GameObject levelUprewardButton;
    public GameObject taskButton;
    public GameObject taskDot;
    public GameObject rechargeDot;
    public GameObject armyTrainButton;

    public GameObject heroTrainButton;

    /// <summary>
    /// Backing count of undefeated robbers. The RobberCount setter also refreshes the label and the
    /// button, while CloseRandomEventOnClick increments this field directly and updates the label
    /// only after its tween.
    /// </summary>
    private int robberCount;

    public GameObject robberPlaceHolder;
    /// <summary>
    /// Set by the family unread-message event and cleared by MarkAllFamilyMessagedRead. It is one
    /// of the inputs to the family dot.
    /// </summary>
    private bool hasUnreadFamilyMessage;
    public GameObject myInfoButton;

    public GameObject activityButton;
    public GameObject activityDot;

    public GameObject vassalsButton;

    public GameObject tournamentButton;
    public GameObject tournamentDot;

    public GameObject attackCityButton;

    /// <summary>
    /// True only between the random-event item finishing its show animation and the player closing
    /// it. CloseRandomEventOnClick ignores clicks while it is false.
    /// </summary>
    private bool randomEventItemFullyShowed;

    /// <summary>
    /// Makes OnAtlasLoaded request the resource sync only on the first visible showing of this
    /// instance.
    /// </summary>
    private bool firstSyncResource;

    public GameObject worldChatButton;
    public GameObject worldChatActive;
    public GameObject worldChatDeactive;

    //For new button
    public GameObject exclusiveShopButton;

    public GameObject secretShopButton;

    public GameObject heroPayButton;
    public GameObject opTotalPayButton;

    public HeadIconItem heroIconItem;

    public UILabel giftBagButtonLabel;
    public GameObject onlineRewardButton;
    public GameObject onlineRewardDot;
    public UILabel onlineRewardNameLabel;
    public UILabel onlineRewardTimeLabel;
    public GameObject diamondDrawButton;

    private AssetBundle assetBundle;

    /// <summary>
    /// Last server reply to a stroll. RandomEventFinish stores it so HandleTigerMachineRollEnd can
    /// read the same eventID and gotStuff after the roll animation.
    /// </summary>
    private SimpleJson.JsonObject randomEventData;

    public Transform flyStartTransform;

    public Transform taskIconTransform;
    public TweenScale secretShopButtonTween;
    public UILabel secrectShopLeftTimeLabel;
    public UILabel robberNumberLabel;
    public UILabel[] apLabels;

    public IconSliderItem armyTrainSliderItem;

    public TweenPosition spriteHead;

    public GameObject sceneVFXCamera;

    public GameObject flareBatch;
    public GameObject flareCast;

    public GameObject robberBossAppear;

    public GameObject upperExpandButton;

    public GameObject lowerExpandButton;

    public Transform upperHideTransform;
    public Transform lowerHideTransform;

    public TweenRotation upperExpandButtonTweenRotation;
    public TweenScale upperExpandButtonTweenScale;

    public TweenRotation lowerExpandButtonTweenRotation;
    public TweenScale lowerExpandButtonTweenScale;

    public UISprite upperRedPointSprite;

    public UISprite lowerRedPointSprite;

    public PlayerInfoContent playerInfoContent;

    public GameObject disableLayer;

    /// <summary>
    /// Last value passed to SetPageVisible. The atlas callback reads it, so a hide that arrives
    /// before the atlas finishes loading wins over the earlier show.
    /// </summary>
    private bool mPageVisible;

    public UISprite UpSprite;

    public UISprite UpSprite2;

    public UISprite UpSprite3;

    public UISprite UpSprite4;

    public UISprite UpSprite5;

    /// <summary>
    /// Expand states that InitSlidingButton overwrites from PlayerProfile. Until then the lower
    /// group counts as expanded and the upper one as collapsed.
    /// </summary>
    private bool mIsUpperExpanded;

    private bool mIsLowerExpanded = true;

    /// <summary>
    /// Number of active red points inside each group, kept current by ParticleActiveListener
    /// events. A positive count lights the group's summary dot only while the group is collapsed.
    /// </summary>
    private int mUpperActiveRedPointCount;

    private int mLowerActiveRedPointCount;

    /// <summary>
    /// Switching auto mode also switches the machine's fast roll mode and repaints the toggle
    /// button. CheckAutoTigerMachine reads this value to chain the next stroll.
    /// </summary>
    public bool AutoTigerMachineOn
    {
        get { return mAutoTigerMachineOn; }
        set
        {
            mAutoTigerMachineOn = value;
            randomEventTigerMachine.SetFastRollMode(mAutoTigerMachineOn);
            UpdateAutoTigerMachineButtonDisplay();
        }
    }

    public UISprite blackMask;
    public AssetBundle AssetBundle
    {
        get
        {
            return assetBundle;
        }
        set
        {
            assetBundle = value;
        }
    }

    /// <summary>
    /// Sprite list required by the dynamic-resource interface. The same array is given to the page
    /// atlas provider when the page is shown.
    /// </summary>
    public UISprite[] Sprites
    {
        get
        {
            return dynamicCitySprites;
        }
    }
    public UISprite autoTigerMachineButtonPreSprite;
    public UISprite autoTigerMachineButtonBackSprite;
    public UILabel autoTigerMachineButtonLabel;
    public GameObject highlightFlare;
    public GameObject highlightParticle;

    private bool mAutoTigerMachineOn;
    /// <summary>
    /// Multicast per-frame hook that Update invokes only while the page is visible. The secret-shop
    /// checks add and remove their handlers here.
    /// </summary>
    private System.Action UpdateAction;

    public int CurrentPageIndex
    {
        get { return currentPageIndex; }
    }

    public bool IsPageMoveFinished
    {
        get { return isPageMoveFinished; }
    }

    public bool AttackRobberButtonVisible
    {
        get { return attackRobberButton.activeSelf; }
        set { attackRobberButton.SetActive(value); }
    }

    public bool RobberBossButtonVisible
    {
        get { return robberBossButton.activeSelf; }
        set { robberBossButton.SetActive(value); }
    }

    /// <summary>
    /// The setter keeps the label and attack button in line with the count. The label reads like x3
    /// and is shown only above 1. The attack button shows for any positive count unless a boss
    /// exists or the boss button is showing.
    /// </summary>
    public int RobberCount
    {
        get { return robberCount; }
        set
        {
            robberCount = value;
            robberNumberLabel.text = string.Format("x{0}", robberCount);
            robberNumberLabel.gameObject.SetActive(robberCount > 1);
            AttackRobberButtonVisible = robberCount > 0;
            if (RobberBossButtonVisible || Robber.hasBoss)
            {
                AttackRobberButtonVisible = false;
            }
        }
    }

    /// <summary>
    /// Request to play the boss intro. If the page is visible, the setter consumes the request at
    /// once. Otherwise the flag stays set until OnAtlasLoaded plays the intro, and meanwhile
    /// HandleRobberCountChanged holds back the boss button.
    /// </summary>
    public bool NeedShowRobberBoss
    {
        get { return needShowRobberBoss; }
        set
        {
            needShowRobberBoss = value;
            if (IsVisible && needShowRobberBoss)
            {
                needShowRobberBoss = false;
                ShowRobberBossAppear();
            }
        }
    }

    /// <summary>
    /// The setter refreshes the summary red dot and saves the state for InitSlidingButton to
    /// restore. InitSlidingButton writes the private field directly, which skips both the refresh
    /// and the save.
    /// </summary>
    public bool IsUpperExpanded
    {
        get
        {
            return mIsUpperExpanded;
        }

        set
        {
            mIsUpperExpanded = value;
            UpdateUpperRedPoint();

            PlayerProfile.SaveUpperExpandState(value);
        }
    }

    public bool IsLowerExpanded
    {
        get
        {
            return mIsLowerExpanded;
        }

        set
        {
            mIsLowerExpanded = value;
            UpdateLowerRedPoint();

            PlayerProfile.SaveLowerExpandState(value);
        }
    }

    /// <summary>
    /// The ParticleActiveListener handlers use this setter, so every count change re-evaluates the
    /// summary dot at once.
    /// </summary>
    public int UpperActiveRedPointCount
    {
        get
        {
            return mUpperActiveRedPointCount;
        }

        set
        {
            mUpperActiveRedPointCount = value;
            UpdateUpperRedPoint();
        }
    }

    public int LowerActiveRedPointCount
    {
        get
        {
            return mLowerActiveRedPointCount;
        }

        set
        {
            mLowerActiveRedPointCount = value;
            UpdateLowerRedPoint();
        }
    }

    /// <summary>
    /// Activates the tiger machine before Init calls its Init and subscribes to it. The attack
    /// button starts hidden until RobberCount, a robber event or the tutorial refresh shows it.
    /// </summary>
    void Awake()
    {
        randomEventTigerMachine.gameObject.SetActive(true);
        AttackRobberButtonVisible = false;
    }

    void Start()
    {
        // Records the starting clip offset, so the first cloud move works on a delta. Also records
        // the starting panel position that SpringPanelToCenter returns to.
        mLastClipOffset = cityContentScrollView.panel.clipOffset;
        mOriginPanelPosition = cityContentScrollView.gameObject.transform.localPosition;
        // Every clip move clamps the panel, shifts the clouds and re-pins the city label.
        // Releasing a drag springs the panel back to its recorded origin.
        cityContentScrollView.panel.onClipMove += HandleCloudsOnDragMove;
        cityContentScrollView.panel.onClipMove += UpdateMyCityLabelPosition;
        cityContentScrollView.onDragFinished += SpringPanelToCenter;

        if (UISystem.Instance != null)
        {
            UISystem.Instance.cityUI = this;
        }
        CityUI.instance = this;

        // While playing, the page object starts inactive. SetPageVisible shows it later, after the
        // atlas arrives.
        if(Application.isPlaying)
        pageGameObject.SetActive(false);
        Event_QuitQueue += HandleThisQuitQueue;

        // The crazy-collect slider group starts fully transparent. HandleOnDragMove raises its
        // alpha as the view approaches page 2.
        NGUIToolsAddon.SetAlphaRecursively(cityContent.crazyCollectSlider.transform.parent.gameObject, 0f);
        disableLayer.SetActive(false);
        robberBossAppear.SetActive(false);
        RobberBossButtonVisible = false;

        // Places the label once now, since no clip move has happened yet.
        UpdateMyCityLabelPosition(null);
    }


    /// <summary>
    /// Must run once, after UISystem and the singletons exist. Each call subscribes every handler
    /// again, so a second call would make each event run its handler twice.
    /// </summary>
    public void Init()
    {
        Player.Instance.Event_GetFamilyInfo += GetFamilyInfo;
        Player.Instance.Event_FamilyQuited += PlayerFamilyDismissedOrQuited;
        Player.Instance.Event_FamilyDismissed += PlayerFamilyDismissedOrQuited;
        Player.Instance.Event_FamilyLost += CheckFamilyDotVisibility;

        City.Instance.Event_LevelChanged += CheckFamilyDotVisibility;

        UISystem.Instance.mailUI.Event_HasUnreadMail += HasUnreadMail;
        // Asks the mail UI to evaluate now that the handler is attached, so any result it raises
        // reaches HasUnreadMail.
        UISystem.Instance.mailUI.CheckUnreadMail();
        UISystem.Instance.preBattleUI.Event_RobberCountChanged += HandleRobberCountChanged;

        UISystem.Instance.cityDetailUI.Event_QuitQueue += HandleCityDetailQuitQueue;

        randomEventItem.GetComponent<UIAnimation>().Event_ShowEnd += RandomEventItemShowEnd;

        randomEventTigerMachine.Init();
        randomEventTigerMachine.Event_RollEnd += HandleTigerMachineRollEnd;

        randomEventTigerMachine.Event_Close += HandleTigerMachineClose;

        TutorialManager.Instance.Event_AfterIndexChange += RefreshFunctionButtonVisbility;

        City.Instance.Event_LevelChanged += UpdateMyCityName;
        City.Instance.Event_LevelChanged += UpdateWorldChatButtonVisible;
        City.Instance.Event_LevelChanged += UpdateWorldMapButton;

        cityContent.Init();

        taxContent.Init();

        UpdateAPLabels();
        Player.Instance.Event_APChanged += UpdateAPLabels;
        Player.Instance.Event_APLimitChanged += UpdateAPLabels;

        Player.Instance.Event_VipLevelChanged += CheckIfNeedShowSecretShopExistTime;

        Player.Instance.Event_LastSecretShopShowTimeChanged += CheckIfNeedShowSecretShopExistTime;


        CheckGiftBagButton();

        randomEventBgCollider.enabled = false;


        CheckFamilyDotVisibility();

        // Starts loading the City atlas bundle. BundleRequestFinished assigns it to the dynamic
        // city sprites.
        LoadAtlas();
        ShowRechargeDot(!Player.IsPaidReward);

        // Leaving this page re-enables the main scene object and releases the page's dynamic
        // atlas, like the hide branch of SetPageVisible.
        Event_QuitQueue += (page) =>
        {
            UISystem.Instance.mainUI.sceneObject.SetActive(true); 
        };

        Event_QuitQueue += (page) =>
        {
            DynamicAtlasProvider.Instance.CancelProvideAtlasForPage(DynamicAtlasEnum.City, pageGameObject);
        };

        Player.Instance.Event_GraphicPM_Changed += ToggleGraphicPM;
        Player.Instance.Event_GraphicPM_Changed += ToggleSceneVFX;
        Player.Instance.Event_GraphicSunShine_Changed += ToggleGraphicSunShine;
        Player.Instance.Event_GraphicSunShine_Changed += ToggleSceneVFX;

        Player.Instance.Event_VipLevelChanged += UpdateTournamentDot;
        Player.Instance.Event_LastSecretShopShowTimeChanged += CheckIfNeedShowSecretShop;

        Player.Instance.Event_VipLevelChanged += CheckIfNeedShowSecretShop;

        Player.Instance.Event_LevelUpRewrdStateChanged += UpdateLevelUprewardButton;

        // Applies the current graphics settings now. The subscriptions above handle changes from
        // here on.
        ToggleGraphicPM(Player.EnableGraphicPM);
        ToggleGraphicSunShine(Player.EnableGraphicSunShine);
        ToggleSceneVFX(Player.EnableGraphicPM || Player.EnableGraphicSunShine);

        ShowWorldChatRedDot(false);

        RefreshGiftBagButtonName();

        UpdateAutoTigerMachineButtonDisplay();

        CheckIfNeedShowSecretShopExistTime();

        // The exclusive shop button takes the gift bag button's position. CheckGiftBagButton hides
        // the exclusive shop button whenever the gift bag is shown there.
        exclusiveShopButton.transform.position = giftBagButton.transform.position;

        UpdateTournamentDot();

        CheckIfNeedShowSecretShop();

        CheckOnlineReward();

        playerInfoContent.Init();
    }

    private void Update()
    {
        // All per-frame work runs only while the page is visible. The online-reward countdown is
        // skipped once the reward is hidden or the name label has replaced the countdown, so
        // UpdateOnlineReward switches labels only once per reward.
        if (IsVisible)
        {
            if (UpdateAction != null)
                UpdateAction();
            if (!hideOnlineReward&&!showOnlineRewardNameLabel)
                UpdateOnlineReward();
        }
    }

    /// <summary>
    /// Hooks the family's unread-message and money-packet events to the family dot each time family
    /// info arrives.
    /// </summary>
    private void GetFamilyInfo()
    {
        Player.Family.Event_UnreadMessage += FamilyHasUnreadMessage;
        Player.Family.Event_HasNewMoneyPacket += CheckFamilyDotVisibility;
    }

    private void PlayerFamilyDismissedOrQuited()
    {
        CheckFamilyDotVisibility();
    }

    private void FamilyHasUnreadMessage()
    {
        hasUnreadFamilyMessage = true;
        CheckFamilyDotVisibility();
    }

    public void MarkAllFamilyMessagedRead()
    {
        hasUnreadFamilyMessage = false;
        CheckFamilyDotVisibility();
    }

    /// <summary>
    /// The dot shows in any of three cases. A member has unread messages, has not checked in today
    /// or has a Finished team state. A family has a positive new money packet count. Or the player
    /// has no family once the city reaches level 4. Example: FamilyId 0 at CityLevel 3 with no
    /// family object makes all three false, so the dot hides.
    /// </summary>
    public void CheckFamilyDotVisibility()
    {
        bool redDotCondition1 = Player.FamilyId > 0 && (hasUnreadFamilyMessage || !Player.TodayCheckIn
            || Player.FamilyTeamState == FamilyTeamState.Finished);
        bool redDotCondition2 = Player.Family != null && Player.Family.HasNewMoneyPacket > 0;

        bool attendFamilyDotCondition = Player.FamilyId == 0 && City.CityLevel >= 4;

        familyDot.SetActive(redDotCondition1 || redDotCondition2 || attendFamilyDotCondition);
    }

    /// <summary>
    /// With neither a gainable nor a buyable gift bag id, the gift bag button hides and the
    /// exclusive shop button keeps its state. Otherwise the label is refreshed, the gift bag shows
    /// only once the tutorial reaches Index_GotoArmy, and the exclusive shop button is hidden.
    /// </summary>
    public void CheckGiftBagButton()
    {
        if (Player.CanGainGiftBagRechargeId == 0 && Player.CanBuyGiftBagRechargeId == 0)
        {
            giftBagButton.SetActive(false);
        }
        else
        {
            UISystem.Instance.cityUI.RefreshGiftBagButtonName();
            giftBagButton.SetActive(TutorialManager.CurrentIndex >= TutorialManager.Index_GotoArmy);
            exclusiveShopButton.SetActive(false);
        }
    }

    /// <summary>
    /// Clip offset at the previous clip move. It turns absolute offsets into per-move deltas for
    /// the clouds.
    /// </summary>
    Vector2 mLastClipOffset;
    Vector3 mOriginPanelPosition;
    /// <summary>
    /// Guards the stroll flow. It is cleared when a stroll request is sent and set again when the
    /// server rejects the request or the result is closed, so stroll clicks in between are ignored.
    /// </summary>
    private bool lastStrollFinish = true;

    private void HandleCloudsOnDragMove(UIPanel panel)
    {
        // Clamps the panel's x between -1180 and -980. Each limit also sets the matching clip
        // offset, 820 or 620, so position.x plus clipOffset.x stays at -360 at both ends and the
        // visible region matches the clamped position.
        if (cityContentScrollView.transform.localPosition.x < -1180)
        {
            cityContentScrollView.transform.localPosition = new Vector3(-1180, cityContentScrollView.transform.localPosition.y, cityContentScrollView.transform.localPosition.z);
            cityContentScrollView.panel.clipOffset = new Vector2(820, cityContentScrollView.panel.clipOffset.y);
        }

        if (cityContentScrollView.transform.localPosition.x > -980)
        {
            cityContentScrollView.transform.localPosition = new Vector3(-980, cityContentScrollView.transform.localPosition.y, cityContentScrollView.transform.localPosition.z);
            cityContentScrollView.panel.clipOffset = new Vector2(620, cityContentScrollView.panel.clipOffset.y);
        }

        // Clouds move opposite to the clip change, scaled by (5 - zIndex) * 0.17. Example: a
        // 10-unit clip move shifts a zIndex 0 cloud by -8.5 and a zIndex 4 cloud by -1.7, so a
        // lower zIndex moves faster.
        Vector3 offset = cityContentScrollView.panel.clipOffset - mLastClipOffset;
        mLastClipOffset = cityContentScrollView.panel.clipOffset;

        for (int i = 0; i < movingCloudArray.Length; i++)
        {
            movingCloudArray[i].transform.localPosition += -offset * (5 - movingCloudArray[i].zIndex) * 0.17f;
        }
    }

    /// <summary>
    /// Runs on each spring update through MovePageUpdate. It pans the background by half the
    /// content's scroll offset. It then fades the page-1 buttons and the page-2 slider group by
    /// their distance from the current clip position.
    /// </summary>
    private void HandleOnDragMove()
    {
        cityBgScrollView.MoveRelative(cityContentScrollView.scrollOffset * 0.5f);
        // Each 720 units of clip offset x count as one page, which gives a fractional page index.
        float currentPageFloatIndex = cityContentScrollView.panel.clipOffset.x / 720f;
        float floatMove = currentPageFloatIndex - dragStartPageFloatIndex;
        // trendPageIndex is the neighbour of the rounded start page in the direction of travel. A
        // movement of exactly 0 counts as going to the lower index.
        if (floatMove > 0)
        {
            trendPageIndex = Mathf.RoundToInt(dragStartPageFloatIndex) + 1;
        }
        else
        {
            trendPageIndex = Mathf.RoundToInt(dragStartPageFloatIndex) - 1;
        }

        int startIndex = Mathf.RoundToInt(dragStartPageFloatIndex);

        bool GoToLeft = false;
        int leftIndex = 1;


        // The page-1 buttons fade in two cases. When the drag starts on page 1, distance is
        // measured from the start page. When it starts on page 0 or 2 and heads for page 1,
        // distance is measured from the page it heads to.
        if (CheckIsPageIndex(startIndex, 1))
        {
            GoToLeft = true;
            leftIndex = startIndex;
        }

        if ((CheckIsPageIndex(startIndex, 0) && CheckIsPageIndex(trendPageIndex, 1)) ||
            (CheckIsPageIndex(startIndex, 2) && CheckIsPageIndex(trendPageIndex, 1)))
        {
            GoToLeft = true;
            leftIndex = trendPageIndex;
        }

        if (GoToLeft)
        {
            // Alpha falls linearly with distance from the page and reaches 0 one full page away.
            // Example: leftIndex 1 and clip x 900 give an offset of 180 and an alpha of 1 -
            // 180/720 = 0.75.
            float leftOffset = cityContentScrollView.panel.clipOffset.x - leftIndex * 720;
            float leftAlpha = 1 - (Mathf.Abs(leftOffset) / 720);
            NGUIToolsAddon.SetAlphaRecursively(marketButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(mailboxButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(rankingButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(rechargeButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(monthCardButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(levelUprewardButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(giftBagButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(exclusiveShopButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(secretShopButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(taskButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(familyButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(activityButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(vassalsButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(armyTrainButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(heroTrainButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(tournamentButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(heroPayButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(opTotalPayButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(diamondDrawButton, leftAlpha);
            // The online reward button is left alone while it is hidden, so the fade cannot bring
            // it back.
            if (!hideOnlineReward)
                NGUIToolsAddon.SetAlphaRecursively(onlineRewardButton, leftAlpha);
            NGUIToolsAddon.SetAlphaRecursively(worldChatButton, leftAlpha);
            // Below 0.6 alpha the mailbox, ranking and family colliders are switched off, so those
            // half-faded buttons cannot be tapped. They are enabled again once alpha reaches 0.6.
            if (leftAlpha < 0.6f)
            {
                BoxCollider2D mailboxCollider = mailboxButton.GetComponent<BoxCollider2D>();
                mailboxCollider.enabled = false;

                BoxCollider2D rankingCollider = rankingButton.GetComponent<BoxCollider2D>();
                rankingCollider.enabled = false;

                BoxCollider2D familyCollider = familyButton.GetComponent<BoxCollider2D>();
                familyCollider.enabled = false;
            }
            else
            {
                BoxCollider2D mailboxCollider = mailboxButton.GetComponent<BoxCollider2D>();
                mailboxCollider.enabled = true;

                BoxCollider2D rankingCollider = rankingButton.GetComponent<BoxCollider2D>();
                rankingCollider.enabled = true;

                BoxCollider2D familyCollider = familyButton.GetComponent<BoxCollider2D>();
                familyCollider.enabled = true;
            }
        }

        // Same scheme for page 2, which here only drives the crazy-collect slider group that Start
        // made transparent.
        bool GoToRight = false;
        int rightIndex = 2;

        if (CheckIsPageIndex(startIndex, 2))
        {
            GoToRight = true;
            rightIndex = startIndex;
        }

        if ((CheckIsPageIndex(startIndex, 1) && CheckIsPageIndex(trendPageIndex, 2)) ||
            (CheckIsPageIndex(startIndex, 0) && CheckIsPageIndex(trendPageIndex, 2)))
        {
            GoToRight = true;
            rightIndex = trendPageIndex;
        }

        if (GoToRight)
        {
            float rightOffset = cityContentScrollView.panel.clipOffset.x - rightIndex * 720;
            float rightAlpha = 1 - (Mathf.Abs(rightOffset) / 720);
            NGUIToolsAddon.SetAlphaRecursively(cityContent.crazyCollectSlider.transform.parent.gameObject, rightAlpha);
        }
    }

    /// <summary>
    /// Marks the page as moving, so gated buttons ignore clicks. Records the fractional start page
    /// that HandleOnDragMove and HandleOnDragFinished measure from.
    /// </summary>
    private void HandleOnDragStarted()
    {
        isPageMoveFinished = false;
        dragStartPageFloatIndex = cityContentScrollView.panel.clipOffset.x / 720f;
    }

    /// <summary>
    /// Chooses the page to settle on. A touch that moved more than 10 units in total steps one page
    /// in the direction the clip moved, and a shorter one returns to the rounded start page.
    /// Example: start 1.0 and release at clip x 850 give 850/720 ≈ 1.18, a positive move, so the
    /// target is 2.
    /// </summary>
    private void HandleOnDragFinished()
    {
        if (Mathf.Abs(UICamera.currentTouch.totalDelta.x) > 10)
        {
            float currentPageFloatIndex = cityContentScrollView.panel.clipOffset.x / 720f;
            float floatMove = currentPageFloatIndex - dragStartPageFloatIndex;

            if (floatMove > 0)
            {
                targetPageIndex = Mathf.RoundToInt(dragStartPageFloatIndex) + 1;
            }
            else if (floatMove < 0)
            {
                targetPageIndex = Mathf.RoundToInt(dragStartPageFloatIndex) - 1;
            }
            else  //When drag too small distance, floatMove = 0
            {
                // If the clip did not move, the touch direction decides. A negative x drag
                // advances to the next index, any other goes back one.
                if (UICamera.currentTouch.totalDelta.x < 0)
                {
                    targetPageIndex = Mathf.RoundToInt(dragStartPageFloatIndex) + 1;
                }
                else
                {
                    targetPageIndex = Mathf.RoundToInt(dragStartPageFloatIndex) - 1;
                }
            }
        }
        else
        {
            targetPageIndex = Mathf.RoundToInt(dragStartPageFloatIndex);
        }

        SpringPanelToTargetIndex();
    }

    /// <summary>
    /// Springs the content panel so its clip offset lands on targetPageIndex * 720. MovePageUpdate
    /// then fades widgets on every spring step, and MovePageFinish settles the page state at the
    /// end.
    /// </summary>
    void SpringPanelToTargetIndex()
    {
        // moveValue is added to the local position because moving the panel shifts the clip offset
        // the opposite way. Example: clip x 850 and target 2 give 850 - 1440 = -590.
        float moveValue = cityContentScrollView.panel.clipOffset.x - targetPageIndex * 720;

        Vector3 newPosition = cityContentScrollView.transform.localPosition;
        newPosition.x += moveValue;
        Vector3 newPositionTwo = cityBgScrollView.transform.localPosition;
        newPositionTwo.x += moveValue / 2f;

        SpringPanel sp = SpringPanel.Begin(cityContentScrollView.gameObject, newPosition, 10);

        //Play animation during spring
        sp.onUpdated = MovePageUpdate;

        sp.onFinished = MovePageFinish;
    }

    /// <summary>
    /// Springs the panel back to the position saved in Start. It is hooked to the content scroll
    /// view's drag-finished event.
    /// </summary>
    private void SpringPanelToCenter()
    {
        SpringPanel sp = SpringPanel.Begin(cityContentScrollView.gameObject, mOriginPanelPosition, 10);
    }

    private void MovePageUpdate()
    {
        HandleOnDragMove();
    }

    /// <summary>
    /// Maps the unbounded target onto page 0, 1 or 2. Page 2 sets the main UI resource bar to wood,
    /// wheat and stone, and other pages reset it. Finally it reopens the page-1 buttons through
    /// isPageMoveFinished. OnAtlasLoaded and HandleCityDetailQuitQueue also call it to restore that
    /// state.
    /// </summary>
    private void MovePageFinish()
    {
        for (int i = 0; i < 3; i++)
        {
            if (CheckIsPageIndex(targetPageIndex, i))
            {
                currentPageIndex = i;
            }
        }

        if (CheckIsPageIndex(targetPageIndex, 2))
        {
            UISystem.Instance.mainUI.SetResidentResource(ResourceId.Wood, ResourceId.Wheat, ResourceId.Stone);
        }
        else
        {
            UISystem.Instance.mainUI.ResetResourceItemsPos();
        }

        isPageMoveFinished = true;
    }

    /// <summary>
    /// Treats page indices modulo 3. In C# the remainder keeps the dividend's sign, so negative
    /// values give -1 and -2, which pageIndex - 3 matches as pages 2 and 1. Examples: 4 is page 1,
    /// -1 is page 2 and -3 is page 0.
    /// </summary>
    private bool CheckIsPageIndex(int checkValue, int pageIndex)
    {
        if (pageIndex == 0)
        {
            return (checkValue % 3) == 0;
        }

        return (checkValue % 3) == pageIndex || (checkValue % 3) == pageIndex - 3;
    }

    /// <summary>
    /// Showing is deferred, and the base class is told only when the atlas provider calls
    /// OnAtlasLoaded. Hiding happens at once: it restores the main scene object and cancels any
    /// pending atlas request for the page.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        mPageVisible = visible;
        if (visible)
        {
            DynamicAtlasProvider.Instance.ProvideAtlasForPage(DynamicAtlasEnum.City, pageGameObject, Sprites, OnAtlasLoaded);
        }

        else
        {
            base.SetPageVisible(visible);
            UISystem.Instance.mainUI.sceneObject.SetActive(true);
            DynamicAtlasProvider.Instance.CancelProvideAtlasForPage(DynamicAtlasEnum.City, pageGameObject);
        }
    }

    /// <summary>
    /// Steps the target relative to its current value, so the spring travels one page. Example:
    /// target 3 (page 0) becomes 4 (page 1). On page 1 nothing moves.
    /// </summary>
    public void ResetCityToCenter()
    {
        if (CheckIsPageIndex(targetPageIndex, 0))
        {
            targetPageIndex += 1;
            SpringPanelToTargetIndex();
        }
        else if (CheckIsPageIndex(targetPageIndex, 2))
        {
            targetPageIndex -= 1;
            SpringPanelToTargetIndex();
        }
    }

    /// <summary>
    /// Steps back one page from page 1 and two from page 2, landing on page 0. On page 0 nothing
    /// moves.
    /// </summary>
    public void ResetCityToLeft()
    {
        if (CheckIsPageIndex(targetPageIndex, 1))
        {
            targetPageIndex -= 1;
            SpringPanelToTargetIndex();
        }
        else if (CheckIsPageIndex(targetPageIndex, 2))
        {
            targetPageIndex -= 2;
            SpringPanelToTargetIndex();
        }
    }

    /// <summary>
    /// Opens the city detail UI. At the Index_GotoTask tutorial step the click also advances the
    /// tutorial.
    /// </summary>
    public void CityComponentHomeTownOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        UISystem.Instance.cityDetailUI.SetPageVisible(true);
        if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoTask)
        {
            TutorialManager.NextStep();
        }
    }

    /// <summary>
    /// Starts a stroll unless a previous one is unfinished. With enough AP it sends the request,
    /// and RandomEventFinish handles the reply. Otherwise a diamond-cost dialog offers to buy AP,
    /// with the buys left shown as VIP ApBuyPlus minus APBuyTimes, and ConfirmBuyAPResult
    /// continues.
    /// </summary>
    public void CityComponentRandomEventOnClick()
    {
        if (lastStrollFinish)
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

            // The mask goes up for the request. The buy-AP branch below takes it down again at
            // once, and CloseAutoTigerMachineOnClick also hides it.
            blackMask.gameObject.SetActive(true);
            if (Player.AP >= Constant.AP_COST_OF_STROLL)
            {
                lastStrollFinish = false;
                NetworkManager.RandomEvent(RandomEventFinish);
            }
            else
            {
                string description = LocalizationTool.GetText("confirm_buy_ap") + "\n" + string.Format(LocalizationTool.GetText("remaining_ap_times_"), DataManager.GetVipData(Player.Vip).ApBuyPlus - Player.APBuyTimes);

                UISystem.ShowDiamondCostDialog(description, null,
                                               Player.BuyAPYuanBaoCost(),
                                               ConfirmStyle.Yes, ConfirmBuyAPResult);
                blackMask.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// On confirm it checks diamonds against the AP price, then the VIP buy limit, and each failing
    /// check offers a jump to recharge. Otherwise it passes CityComponentRandomEventOnClick to
    /// BuyAP as the callback, so the stroll is tried again when BuyAP calls back.
    /// </summary>
    public void ConfirmBuyAPResult(bool confirm)
    {
        if (confirm)
        {
            if (Player.BuyAPYuanBaoCost() > GameSystem.Resources[ResourceId.Diamond].ResourceCount)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty
                    , RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"), string.Empty, true);
            }
            else if (Player.APBuyTimes >= DataManager.GetVipData(Player.Vip).ApBuyPlus)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("no_ap_buy_count"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI,
                    null, LocalizationTool.GetText("jump_to"), string.Empty, true);
            }
            else
            {
                Player.BuyAP(CityComponentRandomEventOnClick);
            }
        }
    }

    /// <summary>
    /// Server reply to claiming an online reward. On success it shows the reward, takes the
    /// server's new start time and moves to the next reward id, for example olRwID 3 gives 4. It
    /// then re-evaluates the button through CheckOnlineReward and notifies the activity UI. Other
    /// codes are only logged.
    /// </summary>
    public void OnlineRewardFinish(SimpleJson.JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("OnlineRewardFinish --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            SimpleJson.JsonObject rewardObject = data["reward"] as SimpleJson.JsonObject;
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm")
                , ItemHelper.ReceiveItems(rewardObject));
            Player.OlRwStartTime = Convert.ToInt64(data["olRwTime"]);
            Player.OlRwID = Convert.ToInt32(data["olRwID"]) + 1;
            CheckOnlineReward();
            UISystem.Instance.activityUI.OnlineRewardFinishCallback();
        }
    }

    /// <summary>
    /// Handles the stroll reply. On success it builds the RandomEvent shown after the roll, and
    /// three reel symbols where three equal symbols form a line. It starts the roll, blocks the
    /// main UI buttons behind the background collider and advances the tutorial. On failure it only
    /// reopens strolling.
    /// </summary>
    private void RandomEventFinish(SimpleJson.JsonObject data)
    {
        randomEventData = data;
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("RandomEventFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            int eventId = Convert.ToInt32(data["eventID"]);
            JsonObject gotStuff = data["gotStuff"] as JsonObject;
            // AP is taken from the server's value rather than lowered locally.
            Player.APFloat = Convert.ToSingle(data["newAPValue"]);

            EventData eventData = DataManager.GetEventData(eventId);
            ResourceId[] rollResult = new ResourceId[3];

            RandomEvent randomEvent = new RandomEvent();
            randomEvent.eventData = eventData;
            randomEvent.type = (RandomEventType)eventData.Event;

            // A robber kill with no robbers, or a finished build with nothing under construction,
            // is shown as Nothing. HandleTigerMachineRollEnd reads the raw event type again, which
            // is why it repeats these checks before it applies effects.
            if (randomEvent.type == RandomEventType.KillRobber && RobberCount <= 0)
            {
                randomEvent.type = RandomEventType.Nothing;
            }
            else if (randomEvent.type == RandomEventType.FinishBuild &&
                     UISystem.Instance.buildingUI.InConstructionBuilding == null)
            {
                randomEvent.type = RandomEventType.Nothing;
            }

            switch (randomEvent.type)
            {
                case RandomEventType.FindHero:
                    // The hero id may come under heroid or sid. If neither key is present, it
                    // stays 0.
                    HeroId findHeroId = 0;
                    if (gotStuff.ContainsKey("heroid"))
                    {
                        findHeroId = (HeroId)Convert.ToInt32(gotStuff["heroid"]);
                    }
                    else if (gotStuff.ContainsKey("sid"))
                    {
                        findHeroId = (HeroId)Convert.ToInt32(gotStuff["sid"]);
                    }
                    int heroState = Convert.ToInt32(gotStuff["state"]);
                    Hero findHero = GameSystem.Heros[findHeroId];
                    // heroState picks the reels. State 1 gives three Civilian symbols. State 2
                    // gives two Civilian and a random third that is neither Diamond nor Civilian.
                    // State 0 gives one Civilian and two random ones. Other states leave the
                    // array's default entries.
                    if (heroState == 0)
                    {
                        rollResult[0] = ResourceId.Civilian;
                        rollResult[1] = GetRandomResourceId(new ResourceId[] { ResourceId.Diamond, ResourceId.Civilian });
                        rollResult[2] = GetRandomResourceId(new ResourceId[] { ResourceId.Diamond, ResourceId.Civilian });
                    }
                    else if (heroState == 1)
                    {
                        rollResult[0] = ResourceId.Civilian;
                        rollResult[1] = ResourceId.Civilian;
                        rollResult[2] = ResourceId.Civilian;
                    }
                    else if (heroState == 2)
                    {
                        rollResult[0] = ResourceId.Civilian;
                        rollResult[1] = ResourceId.Civilian;
                        rollResult[2] = GetRandomResourceId(new ResourceId[] { ResourceId.Diamond, ResourceId.Civilian });
                    }
                    randomEvent.heroState = heroState;
                    randomEvent.hero = findHero;
                    break;
                case RandomEventType.FindResource:
                    ResourceId findResourceId = (ResourceId)Convert.ToInt32(gotStuff["rid"]);
                    int findCount = Convert.ToInt32(gotStuff["getNum"]);
                    randomEvent.resource = GameSystem.Resources[findResourceId];
                    randomEvent.itemAddCount = findCount;
                    rollResult[0] = findResourceId;
                    rollResult[1] = findResourceId;
                    // Two matching symbols and a third that excludes the found resource, so a
                    // single find never shows three in a row. The double find below shows all
                    // three.
                    rollResult[2] = GetRandomResourceId(new ResourceId[] { findResourceId, ResourceId.Diamond, ResourceId.Civilian });
                    break;
                case RandomEventType.FindDoubleResource:
                    ResourceId doubleResourceId = (ResourceId)Convert.ToInt32(gotStuff["rid"]);
                    int doubleCount = Convert.ToInt32(gotStuff["getNum"]);
                    randomEvent.resource = GameSystem.Resources[doubleResourceId];
                    randomEvent.itemAddCount = doubleCount;
                    rollResult[0] = doubleResourceId;
                    rollResult[1] = doubleResourceId;
                    rollResult[2] = doubleResourceId;
                    break;
                case RandomEventType.FindRobber:
                    rollResult[0] = ResourceId.Robber;
                    rollResult[1] = ResourceId.Robber;
                    rollResult[2] = ResourceId.Robber;
                    UISystem.Instance.preBattleUI.MeetRobberInRandomEvent();
                    break;
                // Picks three distinct symbols that are neither Civilian nor Diamond by excluding
                // every earlier pick, so no line forms.
                case RandomEventType.Nothing:
                    rollResult[0] = GetRandomResourceId(new ResourceId[] { ResourceId.Civilian, ResourceId.Diamond });
                    rollResult[1] = GetRandomResourceId(new ResourceId[] { ResourceId.Civilian, ResourceId.Diamond, rollResult[0] });
                    rollResult[2] = GetRandomResourceId(new ResourceId[] { ResourceId.Civilian, ResourceId.Diamond, rollResult[0], rollResult[1] });
                    break;
                case RandomEventType.CrazyCollect:
                    rollResult[0] = ResourceId.CrazyCollect;
                    rollResult[1] = ResourceId.CrazyCollect;
                    rollResult[2] = ResourceId.CrazyCollect;
                    cityContent.CrazyCollectProgress = 100;
                    break;
                case RandomEventType.FinishBuild:
                    rollResult[0] = ResourceId.Hammer;
                    rollResult[1] = ResourceId.Hammer;
                    rollResult[2] = ResourceId.Hammer;
                    // Calls MakeSpeedUpFree now. The building itself is upgraded in
                    // HandleTigerMachineRollEnd.
                    UISystem.Instance.buildingUI.MakeSpeedUpFree();
                    break;
                case RandomEventType.ShopDiscount:
                    rollResult[0] = ResourceId.Discount;
                    rollResult[1] = ResourceId.Discount;
                    rollResult[2] = ResourceId.Discount;
                    break;
                case RandomEventType.KillRobber:
                    rollResult[0] = ResourceId.KillRobber;
                    rollResult[1] = ResourceId.KillRobber;
                    rollResult[2] = ResourceId.KillRobber;
                    break;
                case RandomEventType.GetTask:
                    rollResult[0] = ResourceId.GetTask;
                    rollResult[1] = ResourceId.GetTask;
                    rollResult[2] = ResourceId.GetTask;
                    // If the task already exists, the second and third reels get random symbols
                    // (the second excludes the first), which breaks the line. taskExist later
                    // suppresses the big effect and the fly-to-task animation.
                    bool exist = Convert.ToBoolean(gotStuff["exist"]);
                    Debug.Log("检查任务是否已存在:" + exist.ToString());
                    if (exist)
                    {
                        rollResult[1] = GetRandomResourceId(new ResourceId[] { ResourceId.Food, ResourceId.Diamond, rollResult[0] });
                        rollResult[2] = GetRandomResourceId(new ResourceId[] { ResourceId.Civilian, ResourceId.Gold });
                    }
                    randomEvent.taskExist = exist;
                    break;
                case RandomEventType.GetProp:
                    PropId propId = (PropId)Convert.ToInt32(gotStuff["propID"]);
                    int getCount = Convert.ToInt32(gotStuff["getNum"]);
                    randomEvent.prop = GameSystem.Props[propId];
                    randomEvent.itemAddCount = getCount;
                    rollResult[0] = randomEvent.prop.Resource.Id;
                    rollResult[1] = randomEvent.prop.Resource.Id;
                    rollResult[2] = randomEvent.prop.Resource.Id;
                    break;
                case RandomEventType.SecretShopShow:
                    rollResult[0] = ResourceId.SecretShop;
                    rollResult[1] = ResourceId.SecretShop;
                    rollResult[2] = ResourceId.SecretShop;
                    break;
                case RandomEventType.FindHeroSoul:
                    int state = Convert.ToInt32(gotStuff["state"]);
                    int newNumber = Convert.ToInt32(gotStuff["newNumber"]);
                    HeroId heroId = (HeroId)Convert.ToInt32(gotStuff["sid"]);
                    Hero heroOfSoul = GameSystem.Heros[heroId];
                    randomEvent.heroState = state;
                    randomEvent.heroSoul = heroOfSoul.HeroSoul;
                    // itemAddCount is the server's new soul count minus the local count before the
                    // roll end adds one. Example: local 5 and newNumber 6 give 1.
                    randomEvent.itemAddCount = newNumber - randomEvent.heroSoul.Count;
                    rollResult[0] = ResourceId.Civilian;
                    rollResult[1] = ResourceId.Civilian;
                    rollResult[2] = GetRandomResourceId(new ResourceId[] { ResourceId.Diamond, ResourceId.Civilian });
                    break;
            }

            randomEventItem.RandomEvent = randomEvent;

            // Starts the roll with 1 as the second argument, then shows the machine. Its roll-end
            // event leads to HandleTigerMachineRollEnd.
            randomEventTigerMachine.StartRoll(rollResult, 1f);
            randomEventTigerMachine.gameObject.SetActive(true);

            // The main UI buttons stay disabled and the background collider enabled until
            // CloseRandomEventOnClick reverses both.
            UISystem.Instance.mainUI.EnableButtons(false);
            randomEventBgCollider.enabled = true;

            if (TutorialManager.CurrentIndex == TutorialManager.Index_RandomEvent
                || TutorialManager.CurrentIndex == TutorialManager.Index_RandomEventAgain)
            {
                TutorialManager.NextStep();
            }
        }
        else
        {
            // A rejected stroll reopens the click guard, so the player can try again.
            lastStrollFinish = true;
        }
    }

    /// <summary>
    /// Applies the event's effect after the reels stop, using the stored reply and the raw event
    /// type rather than the adjusted RandomEvent.type. It then picks a prize effect and how long
    /// the machine stays up: 1 second after a big prize or a state-1 hero, 0.25 seconds otherwise.
    /// The auto flag is passed along with the delay.
    /// </summary>
    private void HandleTigerMachineRollEnd()
    {
        int eventId = Convert.ToInt32(randomEventData["eventID"]);
        JsonObject gotStuff = randomEventData["gotStuff"] as JsonObject;
        SLGSanGuo.DataClass.EventData eventData = DataManager.GetEventData(eventId);
        bool needBigVFX1 = false;
        bool needBigVFX2 = false;
        RandomEventType eventType = (RandomEventType)eventData.Event;
        Debug.Log("CityUI::HandleTigerMachineRollEnd::" + eventType);
        switch (eventType)
        {
            case RandomEventType.FindHero:
                // State 1 gains the hero at the server's herolv and plays VFX2 here. A quality of
                // 3 or more also queues VFX1 below. State 2 adds one soul.
                if (randomEventItem.RandomEvent.heroState == 1)
                {
                    int newSoldierLevel = Convert.ToInt32(gotStuff["herolv"]);
                    randomEventItem.RandomEvent.hero.Gain(newSoldierLevel);
                    needBigVFX1 = randomEventItem.RandomEvent.hero.HeroData.Quality >= 3;
                    randomEventTigerMachine.PlayBigPrizeVFX2();
                }
                else if (randomEventItem.RandomEvent.heroState == 2)
                {
                    randomEventItem.RandomEvent.hero.HeroSoul.Count += 1;
                }
                break;
            case RandomEventType.FindResource:
            case RandomEventType.FindDoubleResource:
                ResourceId findResourceId = (ResourceId)Convert.ToInt32(gotStuff["rid"]);
                int findResourceCount = Convert.ToInt32(gotStuff["newNum"]);
                // The server's newNum is an absolute total, so the count is set, not added to.
                GameSystem.SetResourceCount(findResourceId, findResourceCount);

                needBigVFX2 = eventType == RandomEventType.FindDoubleResource;
                break;
            case RandomEventType.CrazyCollect:
            case RandomEventType.FinishBuild:
            case RandomEventType.ShopDiscount:
            case RandomEventType.KillRobber:
            case RandomEventType.GetTask:
                // These events share the big effect. It is cleared below when the effect did not
                // apply: nothing under construction, no robber left, or a task that already
                // existed.
                needBigVFX2 = true;

                if (eventType == RandomEventType.FinishBuild)
                {
                    if (UISystem.Instance.buildingUI.InConstructionBuilding != null)
                    {
                        UISystem.Instance.buildingUI.InConstructionBuilding.UpgradeImmediately();
                    }
                    else
                    {
                        needBigVFX2 = false;
                    }
                }
                else if (eventType == RandomEventType.KillRobber)
                {
                    if (RobberCount > 0)
                    {
                        // Decrements through the property so the label and button refresh, and
                        // marks the pre-battle UI's robber data dirty.
                        RobberCount--;
                        UISystem.Instance.preBattleUI.RobberDataDirty = true;
                    }
                    else
                    {
                        needBigVFX2 = false;
                    }
                }
                else if (eventType == RandomEventType.GetTask)
                {
                    if (randomEventItem.RandomEvent.taskExist)
                    {
                        needBigVFX2 = false;
                    }
                }
                break;
            case RandomEventType.GetProp:
                PropId id = (PropId)Convert.ToInt32(gotStuff["propID"]);
                int newCount = Convert.ToInt32(gotStuff["newNum"]);
                GameSystem.Props[id].PropCount = newCount;
                needBigVFX2 = true;
                break;
            case RandomEventType.SecretShopShow:
                // The show time is applied, and the effect played, only when the reply carries
                // mysticShopTime.
                if (gotStuff.ContainsKey("mysticShopTime"))
                {
                    Player.LastSecretShopShowTime = Convert.ToInt64(gotStuff["mysticShopTime"]);
                    needBigVFX2 = true;
                }
                break;
            case RandomEventType.FindHeroSoul:
                if (randomEventItem.RandomEvent.heroState == 2)
                {
                    randomEventItem.RandomEvent.heroSoul.Count += 1;
                }
                break;
        }

        // VFX1 takes priority over VFX2. A state-1 hero below quality 3 still gets the 1-second
        // delay, to match the VFX2 already played for it.
        if (needBigVFX1)
        {
            randomEventTigerMachine.PlayBigPrizeVFX1();
            randomEventTigerMachine.HideAfterDelay(1f, mAutoTigerMachineOn);
        }
        else if (needBigVFX2)
        {
            randomEventTigerMachine.PlayBigPrizeVFX2();
            randomEventTigerMachine.HideAfterDelay(1f, mAutoTigerMachineOn);
        }
        else if (eventType == RandomEventType.FindHero && randomEventItem.RandomEvent.heroState == 1)
        {
            randomEventTigerMachine.HideAfterDelay(1f, mAutoTigerMachineOn);
        }
        else
        {
            randomEventTigerMachine.HideAfterDelay(0.25f, mAutoTigerMachineOn);

        }
    }

    /// <summary>
    /// After the machine closes, the event item is shown; its show animation later sets
    /// randomEventItemFullyShowed. The auto-stroll check is then scheduled.
    /// </summary>
    private void HandleTigerMachineClose()
    {
        randomEventItemFullyShowed = false;
        randomEventItem.gameObject.SetActive(true);
        CoroutineTool.DoCoroutine(CheckAutoTigerMachine());
    }

    /// <summary>
    /// Closing becomes possible only after the item's show animation ends. At the tiger machine
    /// tutorial steps this also advances the tutorial.
    /// </summary>
    private void RandomEventItemShowEnd()
    {
        randomEventItemFullyShowed = true;
        if (TutorialManager.CurrentIndex == TutorialManager.Index_ViewTigerMachineRoll
            || TutorialManager.CurrentIndex == TutorialManager.Index_ViewTigerMachineRollAgain)
        {
            TutorialManager.NextStep();
        }
    }

    /// <summary>
    /// Closes the revealed event and plays its fly or button effect. It then re-enables the main UI
    /// buttons, drops the background collider and disable layer, and reopens strolling. Until the
    /// show animation has ended it does nothing.
    /// </summary>
    public void CloseRandomEventOnClick()
    {
        if (randomEventItemFullyShowed)
        {
            randomEventItemFullyShowed = false;
            randomEventItem.gameObject.SetActive(false);
            switch (randomEventItem.RandomEvent.type)
            {
                case RandomEventType.FindRobber:
                    // Increments the field, not RobberCount, so the label changes only when the
                    // attack button's move tween finishes. While the boss button shows, the count
                    // rises without any visible change.
                    robberCount++;
                    if (!RobberBossButtonVisible)
                    {
                        AttackRobberButtonVisible = true;
                        // The placeholder stands in while the button tweens in. The one-shot
                        // onFinished handler (third argument true) hides it and shows the x-count
                        // label for counts above 1.
                        robberPlaceHolder.SetActive(robberCount > 1);
                        TweenPosition tp = attackRobberButton.GetComponentInChildren<TweenPosition>();
                        tp.ResetToBeginning();
                        tp.PlayForward();
                        TweenScale ts = attackRobberButton.GetComponentInChildren<TweenScale>();
                        ts.ResetToBeginning();
                        ts.PlayForward();
                        EventDelegate.Add(tp.onFinished, () =>
                        {
                            robberPlaceHolder.SetActive(false);
                            robberNumberLabel.text = string.Format("x{0}", robberCount);
                            robberNumberLabel.gameObject.SetActive(robberCount > 1);
                        }, true);
                    }
                    break;
                case RandomEventType.FindResource:
                case RandomEventType.FindDoubleResource:
                    Resource res = randomEventItem.RandomEvent.resource;
                    if (res != null)
                    {
                        // Resources of type 1 or 3 fly to the storehouse and the rest to the
                        // workshop, both starting from flyStartTransform.
                        if (res.ResourceData.ResourceType == 1
                            || res.ResourceData.ResourceType == 3)
                        {
                            UISystem.Instance.mainUI.ResourceFlyToStoreHouse(res.Id, flyStartTransform);
                        }
                        else
                        {
                            UISystem.Instance.mainUI.ResourceFlyToWorkshop(res.Id, flyStartTransform);
                        }
                    }
                    break;
                case RandomEventType.GetProp:
                    Prop prop = randomEventItem.RandomEvent.prop;
                    UISystem.Instance.mainUI.PropFlyToWorkshop(prop.Id, flyStartTransform);
                    break;
                case RandomEventType.GetTask:
                    if (!randomEventItem.RandomEvent.taskExist)
                    {
                        UISystem.Instance.mainUI.TaskFlyToTaskButton(flyStartTransform,
                                                                     taskIconTransform);
                    }
                    break;
                case RandomEventType.FindHero:
                    HeroId heroId = (HeroId)randomEventItem.RandomEvent.eventData.ID;
                    // State 1 flies a hero to the hero button and state 2 a soul to the workshop.
                    // State 0 has no fly effect.
                    if (randomEventItem.RandomEvent.heroState == 1)
                    {
                        UISystem.Instance.mainUI.HeroFlyToHeroButton(heroId, flyStartTransform);
                    }
                    else if (randomEventItem.RandomEvent.heroState == 2)
                    {
                        UISystem.Instance.mainUI.HeroSoulFlyToWorkshop(heroId, flyStartTransform);
                    }
                    break;
                case RandomEventType.SecretShopShow:

                    break;
            }
            randomEventBgCollider.enabled = false;
            UISystem.Instance.mainUI.EnableButtons(true);
            disableLayer.SetActive(false);
            lastStrollFinish = true;

            if (TutorialManager.CurrentIndex == TutorialManager.Index_CloseRandomEvent
                || TutorialManager.CurrentIndex == TutorialManager.Index_CloseRandomEventAgain)
            {
                TutorialManager.NextStep();
            }
        }
    }

    /// <summary>
    /// When the city detail page closes over the visible city page, MovePageFinish re-applies the
    /// resource bar layout for the current page.
    /// </summary>
    private void HandleCityDetailQuitQueue(BaseUI cityDetailUI)
    {
        if (IsVisible)
        {
            MovePageFinish();
        }
    }

    /// <summary>
    /// Leaving the city page puts the main UI resource items back to their default layout.
    /// </summary>
    private void HandleThisQuitQueue(BaseUI cityUI)
    {
        UISystem.Instance.mainUI.ResetResourceItemsPos();
    }

    /// <summary>
    /// Like most buttons below, it plays the press sound but acts only once the page has settled on
    /// page 1. Taps during a swipe or from another page do nothing. Opening the market also clears
    /// its dot.
    /// </summary>
    public void ButtonMarketOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.cityUI.ShowMarketDot(false);
            UISystem.Instance.marketUI.EnterMeFromMarket(MarketType.Normal);
        }
    }

    public void ButtonSecretShopOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.secretShopUI.SetPageVisible(true);
        }
    }

    public void ButtonRechargeOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.rechargeUI.SetPageVisible(true);
            ShowRechargeDot(false);
        }
    }

    /// <summary>
    /// Opens the gift bag UI with the fixed MONTH_CARD_RECHARGE_ID.
    /// </summary>
    public void ButtonMonthCardOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.giftBagUI.RechargeId = Constant.MONTH_CARD_RECHARGE_ID;
            UISystem.Instance.giftBagUI.EnterMeFromMonthCardOrGiftBag();
        }
    }

    /// <summary>
    /// Prefers a gift bag that can be gained over one that can be bought, the same order
    /// RefreshGiftBagButtonName uses for the label. It opens the gift bag UI only with a non-zero
    /// RechargeId.
    /// </summary>
    public void ButtonGiftBagOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (isPageMoveFinished && currentPageIndex == 1)
        {
            int canGainRechargeId = Player.CanGainGiftBagRechargeId;
            if (canGainRechargeId != 0)
            {
                UISystem.Instance.giftBagUI.RechargeId = canGainRechargeId;
            }
            else
            {
                int buyRechargeId = Player.CanBuyGiftBagRechargeId;

                if (buyRechargeId != 0)
                {
                    UISystem.Instance.giftBagUI.RechargeId = buyRechargeId;
                }
            }
            if (UISystem.Instance.giftBagUI.RechargeId != 0)
            {
                UISystem.Instance.giftBagUI.EnterMeFromMonthCardOrGiftBag();
            }
        }
    }

    public void ButtonLevelUpRewardOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.giftBagUI.EnterMeFromLevelUpReward();
        }
    }

    public void ButtonTaskOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.taskUI.SetPageVisible(true);
        }
    }

    public void ButtonHeroPayOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.rechargeActivityUI.ShowPage();
        }
    }

    public void ButtonOpPayOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.rechargeActivity2UI.ShowPage();
        }
    }

    public void ButtonRankingOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.rankingUI.SetPageVisible(true);
        }
    }

    /// <summary>
    /// Unlike the other buttons, my info is not gated on the page or on page movement.
    /// </summary>
    public void ButtonMyInfoOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.mine, Player.UID, PKType.FromRank);
    }

    public void ButtonActivityOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.activityUI.ShowPage();
        }
    }

    public void ButtonOnlineRewardOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.activityUI.ShowPage(ActivityId.OnlineReward);
        }
    }

    /// <summary>
    /// Accepted when the attack button is visible and its move tween has stopped, or whenever the
    /// boss button is visible, since &amp;&amp; binds before ||. If the page stack pops down to the
    /// main UI, it opens the army group, doubles the scene animation speed and starts the robber
    /// attack. A boss attack also resets the robber position.
    /// </summary>
    public void ButtonAttackRobberOnClick()
    {
        if (AttackRobberButtonVisible && !attackRobberButton.GetComponentInChildren<TweenPosition>().enabled || RobberBossButtonVisible)
        {
            if (UISystem.PopPageStopAt(UISystem.Instance.mainUI))
            {
                UISystem.Instance.armyGroupUI.ShowPage(true);
                UISystem.Instance.mainUI.SceneAnimSpeedFactor = 2f;
                UISystem.Instance.armyGroupUI.ButtonAttackRobberOnClick();
                if (RobberBossButtonVisible)
                {
                    UISystem.Instance.preBattleUI.ResetRobberPosition();
                }
            }
        }
    }

    /// <summary>
    /// Opens the activity page and selects the grow-fund summary item if it exists.
    /// </summary>
    public void ButtonGrowingFundOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.activityUI.ShowPage();
            ActivitySummaryItem item = null;
            if (UISystem.Instance.activityUI.ActivitySummaryItemList.TryGetValue(ActivityId.GrowFund, out item))
            {
                UISystem.Instance.activityUI.ActivitySummaryOnClick(item);
            }
        }
    }

    public void ButtonMailOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.mailUI.SetPageVisible(true);
        }
    }

    /// <summary>
    /// Opens the state map without the page gate. ButtonAttackCityOnClick makes the same call
    /// behind the gate.
    /// </summary>
    public void ButtonWorldMapOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        UISystem.Instance.worldMapUI.EnterFromStateMap(true);
    }

    public void ButtonFamilyOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            // Requires Constant.ENTER_FAMILY_LEVEL. A lower city level gets an explanatory dialog.
            if (City.CityLevel >= Constant.ENTER_FAMILY_LEVEL)
            {
                UISystem.Instance.familyUI.SetPageVisible(true);
            }
            else
            {
                UISystem.ShowDialog(LocalizationTool.GetText("family_need_city_level"));
            }
        }
    }

    public void ButtonVassalsOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            // Vassals need city level 3 or above.
            if (City.CityLevel >= 3)
            {
                UISystem.Instance.vassalsUI.SetPageVisible(true);
            }
            else
            {
                UISystem.ShowDialog(LocalizationTool.GetText("vassal_need_city_level"));
            }
        }
    }

    public void ButtonArmyTrainOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            // Training opens only when the building has a level and is not under construction. A
            // building under construction gets its own message, even at level 0. Anything else
            // gets the unavailable message.
            if (GameSystem.Buildings[BuildingId.ArmyTrainHouse].Level > 0 && GameSystem.Buildings[BuildingId.ArmyTrainHouse].BuildState !=BuildingStateId.Construction)
            {
                UISystem.Instance.armyTrainingUI.SetPageVisible(true);
            }
            else if (GameSystem.Buildings[BuildingId.ArmyTrainHouse].BuildState == BuildingStateId.Construction)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("army_train_in_constrution"));
            }
            else
            {
                UISystem.ShowDialog(LocalizationTool.GetText("army_train_unavailable"));
            }
        }
    }

    public void ButtonHeroTrainOnclick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            // Same three-way building check as army training, for the hero training house.
            if (GameSystem.Buildings[BuildingId.HeroTrainHouse].Level > 0 && GameSystem.Buildings[BuildingId.HeroTrainHouse].BuildState != BuildingStateId.Construction)
            {
                UISystem.Instance.heroTrainingUI.SetPageVisible(true);
            }
            else if (GameSystem.Buildings[BuildingId.HeroTrainHouse].BuildState == BuildingStateId.Construction)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("hero_train_in_construction"));
            }
            else
            {
                UISystem.ShowDialog(LocalizationTool.GetText("hero_train_unavailable"));
            }
        }
    }

    public void ButtonTournamentOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            if (City.CityLevel >= 1)
            {
                UISystem.Instance.tournamentUI.SetPageVisible(true);
            }
            else
            {
                UISystem.ShowDialog(LocalizationTool.GetText("tournament_need_city_level"));
            }
        }
    }

    public void ButtonAttackCityOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.worldMapUI.EnterFromStateMap(true);
        }
    }

    public void ButtonWorldChatOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.worldChatUI.SetPageVisible(true);
        }
    }

    public void ButtonExclusiveShopOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.exclusiveShopUI.SetPageVisible(true);
        }
    }

    public void ButtonDiamondDrawOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isPageMoveFinished && currentPageIndex == 1)
        {
            UISystem.Instance.portralUI.EnterMeFromDiamondDrawPage();
        }
    }

    /// <summary>
    /// Recounts undefeated robbers into RobberCount, then overrides the attack button with
    /// GameSystem.HasRobberAlive(). With a boss, the attack button hides and the boss button shows,
    /// unless a boss intro is still pending; in that case the intro reveals the button. The
    /// placeholder is always cleared.
    /// </summary>
    private void HandleRobberCountChanged()
    {
        int count = 0;
        foreach (Robber r in GameSystem.robberDataList)
        {
            if (!r.defeated)
            {
                count++;
            }
        }

        RobberCount = count;

        AttackRobberButtonVisible = GameSystem.HasRobberAlive();

        if (Robber.hasBoss)
        {
            AttackRobberButtonVisible = false;

            if (!NeedShowRobberBoss)
            {
                RobberBossButtonVisible = true;
            }
        }

        robberPlaceHolder.SetActive(false);
    }

    /// <summary>
    /// Runs after every tutorial index change and on each atlas load. Most buttons need
    /// UnlockAllButton. The stroll button needs Index_RandomEvent, the month card a finished
    /// tutorial, card drawing WHETHER_DRAW_CARD_OPEN == 1, and the pay buttons their player flags.
    /// </summary>
    private void RefreshFunctionButtonVisbility()
    {
        randomEventButton.SetActive(TutorialManager.CurrentIndex >= TutorialManager.Index_RandomEvent);

        marketButton.SetActive(TutorialManager.UnlockAllButton);

        mailboxButton.SetActive(TutorialManager.UnlockAllButton);

        UpdateWorldMapButton();

        rankingButton.SetActive(TutorialManager.UnlockAllButton);

        diamondDrawButton.SetActive(TutorialManager.UnlockAllButton && Constant.WHETHER_DRAW_CARD_OPEN == 1);

        familyButton.SetActive(TutorialManager.UnlockAllButton);

        rechargeButton.SetActive(TutorialManager.UnlockAllButton);

        monthCardButton.SetActive(TutorialManager.TutorialFinish);

        UpdateLevelUprewardButton();

        activityButton.SetActive(TutorialManager.UnlockAllButton);

        CheckGiftBagButton();

        taskButton.SetActive(TutorialManager.UnlockAllButton);

        myCityLabel.SetActive(TutorialManager.UnlockAllButton);

        vassalsButton.SetActive(TutorialManager.UnlockAllButton);

        armyTrainButton.SetActive(TutorialManager.UnlockAllButton);

        tournamentButton.SetActive(TutorialManager.UnlockAllButton);

        heroPayButton.SetActive(TutorialManager.UnlockAllButton && Player.HeroPayShow > 0);

        opTotalPayButton.SetActive(TutorialManager.UnlockAllButton && Player.OpTotalPayShow);

        // The attack button also needs the robber tutorial step, at least one robber and no
        // visible boss button.
        AttackRobberButtonVisible = (TutorialManager.CurrentIndex >= TutorialManager.Index_RobberAppear) && RobberCount > 0 && !RobberBossButtonVisible;

        worldChatButton.SetActive(TutorialManager.UnlockAllButton);
    }

    /// <summary>
    /// Collects the resources unlocked at the current city level with a positive PickupWeight,
    /// removes each excluded id and returns Element() of the rest. Excluded ids that are absent or
    /// repeated are skipped, since each is removed only while still present.
    /// </summary>
    private ResourceId GetRandomResourceId(ResourceId[] excludeIdArray)
    {
        List<ResourceId> resourceCanGetList = new List<ResourceId>(GameSystem.Resources.Count);
        foreach (Resource resource in GameSystem.Resources.Values)
        {
            if (resource.ResourceData.CityLevel <= City.CityLevel
                && resource.ResourceData.PickupWeight > 0)
            {
                resourceCanGetList.Add(resource.Id);
            }
        }

        foreach (ResourceId id in excludeIdArray)
        {
            if (resourceCanGetList.Contains(id))
            {
                resourceCanGetList.Remove(id);
            }
        }

        return resourceCanGetList.Element();
    }

    private void UpdateAPLabels()
    {
        foreach (UILabel label in apLabels)
        {
            // Each label shows current over maximum AP, where the maximum is AP_MAX plus the VIP
            // ApPlus. For example, AP 30 with AP_MAX 100 and ApPlus 20 reads 30/120.
            label.text = string.Format("{0}/{1}", Player.AP, Constant.AP_MAX + DataManager.GetVipData(Player.Vip).ApPlus);

        }
    }

    private void HasUnreadMail(bool has)
    {
        // The flash animation plays only when unread mail is reported.
        mailDot.SetActive(has);
        if (has)
        {
            mailFlashAnimation.Play("MailIconFlashAnimation");
        }
    }

    private bool needShowRobberBoss = false;
    public void ShowMonthCardDot(bool show)
    {
        monthCardDot.SetActive(show);
    }

    public void ShowTaskDot(bool show)
    {
        taskDot.SetActive(show);
    }

    public void ShowRechargeDot(bool show)
    {
        rechargeDot.SetActive(false);
    }

    public void ShowMarketDot(bool flag)
    {
        marketDot.SetActive(flag);
    }

    public void ShowActivityDot(bool show)
    {
        activityDot.SetActive(show);
    }

    public void ShowTournamentDot(bool flag)
    {
        tournamentDot.SetActive(flag);
    }

    public void ShowOnlineRewardDot(bool flag)
    {
        onlineRewardDot.SetActive(flag);
    }

    public void ShowWorldChatRedDot(bool show)
    {
        // The active and inactive world chat sprites are always set to opposite states.
        worldChatActive.SetActive(show);
        worldChatDeactive.SetActive(!show);
    }

    public void UpdateMyCityName()
    {
        // From city level 1 the label combines the player name with City.CityClassText. Below that
        // it shows the localized my_city text.
        if (City.CityLevel >= 1)
        {
            myCityLabel.GetComponent<UILabel>().text = string.Format("{0}{1}", Player.PlayerName, City.CityClassText);
        }
        else
        {
            myCityLabel.GetComponent<UILabel>().text = LocalizationTool.GetText("my_city");
        }
    }

    public void UpdateMyCityLabelPosition(UIPanel p)
    {
        myCityLabel.transform.position = myCityTransform.position;
    }

    public void ToggleSceneVFX(bool flag)
    {
        // Reads both graphics settings instead of the argument, because it is subscribed to both
        // change events. The color curves stay on while either option is enabled. A missing
        // component is skipped.
        ColorCorrectionCurves curves = sceneVFXCamera.GetComponent<ColorCorrectionCurves>();
        if (curves != null)
        {
            curves.enabled = Player.EnableGraphicPM || Player.EnableGraphicSunShine;
        }
    }

    public void ToggleGraphicPM(bool flag)
    {
        BlurVFX blur = sceneVFXCamera.GetComponent<BlurVFX>();
        if (blur != null)
        {
            blur.enabled = flag;
        }
    }

    public void ToggleGraphicSunShine(bool flag)
    {
        flareBatch.SetActive(flag);
        flareCast.SetActive(flag);
    }

    public void RefreshGiftBagButtonName()
    {
        // Builds the localization key from the gainable id first, then the buyable one; for
        // example, id 5 gives super_gift_bag_5. With neither id the label keeps its text.
        int canGainRechargeId = Player.CanGainGiftBagRechargeId;
        if (canGainRechargeId != 0)
        {
            giftBagButtonLabel.text = LocalizationTool.GetText(string.Format("super_gift_bag_{0}", canGainRechargeId));
        }
        else
        {
            int buyRechargeId = Player.CanBuyGiftBagRechargeId;
            if (buyRechargeId != 0)
            {
                giftBagButtonLabel.text = LocalizationTool.GetText(string.Format("super_gift_bag_{0}", buyRechargeId));
            }
        }
    }

    public void AutoTigerMachineOnClick()
    {
        // Nothing happens unless Player.CanAutoStroll() allows it. Otherwise auto mode is toggled.
        if (!Player.CanAutoStroll())
        {
            return;
        }

        if (AutoTigerMachineOn)
        {
            AutoTigerMachineOn = false;
        }
        else
        {
            AutoTigerMachineOn = true;
        }
    }

    public void CloseAutoTigerMachineOnClick()
    {
        // Turns auto mode off, with the press sound only if it was on, and always hides the black
        // mask.
        if (AutoTigerMachineOn)
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

            AutoTigerMachineOn = false;
        }
        this.blackMask.gameObject.SetActive(false);
    }

    private IEnumerator CheckAutoTigerMachine()
    {
        // One second after the machine closes, if auto mode is still on and the page is active, it
        // closes the event and starts the next stroll. Both calls are guarded. If the item has not
        // finished showing by then, the close is ignored, lastStrollFinish stays false, the new
        // stroll is blocked too, and the chain stops.
        yield return new WaitForSeconds(1f);

        if (AutoTigerMachineOn && pageGameObject.activeInHierarchy)
        {
            CloseRandomEventOnClick();
            CityComponentRandomEventOnClick();
        }
    }

    private void UpdateAutoTigerMachineButtonDisplay()
    {
        // On shows the highlight effects and the back sprite. Off shows the front sprite. The
        // label text follows the state.
        if (mAutoTigerMachineOn)
        {
            autoTigerMachineButtonLabel.text = LocalizationTool.GetText("auto_tiger_machine_on");
            highlightFlare.SetActive(true);
            highlightParticle.SetActive(true);
            autoTigerMachineButtonPreSprite.gameObject.SetActive(false);
            autoTigerMachineButtonBackSprite.gameObject.SetActive(true);
        }
        else
        {
            autoTigerMachineButtonLabel.text = LocalizationTool.GetText("auto_tiger_machine_off");
            highlightFlare.SetActive(false);
            highlightParticle.SetActive(false);
            autoTigerMachineButtonPreSprite.gameObject.SetActive(true);
            autoTigerMachineButtonBackSprite.gameObject.SetActive(false);
        }
    }

    public void UpdateTournamentDot()
    {
        // The dot shows when fights and wins both remain, when any reset is left, or when a box is
        // unclaimed. Example: TOURNAMENT_FIGHT_COUNT_MAX 5, ArenaPlus 2 and 7 fights used leave 0
        // fights, so only a reset or a box can light it. Wins remaining is 10 minus WinCount.
        int fightCountRemained = Constant.TOURNAMENT_FIGHT_COUNT_MAX + DataManager.GetVipData(Player.Vip).ArenaPlus - UISystem.Instance.tournamentUI.FightCount;
        int winCountRemained = 10 - UISystem.Instance.tournamentUI.WinCount;
        int resetCount = Player.MaxTournamentResetCount - UISystem.Instance.tournamentUI.ResetCount;

        bool hasBox = UISystem.Instance.tournamentUI.HasNoReceivedBox();

        ShowTournamentDot((fightCountRemained > 0 && winCountRemained > 0) || resetCount > 0 || hasBox);
    }

    public void ShowRobberBossAppear()
    {
        // Hides both robber buttons, then plays a chain of one-shot tweens. The banner pops in,
        // settles, then the boss button flips in while the banner fades out and is deactivated.
        AttackRobberButtonVisible = false;
        RobberBossButtonVisible = false;
        robberBossAppear.SetActive(true);
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.LessUsed,
            gameObject, dynamicSprites, null);
        robberBossAppear.GetComponent<UISprite>().alpha = 1f;
        // Pops the banner from half size to 3x over 0.17 s. AppearScaleFinished then eases it back
        // to 2.5x over 0.1 s.
        TweenScale ts = TweenScale.Begin(robberBossAppear, 0.17f, new Vector3(3f, 3f, 1f));
        ts.from = new Vector3(0.5f, 0.5f, 1f);
        EventDelegate.Add(ts.onFinished, AppearScaleFinished, true);
    }

    public void AppearScaleFinished()
    {
        TweenScale ts = TweenScale.Begin(robberBossAppear, 0.1f, new Vector3(2.5f, 2.5f, 1));
        ts.from = new Vector3(3f, 3f, 1);
        EventDelegate.Add(ts.onFinished, AppearScaleFinished2, true);
    }

    public void AppearScaleFinished2()
    {
        RobberBossButtonVisible = true;
        // Scaling x from -1 to 1 flips the boss button into view over 0.2 s. Meanwhile the banner
        // fades from 1 to 0 over 1.5 s after a 0.7 s delay, and then it is deactivated.
        TweenScale ts = TweenScale.Begin(robberBossButton, 0.2f, new Vector3(1f, 1f, 1f));
        ts.from = new Vector3(-1f, 1f, 1);
        TweenAlpha ta = TweenAlpha.Begin(robberBossAppear, 1.5f, 0f);
        ta.from = 1f;
        ta.delay = 0.7f;
        EventDelegate.Add(ta.onFinished, AppearAlphaFinished, true);
    }

    public void AppearAlphaFinished()
    {
        robberBossAppear.SetActive(false);
    }

    public void CheckIfNeedShowSecretShop()
    {
        //Check if exist secret shop
        //Check if need show button.
        if (Player.Vip >= Constant.SECRET_SHOP_STATIC_VIP_LEVEL)
        {
            bool secretActive = secretShopButton.activeInHierarchy;
            secretShopButton.SetActive(true);
            if (!secretActive)
            {
                ShowSecretShopButtonAnimation();
            }
            UpdateAction -= CheckSecretShopShow;
        }
        else if (Player.LastSecretShopShowTime + Constant.SECRET_SHOP_DURATION
            > GameSystem.GetCurrentServerTimeLong() && Player.LastSecretShopShowTime < GameSystem.GetCurrentServerTimeLong())
        {
            bool secretActive = secretShopButton.activeInHierarchy;
            secretShopButton.SetActive(true);
            if (!secretActive)
            {
                ShowSecretShopButtonAnimation();
            }
            UpdateAction += CheckSecretShopShow;
        }
        else
        {
            secretShopButton.SetActive(false);
            UpdateAction -= CheckSecretShopShow;
        }
    }

    //Show the button
    private void ShowSecretShopButtonAnimation()
    {
        // PlayForward first sets the direction, so ResetToBeginning rewinds to the forward start
        // before the eased replay. Clearing onFinished drops any pending hide callback from
        // HideSecretShopButtonAnimation, which would otherwise deactivate the button just shown.
        secretShopButtonTween.PlayForward();
        secretShopButtonTween.ResetToBeginning();
        secretShopButtonTween.method = UITweener.Method.EaseOutBack;
        secretShopButtonTween.PlayForward();
        secretShopButtonTween.onFinished.Clear();
    }

    //Hide the button
    private void HideSecretShopButtonAnimation()
    {
        // Mirrors the show animation, played in reverse with EaseInBack. A one-shot handler
        // deactivates the button when the tween ends.
        secretShopButtonTween.PlayReverse();
        secretShopButtonTween.ResetToBeginning();
        secretShopButtonTween.method = UITweener.Method.EaseInBack;
        secretShopButtonTween.PlayReverse();

        EventDelegate.Add(secretShopButtonTween.onFinished, () =>
        {
            secretShopButton.SetActive(false);
        }, true);
    }

    //Check if show secret shop exist time.
    public void CheckIfNeedShowSecretShopExistTime()
    {

        // Same three cases as CheckIfNeedShowSecretShop, for the countdown label. It is hidden for
        // VIP players, and inside the window it is shown and ticked every frame. Outside the
        // window only the ticking is removed.
        if (Player.Vip >= Constant.SECRET_SHOP_STATIC_VIP_LEVEL)
        {
            secrectShopLeftTimeLabel.gameObject.SetActive(false);
            UpdateAction -= UpdateSecretShopExistTime;
        }
        else if (Player.LastSecretShopShowTime + Constant.SECRET_SHOP_DURATION
            > GameSystem.GetCurrentServerTimeLong() && Player.LastSecretShopShowTime < GameSystem.GetCurrentServerTimeLong())
        {
            secrectShopLeftTimeLabel.gameObject.SetActive(true);
            UpdateAction += UpdateSecretShopExistTime;
        }
        else
        {
            UpdateAction -= UpdateSecretShopExistTime;
        }
    }

    //Update secret shop exist time.
    public void UpdateSecretShopExistTime()
    {
        // Remaining time is LastSecretShopShowTime + SECRET_SHOP_DURATION minus the server's now.
        // Once it reaches 0, the handler removes itself and the label keeps its last text.
        long leftTime = Player.LastSecretShopShowTime + Constant.SECRET_SHOP_DURATION
            - GameSystem.GetCurrentServerTimeLong();

        if (leftTime > 0)
        {
            secrectShopLeftTimeLabel.text = CommonTools.TimeToFormat2(leftTime);
        }
        else
        {
            UpdateAction -= UpdateSecretShopExistTime;
        }
    }

    //Check if need show the button.
    private void CheckSecretShopShow()
    {
        // Once now has left the window on either side, it hides the button for non-VIP players and
        // unsubscribes. Removing itself during the call is allowed, because a multicast delegate
        // runs over the invocation list it had when the call started.
        if (Player.LastSecretShopShowTime + Constant.SECRET_SHOP_DURATION
            <= GameSystem.GetCurrentServerTimeLong() || Player.LastSecretShopShowTime >= GameSystem.GetCurrentServerTimeLong())
        {
            if (Player.Vip < Constant.SECRET_SHOP_STATIC_VIP_LEVEL)
            {
                secretShopButton.SetActive(false);
            }
            UpdateAction -= CheckSecretShopShow;
        }
    }

    /// <summary>
    /// Starts true, so Update skips the countdown until CheckOnlineReward in Init decides.
    /// </summary>
    private bool hideOnlineReward = true;
    public string CurrentOnlineRewardTime()
    {
        OnlineRewardData onlineRewardData = DataManager.GetOnlineRewardData(Player.OlRwID);
        // Milliseconds left are OnlineSecond * 1000 minus the time since OlRwStartTime. Example:
        // OnlineSecond 300 with 120000 elapsed leaves 180000, which TimeToFormat2 formats. Zero or
        // less returns an empty string.
        int leftTime = onlineRewardData.OnlineSecond * 1000 - (int)(GameSystem.GetCurrentServerTimeLong() - Player.OlRwStartTime);
        if (leftTime > 0)
        {
            return CommonTools.TimeToFormat2(leftTime);
        }
        else
        {
            return string.Empty;
        }
    }
    public void UpdateOnlineReward()
    {
        // While time remains, it updates the countdown label. When the countdown ends, it switches
        // to the name label once, marks the online reward activity dirty and refreshes its
        // activity item.
        string timeStr = CurrentOnlineRewardTime();
        if (timeStr != string.Empty)
        {
            UpdateOnlineRewardTimeLabel(timeStr);
        }
        else if (!showOnlineRewardNameLabel)
        {
            ShowOnlineRewardNameLabel(true);
            Activity.SetDataDirty((int)ActivityId.OnlineReward, true);
            UISystem.Instance.activityUI.RefreshOnlineRewardItem();
        }
    }

    public void CheckOnlineReward()
    {
        // Hides the feature once OlRwID is past the last entry's ID (for example, last ID 8 and
        // OlRwID 9) or when no data exists for the id. Otherwise it shows the name label if the
        // time is already up, and the countdown if not. The data list must hold at least one
        // entry.
        OnlineRewardDatas onlineRewardDatas = DataManager.GetOnlineRewardDatas();
        int MaxOfflineRewardID = onlineRewardDatas.list[onlineRewardDatas.list.Count - 1].ID;
        if (Player.OlRwID > MaxOfflineRewardID)
        {
            hideOnlineReward = true;
            HideOnlideReward();
        }
        else
        {
            hideOnlineReward = false;
            OnlineRewardData currentOnlineRewardData = DataManager.GetOnlineRewardData(Player.OlRwID);
            if (currentOnlineRewardData != null)
            {
                int timeInterval = currentOnlineRewardData.OnlineSecond * 1000 - (int)(GameSystem.GetCurrentServerTimeLong() - Player.OlRwStartTime);
                ShowOnlineRewardNameLabel(timeInterval <= 0);
            }
            else
            {
                HideOnlideReward();
            }
        }

    }
    private bool showOnlineRewardNameLabel = false;
    public void ShowOnlineRewardNameLabel(bool show)
    {
        // The dot and name label appear together and replace the time label. The flag also stops
        // Update from running the countdown.
        showOnlineRewardNameLabel = show;
        onlineRewardDot.SetActive(show);
        onlineRewardNameLabel.gameObject.SetActive(show);
        onlineRewardTimeLabel.gameObject.SetActive(!show);
    }
    public void HideOnlideReward()
    {
        // Sets the flag so Update and the drag fade both leave the reward alone, then hides the
        // button.
        hideOnlineReward = true;
        onlineRewardButton.SetActive(false);
    }

    public void HideGrowFundButton()
    {
    }

    public void ShowHeroPayButton(int heroId)
    {
        // 0 hides the button. Otherwise the head icon id is 20000 plus the hero id, so 15 gives
        // 20015.
        if (heroId == 0)
        {
            heroPayButton.SetActive(false);
        }
        else
        {
            heroPayButton.SetActive(true);
            var iconId = 20000 +Convert.ToInt32(heroId);
            heroIconItem.HeadIconId = iconId;
        }
    }

    public void ShowOpTotalPayButton(bool show)
    {
        opTotalPayButton.SetActive(show);
    }

    private void UpdateLevelUprewardButton()
    {
        // Shown only after the tutorial unlock and while the level-up reward has not been gained.
        // It re-runs whenever that reward state changes.
        levelUprewardButton.SetActive(TutorialManager.UnlockAllButton && !Player.HasGainedLevelUpReward);
    }

    private void MergeTest()
    {
        Debug.Log("merge.....merge....merge....merge...merge...");
    }

    public void ButtonUpperExpandOnClick()
    {
        // Collapsing hides every sliding button and turns the arrow forward over 0.9 s. Expanding
        // shows them and turns it back over 0.8 s, and both play a scale pulse. The property
        // toggle afterwards refreshes the summary dot and saves the state.
        if (IsUpperExpanded)
        {
            for (int i = 0; i < upperHorizontalButtonList.Count; i++)
            {
                upperHorizontalButtonList[i].Hide();
            }
            for (int i = 0; i < upperVerticalButtonList.Count; i++)
            {
                upperVerticalButtonList[i].Hide();
            }
            upperExpandButtonTweenScale.ResetToBeginning();
            upperExpandButtonTweenScale.PlayForward();
            upperExpandButtonTweenRotation.method = UITweener.Method.EaseInOut;
            upperExpandButtonTweenRotation.duration = 0.9f;
            upperExpandButtonTweenRotation.PlayForward();
        }
        else
        {
            for (int i = 0; i < upperHorizontalButtonList.Count; i++)
            {
                upperHorizontalButtonList[i].Show();
            }
            for (int i = 0; i < upperVerticalButtonList.Count; i++)
            {
                upperVerticalButtonList[i].Show();
            }
            upperExpandButtonTweenScale.ResetToBeginning();
            upperExpandButtonTweenScale.PlayForward();
            upperExpandButtonTweenRotation.method = UITweener.Method.EaseInOut;
            upperExpandButtonTweenRotation.duration = 0.8f;
            upperExpandButtonTweenRotation.PlayReverse();
        }

        IsUpperExpanded = !IsUpperExpanded;
    }

    public void ButtonLowerExpandOnClick()
    {
        // Same as the upper group, applied to the lower group's lists and tweens.
        if (IsLowerExpanded)
        {
            for (int i = 0; i < lowerHorizontalButtonList.Count; i++)
            {
                lowerHorizontalButtonList[i].Hide();
            }
            for (int i = 0; i < lowerVerticalButtonList.Count; i++)
            {
                lowerVerticalButtonList[i].Hide();
            }
            lowerExpandButtonTweenScale.ResetToBeginning();
            lowerExpandButtonTweenScale.PlayForward();
            lowerExpandButtonTweenRotation.method = UITweener.Method.EaseInOut;
            lowerExpandButtonTweenRotation.duration = 0.9f;
            lowerExpandButtonTweenRotation.PlayForward();
        }
        else
        {
            for (int i = 0; i < lowerHorizontalButtonList.Count; i++)
            {
                lowerHorizontalButtonList[i].Show();
            }
            for (int i = 0; i < lowerVerticalButtonList.Count; i++)
            {
                lowerVerticalButtonList[i].Show();
            }
            lowerExpandButtonTweenScale.ResetToBeginning();
            lowerExpandButtonTweenScale.PlayForward();
            lowerExpandButtonTweenRotation.method = UITweener.Method.EaseInOut;
            lowerExpandButtonTweenRotation.duration = 0.8f;
            lowerExpandButtonTweenRotation.PlayReverse();
        }

        IsLowerExpanded = !IsLowerExpanded;
    }

    private void InitSlidingButton()
    {
        // Restores the saved expand states and orders each list by position. Every button is then
        // given its hide point and two indices, and buttons of a collapsed group are parked
        // invisible at that point. Finally it counts active red points and listens for their
        // changes.
        mIsUpperExpanded = PlayerProfile.LoadUpperExpandState();
        mIsLowerExpanded = PlayerProfile.LoadLowerExpandState();

        if (!mIsUpperExpanded)
        {
            // For a collapsed group the arrow tween is set to reverse and rewound, so the arrow
            // sits at the tween's end value, where a collapse leaves it.
            upperExpandButtonTweenRotation.PlayReverse();
            upperExpandButtonTweenRotation.ResetToBeginning();
        }

        if (!mIsLowerExpanded)
        {
            lowerExpandButtonTweenRotation.PlayReverse();
            lowerExpandButtonTweenRotation.ResetToBeginning();
        }

        List<UISprite> upperRedPointList = new List<UISprite>();
        List<UISprite> lowerRedPointList = new List<UISprite>();

        // Upper horizontal buttons sort by ascending x and upper vertical ones by descending y.
        // Lower horizontal buttons sort by descending x and lower vertical ones by ascending y.
        upperHorizontalButtonList.Sort(SortButtonByPosotionHorizontalInc);
        upperVerticalButtonList.Sort(SortButtonByPositionVerticalDesc);

        lowerHorizontalButtonList.Sort(SortButtonByPosotionHorizontalDesc);
        lowerVerticalButtonList.Sort(SortButtonByPositionVerticalInc);

        // Upper Buttons
        for (int i = 0; i < upperHorizontalButtonList.Count; i++)
        {
            // Each button gets the shared hide point, its own transform, its index counted from
            // the far end (Count - i - 1) and from the near end (i). With 4 buttons, the first
            // gets 3 and 0.
            upperHorizontalButtonList[i].Init(upperHideTransform, upperHorizontalButtonList[i].transform, upperHorizontalButtonList.Count - i - 1, i);

            UISprite redPoint = FindRedPoint(upperHorizontalButtonList[i].gameObject);
            if (!mIsUpperExpanded)
            {
                upperHorizontalButtonList[i].Alpha = 0f;
                upperHorizontalButtonList[i].gameObject.transform.position = upperHideTransform.position;
            }
            if (redPoint != null)
            {
                upperRedPointList.Add(redPoint);
            }
        }

        for (int i = 0; i < upperVerticalButtonList.Count; i++)
        {
            upperVerticalButtonList[i].Init(upperHideTransform, upperVerticalButtonList[i].transform, upperVerticalButtonList.Count - i - 1, i);

            UISprite redPoint = FindRedPoint(upperVerticalButtonList[i].gameObject);
            if (!mIsUpperExpanded)
            {
                upperVerticalButtonList[i].Alpha = 0f;
                upperVerticalButtonList[i].gameObject.transform.position = upperHideTransform.position;
            }
            if (redPoint != null)
            {
                upperRedPointList.Add(redPoint);
            }
        }

        // Lower Buttons
        for (int i = 0; i < lowerHorizontalButtonList.Count; i++)
        {
            lowerHorizontalButtonList[i].Init(lowerHideTransform, lowerHorizontalButtonList[i].transform, lowerHorizontalButtonList.Count - i - 1, i);

            UISprite redPoint = FindRedPoint(lowerHorizontalButtonList[i].gameObject);
            if (!mIsLowerExpanded)
            {
                lowerHorizontalButtonList[i].Alpha = 0f;
                lowerHorizontalButtonList[i].gameObject.transform.position = lowerHideTransform.position;
            }
            if (redPoint != null)
            {
                lowerRedPointList.Add(redPoint);
            }
        }
        for (int i = 0; i < lowerVerticalButtonList.Count; i++)
        {
            lowerVerticalButtonList[i].Init(lowerHideTransform, lowerVerticalButtonList[i].transform, lowerVerticalButtonList.Count - i - 1, i);

            UISprite redPoint = FindRedPoint(lowerVerticalButtonList[i].gameObject);
            if (!mIsLowerExpanded)
            {
                lowerVerticalButtonList[i].Alpha = 0f;
                lowerVerticalButtonList[i].gameObject.transform.position = lowerHideTransform.position;
            }
            if (redPoint != null)
            {
                lowerRedPointList.Add(redPoint);
            }
        }

        mUpperActiveRedPointCount = 0;
        mLowerActiveRedPointCount = 0;

        // Counts the red points that are active now and attaches a ParticleActiveListener to each,
        // reusing an existing one. Its events adjust the count through the property.
        for (int i = 0; i < upperRedPointList.Count; i++)
        {
            if (upperRedPointList[i].gameObject.activeInHierarchy)
            {
                mUpperActiveRedPointCount++;
            }

            ParticleActiveListener spa = upperRedPointList[i].gameObject.GetComponent<ParticleActiveListener>();

            if (spa == null)
            {
                spa = upperRedPointList[i].gameObject.AddComponent<ParticleActiveListener>();
            }

            spa.Event_ActiveState_Changed += ChangeUpperRedPointCount;
        }

        for (int i = 0; i < lowerRedPointList.Count; i++)
        {
            if (lowerRedPointList[i].gameObject.activeInHierarchy)
            {
                mLowerActiveRedPointCount++;
            }

            ParticleActiveListener spa = lowerRedPointList[i].gameObject.GetComponent<ParticleActiveListener>();

            if (spa == null)
            {
                spa = lowerRedPointList[i].gameObject.AddComponent<ParticleActiveListener>();
            }

            spa.Event_ActiveState_Changed += ChangeLowerRedPointCount;
        }

        UpdateUpperRedPoint();
        UpdateLowerRedPoint();
    }

    private void ChangeUpperRedPointCount(bool flag)
    {
        // Adds one when a red point activates and subtracts one when it deactivates, through the
        // property so the summary dot updates.
        if (flag)
        {
            UpperActiveRedPointCount++;
        }
        else
        {
            UpperActiveRedPointCount--;
        }
    }

    private void ChangeLowerRedPointCount(bool flag)
    {
        if (flag)
        {
            LowerActiveRedPointCount++;
        }
        else
        {
            LowerActiveRedPointCount--;
        }
    }

    private UISprite FindRedPoint(GameObject go)
    {
        // Returns the first child UISprite, inactive ones included, whose sprite name is
        // red_point, or null if there is none.
        if (go == null)
        {
            return null;
        }

        UISprite[] childSprites = go.GetComponentsInChildren<UISprite>(true);

        if (childSprites == null)
        {
            return null;
        }

        for (int i = 0; i < childSprites.Length; i++)
        {
            if (childSprites[i].spriteName == "red_point")
            {
                return childSprites[i];
            }
        }

        return null;
    }

    private void UpdateUpperRedPoint()
    {
        // The summary dot shows only when the group is collapsed and at least one of its red
        // points is active.
        if (mUpperActiveRedPointCount > 0 && !mIsUpperExpanded)
        {
            upperRedPointSprite.gameObject.SetActive(true);
        }
        else
        {
            upperRedPointSprite.gameObject.SetActive(false);
        }
    }

    private void UpdateLowerRedPoint()
    {
        if (mLowerActiveRedPointCount > 0 && !mIsLowerExpanded)
        {
            lowerRedPointSprite.gameObject.SetActive(true);
        }
        else
        {
            lowerRedPointSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Comparator for List.Sort that puts smaller world x first. The three below follow the same
    /// pattern for descending x and for ascending and descending y.
    /// </summary>
    private int SortButtonByPosotionHorizontalInc(ButtonSliding a, ButtonSliding b)
    {
        return a.transform.position.x > b.transform.position.x ? 1 : -1;
    }

    private int SortButtonByPosotionHorizontalDesc(ButtonSliding a, ButtonSliding b)
    {
        return a.transform.position.x > b.transform.position.x ? -1 : 1;
    }

    private int SortButtonByPositionVerticalInc(ButtonSliding a, ButtonSliding b)
    {
        return a.transform.position.y > b.transform.position.y ? 1 : -1;
    }

    private int SortButtonByPositionVerticalDesc(ButtonSliding a, ButtonSliding b)
    {
        return a.transform.position.y > b.transform.position.y ? -1 : 1;
    }

    public void LoadAtlas(bool justLoad = false)
    {
        // Requests the City atlas bundle; BundleRequestFinished receives it.
        ArtResManager.LoadAtlasRes(ArtResManager.City_Res_Path,BundleRequestFinished);
       
    }

    void BundleRequestFinished(string error, string text, AssetBundle recieveBundle)
    {
        // Stores the bundle, loads its City prefab and applies that prefab's UIAtlas to the
        // dynamic city sprites.
        AssetBundle = recieveBundle;
        GameObject atlasPrefab = AssetBundle.Load("City", typeof(GameObject)) as GameObject;
        UIAtlas cityAtlas = atlasPrefab.GetComponent<UIAtlas>();
        SetSpriteAtlas(cityAtlas);
    }

    void OnAtlasLoaded()
    {
        // Completes a deferred SetPageVisible with the latest requested state. When shown, it
        // hides the main scene object and re-applies the current page through MovePageFinish,
        // which also unlocks the page-1 buttons. It then refreshes the buttons, runs the one-time
        // resource sync, updates the city name and plays a pending boss intro.
        base.SetPageVisible(mPageVisible);

        if(mPageVisible)
        {
            UISystem.Instance.mainUI.sceneObject.SetActive(false);
            UISystem.Instance.mainUI.CheckHomeButtonShake();
            MovePageFinish();
            RefreshFunctionButtonVisbility();

            if (!firstSyncResource)
            {
                firstSyncResource = true;
                NetworkManager.ResourceSync(GameSystem.Instance.HandleResourceSyncFinish);
            }

            UpdateMyCityName();

            if (NeedShowRobberBoss)
            {
                NeedShowRobberBoss = false;
                ShowRobberBossAppear();
            }
        }
    }

    private void UpdateWorldChatButtonVisible()
    {
        worldChatButton.SetActive(TutorialManager.UnlockAllButton);
    }

    private void UpdateWorldMapButton()
    {
    }

    public void UpdateOnlineRewardTimeLabel(string text)
    {
        onlineRewardTimeLabel.text = text;
    }

    public void UnLoadAtlas()
    {
        // Detaches the atlas from the sprites before unloading the bundle that holds it.
        SetSpriteAtlas(null);
        if (AssetBundle != null)
        {
            ArtResManager.UnloadAtlasRes(ArtResManager.City_Res_Path, AssetBundle);
        }
    }

    public void SetSpriteAtlas(UIAtlas cityAtlas)
    {
        // Assigns the atlas to every sprite in Sprites. Passing null detaches them.
        UISprite[] resourceSprites = Sprites;
        foreach (UISprite resourceSprite in resourceSprites)
            resourceSprite.atlas = cityAtlas;
    }

}
