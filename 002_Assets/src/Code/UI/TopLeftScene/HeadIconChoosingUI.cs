/*
 * Runs an NGUI panel where the player picks a head icon, a family background or a family
 * background frame. Start registers the instance on UISystem, loads the three item prefabs and
 * fills atlasDict. Init must run after GameSystem is populated: it builds the static id tables,
 * subscribes to worker unlock and hero gain events, and starts three coroutines that fill the
 * grids a few frames later. The three EnterMe methods show the page, switch between the head icon
 * content and the family content, and refresh which family items are active from Player.Family
 * data. The static Translate methods turn numeric ids into sprite names and atlases; several read
 * atlases through UISystem.Instance.headIconChoosingUI, so they need Start to have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using GOLib.Tool;
using SLGSanGuo.DataClass;

/// <summary>
/// 头像选择UI
/// </summary>
public class HeadIconChoosingUI : BaseUI
{
    /// <summary>
    /// 头像选择Content
    /// </summary>
    public GameObject headIconContent = null;

    /// <summary>
    /// 家族背景Content
    /// </summary>
    public GameObject familyIconContent = null;

    /// <summary>
    /// 头像选择Table
    /// </summary>
    public UIGrid headIconGrid = null;

    /// <summary>
    /// 家族背景Table
    /// </summary>
    public UIGrid familyIconGrid = null;

    /// <summary>
    /// 家族背景框Table
    /// </summary>
    public UIGrid familyIconOutlineGrid = null;

    /// <summary>
    /// 头像ScrollView
    /// </summary>
    public UIScrollView headIconScrollView = null;

    /// <summary>
    /// 家族背景ScrollView
    /// </summary>
    public UIScrollView familyIconScrollView = null;

    /// <summary>
    /// 普通Button
    /// </summary>
    public UIButtonStateEx normalButton = null;

    /// <summary>
    /// 武将Button
    /// </summary>
    public UIButtonStateEx herosButton = null;

    /// <summary>
    /// 其它Button
    /// </summary>
    public UIButtonStateEx othersButton = null;

    /// <summary>
    /// main Atlas
    /// </summary>
    public UISprite atlasMain = null;

    /// <summary>
    /// person Atlas
    /// </summary>
    public UISprite atlasPerson = null;

    /// <summary>
    /// 家族背景Content上面的那句话的Label
    /// </summary>
    public UILabel familyContentTitleLabel = null;

    /// <summary>
    /// Label that is shown only in frame mode (EnterMeFromFamilyIconOutlineChoosing) and hidden in
    /// background mode.
    /// </summary>
    public UILabel outlineTipLabel = null;

    /// <summary>
    /// Atlas字典
    /// </summary>
    [HideInInspector] public Dictionary<AtlasType, UIAtlas> atlasDict = new Dictionary<AtlasType, UIAtlas>();

    /// <summary>
    /// 头像的Prefab
    /// </summary>
    GameObject headIconItemPrefab = null;

    /// <summary>
    /// 家族背景的Prefab
    /// </summary>
    GameObject familyIconItemPrefab = null;

    /// <summary>
    /// 家族背景框的Prefab
    /// </summary>
    GameObject familyIconOutlineItemPrefab = null;

    /// <summary>
    /// 普通的头像的列表
    /// </summary>
    List<HeadIconItem> normalIconList = new List<HeadIconItem>();

    /// <summary>
    /// 武将的头像的列表
    /// </summary>
    List<HeadIconItem> herosIconList = new List<HeadIconItem>();

    /// <summary>
    /// 其它的头像的列表
    /// </summary>
    List<HeadIconItem> othersIconList = new List<HeadIconItem>();

    /// <summary>
    /// 家族背景框列表
    /// </summary>
    List<FamilyIconOutlineItem> familyIconOutlineItemList = new List<FamilyIconOutlineItem>();

    /// <summary>
    /// Background items whose ids fall in 80000–89999; UpdateSpecialFamilyIcons turns each on or
    /// off against unlockedSpecialFamilyIconIdDict every time background mode is entered.
    /// </summary>
    List<FamilyIconItem> specialFamilyIconItemList = new List<FamilyIconItem>();

    /// <summary>
    /// 特殊家族背景ID值
    /// </summary>
    Dictionary<int, bool> unlockedSpecialFamilyIconIdDict = new Dictionary<int, bool>();

    /// <summary>
    /// 是否是第一次Active
    /// </summary>
    bool isFirstActive = true;

    /// <summary>
    /// 头像ID范围，插入NPC头像用
    /// </summary>
    static List<int> headiconIdList = null;

    /// <summary>
    /// 家族背景Id范围
    /// </summary>
    static Dictionary<int, bool> familyIconIdDict = new Dictionary<int, bool>();

    /// <summary>
    /// 家族背景框Id范围
    /// </summary>
    static Dictionary<int, bool> familyIconOutlineIdDict = new Dictionary<int, bool>();

    #region Init

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {
        // Registers this instance where the static translate methods look for atlasDict, atlasMain
        // and atlasPerson; until this runs they hit a null reference.
        UISystem.Instance.headIconChoosingUI = this;

        // The page starts hidden; only the EnterMe methods make it visible through SetPageVisible.
        pageGameObject.SetActive(false);
        headIconItemPrefab = Resources.Load("Prefab/HeadIconItem") as GameObject;
        familyIconItemPrefab = Resources.Load("Prefab/FamilyIconItem") as GameObject;
        familyIconOutlineItemPrefab = Resources.Load("Prefab/FamilyIconOutlineItem") as GameObject;
        // Dictionary.Add throws on a duplicate key, so these two entries can be added only once
        // per instance; the login atlas uses the indexer instead.
        atlasDict.Add(AtlasType.main, atlasMain.atlas);
        atlasDict.Add(AtlasType.person, atlasPerson.atlas);
        atlasDict[AtlasType.login] = Resources.Load<UIAtlas>("Atlas/Login/Login");

        headIconGrid.Reposition();
        headIconScrollView.ResetPosition();
    }

    /// <summary>
    /// Only forwards to BaseUI; the override adds no behaviour of its own.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
    }

    /// <summary>
    /// Head icon mode: the family content is hidden and the head icon content is shown.
    /// </summary>
    public void EnterMeFromHeadIconChoosing()
    {
        SetPageVisible(true);

        familyIconContent.SetActive(false);
        headIconContent.SetActive(true);

        // Only the first entry forces the hero tab; later entries keep whatever visibility each
        // list had. Items added later by the unlock and gain handlers are created inactive, so
        // they stay hidden until a tab method calls SetListActive again.
        if (isFirstActive)
        {
            ShowHeroIcon();
            isFirstActive = false;
        }

        headIconGrid.Reposition();
        headIconScrollView.ResetPosition();
    }

    public void EnterMeFromFamilyIconChoosing()
    {
        // Rebuilds the unlocked set from the family data before it is applied to the items;
        // reversing the two calls would apply the previous visit's unlocks.
        RenewAvailableSpecialFamilyIcon();
        UpdateSpecialFamilyIcons();

        SetPageVisible(true);

        familyIconContent.SetActive(true);
        headIconContent.SetActive(false);

        // Both grids share familyIconContent and familyIconScrollView, so exactly one grid is
        // active in each family mode.
        familyIconGrid.gameObject.SetActive(true);
        familyIconOutlineGrid.gameObject.SetActive(false);

        familyIconScrollView.ResetPosition();
        // repositionNow asks the NGUI grid to lay out its children on its next update rather than
        // immediately.
        familyIconGrid.repositionNow = true;

        familyContentTitleLabel.text = LocalizationTool.GetText("choose_family_icon");
        outlineTipLabel.gameObject.SetActive(false);
    }

    public void EnterMeFromFamilyIconOutlineChoosing()
    {
        // Same order as background mode: the rank thresholds are written into
        // familyIconOutlineIdDict first, then each frame item is shown or hidden from it.
        RenewAvailableFamilyIconOutline();
        UpdateAvailableFamilyIconOutline();

        SetPageVisible(true);

        familyIconContent.SetActive(true);
        headIconContent.SetActive(false);

        familyIconGrid.gameObject.SetActive(false);
        familyIconOutlineGrid.gameObject.SetActive(true);

        familyIconScrollView.ResetPosition();
        familyIconOutlineGrid.repositionNow = true;

        familyContentTitleLabel.text = LocalizationTool.GetText("choose_family_icon_outline");
        outlineTipLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        // The id tables must exist before the coroutines below enumerate them, and headiconIdList
        // must exist before the lookup at the end of this method. Because the two family
        // dictionaries are static and filled with Add, a second call would throw on the first
        // duplicate key.
        InitFamilyIconIdDict();
        InitFamilyIconOutlineDict();
        InitHeadiconIdList();

        // Worker解锁事件
        foreach (var item in GameSystem.Workers)
        {
            item.Value.Event_Unlock += WorkerUnlockHandler;
        }

        // 优良以上品级的Hero的获得事件
        foreach (var item in GameSystem.Heros)
        {

            // Only heroes with Quality above 2 are subscribed; the same filter is used when the
            // hero list is first filled and when headiconIdList is built.
            if (item.Value.HeroData.Quality > 2)
            {
                item.Value.Event_Gain += HeroGainedHandler;
            }
        }
        
        // Each coroutine first yields, so none of the items exist yet when Init returns.
        CoroutineTool.DoCoroutine(InitOwnedHeadIcon(), (Action)null);
        CoroutineTool.DoCoroutine(InitFamilyIconItems(), (Action)null);
        CoroutineTool.DoCoroutine(InitFamilyIconOutlineItems(), (Action)null);

        // The result is discarded; the call only runs the hash and modulo lookup once after
        // headiconIdList has been built.
        TranslateNPCNameToHeadiconId("从标");
    }

    #endregion

    #region Functions

    /// <summary>
    /// 显示武将相关的头像
    /// </summary>
    public void ShowHeroIcon()
    {
        // Marks the hero tab pressed, then hides all three tab buttons, so this view offers no tab
        // switching.
        normalButton.Press = false;
        herosButton.Press = true;
        othersButton.Press = false;

        normalButton.gameObject.SetActive(false);
        herosButton.gameObject.SetActive(false);
        othersButton.gameObject.SetActive(false);

        SetListActive(normalIconList, false);
        SetListActive(herosIconList, true);
        SetListActive(othersIconList, false);

        headIconGrid.Reposition();
        headIconScrollView.ResetPosition();
    }

    /// <summary>
    /// 显示普通头像
    /// </summary>
    public void ButtonNormalOnClick()
    {
        // The three tab handlers differ only in which button is pressed and which list is active;
        // each re-lays out the grid and scrolls back to the start so hidden items leave no gaps.
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        normalButton.Press = true;
        othersButton.Press = false;
        herosButton.Press = false;

        SetListActive(normalIconList, true);
        SetListActive(herosIconList, false);
        SetListActive(othersIconList, false);

        headIconGrid.Reposition();
        headIconScrollView.ResetPosition();
    }

    /// <summary>
    /// 显示武将头像
    /// </summary>
    public void ButtonHerosOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        normalButton.Press = false;
        herosButton.Press = true;
        othersButton.Press = false;

        SetListActive(normalIconList, false);
        SetListActive(herosIconList, true);
        SetListActive(othersIconList, false);

        headIconGrid.Reposition();
        headIconScrollView.ResetPosition();
    }

    /// <summary>
    /// 显示其它头像
    /// </summary>
    public void ButtonOthersOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        normalButton.Press = false;
        herosButton.Press = false;
        othersButton.Press = true;

        SetListActive(normalIconList, false);
        SetListActive(herosIconList, false);
        SetListActive(othersIconList, true);

        headIconGrid.Reposition();
        headIconScrollView.ResetPosition();
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public void ButtonCloseOnClick()
    {
        SetPageVisible(false);
    }

    /// <summary>
    /// 头像Prefab实例化
    /// </summary>
    /// <param name="whichList"></param>
    /// <param name="atlas"></param>
    /// <param name="spriteName"></param>
    /// <param name="headIconId"></param>
    /// <param name="objName"></param>
    void AddNewHeadIconItem(List<HeadIconItem> whichList, UIAtlas atlas, string spriteName, int headIconId, string objName = null, float scale = 1.0f)
    {
        // The new item receives only the id; the atlas, sprite and scale arguments are not read in
        // this body. It is parented under headIconGrid, renamed when objName is given, and created
        // inactive, so a caller must activate its list to show it.
        GameObject item = NGUITools.AddChild(headIconGrid.gameObject, headIconItemPrefab);
        HeadIconItem headIconItem = item.GetComponent<HeadIconItem>();
        headIconItem.HeadIconId = headIconId;

        if (objName != null)
        {
            item.name = objName;
        }

        item.SetActive(false);

        whichList.Add(headIconItem);
    }

    /// <summary>
    /// 获得普通头像
    /// </summary>
    /// <param name="whichId"></param>
    void AddNewHeadIconItemForNormal(WorkerId whichId)
    {
        string spriteName;
        UIAtlas atlas;
        float scale;
        int type;

        // Worker ids are offset into the 10000 band, e.g. enum value 5 becomes 10005, which
        // TranslateHeadIconId reads as type 1 (10005 / 10000) and worker 5 (10005 % 10000).
        int headIconId = 10000 + Convert.ToInt32(whichId);
        TranslateHeadIconId(headIconId, out spriteName, out atlas, out scale, out type); ;
        AddNewHeadIconItem(normalIconList, atlas, spriteName, headIconId, headIconId.ToString(), scale);
    }

    /// <summary>
    /// 获得武将头像
    /// </summary>
    /// <param name="whichId"></param>
    void AddNewHeadIconItemForHeros(HeroId whichId)
    {
        string spriteName;
        UIAtlas atlas;
        float scale;
        int type;

        // Hero ids use the 20000 band, e.g. hero 37 becomes 20037, which TranslateHeadIconId reads
        // as type 2.
        int headIconId = 20000 + Convert.ToInt32(whichId);
        TranslateHeadIconId(headIconId, out spriteName, out atlas, out scale, out type);
        AddNewHeadIconItem(herosIconList, atlas, spriteName, headIconId, headIconId.ToString(), scale);
    }

    /// <summary>
    /// 获得其它头像
    /// </summary>
    /// <param name="headIconId"></param>
    void AddNewHeadIconForOthers(int headIconId)
    {
        string spriteName;
        UIAtlas atlas;
        float scale;
        int type;

        // Other icons pass their full id unchanged, so its band (30000 or 40000) picks the branch
        // in TranslateHeadIconId.
        TranslateHeadIconId(headIconId, out spriteName, out atlas, out scale, out type);
        AddNewHeadIconItem(othersIconList, atlas, spriteName, headIconId, headIconId.ToString(), scale);
    }

    void AddNewFamilyIcon(int familyIconId)
    {
        // Only ids present in familyIconIdDict with value false get an item; the resource entries
        // that InitFamilyIconIdDict stores as true are skipped here, and unknown ids do nothing.
        if (familyIconIdDict.ContainsKey(familyIconId) && familyIconIdDict[familyIconId] == false)
        {
            GameObject item = NGUITools.AddChild(familyIconGrid.gameObject, familyIconItemPrefab);
            FamilyIconItem familyIconItem = item.GetComponent<FamilyIconItem>();
            familyIconItem.Reset(familyIconId);

            // The 999999 slot is named "0", other items take their id as name.
            if (familyIconId != 999999)
            {
                item.name = familyIconId.ToString();
            }
            else
            {
                item.name = "0";
            }

            // Ids 80000–89999 are tracked for later unlock filtering and get a leading underscore,
            // e.g. 80003 becomes "_80003".
            if (familyIconId >= 80000 && familyIconId < 90000)
            {
                specialFamilyIconItemList.Add(familyIconItem);
                item.name = "_" + item.name;
            }
        }
    }

    void UpdateSpecialFamilyIcons()
    {
        // An item is active only when its id appears in the unlocked set; with no family or an
        // empty unlock string every special item is hidden.
        for (int i = 0; i < specialFamilyIconItemList.Count; i++)
        {
            if (unlockedSpecialFamilyIconIdDict.ContainsKey(specialFamilyIconItemList[i].FamilyIconId))
            {
                specialFamilyIconItemList[i].gameObject.SetActive(true);
            }
            else
            {
                specialFamilyIconItemList[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    ///添加一个家族背景框的Instance
    /// </summary>
    /// <param name="fanilyIconOutlineId"></param>
    void AddNewFamilyIconOutline(int fanilyIconOutlineId)
    {
        // Every frame id gets an item with no filtering here, and the item stays active until
        // UpdateAvailableFamilyIconOutline hides the locked ones.
        GameObject item = NGUITools.AddChild(familyIconOutlineGrid.gameObject, familyIconOutlineItemPrefab);
        FamilyIconOutlineItem familyIconOutlineItem = item.GetComponent<FamilyIconOutlineItem>();
        familyIconOutlineItem.Reset(fanilyIconOutlineId);
        item.name = fanilyIconOutlineId.ToString();
        familyIconOutlineItemList.Add(familyIconOutlineItem);
    }

    /// <summary>
    /// 获得当前拥有的头像解
    /// </summary>
    /// <returns></returns>
    IEnumerator InitOwnedHeadIcon()
    {
        // Waits one frame before building, then yields again between the worker pass and the hero
        // pass.
        yield return 0;
        // 所有已解锁城市、已解锁NPC的头像
        foreach (var item in GameSystem.Workers)
        {
            if (item.Value.Unlocked)
            {
                AddNewHeadIconItemForNormal(item.Key);
            }
        }
        // Civilian is added even when locked, so it appears once in the normal list either way.
        // The indexer requires GameSystem.Workers to contain Civilian.
        if (!GameSystem.Workers[WorkerId.Civilian].Unlocked)
        {
            AddNewHeadIconItemForNormal(WorkerId.Civilian);
        }

        yield return 0;
        // 所有良以上武将的头像
        foreach (var item in GameSystem.Heros)
        {
            // Same rule as the event subscription in Init: only gained heroes with Quality above
            // 2.
            if (item.Value.Gained && item.Value.HeroData.Quality > 2)
            {
                AddNewHeadIconItemForHeros(item.Key);
            }
        }

        // Fixed entries for the others list: 39001–39006 are drawn as hero portraits, 39900 and
        // 40001 get their own sprite and scale in TranslateHeadIconId.
        AddNewHeadIconForOthers(39001);
        AddNewHeadIconForOthers(39002);
        AddNewHeadIconForOthers(39003);
        AddNewHeadIconForOthers(39004);
        AddNewHeadIconForOthers(39005);
        AddNewHeadIconForOthers(39006);
        AddNewHeadIconForOthers(39900);
        AddNewHeadIconForOthers(40001);
    }

    /// <summary>
    /// 获得所有的家族背景
    /// </summary>
    /// <returns></returns>
    IEnumerator InitFamilyIconItems()
    {
        yield return 0;

        // step reaches 11 after the eleventh item, so items are created in batches of 11 per
        // frame.
        int step = 0;
        foreach (var item in familyIconIdDict)
        {
            AddNewFamilyIcon(item.Key);
            step++;
            if (step > 10)
            {
                step = 0;
                yield return 0;
            }
        }
    }

    /// <summary>
    /// 获得所有的家族背景框
    /// </summary>
    /// <returns></returns>
    IEnumerator InitFamilyIconOutlineItems()
    {
        yield return 0;

        int step = 0;
        foreach (var item in familyIconOutlineIdDict)
        {
            // The counter is checked before each item is added, so the first frame builds 10 items
            // and later frames 11; with the 12 frame ids from InitFamilyIconOutlineDict that is
            // 10, then 2.
            step++;
            if (step > 10)
            {
                step = 0;
                yield return 0;
            }

            AddNewFamilyIconOutline(item.Key);
        }
    }

    /// <summary>
    /// 设置列表是否可见
    /// </summary>
    /// <param name="whichList"></param>
    /// <param name="flag"></param>
    void SetListActive(List<HeadIconItem> whichList, bool flag)
    {
        for (int index = 0; index < whichList.Count; index++)
        {
            whichList[index].gameObject.SetActive(flag);
        }
    }

    /// <summary>
    /// Worker解锁响应函数
    /// </summary>
    /// <param name="whichPopulation"></param>
    void WorkerUnlockHandler(Population whichPopulation)
    {
        // Unlock events from populations that are not a Worker are ignored.
        Worker worker = whichPopulation as Worker;

        if (worker != null)
        {
            AddNewHeadIconItemForNormal(worker.Id);
        }
    }

    /// <summary>
    /// Hero获得后的响应函数
    /// </summary>
    /// <param name="whichHero"></param>
    void HeroGainedHandler(Hero whichHero)
    {
        if (whichHero != null)
        {
            AddNewHeadIconItemForHeros(whichHero.Id);
        }
    }

    /// <summary>
    /// 查询头像数据
    /// </summary>
    /// <param name="familyIconId"></param>
    /// <param name="spriteName"></param>
    public static void TranslateFamilyIconId(int familyIconId, out string spriteName)
    {
        // Fallback sprite for any id that is not in familyIconIdDict or falls outside both ranges,
        // including the 999999 slot.
        spriteName = "resource_2307";

        if (familyIconIdDict.ContainsKey(familyIconId))
        {
            // Ids 1–19999 map to a four-digit resource sprite, e.g. 12210 gives "resource_2210"
            // and 19001 gives "resource_9001".
            if (familyIconId > 0 && familyIconId < 20000)
            {
                spriteName = string.Format("resource_{0:0000}", familyIconId % 10000);
            }
            else if (familyIconId >= 80000 && familyIconId < 90000)
            {
                // The special range uses the offset from 80000, e.g. 80003 gives
                // "family_special_icon_0003".
                spriteName = string.Format("family_special_icon_{0:0000}", familyIconId % 80000);
            }
        }
    }

    public static void TranslateFamilyIconOutlineId(int familyIconOutlineId, out string spriteName)
    {
        // Unknown frame ids fall back to this sprite; known ids are padded to three digits, e.g.
        // 205 gives "flag_205".
        spriteName = "flag_101";

        if (familyIconOutlineIdDict.ContainsKey(familyIconOutlineId))
        {
            spriteName = string.Format("flag_{0:000}", familyIconOutlineId);
        }
    }

    /// <summary>
    /// 查询头像信息
    /// </summary>
    /// <param name="headIconId"></param>
    public static void TranslateHeadIconId(int headIconId, out string spriteName, out UIAtlas atlas, out float scale, out int type)
    {
        // The band is the id divided by 10000, e.g. 20037 gives type 2; the person atlas and scale
        // 1 are the defaults each branch may override.
        spriteName = string.Empty;
        atlas = UISystem.Instance.headIconChoosingUI.atlasDict[AtlasType.person];
        scale = 1.0f;
        type = headIconId / 10000;

        switch (type)
        {
            // 普通头像
            case 1:
                {
                    // Unknown worker ids fall back to the Civilian sprite, which requires Civilian
                    // to be in GameSystem.Workers.
                    WorkerId workerId = (WorkerId)(headIconId % 10000);
                    if (GameSystem.Workers.ContainsKey(workerId))
                    {
                        spriteName = GameSystem.Workers[workerId].SpriteNameText;
                    }
                    else
                    {
                        spriteName = GameSystem.Workers[WorkerId.Civilian].SpriteNameText;
                    }
                    break;
                }

            // 武将头像
            case 2:
                {
                    // Hero portraits report a null atlas and scale 0.57; an id missing from
                    // GameSystem.Heros uses the unknown hero sprite.
                    HeroId heroId = (HeroId)(headIconId % 10000);
                    if (GameSystem.Heros.ContainsKey(heroId))
                    {
                        spriteName = GameSystem.Heros[heroId].SpriteNameText;
                        atlas = null;
                    }
                    else
                    {
                        spriteName = Hero.UnknownHero.SpriteNameText;
                        atlas = null;
                    }
                    scale = 0.57f;
                    break;
                }

            // 商店的头像
            case 3:
                {
                    // The sprite is built first from the four-digit remainder, e.g. 39004 gives
                    // "hero_9004", then the branches below decide whether to keep it.
                    spriteName += "hero_" + string.Format("{0:0000}", (headIconId % 10000));
                    if (headIconId >= 39001 && headIconId <= 39006)
                    {
                        // 39001–39006 are reported as type 2 with the hero portrait scale and null
                        // atlas, so callers treat them like hero icons.
                        type = 2;
                        scale = 0.57f;
                        atlas = null;
                    }
                    else if (headIconId == 39900)
                    {
                        scale = 0.7f;
                    }
                    else
                    {
                        // Any other id in the 30000 band keeps type 3 but shows the Civilian
                        // sprite.
                        spriteName = GameSystem.Workers[WorkerId.Civilian].SpriteNameText;
                    }
                    break;
                }

            // 活动头像
            case 4:
                {
                    if (headIconId == 40001)
                    {
                        // Only 40001 has its own sprite, taken from the main atlas at scale 1.2;
                        // the rest of the 40000 band falls back to Civilian.
                        spriteName = "shop_npc";
                        atlas = UISystem.Instance.headIconChoosingUI.atlasDict[AtlasType.main];
                        scale = 1.2f;
                    }
                    else
                    {
                        spriteName = GameSystem.Workers[WorkerId.Civilian].SpriteNameText;
                    }
                    break;
                }

            // Every id outside 10000–49999 lands here, including ids below 10000 and negative ids,
            // and is reported as a type 1 Civilian icon.
            default:
                {
                    type = 1;
                    spriteName = GameSystem.Workers[WorkerId.Civilian].SpriteNameText;
                    break;
                }
        }
    }

    /// <summary>
    /// 翻译数字到条目Id
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    public static int TranslateNumberToHeadiconId(int number)
    {
        // Wraps any number into the list, e.g. with 40 entries 85 gives index 5. An empty list
        // divides by zero, a list not yet built by Init is null, and a negative number gives a
        // negative remainder in C#, which the list indexer rejects.
        int number1 = number % headiconIdList.Count;
        return headiconIdList[number1];
    }

    /// <summary>
    /// 翻译客栈NPC到条目Id
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static int TranslateNPCNameToHeadiconId(string name)
    {
        // The name is reduced to an integer by Constant.GetStringHashCode and then mapped to a
        // hero head icon id through the modulo lookup.
        return TranslateNumberToHeadiconId(Constant.GetStringHashCode(name));
    }

    /// <summary>
    /// 翻译发布者到头像
    /// </summary>
    /// <param name="pPublisherType"></param>
    /// <param name="pPublisherValue"></param>
    /// <param name="spriteName"></param>
    /// <param name="atlas"></param>
    public static void TranslatePublisherToHeadicon(int pPublisherType, int pPublisherValue, out string spriteName, out UIAtlas atlas)
    {
        // An unknown publisher type or missing data returns an empty sprite name and a null atlas.
        spriteName = string.Empty;
        atlas = null;

        switch (pPublisherType)
        {
            // NPC
            case 1:
                {
                    NPCData npcData = DataManager.GetNPCData(pPublisherValue);
                    if (npcData != null)
                    {
                        spriteName = npcData.Image;
                        // The sprite "ui_component_0033" is looked up in the login atlas loaded in
                        // Start; every other NPC image comes from the main atlas.
                        if (spriteName != "ui_component_0033")
                        {
                            atlas = UISystem.Instance.headIconChoosingUI.atlasMain.atlas;
                        }
                        else
                        {
                            atlas = UISystem.Instance.headIconChoosingUI.atlasDict[AtlasType.login];
                        }
                    }
                    break;
                }

            // 武将
            case 2:
                {
                    HeroData heroData = DataManager.GetHeroData(pPublisherValue);
                    if (heroData != null)
                    {
                        spriteName = heroData.Image;
                        atlas = null;
                    }
                    break;
                }

            // 士兵
            case 3:
                {
                    SoldierData soldierData = DataManager.GetSoldierData(pPublisherValue);
                    if (soldierData != null)
                    {
                        spriteName = soldierData.Image;
                        atlas = UISystem.Instance.headIconChoosingUI.atlasPerson.atlas;
                    }
                    break;
                }

            // 工人
            case 4:
                {
                    WorkerData workerData = DataManager.GetWorkerData(pPublisherValue);
                    if (workerData != null)
                    {
                        spriteName = workerData.Image;
                        atlas = UISystem.Instance.headIconChoosingUI.atlasPerson.atlas;
                    }
                    break;
                }

            // 玩家当前占领的城市的太守
            case 5:
                {
                    // Looks up the city at Player.CityNo, then its Satrap as a hero id; either
                    // lookup returning null leaves the empty result.
                    NPCCityData npcCityData = DataManager.GetNPCCityData(Player.CityNo);
                    if (npcCityData != null)
                    {
                        HeroData heroData = DataManager.GetHeroData(npcCityData.Satrap);
                        if (heroData != null)
                        {
                            spriteName = heroData.Image;
                            atlas = null;
                        }
                    }
                    break;
                }
        }
    }

    void RenewAvailableSpecialFamilyIcon()
    {
        // The set is rebuilt from scratch, so ids removed from the family data disappear on the
        // next entry.
        unlockedSpecialFamilyIconIdDict.Clear();

        if (Player.Family != null && !string.IsNullOrEmpty(Player.Family.UnlockedFamilyIcon))
        {
            // The unlock string is comma separated and empty pieces are skipped, e.g.
            // "80001,,80003," yields 80001 and 80003. A non-numeric piece makes Convert.ToInt32
            // throw, and a repeated id makes Add throw.
            string[] iconIdArray = Player.Family.UnlockedFamilyIcon.Split(new char[] { ',' });

            for (int i = 0; i < iconIdArray.Length; i++)
            {
                if (!string.IsNullOrEmpty(iconIdArray[i]))
                {
                    unlockedSpecialFamilyIconIdDict.Add(Convert.ToInt32(iconIdArray[i]), true);
                }
            }
        }
    }

    void RenewAvailableFamilyIconOutline()
    {
        // A lower HighestRank unlocks more frames, and each threshold is tighter than the last:
        // e.g. rank 7 unlocks 201–204 and locks 205–207, and rank 1 unlocks all seven. Rank 0 or
        // no family locks them all; 101–105 are never changed here.
        if (Player.Family != null && Player.Family.HighestRank > 0)
        {
            if (familyIconOutlineIdDict.ContainsKey(201))
            {
                if (Player.Family.HighestRank < 101)
                {
                    familyIconOutlineIdDict[201] = true;
                }
                else
                {
                    familyIconOutlineIdDict[201] = false;
                }
            }

            if (familyIconOutlineIdDict.ContainsKey(202))
            {
                if (Player.Family.HighestRank < 51)
                {
                    familyIconOutlineIdDict[202] = true;
                }
                else
                {
                    familyIconOutlineIdDict[202] = false;
                }
            }

            if (familyIconOutlineIdDict.ContainsKey(203))
            {
                if (Player.Family.HighestRank < 31)
                {
                    familyIconOutlineIdDict[203] = true;
                }
                else
                {
                    familyIconOutlineIdDict[203] = false;
                }
            }

            if (familyIconOutlineIdDict.ContainsKey(204))
            {
                if (Player.Family.HighestRank < 11)
                {
                    familyIconOutlineIdDict[204] = true;
                }
                else
                {
                    familyIconOutlineIdDict[204] = false;
                }
            }

            if (familyIconOutlineIdDict.ContainsKey(205))
            {
                if (Player.Family.HighestRank < 4)
                {
                    familyIconOutlineIdDict[205] = true;
                }
                else
                {
                    familyIconOutlineIdDict[205] = false;
                }
            }

            if (familyIconOutlineIdDict.ContainsKey(206))
            {
                if (Player.Family.HighestRank < 3)
                {
                    familyIconOutlineIdDict[206] = true;
                }
                else
                {
                    familyIconOutlineIdDict[206] = false;
                }
            }

            if (familyIconOutlineIdDict.ContainsKey(207))
            {
                if (Player.Family.HighestRank < 2)
                {
                    familyIconOutlineIdDict[207] = true;
                }
                else
                {
                    familyIconOutlineIdDict[207] = false;
                }
            }
        }
        else
        {
            if (familyIconOutlineIdDict.ContainsKey(201))
            {
                familyIconOutlineIdDict[201] = false;
            }

            if (familyIconOutlineIdDict.ContainsKey(202))
            {
                familyIconOutlineIdDict[202] = false;
            }

            if (familyIconOutlineIdDict.ContainsKey(203))
            {
                familyIconOutlineIdDict[203] = false;
            }

            if (familyIconOutlineIdDict.ContainsKey(204))
            {
                familyIconOutlineIdDict[204] = false;
            }

            if (familyIconOutlineIdDict.ContainsKey(205))
            {
                familyIconOutlineIdDict[205] = false;
            }

            if (familyIconOutlineIdDict.ContainsKey(206))
            {
                familyIconOutlineIdDict[206] = false;
            }

            if (familyIconOutlineIdDict.ContainsKey(207))
            {
                familyIconOutlineIdDict[207] = false;
            }
        }
    }

    void UpdateAvailableFamilyIconOutline()
    {
        // An item is hidden when its id is absent from the dictionary or flagged false, and shown
        // otherwise.
        for (int i = 0; i < familyIconOutlineItemList.Count; i++)
        {
            if (!familyIconOutlineIdDict.ContainsKey(familyIconOutlineItemList[i].FamilyIconOutlineId) || familyIconOutlineIdDict[familyIconOutlineItemList[i].FamilyIconOutlineId] == false)
            {
                familyIconOutlineItemList[i].gameObject.SetActive(false);
            }
            else
            {
                familyIconOutlineItemList[i].gameObject.SetActive(true);
            }
        }
    }
    #endregion

    #region 静态数据

    /// <summary>
    /// 初始化头像Id范围
    /// </summary>
    static void InitHeadiconIdList()
    {
        // A fresh list is created on each call; the order of GameSystem.Heros sets each id's index
        // and so which id a given number maps to.
        headiconIdList = new List<int>();

        // 武将
        int id;
        foreach (var item in GameSystem.Heros)
        {
            if (item.Value.HeroData.Quality > 2)
            {
                id = 20000 + Convert.ToInt32(item.Key);
                headiconIdList.Add(id);
            }
        }
    }

    /// <summary>
    /// 初始化家族背景ID范围
    /// </summary>
    void InitFamilyIconIdDict()
    {
        //第一格是无，其余为资源
        familyIconIdDict.Add(999999, false);

        // Resources of type 1 or 2 enter the table as true, so TranslateFamilyIconId knows them
        // while AddNewFamilyIcon makes no item for them.
        foreach (var item in GameSystem.Resources)
        {
            if (item.Value.ResourceData.ResourceType == 1 || item.Value.ResourceData.ResourceType == 2)
            {
                familyIconIdDict.Add(10000 + Convert.ToInt32(item.Value.Id), true);
            }
        }

        // Every fixed id below is stored as false, so AddNewFamilyIcon creates an item for each;
        // the 8000x entries are the special range filtered by the unlock string.
        familyIconIdDict.Add(12210, false);
        familyIconIdDict.Add(12310, false);

        familyIconIdDict.Add(19001, false);
        familyIconIdDict.Add(19002, false);
        familyIconIdDict.Add(19003, false);
        familyIconIdDict.Add(19004, false);
        familyIconIdDict.Add(19005, false);
        familyIconIdDict.Add(19006, false);
        familyIconIdDict.Add(19007, false);
        familyIconIdDict.Add(19008, false);
        familyIconIdDict.Add(19012, false);

        familyIconIdDict.Add(19999, false);
        familyIconIdDict.Add(19996, false);

        familyIconIdDict.Add(80001, false);
        familyIconIdDict.Add(80002, false);
        familyIconIdDict.Add(80003, false);
        familyIconIdDict.Add(80004, false);
        familyIconIdDict.Add(80005, false);
        familyIconIdDict.Add(80006, false);
        familyIconIdDict.Add(80007, false);
    }

    /// <summary>
    /// 初始化家族背景框Id范围
    /// </summary>
    void InitFamilyIconOutlineDict()
    {
        // 101–105 are stored as true and stay available; 201–207 start locked until
        // RenewAvailableFamilyIconOutline applies the family rank.
        familyIconOutlineIdDict.Add(101, true);
        familyIconOutlineIdDict.Add(102, true);
        familyIconOutlineIdDict.Add(103, true);
        familyIconOutlineIdDict.Add(104, true);
        familyIconOutlineIdDict.Add(105, true);

        familyIconOutlineIdDict.Add(201, false);
        familyIconOutlineIdDict.Add(202, false);
        familyIconOutlineIdDict.Add(203, false);
        familyIconOutlineIdDict.Add(204, false);
        familyIconOutlineIdDict.Add(205, false);
        familyIconOutlineIdDict.Add(206, false);
        familyIconOutlineIdDict.Add(207, false);
    }

    #endregion
}
