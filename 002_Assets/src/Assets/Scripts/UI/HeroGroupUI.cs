/*
 * Keeps a fixed number of saved hero group slots, each mapping a soldier id to the hero ids
 * assigned to that soldier's storage, and shows the selected slot as a pooled list of items. Init
 * creates one button and one per-soldier dictionary for each slot, subscribes to soldier unlock
 * events, then asks the server for saved slots, whose reply fills those dictionaries and the
 * button names. Saving snapshots either the invade or the attack-city storages, depending on which
 * entry method opened the page, and local data and the view change only after the server answers
 * with the OK code. Applying a slot turns its ids back into heroes and storages and hands them to
 * HeroDispatch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;

public class HeroGroupUI : BaseUI
{
    public UITable table;
    public UIGrid buttonGrid;
    public UIScrollView scrollView;
    public Transform recycle;
    public InputHeroGroupsNameUI inputHeroGroupsNameUI;
    public UISprite checkSprite;

    /// <summary>
    /// Loaded in Init; they must be set before InitButtonItems or AddHeroGroupItem instantiate
    /// them.
    /// </summary>
    private GameObject mHeroGroupPrefab;
    private GameObject mHeroGroupButtonPrefab;

    /// <summary>
    /// Set only by the two EnterMe methods; it picks whether saving and applying use each soldier's
    /// InvadeSoldierStorage or its AttackCityPreparedSoldierStorage.
    /// </summary>
    private HeroGroupSaveType mCurrentSaveType;

    /// <summary>
    /// Slot selected by SwitchToHeroGroup; save and apply read this slot's dictionary and button
    /// name.
    /// </summary>
    private int mCurrentIndex;
    private bool mHideEmptyHeroGroup;

    // key is soldierId
    private List<Dictionary<int, HeroGroup>> mTotiHeroGroupDatas = new List<Dictionary<int, HeroGroup>>();

    /// <summary>
    /// Values of the selected slot's dictionary, sorted by storageId, in the order items are bound.
    /// </summary>
    private List<HeroGroup> mCurrentHeroGroupList = new List<HeroGroup>();

    /// <summary>
    /// Items showing groups, parented under table; mRecycledItemList holds spare items parented
    /// under the hidden recycle transform, so items are moved between lists rather than destroyed.
    /// </summary>
    private List<HeroGroupItem> mUsedItemList = new List<HeroGroupItem>();
    private List<HeroGroupItem> mRecycledItemList = new List<HeroGroupItem>();

    private List<HeroGroupButtonItem> mButtonItemList = new List<HeroGroupButtonItem>();

    /// <summary>
    /// Makes the first showing of the page select slot 0; later showings keep whatever slot was
    /// last selected.
    /// </summary>
    private bool mFirstOpen = true;

    /// <summary>
    /// Hiding recycle keeps pooled items invisible, since they are reparented under it rather than
    /// deactivated one by one.
    /// </summary>
    void Start()
    {
        UISystem.Instance.heroGroupUI = this;
        pageGameObject.SetActive(false);
        recycle.gameObject.SetActive(false);

        inputHeroGroupsNameUI.pageGameObject.SetActive(false);
    }

    /// <summary>
    /// Order matters: prefabs must load before InitButtonItems, and InitHeroGroupDatas must fill a
    /// dictionary for every slot before the server reply reaches LoadHeroGroupDataCallback, which
    /// indexes mTotiHeroGroupDatas and mButtonItemList by lineid.
    /// </summary>
    public void Init()
    {
        mHeroGroupPrefab = Resources.Load("Prefab/HeroGroupItem") as GameObject;
        mHeroGroupButtonPrefab = Resources.Load("Prefab/HeroGroupButtonItem") as GameObject;
        mHideEmptyHeroGroup = PlayerProfile.LoadHideEmptyHeroGroupState();

        InitButtonItems();
        InitHeroGroupDatas();

        // Only soldiers not yet shown subscribe; OnSoldierUnlock adds their entries to every slot
        // once they unlock.
        foreach (var pair in GameSystem.Soldiers)
        {
            if (!pair.Value.EnableShow)
            {
                pair.Value.Event_Unlock += OnSoldierUnlock;
            }
        }

        LoadHeroGroupData();

        UpdateCheckSprite();
    }

    /// <summary>
    /// After the base call, the first visible showing builds the list for slot 0; hiding never
    /// clears it.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);

        if (visible && mFirstOpen)
        {
            SwitchToHeroGroup(0);

            mFirstOpen = false;
        }
    }

    /// <summary>
    /// The save type is set before the page shows, so later saves and applies use the invade
    /// storages.
    /// </summary>
    public void EnterMeFormInvadePage()
    {
        mCurrentSaveType = HeroGroupSaveType.ForInvade;
        SetPageVisible(true);
    }

    public void EnterMeFromAttackCityPage()
    {
        mCurrentSaveType = HeroGroupSaveType.ForAttackCity;
        SetPageVisible(true);
    }

    /// <summary>
    /// Toggles the filter, stores it in the player profile, updates the checkmark and refilters the
    /// items already shown.
    /// </summary>
    public void ButtonHideEmptyHeroGroupOnClick()
    {
        mHideEmptyHeroGroup = !mHideEmptyHeroGroup;

        PlayerProfile.SaveHideEmptyHeroGroupState(mHideEmptyHeroGroup);

        UpdateCheckSprite();

        HideEmptyHeroGroup(mHideEmptyHeroGroup);
    }

    /// <summary>
    /// An item stays active when its group has at least one hero or the filter is off; with flag
    /// true, a group with zero hero ids is hidden. Reposition closes the gaps left by hidden items.
    /// </summary>
    void HideEmptyHeroGroup(bool flag)
    {
        for (int i = 0; i < mUsedItemList.Count; i++)
        {
            mUsedItemList[i].gameObject.SetActive(mUsedItemList[i].HeroGroup.heroIdList.Count > 0 || !flag);
        }

        table.Reposition();
    }

    void UpdateCheckSprite()
    {
        checkSprite.gameObject.SetActive(mHideEmptyHeroGroup);
    }

    public void ButtonModifyHeroGroupsNameOnClick()
    {
        inputHeroGroupsNameUI.SetPageVisible(true);
    }

    /// <summary>
    /// Builds a full snapshot of the current storages: in invade mode every Unlocked soldier, in
    /// attack-city mode every EnableShow soldier, each as a HeroGroup keyed by the soldier key. The
    /// selected slot keeps its current name.
    /// </summary>
    public void ButtonSaveHeroConfigToCurrentHeroGroups()
    {
        List<HeroGroup> list = new List<HeroGroup>();

        if (mCurrentSaveType == HeroGroupSaveType.ForInvade)
        {
            foreach (var pair in GameSystem.Soldiers)
            {
                if (pair.Value.Unlocked)
                {
                    HeroGroup heroGroup = new HeroGroup();

                    // The soldier key converted to int is the same value used as a dictionary key
                    // in mTotiHeroGroupDatas.
                    heroGroup.storageId = Convert.ToInt32(pair.Key);

                    IList<Hero> heroGroupHeroList = pair.Value.InvadeSoldierStorage.Heros;
                    for (int i = 0; i < heroGroupHeroList.Count; i++)
                    {
                        heroGroup.heroIdList.Add(heroGroupHeroList[i].Id);
                    }

                    list.Add(heroGroup);
                }
            }
        }
        else if (mCurrentSaveType == HeroGroupSaveType.ForAttackCity)
        {
            foreach (var pair in GameSystem.Soldiers)
            {
                if (pair.Value.EnableShow)
                {
                    HeroGroup heroGroup = new HeroGroup();

                    heroGroup.storageId = Convert.ToInt32(pair.Key);

                    IList<Hero> heroGroupHeroList = pair.Value.AttackCityPreparedSoldierStorage.Heros;
                    for (int i = 0; i < heroGroupHeroList.Count; i++)
                    {
                        heroGroup.heroIdList.Add(heroGroupHeroList[i].Id);
                    }

                    list.Add(heroGroup);
                }
            }
        }

        SaveHeroGroupData(mCurrentIndex, mButtonItemList[mCurrentIndex].HeroGroupName, list);
    }

    /// <summary>
    /// A null or empty name is ignored. Otherwise the slot's current groups are resent under the
    /// new name; because the list holds the same HeroGroup objects as the dictionary, the save
    /// callback leaves their id lists untouched.
    /// </summary>
    public void SaveCurrentHeroGroupsName(string newName)
    {
        if (string.IsNullOrEmpty(newName))
        {
            return;
        }

        List<HeroGroup> list = new List<HeroGroup>();
        list.AddRange(mTotiHeroGroupDatas[mCurrentIndex].Values);

        SaveHeroGroupData(mCurrentIndex, newName, list);
    }

    /// <summary>
    /// 将自定义兵团中指定个兵团武将与保存的武将进行调换
    /// </summary>
    /// <param name="pHeroGroupStorage"></param>
    /// <param name="pHeroList"></param>
    public void SaveCurrentSingleHeroGroup(IHeroStorage pHeroGroupStorage, List<Hero> pHeroList)
    {
        // Returns without saving if either argument is null.
        if (pHeroGroupStorage == null || pHeroList == null)
            return;
        List<HeroGroup> list = new List<HeroGroup>();
        if (mCurrentSaveType == HeroGroupSaveType.ForInvade)
        {
            foreach (var pair in GameSystem.Soldiers)
            {
                if (pair.Value.Unlocked)
                {
                    HeroGroup heroGroup = new HeroGroup();
                    heroGroup.storageId = Convert.ToInt32(pair.Key);
                    // The storage whose Id equals pHeroGroupStorage.Id is recorded with
                    // pHeroList's ids instead of its current heroes; every other soldier is
                    // snapshotted as in ButtonSaveHeroConfigToCurrentHeroGroups.
                    if (pHeroGroupStorage.Id != Convert.ToInt32(pair.Key))
                    {
                        IList<Hero> heroGroupHeroList = pair.Value.InvadeSoldierStorage.Heros;
                        for (int i = 0; i < heroGroupHeroList.Count; i++)
                        {
                            heroGroup.heroIdList.Add(heroGroupHeroList[i].Id);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < pHeroList.Count; i++)
                        {
                            heroGroup.heroIdList.Add(pHeroList[i].Id);
                        }
                    }
                    list.Add(heroGroup);
                }
            }
        }
        else if (mCurrentSaveType == HeroGroupSaveType.ForAttackCity)
        {
            foreach (var pair in GameSystem.Soldiers)
            {
                if (pair.Value.EnableShow)
                {
                    HeroGroup heroGroup = new HeroGroup();
                    heroGroup.storageId = Convert.ToInt32(pair.Key);
                    if (pHeroGroupStorage.Id != Convert.ToInt32(pair.Key))
                    {
                        IList<Hero> heroGroupHeroList = pair.Value.AttackCityPreparedSoldierStorage.Heros;
                        for (int i = 0; i < heroGroupHeroList.Count; i++)
                        {
                            heroGroup.heroIdList.Add(heroGroupHeroList[i].Id);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < pHeroList.Count; i++)
                        {
                            heroGroup.heroIdList.Add(pHeroList[i].Id);
                        }
                    }
                    list.Add(heroGroup);
                }
            }
        }
        // Passing false keeps the scroll position when the callback refreshes the list.
        SaveHeroGroupData(mCurrentIndex, mButtonItemList[mCurrentIndex].HeroGroupName, list, false);
    }

    /// <summary>
    /// For each soldier in the selected slot, looks up each hero id in GameSystem.Heros and pairs
    /// the resulting list with that soldier's storage for the current save type.
    /// </summary>
    public void ButtonApplyCurrentHeroGroups()
    {
        Dictionary<IHeroStorage, List<Hero>> dic = new Dictionary<IHeroStorage, List<Hero>>();

        foreach (var pair in mTotiHeroGroupDatas[mCurrentIndex])
        {
            List<Hero> heroList = new List<Hero>();
            for (int i = 0; i < pair.Value.heroIdList.Count; i++)
            {
                heroList.Add(GameSystem.Heros[pair.Value.heroIdList[i]]);
            }

            IHeroStorage storage = null;

            if (mCurrentSaveType == HeroGroupSaveType.ForInvade)
            {
                // The int key is cast back to SoldierId to find the soldier.
                storage = GameSystem.Soldiers[(SoldierId)pair.Key].InvadeSoldierStorage;
            }
            else if (mCurrentSaveType == HeroGroupSaveType.ForAttackCity)
            {
                storage = GameSystem.Soldiers[(SoldierId)pair.Key].AttackCityPreparedSoldierStorage;
            }

            dic.Add(storage, heroList);
        }

        // The outcome arrives asynchronously through OnDispatchGroupFinished.
        HeroDispatch.DispatchGroup(dic, OnDispatchGroupFinished);
    }

    public void ButtonCloseOnClick()
    {
        SetPageVisible(false);
    }

    /// <summary>
    /// Null failure lists count as empty. Any failure shows the failed hero names in a dialog with
    /// a Yes button; otherwise a buttonless success dialog appears. The page closes in both cases.
    /// </summary>
    private void OnDispatchGroupFinished(List<Hero> setFreeFailedHeroList, List<Hero> dispatchFailedHeroList)
    {
        List<Hero> allFailedList = new List<Hero>();
        if (setFreeFailedHeroList != null)
        {
            allFailedList.AddRange(setFreeFailedHeroList);
        }

        if (dispatchFailedHeroList != null)
        {
            allFailedList.AddRange(dispatchFailedHeroList);
        }

        if (allFailedList.Count > 0)
        {
            string nameStr = HeroDispatch.GetHeroNames(allFailedList);

            UISystem.ShowDialog(
                string.Format(LocalizationTool.GetText("dispatch_success_but_hero_failed_"), nameStr), 
                null, 
                ConfirmStyle.Yes, 
                XiaoChanStyle.naughty);

            SetPageVisible(false);
        }
        else
        {
            UISystem.ShowDialog(
                LocalizationTool.GetText("dispatch_success"), 
                null, 
                ConfirmStyle.NoButton, 
                XiaoChanStyle.normal);

            SetPageVisible(false);
        }
    }

    void LoadHeroGroupData()
    {
        NetworkManager.GetHeroGroupData(LoadHeroGroupDataCallback);
    }

    /// <summary>
    /// Expects a "code" field and, on OK, a "list" array of entries each holding "lineid" and a
    /// "data" object. Entries whose lineid is outside 0 to slot count minus one are skipped. Only
    /// data is updated here; the shown items are not rebuilt.
    /// </summary>
    void LoadHeroGroupDataCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.LogWarning(string.Format("LoadHeroGroupDataCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            JsonArray dataList = data["list"] as JsonArray;

            for (int i = 0; i < dataList.Count; i++)
            {
                JsonObject hGData = dataList[i] as JsonObject;
                int lineid = Convert.ToInt32(hGData["lineid"]);
                if (lineid >= 0 && lineid < mTotiHeroGroupDatas.Count)
                {
                    Dictionary<int, HeroGroup> dic = mTotiHeroGroupDatas[lineid];

                    // 兵团名字
                    JsonObject util = hGData["data"] as JsonObject;
                    string heroGroupName = null;
                    // A missing or empty gname falls back to the localized default formatted with
                    // lineid + 1, so lineid 0 shows slot number 1.
                    if (util.ContainsKey("gname"))
                    {
                        heroGroupName = Convert.ToString(util["gname"]);
                        if (string.IsNullOrEmpty(heroGroupName))
                        {
                            heroGroupName = string.Format(LocalizationTool.GetText("default_hero_group_name_"), lineid + 1);
                        }
                    }
                    else
                    {
                        heroGroupName = string.Format(LocalizationTool.GetText("default_hero_group_name_"), lineid + 1);
                    }
                    mButtonItemList[lineid].HeroGroupName = heroGroupName;

                    // 解析兵团单位数据
                    JsonArray group = util["group"] as JsonArray;

                    for (int j = 0; j < group.Count; j++)
                    {
                        JsonObject hgSoldierInfo = group[j] as JsonObject;

                        int sid = Convert.ToInt32(hgSoldierInfo["sid"]);
                        // A sid with no entry yet, such as a soldier not shown when the
                        // dictionaries were built, gets a new HeroGroup.
                        if (!dic.ContainsKey(sid))
                        {
                            HeroGroup newHeroGroup = new HeroGroup();
                            newHeroGroup.storageId = sid;
                            dic.Add(sid, newHeroGroup);
                        }

                        // 这里就是简单赋值覆盖，不用判断 sid 对应的是哪个兵种，服务器肯定是正确的
                        JsonArray hids = hgSoldierInfo["hids"] as JsonArray;
                        // Clearing first makes the server's hids replace the local list rather
                        // than append to it.
                        dic[sid].heroIdList.Clear();
                        for (int k = 0; k < hids.Count; k++)
                        {
                            dic[sid].heroIdList.Add((HeroId)Convert.ToInt32(hids[k]));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// An out-of-range index does nothing. The request body is a "group" array of objects holding
    /// "sid" and "hids", plus "gname". If the server does not answer with the OK code, local data,
    /// names and the view stay unchanged and no dialog appears.
    /// </summary>
    void SaveHeroGroupData(int index, string groupName, List<HeroGroup> newHeroGroupList, bool resetPosition = true)
    {
        if (index >= 0 && index < mTotiHeroGroupDatas.Count)
        {
            JsonObject toSaveData = new JsonObject();

            List<HeroGroup> toBeSaveList = newHeroGroupList;
            JsonArray group = new JsonArray();

            for (int j = 0; j < toBeSaveList.Count; j++)
            {
                JsonObject hgSoldierInfo = new JsonObject();
                hgSoldierInfo["sid"] = toBeSaveList[j].storageId;
                JsonArray hids = new JsonArray();
                for (int idx = 0; idx < toBeSaveList[j].heroIdList.Count; idx++)
                {
                    hids.Add(toBeSaveList[j].heroIdList[idx]);
                }
                hgSoldierInfo["hids"] = hids;

                group.Add(hgSoldierInfo);
            }

            toSaveData["group"] = group;
            toSaveData["gname"] = groupName;

            // The callback captures index, groupName and newHeroGroupList and applies them only
            // after success.
            NetworkManager.SetHeroGroupData(index, toSaveData, (jsonData) =>
            {
                int code222 = Convert.ToInt32(jsonData["code"]);
                Debug.Log(string.Format("SaveHeroGroupDataCallback --------------- with code:{0} data:{1}", code222, jsonData));
                if (NetworkManager.CODE_OK == code222)
                {
                    // 更新到本地存储数据
                    Dictionary<int, HeroGroup> dic = mTotiHeroGroupDatas[index];
                    for (int i = 0; i < newHeroGroupList.Count; i++)
                    {
                        // A new soldier id stores the given object itself; an existing entry that
                        // is a different object has its id list copied in place, so the dictionary
                        // keeps its own HeroGroup instances. Dictionary entries absent from the
                        // list are left as they were.
                        if (!dic.ContainsKey(newHeroGroupList[i].storageId))
                        {
                            dic.Add(newHeroGroupList[i].storageId, newHeroGroupList[i]);
                        }
                        else if (dic[newHeroGroupList[i].storageId] != newHeroGroupList[i])
                        {
                            dic[newHeroGroupList[i].storageId].heroIdList.Clear();
                            dic[newHeroGroupList[i].storageId].heroIdList.AddRange(newHeroGroupList[i].heroIdList);
                        }
                    }

                    // The button name changes only after the server accepted the save, then
                    // SwitchToHeroGroup rebuilds the items from the updated dictionary.
                    mButtonItemList[index].HeroGroupName = groupName;
                    SwitchToHeroGroup(index, resetPosition);

                    UISystem.ShowDialog(
                       LocalizationTool.GetText("save_success"),
                       null,
                       ConfirmStyle.NoButton,
                       XiaoChanStyle.normal);
                }
            });
        }
    }

    /// <summary>
    /// Creates Constant.MAX_HERO_GROUP_COUNT buttons named and indexed by slot, so
    /// mButtonItemList[i] belongs to slot i; all start unpressed until SwitchToHeroGroup presses
    /// one.
    /// </summary>
    void InitButtonItems()
    {
        // init button items which never been destroyed
        for (int i = 0; i < Constant.MAX_HERO_GROUP_COUNT; i++)
        {
            GameObject itemGo = NGUITools.AddChild(buttonGrid.gameObject, mHeroGroupButtonPrefab);
            HeroGroupButtonItem item = itemGo.GetComponent<HeroGroupButtonItem>();
            itemGo.name = i.ToString();
            mButtonItemList.Add(item);

            item.button.Press = false;
            item.Index = i;
        }

        // Asks the grid to lay the new buttons out on its next update.
        buttonGrid.repositionNow = true;
    }

    /// <summary>
    /// Gives each slot its own dictionary holding an empty HeroGroup for every soldier with
    /// EnableShow set, so every slot begins with one entry per shown soldier.
    /// </summary>
    void InitHeroGroupDatas()
    {
        for (int i = 0; i < Constant.MAX_HERO_GROUP_COUNT; i++)
        {
            Dictionary<int, HeroGroup> unitDatas = new Dictionary<int, HeroGroup>();
            foreach (var pair in GameSystem.Soldiers)
            {
                if (!pair.Value.EnableShow)
                {
                    continue;
                }

                // One soldier can not has two hero
                HeroGroup unit = new HeroGroup();
                unit.storageId = Convert.ToInt32(pair.Value.Id);
                unitDatas.Add(Convert.ToInt32(pair.Key), unit);
            }

            mTotiHeroGroupDatas.Add(unitDatas);
        }
    }

    /// <summary>
    /// init heros
    /// </summary>
    /// <param name="index"></param>
    public void SwitchToHeroGroup(int index, bool resetPosition = true)
    {
        // An out-of-range index is ignored and leaves the current selection as it was.
        if (index >= 0 && index < mTotiHeroGroupDatas.Count)
        {
            mCurrentIndex = index;

            mCurrentHeroGroupList.Clear();
            mCurrentHeroGroupList.AddRange(mTotiHeroGroupDatas[index].Values);
            // Ascending by storageId, so ids 3, 1, 2 are shown as 1, 2, 3.
            mCurrentHeroGroupList.Sort(SortByIdInc);

            // lighten other buttons
            if (!mButtonItemList[index].button.Press)
            {
                // Runs only when the chosen button is not already pressed: every button is
                // released, then the chosen one is pressed, keeping exactly one pressed.
                for (int i = 0; i < mButtonItemList.Count; i++)
                {
                    mButtonItemList[i].button.Press = false;
                }

                mButtonItemList[index].button.Press = true;
            }

            RefreshList(mCurrentHeroGroupList, resetPosition);
        }
    }

    /// <summary>
    /// Resizes the used pool to the list size before binding: with 5 items in use and 3 groups,
    /// deltaCount is -2 and two items are recycled; with 3 in use and 5 groups, two are added.
    /// </summary>
    private void RefreshList(List<HeroGroup> whichHeroGroupList, bool resetPosition = true)
    {
        int deltaCount = whichHeroGroupList.Count - mUsedItemList.Count;
        if (deltaCount > 0)
        {
            for (int i = 0; i < deltaCount; i++)
            {
                AddHeroGroupItem();
            }
        }
        else
        {
            for (int i = 0; i < -deltaCount; i++)
            {
                RecycleHeroGroupItem();
            }
        }

        for (int i = 0; i < whichHeroGroupList.Count; i++)
        {
            // Each item is rebound to the group at its position. The name that follows is derived
            // from that position as 1000 - i, so i = 0 gives "1000" and i = 1 gives "0999",
            // whichever pooled object fills the slot.
            mUsedItemList[i].Reset(whichHeroGroupList[i]);
            // 这里做八股文排序文章，因为本尊懒得去写个重排方法
            mUsedItemList[i].gameObject.name = string.Format("{0:0000}", 1000 - i);
        }

        // The filter is reapplied because a reused item may still be hidden from the previously
        // shown group.
        HideEmptyHeroGroup(mHideEmptyHeroGroup);

        table.Reposition();

        // Saving through SaveCurrentSingleHeroGroup passes false here so the scroll view keeps its
        // place.
        if (resetPosition)
        {
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Reuses the most recently recycled item by reparenting it under table, and instantiates the
    /// prefab under table only when the pool is empty.
    /// </summary>
    private void AddHeroGroupItem()
    {
        HeroGroupItem item = null;
        if (mRecycledItemList.Count > 0)
        {
            item = mRecycledItemList[mRecycledItemList.Count - 1];
            item.transform.parent = table.transform;

            mUsedItemList.Add(item);
            mRecycledItemList.RemoveAt(mRecycledItemList.Count - 1);
        }
        else
        {
            GameObject itemClone = NGUITools.AddChild(table.gameObject, mHeroGroupPrefab);
            item = itemClone.GetComponent<HeroGroupItem>();
            mUsedItemList.Add(item);
        }
    }

    /// <summary>
    /// Moves the last used item under the hidden recycle transform; does nothing when no items are
    /// in use.
    /// </summary>
    private void RecycleHeroGroupItem()
    {
        if (mUsedItemList.Count > 0)
        {
            HeroGroupItem item = mUsedItemList[mUsedItemList.Count - 1];
            item.transform.parent = recycle;

            mUsedItemList.RemoveAt(mUsedItemList.Count - 1);
            mRecycledItemList.Add(item);
        }
    }

    /// <summary>
    /// 当士兵解锁时要把 soldier_id 添加到兵团中去
    /// </summary>
    /// <param name="population"></param>
    private void OnSoldierUnlock(Population population)
    {
        // Ignores null and any population that is not a Soldier.
        if (population == null || !(population is Soldier))
        {
            return;
        }

        Soldier soldier = population as Soldier;
        if (soldier.EnableShow)
        {
            for (int i = 0; i < mTotiHeroGroupDatas.Count; i++)
            {
                // Adds an empty entry only to slots lacking this soldier, so groups already loaded
                // from the server are kept. The shown list is not refreshed here.
                if (!mTotiHeroGroupDatas[i].ContainsKey(Convert.ToInt32(soldier.Id)))
                {
                    // One soldier can not has two hero
                    HeroGroup unit = new HeroGroup();
                    unit.storageId = Convert.ToInt32(soldier.Id);
                    mTotiHeroGroupDatas[i].Add(Convert.ToInt32(soldier.Id), unit);
                }
            }
        }
    }

    /// <summary>
    /// Ascending order by storageId, used by SwitchToHeroGroup.
    /// </summary>
    int SortByIdInc(HeroGroup a, HeroGroup b)
    {
        return a.storageId - b.storageId;
    }
}
