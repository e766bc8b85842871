/*
 * Tracks one building's displayed level against a target level. Every level-changed event is
 * forwarded to the task callback, and progress is read live from DisplayLevel.
 */
using System;

public class BuildingLevelTaskWatcher : BaseTaskWatcher
{
    int mTargetLevel;
    Building mBuilding;

    public BuildingLevelTaskWatcher(int targetId, int targetValue, Action onTaskProcessChangedCallback)
    {
        mBuilding = GameSystem.Buildings[(BuildingId)targetId];
        mTargetLevel = targetValue;
        onTaskProcessChanged = onTaskProcessChangedCallback;
        mBuilding.Event_Level_Changed += OnBuildingLevelChanged;
    }

    private void OnBuildingLevelChanged()
    {
        onTaskProcessChanged();
    }

    public override int GetCurrentProcess()
    {
        return mBuilding.DisplayLevel;
    }

    public override int GetTargetProcess()
    {
        return mTargetLevel;
    }

    /// <summary>
    /// Detaches from the building's event; without this the callback keeps firing after the task is
    /// done.
    /// </summary>
    public override void RemoveEventAfterTaskComplete()
    {
        mBuilding.Event_Level_Changed -= OnBuildingLevelChanged;
    }
}
