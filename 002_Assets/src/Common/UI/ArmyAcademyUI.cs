/*
 * Drives the army academy research panel. Init gathers every soldier's research entries, sorts
 * them by academy level and splits them into available and finished lists. Three tab handlers then
 * show one of those lists through a small pool of NGUI rows in a wrap content. State-change events
 * from each research keep the lists in step, while the tracked current research controls the
 * bottom panel. While that research runs, OnResearchStart adds per-frame updaters to UpdateFunc,
 * which Update calls only while the page is visible, and OnResearchFinish removes them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArmyAcademyUI : BaseUI
{
    /// <summary>
    /// Upper bound on pooled row objects; the wrap content reuses them while scrolling, so a list
    /// of 20 entries still needs only 6 rows.
    /// </summary>
    private const int MAX_ITEM_COUNT = 6;

    public UIScrollView scrollView;
    public UIWrapContent wrapContent;
    /// <summary>
    /// Parent for rows that are out of use; AddNewResearchItem and RecycleUnusedResearchItem move
    /// rows between here and the wrap content.
    /// </summary>
    public Transform recycle;
    public UILabel titleLabel;
    public UIButtonStateEx allResearchButton;
    public UIButtonStateEx availableResearchButton;
    public UIButtonStateEx finishedResearchButton;
    public UISlider slider;
    public UILabel instantResearchCostLabel;
    public UILabel currentResearchLabel;
    public UILabel timerLabel;
    public UILabel noResearchLabel;
    public GameObject noResearchContent;
    public GameObject currentResearchContent;
    

    List<ArmyAcademyResearch> mAllResearchList = new List<ArmyAcademyResearch>();
    List<ArmyAcademyResearch> mAvailableResearchList = new List<ArmyAcademyResearch>();
    List<ArmyAcademyResearch> mFinishedResearchList = new List<ArmyAcademyResearch>();
    /// <summary>
    /// Points at whichever of the three lists the selected tab shows;
    /// InitializeArmyAcademyResearchItem reads rows from it.
    /// </summary>
    List<ArmyAcademyResearch> mCurrentResearchList;

    GameObject mArmyAcademyResearchPrefab;

    ArmyAcademyResearch mCurrentResearch;

    /// <summary>
    /// Last state seen for each research, so CheckResearchState can compare old and new state when
    /// a change event fires.
    /// </summary>
    Dictionary<ArmyAcademyResearch, ArmyAcademyResearchType> researchToTypeDict = new Dictionary<ArmyAcademyResearch, ArmyAcademyResearchType>();

    List<ArmyAcademyResearchItem> mUsedItemList = new List<ArmyAcademyResearchItem>();
    List<ArmyAcademyResearchItem> mRecycledItemList = new List<ArmyAcademyResearchItem>();

    /// <summary>
    /// Per-frame work filled by OnResearchStart and emptied by OnResearchFinish; null when nothing
    /// is subscribed.
    /// </summary>
    System.Action UpdateFunc;

    public ArmyAcademyResearch CurrentResearch
    {
        get
        {
            return mCurrentResearch;
        }
        set
        {
            // Unhooks the old research first so its events no longer drive this panel after it is
            // replaced.
            if (mCurrentResearch != null)
            {
                mCurrentResearch.Event_ResearchFinished -= OnResearchFinish;
                mCurrentResearch.Event_ResearchStarted -= OnResearchStart;
            }

            mCurrentResearch = value;

            if (mCurrentResearch != null)
            {
                mCurrentResearch.Event_ResearchFinished += OnResearchFinish;
                mCurrentResearch.Event_ResearchStarted += OnResearchStart;
            }

            UpdateAll();
        }
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);

        if (visible)
        {
            // Each time the page opens it returns to the all tab, pressing its button and
            // rebuilding the list.
            ShowAllResearchButtonOnClick();
        }
    }

    // Use this for initialization
    void Start()
    {
        // Registers itself with the UI system so other code can reach this panel, then starts
        // hidden.
        UISystem.Instance.armyAcademyUI = this;
        pageGameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (IsVisible)
        {
            if (UpdateFunc != null)
            {
                UpdateFunc();
            }
        }
    }

    public void Init()
    {
        mArmyAcademyResearchPrefab = Resources.Load("Prefab/ArmyAcademyResearchItem") as GameObject;

        // Soldiers whose ResearchList is null add nothing.
        foreach (var kv in GameSystem.Soldiers)
        {
            if (kv.Value.ResearchList != null)
            {
                mAllResearchList.AddRange(kv.Value.ResearchList);
            }
        }

        mAllResearchList.Sort(SortByAcademyLevel);

        for (int i = 0; i < mAllResearchList.Count; i++)
        {
            // Seeds the state record that CheckResearchState compares against; Dictionary.Add
            // throws if the same research object appears twice across soldiers.
            researchToTypeDict.Add(mAllResearchList[i], mAllResearchList[i].State);

            // A running research counts as available, so the available tab lists both states.
            if (mAllResearchList[i].State == ArmyAcademyResearchType.available
                || mAllResearchList[i].State == ArmyAcademyResearchType.process)
            {
                mAvailableResearchList.Add(mAllResearchList[i]);
            }
            else if (mAllResearchList[i].State == ArmyAcademyResearchType.finished)
            {
                mFinishedResearchList.Add(mAllResearchList[i]);
            }

            // If more than one research is in process, the last one in sorted order ends up as
            // current.
            if (mAllResearchList[i].State == ArmyAcademyResearchType.process)
            {
                CurrentResearch = mAllResearchList[i];
            }

            mAllResearchList[i].Event_StateChanged += CheckResearchState;
        }

        wrapContent.onInitializeItem += InitializeArmyAcademyResearchItem;

        GameSystem.Buildings[BuildingId.ArmyAcademy].Event_LevelChanged += UpdateTitle;

        UpdateAll();
    }

    void CheckResearchState(ArmyAcademyResearch research)
    {
        if (research == null)
        {
            return;
        }

        // The indexer throws for a research missing from the dictionary; only researches
        // subscribed in Init raise this event.
        ArmyAcademyResearchType prevType = researchToTypeDict[research];
        ArmyAcademyResearchType curType = research.State;

        researchToTypeDict[research] = curType;

        // Any move into finished goes to the finished list and stops here; List.Remove does
        // nothing when the research is not in the available list.
        if (prevType == ArmyAcademyResearchType.available
            || prevType == ArmyAcademyResearchType.process
            || prevType == ArmyAcademyResearchType.notAvailable)
        {
            if (curType == ArmyAcademyResearchType.finished)
            {
                mAvailableResearchList.Remove(research);
                mFinishedResearchList.Add(research);
                return;
            }
        }

        // Only a move from notAvailable to available or process adds to the available list; other
        // transitions leave the lists unchanged.
        if (prevType == ArmyAcademyResearchType.notAvailable)
        {
            if (curType == ArmyAcademyResearchType.available || curType == ArmyAcademyResearchType.process)
            {
                mAvailableResearchList.Add(research);
            }
        }
    }

    void InitializeArmyAcademyResearchItem(GameObject itemObj, int wrapIndex, int realIndex)
    {
        // Wrap indices run from 0 down to minIndex, so realIndex is negated: realIndex -3 shows
        // entry 3 of the current list.
        if (-realIndex >= 0
            && mCurrentResearchList != null && -realIndex < mCurrentResearchList.Count)
        {
            ArmyAcademyResearchItem item = itemObj.GetComponent<ArmyAcademyResearchItem>();
            item.Reset(mCurrentResearchList[-realIndex]);

            scrollView.InvalidateBounds();
        }
    }

    public void ShowAllResearchButtonOnClick()
    {
        allResearchButton.Press = true;
        availableResearchButton.Press = false;
        finishedResearchButton.Press = false;
        RefreshList(mAllResearchList);
    }

    public void ShowAvailableResearchButtonOnClick()
    {
        allResearchButton.Press = false;
        availableResearchButton.Press = true;
        finishedResearchButton.Press = false;
        // Sorted again because CheckResearchState appends entries at the end, out of level order.
        mAvailableResearchList.Sort(SortByAcademyLevel);
        RefreshList(mAvailableResearchList);
    }

    public void ShowFinishedResearchButtonOnClick()
    {
        allResearchButton.Press = false;
        availableResearchButton.Press = false;
        finishedResearchButton.Press = true;
        mFinishedResearchList.Sort(SortByAcademyLevel);
        RefreshList(mFinishedResearchList);
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        SetPageVisible(false);
    }

    public void ArmyAcademyHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_army_academy"), LocalizationTool.GetText("help_title_army_academy"));
    }

    public void ButtonInstantFinishOnClick()
    {
        if (CurrentResearch != null)
        {
            if (CurrentResearch.IsResearching)
            {
                SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

                // Affordability is checked against Player.YuanBao; when it falls short, a dialog
                // offers a jump to the recharge page.
                if (Player.YuanBao >= CurrentResearch.InstantFinishDiamondCost)
                {
                    CurrentResearch.InstantResearch();
                }
                else
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"));
                }
            }
        }
    }

    void RefreshList(List<ArmyAcademyResearch> whichList)
    {
        mCurrentResearchList = whichList;

        // Example: a list of 10 with 6 rows in use gives delta 0; switching to a list of 4 then
        // gives delta -2, so two rows are recycled.
        int newItemCount = whichList.Count < MAX_ITEM_COUNT ? whichList.Count : MAX_ITEM_COUNT;
        int deltaCount = newItemCount - mUsedItemList.Count;

        if (deltaCount > 0)
        {
            for (int i = 0; i < deltaCount; i++)
            {
                AddNewResearchItem();
            }
        }
        else
        {
            for (int i = 0; i < -deltaCount; i++)
            {
                RecycleUnusedResearchItem();
            }
        }

        // Indices span 0 down to -(Count-1), so a list of 10 gives minIndex -9.
        wrapContent.minIndex = -(whichList.Count - 1);
        wrapContent.maxIndex = 0;
        // Lets the wrap content re-place its rows and request their contents for the new list,
        // then scrolls back to the start.
        wrapContent.SortBasedOnScrollMovement();
        scrollView.ResetPosition();
    }

    void AddNewResearchItem()
    {
        // Reuses a pooled row when one exists, moving it back under the wrap content; otherwise it
        // instantiates the prefab loaded in Init.
        if (mRecycledItemList.Count > 0)
        {
            ArmyAcademyResearchItem item = mRecycledItemList[0];
            item.transform.parent = wrapContent.transform;
            mRecycledItemList.RemoveAt(0);

            mUsedItemList.Add(item);
        }
        else
        {
            GameObject researchObj = NGUITools.AddChild(wrapContent.gameObject, mArmyAcademyResearchPrefab);
            ArmyAcademyResearchItem item = researchObj.GetComponent<ArmyAcademyResearchItem>();
            mUsedItemList.Add(item);
        }
    }

    void RecycleUnusedResearchItem()
    {
        // Takes the oldest row in use and parks it under recycle; with no rows in use it does
        // nothing.
        if (mUsedItemList.Count > 0)
        {
            ArmyAcademyResearchItem item = mUsedItemList[0];
            item.transform.parent = recycle;
            mUsedItemList.RemoveAt(0);

            mRecycledItemList.Add(item);
        }

    }

    void UpdateAll()
    {
        UpdateTitle(null);

        UpdateBottom();

        // Re-applies start or finish handling so panel visibility and the per-frame updaters match
        // the research's present state.
        if (CurrentResearch != null)
        {
            if (CurrentResearch.IsResearching)
            {
                OnResearchStart();
            }
            else
            {
                OnResearchFinish();
            }
        }

        UpdateButtonInfo();
    }

    /// <summary>
    /// The parameter only matches the level-change event signature and is ignored; the level is
    /// read fresh each time.
    /// </summary>
    void UpdateTitle(Building data)
    {
        titleLabel.text = string.Format(LocalizationTool.GetText("army_academy_title_"), GameSystem.Buildings[BuildingId.ArmyAcademy].Level);
    }

    void UpdateButtonInfo()
    {
    }

    void UpdateBottom()
    {
        if (CurrentResearch != null)
        {
            currentResearchContent.SetActive(true);
            noResearchContent.SetActive(false);
            currentResearchLabel.text = string.Format(LocalizationTool.GetText("currrent_research_"), CurrentResearch.ResearchName);
        }
        else
        {
            currentResearchContent.SetActive(false);
            noResearchContent.SetActive(true);
        }
    }

    void UpdateSlider()
    {
        if (CurrentResearch == null)
        {
            return;
        }

        // Maps the rate into 0.001 to 1.0: a rate of 0 gives 0.001, 0.5 gives 0.5005 and 1 gives
        // 1.0.
        slider.value = 0.001f + CurrentResearch.ResearchCompleteRate * 0.999f;

        int remainingSeconds = CurrentResearch.ResearchRemainingTime;
        // Splits seconds into hours, minutes and seconds: 3725 shows as 1:02:05, while 125, with
        // no hours, shows as 02:05.
        int t1, t2, t3;
        t1 = remainingSeconds / 3600;
        t2 = remainingSeconds % 3600 / 60;
        t3 = remainingSeconds % 60;

        if (t1 > 0)
        {
            timerLabel.text = string.Format("{0}:{1:00}:{2:00}", t1, t2, t3);
        }
        else
        {
            timerLabel.text = string.Format("{0:00}:{1:00}", t2, t3);
        }
    }

    void UpdateCostLabel()
    {
        if (CurrentResearch != null)
        {
            instantResearchCostLabel.text = CurrentResearch.InstantFinishDiamondCost.ToString();

            // Red when the diamond count is below the cost, yellow otherwise; this runs every
            // frame while a research is in progress.
            if (GameSystem.GetResourceCount(ResourceId.Diamond) < CurrentResearch.InstantFinishDiamondCost)
            {
                instantResearchCostLabel.color = Color.red;
            }
            else
            {
                instantResearchCostLabel.color = Color.yellow;
            }
        }
    }

    void OnResearchStart()
    {
        if (CurrentResearch != null)
        {
            currentResearchContent.SetActive(true);
            noResearchContent.SetActive(false);

            UpdateBottom();

            // Each call adds one more subscription of each updater, and each delegate subtraction
            // in OnResearchFinish removes one.
            UpdateFunc += UpdateSlider;
            UpdateFunc += UpdateCostLabel;
        }
    }

    void OnResearchFinish()
    {
        if (CurrentResearch != null)
        {
            // UpdateBottom runs first to refresh the name label, then the panel is hidden even
            // though a research is still set.
            UpdateBottom();

            currentResearchContent.SetActive(false);
            noResearchContent.SetActive(true);

            UpdateFunc -= UpdateSlider;
            UpdateFunc -= UpdateCostLabel;
        }
    }

    int SortByAcademyLevel(ArmyAcademyResearch a, ArmyAcademyResearch b)
    {
        // Ascending by academy level; ties have no fixed order because List.Sort is not stable.
        return a.AcademyData.AcademyLevel - b.AcademyData.AcademyLevel;
    }
}
