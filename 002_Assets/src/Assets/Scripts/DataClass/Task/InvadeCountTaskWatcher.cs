/*
 * Tracks invasion wins against a target. It caches Player.InvadeWinTimes at construction,
 * refreshes that cache from each change event, and reports the cached value as progress.
 */
using System;

public class InvadeCountTaskWatcher : BaseTaskWatcher
{
    int mInvadeWinTimes;
    int mTargetCount;

    public InvadeCountTaskWatcher(int targetValue, Action taskProcessChangedCallback)
    {
        mTargetCount = targetValue;
        mInvadeWinTimes = Player.InvadeWinTimes;
        onTaskProcessChanged = taskProcessChangedCallback;
        Player.Instance.Event_InvadeWinTimesChanged += OnInvadeWinTimesChanged;
    }

    private void OnInvadeWinTimesChanged(int newNumber)
    {
        int old = mInvadeWinTimes;
        mInvadeWinTimes = newNumber;
        // Notifies only on a real change: with 3 cached, an event carrying 3 stays quiet, while an
        // event carrying 4 notifies and progress becomes 4.
        if (old != mInvadeWinTimes)
        {
            onTaskProcessChanged();
        }
    }

    public override int GetCurrentProcess()
    {
        return mInvadeWinTimes;
    }

    public override int GetTargetProcess()
    {
        return mTargetCount;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        Player.Instance.Event_InvadeWinTimesChanged -= OnInvadeWinTimesChanged;
    }
}
