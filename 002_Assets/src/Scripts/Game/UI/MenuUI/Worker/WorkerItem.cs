/*
 * Shows one worker type with a count/limit label and an adjust control that moves population
 * between the civilian pool and this worker. Assigning Worker moves the population, unlock and
 * building-limit subscriptions to the new worker and rebuilds the control's input and output
 * units. Each change is sent to the population UI, may advance a dispatch tutorial step, raises
 * Event_WorkerInDecreaseBtnOnClick and plays a sound. When the civilian pool runs dry, a dialog
 * offers to jump to that worker's building; confirmWorker carries the worker from the alert to the
 * dialog callback.
 */
using UnityEngine;
using System;

public class WorkerItem : MonoBehaviour {

    private const Single PRESSED_START_TIME = 0.3f;
    private const Single COUNT_INVERVAL = 0.07f;
    /// <summary>
    /// 包括转入和转出的行为
    /// Bool用来标明是不是转入
    /// </summary>
    public Action<Boolean> Event_WorkerInDecreaseBtnOnClick;

    public UISprite workerSprite;
    public UILabel workerNameLabel;
    public UILabel workerNumberLabel;
    public UIEventTrigger workerEventTrigger;
    public AdjustNumberControl adjustNumberControl;
    private WorkerId workerId;
    private Boolean choosed = false;
    private Worker worker;
    /// <summary>
    /// Set by AlertMsgHandler and read later by ConfirmJumpToWorkerBuilding once the dialog is
    /// answered.
    /// </summary>
    private Worker confirmWorker;

    public WorkerId WorkerId {
        get {
            return workerId;
        }
        set {
            workerId = value;
        }
    }
    public Boolean Choosed {
        get {
            return choosed;
        }
        set {
            choosed = value;
            // A chosen item is drawn at 1.2 times its normal size.
            transform.localScale = value ? Vector3.one * 1.2f : Vector3.one;
        }
    }
    public Worker Worker {
        get {
            return worker;
        }
        set {
            // Detaching the previous worker first keeps its events from redrawing this row.
            if (worker != null) {
                worker.Event_PopulationCountChanged -= PopulationCountChanged;
                worker.Event_Unlock -= WorkerUnlock;
                if (worker.Building != null) { // civillian worker的building为null
                    worker.Building.Event_WorkerLimitChanged -= WorkerLimitChanged;
                }
            }
            worker = value;
            worker.Event_PopulationCountChanged += PopulationCountChanged;
            worker.Event_Unlock += WorkerUnlock;
            worker.Building.Event_WorkerLimitChanged += WorkerLimitChanged;
            InitAdjustNumberControl();
        }
    }

    public void UpdateInfo() {
        workerNameLabel.text = worker.NameText;
        RefreshWorkerNumber();
    }
    private void ConfirmJumpToWorkerBuilding(Boolean result) {
        // Pops pages down to the main UI, then opens the building UI centered on the building of
        // the worker stored by the alert.
        UISystem.PopPageStopAt(UISystem.Instance.mainUI);
        UISystem.Instance.buildingUI.SetPageVisible(true, 0, 0);
        UISystem.Instance.buildingUI.CenterOnBuildingItem(confirmWorker.Building);
    }

    public void Update() {
    }

    public void WorkerLimitChanged(Building building) {
        RefreshWorkerNumber();
    }
    public void PopulationCountChanged(Population population) {
        RefreshWorkerNumber();
    }
    public void WorkerUnlock(Population population) {
        RefreshWorkerNumber();
    }
    public void RefreshWorkerNumber() {
        // With 3 workers in a building that allows 5, the label shows "3/5".
        workerNumberLabel.text = string.Format("{0}/{1}", Worker.PopulationCount, Worker.Building.WorkerLimit);
    }
    public void InitAdjustNumberControl() {
        adjustNumberControl.inputList.Clear();
        adjustNumberControl.outputList.Clear();
        //这里Alert什么也不做
        adjustNumberControl.Event_Alert = new Action<AlertMsg, object>((msg, obj) => { });
        adjustNumberControl.Event_Transformed = new Action<Int32>(amount => { });
        if (Worker != null) {
            // The civilian pool is registered as the input unit and this worker as the output
            // unit. Both have a lower limit of 0, and only the output is capped, at its building's
            // WorkerLimit.
            AdjustUnit civilianWorkerAU = new AdjustUnit();
            civilianWorkerAU.unitObject = GameSystem.Workers[WorkerId.Civilian];
            civilianWorkerAU.getCurrentAmount = obj => (obj as Worker).PopulationCount;
            civilianWorkerAU.getLowerLimit = obj => 0;

            adjustNumberControl.inputList.Add(civilianWorkerAU);

            AdjustUnit workerAU = new AdjustUnit();
            workerAU.unitObject = Worker;
            workerAU.getCurrentAmount = obj => (obj as Worker).PopulationCount;
            workerAU.getLowerLimit = obj => 0;
            workerAU.getUpperLimit = obj => (obj as Worker).Building.WorkerLimit;

            adjustNumberControl.outputList.Add(workerAU);
            adjustNumberControl.Event_Transformed += WorkerAmountChangeHandler;
            adjustNumberControl.Event_Alert += AlertMsgHandler;

        }
    }
    private void WorkerAmountChangeHandler(Int32 amount) {
        UISystem.Instance.populationUI.RecordAndChangeWorkers(Worker.Id, amount);

        // In any of the four dispatch tutorial steps, the tutorial advances once this worker fills
        // its building, for example a count of 5 with a limit of 5.
        if (TutorialManager.CurrentIndex == TutorialManager.Index_DispatchFarmer ||
            TutorialManager.CurrentIndex == TutorialManager.Index_DispatchMiller ||
            TutorialManager.CurrentIndex == TutorialManager.Index_DispatchWooder ||
            TutorialManager.CurrentIndex == TutorialManager.Index_DispatchRocker) {
            if (worker.PopulationCount == worker.Building.WorkerLimit) {
                TutorialManager.NextStep();
            }
        }
        // A positive amount reports true; zero or a negative amount reports false.
        if (Event_WorkerInDecreaseBtnOnClick != null)
            Event_WorkerInDecreaseBtnOnClick(amount > 0 ? true : false);

        // 这里用来额外播放声音
        if (amount != 0) {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_number_change);
        }
    }
    private void AlertMsgHandler(AlertMsg msg, object eventObject) {
        if (msg == AlertMsg.NoAlert)
            return;
        if (msg == AlertMsg.AdjustNumberResumed)
            return;
        // Reaching the output's upper limit shows nothing.
        if (msg == AlertMsg.OutputReachUpperLimitAndDoNothing) {
        }
        else if (msg == AlertMsg.InputReachLowerLimitAndDoNothing) { // 跳转 跳到这个单位所来自的building
            confirmWorker = eventObject as Worker;
            String confirmText = string.Format(LocalizationTool.GetText("worker_not_enough"), confirmWorker.NameText, confirmWorker.Building.NameText);
            UISystem.ShowDialog(confirmText, null, ConfirmStyle.Yes, XiaoChanStyle.naughty, ConfirmJumpToWorkerBuilding, null, LocalizationTool.GetText("jump_to"), string.Empty, true);
        }
    }
    public void ItemOnclick() {
        UISystem.ShowWorkerDescDialog(worker);
    }
}
