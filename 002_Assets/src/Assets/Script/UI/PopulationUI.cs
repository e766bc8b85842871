/*
 * Runs the population page, where the player reassigns civilians to worker jobs, keeps the unsaved
 * changes and plays a drop-and-run animation of worker figures. Init builds a worker row and a
 * matching resource-rate row for each non-civilian worker whose building has a worker limit above
 * zero, and waits for the unlock event for the rest. RecordAndChangeWorkers applies each change
 * locally through GameSystem.DispatchWorker and adds it to changedWorkers and
 * ChangedCivilianForWorkers, whose setter shows or hides the save dialog. Saving sends the
 * allocation to the server and BuildingHandlerDispatchPeople copies the returned counts, while
 * cancelling or a failed reply reverts the local changes by dispatching their negations.
 * InitWorkerAnim fills the figure pool that AddNewWorker, AllWorkerAnimBack and UpdateArmyPos
 * index into, so it has to run before them.
 */
using UnityEngine;
using GOLib;
using GOLib.Tool;
using System;
using System.Collections.Generic;

public class PopulationUI : BaseUI
{
    /// <summary>
    /// A figure tweens this far when it drops in or flies out; rest heights are this value plus a
    /// RandomTool.IntRange(-5, WORKER_POS_Y) offset.
    /// </summary>
    public const int WORKER_DROP_HEIGHT = 360;
    public const int WORKER_POS_Y = 30;
    public const int WORKER_OFFSET_X = 550;
    /// <summary>
    /// Size of the figure pool; AddNewWorker stops dropping figures once this many are out.
    /// </summary>
    public const int WORKER_COUNT_MAX = 20;

    public GameObject topScene;
    public UILabel civilianNumberLabel;
    public UITable workerTable;
    public UITable resourceRateTable;
    public UILabel gainResourceTimeInfoLabel;
    public UIScrollView resourceScrollView;

    public Dictionary<ResourceId, int> changedResources = new Dictionary<ResourceId, int>();

    /// <summary>
    /// Net unsaved change per worker id. An entry whose sum returns to zero is removed, so Count
    /// only counts ids that really changed.
    /// </summary>
    public Dictionary<WorkerId, int> changedWorkers = new Dictionary<WorkerId, int>();
    /// <summary>
    /// Used as a set so AddWorker never builds a second row for the same worker.
    /// </summary>
    private Dictionary<Worker, bool> addedWorkerDict = new Dictionary<Worker, bool>();

    private GameObject gainResourceItemPrefab;
    private List<WorkerItem> workerItemList;
    /// The Worker item list. (Readonly).
    public List<WorkerItem> WorkerItemList {
        get {
            return workerItemList;
        }
    }
    private List<ResourceItem> gainResourceItemList;
    private int workerSliderMax;
    private int optCount;

    /// <summary>
    /// Running sum of the negated amounts passed to RecordAndChangeWorkers. For example, +3 for one
    /// worker and -1 for another gives -2. The setter re-evaluates the save dialog after every
    /// change.
    /// </summary>
    private int changedCivilianForWorkers;
    public int ChangedCivilianForWorkers {
        get {
            return changedCivilianForWorkers;
        }
        set {
            changedCivilianForWorkers = value;
            UpdateSaveDialogStateForWorkers();
        }
    }

    private GameObject workerItemPrefab;
    private GameObject workerAnimPrefab;
    private Vector3 workerPos = new Vector3();
    /// <summary>
    /// Pooled figures created by InitWorkerAnim; workerPosY holds their rest heights, sorted in
    /// descending order.
    /// </summary>
    private List<GameObject> workerAnims = new List<GameObject>(WORKER_COUNT_MAX);
    private List<int> workerPosY = new List<int>(WORKER_COUNT_MAX);
    /// <summary>
    /// Count of figures dropped so far, which is also the index of the next figure to drop.
    /// </summary>
    private int workerPosYIndex;
    /// <summary>
    /// Figures appear at a random x inside ±30% of BattleUI.ARMY_INIT_POS_X.
    /// </summary>
    private int appearRangeMin;
    private int appearRangeMax;
    /// <summary>
    /// None means idle, Drop is set after a figure is dropped, Run is set by WorkerStartRun;
    /// UpdateArmyPos does nothing while the state is None.
    /// </summary>
    private WorkerMoveState workerMoveState;
    public enum WorkerMoveState {
        None,
        Drop,
        Run,
    }

    void Start()
    {
        //save this script to the static system wide ui controller
        UISystem.Instance.populationUI = this;
        //default hide the page game object
        pageGameObject.SetActive(false);

        // Leaving the page through the UI queue discards unsaved changes.
        Event_QuitQueue += HandlePopulationUIQuitQueue;
    }

    /// <summary>
    /// gameobject.SetActive must called before Init(), else the UpdateInfo() will not be called.
    /// </summary>
    public void Init()
    {
        workerItemPrefab = Resources.Load("Prefab/WorkerItem") as GameObject;
        workerAnimPrefab = Resources.Load("Animation/Worker/Worker", typeof(GameObject)) as GameObject;
        gainResourceItemPrefab = Resources.Load("Prefab/ResourceItem") as GameObject;

        gainResourceItemList = new List<ResourceItem>(GameSystem.Workers.Count);

        // We have to create this list when all the data are loaded!
        workerItemList = new List<WorkerItem>(GameSystem.Workers.Count);
        // Civilians are the pool that workers are taken from, so they are shown in
        // civilianNumberLabel rather than as a row. Locked workers get their row later through
        // WorkerUnlock.
        foreach (WorkerId id in GameSystem.Workers.Keys) {
            if (id == WorkerId.Civilian) {
                continue;
            }
            Worker worker = GameSystem.Workers[id];
            int limit = worker.Building.WorkerLimit;
            if (limit <= 0) {
                // building not unlocked
                worker.Event_Unlock += WorkerUnlock;
            } else {
                AddWorker(worker);
            }
        }

        // Rows are added as children, so the tables have to be laid out again once the loop has
        // finished.
        ResetWorkerAndResourcePanelPos();

        GameSystem.Instance.Event_TotalPopulationChanged += TotalPopulationChanged;
        GameSystem.Instance.Event_ResourceSyncFinished += ResumeChangeAfterResourceSync;
        GameSystem.Instance.Event_ReenterGame_Finished += ClearChangeAfterReenterGameFinished;
        //react when UIManager move this ui down in stack
        Event_QuitQueue += delegate(BaseUI a) {
            UISystem.Instance.mainUI.ExpandResourceItems(false);
        };
    }

    void Update()
    {
        if (IsVisible) {
            if (GameSystem.GameState == GameState.Menu) {
                // Seconds left in a 60-second production cycle, truncated. For example, a timer of
                // 42.7 gives 17.3, which becomes 17.
                int timeLeft = (int)(60f - GameSystem.GameCircleTimer);
                gainResourceTimeInfoLabel.text = string.Format(LocalizationTool.GetText("population_output"), timeLeft);
            }
            UpdateArmyPos();
        }
    }

    /// <summary>
    /// Each worker gets a row under workerTable and a resource-rate row under resourceRateTable.
    /// The resource row shows the signed production rate of the resource mapped from the worker's
    /// id through workerToResource.
    /// </summary>
    private void AddWorker(Worker worker) {
        if (addedWorkerDict.ContainsKey(worker)) {
            return;
        }
        addedWorkerDict.Add(worker, true);

        GameObject workerItemGo = NGUITools.AddChild(workerTable.gameObject, workerItemPrefab);
        workerItemGo.name = string.Format("WorkerItem_{0}", (int)worker.Id);
        WorkerItem workerItem = workerItemGo.GetComponent<WorkerItem>();
        workerItem.WorkerId = worker.Id;
        workerItem.Worker = worker;
        workerItemList.Add(workerItem);
        workerItem.UpdateInfo();
        workerItem.Event_WorkerInDecreaseBtnOnClick += WorkerInDecreaseBtnOnClick;

        GameObject resPps = NGUITools.AddChild(resourceRateTable.gameObject, gainResourceItemPrefab);
        resPps.name = string.Format("ResourceItem_{0}", GameSystem.workerDatas.dict[(int)worker.Id].ProduceResource);
        // Dragging the item then scrolls the resource list instead of being swallowed by the item.
        resPps.GetComponent<UIDragScrollView>().scrollView = resourceScrollView;
        ResourceItem resourceItem = resPps.GetComponent<ResourceItem>();
        resourceItem.Resource = GameSystem.Resources[GameSystem.workerToResource[worker.Id]];
        gainResourceItemList.Add(resourceItem);
        resourceItem.ResourceNumberType = ResourceNumberType.SyncProduceRate;
        resourceItem.DisplayNumberSign = true;
    }

    /// <summary>
    /// Lays each table out at once and flags it to reposition again on its next update, then
    /// scrolls the parent UIScrollView back to the start; the table's parent has to carry a
    /// UIScrollView.
    /// </summary>
    private void ResetWorkerAndResourcePanelPos() {
        workerTable.Reposition();
        workerTable.repositionNow = true;
        workerTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        resourceRateTable.Reposition();
        resourceRateTable.repositionNow = true;
        resourceRateTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// On show, both lists scroll back to the start and the civilian count is refreshed; the
    /// Event_QuitQueue handler from Init collapses the resource items again.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible) {
            // Reset scroll view
            workerTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();
            resourceRateTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();

            UpdateCivilianInfo();
            UISystem.Instance.mainUI.ExpandResourceItems(true);
        }
    }

    /// <summary>
    /// Updates the civilian info
    /// </summary>
    public void UpdateCivilianInfo()
    {
        civilianNumberLabel.text = GameSystem.Workers[WorkerId.Civilian].PopulationCount.ToString();
    }

    public void ButtonSaveOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_worker_confirm);
        // The reply arrives in BuildingHandlerDispatchPeople.
        NetworkManager.DispatchPeople(BuildingHandlerDispatchPeople);
    }

    public void ButtonCancelOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Reverts the local counts before the label is refreshed, so the label shows the restored
        // civilian number.
        ResetWorkers();
        UpdateCivilianInfo();
    }

    /// <summary>
    /// Reads a reply with code, changeArmys entries of armyid and people, and an equip object whose
    /// eids and nums arrays pair up by index.
    /// </summary>
    public void ArmyHandlerArmyDispatch(SimpleJson.JsonObject data)
    {

        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ArmyHandlerArmyDispatch --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK)
        {
            SimpleJson.JsonArray changedArmys = data["changeArmys"] as SimpleJson.JsonArray;
            List<ArmyId> armyIdList = new List<ArmyId>();
            List<int> numList = new List<int>();
            foreach (SimpleJson.JsonObject changedArmyData in changedArmys)
            {
                armyIdList.Add((ArmyId)Convert.ToInt32(changedArmyData["armyid"]));
                numList.Add(Convert.ToInt32(changedArmyData["people"]));
            }
            SimpleJson.JsonObject changedEquipment = data["equip"] as SimpleJson.JsonObject;
            SimpleJson.JsonArray eidList = changedEquipment["eids"] as SimpleJson.JsonArray;
            SimpleJson.JsonArray equNumList = changedEquipment["nums"] as SimpleJson.JsonArray;

            List<ResourceId> rIdList = new List<ResourceId>();
            List<int> equipNumList = new List<int>();
            for (int i = 0; i < eidList.Count; i++)
            {
                rIdList.Add((ResourceId)Convert.ToInt32(eidList[i]));
            }
            for (int i = 0; i < equNumList.Count; i++)
            {
                equipNumList.Add(Convert.ToInt32(equNumList[i]));
            }
        }

    }

    /// <summary>
    /// On success the server's numbers replace the local ones, so pending changes are cleared
    /// without being reverted. On failure the local changes are undone before trying to reconnect.
    /// </summary>
    public void BuildingHandlerDispatchPeople(SimpleJson.JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("BuildingHandlerBuildingDispatch --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK)
        {
            // Last resource sync time
            object tmpObject;
            // lastSync is optional; the stored sync time changes only when the reply contains it.
            if (data.TryGetValue("lastSync", out tmpObject)) {
                GameSystem.LastResourceSyncTime = Convert.ToInt64(data["lastSync"]);
            }

            // People list
            SimpleJson.JsonArray PeopleList = data["people"] as SimpleJson.JsonArray;
            // Each people entry sets the count of worker wid to num; workers not listed keep their
            // local count.
            foreach (SimpleJson.JsonObject PersonData in PeopleList)
            {
                GameSystem.Workers[(WorkerId)Convert.ToInt32(PersonData["wid"])].PopulationCount =
                    Convert.ToInt32(PersonData["num"]);
            }
            GameSystem.Workers[WorkerId.Civilian].PopulationCount = Convert.ToInt32(data["civilian"]);
            ClearChangedWorkers();
            UpdateCivilianInfo();
            if (TutorialManager.CurrentIndex == TutorialManager.Index_SaveDispatchWorker) {
                TutorialManager.NextStep();
            }

        }
        else
        {
            ResetWorkers();
            NetworkManager.Instance.TryReconnect();
        }
    }

    /// <summary>
    /// store the worker resources which changed and execute the workerChange
    /// </summary>
    /// <param name="whichId"></param>
    /// <param name="amount"></param>
    public void RecordAndChangeWorkers(WorkerId whichId, int amount)
    {
        // Civilian changes are tracked through ChangedCivilianForWorkers, and None has no worker
        // to dispatch.
        if (whichId == WorkerId.None || whichId == WorkerId.Civilian) {
            return;
        }

        if (changedWorkers.ContainsKey(whichId))
        {
            changedWorkers[whichId] += amount;
        }
        else
        {
            changedWorkers.Add(whichId, amount);
        }

        // For example, +2 then -2 removes the entry, which lets UpdateSaveDialogStateForWorkers
        // hide the dialog once no entries remain.
        if (changedWorkers[whichId] == 0)
        {
            changedWorkers.Remove(whichId);
        }

        GameSystem.DispatchWorker(whichId, amount);

        // Comes after changedWorkers is updated because the setter's dialog check reads
        // changedWorkers.Count.
        ChangedCivilianForWorkers -= amount;
    }

    /// <summary>
    /// Undoes each pending change. For example, {A:+3} with a civilian delta of -3 leads to
    /// DispatchWorker(A, -3) and then DispatchWorker(Civilian, +3). Clearing the dictionary before
    /// resetting the delta lets the setter hide the dialog.
    /// </summary>
    public void ResetWorkers()
    {
        foreach (KeyValuePair<WorkerId, int> kv in changedWorkers)
        {
            if (kv.Key != WorkerId.Civilian) {
                GameSystem.DispatchWorker(kv.Key, -kv.Value);
            }
        }
        changedWorkers.Clear();

        GameSystem.DispatchWorker(WorkerId.Civilian, -ChangedCivilianForWorkers);
        ChangedCivilianForWorkers = 0;
    }

    /// <summary>
    /// Forgets pending changes without touching the counts; used after the server has confirmed or
    /// the game has been re-entered.
    /// </summary>
    public void ClearChangedWorkers()
    {
        changedWorkers.Clear();
        ChangedCivilianForWorkers = 0;
    }

    /// <summary>
    /// A sync that overwrote the civilian resource would drop the unsaved assignments, so each
    /// pending change is subtracted again. For example, {A:+3, B:-1} changes civilians by -3 and
    /// then by +1.
    /// </summary>
    public void ResumeChangeAfterResourceSync( List<ResourceId> syncedResourceIdList)
    {
        if (syncedResourceIdList.Contains(ResourceId.Civilian))
        {
            foreach (KeyValuePair<WorkerId, int> kv in changedWorkers)
            {
                GameSystem.ChangeResourceCount(ResourceId.Civilian, -kv.Value);
            }
        }
    }

    /// <summary>
    /// Save dialog callback: true saves, false cancels and flies all figures back up.
    /// </summary>
    private void ComfirmSaveDialog(bool result)
    {
        if (result)
        {
            ButtonSaveOnClick();
        }
        else
        {
            ButtonCancelOnClick();
            AllWorkerAnimBack();
        }
    }

    public void TotalPopulationChanged()
    {
        UpdateCivilianInfo();
    }

    /// <summary>
    /// A non-zero civilian delta shows the dialog. The dialog is hidden only when no worker entries
    /// remain. With +1 to A and -1 to B the delta is 0 but two entries remain, so a visible dialog
    /// stays visible.
    /// </summary>
    public void UpdateSaveDialogStateForWorkers()
    {
        if (changedCivilianForWorkers != 0)
        {
            UISystem.ShowSaveDialog(ComfirmSaveDialog);
        }
        else if (changedWorkers.Count < 1 && UISystem.Instance.saveDialog.IsVisible)
        {
            UISystem.Instance.saveDialog.Show(false);
        }
    }

    /// <summary>
    /// Event_Unlock passes a Population, which is cast to Worker; the tables are laid out again for
    /// the new rows.
    /// </summary>
    private void WorkerUnlock(Population population) {
        // cast Population to Worker
        AddWorker(population as Worker);
        ResetWorkerAndResourcePanelPos();
    }

    void HandlePopulationUIQuitQueue (BaseUI baseUI)
    {
        ButtonCancelOnClick();
        UISystem.CloseSaveDialog();
    }
    #region Civilian Description
    static Action<BaseUI> ph;
    /// <summary>
    /// 市民介绍对话框
    /// </summary>
    public void CivilianButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowWorkerDescDialog(GameSystem.Workers[WorkerId.Civilian]);
    }
    #endregion

    /// <summary>
    /// After re-entering the game, pending changes are forgotten without reverting them and the
    /// dialog is hidden.
    /// </summary>
    private void ClearChangeAfterReenterGameFinished()
    {
        UISystem.Instance.saveDialog.Show(false);
        ClearChangedWorkers();
    }

    //** Worker Anim

    public void InitWorkerAnim() {
        // The pool is created under topScene at x=400 and mirrored with scale.x=-1. The heights
        // are sorted after placement, so figure i reaches height workerPosY[i] only when
        // AddNewWorker or ResetAnimPos sets it.
        appearRangeMin = -(int)(BattleUI.ARMY_INIT_POS_X * 0.3f);
        appearRangeMax = (int)(BattleUI.ARMY_INIT_POS_X * 0.3f);
        for (int i = 0; i < WORKER_COUNT_MAX; i++) {
            workerAnims.Add(NGUITools.AddChild(topScene, workerAnimPrefab));
            workerPosY.Add(WORKER_DROP_HEIGHT + RandomTool.IntRange(-5, WORKER_POS_Y));
            workerAnims[i].AddComponent<ActorJumpRun>();
            workerAnims[i].GetComponent<ActorJumpRun>().JumpSpeed = 20;
            workerPos = workerAnims[i].transform.localPosition;
            workerPos.x = 400;
            workerPos.y = workerPosY[i];
            workerAnims[i].transform.localPosition = workerPos;
            Vector3 scale = workerAnims[i].transform.localScale;
            scale.x = -1;
            workerAnims[i].transform.localScale = scale;
        }
        workerPosY.Sort(SortFunc);
        ResetWorkerAnimIndex();
    }
    public int SortFunc(int a, int b) {
        // Descending order, so lower pool indices get higher rest heights.
        return b - a;
    }
    /// <summary>
    /// Rewinds the drop index and disables every ActorJumpRun after rebasing its start position on
    /// the figure's current position.
    /// </summary>
    public void ResetWorkerAnimIndex() {
        workerPosYIndex = 0;
        EnableAnimScript(false);
    }
    /// <summary>
    /// Each figure tweens up by WORKER_DROP_HEIGHT over 0.2s with staggered delays of 0.02, 0.04,
    /// up to 0.40s for 20 figures. Every finished tween calls WorkerFlyFinish by name on this
    /// object.
    /// </summary>
    public void AllWorkerAnimBack() {
        ResetWorkerAnimIndex();
        float posOffset = 0;
        foreach (GameObject go in workerAnims) {
            workerPos = go.transform.localPosition;
            TweenPosition tp = TweenPosition.Begin(go, 0.2f, workerPos);
            workerPos.y += WORKER_DROP_HEIGHT;
            tp.to = workerPos;
            posOffset += 0.02f;
            tp.delay = posOffset;
            tp.eventReceiver = gameObject;
            tp.callWhenFinished = "WorkerFlyFinish";
        }
    }
    public void WorkerFlyFinish(){
        // Runs once per finished tween and snaps every figure back to its rest height each time.
        ResetAnimPos();
    }
    /// <summary>
    /// Resets each ActorJumpRun, takes its current position as its start, sets RunSpeed to -200,
    /// and then enables or disables it.
    /// </summary>
    public void EnableAnimScript(bool enable) {
        foreach (GameObject go in workerAnims) {
            ActorJumpRun ajr = go.GetComponent<ActorJumpRun>();
            ajr.Reset();
            ajr.StartPos = ajr.transform.localPosition;
            ajr.RandomFactor(false);
            ajr.RunSpeed = -200;
            ajr.enabled = enable;
        }
    }
    /// <summary>
    /// Only y is restored; x stays wherever the figure last was.
    /// </summary>
    public void ResetAnimPos() {
        for (int i = 0; i < WORKER_COUNT_MAX; i++) {
            workerPos = workerAnims[i].transform.localPosition;
            workerPos.y = workerPosY[i];
            workerAnims[i].transform.localPosition = workerPos;
        }
    }
    public void WorkerInDecreaseBtnOnClick(bool increase) {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
    }

    /// <summary>
    /// Increase drops the next unused figure: random x, rest height, a depth band of AnimLayerCount
    /// layers that grows with the index, then a 0.3s tween down by WORKER_DROP_HEIGHT. If the
    /// previous batch was running, the index goes back to 0 and every figure returns to its rest
    /// height. Decrease flies the last dropped figure back up and steps the index back.
    /// </summary>
    public void AddNewWorker(bool increase){
        if (increase) {
            if (workerPosYIndex < WORKER_COUNT_MAX) {
                workerPos = workerAnims[workerPosYIndex].transform.localPosition;
                workerPos.x = RandomTool.IntRange(appearRangeMin, appearRangeMax);
                workerPos.y = workerPosY[workerPosYIndex];
                workerAnims[workerPosYIndex].transform.localPosition = workerPos;
                workerAnims[workerPosYIndex].GetComponent<AnimDepth>().RootDepth = workerPosYIndex * workerAnims[workerPosYIndex].GetComponent<AnimDepth>().AnimLayerCount;
                TweenPosition tp = TweenPosition.Begin(workerAnims[workerPosYIndex], 0.3f, workerPos);
                workerPos.y -= WORKER_DROP_HEIGHT;
                tp.to = workerPos;
                tp.delay = 0;
                workerPosYIndex++;
                //reset
                if (workerMoveState == WorkerMoveState.Run) {
                    ResetWorkerAnimIndex();
                    ResetAnimPos();
                }
                workerMoveState = WorkerMoveState.Drop;
            }
        } else {
            if (workerPosYIndex > 0) {
                workerPos = workerAnims[workerPosYIndex - 1].transform.localPosition;
                TweenPosition tp = TweenPosition.Begin(workerAnims[workerPosYIndex - 1], 0.3f, workerPos);
                workerPos.y += WORKER_DROP_HEIGHT;
                tp.to = workerPos;
                tp.delay = 0;
                tp.callWhenFinished = "WorkerFlyFinish";
                workerPosYIndex--;
            }
        }
    }

    /// <summary>
    /// Sets every figure running; UpdateArmyPos then watches them each frame.
    /// </summary>
    public void WorkerStartRun() {
        EnableAnimScript(true);
        workerMoveState = WorkerMoveState.Run;
    }

    /// <summary>
    /// Called every frame while the page is visible. Once every figure's x is below -450, the state
    /// becomes None, the index and scripts are reset and the figures return to their rest heights;
    /// x stays off to the side until the next drop.
    /// </summary>
    public void UpdateArmyPos() {
        if (workerMoveState == WorkerMoveState.None) {
            return;
        }
        bool outOfSthg = true;
        foreach (GameObject go in workerAnims) {
            if (go.transform.localPosition.x >= -450) {
                outOfSthg = false;
                break;
            }
        }
        if (outOfSthg) {
            workerMoveState = WorkerMoveState.None;
            ResetWorkerAnimIndex();
            ResetAnimPos();
            return;
        }   
    }
}
