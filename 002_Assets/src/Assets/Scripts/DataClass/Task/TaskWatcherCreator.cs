/*
 * Maps a numeric target type from task data to the matching watcher. The target id is passed only
 * where a watcher must look up a specific building, soldier, resource or worker population. Each
 * created watcher subscribes to game events in its constructor, so whoever holds it must call
 * RemoveEventAfterTaskComplete when the task is done.
 */
using System;
using UnityEngine;
public class TaskWatcherCreator
{
    public static BaseTaskWatcher CreateTaskWatcher(int pTargetType, int pTargetID, int pTargetValue, Action pTaskProcessChangedCallback)
    {
        BaseTaskWatcher taskWatcher = null;
        switch (pTargetType)
        {
            case 1:
                taskWatcher = new BuildingLevelTaskWatcher(pTargetID, pTargetValue, pTaskProcessChangedCallback);
                break;
            case 2:
                taskWatcher = new FamousHeroCountTaskWatcher(pTargetValue, pTaskProcessChangedCallback);
                break;
            case 3:
                taskWatcher = new ArmyLevelTaskWatcher(pTargetID, pTargetValue, pTaskProcessChangedCallback);
                break;
            case 4:
                taskWatcher = new ResourceTaskWatcher(pTargetID, pTargetValue, pTaskProcessChangedCallback);
                break;
            case 5:
                taskWatcher = new VassalCountTaskWatcher(pTargetValue, pTaskProcessChangedCallback);
                break;
            case 6:
                taskWatcher = new CityLevelTaskWatcher(pTargetValue, pTaskProcessChangedCallback);
                break;
            case 7:
                // Family membership needs neither an id nor a value; its target is fixed at 1.
                taskWatcher = new JoinFamilyTaskWatcher(pTaskProcessChangedCallback);
                break;
            case 8:
                taskWatcher = new AssignWorkerTaskWatcher(pTargetID, pTargetValue, pTaskProcessChangedCallback);
                break;
            case 9:
                taskWatcher = new RobberCountTaskWatcher(pTargetValue, pTaskProcessChangedCallback);
                break;
            case 10:
                taskWatcher = new InvadeCountTaskWatcher(pTargetValue, pTaskProcessChangedCallback);
                break;
            // Unknown types, including 0, return null, so callers must check before use.
            default:
                break;
        }
        return taskWatcher;
    }
}
