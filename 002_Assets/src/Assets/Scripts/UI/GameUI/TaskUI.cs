/*
 * Shows three task lists, for task types 1, 2 and 3, as tabs, along with a detail panel for the
 * selected task and red dots for notified task IDs. Tasks arrive through InitTaskData at setup and
 * through AddNewTask from server replies, each sorted into a list by taskData.Type. ToggleButton
 * picks a list; RefreshTaskList sorts it, selects its first task, and moves pooled TaskItem views
 * between the recycle parent and the grid to match its count. A UIWrapContent fills rows through
 * OnItemInitialized using negative real indices, and LateUpdate re-toggles it once after a list
 * change. Init creates the pool and hooks the wrap content, so lists shown before it have no rows.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;

public class TaskUI : BaseUI
{
    /// <summary>
    /// InitTaskItems creates exactly this many views, and AddTaskItem stops once the pool is empty,
    /// so the grid never holds more.
    /// </summary>
    public const int Max_Item_Count = 11;
    /// <summary>
    /// Raised by the CurrentSelectedTask setter after the detail panel has been repainted.
    /// </summary>
    public System.Action Event_CurrentTaskChanged;

    public UISprite majorRedPointSprite;
    public UISprite minorRedPointSprite;
    public UISprite delegateRedPointSprite;
    public UILabel titleLabel;
    public UIWrapContent wrapContent;
    public UIGrid grid;
    public UIScrollView scrollView;
    public GameObject recycle;
    public TaskListComponent[] taskListComponents;
    /// <summary>
    /// Indices 0, 1 and 2 follow the tab order used by ToggleButton: type 1, type 2, type 3.
    /// </summary>
    public UISprite[] pressSprites = new UISprite[3];
    public UISprite[] unpressSprites = new UISprite[3];
    public UILabel[] pressLabels = new UILabel[3];
    public UILabel[] unpressLabels = new UILabel[3];

    public GameObject noTaskObject;
    public UISprite xiaoChanNaughtyFaceSprite;

    //detail
    public GameObject taskInfoObject;
    public UILabel taskIntroLabel; //任务介绍
    public TaskHeadIconForScaleItem taskOwnerIcon;  //任务发布者
    public UILabel taskTargetLabel;   //任务 达成目标
    public UILabel taskProgressLabel;
    public MailAttachmentItem[] taskBonusIcons; //任务奖励
    public TaskActionButton taskActionButton; //任务动作type
    public TaskInstance_Old viewingTaskInstance;
    //===========

    //for UI        
    List<Task> mMajorTaskList = new List<Task>();
    /// <summary>
    /// Each list holds tasks of one taskData.Type (1, 2 or 3); other types are dropped when tasks
    /// are added.
    /// </summary>
    List<Task> mMinorTaskList = new List<Task>();
    List<Task> mDelegateTaskList = new List<Task>();
    
    /// <summary>
    /// A non-empty list lights its own tab dot; any non-empty list lights the city task dot.
    /// </summary>
    private List<int> mNotifiedMajorTaskIdList = new List<int>();
    private List<int> mNotifiedMinorTaskIdList = new List<int>();
    private List<int> mNotifiedDelegateTaskIdList = new List<int>();

    /// <summary>
    /// FIFO pools: AddTaskItem and RecycleTaskItem always take the oldest view from their queue.
    /// </summary>
    private Queue<TaskItem> mRecycledTaskItemQueue = new Queue<TaskItem>();
    private Queue<TaskItem> mUsedTaskItemQueue = new Queue<TaskItem>();

    Task mCurrentSelectedTask = null;
    /// <summary>
    /// Holds the same reference as one of the three lists, which lets AddNewTask tell by reference
    /// whether the shown list changed.
    /// </summary>
    List<Task> mCurrentSelectedTaskList; //list points to one of the list above, used in OnItemInitialized

    /// <summary>
    /// Chosen by UpdateTaskButton as TaskComplete, TaskJump or null, and run by
    /// OnTaskDetailButtonClick.
    /// </summary>
    System.Action taskDetailButtonClickAction; //cache it for efficiency
    /// <summary>
    /// Set by MarkAsTaskListChanged and cleared by LateUpdate after one re-toggle.
    /// </summary>
    bool mNeedReposition = false;




    public Task CurrentSelectedTask
    {
        get { return mCurrentSelectedTask; }
        // Unhooks the old task first, so progress events from a task no longer shown cannot
        // repaint the panel; reassigning the same task leaves exactly one pair of handlers.
        set
        {
            //remove handler on changed property
            if (mCurrentSelectedTask != null)
            {
                mCurrentSelectedTask.Event_TaskProcessChanged -= UpdateTaskButton;
                mCurrentSelectedTask.Event_TaskProcessChanged -= UpdateTaskProcess;
            }

            mCurrentSelectedTask = value;

            //regist handler on changed property
            if (mCurrentSelectedTask != null)
            {
                mCurrentSelectedTask.Event_TaskProcessChanged += UpdateTaskButton;
                mCurrentSelectedTask.Event_TaskProcessChanged += UpdateTaskProcess;
            }

            // With null, this hides the detail panel instead of filling it.
            UpdateAllTaskDetails();
            //send current task changed event
            if (Event_CurrentTaskChanged != null)
            {
                Event_CurrentTaskChanged();
            }

        }
    }
   
    // Use this for initialization
    void Start()
    {
        UISystem.Instance.taskUI = this;
        pageGameObject.SetActive(false);
    }

    private void LateUpdate()
    {
        // Turning the wrap content off and back on restores its previous active state; running it
        // in LateUpdate means several marks in one frame cost one re-toggle.
        if (IsVisible && mNeedReposition)
        {
            bool isActive = wrapContent.gameObject.activeSelf;
            wrapContent.gameObject.SetActive(false);
            wrapContent.gameObject.SetActive(isActive);
            mNeedReposition = false;
        }
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            // Each opening goes back to the first tab and rebuilds that list.
            ToggleButton(0);
        }
    }

    /// <summary>
    /// Init this instance.call when got user's info
    /// </summary>
    public void Init()
    {       
        // Hooked before any list is shown so rows are bound from the first refresh.
        wrapContent.onInitializeItem += OnItemInitialized;

        InitTaskItems(); //need inited first

        // Sets the city dot from whatever notices were recorded before Init.
        UISystem.Instance.cityUI.ShowTaskDot(mNotifiedMajorTaskIdList.Count > 0 || mNotifiedMinorTaskIdList.Count > 0 || mNotifiedDelegateTaskIdList.Count > 0);
    }

    /// <summary>
    /// show the given task list
    /// </summary>
    /// <param name="whichList"></param>
    private void RefreshTaskList(List<Task> whichList)
    {
        mCurrentSelectedTaskList = whichList;
        // Sorts in place, so the stored list itself keeps ascending task ID order; the first task
        // selected below is the lowest ID.
        mCurrentSelectedTaskList.Sort(SortByTaskId);
        //set first task selected by default
        //use refresh rather than the individual set way
        if (mCurrentSelectedTaskList.Count > 0)
        {
            CurrentSelectedTask = mCurrentSelectedTaskList[0];
        }
        else
        {
            CurrentSelectedTask = null;
        }

        // Example: 7 tasks with 3 views in use gives numDiff 4, so four views are added; 2 tasks
        // with 5 in use gives -3, so three are recycled. Adding stops once the pool is empty.
        int numDiff = whichList.Count - mUsedTaskItemQueue.Count;
        if (numDiff > 0)
        {
            for (int i = 0; i < numDiff; i++)
            {
                AddTaskItem();
            }
        }
        else
        {
            for (int i = 0; i < -numDiff; i++)
            {
                RecycleTaskItem();
            }
        }

        // Rows use real indices 0 down to -(Count-1), which OnItemInitialized negates; with 4
        // tasks minIndex is -3, mapping indices 0..-3 to list positions 0..3.
        wrapContent.minIndex = -(mCurrentSelectedTaskList.Count - 1);
        wrapContent.SortBasedOnScrollMovement();
        scrollView.ResetPosition();
        // Sorting again after ResetPosition binds the rows to the reset scroll position.
        wrapContent.SortBasedOnScrollMovement();

        MarkAsTaskListChanged();

        if(mCurrentSelectedTaskList != null && mCurrentSelectedTaskList.Count > 0)
        {
            noTaskObject.SetActive(false);
        }
        else
        {
            // With an empty list, the no-task object appears, and the face sprite flips visibility
            // on each such refresh.
            noTaskObject.SetActive(true);
            //调试用，随便放表情使用
            xiaoChanNaughtyFaceSprite.gameObject.SetActive(!xiaoChanNaughtyFaceSprite.gameObject.activeSelf);


        }
    }

    /// <summary>
    /// change flag to update on the LateUpdate
    /// </summary>
    void MarkAsTaskListChanged()
    {
        mNeedReposition = true;
    }
    #region Item related
    /// <summary>
    /// 供UIWrapContent调用的,设置数据的
    /// </summary>
    /// <param name="itemObj"></param>
    /// <param name="wrapIndex"></param>
    /// <param name="realIndex"></param>
    void OnItemInitialized(GameObject itemObj, int wrapIndex, int realIndex)
    {
        // Rows whose negated index falls outside the list keep their previous task.
        if (-realIndex >= 0 && -realIndex < mCurrentSelectedTaskList.Count)
        {
            itemObj.GetComponent<TaskItem>().Task = mCurrentSelectedTaskList[-realIndex];
            // Lets the scroll view recompute its extents after a row's content changes.
            scrollView.InvalidateBounds();
        }
    }

    private void InitTaskItems()
    {
        GameObject itemTmp = Resources.Load("Prefab/TaskItem") as GameObject;
        for (int i = 0; i < Max_Item_Count; i++)
        {
            // All views start parked under the recycle object until AddTaskItem moves them into
            // the grid.
            GameObject obj = NGUITools.AddChild(recycle, itemTmp);
            TaskItem item = obj.GetComponent<TaskItem>();
            mRecycledTaskItemQueue.Enqueue(item);
        }

    }

    private void AddTaskItem()
    {
        if (mRecycledTaskItemQueue.Count > 0)
        {
            TaskItem item = mRecycledTaskItemQueue.Dequeue();
            mUsedTaskItemQueue.Enqueue(item);
            item.transform.parent = grid.transform;
        }
    }

    private void RecycleTaskItem()
    {
        if (mUsedTaskItemQueue.Count > 0)
        {
            TaskItem item = mUsedTaskItemQueue.Dequeue();
            mRecycledTaskItemQueue.Enqueue(item);
            // Takes the oldest used view rather than the last row; the wrap content rebinds rows
            // after the list change.
            item.transform.parent = recycle.transform;
        }
    }
    #endregion

    #region task detail related
    private void UpdateAllTaskDetails()
    {
        if(CurrentSelectedTask != null)
        {
            taskInfoObject.SetActive(true);
            UpdateTaskDescripton();
            UpdateTaskProcess();
            UpdateTaskRewards();
            UpdateTaskButton();
        }
        else
        {
            taskInfoObject.SetActive(false);
        }
    }

    //任务介绍 & 任务发布者
    private void UpdateTaskDescripton()
    {
        // The text key is built from the ID, e.g. task 102 reads "task_intro_102".
        taskIntroLabel.text = LocalizationTool.GetText(string.Format("task_intro_{0}", CurrentSelectedTask.taskId));
        UIAtlas atlas;
        string iconName;
        // Resolves the publisher type and value into an icon name and atlas through out
        // parameters.
        HeadIconChoosingUI.TranslatePublisherToHeadicon(CurrentSelectedTask.taskData.PublisherType,
            CurrentSelectedTask.taskData.PublisherValue, out iconName, out atlas);
        taskOwnerIcon.Reset(iconName, atlas);
    }

    //任务条件
    private void UpdateTaskProcess()
    {
        taskTargetLabel.text = LocalizationTool.GetText(string.Format("task_target_{0}", CurrentSelectedTask.taskId));
        // Shown as current over target, e.g. "3/5"; the color below changes once the task counts
        // as finished.
        taskProgressLabel.text = string.Format("{0}/{1}", CurrentSelectedTask.CurrentTaskProcess, CurrentSelectedTask.TargetTaskProcess);
        if (CurrentSelectedTask.IsFinished)
        {
            taskProgressLabel.color = Constant.ColorByteToFloat(31, 124, 19,255);
        }
        else
        {
            taskProgressLabel.color = Constant.ColorByteToFloat(228, 0, 0,255);
        }
    }

    private void UpdateTaskRewards()
    {

        int rewardId = CurrentSelectedTask.taskData.TaskReward;
        GiftData giftData = DataManager.GetGiftData(rewardId);

        // There are four reward slots, so taskBonusIcons needs at least four entries; rewards past
        // the fourth are not shown, and unused slots are hidden.
        for (int t = 0; t < 4; t++)
        {
            MailAttachmentItem item = taskBonusIcons[t];
            if (t < giftData.RewardList.Count)
            {
                GOLib.ExtendType.Pair<int, GOLib.ExtendType.Pair<int, int>> reward = giftData.RewardList[t];
                item.gameObject.SetActive(true);
                // d1 is cast to ItemType; d2 supplies the other two Reset arguments.
                item.Reset(reward.d2.d1, (ItemType)reward.d1, reward.d2.d2);
            }
            else
            {
                item.gameObject.SetActive(false);
            }

        }
    }

    //任务按钮
    private void UpdateTaskButton()
    {
        // This also runs as a progress-change handler, so it returns early when no task is
        // selected.
        if(CurrentSelectedTask == null)
        {
            return;
        }
        // A finished task takes precedence over a jump target; only an unfinished task with Jump 0
        // gets a disabled button.
        if (CurrentSelectedTask.IsFinished)
        {
            if (CurrentSelectedTask.taskData.TargetType == 4) //提交道具
                taskActionButton.TaskState = TaskActionButton.State.Submit;
            else
                taskActionButton.TaskState = TaskActionButton.State.Finish;
            taskDetailButtonClickAction = TaskComplete;
        }
        else if (CurrentSelectedTask.taskData.Jump != 0) //有跳转
        {
            taskActionButton.TaskState = TaskActionButton.State.Jump;
            taskDetailButtonClickAction = TaskJump;
        }
        else
        {
            taskActionButton.TaskState = TaskActionButton.State.Disable;
            taskDetailButtonClickAction = null;
        }
    }
    #endregion 

    /// <summary>
    /// Raises the new task added event.
    /// </summary>
    public void OnNewTaskAdded(TaskInstance_Old taskInstance)
    {
        // The task argument is not used; the dot comes only from Task_Old's notice check.
        UISystem.Instance.cityUI.ShowTaskDot(Task_Old.Instance.CheckNeedNotice());
    }

    /// <summary>
    /// Raises the task finished event.
    /// </summary>
    public void OnTaskFinished(TaskInstance_Old taskInstance, JsonObject reward)
    {
        //show getting reward window
        Debug.LogWarning("完成任务:" + taskInstance.metaData.ID);
        UISystem.ShowRewardDialog(
            LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"),
            ItemHelper.ReceiveItems(reward)); //actually receive here
        UISystem.Instance.cityUI.ShowTaskDot(Task_Old.Instance.CheckNeedNotice());
    }

    public void OnTaskDetailButtonClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Nothing happens when no task is selected or the current state gives the button no
        // action.
        if (CurrentSelectedTask != null && taskDetailButtonClickAction != null)
            taskDetailButtonClickAction();
    }

    private void TaskComplete()
    {
        if (CurrentSelectedTask != null)
            CurrentSelectedTask.CompleleTask();
    }

    private void TaskJump()
    {
        if (CurrentSelectedTask != null)
            CurrentSelectedTask.Jump();
    }

    public void MajorTaskTabOnclick()
    {
        ToggleButton(0);
    }

    public void MinorTaskTabOnclick()
    {
        ToggleButton(1);
    }

    public void DelegateTaskTabOnclick()
    {
        ToggleButton(2);
    }
    
    public void BlackOnClick()
    {
        SetPageVisible(false);
    }

    /// <summary>
    /// Logs the reply; neither the OK branch nor code 500 changes any state.
    /// </summary>
    public void GetTaskDataCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetRankingDataCallback --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK)
        {
        }
        else if (code == 500)
        {
        }
    }

    private void ToggleButton(int index)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // The click sound has already played, so an out-of-range index still makes a sound but
        // changes nothing.
        if (index < 0 || index > 2)
        {
            return;
        }

        //deal with ui
        for (int i = 0; i < 3; i++)
        {
            pressSprites[i].gameObject.SetActive(false);
            unpressSprites[i].gameObject.SetActive(true);
        }

        switch (index)
        {
            case 0:
                RefreshTaskList(mMajorTaskList);
                pressSprites[0].gameObject.SetActive(true);
                break;
            case 1:
                RefreshTaskList(mMinorTaskList);
                pressSprites[1].gameObject.SetActive(true);
                break;
            case 2:
                RefreshTaskList(mDelegateTaskList);
                pressSprites[2].gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    void UpdateMajorRedPoint()
    {
        // Each red-point update also recomputes the city dot from all three lists.
        majorRedPointSprite.gameObject.SetActive(mNotifiedMajorTaskIdList.Count > 0);

        UISystem.Instance.cityUI.ShowTaskDot(mNotifiedMajorTaskIdList.Count > 0 || mNotifiedMinorTaskIdList.Count > 0 || mNotifiedDelegateTaskIdList.Count > 0);
    }

    void UpdateMinorRedPoint()
    {
        minorRedPointSprite.gameObject.SetActive(mNotifiedMinorTaskIdList.Count > 0);

        UISystem.Instance.cityUI.ShowTaskDot(mNotifiedMajorTaskIdList.Count > 0 || mNotifiedMinorTaskIdList.Count > 0 || mNotifiedDelegateTaskIdList.Count > 0);
    }

    void UpdateDelegateRedPoint()
    {
        delegateRedPointSprite.gameObject.SetActive(mNotifiedDelegateTaskIdList.Count > 0);

        UISystem.Instance.cityUI.ShowTaskDot(mNotifiedMajorTaskIdList.Count > 0 || mNotifiedMinorTaskIdList.Count > 0 || mNotifiedDelegateTaskIdList.Count > 0);
    }
    
    /// <summary>
    /// method below are called by command
    /// </summary>
    /// <param name="taskId"></param>
    /// <param name="taskType"></param>
    /// <returns></returns>
    public bool AddNotifiedTaskId(int taskId, int taskType)
    {
        // Type 1, 2 and 3 map to the three notice lists; a repeated ID or an unknown type returns
        // false with no change.
        switch (taskType)
        {
            case 1:
                if (mNotifiedMajorTaskIdList.Contains(taskId)) return false;
                mNotifiedMajorTaskIdList.Add(taskId);
                UpdateMajorRedPoint();
                return true;
            case 2:
                if (mNotifiedMinorTaskIdList.Contains(taskId)) return false;
                mNotifiedMinorTaskIdList.Add(taskId);
                UpdateMinorRedPoint();
                return true;
            case 3:
                if (mNotifiedDelegateTaskIdList.Contains(taskId)) return false;
                mNotifiedDelegateTaskIdList.Add(taskId);
                UpdateDelegateRedPoint();
                return true;
            default:
                return false;
        }
    }

    public bool RemoveNotifiedTask(int taskId, int taskType)
    {
        // Returns whether the ID was present, but the matching red points are refreshed either
        // way.
        bool retValue = false;
        switch (taskType)
        {
            case 1:
                retValue = mNotifiedMajorTaskIdList.Remove(taskId);
                UpdateMajorRedPoint();
                break;
            case 2:
                retValue = mNotifiedMinorTaskIdList.Remove(taskId);
                UpdateMinorRedPoint();
                break;
            case 3:
                retValue = mNotifiedDelegateTaskIdList.Remove(taskId);
                UpdateDelegateRedPoint();
                break;
            default:
                retValue = false;
                break;
        }
        return retValue;
    }

    public void AddNewTask(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("AddNewTask --------------- with code:{0} data:{1}", code, data));

        // Replies with any code other than CODE_OK are ignored.
        if (NetworkManager.CODE_OK == code)
        {
            JsonArray tasks = data["tasks"] as JsonArray;
            bool currentListChanged = false;

            foreach (JsonObject taskData in tasks)
            {
                if (taskData != null)
                {
                    int taskId = Convert.ToInt32(taskData["tid"]);
                    int state = Convert.ToInt32(taskData["state"]);
                    // Constructing the Task gives access to its data row, whose Type picks the
                    // list; tasks of other types are discarded.
                    Task newTask = new Task(taskId, state);
                    List<Task> whichList = null;
                    switch (newTask.taskData.Type)
                    {
                        case 1:
                            whichList = mMajorTaskList;
                            break;
                        case 2:
                            whichList = mMinorTaskList;
                            break;
                        case 3:
                            whichList = mDelegateTaskList;
                            break;
                        default:
                            break;
                    }

                    if (whichList != null)
                    {
                        bool exist = false;
                        // Duplicates are detected by taskId with a linear scan, so a resent task
                        // is not added twice.
                        for (int i = 0; i < whichList.Count; i++)
                        {
                            if (whichList[i].taskId == newTask.taskId)
                            {
                                exist = true;
                                break;
                            }
                        }

                        if (!exist)
                        {
                            whichList.Add(newTask);
                            // Compares by reference: only additions to the list now on screen
                            // trigger a refresh.
                            if (whichList == mCurrentSelectedTaskList)
                            {
                                currentListChanged = true;
                            }
                        }
                    }
                }
            }
            if (currentListChanged)
            {
                // Refreshes once after all tasks are processed instead of once per task.
                RefreshTaskList(mCurrentSelectedTaskList);
            }
        }
    }

    public void InitTaskData(JsonArray data)
    {
        JsonArray tasks = data as JsonArray;
        // Unlike AddNewTask this neither checks for duplicates nor refreshes the view; the lists
        // appear at the next ToggleButton, e.g. when the page opens.
        foreach (JsonObject taskData in tasks)
        {
            if (taskData != null)
            {
                int taskId = Convert.ToInt32(taskData["tid"]);
                int state = Convert.ToInt32(taskData["state"]);
                Task newTask = new Task(taskId, state);
                switch (newTask.taskData.Type)
                {
                    case 1:
                        mMajorTaskList.Add(newTask);
                        break;
                    case 2:
                        mMinorTaskList.Add(newTask);
                        break;
                    case 3:
                        mDelegateTaskList.Add(newTask);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    public void RemoveCompletedTask(Task whichTask, int taskType)
    {
        // Removes by reference and then switches to that task's tab, so the displayed tab follows
        // the completed task's type.
        switch (taskType)
        {
            case 1:
                mMajorTaskList.Remove(whichTask);
                ToggleButton(0);
                break;
            case 2:
                mMinorTaskList.Remove(whichTask);
                ToggleButton(1);
                break;
            case 3:
                mDelegateTaskList.Remove(whichTask);
                ToggleButton(2);
                break;
            default:
                break;
        }
    }

    private int SortByTaskId(Task a, Task b)
    {
        // Ascending by taskId, e.g. IDs 12 and 7 give 5, placing 7 first.
        return a.taskId - b.taskId;
    }

}
