/*
 * Keeps the player's active tasks in a lazily created singleton, keyed by task id. Server sync and
 * new-task pushes both feed AddNewTask, which joins static task data with a publisher head icon
 * and announces the new task. Finishing and reading are requested through NetworkManager; the
 * replies update state, fire callbacks and drop finished tasks. Progress is computed on demand
 * from a table of per-target-type getters filled by Init. CheckNeedNotice rolls completion up into
 * major, minor and daily flags.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;

#region task instance


/// <summary>
/// One active task: its static data, the publisher's head icon sprite and atlas, its state, and a
/// selected flag.
/// </summary>
public class TaskInstance_Old
{
    public TaskData metaData;
    public string headIcon;
    public UIAtlas atlas;
    public int value;
    public TaskState_Old state;   // task state

    public bool selected;
}

#endregion


public class Task_Old
{
    /// <summary>
    /// Raised by AddNewTask, FinishTaskResponse and ReadTaskResponse respectively; they start null
    /// and are null-checked before each call.
    /// </summary>
    public Action<TaskInstance_Old> OnNewTaskAdded;
    public Action<TaskInstance_Old, JsonObject> OnTaskFinished;
    public Action<TaskInstance_Old> OnTaskRead;

    /// <summary>
    /// Static, so it is shared; Update adds frame time to it.
    /// </summary>
    static float timer = 0;

    /// <summary>
    /// These start as no-op lambdas so CheckNeedNotice can invoke them without a null check. Each
    /// receives whether any task of its category is complete.
    /// </summary>
    public Action<bool> Event_MajorTask_Updated = (a) => { };
    public Action<bool> Event_MinorTask_Updated = (a) => { };
    public Action<bool> Event_DelegateTask_Updated = (a) => { };

    /// <summary>
    /// A progress getter for one target type; its argument is the task's TargetID, which several
    /// getters ignore.
    /// </summary>
    private delegate int TaskValueFun(int targetID);

    Dictionary<int, TaskValueFun> taskValuesFuns = new Dictionary<int, TaskValueFun>();

    static Action<bool> hintcityHintYellow;
    static Action<bool> hintcityHintRed;
    static Action<bool> hintcityActivityHint;

    static Task_Old instance = null;
    public static Task_Old Instance
    {
        get
        {
            // Init runs right after creation, so the getter table is filled before any progress
            // query.
            if (instance == null)
            {
                instance = new Task_Old();
                instance.Init();
            }
            return instance;
        }
    }

    Dictionary<int, TaskInstance_Old> taskInstances = new Dictionary<int, TaskInstance_Old>();
    public Dictionary<int, TaskInstance_Old> TaskInstances
    {
        // Goes through Instance, so reading this from any object returns the singleton's
        // dictionary.
        get { return Instance.taskInstances; }
    }

    public TaskInstance_Old GetTaskInstance(int taskID)
    {
        if (taskInstances.ContainsKey(taskID))
            return taskInstances[taskID];
        return null;
    }


    /// <summary>
    /// Rebuilds tasks from a sync payload, reading each entry's tid and value. The value field is
    /// passed to AddNewTask as the task state, and a repeated id replaces the earlier task.
    /// </summary>
    public static void InitSyncData(JsonArray taskArray)
    {
        foreach (JsonObject task in taskArray)
        {
            int taskId = Convert.ToInt32(task["tid"]);
            int taskValue = Convert.ToInt32(task["value"]);

            Instance.AddNewTask(taskId, taskValue);
        }
    }


    public static void Update()
    {
        // Resets the timer to 0 once it reaches 3 seconds of real time; for example, 2.9 plus 0.2
        // gives 3.1, which resets.
        timer += RealTime.deltaTime;
        if (timer >= 3.0f)
        {
            timer = 0;
        }
    }


    /// <summary>
    /// Applies a pushed task list only on CODE_OK and skips null entries. The state comes from each
    /// entry's state field, whereas InitSyncData reads value.
    /// </summary>
    public static void OnNetGotNewTask(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("RefreshTaskProgress --------------- with code:{0} data:{1}",code,data));
        if (NetworkManager.CODE_OK == code)
        {
            JsonArray taskArray = data["tasks"] as JsonArray;

            foreach (JsonObject task in taskArray)
            {
                if ( task != null )
                {
                    int taskId = Convert.ToInt32(task["tid"]);
                    int taskValue = Convert.ToInt32(task["state"]);
                    Instance.AddNewTask(taskId, taskValue);
                }
            }
        }
    }


    /// <summary>
    /// Acts only on CODE_OK, and only for a task id still held locally; replies for unknown ids
    /// change nothing.
    /// </summary>
    public void FinishTaskResponse(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("Task Finish --------------- with code:{0} data:{1}",code,data));
        if (NetworkManager.CODE_OK == code)
        {
            int taskID = Convert.ToInt32(data["tid"]);

            TaskInstance_Old task = GetTaskInstance(taskID);

            JsonObject jsonObject = data["reward"] as JsonObject;

            // 领了资源后，资源的本地是不变的，必须在这更新
            if ( task != null && task.metaData.TargetType == 4 )
            {
                // Target type 4 maps to the resource getter in Init. newNums is written as the
                // absolute count, not added to the local one.
                int resID = Convert.ToInt32( data["rid"] );
                int resCount = Convert.ToInt32( data["newNums"] );
                GameSystem.SetResourceCount( ( ResourceId )resID , resCount );
            }

            if (task != null)
            {
                // The callback runs before removal, so handlers can still look the task up by id;
                // afterwards GetTaskInstance returns null for it.
                if (OnTaskFinished != null)
                    OnTaskFinished(task, jsonObject);
                taskInstances.Remove(taskID);
            }
        }
    }

    public void ReadTaskResponse(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("Task Read --------------- with code:{0} data:{1}",code,data));
        if (NetworkManager.CODE_OK == code)
        {
            // A successful read moves the task into the Process state and then notifies
            // OnTaskRead.
            int taskID = Convert.ToInt32(data["tid"]);
            TaskInstance_Old task = GetTaskInstance(taskID);
            task.state = TaskState_Old.Process;
            if (OnTaskRead != null)
                OnTaskRead(task);
        }
    }

    /// <summary>
    /// Builds a task from DataManager's static data for taskID, resolves its head icon and casts
    /// taskState to TaskState_Old. It stores the task, replacing any task under the same id, then
    /// fires OnNewTaskAdded.
    /// </summary>
    public TaskInstance_Old AddNewTask(int taskID, int taskState)
    {
        TaskInstance_Old task = new TaskInstance_Old();
        TaskData data = DataManager.GetTaskData(taskID);
        task.metaData = data;
        string spriteName = string.Empty;
        UIAtlas atlas = null;
        TranslatePublisherToHeadicon(task.metaData.PublisherType, task.metaData.PublisherValue, out spriteName, out atlas);
        task.headIcon = spriteName;
        task.atlas = atlas;
        task.state = (TaskState_Old)taskState;
        // Indexer assignment, so a repeated id overwrites the entry instead of throwing as Add
        // would.
        taskInstances[taskID] = task;

        if (OnNewTaskAdded != null)
            OnNewTaskAdded(task);

        return task;
    }

    /// <summary>
    /// Only sends the request; local state changes when FinishTaskResponse gets the reply.
    /// </summary>
    public void FinishTaskRequest(int taskID)
    {
        NetworkManager.FinishTask(taskID, FinishTaskResponse);
    }

    public void ReadTaskRequest(int taskID)
    {
        NetworkManager.ReadTask(taskID, ReadTaskResponse);
    }
    /// <summary>
    /// Returns 0 for an unknown task or for a target type outside the BuildingLevel-to-JoinFamily
    /// range. Otherwise it calls the getter registered in Init with the task's TargetID.
    /// </summary>
    public int GetTaskProgress(int taskID)
    {
        TaskInstance_Old task = GetTaskInstance(taskID);
        if (task == null)
            return 0;

        int targetType = task.metaData.TargetType;
        if (targetType < (int)TaskTargetTypeMask.BuildingLevel || targetType > (int)TaskTargetTypeMask.JoinFamily)
            return 0;

        // The table is indexed directly, so the type must be one that Init registered.
        int result = taskValuesFuns[targetType]( task.metaData.TargetID );

        return result;
    }

    /// <summary>
    /// A task is complete when its progress reaches TargetValue. For example, level 5 against a
    /// target of 5 is complete, while 4 is not. Unknown tasks are never complete.
    /// </summary>
    public bool CheckTaskComplete(int taskID)
    {
        TaskInstance_Old task = GetTaskInstance(taskID);
        if (task == null)
            return false;

        int progress = GetTaskProgress(taskID);

        return progress >= task.metaData.TargetValue;
    }

    /// <summary>
    /// Scans the tasks, ORing completion into an overall result and into one flag each for the
    /// major, minor and daily categories. It then raises the three Event_ callbacks with those
    /// flags and returns whether any task is complete.
    /// </summary>
    public bool CheckNeedNotice()
    {
        bool noticeMajor = false;
        bool noticeMinor = false;
        bool noticeDelegate = false;
        bool returnResult = false;
        foreach (TaskInstance_Old task in taskInstances.Values)
        {
            // Completion is checked once for the overall flag and again for the task's category;
            // other task types affect only the overall result.
            returnResult |= CheckTaskComplete(task.metaData.ID);
            switch (task.metaData.Type)
            {
                case (int)TaskTypeMask.MajorTask:
                    noticeMajor |= CheckTaskComplete(task.metaData.ID);
                    break;
                case (int)TaskTypeMask.MinorTask:
                    noticeMinor |= CheckTaskComplete(task.metaData.ID);
                    break;
                case (int)TaskTypeMask.DailyTask:
                    noticeDelegate |= CheckTaskComplete(task.metaData.ID);
                    break;
            }
            // Once every flag is true no later task can change them, so skipping the rest leaves
            // every output the same.
            if ( returnResult && noticeMajor && noticeMinor && noticeDelegate )   // 加快返回速度
            {
                break;
            }
        }
        // Raised on every call, even when no flag changed.
        Event_MajorTask_Updated( noticeMajor );
        Event_MinorTask_Updated( noticeMinor );
        Event_DelegateTask_Updated( noticeDelegate );
        return returnResult;
    }

    void Init()
    {
        // Two keys come from TaskTargetTypeMask and five are the literal ints 2 to 6; together
        // they are the types GetTaskProgress can look up.
        taskValuesFuns[(int)TaskTargetTypeMask.BuildingLevel] = GetTargetValue_BuildingLevel;
        taskValuesFuns[2] = GetTargetValue_HeroNumber;
        taskValuesFuns[3] = GetTargetValue_TrainingLevel;
        taskValuesFuns[4] = GetTargetValue_ResourceNumber;
        taskValuesFuns[5] = GetTargetValue_SubCityNumber;
        taskValuesFuns[6] = GetTargetValue_CityLevel;
        taskValuesFuns[(int)TaskTargetTypeMask.JoinFamily] = GetTargetValue_EnterFamily;
    }

    private int GetTargetValue_BuildingLevel(int targetID)
    {
        // targetID is cast to a BuildingId, and progress is the building's Level.
        Building building = GameSystem.GetBuilding((BuildingId)targetID);
        return building.Level;
    }

    /// <summary>
    /// Sums the golden and red hero counts and treats a missing quality as zero; for example, 2
    /// golden and no red entry give 2.
    /// </summary>
    private int GetTargetValue_HeroNumber(int targetID)
    {
        Dictionary<int, int> countDict = Hero.qualityNumberDict;
        int result = 0;
        if (countDict.ContainsKey((int)HeroQualityMask.HeroGolden))
            result += countDict[(int)HeroQualityMask.HeroGolden];
        if (countDict.ContainsKey((int)HeroQualityMask.HeroRed))
            result += countDict[(int)HeroQualityMask.HeroRed];
        return result;
    }

    private int GetTargetValue_TrainingLevel(int targetID)
    {
        Soldier soldier = GameSystem.GetSoldier(( SoldierId )targetID);
        return soldier.DisplayLevel;
    }
    private int GetTargetValue_ResourceNumber(int targetID)
    {
        int count = GameSystem.GetResourceCount((ResourceId)targetID);
        return count;
    }

    private int GetTargetValue_SubCityNumber(int targetID)
    {
        // Both City getters ignore targetID and read static City values.
        return City.SubCityCount;
    }

    private int GetTargetValue_CityLevel(int targetID)
    {
        return City.CityLevel;
    }
    private int GetTargetValue_EnterFamily(int targetID)
    {
        // Any positive FamilyId counts as joined and gives 1; 0 or below gives 0.
        return Player.FamilyId > 0 ? 1 : 0;
    }

    /// <summary>
    /// 主要目的是判断选中结果是Hero, 还是NPC, 还是士兵，还是工人
    /// </summary>
    private void TranslatePublisherToHeadicon(int pPublisherType, int pPublisherValue, out string spriteName, out UIAtlas atlas)
    {
        // These defaults remain for unknown publisher types or missing data: an empty sprite name
        // and a null atlas.
        spriteName = string.Empty;
        atlas = null;
        switch (pPublisherType)
        {
            case (int)TaskPublisherTypeMask.NPC:
                NPCData npc = DataManager.GetNPCData(pPublisherValue);
                if (npc != null)
                {
                    spriteName = npc.Image;
                    // NPC images use the main atlas, while soldiers and workers use the person
                    // atlas.
                    atlas = UISystem.Instance.headIconChoosingUI.atlasMain.atlas;
                }
                break;
            case (int)TaskPublisherTypeMask.Hero:
                HeroData hero = DataManager.GetHeroData(pPublisherValue);
                if (hero != null)
                {
                    spriteName = hero.Image;
                    // Hero images leave the atlas null, as the city owner case does.
                    atlas = null;
                }
                break;
            case (int)TaskPublisherTypeMask.Soldier:
                SoldierData soldier = DataManager.GetSoldierData(pPublisherValue);
                if (soldier != null)
                {
                    spriteName = soldier.Image;
                    atlas = UISystem.Instance.headIconChoosingUI.atlasPerson.atlas;
                }
                break;
            case (int)TaskPublisherTypeMask.Worker:
                WorkerData worker = DataManager.GetWorkerData(pPublisherValue);
                if (worker != null)
                {
                    spriteName = worker.Image;
                    atlas = UISystem.Instance.headIconChoosingUI.atlasPerson.atlas;
                }
                break;
            case (int)TaskPublisherTypeMask.CityOwner:
                // The city owner is the hero named as Satrap of the NPC city matching the player's
                // CityNo; both lookups must succeed to get an icon.
                NPCCityData cityData = DataManager.GetNPCCityData(Player.CityNo);
                if (cityData != null)
                {
                    HeroData heroData = DataManager.GetHeroData(cityData.Satrap);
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
