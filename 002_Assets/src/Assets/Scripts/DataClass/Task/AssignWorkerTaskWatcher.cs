/*
 * Tracks a worker population's count against a target. The constructor resolves the population by
 * casting the target id to WorkerId and subscribes to its count event. Each change is forwarded to
 * the task callback, and progress is read live from PopulationCount.
 */
using System;

public class AssignWorkerTaskWatcher :BaseTaskWatcher
{
    int mTargetCount;
    Population mPopulation;


    public AssignWorkerTaskWatcher(int targetId, int TargetValue, Action onTaskProcessChangedCallback)
    {
        mPopulation = GameSystem.Workers[(WorkerId)targetId];
        mTargetCount = TargetValue;
        onTaskProcessChanged = onTaskProcessChangedCallback;
        mPopulation.Event_PopulationCountChanged += OnPopulationCountChanged;
    }

    private void OnPopulationCountChanged(Population whichPopulation)
    {
        onTaskProcessChanged();
    }

    public override int GetCurrentProcess()
    {
        return mPopulation.PopulationCount;
    }

    public override int GetTargetProcess()
    {
        return mTargetCount;
    }

    /// <summary>
    /// Call this once the task ends; until then the population event keeps this watcher referenced
    /// and keeps invoking the callback.
    /// </summary>
    public override void RemoveEventAfterTaskComplete()
    {
        mPopulation.Event_PopulationCountChanged -= OnPopulationCountChanged;
    }
}
