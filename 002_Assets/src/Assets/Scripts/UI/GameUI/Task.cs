/*
 * A Task binds a task id to its TaskData and to a watcher that reports progress through
 * OnTaskProcessChanged. The task is finished when current progress reaches the target, and each
 * change adds it to or removes it from taskUI's notified list. CompleleTask asks the server to
 * finish it; on CODE_OK the callback updates resources, unhooks the watcher, removes the task from
 * taskUI, shows any reward and adds follow-up tasks.
 */
using System;
using UnityEngine;
using SimpleJson;
using SLGSanGuo.DataClass;

public class Task
{
    public System.Action Event_TaskProcessChanged;
    public System.Action Event_TaskReadChanged;

    public int taskId;
    public TaskData taskData;

    private BaseTaskWatcher mTaskWatcher;

    public Task(int pTaskId, int pState)
    {
        taskId = pTaskId;
        taskData = DataManager.GetTaskData(taskId);
        mTaskWatcher = TaskWatcherCreator.CreateTaskWatcher(taskData.TargetType, taskData.TargetID, taskData.TargetValue, OnTaskProcessChanged);

        // A task whose target is already met when it is created is listed as notified right away.
        if (IsFinished)
        {
            UISystem.Instance.taskUI.AddNotifiedTaskId(taskId, taskData.Type);
        }
    }

    public int CurrentTaskProcess
    {
        // With no watcher, progress counts as 0, so the task counts as finished only when
        // TargetValue is 0 or less.
        get { return mTaskWatcher != null ? mTaskWatcher.GetCurrentProcess() : 0; }
    }

    public int TargetTaskProcess
    {
        get { return mTaskWatcher != null ? mTaskWatcher.GetTargetProcess() : taskData.TargetValue; }
    }

    public bool IsFinished
    {
        get { return CurrentTaskProcess >= TargetTaskProcess; }
    }

    public void CompleleTask()
    {
        // An unfinished task sends nothing.
        if (IsFinished)
        {
            NetworkManager.FinishTask(taskId, FinishTaskCallback);
        }
    }

    public void Jump()
    {
        UISystem.Instance.taskUI.SetPageVisible(false);
        UISystem.JumpToPage((UIPageIndex)taskData.Jump, taskData.TargetID);
    }

    private void OnTaskProcessChanged()
    {
        if (IsFinished)
        {
            UISystem.Instance.taskUI.AddNotifiedTaskId(taskId, taskData.Type);
        }
        else
        {
            UISystem.Instance.taskUI.RemoveNotifiedTask(taskId, taskData.Type);
        }

        if (Event_TaskProcessChanged != null)
        {
            Event_TaskProcessChanged();
        }
    }

    private void FinishTaskCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FinishTaskCallback --------------- with code:{0} data:{1}", code, data));
        // On any other code the task stays as it is, still listed and still watched.
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }

        // submitted resources: the count left after the server took them
        if (taskData.TargetType == 4 && data.ContainsKey("rid"))
        {
            GameSystem.SetResourceCount((ResourceId)Convert.ToInt32(data["rid"]), Convert.ToInt32(data["newNums"]));
        }

        if (mTaskWatcher != null)
        {
            // Stops the watcher from reporting changes for a completed task.
            mTaskWatcher.RemoveEventAfterTaskComplete();
        }

        UISystem.Instance.taskUI.RemoveNotifiedTask(taskId, taskData.Type);
        UISystem.Instance.taskUI.RemoveCompletedTask(this, taskData.Type);

        JsonObject reward = data["reward"] as JsonObject;
        if (reward != null)
        {
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"),
                ItemHelper.ReceiveItems(reward));
        }

        // A reply that carries tasks holds follow-up tasks; the whole reply is passed to
        // AddNewTask.
        if (data.ContainsKey("tasks"))
        {
            UISystem.Instance.taskUI.AddNewTask(data);
        }
    }
}
