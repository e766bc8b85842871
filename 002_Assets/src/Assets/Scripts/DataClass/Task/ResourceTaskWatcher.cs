/*
 * Tracks one resource's count against a target amount. The resource is resolved by id at
 * construction, and its count-changed event is forwarded to the task callback.
 */
using System;

public class ResourceTaskWatcher :BaseTaskWatcher
{
    int mTargetCount;
    Resource mResource;


    public ResourceTaskWatcher(int targetId, int TargetValue, Action onTaskProcessChangedCallback)
    {
        mResource = GameSystem.Resources[(ResourceId)targetId];
        mTargetCount = TargetValue;
        onTaskProcessChanged = onTaskProcessChangedCallback;
        mResource.Event_CountChanged += OnResourceCountChanged;
    }

    private void OnResourceCountChanged(Resource whichResource)
    {
        onTaskProcessChanged();
    }

    public override int GetCurrentProcess()
    {
        // Read live on each call, so progress falls if the resource is spent.
        return mResource.ResourceCount;
    }

    public override int GetTargetProcess()
    {
        return mTargetCount;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        mResource.Event_CountChanged -= OnResourceCountChanged;
    }
}
