/*
 * Compares the city's level with a target. It listens on the City singleton's level event and
 * reads the static City.CityLevel for progress, and it takes no target id.
 */
using System;
using UnityEngine;

public class CityLevelTaskWatcher : BaseTaskWatcher
{
    int mTargetLevel;

    public CityLevelTaskWatcher(int targetValue, Action onTaskProcessChangedCallback)
    {
        mTargetLevel = targetValue;
        onTaskProcessChanged = onTaskProcessChangedCallback;
        City.Instance.Event_LevelChanged += OnCityLevelChanged;
    }

    private void OnCityLevelChanged()
    {
        onTaskProcessChanged();
    }

    public override int GetCurrentProcess()
    {
        return City.CityLevel;
    }

    public override int GetTargetProcess()
    {
        return mTargetLevel;
    }

    /// <summary>
    /// Unsubscribes from the singleton, which would otherwise keep this watcher alive.
    /// </summary>
    public override void RemoveEventAfterTaskComplete()
    {
        City.Instance.Event_LevelChanged -= OnCityLevelChanged;
    }
}
