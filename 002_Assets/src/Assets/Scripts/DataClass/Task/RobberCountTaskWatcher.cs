/*
 * Tracks robber wins against a target. It caches Player.RobberWinTimes at construction, updates
 * that cache from each change event, and returns the cache as progress.
 */
using System;

public class RobberCountTaskWatcher : BaseTaskWatcher
{
    int mRobberWinTimes;
    int mTargetCount;

    public RobberCountTaskWatcher(int targetValue, Action taskProcessChangedCallback)
    {
        mTargetCount = targetValue;
        mRobberWinTimes = Player.RobberWinTimes;
        onTaskProcessChanged = taskProcessChangedCallback;
        Player.Instance.Event_RobberWinTimesChanged += OnRobberWinTimesChanged;
    }

    private void OnRobberWinTimesChanged(int newNumber)
    {
        int old = mRobberWinTimes;
        mRobberWinTimes = newNumber;
        // Notifies only when the number really moves: with 7 cached, an event carrying 7 is
        // ignored, while an event carrying 8 notifies and progress becomes 8.
        if (old != mRobberWinTimes)
        {
            onTaskProcessChanged();
        }
    }

    public override int GetCurrentProcess()
    {
        return mRobberWinTimes;
    }

    public override int GetTargetProcess()
    {
        return mTargetCount;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        Player.Instance.Event_RobberWinTimesChanged -= OnRobberWinTimesChanged;
    }
}
