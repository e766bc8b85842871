/*
 * Runs a summoning page with two modes. The normal draw spends AP to trigger one server-chosen
 * random event, and the diamond draws reveal either one card (advance) or six cards (extreme).
 * Each click sends a NetworkManager request. Its callback stores the JSON response, copies the
 * server's balances into the player, fills the card items and starts coroutine-timed appearing
 * animations. UpdateConfirmButton, UpdateOpenAllButton and UpdateSummonLock read the cards' reveal
 * flags to show the follow-up buttons and lift the block overlay, and ConfirmResultOnClick hands
 * the stored rewards to ItemHelper. A countdown in Update unlocks the page after a fixed interval,
 * a pending diamond reward stops the page from closing, and a per-frame action refreshes the
 * free-draw countdown.
 */
using GOLib.Input;
using GOLib.Tool;
using GOLib.UI;
using SimpleJson;
using SLGSanGuo.DataClass;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Page component; Start registers it as UISystem.Instance.portralUI, and Init must run before any
/// summon so the resource displays, event handlers and cameras are wired.
/// </summary>
public class PortralUI : BaseUI
{
    /// <summary>
    /// Sprites that receive the dynamically provided atlas each time the page is shown.
    /// </summary>
    public UISprite[] dynamicSprites;
    /// <summary>
    /// The six extreme-draw card slots; slot i is driven by extremeSummonItemAnimation[i], so both
    /// arrays must keep the same order and length.
    /// </summary>
    public SummonResourceItem[] extremeSummonItemArray = new SummonResourceItem[6];
    public SummonResourceItem advanceSummonItem;
    /// <summary>
    /// Per-slot appearing animations; ExtremeSummonAppearingAnimationDelay indexes 0 to 5 directly,
    /// so it needs at least six entries.
    /// </summary>
    public AnimationHelper[] extremeSummonItemAnimation = new AnimationHelper[6];
    public AnimationHelper advanceSummonItemAnimation;
    public AnimationHelper normalSummonItemAniamtion;
    public RandomEventItem randomEventItem;
    public GameObject singleSummonContent;
    public GameObject multiSummonContent;
    public GameObject confirmResultButton;
    public GameObject openAllButton;
    public GameObject summonAgainButton;
    public UILabel nextFreeDrawTimeLabel;
    public Animation flareAnimation;
    public ParticleSystem portralFX;
    public ProFlareBatch flareBatch;
    public Transform doorCenter;
    public RequiredResourceItem normalSummonRequireResource;
    public RequiredResourceItem advanceSummonRequireResource;
    public RequiredResourceItem extremeSummonRequireResource;
    public UILabel advanceSummonFreeLabel;
    public UILabel drawCardTipLabel;
    public UILabel gainLabel;
    public UILabel titleLabel;
    public GameObject autoStrollHolderObject;
    public GameObject autoStrollEffectObject;
    public GameObject blockObject;
    /// <summary>
    /// Black mask tween played behind the result of a normal draw.
    /// </summary>
    public TweenAlpha resultBlackMaskTweenNormal;
    /// <summary>
    /// Black mask tween played behind the result of either diamond draw.
    /// </summary>
    public TweenAlpha resultBlackMaskTweenDiamond;
    /// <summary>
    /// Objects shown only in normal-draw mode; TogglePageToNormalDraw and TogglePageToDiamondDraw
    /// swap these with diamondDrawPageObjects.
    /// </summary>
    public GameObject[] normalDrawPageObjects;
    public GameObject[] diamondDrawPageObjects;

    /// <summary>
    /// Scratch list of reward indices, used only to shuffle rewards into the six extreme slots and
    /// cleared after each extreme callback.
    /// </summary>
    List<int> typeArray = new List<int>();
    /// <summary>
    /// Last random-event response, kept so HandleTigerMachineRollEnd can apply the gains after the
    /// card animation ends.
    /// </summary>
    JsonObject mRandomEventData;

    /// <summary>
    /// A non-null main reward means the server granted it but it has not yet been received locally.
    /// Either main reward being set blocks closing the page, and CheckUngainedRewards settles it
    /// before the next diamond draw.
    /// </summary>
    JsonObject lastExtremeReward = null;
    JsonObject lastAdvanceReward = null;
    /// <summary>
    /// Extra rewards sent alongside a diamond draw under "constReward"; they do not block closing
    /// and are shown through the gain label.
    /// </summary>
    JsonObject lastExtremeConstReward = null;
    JsonObject lastAdvanceConstReward = null;

    /// <summary>
    /// Diamond and normal in-progress flags. They are set in the success callbacks and cleared by
    /// ConfirmResultOnClick, CloseRandomEventOnClick or UnlockPage.
    /// </summary>
    bool mIsDiamondSummonning = false;
    bool mIsNormalSummonning = false;

    /// <summary>
    /// While true, each closed random event schedules HandleAutoTigerMachine to start the next
    /// stroll. The setter also shows or hides the auto-stroll holder and effect objects.
    /// </summary>
    public bool AutoStrollOn
    {
        get
        {
            return mAutoStrollOn;
        }
        set
        {
            mAutoStrollOn = value;

            autoStrollHolderObject.SetActive(mAutoStrollOn);
            autoStrollEffectObject.SetActive(mAutoStrollOn);
        }
    }

    /// <summary>
    /// Setting this toggles blockObject, the overlay that covers the page while a draw plays out.
    /// </summary>
    public bool SummonLock
    {
        get
        {
            return mSummonLock;
        }
        set
        {
            mSummonLock = value;

            blockObject.SetActive(mSummonLock);
        }
    }

    bool mSummonLock = false;
    /// <summary>
    /// Seconds left before UnlockPage runs; set by RenewPageLock and counted down in Update only
    /// while the page is visible.
    /// </summary>
    float mLockTimer = 0f;

    bool mAutoStrollOn = false;

    /// <summary>
    /// Arguments of the last SetPageVisible call, replayed into the base class once the atlas
    /// finishes loading.
    /// </summary>
    bool mVisible;
    int mPopStackCount;
    int mChangeVisibleCount;

    /// <summary>
    /// Per-frame callback invoked from Update while visible; it holds UpdateNextFreeDrawTime only
    /// while a free-draw countdown is running.
    /// </summary>
    Action UpdateAction;

    /// <summary>
    /// Showing is deferred: the atlas is requested first and the base page is shown in
    /// OnLoadAtalsFinished. Hiding goes through only when CanClosePage allows it, otherwise the
    /// page stays open, although the cached visibility values are still overwritten.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        mVisible = visible;
        mPopStackCount = popStackCount;
        mChangeVisibleCount = changeVisibleCount;

        if (visible)
        {
            DynamicAtlasProvider.Instance.ProvideAtlasForPage(DynamicAtlasEnum.Portral, pageGameObject, dynamicSprites, OnLoadAtalsFinished);
        }
        else
        {
            if (CanClosePage())
            {
                base.SetPageVisible(visible);
                DynamicAtlasProvider.Instance.CancelProvideAtlasForPage(DynamicAtlasEnum.Portral, pageGameObject);
            }
        }
    }
    /// <summary>
    /// Switches the content to normal-draw mode right after requesting the page, even though the
    /// base show waits for the atlas.
    /// </summary>
    public void EnterMeFromNormalDrawPage()
    {
        SetPageVisible(true);
        TogglePageToNormalDraw();
    }
    public void EnterMeFromDiamondDrawPage()
    {
        SetPageVisible(true);
        TogglePageToDiamondDraw();
    }
    /// <summary>
    /// Atlas-load callback; passes the cached arguments to the base class so the page appears only
    /// once its sprites are ready.
    /// </summary>
    void OnLoadAtalsFinished()
    {
        base.SetPageVisible(mVisible, mPopStackCount, mChangeVisibleCount);
    }

    /// <summary>
    /// True only when neither diamond main reward is pending; the const rewards are not checked.
    /// Init also registers this as the Event_CanQuitQueue handler.
    /// </summary>
    bool CanClosePage()
    {
        return lastAdvanceReward == null && lastExtremeReward == null;
    }

    void Start()
    {
        UISystem.Instance.portralUI = this;
        pageGameObject.SetActive(false);
    }

    /// <summary>
    /// Runs the per-frame action first, then the lock countdown; both are paused while the page is
    /// hidden.
    /// </summary>
    void Update()
    {
        if (IsVisible && UpdateAction != null)
        {
            UpdateAction();
        }

        if(IsVisible)
        {
            // The countdown runs only while positive. For example, after RenewPageLock sets 1.0 it
            // falls frame by frame, and the frame it drops below zero calls UnlockPage once; it
            // then stays negative, so no further unlock happens until the lock is renewed.
            if ( mLockTimer > 0f )
            {
                mLockTimer -= RealTime.deltaTime;

                if(mLockTimer < 0f)
                {
                    UnlockPage();
                }
            }
        }

    }

    /// <summary>
    /// Each call adds new handlers to the player event, the show-end event and Event_CanQuitQueue,
    /// so repeated calls stack them.
    /// </summary>
    public void Init()
    {
        multiSummonContent.SetActive(true);
        singleSummonContent.SetActive(true);

        // Every slot stays active with its content hidden, so a card shows only after its Reset
        // and animations run.
        for (int i = 0; i < extremeSummonItemArray.Length; ++i)
        {
            extremeSummonItemArray[i].gameObject.SetActive(true);
            extremeSummonItemArray[i].content.SetActive(false);
        }
        advanceSummonItem.gameObject.SetActive(true);
        advanceSummonItem.content.SetActive(false);

        confirmResultButton.SetActive(false);
        openAllButton.SetActive(false);
        summonAgainButton.SetActive(false);

        // Wires the three cost displays: AP for a stroll, and diamonds at the single and six-card
        // prices.
        normalSummonRequireResource.Resource = new ResourceAgentForAP(true);
        normalSummonRequireResource.RequiredAmount = Constant.AP_COST_OF_STROLL;

        advanceSummonRequireResource.Resource = GameSystem.Resources[ResourceId.Diamond];
        advanceSummonRequireResource.RequiredAmount = Constant.DIAMOND_DRAW_COST;

        extremeSummonRequireResource.Resource = GameSystem.Resources[ResourceId.Diamond];
        extremeSummonRequireResource.RequiredAmount = Constant.DIAMOND_DRAW_6_COST;


        // Subscribes first, then refreshes once so the free-draw label is correct before the
        // player's time next changes.
        Player.Instance.Event_LastFreeDrawTimeChanged += CheckIfNeedUpdateNextFreeDrawTime;
        CheckIfNeedUpdateNextFreeDrawTime();

        randomEventItem.GetComponent<UIAnimation>().Event_ShowEnd += RandomEventItemShowEnd;

        // The flare batch uses the main camera for both its flare camera and its game camera.
        flareBatch.FlareCamera = GameSystem.Instance.mainCamera;
        flareBatch.GameCamera = GameSystem.Instance.mainCamera;

        drawCardTipLabel.gameObject.SetActive(true);
        gainLabel.gameObject.SetActive(false);

        SummonLock = false;

        Event_CanQuitQueue += (BaseUI a)=>{return CanClosePage();};
    }

    public void CloseOnClick()
    {
        SetPageVisible(false);
    }

    /// <summary>
    /// In the tutorial, before Index_RandomEventAgain, only one stroll is allowed, because
    /// mStrollCountInTutorial rises on each successful event. With enough AP, a request is sent
    /// only when no normal summon is in progress.
    /// </summary>
    public void NormalSummonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (TutorialManager.CurrentIndex < TutorialManager.Index_RandomEventAgain && mStrollCountInTutorial > 0)
        {
            return;
        }
        
        if (Player.AP >= Constant.AP_COST_OF_STROLL)
        {
            if (!mIsNormalSummonning)
            {
                // Auto stroll is switched on here whenever the player qualifies, so the first
                // manual stroll starts the loop.
                if (Player.CanAutoStroll())
                {
                    AutoStrollOn = true;
                }

                NetworkManager.RandomEvent(RandomEventFinish);
            }
        }
        else
        {
            // Running out of AP ends auto stroll and offers to buy AP with diamonds. The
            // remaining-buys text is the VIP ApBuyPlus minus APBuyTimes; for example, 5 allowed
            // with 2 used shows 3.
            AutoStrollOn = false;

            UISystem.ShowDiamondCostDialog(LocalizationTool.GetText("confirm_buy_ap")+"\n"+string.Format(LocalizationTool.GetText("remaining_ap_times_"), DataManager.GetVipData((Player.Vip)).ApBuyPlus-Player.APBuyTimes), null, Player.BuyAPYuanBaoCost(), ConfirmStyle.Yes, ConfirmBuyAPResult);
        }
    }

    /// <summary>
    /// Random-event response handler. The data is stored even on failure, but every other effect
    /// needs CODE_OK. Most gains are only described here and applied later in
    /// HandleTigerMachineRollEnd; robbers, crazy collect and free build speed-up act at once.
    /// </summary>
    void RandomEventFinish(JsonObject data)
    {
        mRandomEventData = data;

        int code = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("RandomEventFinish --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            mStrollCountInTutorial++;

            DoPortralFX();

            mIsNormalSummonning = true;

            int evenID = Convert.ToInt32(data["eventID"]);
            JsonObject gotStuff = data["gotStuff"] as JsonObject;

            // The server's AP value replaces the local one instead of subtracting the cost
            // locally.
            Player.APFloat = Convert.ToSingle(data["newAPValue"]);

            EventData eventData = DataManager.GetEventData(evenID);
            RandomEvent randomEvent = new RandomEvent();
            randomEvent.eventData = eventData;
            randomEvent.type = (RandomEventType)eventData.Event;

            // These downgrades change only what randomEventItem displays.
            // HandleTigerMachineRollEnd rereads the type from the event data and checks the robber
            // count and the building on its own.
            if (randomEvent.type == RandomEventType.KillRobber && UISystem.Instance.cityUI.RobberCount <= 0)
            {
                randomEvent.type = RandomEventType.Nothing;
            }
            else if (randomEvent.type == RandomEventType.FinishBuild && UISystem.Instance.buildingUI.InConstructionBuilding == null)
            {
                randomEvent.type = RandomEventType.Nothing;
            }

            switch (randomEvent.type)
            {
                case RandomEventType.FindHero:
                    // The hero id is read from "heroid" and falls back to "sid"; with neither key
                    // present it stays 0.
                    HeroId heroId = (HeroId)0;
                    if (gotStuff.ContainsKey("heroid"))
                    {
                        heroId = (HeroId)Convert.ToInt32(gotStuff["heroid"]);
                    }
                    else if (gotStuff.ContainsKey("sid"))
                    {
                        heroId = (HeroId)Convert.ToInt32(gotStuff["sid"]);
                    }

                    int heroState = Convert.ToInt32(gotStuff["state"]);

                    Hero hero = GameSystem.Heros[heroId];

                    randomEvent.heroState = heroState;
                    randomEvent.hero = hero;

                    break;
                case RandomEventType.FindHeroSoul:
                    HeroId heroId2 = (HeroId)Convert.ToInt32(gotStuff["sid"]);
                    randomEvent.heroSoul = GameSystem.HeroSouls[heroId2];

                    int newNumber = Convert.ToInt32(gotStuff["newNumber"]);
                    // Computed before the local count changes, because HandleTigerMachineRollEnd
                    // sets the count later; for example, a current count of 3 and newNumber 5
                    // display +2.
                    randomEvent.itemAddCount = newNumber - randomEvent.heroSoul.Count;
                    break;
                case RandomEventType.FindResource:
                    ResourceId resourceId = (ResourceId)Convert.ToInt32(gotStuff["rid"]);
                    int addCount = Convert.ToInt32(gotStuff["getNum"]);

                    Resource resouce = GameSystem.Resources[resourceId];

                    randomEvent.resource = resouce;
                    randomEvent.itemAddCount = addCount;
                    break;
                case RandomEventType.FindDoubleResource:
                    ResourceId resourceId3 = (ResourceId)Convert.ToInt32(gotStuff["rid"]);
                    int addCount3 = Convert.ToInt32(gotStuff["getNum"]);

                    Resource resouce3 = GameSystem.Resources[resourceId3];

                    randomEvent.resource = resouce3;
                    randomEvent.itemAddCount = addCount3;
                    break;
                case RandomEventType.FindRobber:
                    UISystem.Instance.preBattleUI.MeetRobberInRandomEvent();
                    break;
                case RandomEventType.Nothing:
                    break;
                case RandomEventType.CrazyCollect:
                    UISystem.Instance.cityUI.cityContent.CrazyCollectProgress = 100;
                    break;
                case RandomEventType.FinishBuild:
                    UISystem.Instance.buildingUI.MakeSpeedUpFree();
                    break;
                case RandomEventType.ShopDiscount:
                    break;
                case RandomEventType.KillRobber:
                    break;
                case RandomEventType.GetTask:
                    bool taskExist = Convert.ToBoolean(gotStuff["exist"]);
                    Debug.Log("检查任务是否已存在:" + taskExist.ToString());
                    randomEvent.taskExist = taskExist;
                    break;
                case RandomEventType.GetProp:
                    PropId propId = (PropId)Convert.ToInt32(gotStuff["propID"]);
                    int propAddCount = Convert.ToInt32(gotStuff["getNum"]);

                    Prop prop = GameSystem.Props[propId];

                    randomEvent.prop = prop;
                    randomEvent.itemAddCount = propAddCount;
                    break;
                case RandomEventType.SecretShopShow:
                    break;
                default:
                    break;
            }

            randomEventItem.RandomEvent = randomEvent;

            // With the tutorial fix on, a successful stroll pushes the tutorial forward to the
            // random-event step, or to the repeat step once the close step has been reached.
            if (Constant.TUTORIAL_FIX > 0 && TutorialManager.CurrentIndex < TutorialManager.Index_RandomEvent)
                TutorialManager.CurrentIndex = TutorialManager.Index_RandomEvent;
            if (Constant.TUTORIAL_FIX > 0 && TutorialManager.CurrentIndex < TutorialManager.Index_RandomEventAgain && TutorialManager.CurrentIndex >= TutorialManager.Index_CloseRandomEvent)
                TutorialManager.CurrentIndex = TutorialManager.Index_RandomEventAgain;

            // The lock uses the normal-draw interval (argument 1) and is lifted by UnlockPage when
            // the timer runs out.
            SummonLock = true;
            RenewPageLock(1);
            DoNormalSummonAppearingAnimation();
        }
    }

    void DoNormalSummonAppearingAnimation()
    {
        CoroutineTool.DoCoroutine(NormalSummonAppearingAnimationDelay());

        ShowResultBlackMask(resultBlackMaskTweenNormal);
    }

    /// <summary>
    /// Plays the sound and portal effect, waits half a second, then spins the card; when the spin
    /// ends, the gains are applied.
    /// </summary>
    IEnumerator NormalSummonAppearingAnimationDelay()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_card_appearing_1);
        DoPortralFX();
        yield return new WaitForSeconds(.5f);
        normalSummonItemAniamtion.attachedAnimation.Play("xuanzhuan1");
        normalSummonItemAniamtion.OnAnimationFinished = OnNormalSummonAppearingAnimationFinished;
    }

    void OnNormalSummonAppearingAnimationFinished()
    {
        CoroutineTool.DoCoroutine(RandomEventFinishDelay());
    }

    /// <summary>
    /// The short wait follows the spin end; the gains are applied before the event item is shown,
    /// so the player's values are already updated when it appears.
    /// </summary>
    IEnumerator RandomEventFinishDelay()
    {
        yield return new WaitForSeconds(.1f);
        HandleTigerMachineRollEnd();
        HandleTigerMachineClose();
        HideResultBlackMask(resultBlackMaskTweenNormal);
    }

    /// <summary>
    /// Applies the stored event's gains to local state. Resources, hero souls and props are set to
    /// the server's totals, while a found hero either gains a level (state 1) or adds one soul
    /// (state 2).
    /// </summary>
    void HandleTigerMachineRollEnd()
    {
        int evenID = Convert.ToInt32(mRandomEventData["eventID"]);
        JsonObject gotStuff = mRandomEventData["gotStuff"] as JsonObject;

        EventData eventData = DataManager.GetEventData(evenID);

        RandomEventType type = (RandomEventType)eventData.Event;

        Debug.Log("CityUI::HandleTigerMachineRollEnd::"+type.ToString());

        switch (type)
        {
            case RandomEventType.FindHero:
                switch (randomEventItem.RandomEvent.heroState)
                {
                    case 1:
                        int heroLevel = Convert.ToInt32(gotStuff["herolv"]);
                        randomEventItem.RandomEvent.hero.Gain(heroLevel, false);
                        break;
                    case 2:
                        randomEventItem.RandomEvent.hero.HeroSoul.Count++;
                        break;
                    default:
                        break;
                }
                break;
            case RandomEventType.FindResource:
            case RandomEventType.FindDoubleResource:
                ResourceId resourceId2 = (ResourceId)Convert.ToInt32(gotStuff["rid"]);
                int newNum = Convert.ToInt32(gotStuff["newNum"]);
                GameSystem.SetResourceCount(resourceId2, newNum);
                break;
            case RandomEventType.FindHeroSoul:
                HeroId heroId2 = (HeroId)Convert.ToInt32(gotStuff["sid"]);
                int newNumber = Convert.ToInt32(gotStuff["newNumber"]);

                GameSystem.HeroSouls[heroId2].Count = newNumber;
                break;
            case RandomEventType.CrazyCollect:
            case RandomEventType.FinishBuild:   //办完任务 自动升级
            case RandomEventType.ShopDiscount:
            case RandomEventType.KillRobber:
            case RandomEventType.GetTask:
                // Only FinishBuild and KillRobber do anything here; CrazyCollect, ShopDiscount and
                // GetTask fall through with no local change.
                if (type == RandomEventType.FinishBuild)
                {
                    if (UISystem.Instance.buildingUI.InConstructionBuilding != null)
                    { 
                        UISystem.Instance.buildingUI.InConstructionBuilding.UpgradeImmediately();
                    }
                }
                else if (type == RandomEventType.KillRobber)
                {
                    // The guard keeps the robber count from going below zero, and the flag makes
                    // the pre-battle UI rebuild its robber data.
                    if (UISystem.Instance.cityUI.RobberCount > 0)
                    {
                        UISystem.Instance.cityUI.RobberCount--;
                        UISystem.Instance.preBattleUI.RobberDataDirty = true;
                    }
                }
                break;
            case RandomEventType.GetProp:
                PropId propId2 = (PropId)Convert.ToInt32(gotStuff["propID"]);
                int finalPropCount = Convert.ToInt32(gotStuff["newNum"]);

                GameSystem.Props[propId2].PropCount = finalPropCount;
                break;
            case RandomEventType.SecretShopShow:
                // The secret-shop time is optional in the response and updated only when present.
                if (gotStuff.ContainsKey("mysticShopTime"))
                {
                    Player.LastSecretShopShowTime = Convert.ToInt64(gotStuff["mysticShopTime"]);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shows the event result, and with auto stroll on, schedules the next stroll.
    /// </summary>
    void HandleTigerMachineClose()
    {
        randomEventItem.gameObject.SetActive(true);

        if (AutoStrollOn)
        {
            CoroutineTool.DoCoroutine(HandleAutoTigerMachine());
        }
    }

    /// <summary>
    /// After one second, both conditions are checked again, so hiding the page or turning auto
    /// stroll off stops the loop. The re-click checks AP again and turns auto stroll off once AP
    /// runs out.
    /// </summary>
    IEnumerator HandleAutoTigerMachine()
    {
        yield return new WaitForSeconds(1f);
        if (AutoStrollOn && pageGameObject.activeInHierarchy)
        {
            CloseRandomEventOnClick();
            NormalSummonOnClick();
        }
    }

    public void CloseAutoStroll()
    {
        AutoStrollOn = false;
    }

    /// <summary>
    /// Closing the result clears the normal in-progress flag so another stroll can start. It then
    /// plays a fly-to effect that matches the displayed, possibly downgraded, event type.
    /// </summary>
    public void CloseRandomEventOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        randomEventItem.gameObject.SetActive(false);

        mIsNormalSummonning = false;

        switch (randomEventItem.RandomEvent.type)
        {
            case RandomEventType.FindRobber:
                // A found robber is counted here, on close, rather than in
                // HandleTigerMachineRollEnd.
                UISystem.Instance.cityUI.RobberCount++;

                // The attack button animates in only while the robber boss button is hidden; the
                // placeholder shows during the tween when more than one robber exists.
                if (!UISystem.Instance.cityUI.RobberBossButtonVisible)
                {
                    UISystem.Instance.cityUI.AttackRobberButtonVisible = true;
                    UISystem.Instance.cityUI.robberPlaceHolder.SetActive(UISystem.Instance.cityUI.RobberCount > 1);

                    TweenPosition tp = UISystem.Instance.cityUI.attackRobberButton.GetComponentInChildren<TweenPosition>();
                    tp.ResetToBeginning();
                    tp.PlayForward();
                    TweenScale ts = UISystem.Instance.cityUI.attackRobberButton.GetComponentInChildren<TweenScale>();
                    ts.ResetToBeginning();
                    ts.PlayForward();

                    // One-shot handler (the final true) that replaces the placeholder with the "x"
                    // count label once the button tween ends, showing the label only for more than
                    // one robber.
                    EventDelegate.Add(tp.onFinished, () =>
                    {
                        UISystem.Instance.cityUI.robberPlaceHolder.SetActive(false);
                        UISystem.Instance.cityUI.robberNumberLabel.text = string.Format("x{0}", UISystem.Instance.cityUI.RobberCount);
                        UISystem.Instance.cityUI.robberNumberLabel.gameObject.SetActive(UISystem.Instance.cityUI.RobberCount > 1);
                    }, true);
                }
                break;
            case RandomEventType.FindResource:
            case RandomEventType.FindDoubleResource:
                Resource resouce = randomEventItem.RandomEvent.resource;
                if (resouce != null)
                {
                    // Resources of type 1 or 3 fly to the storehouse and all others to the
                    // workshop.
                    if (resouce.ResourceData.ResourceType == 1 || resouce.ResourceData.ResourceType == 3)
                    {
                        UISystem.Instance.mainUI.ResourceFlyToStoreHouse(resouce.Id, UISystem.Instance.cityUI.flyStartTransform);
                    }
                    else
                    {
                        UISystem.Instance.mainUI.ResourceFlyToWorkshop(resouce.Id, UISystem.Instance.cityUI.flyStartTransform);
                    }
                }
                break;
            case RandomEventType.GetProp:
                Prop prop = randomEventItem.RandomEvent.prop;
                UISystem.Instance.mainUI.PropFlyToWorkshop(prop.Id, UISystem.Instance.cityUI.flyStartTransform);
                break;
            case RandomEventType.GetTask:
                if (!randomEventItem.RandomEvent.taskExist)
                {
                    UISystem.Instance.mainUI.TaskFlyToTaskButton(UISystem.Instance.cityUI.flyStartTransform, UISystem.Instance.cityUI.taskIconTransform);
                }
                break;
            case RandomEventType.FindHero:
                // The hero id comes from the event data's ID, not from the "heroid" value in the
                // response.
                HeroId heroId = (HeroId)randomEventItem.RandomEvent.eventData.ID;
                if (randomEventItem.RandomEvent.heroState == 1)
                {
                    UISystem.Instance.mainUI.HeroFlyToHeroButton(heroId, UISystem.Instance.cityUI.flyStartTransform);
                }
                else if (randomEventItem.RandomEvent.heroState == 2)
                {
                    UISystem.Instance.mainUI.HeroSoulFlyToWorkshop(heroId, UISystem.Instance.cityUI.flyStartTransform);
                }
                break;
            case RandomEventType.FindHeroSoul:
                HeroId soulHeroId = (HeroId)randomEventItem.RandomEvent.eventData.ID;
                UISystem.Instance.mainUI.HeroSoulFlyToWorkshop(soulHeroId, UISystem.Instance.cityUI.flyStartTransform);
                break;
            case RandomEventType.SecretShopShow:
                break;
            default:
                break;
        }

        // Gives the city UI and main buttons their input back once the result is dismissed.
        UISystem.Instance.cityUI.randomEventBgCollider.enabled = false;

        UISystem.Instance.mainUI.EnableButtons(true);
        UISystem.Instance.cityUI.disableLayer.SetActive(false);

        if (Constant.TUTORIAL_FIX > 0 && TutorialManager.CurrentIndex == TutorialManager.Index_CloseRandomEvent - 1)
            TutorialManager.CurrentIndex = TutorialManager.Index_CloseRandomEvent;
    }

    void RandomEventItemShowEnd()
    {
        if (Constant.TUTORIAL_FIX > 0 && TutorialManager.CurrentIndex == TutorialManager.Index_ViewTigerMachineRoll - 1)
            TutorialManager.CurrentIndex = TutorialManager.Index_ViewTigerMachineRoll;
    }
    /// <summary>
    /// Checks run in order: diamond balance against the cost, then buys used against the VIP limit;
    /// only when both pass does Player.BuyAP run.
    /// </summary>
    void ConfirmBuyAPResult(bool confirm)
    {
        if (confirm)
        {
            if (Player.BuyAPYuanBaoCost() > GameSystem.Resources[ResourceId.Diamond].ResourceCount)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"), string.Empty, true);
            }
            else if (Player.APBuyTimes >= DataManager.GetVipData(Player.Vip).ApBuyPlus)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("no_ap_buy_count"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"), string.Empty, true);
            }
            else
            {
                Player.BuyAP(null);
            }
        }
    }

    /// <summary>
    /// The draw is free once the free-draw interval has passed, otherwise it costs
    /// DIAMOND_DRAW_COST. Any rewards left from the previous draw are settled before the request
    /// goes out.
    /// </summary>
    public void AdvanceSummonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if(mIsDiamondSummonning)
        {
            return;
        }

        if (CanFreeDraw())
        {
            if (!mIsDiamondSummonning)
            {
                CheckUngainedRewards();
                NetworkManager.AdvanceSummon(true, AdvanceSummonCallback);
            }
        }
        else
        {
            if (Player.YuanBao >= Constant.DIAMOND_DRAW_COST)
            {
                if (!mIsDiamondSummonning)
                {
                    CheckUngainedRewards();
                    NetworkManager.AdvanceSummon(false, AdvanceSummonCallback);
                }
            }
            else
            {
                UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"), string.Empty, true);
            }
        }
    }

    /// <summary>
    /// A response carrying "nowTime" only resets the server clock baseline and shows no card. Any
    /// other OK response records the free-draw time, locks the page and stores the reward for the
    /// reveal.
    /// </summary>
    void AdvanceSummonCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("AdvanceSummonCallback --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            if(data.ContainsKey("nowTime"))
            {
                GameSystem.GameStartServerTime = Convert.ToInt64(data["nowTime"]);
                GameSystem.GameStartLocalTime = DateTime.Now;
            }
            else
            {
                if (data.ContainsKey("lastFreeTime"))
                {
                    Player.LastFreeDrawTime = Convert.ToInt64(data["lastFreeTime"]);
                }

                mIsDiamondSummonning = true;
                SummonLock = true;
                RenewPageLock(0); 

                JsonObject reward = data["reward"] as JsonObject;
                lastAdvanceReward = reward;
                lastAdvanceConstReward = null;

                if (data.ContainsKey("constReward"))
                {
                    JsonObject constReward = data["constReward"] as JsonObject;
                    lastAdvanceConstReward = constReward;
                }

                // "type", "id" and "num" are parallel arrays read by the same index. Each entry
                // resets the single advance item, so it ends up showing the last entry.
                JsonArray typeJA = reward["type"] as JsonArray;
                JsonArray idJA = reward["id"] as JsonArray;
                JsonArray numJA = reward["num"] as JsonArray;
                for (int i = 0; i < typeJA.Count; i++)
                {
                    int type = Convert.ToInt32(typeJA[i]);
                    int id = Convert.ToInt32(idJA[i]);
                    int num = Convert.ToInt32(numJA[i]);

                    advanceSummonItem.Reset((ItemType)type, id, num);
                }

                // The diamond balance is taken from the server rather than reduced locally.
                Player.YuanBao = Convert.ToInt32(data["diamond"]);

                mIsDiamondSummonning = true;

                DoAdvanceSummonAppearingAnimation();
            }
        }
    }

    /// <summary>
    /// Needs DIAMOND_DRAW_6_COST diamonds, and settles any unreceived rewards before requesting.
    /// </summary>
    public void ExtremeSummonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (mIsDiamondSummonning)
        {
            return;
        }

        if (Player.YuanBao >= Constant.DIAMOND_DRAW_6_COST)
        {
            if (!mIsDiamondSummonning)
            {
                CheckUngainedRewards();
                NetworkManager.ExtremeSummon(ExtremeSummonCallback);
            }
        }
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"), string.Empty, true);
        }
    }

    /// <summary>
    /// Stores the six-card reward and deals its entries into the slots in random order, then locks
    /// the page and starts the staggered reveal.
    /// </summary>
    void ExtremeSummonCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("ExtremeSummonCallback --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            JsonObject reward = data["reward"] as JsonObject;
            lastExtremeReward = reward;
            lastExtremeConstReward = null;

            if (data.ContainsKey("constReward"))
            {
                JsonObject constReward = data["constReward"] as JsonObject;
                lastExtremeConstReward = constReward;
            }

            JsonArray typeJA = reward["type"] as JsonArray;
            JsonArray idJA = reward["id"] as JsonArray;
            JsonArray numJA = reward["num"] as JsonArray;


            // Builds the index list 0..Count-1 that the shuffle draws from.
            for (int i = 0; i < typeJA.Count; i++)
            {
                typeArray.Add(i);
            }

            for (int i = 0; i < extremeSummonItemArray.Length; i++)
            { 
                // Each pick is removed from the list, so no reward index fills two slots; the
                // reward must hold at least one entry per slot.
                int index = UnityEngine.Random.Range(0, typeArray.Count - 1);
                int realIndex = typeArray[index];
                typeArray.RemoveAt(index);

                int type = Convert.ToInt32(typeJA[realIndex]);
                int id = Convert.ToInt32(idJA[realIndex]);
                int num = Convert.ToInt32(numJA[realIndex]);

                extremeSummonItemArray[i].Reset((ItemType)type, id, num);
            }

            // Emptied so the next extreme draw starts from a fresh index list.
            typeArray.Clear();

            Player.YuanBao = Convert.ToInt32(data["diamond"]);

            mIsDiamondSummonning = true;


            SummonLock = true;
            RenewPageLock(0);

            DoExtremeSummonAppearingAnimation();
        }
    }

    /// <summary>
    /// Hides the draw tip, starts the delayed spin, darkens the background and shows any
    /// const-reward text, which the callback set just before this call.
    /// </summary>
    void DoAdvanceSummonAppearingAnimation()
    {
        drawCardTipLabel.gameObject.SetActive(false);

        CoroutineTool.DoCoroutine(AdvanceSummonAppearingAnimationDelay());

        ShowResultBlackMask(resultBlackMaskTweenDiamond);
        ShowGainLabel();
    }

    /// <summary>
    /// The half-second wait lets the portal effect play before the card spins; when the spin ends,
    /// the card runs its own appearing animation.
    /// </summary>
    IEnumerator AdvanceSummonAppearingAnimationDelay()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_card_appearing_1);
        DoPortralFX();
        yield return new WaitForSeconds(.5f);
        advanceSummonItemAnimation.attachedAnimation.Play("xuanzhuan");
        advanceSummonItemAnimation.OnAnimationFinished = OnAdvanceSummonAppearingAnimationFinished;
    }

    void OnAdvanceSummonAppearingAnimationFinished()
    {
        advanceSummonItem.DoAppearingAnimation();
    }

    /// <summary>
    /// The portal effect starts at once here, while the advance draw starts it inside its
    /// coroutine.
    /// </summary>
    void DoExtremeSummonAppearingAnimation()
    {
        drawCardTipLabel.gameObject.SetActive(false);

        DoPortralFX();

        CoroutineTool.DoCoroutine(ExtremeSummonAppearingAnimationDelay());

        ShowResultBlackMask(resultBlackMaskTweenDiamond);
        ShowGainLabel();
    }

    /// <summary>
    /// After 0.3 s, each card starts its own numbered clip 0.4 s after the previous one, so the
    /// sixth starts 0.3 + 5 × 0.4 = 2.3 s in. Each clip's end triggers that card's appearing
    /// animation.
    /// </summary>
    IEnumerator ExtremeSummonAppearingAnimationDelay()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_card_appearing_1);
        yield return new WaitForSeconds(0.3f);

        for (int i = 0; i < 6; i++)
        {
            extremeSummonItemAnimation[i].attachedAnimation.Play(string.Format("ani_card_appearing{0}", i));
            extremeSummonItemAnimation[i].OnAnimationFinished = extremeSummonItemArray[i].DoAppearingAnimation;
            yield return new WaitForSeconds(0.4f);
        }
    }

    void OnExtremeSummonAppearingAnimationFinished()
    {

    }

    /// <summary>
    /// Each call restarts the lock timer at the diamond interval, so the page stays locked while
    /// cards keep reporting. Confirm and summon-again appear once the advance card or all six
    /// extreme cards have shown their result; the advance draw is checked first.
    /// </summary>
    public void UpdateConfirmButton()
    {
        RenewPageLock();

        if (lastAdvanceReward != null)
        {
            if (advanceSummonItem.IsResultShowed)
            {
                confirmResultButton.SetActive(true);
                summonAgainButton.SetActive(true);
            }
        }
        else if (lastExtremeReward != null)
        {
            bool isAllResultShowed = true;
            for (int i = 0; i < extremeSummonItemArray.Length; i++)
            {
                if (!extremeSummonItemArray[i].IsResultShowed)
                {
                    isAllResultShowed = false;
                    break;
                }
            }

            if (isAllResultShowed)
            {
                confirmResultButton.SetActive(true);
                summonAgainButton.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Also restarts the lock timer. Open-all stays visible while any extreme card has not shown
    /// its result and hides once all have.
    /// </summary>
    public void UpdateOpenAllButton()
    {
        RenewPageLock();

        if (lastExtremeReward != null)
        {
            bool isAllAppearingAnimationFinished = true;
            for (int i = 0; i < extremeSummonItemArray.Length; i++)
            {
                if (!extremeSummonItemArray[i].IsResultShowed)
                {
                    isAllAppearingAnimationFinished = false;
                    break;
                }
            }

            if(!isAllAppearingAnimationFinished)
            {
                openAllButton.SetActive(true);
            }
            else
            {
                openAllButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// For an extreme draw, the overlay lifts only when every card has finished appearing; for an
    /// advance draw, it lifts on any call.
    /// </summary>
    public void UpdateSummonLock()
    {
        if (lastExtremeReward != null)
        {
            bool isAllAppearingAnimationFinished = true;
            for (int i = 0; i < extremeSummonItemArray.Length; i++)
            {
                if (!extremeSummonItemArray[i].AppearingAnimationFinished)
                {
                    isAllAppearingAnimationFinished = false;
                    break;
                }
            }

            if (isAllAppearingAnimationFinished)
            {
                SummonLock = false;
            }
        }
        if(lastAdvanceReward != null)
        {
            SummonLock = false;
        }
    }

    /// <summary>
    /// Receives the pending rewards (main ones with the flags true, false, true; const ones with
    /// all false), clears them so the page can close, and plays the cards' disappearing animations.
    /// </summary>
    public void ConfirmResultOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        mIsDiamondSummonning = false;

        if (lastExtremeReward != null)
        {
            ItemHelper.ReceiveItems(lastExtremeReward, true, false, true);

            lastExtremeReward = null;
            drawCardTipLabel.gameObject.SetActive(true);
            
            for (int i = 0; i < extremeSummonItemArray.Length; i++)
            {
                extremeSummonItemArray[i].DoDisappearingAnimation();
            }
        }
        // The extreme const reward is received even when no extreme main reward was pending, while
        // the advance const reward is handled only inside the advance branch.
        if (lastExtremeConstReward != null)
        {
            ItemHelper.ReceiveItems(lastExtremeConstReward, false,false,false);

            lastExtremeConstReward = null;
        }

        if (lastAdvanceReward != null)
        {
            ItemHelper.ReceiveItems(lastAdvanceReward, true, false, true);

            lastAdvanceReward = null;
            drawCardTipLabel.gameObject.SetActive(true);
            advanceSummonItem.DoDisappearingAnimation();

            if (lastAdvanceConstReward != null)
            {
                ItemHelper.ReceiveItems(lastAdvanceConstReward, false, false, false);

                lastAdvanceConstReward = null;
            }
        }

        HideResultBlackMask(resultBlackMaskTweenDiamond);

        confirmResultButton.SetActive(false);
        summonAgainButton.SetActive(false);
    }

    /// <summary>
    /// Opens every extreme card at once, passing each card its own RandomTool.Float() value.
    /// </summary>
    public void OpenAllOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (lastExtremeReward != null)
        {
            for (int i = 0; i < extremeSummonItemArray.Length; i++)
            {
                extremeSummonItemArray[i].DoOpeningAniamtion(RandomTool.Float());
            }
        }
    }

    /// <summary>
    /// Confirms the current result, then requests another draw of the same kind.
    /// ConfirmResultOnClick clears both main rewards, and the new reward arrives only in the later
    /// callback, so at most one branch runs.
    /// </summary>
    public void SummonAgainOnClick()
    {
        if (lastAdvanceReward != null)
        {
            ConfirmResultOnClick();
            AdvanceSummonOnClick();
        }
        if (lastExtremeReward != null)
        {
            ConfirmResultOnClick();
            ExtremeSummonOnClick();
        }
    }

    /// <summary>
    /// Remaining time is the last free draw plus the interval minus the server time, in
    /// milliseconds (matching UpdateNextFreeDrawTime); zero or less means free. For example, a last
    /// draw at 1,000,000 with a 600,000 interval is free from server time 1,600,000 on.
    /// </summary>
    public bool CanFreeDraw()
    {
        long deltaServerTime = Player.LastFreeDrawTime + Constant.FREE_DRAW_INTERVAL - GameSystem.GetCurrentServerTimeLong();
        return deltaServerTime <= 0;
    }

    /// <summary>
    /// Removing before adding keeps UpdateNextFreeDrawTime subscribed at most once. Both branches
    /// refresh the label immediately.
    /// </summary>
    void CheckIfNeedUpdateNextFreeDrawTime()
    {
        long deltaServerTime = Player.LastFreeDrawTime + Constant.FREE_DRAW_INTERVAL - GameSystem.GetCurrentServerTimeLong();

        if (deltaServerTime > 0)
        {
            UpdateAction -= UpdateNextFreeDrawTime;
            UpdateAction += UpdateNextFreeDrawTime;
            UpdateNextFreeDrawTime();
        }
        else
        {
            UpdateNextFreeDrawTime();
        }
    }

    /// <summary>
    /// Formats the remaining milliseconds as h:mm:ss; for example, 3,725,000 ms shows 1:02:05, and
    /// hours are not wrapped. Once time is up, it unsubscribes itself and switches the cost display
    /// to the free label.
    /// </summary>
    void UpdateNextFreeDrawTime()
    {
        long deltaServerTime = Player.LastFreeDrawTime + Constant.FREE_DRAW_INTERVAL - GameSystem.GetCurrentServerTimeLong();

        if (deltaServerTime > 0)
        {
            int hour = Convert.ToInt32(deltaServerTime / (60 * 60 * 1000));
            int minute = Convert.ToInt32((deltaServerTime / (60 * 1000)) % 60);
            int second = Convert.ToInt32((deltaServerTime / (1000)) % 60);

            nextFreeDrawTimeLabel.text = LocalizationTool.GetText("next_free_draw_time") + string.Format("{0}:{1:00}:{2:00}", hour, minute, second);

            advanceSummonFreeLabel.gameObject.SetActive(false);
            advanceSummonRequireResource.gameObject.SetActive(true);
        }
        else
        {
            UpdateAction -= UpdateNextFreeDrawTime;

            nextFreeDrawTimeLabel.text = string.Format(LocalizationTool.GetText("free_draw_available"));
            advanceSummonFreeLabel.gameObject.SetActive(true);
            advanceSummonRequireResource.gameObject.SetActive(false);
        }
    }

    void DoFlareAnimation()
    {
        flareAnimation.Play("flare");
    }

    void DoPortralFX()
    {
        portralFX.Play();
    }

    /// <summary>
    /// Restarts the tween from its beginning and plays it forward.
    /// </summary>
    void ShowResultBlackMask(UITweener whichTween)
    {
        whichTween.ResetToBeginning();
        whichTween.PlayForward();
    }

    /// <summary>
    /// Snaps the tween back to its start with no reverse animation.
    /// </summary>
    void HideResultBlackMask(UITweener whichTween)
    {
        whichTween.ResetToBeginning();
    }


    /// <summary>
    /// When both const rewards are set, the extreme text replaces the advance text. The label fades
    /// in over 0.4 s, then the one-shot HideGainLabel handler fades it out; clearing onFinished
    /// first keeps handlers from stacking.
    /// </summary>
    void ShowGainLabel()
    {
        bool needShowGain = false;

        if (lastAdvanceConstReward != null)
        {
            gainLabel.text = string.Format(LocalizationTool.GetText("gain_summon_items_"), ItemHelper.GetRewardText(lastAdvanceConstReward));
            gainLabel.gameObject.SetActive(true);
            needShowGain = true;
        }

        if (lastExtremeConstReward != null)
        {
            gainLabel.text = string.Format(LocalizationTool.GetText("gain_summon_items_"), ItemHelper.GetRewardText(lastExtremeConstReward));
            gainLabel.gameObject.SetActive(true);
            needShowGain = true;
        }

        if (!needShowGain)
            return;

        TweenAlpha ta = gainLabel.GetComponent<TweenAlpha>();
        ta.from = 0f;
        ta.to = 1f;
        ta.delay = 0f;
        ta.duration = 0.4f;
        ta.ResetToBeginning();
        ta.PlayForward();
        ta.onFinished.Clear();

        EventDelegate.Add(ta.onFinished, HideGainLabel, true);
    }

    /// <summary>
    /// Reuses the same tween in reverse: it waits 5 s, then fades out over 1 s, and adds no
    /// handler, so the chain ends here.
    /// </summary>
    void HideGainLabel()
    {
        TweenAlpha ta = gainLabel.GetComponent<TweenAlpha>();
        ta.from = 1f;
        ta.to = 0f;
        ta.delay = 5f;
        ta.duration = 1f;
        ta.ResetToBeginning();
        ta.PlayForward();
    }

    /// <summary>
    /// 0 (the default) selects the diamond-draw interval and any other value the normal-draw
    /// interval.
    /// </summary>
    void RenewPageLock(int normalPage = 0)
    {
        if(normalPage == 0)
        {
            mLockTimer = Constant.DRAW_LOCK_INTERVAL;
        }
        else
        {
            mLockTimer = Constant.NORMAL_DRAW_LOCK_INTERVAL;
        }
    }

    /// <summary>
    /// Runs when the lock timer expires. The in-progress flags clear when no diamond reward is
    /// pending, or when one is pending but neither confirm nor open-all is showing; the overlay
    /// always drops.
    /// </summary>
    void UnlockPage()
    {
        if(lastAdvanceReward == null && lastExtremeReward == null)
        {
            mIsDiamondSummonning = false;
            mIsNormalSummonning = false;
        }
        else
        {
            if(!confirmResultButton.activeSelf && !openAllButton.activeSelf)
            {
                mIsDiamondSummonning = false;
                mIsNormalSummonning = false;
            }
        }

        SummonLock = false;
    }

    /// <summary>
    /// Counts successful strolls; read only by the tutorial gate in NormalSummonOnClick.
    /// </summary>
    int mStrollCountInTutorial = 0;

    /// <summary>
    /// Receives any leftover reward from the previous diamond draw before a new request. Each
    /// receive is wrapped on its own, so a failure is logged and the rest still run, and each field
    /// is cleared whether or not its receive succeeded.
    /// </summary>
    void CheckUngainedRewards()
    {
        if (lastAdvanceReward != null)
        {
            try
            {
                ItemHelper.ReceiveItems(lastAdvanceReward, false, false, false);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }

            lastAdvanceReward = null;
        }

        if (lastAdvanceConstReward != null)
        {
            try
            {
                ItemHelper.ReceiveItems(lastAdvanceConstReward, false, false, false);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }

            lastAdvanceConstReward = null;
        }

        if (lastExtremeReward != null)
        {
            try
            {
                ItemHelper.ReceiveItems(lastExtremeReward, false, false, false);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }

            lastExtremeReward = null;
        }

        if (lastExtremeConstReward != null)
        {
            try
            {
                ItemHelper.ReceiveItems(lastExtremeConstReward, false, false, false);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }

            lastExtremeConstReward = null;
        }
    }

    public void PortralHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_portral"), LocalizationTool.GetText("help_title_portral"));
    }

    /// <summary>
    /// Also callable from the inspector context menu. It shows the normal-draw objects, hides the
    /// diamond ones and sets the title.
    /// </summary>
    [ContextMenu("Toggle To Normal Page")]
    public void TogglePageToNormalDraw()
    {
        for (int i = 0; i < diamondDrawPageObjects.Length; i++)
        {
            diamondDrawPageObjects[i].SetActive(false);
        }
        for (int i = 0; i < normalDrawPageObjects.Length; i++)
        {
            normalDrawPageObjects[i].SetActive(true);
        }

        titleLabel.text = LocalizationTool.GetText("portral_normal_title");
    }

    /// <summary>
    /// Mirror of TogglePageToNormalDraw for diamond mode.
    /// </summary>
    [ContextMenu("Toggle To Diamond Page")]
    public void TogglePageToDiamondDraw()
    {
        for (int i = 0; i < diamondDrawPageObjects.Length; i++)
        {
            diamondDrawPageObjects[i].SetActive(true);
        }
        for (int i = 0; i < normalDrawPageObjects.Length; i++)
        {
            normalDrawPageObjects[i].SetActive(false);
        }

        titleLabel.text = LocalizationTool.GetText("portral_diamond_title");
    }
}
