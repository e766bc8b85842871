/*
 * Tracks the city's sub-city count against a target. It listens on the City singleton's count
 * event and reads the static City.SubCityCount for progress.
 */
using System;
using UnityEngine;

public class VassalCountTaskWatcher : BaseTaskWatcher
{
    int mTargetCount;

    public VassalCountTaskWatcher(int targetValue, Action onTaskProcessChangedCallback)
    {
        mTargetCount = targetValue;
        onTaskProcessChanged = onTaskProcessChangedCallback;
        // The subscription starts at construction, so every instance needs a matching
        // RemoveEventAfterTaskComplete.
        City.Instance.Event_SubCityCountChanged += OnVassalCountChanged;
    }

    private void OnVassalCountChanged()
    {
        onTaskProcessChanged();
    }

    public override int GetCurrentProcess()
    {
        return City.SubCityCount;
    }

    public override int GetTargetProcess()
    {
        return mTargetCount;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        City.Instance.Event_SubCityCountChanged -= OnVassalCountChanged;
    }
}
