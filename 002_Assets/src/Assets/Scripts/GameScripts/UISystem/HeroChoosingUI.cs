/*
 * Runs the hero picker that assigns heroes to a storage such as a soldier troop, building,
 * attack-city troop, training slot or family team. Init builds one view-model per gained hero and
 * files it under quality buckets. EnterMeWithStorage or AutoChooseHeroForStorage sets
 * IHeroStorage, which reloads the selection from that storage's heroes, and then sorts and shows a
 * bucket through a small pool of recycled rows in a wrap content. Toggling rows edits the
 * selection and the save dialog. Confirming first frees heroes whose state blocks dispatch, then
 * sends a network request by storage type, and the reply callbacks write the result back into game
 * state.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class HeroChoosingUI : BaseUI
{
    /// <summary>
    /// Size of the row pool: at most this many HeroChoosingItem views exist at once, and the wrap
    /// content reuses them while scrolling.
    /// </summary>
    public const int Max_Item_Count = 8;
    public List<SelectedHeroItem> selectedHeroItemList = new List<SelectedHeroItem>();
    /// <summary>
    /// Pool of rows parked under the recycle transform; AddItem takes from the end of this list
    /// before it instantiates a new prefab.
    /// </summary>
    [HideInInspector]
    public List<HeroChoosingItem> recycledHeroChoosingItems = new List<HeroChoosingItem>();
    /// <summary>
    /// Rows currently parented to the table; RecycleItem moves them out from the front of this
    /// list.
    /// </summary>
    [HideInInspector]
    public List<HeroChoosingItem> usedHeroChoosingItems = new List<HeroChoosingItem>();
    /// <summary>
    /// The list the wrap content is showing now; InitializeItem reads rows from it, so it must be
    /// assigned before scrolling calls back.
    /// </summary>
    public List<HeroChoosingIntermediate> currentHeroChoosingIntermediateList;
    /// <summary>
    /// Every gained hero has one entry here; the four lists below hold the same objects split by
    /// HeroData.Quality.
    /// </summary>
    public List<HeroChoosingIntermediate> allHeroChoosingIntermediateList = new List<HeroChoosingIntermediate>();
    /// <summary>
    /// Quality 4 goes here, 3 to a_, 2 to b_ and 1 to c_; any other quality appears only in the
    /// full list.
    /// </summary>
    public List<HeroChoosingIntermediate> s_HeroChoosingIntermediateList = new List<HeroChoosingIntermediate>();
    public List<HeroChoosingIntermediate> a_HeroChoosingIntermediateList = new List<HeroChoosingIntermediate>();
    public List<HeroChoosingIntermediate> b_HeroChoosingIntermediateList = new List<HeroChoosingIntermediate>();
    public List<HeroChoosingIntermediate> c_HeroChoosingIntermediateList = new List<HeroChoosingIntermediate>();
    /// <summary>
    /// Working selection in the order heroes were picked; it may differ from the storage's heroes
    /// until a dispatch succeeds.
    /// </summary>
    public List<HeroChoosingIntermediate> selectedHeroChoosingIntermediates = new List<HeroChoosingIntermediate>();
    /// <summary>
    /// Raised by the IHeroStorage setter on each assignment; Init subscribes
    /// RenewSelectedHeroChoosingItems here.
    /// </summary>
    public Action<IHeroStorage> Event_IHeroStorage_Changed;
    public UITable table;
    public UIScrollView scrollview;
    public UIPanel panel;
    /// <summary>
    /// Parent for idle pooled rows, so they leave the table and are not laid out.
    /// </summary>
    public Transform recycle;
    public UIButtonStateEx showAllHeroButton;
    public UIButtonStateEx showS_HeroButton;
    public UIButtonStateEx showA_HeroButton;
    public UIButtonStateEx showB_HeroButton;
    public UIButtonStateEx showC_HeroButton;
    public UILabel selectedHerosLabel;
    public GameObject selectedHerosObject;
    GameObject heroChoosingItemPrefab;
    /// <summary>
    /// Uses non-positive real indices: 0 is the first list entry, and minIndex is minus (count -
    /// 1).
    /// </summary>
    public UIWrapContent wrapContent;
    IHeroStorage iHeroStorage;
    public UISprite tstPrite;
    /// <summary>
    /// Copy of the storage's heroes taken when the page opens.
    /// </summary>
    List<Hero> oldStoredHeros = new List<Hero>();
    //需要强制设置成空间状态
    private HeroFreeStateSetter mHeroFreeStateSetter = new HeroFreeStateSetter();
    /// <summary>
    /// Heroes whose current state must be cleared before a dispatch request is sent;
    /// ConfirmDispatchSelectedHeros and SelectHeroForFamilyTeam refill it, and ReadyToDispatch
    /// reads it.
    /// </summary>
    private List<Hero> mNeedSpecialDispatchHeros = new List<Hero>();
    //当前 被请求拉入家族相关队列的hero
    Hero heroWaitForJoinFamilyTeam = null;

    /// <summary>
    /// Builds a new list on each read, in selection order, so callers may keep or change it without
    /// touching the selection.
    /// </summary>
    public List<Hero> SelectedHeros
    {
        get
        {
            List<Hero> retList = new List<Hero>();
            foreach (var intermediate in selectedHeroChoosingIntermediates)
            {
                retList.Add(intermediate.Hero);
            }
            return retList;
        }
    }

    /// <summary>
    /// Assigning always raises the change event, even for the same storage, so the selection is
    /// rebuilt from that storage each time.
    /// </summary>
    public IHeroStorage IHeroStorage
    {
        get { return iHeroStorage; }
        set
        {
            iHeroStorage = value;
            if (Event_IHeroStorage_Changed != null)
            {
                Event_IHeroStorage_Changed(iHeroStorage);

            }
        }
    }

    /// <summary>
    /// A hero parked here joins the family team once the next soldier or building dispatch reply
    /// succeeds; both callbacks then reset it to null.
    /// </summary>
    public Hero HeroWaitForJoinFamilyTeam
    {
        get { return heroWaitForJoinFamilyTeam; }
        set { heroWaitForJoinFamilyTeam = value; }
    }


    // Use this for initialization
    void Start()
    {
        // Registers itself with UISystem and starts hidden.
        UISystem.Instance.heroChoosingUI = this;
        pageGameObject.SetActive(false);
    }

    /// <summary>
    /// Forwards to the base implementation unchanged.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount=0, int changeVisibleCount=0)
    {
        base.SetPageVisible(visible,popStackCount,changeVisibleCount);
    }
    /// <summary>
    /// Must run before any storage is assigned, because it wires the storage-changed handler and
    /// the wrap content callback.
    /// </summary>
    public void Init()
    {
        heroChoosingItemPrefab = Resources.Load("Prefab/HeroChoosingItem") as GameObject;
        for (int i = 0; i < Max_Item_Count; i++)
        {
            AddItem();
        }
        // Every hero gets the gain handler, including ones not yet gained, so a later gain adds it
        // through AddLastGainedHeroToTable; gained heroes are added now.
        foreach (var keyValuePair in GameSystem.Heros)
        {
            keyValuePair.Value.Event_Gain += AddLastGainedHeroToTable;
            if (!keyValuePair.Value.Gained)
            {
                continue;
            }
            AddHeroToTable(keyValuePair.Value);
        }
        // Turning table sorting off keeps the rows in the order the wrap content gives them.
        table.sorting = UITable.Sorting.None;
        table.Reposition();

        // From here on, setting IHeroStorage resets the selection to the storage's own heroes.
        Event_IHeroStorage_Changed += RenewSelectedHeroChoosingItems;
        // Example: 20 heroes give minIndex -19 and maxIndex 0, so real indices run 0 to -19 and
        // map to list entries 0 to 19.
        wrapContent.minIndex = -(allHeroChoosingIntermediateList.Count - 1);
        wrapContent.maxIndex = 0;
        //添加回调
        wrapContent.onInitializeItem += InitializeItem;
        // Lays the pooled rows out once, so they are filled through InitializeItem with the first
        // entries.
        wrapContent.SortBasedOnScrollMovement();
    }

    /// <summary>
    /// Sorts the chosen bucket with the comparer that matches the storage type, then resizes the
    /// row pool and resets the scroll. With processDataOnly it stops after sorting, as
    /// AutoChooseHeroForStorage needs. Other storage types keep their list order. The comparers
    /// read IsSelected and IHeroStorage, so the storage and selection must be set first.
    /// </summary>
    void RefreshHeroList(List<HeroChoosingIntermediate> whichList,bool processDataOnly =false)
    {
        currentHeroChoosingIntermediateList = whichList;
        if (IHeroStorage.HeroStorageType == HeroStorageType.building)
        {
            whichList.Sort(SortByWisdomAndHeroState);
        }
        else if (IHeroStorage.HeroStorageType == HeroStorageType.invadeSoldier ||
                IHeroStorage.HeroStorageType == HeroStorageType.attackCityPreparedSoldier)
        {
            whichList.Sort(SortByLeadershipAndHeroState);
        }
        else if (IHeroStorage.HeroStorageType == HeroStorageType.training)
        {
            whichList.Sort(SortByQualityAndId);
        }
        else if (IHeroStorage.HeroStorageType == HeroStorageType.familyTeam)
        {
            whichList.Sort(SortByQualityAndLevel);
        }
        //sort 不需要立即显示
        if (processDataOnly)
        {
            return;
        }
        // Rows needed are the list size capped at Max_Item_Count. Example: a 5-hero bucket with 8
        // rows in use gives a delta of -3, so three rows are recycled; an empty bucket recycles
        // every row.
        int itemCountShouldHave = whichList.Count < Max_Item_Count ? whichList.Count : Max_Item_Count;
        int deltaCount = itemCountShouldHave - usedHeroChoosingItems.Count;

        if (deltaCount > 0)
        {
            for (int i = 0; i < deltaCount; i++)
            {
                AddItem();
            }
        }
        else
        {
            for (int i = 0; i < (-deltaCount); i++)
            {
                RecycleItem();
            }
        }

        // The index range must match the new list, or InitializeItem would be asked for entries
        // the list does not have.
        wrapContent.minIndex = -(whichList.Count - 1);
        wrapContent.maxIndex = 0;
        wrapContent.SortBasedOnScrollMovement();
        // Moves the scroll view back to its start so the first sorted hero is visible after the
        // switch.
        scrollview.ResetPosition();
		wrapContent.SortBasedOnScrollMovement();//新手指引有错误出现,系wrapContent.minIndex未更新。所以有此一句。摘要：英雄招募种子选手--英雄招募界面转换bug
    }

    /// <summary>
    /// Reuses the last parked row by moving it back under the table; only when the pool is empty
    /// does it instantiate the prefab loaded in Init. Either way the row ends up in
    /// usedHeroChoosingItems.
    /// </summary>
    HeroChoosingItem AddItem()
    {
        HeroChoosingItem item = null;
        if (recycledHeroChoosingItems.Count > 0)
        {
            item = recycledHeroChoosingItems[recycledHeroChoosingItems.Count - 1];
            item.transform.parent = table.transform;
            recycledHeroChoosingItems.Remove(item);
            usedHeroChoosingItems.Add(item);
        }
        else
        {
            GameObject itemGo = NGUITools.AddChild(table.gameObject, heroChoosingItemPrefab);
            item = itemGo.GetComponent<HeroChoosingItem>();
            usedHeroChoosingItems.Add(item);
        }
        return item;
    }

    /// <summary>
    /// Parks the first used row under the recycle transform; it does nothing when no rows are in
    /// use.
    /// </summary>
    void RecycleItem()
    {
        if (usedHeroChoosingItems.Count > 0)
        {
            HeroChoosingItem item = usedHeroChoosingItems[0];
            item.transform.parent = recycle;
            usedHeroChoosingItems.Remove(item);
            recycledHeroChoosingItems.Add(item);
        }
    }

    /// <summary>
    /// Opening sequence: hide any pending save dialog, snapshot the stored heroes, assign the
    /// storage (which rebuilds the selection and its IsSelected flags), show the page, size the
    /// clip region, then sort and show all heroes. The sort has to come after the storage
    /// assignment because the comparers rank selected heroes first.
    /// </summary>
    public void EnterMeWithStorage(IHeroStorage whichStorage)
    {
        //try to close the saveDialog when begin  prapare the next action
        //the reason is that in the AllianceInfoUI,we could use one key to chosse all the soldiers, and then click the battle,
        //we will sll the soldiers current dispatched,however,the save dialog was still show there,if we reselect the hero in heroChoosingUI
        //then close the  heroChoosingUI,after we enter the AllianceInfoUI again,we only find the battle btn is  inactiveness,not the hero dispatch eles.
        UISystem.Instance.saveDialog.Show(false); 
        oldStoredHeros.Clear();
        if (whichStorage.Heros != null)
        {
            oldStoredHeros.AddRange(whichStorage.Heros);

        }

        IHeroStorage = whichStorage;

        SetPageVisible(true);

        // These three storage types show the selected-heroes strip, so they get a clip region with
        // a smaller height (528) than the other types (682).
        if (whichStorage.HeroStorageType == HeroStorageType.attackCityPreparedSoldier ||
            whichStorage.HeroStorageType == HeroStorageType.building ||
            whichStorage.HeroStorageType == HeroStorageType.invadeSoldier)
        {
            panel.baseClipRegion = new Vector4(1.0f, -27.0f, 616.0f, 528.0f);
        }
        else
        {
            panel.baseClipRegion = new Vector4(1.0f, -104.0f, 616.0f, 682.0f);
        }
        ShowAllHeroOnClick();

    }

    /// <summary>
    /// 使用此方法，不触发HeroChoosingUI 的Show动作
    /// </summary>
    public void AutoChooseHeroForStorage(IHeroStorage whichStorage)
    {
        // Assigning the storage rebuilds the selection from the storage's current heroes; the
        // later Clear discards that and starts a fresh pick.
        IHeroStorage = whichStorage;
        // Storage size before the auto pick; it decides below whether anything was gained.
        int originalHeroCount = IHeroStorage.Heros.Count;
        // Sorts the full list without touching rows, so the first entries are the storage's best
        // candidates.
        RefreshHeroList(allHeroChoosingIntermediateList,true);
        selectedHeroChoosingIntermediates.Clear();
        // The index bound also caps how many entries are looked at, not only how many are picked.
        // Example: MaxHeroCount 3 and sorted entries A (this storage), B (another), C (none), D
        // (none) check A, B and C only, and select A and C.
        for (int i = 0; i < allHeroChoosingIntermediateList.Count && i < whichStorage.MaxHeroCount; i++)
        {
            if (allHeroChoosingIntermediateList[i].Hero.IHeroStorage == whichStorage
                || allHeroChoosingIntermediateList[i].Hero.IHeroStorage == null)
            {
                selectedHeroChoosingIntermediates.Add(allHeroChoosingIntermediateList[i]);

            }
        }
		
		int currentHeroCount = selectedHeroChoosingIntermediates.Count;
        // A dispatch is sent only if the pick is larger than what the storage already held;
        // otherwise, if the storage still had room, a dialog says no hero could be auto-chosen. A
        // full storage that gains nothing gets no message.
        if (currentHeroCount > originalHeroCount)
        {
            ConfirmDispatchSelectedHeros();
        }
        else if(originalHeroCount < IHeroStorage.MaxHeroCount)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("no_hero_to_auto_choose"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null);

        }
    }

    /// <summary>
    /// Each filter handler presses its own button, releases the other four, and refreshes with the
    /// matching bucket.
    /// </summary>
    public void ShowAllHeroOnClick()
    {
        showAllHeroButton.Press = true;
        showS_HeroButton.Press = false;
        showA_HeroButton.Press = false;
        showB_HeroButton.Press = false;
        showC_HeroButton.Press = false;
        RefreshHeroList(allHeroChoosingIntermediateList);

    }

    public void ShowS_HeroOnClick()
    {
        showAllHeroButton.Press = false;
        showS_HeroButton.Press = true;
        showA_HeroButton.Press = false;
        showB_HeroButton.Press = false;
        showC_HeroButton.Press = false;
        RefreshHeroList(s_HeroChoosingIntermediateList);

    }

    public void ShowA_HeroOnClick()
    {
        showAllHeroButton.Press = false;
        showS_HeroButton.Press = false;
        showA_HeroButton.Press = true;
        showB_HeroButton.Press = false;
        showC_HeroButton.Press = false;
        RefreshHeroList(a_HeroChoosingIntermediateList);

    }

    public void ShowB_HeroOnClick()
    {
        showAllHeroButton.Press = false;
        showS_HeroButton.Press = false;
        showA_HeroButton.Press = false;
        showB_HeroButton.Press = true;
        showC_HeroButton.Press = false;
        RefreshHeroList(b_HeroChoosingIntermediateList);

    }

    public void ShowC_HeroOnClick()
    {
        showAllHeroButton.Press = false;
        showS_HeroButton.Press = false;
        showA_HeroButton.Press = false;
        showB_HeroButton.Press = false;
        showC_HeroButton.Press = true;
        RefreshHeroList(c_HeroChoosingIntermediateList);

    }


    /// <summary>
    /// Called by the wrap content for each row it positions. realIndex is 0 or negative, so
    /// -realIndex is the list position, and indices outside the current list leave the row
    /// untouched.
    /// </summary>
    void InitializeItem(GameObject itemObj, int wrapIndex, int realIndex)
    {
        if (-realIndex >= 0 && currentHeroChoosingIntermediateList != null
            && (-realIndex < currentHeroChoosingIntermediateList.Count))
        {
            HeroChoosingItem item = itemObj.GetComponent<HeroChoosingItem>();
            item.HeroChoosingIntermediate = currentHeroChoosingIntermediateList[-realIndex];
            // Row content changed, so the scroll bounds are recalculated.
            scrollview.InvalidateBounds();
        }
    }

    /// <summary>
    /// Wraps a hero in a new view-model and files it in the full list and its quality bucket. The
    /// new entry shows only after the next RefreshHeroList, which resizes the wrap range.
    /// </summary>
    public void AddHeroToTable(Hero whichHero)
    {
        HeroChoosingIntermediate item = new HeroChoosingIntermediate();
        item.Hero = whichHero;
        allHeroChoosingIntermediateList.Add(item);
        switch (whichHero.HeroData.Quality)
        {
            case 1:
                c_HeroChoosingIntermediateList.Add(item);
                break;
            case 2:
                b_HeroChoosingIntermediateList.Add(item);
                break;
            case 3:
                a_HeroChoosingIntermediateList.Add(item);
                break;
            case 4:
                s_HeroChoosingIntermediateList.Add(item);
                break;
        }
    }

    public void RemoveHeroFromTable(Hero whichHero)
    {
        Debug.Log("RemoveHeroFromTable: This Method Has Not Been Completed Yet o(≧v≦)o~~");
    }

    /// <summary>
    /// Handler for each hero's gain event; it defers to AddHeroToTable.
    /// </summary>
    public void AddLastGainedHeroToTable(Hero whichHero)
    {
        AddHeroToTable(whichHero);
    }


    /// <summary>
    /// flag true asks to select, false to deselect. Returns true only when the selection changed,
    /// and each change updates the slot strip, the row's IsSelected flag and the save dialog.
    /// </summary>
    public bool TrySelectOneMoreHero(HeroChoosingIntermediate whichIntermediate, bool flag)
    {
        if (flag)
        {
            // The cap is the storage's MaxHeroCount; reaching it shows the over-limit dialog and
            // returns false.
            if (selectedHeroChoosingIntermediates.Count < IHeroStorage.MaxHeroCount)
            {
                // Heroes in family-team processing, a finished family team or a dispatched
                // attack-city troop are refused with a dialog and stay unselected.
                if (whichIntermediate.Hero.State == HeroState.FamilyTeamProcess)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_process_not_select"), null,
                    ConfirmStyle.NoButton, XiaoChanStyle.normal, null);
                    return false;
                }
                if (whichIntermediate.Hero.State == HeroState.FamilyTeamFinished)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_finished_not_select"), null,
                    ConfirmStyle.NoButton, XiaoChanStyle.normal, null);
                    return false;
                }
                if (whichIntermediate.Hero.State == HeroState.AttackCityDispatched)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("hero_in_attack_city_not_select"), null,
                    ConfirmStyle.NoButton, XiaoChanStyle.normal, null);
                    return false;
                }
                selectedHeroChoosingIntermediates.Add(whichIntermediate);
                AddHeroToSelectedHeroItemList(whichIntermediate);
                whichIntermediate.IsSelected = true;
                UpdateSaveDialogStateForHeroChoosingUI();
                return true;
            }
            else
            {
                UISystem.ShowDialog(LocalizationTool.GetText("hero_exceed_limit"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null);
            }
        }
        else
        {
            // Deselecting an entry that is not in the selection does nothing and returns false.
            if (selectedHeroChoosingIntermediates.Contains(whichIntermediate))
            {
                selectedHeroChoosingIntermediates.Remove(whichIntermediate);
                RemoveHeroToSelectedHeroItemList(whichIntermediate);
                whichIntermediate.IsSelected = false;
                UpdateSaveDialogStateForHeroChoosingUI();
                return true;
            }
        }
        return false;
    }



    /// <summary>
    /// renew when a hero storage ( like Solider&Building) is choosed 
    /// </summary>
    public void RenewSelectedHeroChoosingItems(IHeroStorage whichStorage)
    {
        // Clearing the old flags first matters, since the sort comparers and the rows read
        // IsSelected.
        foreach (var selectedHeroChoosingIntermediate in selectedHeroChoosingIntermediates)
        {
            selectedHeroChoosingIntermediate.IsSelected = false;
        }
        selectedHeroChoosingIntermediates.Clear();
        // The selected-heroes strip is shown only for attack-city, building and invade-soldier
        // storages.
        if (whichStorage.HeroStorageType == HeroStorageType.attackCityPreparedSoldier ||
            whichStorage.HeroStorageType == HeroStorageType.building || 
            whichStorage.HeroStorageType == HeroStorageType.invadeSoldier)
        {
            selectedHerosObject.SetActive(true);
        }
        else
        {
            selectedHerosObject.SetActive(false);

        }
        // Rebuilds the selection from the storage's heroes through each hero's
        // heroChoosingIntermediate link, then redraws the slot strip to match.
        if(whichStorage!=null && whichStorage.Heros!= null)
        {
            for (int i = 0; i < whichStorage.Heros.Count; i++)
            {
                    selectedHeroChoosingIntermediates.Add(whichStorage.Heros[i].heroChoosingIntermediate);
                    whichStorage.Heros[i].heroChoosingIntermediate.IsSelected = true;
            }
            ResetSelectedHeroItemList(whichStorage.Heros);
        }
    
    }

    /// <summary>
    /// Puts the entry in the first empty slot of the strip. An entry already in a slot is left
    /// alone, and when no slot is empty nothing is shown, although the selection still holds it.
    /// </summary>
    void AddHeroToSelectedHeroItemList(HeroChoosingIntermediate whichIntermediate)
    {
        if (whichIntermediate == null) return;
        // Only the first empty slot is kept; haveNullOneYet stops later empty slots from
        // overwriting it.
        int theNullOneIndex = -1;
        bool haveNullOneYet = false;
        for (int i = 0; i < selectedHeroItemList.Count; i++)
        {
            if (whichIntermediate == selectedHeroItemList[i].HeroChoosingIntermediate)
            {
                return;
            }
            if (selectedHeroItemList[i].HeroChoosingIntermediate == null && !haveNullOneYet)
            {
                haveNullOneYet = true;
                theNullOneIndex = i;
            }
        }
        if (theNullOneIndex >= 0 && theNullOneIndex < selectedHeroItemList.Count)
        {
            selectedHeroItemList[theNullOneIndex].HeroChoosingIntermediate = whichIntermediate;
        }
    }

    /// <summary>
    /// Slot i shows hero i while heroes remain, stays visible but empty up to MaxHeroCount, and is
    /// hidden after that. Example: 6 slots, 2 heroes and a max of 4 give slots 0-1 filled, 2-3
    /// empty and 4-5 hidden.
    /// </summary>
    void ResetSelectedHeroItemList(IList<Hero> pHeroList)
    {
        for (int i = 0; i < selectedHeroItemList.Count; i++)
        {
            if (i < pHeroList.Count)
            {
                selectedHeroItemList[i].gameObject.SetActive(true);
                selectedHeroItemList[i].HeroChoosingIntermediate = pHeroList[i].heroChoosingIntermediate;
            }
            else if 
            (i < IHeroStorage.MaxHeroCount)
            {
                selectedHeroItemList[i].gameObject.SetActive(true);
                selectedHeroItemList[i].HeroChoosingIntermediate = null;
            }
            else
            {
                selectedHeroItemList[i].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Empties every slot that holds this entry, leaving a gap that AddHeroToSelectedHeroItemList
    /// fills next.
    /// </summary>
    void RemoveHeroToSelectedHeroItemList(HeroChoosingIntermediate whichIntermediate)
    {
        if (whichIntermediate == null) return;
        for (int i = 0; i < selectedHeroItemList.Count; i++)
        {
            if (whichIntermediate == selectedHeroItemList[i].HeroChoosingIntermediate)
            {
                selectedHeroItemList[i].HeroChoosingIntermediate = null;
            }
        }
    }

    /// <summary>
    /// Closing drops the pending save dialog without dispatching; the selection stays as it was
    /// until the next storage assignment.
    /// </summary>
    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.saveDialog.Show(false); 
        SetPageVisible(false);
        // reset Army btn issue
        if (UISystem.Instance.armyInfoUI.gameObject.activeSelf)
        {
            UISystem.Instance.armyInfoUI.CheckIsNeedToShowSaveDialog();
        }
    }

    /// <summary>
    /// Button onclick callback
    /// </summary>
    public void ConfirmDispatchSelectedHeros()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Checks every selected hero before anything is sent. Family-team process or finished
        // states abort the whole confirm with a dialog. States that need clearing first are queued
        // in mNeedSpecialDispatchHeros.
        List<Hero> SelectedHerosCopy = SelectedHeros;
        mNeedSpecialDispatchHeros.Clear();
        // For building and invade-soldier storages only family-team idle and attack-city prepared
        // heroes are queued; heroes in other states are sent as they are.
        if (this.IHeroStorage.HeroStorageType == HeroStorageType.building
            || this.IHeroStorage.HeroStorageType == HeroStorageType.invadeSoldier)
        {
            for (int i = 0; i < SelectedHerosCopy.Count; i++)
            {
                if (SelectedHerosCopy[i].State == HeroState.FamilyTeamIdle)
                {
                    mNeedSpecialDispatchHeros.Add(SelectedHerosCopy[i]);
                }
                else if (SelectedHerosCopy[i].State == HeroState.FamilyTeamProcess)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_process_not_dispatch"), string.Empty
                    , ConfirmStyle.Yes, XiaoChanStyle.normal, null);
                    return;
                }
                else if (SelectedHerosCopy[i].State == HeroState.FamilyTeamFinished)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_finish_not_dispatch"), string.Empty
                    , ConfirmStyle.Yes, XiaoChanStyle.normal, null);
                    return;
                }
                else if (SelectedHerosCopy[i].State == HeroState.AttackCityPrepared)//invade soldier
                {
                    mNeedSpecialDispatchHeros.Add(SelectedHerosCopy[i]);
                }
            }
        }
        else
        {
            // Other storage types also queue heroes that sit in a building or an army, so they are
            // freed before the move.
            for (int i = 0; i < SelectedHerosCopy.Count; i++)
            {
                if (SelectedHerosCopy[i].State == HeroState.FamilyTeamIdle)
                {
                    mNeedSpecialDispatchHeros.Add(SelectedHerosCopy[i]);
                }
                else if (SelectedHerosCopy[i].State == HeroState.FamilyTeamProcess)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_process_not_dispatch"), string.Empty
                    , ConfirmStyle.Yes, XiaoChanStyle.normal, null);
                    return;
                }
                else if (SelectedHerosCopy[i].State == HeroState.FamilyTeamFinished)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_finish_not_dispatch"), string.Empty
                    , ConfirmStyle.Yes, XiaoChanStyle.normal, null);
                    return;
                }
                else if (SelectedHerosCopy[i].State == HeroState.AttackCityPrepared)
                {
                    mNeedSpecialDispatchHeros.Add(SelectedHerosCopy[i]);
                }
                else if (SelectedHerosCopy[i].State == HeroState.InBuilding)
                {
                    mNeedSpecialDispatchHeros.Add(SelectedHerosCopy[i]);
                }
                else if (SelectedHerosCopy[i].State == HeroState.InArmy)
                {
                    mNeedSpecialDispatchHeros.Add(SelectedHerosCopy[i]);
                }
            }
        }
        // Sends the request, after freeing the queued heroes if there are any.
        ReadyToDispatch();
    }


    /// <summary>
    /// Resumes the dispatch after a hero's state change and drops this handler from that hero's
    /// event.
    /// </summary>
    void DispatchActionAfterQuitFamilyTeam(Hero whichHero)
    {
        ReadyToDispatch();
        whichHero.Event_StateChanged -= DispatchActionAfterQuitFamilyTeam;
        whichHero.Event_StateChanged -= DispatchActionAfterQuitFamilyTeam;
    }

    /// <summary>
    /// When heroes need their state cleared, HeroFreeStateSetter is started with DispatchAction as
    /// its continuation and this method returns; otherwise the dispatch goes out at once.
    /// </summary>
    void ReadyToDispatch()
    {
        if (mNeedSpecialDispatchHeros.Count > 0)
        {
            mHeroFreeStateSetter.StartSetState(mNeedSpecialDispatchHeros, DispatchAction);
            return;
        }
        DispatchAction();
    }


    /// <summary>
    /// Parameterless form, usable as the continuation for the free-state setter.
    /// </summary>
    void DispatchAction()
    {
        DispatchActionWithCallback(null);
    }
    void DispatchActionWithCallback(Action successCallback)
    {
        List<Hero> SelectedHerosCopy = SelectedHeros;
        // Chooses the request by storage type; each branch returns after sending, and any other
        // storage type sends nothing here.
        if (IHeroStorage.HeroStorageType == HeroStorageType.attackCityPreparedSoldier)
        {
            List<SetPreTroopData> tmpList = new List<SetPreTroopData>();
            // The attack-city request covers every soldier type, not only this one. Each entry
            // carries its prepared population, its position (0 when not in NewPkSoldiers) and its
            // heroes, with only this storage's heroes replaced by the selection.
            foreach (var soldier in GameSystem.Soldiers)
            {
                SetPreTroopData tmpData = new SetPreTroopData();
                tmpData.sid = (int)soldier.Key;
                tmpData.num = soldier.Value.AttackCityPreparedSoldierStorage.PopulationCount;
                if (GameSystem.NewPkSoldiers.ContainsKey(soldier.Key))
                    tmpData.pos = GameSystem.NewPkSoldiers[soldier.Key];
                else
                    tmpData.pos = 0;
                //If it is this storage, add these heros 
                if (IHeroStorage.Id == (int)soldier.Key)
                {
                    tmpData.heros.AddRange(SelectedHeros);
                }
                else
                {
                    tmpData.heros.AddRange(soldier.Value.AttackCityPreparedSoldierStorage.Heros);
                }

                tmpList.Add(tmpData);
            }

            // Removing before adding keeps the handler subscribed once, however many times this
            // runs.
            UISystem.Instance.attackCityUI.Event_SetPreTroopFinish -= SetPreTroopFinish;
            UISystem.Instance.attackCityUI.Event_SetPreTroopFinish += SetPreTroopFinish;
            NetworkManager.SetAtkCityArmys(tmpList,UISystem.Instance.attackCityUI.SetAtkCityArmysFinish);
            return;
        }
        else if (IHeroStorage.HeroStorageType == HeroStorageType.invadeSoldier)
        {
            
            // The reply is handled in DispatchHeroToSoldierCallback.
            NetworkManager.DispatchHeroToSoldier(SelectedHeros, (SoldierId)IHeroStorage.Id, DispatchHeroToSoldierCallback);
            return;
        }
        else if (IHeroStorage.HeroStorageType == HeroStorageType.building)
        {
            // A building whose data allows no heroes gets a warning and no request.
            if (GameSystem.Buildings[(BuildingId)IHeroStorage.Id].BuildingData.CanDispatchHero <= 0)
            {
                Debug.LogWarning("ButtonConfirmOnClick : This Building CANNOT cantains any heros");
                return;
            }

            NetworkManager.DispatchHeroToBuilding(SelectedHeros, (BuildingId)IHeroStorage.Id, DispatchHeroToBuildingCallback);
            return;
        }
        else if (IHeroStorage.HeroStorageType == HeroStorageType.familyTeam)
        {//目前就是选择一个英雄，list中也只会有一个
            // Uses the first selected hero and hands it to the family UI instead of sending a
            // dispatch request here.
            UISystem.Instance.familyUI.JoinTeam(SelectedHeros[0], null);
            return;
        }
    }
    /// <summary>
    /// Unsubscribes itself, so the handler added before SetAtkCityArmys runs at most once per
    /// request.
    /// </summary>
    public void SetPreTroopFinish()
    {
        UISystem.Instance.attackCityUI.Event_SetPreTroopFinish -= SetPreTroopFinish;
    }

    /// <summary>
    /// Sets the hero on the training UI and closes the picker; nothing goes through the dispatch
    /// path.
    /// </summary>
    public void SelectHeroForTraining(Hero whichHero)
    {
        UISystem.Instance.heroTrainingUI.CurrentHero = whichHero;
        SetPageVisible(false);
    }

    /// <summary>
    /// Joins the family team directly and closes the page; the dispatch callbacks use this for a
    /// pending hero.
    /// </summary>
    public void SelectHeroForFamilyTeam(Hero whichHero)
    {
        UISystem.Instance.familyUI.JoinTeam(whichHero, null);
        SetPageVisible(false);
    }

    /// <summary>
    /// Makes this hero the only selection. A hero that is not Free is queued to be freed first, and
    /// the dispatch then runs as DispatchAction's family-team branch.
    /// </summary>
    public void SelectHeroForFamilyTeam(HeroChoosingIntermediate whichIntermediate)
    {
        selectedHeroChoosingIntermediates.Clear();
        selectedHeroChoosingIntermediates.Add(whichIntermediate);
        mNeedSpecialDispatchHeros.Clear();

        if (whichIntermediate.Hero.State != HeroState.Free)
        {
            mNeedSpecialDispatchHeros.Add(whichIntermediate.Hero);
        }
        ReadyToDispatch();
        // The page closes here only when the dispatch ran at once; otherwise it stays open while
        // the hero is freed.
        if (mNeedSpecialDispatchHeros.Count <= 0)
        {
            SetPageVisible(false);
        }
    }

    /// <summary>
    /// Make Soldier/Building Go Back To SaveState
    /// </summary>
    public void DispatchSuccess(IHeroStorage whichStorage, List<Hero> whichHeros)
    {
        // Writes the confirmed heroes into the storage, then hides the save dialog and the page if
        // visible.
        whichStorage.SetHerosToList(whichHeros);
        UISystem.Instance.saveDialog.Show(false);
        if (IsVisible)
        {
            SetPageVisible(false);
        }
        // When the army info page is open, its save dialog state is rechecked; for an
        // invade-soldier storage with an army item, that page also jumps to the item.
        if (UISystem.Instance.armyInfoUI.pageGameObject.activeSelf)
        {
            UISystem.Instance.armyInfoUI.CheckIsNeedToShowSaveDialog();//用来解决显示错误问题(240==>26)

            if (IHeroStorage.HeroStorageType == HeroStorageType.invadeSoldier
                && GameSystem.Soldiers[(SoldierId)IHeroStorage.Id].InvadeSoldierStorage.ArmyInfoItem!=null)
            {
                UISystem.Instance.armyInfoUI.EnterMeAndGoToItem(GameSystem.Soldiers[(SoldierId)IHeroStorage.Id].InvadeSoldierStorage.ArmyInfoItem);
            }
        }
    }


    /// <summary>
    /// Cancelling rebuilds the selection from the storage's heroes, dropping the unsaved picks.
    /// </summary>
    public void ButtonCancelOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        RenewSelectedHeroChoosingItems(IHeroStorage);
    }

    /// <summary>
    /// True from the save dialog confirms the dispatch; false cancels the changes.
    /// </summary>
    public void SaveDialogCallback(bool flag)
    {
        if (flag)
        {
            ConfirmDispatchSelectedHeros();
        }
        else
        {
            ButtonCancelOnClick();
        }
    }

    /// <summary>
    /// Called after each selection change. A hidden save dialog is shown; a visible one is hidden
    /// again when the selection matches the storage's heroes as a set.
    /// </summary>
    public void UpdateSaveDialogStateForHeroChoosingUI()
    {
        if (!UISystem.Instance.saveDialog.IsVisible)
        {
            UISystem.ShowSaveDialog(SaveDialogCallback);
        }
        else
        {
            List<Hero> SelectedHerosCopy = SelectedHeros;

            // Equal counts plus each selected hero being in the storage count as a match. Example:
            // a selection of B,A against a storage of A,B matches and hides the dialog.
            bool flag = true;
            if (SelectedHerosCopy.Count != IHeroStorage.Heros.Count)
            {
                flag = false;
            }
            else
            {
                for (int i = 0; i < SelectedHerosCopy.Count; i++)
                {
                    if (!IHeroStorage.Heros.Contains(SelectedHerosCopy[i]))
                    {
                        flag = false;
                        break;
                    }
                }
            }


            if (flag)
            {
                UISystem.Instance.saveDialog.Show(false);
            }
        }
    }

    /// <summary>
    /// Handles the invade-soldier dispatch reply. Only CODE_OK changes state; any other code is
    /// only logged.
    /// </summary>
    public void DispatchHeroToSoldierCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("DispatchHeroToSoldierCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            // The reply names the army and the hero ids that now belong to it; each id must exist
            // in GameSystem.Heros.
            SoldierId tmpSoldierId = (SoldierId)Convert.ToInt32(data["armyid"]);
            JsonArray tmpHeroIds = data["heroids"] as JsonArray;
            List<Hero> tmpHeroList = new List<Hero>();
            for (int i = 0; i < tmpHeroIds.Count; i++)
            {
                tmpHeroList.Add(GameSystem.Heros[(HeroId)Convert.ToInt32(tmpHeroIds[i])]);
            }

            // Each affectedBuilding entry pairs a building id bid with a new exSpeed; both are
            // collected before the storage is updated.
            JsonArray tmpBuildingIds = data["affectedBuilding"] as JsonArray;
            List<BuildingId> tmpBuildingIdList = new List<BuildingId>();
            List<int> tmpHeroImpactList = new List<int>();
            for (int i = 0; i < tmpBuildingIds.Count; i++)
            {
                JsonObject tmpObj = tmpBuildingIds[i] as JsonObject;
                BuildingId tmpId = (BuildingId)Convert.ToInt32(tmpObj["bid"]);
                int tmpSpeed = Convert.ToInt32(tmpObj["exSpeed"]);
                tmpBuildingIdList.Add(tmpId);
                tmpHeroImpactList.Add(tmpSpeed);
            }

            // The soldier is taken from the reply's armyid, not from the current IHeroStorage.
            DispatchSuccess(GameSystem.Soldiers[tmpSoldierId].InvadeSoldierStorage, tmpHeroList);

            // Applies the new HeroImpact of each affected building in reply order.
            for (int i = 0; i < tmpBuildingIdList.Count; i++)
            {
                GameSystem.Buildings[tmpBuildingIdList[i]].HeroImpact = tmpHeroImpactList[i];
            }

            // A hero waiting for the family team joins once this dispatch has finished, and the
            // wait is cleared either way.
            if (HeroWaitForJoinFamilyTeam != null)
            {
                SelectHeroForFamilyTeam(HeroWaitForJoinFamilyTeam);
            }
            HeroWaitForJoinFamilyTeam = null;

            // Advances the tutorial only when it is waiting on this save step.
            if (TutorialManager.CurrentIndex == TutorialManager.Index_SaveChoosedHero)
            {
                TutorialManager.NextStep();
            }
        }
    }

    /// <summary>
    /// Handles the building dispatch reply the same way: nothing but a log unless the code is
    /// CODE_OK.
    /// </summary>
    public void DispatchHeroToBuildingCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("DispatchHeroToBuildingCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            // The reply gives the building id, its hero ids and that building's new exSpeed.
            BuildingId tmpBuildingId = (BuildingId)Convert.ToInt32(data["bid"]);
            JsonArray tmpHeroIds = data["heroids"] as JsonArray;
            List<Hero> tmpHeroList = new List<Hero>();
            int tmpSpeed = Convert.ToInt32(data["exSpeed"]);
            for (int i = 0; i < tmpHeroIds.Count; i++)
            {
                tmpHeroList.Add(GameSystem.Heros[(HeroId)Convert.ToInt32(tmpHeroIds[i])]);
            }

            // Stores the heroes first, then sets the target building's HeroImpact from exSpeed.
            DispatchSuccess(GameSystem.Buildings[tmpBuildingId], tmpHeroList);
            GameSystem.Buildings[tmpBuildingId].HeroImpact = tmpSpeed;

            // Affected buildings are applied after the target, so an entry for the target building
            // overrides the value set just above.
            JsonArray tmpBuildingArray = data["affectedBuilding"] as JsonArray;
            for (int i = 0; i < tmpBuildingArray.Count; i++)
            {
                JsonObject tmpbuilding = tmpBuildingArray[i] as JsonObject;
                GameSystem.Buildings[(BuildingId)Convert.ToInt32(tmpbuilding["bid"])].HeroImpact = Convert.ToInt32(tmpbuilding["exSpeed"]);
            }

            // After the pending hero joins the family team, if its storage is a building, that
            // building's HeroImpact is set to this reply's exSpeed.
            if (HeroWaitForJoinFamilyTeam != null)
            {
                SelectHeroForFamilyTeam(HeroWaitForJoinFamilyTeam);
                if (HeroWaitForJoinFamilyTeam.IHeroStorage != null)//科技馆，加速
                    if (HeroWaitForJoinFamilyTeam.IHeroStorage.HeroStorageType == HeroStorageType.building)
                    {
                        GameSystem.Buildings[(BuildingId)HeroWaitForJoinFamilyTeam.IHeroStorage.Id].HeroImpact = tmpSpeed;
                    }
            }
            HeroWaitForJoinFamilyTeam = null;
        }
    }


    /// <summary>
    /// Sort By Leadership
    /// </summary>
    public int SortByLeadership(HeroChoosingIntermediate a, HeroChoosingIntermediate b)
    {
        // Descending by FinalLeadership, with the selected side lifted by the total hero count.
        // Example: a selected hero with 50 against an unselected one with 30 among 40 heroes gives
        // -50+30-40 = -60, so the selected hero comes first.
        int sortValueOfA = a.Hero.FinalLeadership;
        int sortValueOfB = b.Hero.FinalLeadership;

        //A IsSelected or not 
        int newHero = a.IsSelected ? GameSystem.Heros.Count : 0;

        //B IsSelected or not 
        int newHero1 = b.IsSelected ? GameSystem.Heros.Count : 0;

        return -sortValueOfA + sortValueOfB - newHero + newHero1;
    }
    /// <summary>
    /// Sort By Wisdom
    /// </summary>
    public int SortByWisdom(HeroChoosingIntermediate a, HeroChoosingIntermediate b)
    {
        // Same scheme as SortByLeadership, using FinalWisdom instead.
        int sortValueOfA = a.Hero.FinalWisdom;
        int sortValueOfB = b.Hero.FinalWisdom;

        //A IsSelected or not 
        int newHero = a.IsSelected ? GameSystem.Heros.Count : 0;

        //B IsSelected or not 
        int newHero1 = b.IsSelected ? GameSystem.Heros.Count : 0;

        return -sortValueOfA + sortValueOfB - newHero + newHero1;
    }

    /// <summary>
    /// in soldier storage, should sort first by leadership then by hero state
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public int SortByLeadershipAndHeroState(HeroChoosingIntermediate a, HeroChoosingIntermediate b)
    {
        // Builds a weighted score per hero and sorts descending: selected 100000, Free 20000,
        // skill that affects this soldier 10000, plus FinalLeadership. While the leadership gap
        // stays below 10000, a higher weight always wins, because the smaller weights together add
        // up to less than the next one.
        int aHasSkill = a.Hero.skillImpactedSoldierIdList.Contains(IHeroStorage.Id) ? 10000 : 0;
        int bHasSkill = b.Hero.skillImpactedSoldierIdList.Contains(IHeroStorage.Id) ? 10000 : 0;
        int whichSortIsBiggerInA = a.Hero.FinalLeadership;
        int whichSortIsBiggerInB = b.Hero.FinalLeadership;

        //A IsSelected or not 
        int aIsSelectedOrNot = a.IsSelected ? 100000 : 0;

        //B IsSelected or not 
        int bIsSelectedOrNot = b.IsSelected ? 100000 : 0;

        int aHeroIsFree = (a.Hero.State == HeroState.Free) ? 20000 : 0;
        int bHeroIsFree = (b.Hero.State == HeroState.Free) ? 20000 : 0;


        // Example: selected a with 50 leadership against Free b with the skill and 300 leadership
        // gives -(100050 - 30300) = -69750, so a sorts first.
        int ret = -(whichSortIsBiggerInA - whichSortIsBiggerInB
                    + aIsSelectedOrNot - bIsSelectedOrNot
                    + aHeroIsFree - bHeroIsFree   
                    + aHasSkill - bHasSkill);
        return ret;
    }


    /// <summary>
    /// hero group  should sort first by leadership then by heroIState (free, dispatched) then by whether it is group or not
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public int SortByLeadershipAndHeroStateForHeroGroup(HeroChoosingIntermediate a, HeroChoosingIntermediate b)
    {
        // Like SortByLeadershipAndHeroState, but selection weighs 200000 and a hero already in a
        // storage with this storage's Id weighs 100000, so after the selection such heroes come
        // before Free or skilled ones.
        int aHasSkill = a.Hero.skillImpactedSoldierIdList.Contains(IHeroStorage.Id) ? 10000 : 0;
        int bHasSkill = b.Hero.skillImpactedSoldierIdList.Contains(IHeroStorage.Id) ? 10000 : 0;
        int whichSortIsBiggerInA = a.Hero.FinalLeadership;
        int whichSortIsBiggerInB = b.Hero.FinalLeadership;

        //A IsSelected or not 
        int aIsSelectedOrNot = a.IsSelected ? 200000 : 0;

        //B IsSelected or not 
        int bIsSelectedOrNot = b.IsSelected ? 200000 : 0;

        //if hero has taken by other hero group
        int aHeroIsTakenByOtherHeroGroup = (a.Hero.IHeroStorage != null &&
                a.Hero.IHeroStorage.Id == IHeroStorage.Id) ? 100000 : 0;
        int bHeroIsTakenByOtherHeroGroup = (b.Hero.IHeroStorage != null
                    && b.Hero.IHeroStorage.Id == IHeroStorage.Id) ? 100000 : 0;

        int aHeroIsFree = (a.Hero.State == HeroState.Free) ? 20000 : 0;
        int bHeroIsFree = (b.Hero.State == HeroState.Free) ? 20000 : 0;


        int ret = -(whichSortIsBiggerInA - whichSortIsBiggerInB
                    + aIsSelectedOrNot - bIsSelectedOrNot
                    + aHeroIsFree - bHeroIsFree
                    + aHasSkill - bHasSkill
                    + aHeroIsTakenByOtherHeroGroup - bHeroIsTakenByOtherHeroGroup);
        return ret;
    }

    /// <summary>
    /// in building storage, should sort first by wisdom then by hero state
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public int SortByWisdomAndHeroState(HeroChoosingIntermediate a, HeroChoosingIntermediate b)
    {
        // Building counterpart of the soldier sort: the skill check uses
        // skillImpactedBuildingIdList and the base score is FinalWisdom, with the same
        // 100000/20000/10000 weights.
        int aHasSkill = a.Hero.skillImpactedBuildingIdList.Contains(IHeroStorage.Id) ? 10000 : 0;
        int bHasSkill = b.Hero.skillImpactedBuildingIdList.Contains(IHeroStorage.Id) ? 10000 : 0;
        int whichSortIsBiggerInA = a.Hero.FinalWisdom;
        int whichSortIsBiggerInB = b.Hero.FinalWisdom;

        //A IsSelected or not 
        int aIsSelectedOrNot = a.IsSelected ? 100000 : 0;

        //B IsSelected or not 
        int bIsSelectedOrNot = b.IsSelected ? 100000 : 0;

        int aHeroIsFree = (a.Hero.State == HeroState.Free) ? 20000 : 0;
        int bHeroIsFree = (b.Hero.State == HeroState.Free) ? 20000 : 0;

        // Negating the difference puts the higher score first.
        int ret = -(whichSortIsBiggerInA - whichSortIsBiggerInB
                    + aIsSelectedOrNot - bIsSelectedOrNot
                    + aHeroIsFree - bHeroIsFree
                    + aHasSkill - bHasSkill);
        return ret;
    }

    /// <summary>
    /// in training storage, should sort first by quality then by hero id
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    //英雄训练英雄排序
    public int SortByQualityAndId(HeroChoosingIntermediate a, HeroChoosingIntermediate b)
    {
        // Score is quality*10000000 + level*100000 - id, plus 20000000 for heroes at or above
        // Constant.HERO_START_TRAIN_LEVEL; the order is descending.
        int aRet = 0;
        int bRet = 0;
        int aQuality = a.Hero.HeroData.Quality;
        int bQuality = b.Hero.HeroData.Quality;
        int aLevel = a.Hero.Level;
        int bLevel = b.Hero.Level;
        int aId = Convert.ToInt32(a.Hero.Id);
        int bId = Convert.ToInt32(b.Hero.Id);

        // Subtracting the id puts the lower id first when quality and level tie.
        aRet = aQuality * 10000000 + aLevel * 100000 - aId;
        bRet += bQuality * 10000000 + bLevel * 100000 - bId;

        // The bonus outweighs two quality steps. Example: quality 2, level 25, id 3 scores
        // 22499997, plus 20000000 if level 25 is at or above the threshold; that beats 40999999
        // for quality 4, level 10, id 1 when level 10 is below it.
        if (aLevel >= Constant.HERO_START_TRAIN_LEVEL)//20级以下的在后面
            aRet += 20000000;
        if (bLevel >= Constant.HERO_START_TRAIN_LEVEL)
            bRet += 20000000;
        return -(aRet - bRet);
    }

    /// <summary>
    /// Family-team order: descending by quality, then by level, then lower id first, with no
    /// threshold bonus.
    /// </summary>
    public int SortByQualityAndLevel(HeroChoosingIntermediate a, HeroChoosingIntermediate b)
    {
        int aRet = 0;
        int bRet = 0;
        int aQuality = a.Hero.HeroData.Quality;
        int bQuality = b.Hero.HeroData.Quality;
        int aLevel = a.Hero.Level;
        int bLevel = b.Hero.Level;
        int aId = Convert.ToInt32(a.Hero.Id);
        int bId = Convert.ToInt32(b.Hero.Id);

        // Example: quality 3, level 10, id 5 scores 30999995; quality 3, level 12, id 9 scores
        // 31199991, so the level-12 hero comes first.
        aRet = aQuality * 10000000 + aLevel * 100000 - aId ;
        bRet += bQuality * 10000000 + bLevel * 100000 - bId ;
        return -(aRet - bRet);
    }

}
