/*
 * Drives the building screen: one scrolling grid of large building cards, a parallel strip of
 * quick-select items, and a bottom panel showing build cost, construction progress, prerequisite
 * text, hero slots and production impact for whichever card is centred. RefreshBuildingList
 * creates both items for each unlocked building and hooks that building's events, so construction
 * start, finish, hero changes and impact changes flow back here and repaint the panel through
 * UpdateAllBottomInfo. Centring a card sets currentBuildingItem, moves its resource-count
 * subscriptions, repaints the panel and keeps the quick strip in step. underConstructionBuilding
 * tracks the one building under construction and drives the speed-up dialogs and the build button
 * pulse. Start must run before Init, because Init builds items from the prefabs that Start loads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GOLib;
using GOLib.Tool;
using SLGSanGuo.DataClass;
using SLGSanGuo.RechargeUtility;

public class BuildingUI : BaseUI
{
    /// <summary>
    /// Cap on buildings under construction at once; UpgradeBuildingOnClick stops counting when it
    /// reaches this value and then offers speed-up instead of a new build.
    /// </summary>
    static public int BUILDING_COUNT_MAX = 1;

    static public BuildingUI instance = null;

    public const int WORKER_COUNT_MAX = 5;
    public const float ARMY_MOVE_SPEED = 150.0f;
    /// <summary>
    /// Static map from building id to its VFX entry, filled in Start; initial capacity 10 grows as
    /// entries are added.
    /// </summary>
    public static Dictionary<BuildingId, BuildingVFX> vfxMatchDict = new Dictionary<BuildingId, BuildingVFX>(10);

    public GameObject topScene;

    public UIGrid buildingGrid;

    public ResourceItem[] requiredResourceItems;

    public GameObject requiredResourceInfo;

    public GameObject buildTimeInfo;

    public GameObject buttom;
    public UIScale buildButtonScale;
    public UILabel buildButtonLabel;

    public GameObject buildSpeedUpContent;
    public UILabel buildSpeedUpPriceLabel;
    public UILabel buildingSpeedUpButtonLabel;
    public UISprite buildSpeedUpPriceSprite;

    public UISlider slider;
    public UILabel leftTimeLabel;

    public UILabel requiredBuildingLabel;


    public UIGrid heroGrid;
    /// <summary>
    /// Slot arrays hold four entries, matching the fixed bound of 4 in UpdateHeroSlot, so a
    /// building's HeroMaxCount must not exceed 4.
    /// </summary>
    public UITexture[] heroImageTexture = new UITexture[4];
    public UISprite[] heroSlotSprite = new UISprite[4];
    public UISprite[] heroSlotLockSprite = new UISprite[4];
    public UILabel productionImpactNumberLabel;
    public UILabel productionImpactLabel;

    public ArrowIndicatorItem arrowIndicatorItem;

    public GameObject effect;
    /// <summary>
    /// Pool of level-up particle instances created in Start and reused by BuildingLevelUpAnimation
    /// instead of spawning new ones.
    /// </summary>
    List<LevelUpVFX> buildingLevelUpVFXList = new List<LevelUpVFX>();

    public UIGrid quickBuildingGrid;

    public GameObject liuguangObject;

    GameObject buildingPrefab;
    GameObject quickBuildingPrefab;

    /// <summary>
    /// Item now centred in buildingGrid; set only by OnCenterBuildingStarted, so it is null until
    /// the first centring.
    /// </summary>
    BuildingItem currentBuildingItem;
    /// <summary>
    /// Building currently being built; set on build start or in Init, cleared on finish, and read
    /// by the speed-up logic.
    /// </summary>
    Building underConstructionBuilding;

    List<BuildingItem> buildingItemList;

    public List<BuildingItem> BuildingItemList { get { return buildingItemList; } }
    public Building InConstructionBuilding { get{ return underConstructionBuilding; } }

    List<QuickBuildingItem> quickBuildingItemList;

    UICenterOnChild buildingCenterOnChild;
    UICenterOnChild quickBuildingCenterOnChild;
    /// <summary>
    /// Last object passed to OnCenterBuildingStarted; repeats are ignored, and
    /// CheckBuildButtonScale reads the centred item from it.
    /// </summary>
    GameObject lastCenteredObject;

    #region buildup animation
    GameObject buildingLevelUpVFX;

    /// <summary>
    /// Index in the VFX pool of the particle most recently started from an idle slot; used to pick
    /// the oldest one when the pool is full.
    /// </summary>
    int lastPlayedVFXId;

    Building buildingForJump;
    bool enableJumpToNeedBuilding;
    /// <summary>
    /// Set when the player confirms speeding up another building; BuildingLevelChanged reads it and
    /// then clears it.
    /// </summary>
    bool enableAutoStartBuild;
    #endregion

    #region worker_anim
    GameObject workerAnimPrefab;
    List<GameObject> workerAnims = new List<GameObject>(5);
    List<Vector3> workerPos = new List<Vector3>(5);
    /// <summary>
    /// True while the worker animations run; Update polls UpdateWorkerPos only while this is set.
    /// </summary>
    bool running;
    #endregion

    void Start()
    {
        // Dictionary.Add throws on a duplicate key, so this block can run only once for the static
        // map.
        vfxMatchDict.Add(BuildingId.House, BuildingVFX.Building_VFX_1001);
        vfxMatchDict.Add(BuildingId.Field, BuildingVFX.Building_VFX_1002);
        vfxMatchDict.Add(BuildingId.Mill, BuildingVFX.Building_VFX_1003);
        vfxMatchDict.Add(BuildingId.MedicalHouse, BuildingVFX.Building_VFX_1006);
        vfxMatchDict.Add(BuildingId.HuntField, BuildingVFX.Building_VFX_1007);
        vfxMatchDict.Add(BuildingId.SteelHouse, BuildingVFX.Building_VFX_1010);
        vfxMatchDict.Add(BuildingId.BuildingId_1011, BuildingVFX.Building_VFX_1011);
        vfxMatchDict.Add(BuildingId.BuildingId_1201, BuildingVFX.Building_VFX_1201);
        vfxMatchDict.Add(BuildingId.BuildingId_1206, BuildingVFX.Building_VFX_1206);
        vfxMatchDict.Add(BuildingId.BuildingId_1208, BuildingVFX.Building_VFX_1208);
        vfxMatchDict.Add(BuildingId.BuildingId_1304, BuildingVFX.Building_VFX_1304);
        vfxMatchDict.Add(BuildingId.BuildingId_1202, BuildingVFX.Building_VFX_1202);
        vfxMatchDict.Add(BuildingId.BuildingId_1207, BuildingVFX.Building_VFX_1207);
        vfxMatchDict.Add(BuildingId.Tower, BuildingVFX.Building_VFX_1209);
        vfxMatchDict.Add(BuildingId.BuildingId_1308, BuildingVFX.Building_VFX_1308);
        vfxMatchDict.Add(BuildingId.BuildingId_1205, BuildingVFX.Building_VFX_1205);
        vfxMatchDict.Add(BuildingId.WoodField, BuildingVFX.Building_VFX_1004);
        vfxMatchDict.Add(BuildingId.PostHouse, BuildingVFX.Building_VFX_1301);
        vfxMatchDict.Add(BuildingId.IronField, BuildingVFX.Building_VFX_1008);
        vfxMatchDict.Add(BuildingId.BuildingId_1305, BuildingVFX.Building_VFX_1305);
        vfxMatchDict.Add(BuildingId.BuildingId_1307, BuildingVFX.Building_VFX_1307);
        vfxMatchDict.Add(BuildingId.TailorHouse, BuildingVFX.Building_VFX_1009);

        buildingPrefab = Resources.Load("Prefab/BuildingItem") as GameObject;
        quickBuildingPrefab = Resources.Load("Prefab/QuickBuildingItem") as GameObject;

        UISystem.Instance.buildingUI = this;
        buildingCenterOnChild = buildingGrid.GetComponent<UICenterOnChild>();
        buildingCenterOnChild.Recenter();

        quickBuildingCenterOnChild = quickBuildingGrid.GetComponent<UICenterOnChild>();
        quickBuildingCenterOnChild.Recenter();
        // Dragging the quick strip turns off its auto-centring so the user's scroll is not snapped
        // back; CenterOnQuickBuildingItem turns it on again.
        quickBuildingCenterOnChild.GetComponentInParent<UIScrollView>().onDragStarted += () =>
        {
            quickBuildingCenterOnChild.enabled = false;
        };

        pageGameObject.SetActive(false);

        // Handlers run in the order added: the panel refresh first, then the arrow update.
        buildingCenterOnChild.onCenter += OnCenterBuildingStarted;
        foreach (ResourceItem item in requiredResourceItems)
        {
            // Custom number type lets UpdateRequiredResource write the cost amount into each item
            // instead of the player's stock.
            item.ResourceNumberType = ResourceNumberType.Custom;
        }

        buildingCenterOnChild.onCenter += UpdateArrowIndicator;

        buildingLevelUpVFX = Resources.Load("FX/fx_hero_level_up") as GameObject;

        // Builds ten inactive particle instances under effect; BuildingLevelUpAnimation's loop
        // bound of 10 depends on this count.
        for (int i = 0; i < 10; i++)
        {
            GameObject tmpParticle = NGUITools.AddChild(effect, buildingLevelUpVFX);
            LevelUpVFX levelUpVFX = tmpParticle.GetComponent<LevelUpVFX>();
            tmpParticle.SetActive(false);
            buildingLevelUpVFXList.Add(levelUpVFX);
        }

        // Clicking the prerequisite label centres the required building, but only while
        // enableJumpToNeedBuilding is set.
        EventDelegate.Add(requiredBuildingLabel.GetComponent<UIEventTrigger>().onClick, JumpToNeedBuilding);
    }

    public void Init()
    {
        // Lists are sized to the total building count, since at most one item per building is ever
        // added.
        buildingItemList = new List<BuildingItem>(GameSystem.Buildings.Count);
        quickBuildingItemList = new List<QuickBuildingItem>(GameSystem.Buildings.Count);


        // A city level change can unlock more buildings, so the list is rebuilt; existing items
        // are kept and only new ones are appended.
        City.Instance.Event_LevelChanged += () => { RefreshBuildingList(); };

        RefreshBuildingList();

        // Resumes the main UI progress bar for a build already in progress; only the first
        // constructing building found is tracked.
        for (int i = 0; i < buildingItemList.Count; i++)
        {
            if (buildingItemList[i].Building.BuildState == BuildState.Constructing)
            {
                underConstructionBuilding = buildingItemList[i].Building;
                UISystem.Instance.mainUI.buildingSliderItem.StartSlider(underConstructionBuilding, (obj) => ((Building)obj).BuildingCompleteRate);
                break;
            }
        }
    }

    /// <summary>
    /// On show, refreshes the whole bottom panel so it reflects changes made while the page was
    /// hidden.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            UISystem.Instance.mainUI.CheckHomeButtonShake();
            UpdateAllBottomInfo();
        }
    }

    /// <summary>
    /// Adds items for buildings that are unlocked and not yet listed; locked ones are skipped and
    /// may appear on a later call.
    /// </summary>
    public void RefreshBuildingList()
    {
        Dictionary<BuildingId, Building> buildingsDictionary = GameSystem.Buildings;

        int newAddBuildingItemCount = 0;
        foreach (Building tmpBuilding in buildingsDictionary.Values)
        {
            if (tmpBuilding.Unlocked)
            {
                // The duplicate check also ensures each building's events are subscribed only
                // once, because subscription happens only for new items.
                if (CheckBuildingExist(tmpBuilding))
                {
                    continue;
                }

                tmpBuilding.Event_BuildStart += OnBuildingBuildStart;
                tmpBuilding.Event_BuildFinish += OnBuildingBuildFinish;
                tmpBuilding.Event_Heros_Changed += UpdateHeroSlot;
                tmpBuilding.Event_ProduceImpact_Changed += UpdateHeroProductionImpactNumber;

                // Besides the handlers above, each building drives the main UI progress bar
                // directly, starting it on build start and stopping it on finish.
                tmpBuilding.Event_BuildStart += (whichBuilding) =>
                {
                    UISystem.Instance.mainUI.buildingSliderItem.StartSlider(whichBuilding, (obj) => ((Building)obj).BuildingCompleteRate );
                };

                tmpBuilding.Event_BuildFinish += (whichBuilding) =>
                {
                    UISystem.Instance.mainUI.buildingSliderItem.StopSlider();
                };

                GameObject buildingItem = NGUITools.AddChild(buildingGrid.gameObject, buildingPrefab);
                // Item names carry the numeric building id, for example BuildingItem_1001 for a
                // building whose id value is 1001.
                buildingItem.name = string.Format("BuildingItem_{0}", (int)tmpBuilding.Id);
                BuildingItem buildingItemScript = buildingItem.GetComponent<BuildingItem>();
                buildingItemScript.Building = tmpBuilding;
                buildingItemList.Add(buildingItemScript);

                // The quick strip gets a matching item for every card, so both lists stay in the
                // same order and length.
                GameObject quickBuildingItem = NGUITools.AddChild(quickBuildingGrid.gameObject, quickBuildingPrefab);
                quickBuildingItem.name = string.Format("QuickBuildingItem_{0}", (int)tmpBuilding.Id);
                QuickBuildingItem quickBuildingItemScript = quickBuildingItem.GetComponent<QuickBuildingItem>();
                quickBuildingItemScript.Building = tmpBuilding;
                quickBuildingItemList.Add(quickBuildingItemScript);

                ++newAddBuildingItemCount;
            }
        }

        // Reposition lays out the newly added children in each grid.
        buildingGrid.Reposition();
        quickBuildingGrid.Reposition();
    }

    /// <summary>
    /// Linear search by reference over the card list; also false for locked buildings, which are
    /// never listed.
    /// </summary>
    public bool CheckBuildingExist(Building building)
    {
        foreach (BuildingItem item in buildingItemList)
        {
            if (item.Building == building)
            {
                return true;
            }
        }
        return false;
    }
    

    /// <summary>
    /// Polled each frame only while visible: ticks the countdown for a constructing centred
    /// building and checks whether the workers are done.
    /// </summary>
    public void Update()
    {
        if (IsVisible)
        {
            if ( currentBuildingItem != null && currentBuildingItem.Building.BuildState == BuildState.Constructing)
            {
                UpdateBuildingSlider();
            }

            if (running)
            {
                UpdateWorkerPos();
            }
        }
    }

    /// <summary>
    /// Main build button: when the construction cap is reached it offers speed-up of the current
    /// build, otherwise it starts building the centred card.
    /// </summary>
    public void UpgradeBuildingOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        int buildingUnderConstructionCount = 0;
        string oneOfTheBuildingIsUnderConstruction = string.Empty;
        // Counting stops at BUILDING_COUNT_MAX; with the cap of 1 the name kept is that of the
        // first constructing building found.
        foreach (Building building in GameSystem.Buildings.Values)
        {
            if (building.BuildState == BuildState.Constructing)
            {
                oneOfTheBuildingIsUnderConstruction = building.NameText;
                ++buildingUnderConstructionCount;

                if (buildingUnderConstructionCount >= BUILDING_COUNT_MAX)
                {
                    break;
                }
            }
        }

        // Both checks are needed: the count comes from the game data, and
        // underConstructionBuilding is the reference needed to speed up.
        if (buildingUnderConstructionCount >= BUILDING_COUNT_MAX && underConstructionBuilding != null)
        {
            if (underConstructionBuilding != currentBuildingItem.Building)        // 当前建筑不是在建设中状态，把进度送到已经建设的建筑上。
            {
                // Cost is derived from the remaining build time; confirming calls
                // ConfirmSpeedUpBuilding, which checks the diamond balance again.
                int diamondCost = Constant.TimeToDiamondCost(underConstructionBuilding.BuildingRemainingTime);
                UISystem.ShowDiamondCostDialog(
                    string.Format(LocalizationTool.GetText("building_limit"), oneOfTheBuildingIsUnderConstruction),
                    null, diamondCost, ConfirmStyle.Yes, ConfirmSpeedUpBuilding,
                    null, LocalizationTool.GetText("speed_up"));
            } 
            else if(underConstructionBuilding.SpeedUpDiamondCost > GameSystem.Resources[ResourceId.Diamond].ResourceCount)    // 当前建筑正在建设，金币不足
            {
                // Centred card is the one being built but the speed-up cost exceeds the diamond
                // count, so the dialog offers a jump to the recharge page.
                UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"),
                                    null, ConfirmStyle.Yes, XiaoChanStyle.naughty,
                                    RechargeUI.JumpToRechargeUI,
                                    null,
                                    LocalizationTool.GetText("jump_to"));
            }
            else
            {
                underConstructionBuilding.UpgradeImmediately();                         // 只升级当前建筑。
            }
        }
        else if (requiredResourceInfo.activeSelf)
        {
            // The button pulse is rechecked only when BuildStart reports success.
            if (currentBuildingItem.Building.BuildStart())
            {
                CheckBuildButtonScale();
            }
        }
    }

    /// <summary>
    /// Returns false only for a built card whose next level needs another building below the
    /// required level; constructing cards and missing level data pass.
    /// </summary>
    public bool CheckRequiredBuildingInfo()
    {
        Building building = currentBuildingItem.Building;
        if (building.BuildState == BuildState.Built && building.BuildingLevelData != null)
        {
            // NeedBuilding of 0 means no prerequisite. Example: NeedBuildingLevel 3 with the
            // needed building at level 2 returns false; at level 3 it returns true.
            if (building.BuildingLevelData.NeedBuilding != 0)
            {
                if (GameSystem.Buildings[(BuildingId)building.BuildingLevelData.NeedBuilding].Level == 0 
                     || GameSystem.Buildings[(BuildingId)building.BuildingLevelData.NeedBuilding].Level < building.BuildingLevelData.NeedBuildingLevel)
                {
                    return false;
                }
            }
        }

        return true;
    }

    # region UpdateInfos


    /// <summary>
    /// Repaints every bottom-panel section from currentBuildingItem; each call handles a null item
    /// on its own.
    /// </summary>
    public void UpdateAllBottomInfo()
    {
        UpdateRequiredResource();
        UpdateBuildingSlider();
        UpdateRequiredBuildingLabel();
        UpdateHeroSlot();
        UpdateButton();
        UpdateHeroProductionImpactNumber();
        UpdateBuildingItemVFX();
    }

    public void UpdateRequiredResource()
    {
        // Cost is hidden with no selection, during construction, with an unmet prerequisite or at
        // max level; hiding it also disables the build path in UpgradeBuildingOnClick.
        if (null == currentBuildingItem || 
            currentBuildingItem.Building.BuildState == BuildState.Constructing || 
            CheckRequiredBuildingInfo() == false || 
            currentBuildingItem.Building.Level >= Constant.MAX_BUILDING_LEVEL)
        {
            requiredResourceInfo.SetActive(false);
            return;
        }
        else
        {
            requiredResourceInfo.SetActive(true);

            BuildingLevelData levelData = currentBuildingItem.Building.BuildingLevelData;
            // Level 0 in the next level data means the building does not exist yet, so the button
            // reads build instead of upgrade.
            if (levelData.Level == 0)
            {
                buildButtonLabel.text = LocalizationTool.GetText("build");
            }
            else
            {
                buildButtonLabel.text =  LocalizationTool.GetText("upgrade");
            }

            // Each consume entry pairs a resource id (d1) with an amount (d2); slots without an
            // entry are hidden and entries beyond the slot count are not shown.
            for (int i = 0; i < requiredResourceItems.Length; i++)
            {
                if (i < levelData.ConsumeResourceList.Count)
                {
                    requiredResourceItems[i].gameObject.SetActive(true);
                    requiredResourceItems[i].Resource = GameSystem.Resources[(ResourceId)levelData.ConsumeResourceList[i].d1]; 
                    requiredResourceItems[i].NumberText = levelData.ConsumeResourceList[i].d2.ToString();
                    // An amount the player cannot afford is drawn in a fixed color built by
                    // Constant.ColorByteToFloat, otherwise in white.
                    if (requiredResourceItems[i].Resource.ResourceCount < levelData.ConsumeResourceList[i].d2)
                    {
                        requiredResourceItems[i].numberLabel.color = Constant.ColorByteToFloat(0xff, 0x2d, 0x00, 0xff);
                    }
                    else
                    {
                        requiredResourceItems[i].numberLabel.color = Color.white;
                    }
                }
                else
                {
                    requiredResourceItems[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void UpdateBuildingSlider()
    {
        if (currentBuildingItem != null && 
            currentBuildingItem.Building.BuildState == BuildState.Constructing && 
            currentBuildingItem.Building.Level < Constant.MAX_BUILDING_LEVEL)
        {
            buildTimeInfo.SetActive(true);
            // A positive cost shows the price with its sprite and moves the label up; zero shows
            // the free text centred without a sprite.
            if (currentBuildingItem.Building.SpeedUpDiamondCost > 0)
            {
                buildSpeedUpPriceLabel.text = currentBuildingItem.Building.SpeedUpDiamondCost.ToString();
                buildingSpeedUpButtonLabel.text = LocalizationTool.GetText("speed_up");
                buildingSpeedUpButtonLabel.gameObject.transform.localPosition = new Vector3(0f, 8.6f, 0);
                buildSpeedUpPriceSprite.gameObject.SetActive(true);
            }
            else
            {
                buildSpeedUpPriceLabel.text = string.Empty;
                buildingSpeedUpButtonLabel.gameObject.transform.localPosition = new Vector3(0f, -0.1f, 0);
                buildingSpeedUpButtonLabel.text = LocalizationTool.GetText("price_free");
                buildSpeedUpPriceSprite.gameObject.SetActive(false);
            }

            // Splits remaining seconds into parts. Example: 3725 gives hours 1, then 125 left,
            // minutes 2, seconds 5, shown as 1:02:05; 125 alone shows 02:05.
            float time = currentBuildingItem.Building.BuildingRemainingTime;
            int hours = (int)time / 3600;
            time -= hours * 3600;
            int minutes = (int)time / 60;
            time -= minutes * 60;
            int seconds = (int)time % 60;
            // Negative remaining time clamps each part to zero, so the label reads 00:00 instead
            // of negative values.
            if (hours < 0)
            {
                hours = 0;
            }
            if (minutes < 0)
            {
                minutes = 0;
            }
            if (seconds < 0)
            {
                seconds = 0;
            }

            leftTimeLabel.text = string.Empty;
            if (hours > 0)
            {
                leftTimeLabel.text += hours + ":";
            }
            leftTimeLabel.text += System.String.Format("{0:00}:{1:00}", minutes, seconds);
            float progress = currentBuildingItem.Building.BuildingCompleteRate;
            // Maps progress 0..1 onto 0.001..1.0, so the bar never sits at exactly zero; progress
            // 0.5 gives 0.5005.
            slider.value = 0.001f + progress * 0.999f;
        }
        else
        {
            buildTimeInfo.SetActive(false);
        }
    }

    /// <summary>
    /// Shows either the unmet prerequisite as a clickable link or the max-level notice; otherwise
    /// the label stays hidden and the jump is disabled.
    /// </summary>
    void UpdateRequiredBuildingLabel()
    {
        requiredBuildingLabel.gameObject.SetActive(false);
        enableJumpToNeedBuilding = false;
        if (null != currentBuildingItem)
        {
            if (currentBuildingItem.Building.BuildState == BuildState.Built)
            {
                if (false == CheckRequiredBuildingInfo())
                {
                    requiredBuildingLabel.gameObject.SetActive(true);
                    Building needBuilding = GameSystem.Buildings[(BuildingId)currentBuildingItem.Building.BuildingLevelData.NeedBuilding];
                    // NGUI inline markup colors the text and underlines the needed building's name
                    // to mark it as the click target.
                    requiredBuildingLabel.text = "[ffffff]" + LocalizationTool.GetText("need") +
                                                currentBuildingItem.Building.BuildingLevelData.NeedBuildingLevel +
                                                LocalizationTool.GetText("level") + "[-]" +
                                                "[d38800][u]" + needBuilding.NameText + "[/u]" + "[-]";
                    enableJumpToNeedBuilding = true;
                }
                else if (currentBuildingItem.Building.Level >= Constant.MAX_BUILDING_LEVEL)
                {
                    requiredBuildingLabel.gameObject.SetActive(true);
                    requiredBuildingLabel.text = string.Format("[622602]{0}[-]", LocalizationTool.GetText("building_reach_max_level"));
                }
            }
            else
            {
                requiredBuildingLabel.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Fills the four hero slots: assigned heroes show their image, remaining open slots up to
    /// HeroMaxCount are empty, and all later slots show a lock.
    /// </summary>
    public void UpdateHeroSlot()
    {
        int i = 0;
        bool informationDisplayed = false;
        if (currentBuildingItem != null && 
            currentBuildingItem.Building != null && 
            currentBuildingItem.Building.Level > 0 &&
            currentBuildingItem.Building.BuildingData.CanDispatchHero > 0)
        {
            // Assumes Heros.Count does not exceed 4; the slot arrays have no more entries.
            for(i = 0; i < currentBuildingItem.Building.Heros.Count; ++i)
            {
                Hero.LoadHeroImageScalable(currentBuildingItem.Building.Heros[i].SpriteNameText, heroImageTexture[i], false);
                heroImageTexture[i].gameObject.SetActive(true);
                heroSlotLockSprite[i].gameObject.SetActive(false);
            }
            for (; i < currentBuildingItem.Building.HeroMaxCount; ++i)
            {
                heroImageTexture[i].gameObject.SetActive(false);
                heroSlotLockSprite[i].gameObject.SetActive(false);

                // highlight the first empty slot
                if (! informationDisplayed)
                {
                    // Only buildings of type 1 move the highlight object onto the first empty
                    // slot; other types leave it hidden.
                    if(currentBuildingItem.Building.BuildingData.Type == 1 )
                    {
                        liuguangObject.transform.position = heroSlotSprite[i].transform.parent.position;
                        informationDisplayed = true;
                    }
                }
            }

        }
        // When the outer condition fails, i stays 0, so the loop below locks all four slots and
        // the highlight is hidden.
        liuguangObject.SetActive(informationDisplayed);
        for (; i < 4; ++i)
        {
            heroImageTexture[i].gameObject.SetActive(false);
            heroSlotLockSprite[i].gameObject.SetActive(true);
        }
        heroGrid.Reposition();
    }

    /// <summary>
    /// With a built card, the button shows only when the prerequisite is met and the level is below
    /// max; a constructing card shows the speed-up content. A null selection leaves the button
    /// unchanged.
    /// </summary>
    public void UpdateButton()
    {
        if (currentBuildingItem != null)
        {
            buildButtonScale.gameObject.SetActive(true);
            if (currentBuildingItem.Building.BuildState == BuildState.Built)
            {
                if (CheckRequiredBuildingInfo() && currentBuildingItem.Building.Level < Constant.MAX_BUILDING_LEVEL)
                {
                    buildButtonLabel.gameObject.SetActive(true);
                    buildSpeedUpContent.SetActive(false);
                }
                else
                {
                    buildButtonScale.gameObject.SetActive(false);
                    buildButtonLabel.gameObject.SetActive(false);
                    buildSpeedUpContent.SetActive(false);
                }
            }
            else
            {
                buildButtonLabel.gameObject.SetActive(false);
                buildSpeedUpContent.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Impact is stored in tenths of a percent: 125 is shown as 12.5%. Only type 1 buildings with
    /// at least one hero slot show it.
    /// </summary>
    public void UpdateHeroProductionImpactNumber()
    {
        int impact = 0;
        if ((currentBuildingItem != null) && 
            (currentBuildingItem.Building != null) &&
            (currentBuildingItem.Building.Level > 0) &&
            (currentBuildingItem.Building.BuildingData.Type == 1) && 
            (currentBuildingItem.Building.HeroMaxCount > 0))
        {
            impact = currentBuildingItem.Building.HeroImpact;
            productionImpactNumberLabel.text = string.Format("{0:0.0}%", impact / 10.0f);
            productionImpactNumberLabel.gameObject.SetActive(true);
            productionImpactLabel.gameObject.SetActive(true);
        }
        else
        {
            productionImpactNumberLabel.gameObject.SetActive(false);
            productionImpactLabel.gameObject.SetActive(false);
        }
    }
    public void UpdateBuildingItemVFX()
    {
        if (currentBuildingItem != null && currentBuildingItem.Building != null)
        {
            currentBuildingItem.PlayVFX();
        }

    }
    #endregion

    /// <summary>
    /// Handler for the building's hero-change event; the hero argument is ignored and the full slot
    /// refresh runs for built cards.
    /// </summary>
    public void UpdateHeroSlot(Hero whichHero)
    {
        if (currentBuildingItem != null && currentBuildingItem.Building != null && currentBuildingItem.Building.Level > 0)
        {
            UpdateHeroSlot();
        }
    }

    /// <summary>
    /// The first child hides the left arrow and the last hides the right; a grid with a single card
    /// hides both.
    /// </summary>
    public void UpdateArrowIndicator(UnityEngine.GameObject currentCenteredObj)
    {
        List<Transform> childList = buildingGrid.GetChildList();
        Transform centeredObjTransform = currentCenteredObj.transform;
        bool hasLeftArrowsT = true;
        bool hasRightArrowsT = true;

        if (centeredObjTransform == childList[0])
        {
            hasLeftArrowsT = false;
        }
        if (centeredObjTransform == childList[childList.Count-1])
        {
            hasRightArrowsT = false;
        }
        arrowIndicatorItem.UpdateArrow(hasLeftArrowsT, hasRightArrowsT);
    }

    /// <summary>
    /// Only sets the label and sprite; the next UpdateBuildingSlider rewrites them from
    /// SpeedUpDiamondCost.
    /// </summary>
    public void MakeSpeedUpFree()
    {
        buildSpeedUpPriceLabel.text = "0";
        buildSpeedUpPriceSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ignores re-centring on the same object, so subscriptions and panel refresh run once per
    /// change of card.
    /// </summary>
    void OnCenterBuildingStarted(GameObject centeredObject)
    {
        if (lastCenteredObject == centeredObject)
        {
            return;
        }
        lastCenteredObject = centeredObject;
        // Unsubscribes the old card's cost resources before switching, so count changes stop
        // refreshing the panel for a card no longer shown.
        if(currentBuildingItem != null)
        {
            BuildingLevelData levelData = currentBuildingItem.Building.BuildingLevelData;

            for(int i = 0; i < levelData.ConsumeResourceList.Count; ++i)
            {
                Resource currentResource = GameSystem.Resources[(ResourceId)levelData.ConsumeResourceList[i].d1];
                currentResource.Event_CountChanged -= OnBuildingRequiredResourceCountChanged;
            }
        }

        currentBuildingItem = centeredObject.GetComponent<BuildingItem>();

        if(currentBuildingItem != null)
        {
            BuildingLevelData levelData = currentBuildingItem.Building.BuildingLevelData;
            for(int i = 0; i < levelData.ConsumeResourceList.Count; ++i)
            {
                Resource currentResource = GameSystem.Resources[(ResourceId)levelData.ConsumeResourceList[i].d1];
                currentResource.Event_CountChanged += OnBuildingRequiredResourceCountChanged;
            }
        }

        // lastCenteredObject is already set above, which CheckBuildButtonScale relies on; the
        // final call assumes the centred object carries a BuildingItem.
        CheckBuildButtonScale();
        UpdateAllBottomInfo();
        CenterOnQuickBuildingItem(currentBuildingItem.Building);
    }

    /// <summary>
    /// Any change in a cost resource may change affordability, so the cost colors and the button
    /// pulse are recomputed.
    /// </summary>
    void OnBuildingRequiredResourceCountChanged(Resource resource)
    {
        UpdateRequiredResource();
        CheckBuildButtonScale();
    }

    QuickBuildingItem GetQuickBuildingItem(Building building)
    {
        foreach(QuickBuildingItem item in quickBuildingItemList)
        {
            if(item.Building == building)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Records the newly started building as the one under construction before repainting, since
    /// the panel reads that field.
    /// </summary>
    void OnBuildingBuildStart(Building building)
    {
        UISystem.Instance.mainUI.CheckHomeButtonShake();
        underConstructionBuilding = building;

        UpdateAllBottomInfo();
    }

    void BuildingLevelChanged(Building building)
    {
        UpdateButton();
        // Applies only after a speed-up the player confirmed while another card was centred: the
        // centred card is then started automatically.
        if(underConstructionBuilding != null && underConstructionBuilding == building && enableAutoStartBuild) // use to deal with the change of building level after speedup from the original building under construction 
        {
            if(underConstructionBuilding != currentBuildingItem.Building)
            {
                currentBuildingItem.Building.BuildStart();
            }
            CheckBuildButtonScale();
        }
        enableAutoStartBuild = false;
    }

    /// <summary>
    /// Returns false when the building has no card, which happens while it is locked;
    /// JumpToNeedBuilding uses this to show a notice.
    /// </summary>
    public bool CenterOnBuildingItem(Building building)
    {
        bool result = false;
        foreach(BuildingItem item in buildingItemList)
        {
            if(item.Building == building)
            {
                buildingCenterOnChild.CenterOn(item.transform);
                result = true;
                break;
            }
        }
        return result;
    }

    public void CenterOnBuildingItem(BuildingItem buildingItem)
    {
        buildingCenterOnChild.CenterOn(buildingItem.transform);
    }

    /// <summary>
    /// Re-enables auto-centring turned off by dragging; the building must have a quick item,
    /// because a null item would fail at CenterOn.
    /// </summary>
    public void CenterOnQuickBuildingItem(Building building)
    {
        quickBuildingCenterOnChild.enabled = true;
        QuickBuildingItem item = GetQuickBuildingItem(building);
        UpdateQuickBuildingItemChoosed(item);
        quickBuildingCenterOnChild.CenterOn(item.transform);
    }

    /// <summary>
    /// Centres the first constructing card in list order and plays the building sound; returns
    /// false when none is building.
    /// </summary>
    public bool CenterOnConstructionBuilding()
    {
        foreach(BuildingItem item in buildingItemList)
        {
            if(item.Building.BuildState == BuildState.Constructing)
            {
                CenterOnBuildingItem(item);
                SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_building);
                return true;
            }
        }
        return false;
    }

    public bool CenterOnFirstBuildableBuilding()
    {
        foreach(BuildingItem item in buildingItemList)
        {
            // Buildable here means not yet built (level below 1) and CheckCanBuild returns true;
            // the first match in list order wins.
            if(item.Building.Level < 1 && item.Building.CheckCanBuild())
            {
                CenterOnBuildingItem(item);
                return true;
            }
        }
        return false;
    }

    public bool CenterOnFirstUpgradableBuilding()
    {
        foreach(BuildingItem item in buildingItemList)
        {
            if(item.Building.CheckBuildRequire(false))
            {
                CenterOnBuildingItem(item);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Opens hero selection for the centred building, but only once it has been built at least
    /// once.
    /// </summary>
    public void HeroSlotOnClock()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (currentBuildingItem != null && currentBuildingItem.Building != null && currentBuildingItem.Building.Level > 0)
        {
            UISystem.Instance.heroChoosingUI.EnterMeWithStorage(currentBuildingItem.Building);
        }
    }
    /// <summary>
    /// Callback of the speed-up dialog; acts only when the player confirmed and the centred card
    /// differs from the building being built.
    /// </summary>
    private void ConfirmSpeedUpBuilding(bool result)
    {
        if (result)
        {
            if(underConstructionBuilding != currentBuildingItem.Building)        // 当前建筑不是在建设中状态，把进度送到已经建设的建筑上。
            {
                // The balance is checked again here because it may have changed while the dialog
                // was open.
                if(underConstructionBuilding.SpeedUpDiamondCost > GameSystem.Resources[ResourceId.Diamond].ResourceCount)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"),
                                        null, ConfirmStyle.Yes, XiaoChanStyle.naughty,
                                        RechargeUI.JumpToRechargeUI,
                                        null,
                                        LocalizationTool.GetText("jump_to"));
                }
                else
                {
                    enableAutoStartBuild = true;
                    underConstructionBuilding.UpgradeImmediately();
                }
            
            }
        }
    }

    /// <summary>
    /// Pulses the main button when its action is possible: affording the speed-up for a
    /// constructing card, or meeting the build requirements otherwise.
    /// </summary>
    void CheckBuildButtonScale()
    {
        BuildingItem item = lastCenteredObject.GetComponent<BuildingItem>();
        if (item.Building.BuildState == BuildState.Constructing)
        {
            // Compares Player.YuanBao with underConstructionBuilding's cost, so that field must be
            // set whenever the centred card is constructing.
            if (Player.YuanBao >= underConstructionBuilding.SpeedUpDiamondCost)
            {
                buildButtonScale.StartScale();
            } 
            else 
            {
                buildButtonScale.StopScale();
            }
        }
        else
        {
            if (item.Building.CheckBuildRequire(false))
            {
                buildButtonScale.StartScale();
            }
            else
            {
                buildButtonScale.StopScale();
            }
        }
    }

    #region WorkerAnims
    /// <summary>
    /// Spawns five workers under topScene at random spots with x from 400 plus
    /// RandomTool.IntRange(0, 150) and y from RandomTool.IntRange(5, 25).
    /// </summary>
    public void InitWorkerAnim()
    {
        workerAnimPrefab = Resources.Load("Animation/Builder/Builder", typeof(GameObject)) as GameObject;
        for (int j = 0; j < 5; j++)
        {
            workerAnims.Add(NGUITools.AddChild(topScene, workerAnimPrefab));
            workerPos.Add(new Vector3(400 + RandomTool.IntRange(0, 150), RandomTool.IntRange(5, 25), 0));
            workerAnims[j].transform.localPosition = workerPos[j];
            workerAnims[j].AddComponent<ActorJumpRun>();
            workerAnims[j].GetComponent<ActorJumpRun>().JumpSpeed = 20.0f;
        }
        // Sorting happens after placement, so WorkerStartRun later moves the workers onto the
        // sorted positions, highest y first.
        workerPos.Sort(SortFunc);
    }

    /// <summary>
    /// Descending by y: a.y 10 and b.y 20 return 10, placing b first. The y values are whole
    /// numbers, so the int cast loses nothing.
    /// </summary>
    public int SortFunc(Vector3 a, Vector3 b)
    {
        return (int)(b.y - a.y);
    }

    /// <summary>
    /// Plays the level-up effect, then clears the construction reference if this building was the
    /// one tracked, so the panel no longer offers speed-up for it.
    /// </summary>
    public void OnBuildingBuildFinish(Building build)
    {
        BuildingLevelUpAnimation(build);

        if(underConstructionBuilding == build)
        {
            underConstructionBuilding = null;
        }
        UpdateAllBottomInfo();
    }

    public void WorkerStartRun()
    {
        running = true;
        
        // Worker i gets sorted position i and RootDepth i times its layer count, so lower workers
        // (smaller y, later index) get larger depths.
        for (int i = 0; i < 5; i++)
        {
            workerAnims[i].transform.localPosition = workerPos[i];
            workerAnims[i].GetComponent<AnimDepth>().RootDepth = i * workerAnims[i].GetComponent<AnimDepth>().AnimLayerCount;
        }
        EnableAnimScript(true);
    }

    /// <summary>
    /// Resets each worker and sets a negative run speed, so enabled workers move toward negative x.
    /// </summary>
    public void EnableAnimScript(bool enable)
    {
        foreach(GameObject anim in workerAnims)
        {
            anim.GetComponent<ActorJumpRun>().Reset();
            anim.GetComponent<ActorJumpRun>().RandomFactor(false);
            anim.GetComponent<ActorJumpRun>().RunSpeed = -150f;
            anim.GetComponent<ActorJumpRun>().enabled = enable;
        }
    }
    public void UpdateWorkerPos()
    {
        if(running)
        {
            bool needStop = true;
            foreach (GameObject anim in workerAnims)
            {
                // Running stops only once every worker has passed x of -450; a single worker still
                // at or right of it keeps them all running.
                if (anim.transform.localPosition.x >= -450f)
                {
                    needStop = false;
                    break;
                }
            }
            
            if(needStop)
            {
                running = false;
                EnableAnimScript(false);
            }
        }
    }
    #endregion

    public void BuildingLevelUpAnimation(Building whichBuilding)
    {
        // find that building
        BuildingItem buildingToEffect = null;
        // Locates the card for the building that levelled up; the result stays null for a building
        // with no card.
        for(int i = 0; i < buildingItemList.Count; ++i)
        {
            if(buildingItemList[i].Building == whichBuilding)
            {
                buildingToEffect = buildingItemList[i];
                break;
            }
        }

        // The particle burst plays only for the card currently centred; other cards play just
        // their own LevelUpAnimation below.
        if(buildingToEffect == currentBuildingItem)
        {
            // find one available particle
            bool isParticleAvailable = false;
            for(int i = 0; i < 10; ++i)
            {
                if(! buildingLevelUpVFXList[i].IsPlay)
                {
                    buildingLevelUpVFXList[i].PlayAnimation();
                    isParticleAvailable = true;
                    lastPlayedVFXId = i;
                    break;
                }
            }

            // if no available particle, play on already having on which is the first started
            if(! isParticleAvailable)
            {
                // With all ten busy, the slot after the last one started from idle is replayed,
                // wrapping 9 to 0: lastPlayedVFXId 3 replays slot 4.
                int firstStartedVFXId = (lastPlayedVFXId >= 9) ? 0 : lastPlayedVFXId + 1;
                buildingLevelUpVFXList[firstStartedVFXId].PlayAnimation();
            }
        }

        // building item play animation
        if(buildingToEffect != null)
        {
            buildingToEffect.LevelUpAnimation();
        }
    }

    void JumpToNeedBuilding()
    {
        if(currentBuildingItem != null && enableJumpToNeedBuilding == true)
        {
            // Gated by enableJumpToNeedBuilding, which is set only while the prerequisite link is
            // shown, so NeedBuilding is non-zero here.
            Building needBuilding = GameSystem.Buildings[(BuildingId)currentBuildingItem.Building.BuildingLevelData.NeedBuilding];
            bool success = CenterOnBuildingItem(needBuilding);
            if(! success)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("building_dependent_building_unlock"),
                                    string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
            }
        }
    }

    /// <summary>
    /// Marks the clicked quick item, then centres the main grid on the same building, which raises
    /// onCenter and repaints the panel.
    /// </summary>
    public void QuickBuildingItemOnClick(QuickBuildingItem clickedItem)
    {
        UpdateQuickBuildingItemChoosed(clickedItem);
        CenterOnBuildingItem(clickedItem.Building);
    }

    void UpdateQuickBuildingItemChoosed(QuickBuildingItem targetItem)
    {
        foreach(QuickBuildingItem item in quickBuildingItemList)
        {
            // Exactly one item is marked when the target is in the list; a null target clears all
            // marks.
            item.IsChoosed = (item == targetItem);
        }
    }
}
