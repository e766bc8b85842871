/*
 * Progress contract for task watchers; subclasses store their change callback in
 * onTaskProcessChanged.
 */
using System;
public abstract class BaseTaskWatcher
{
    protected Action onTaskProcessChanged;

    public abstract int GetCurrentProcess();
    public abstract int GetTargetProcess();
    public abstract void RemoveEventAfterTaskComplete();
}
