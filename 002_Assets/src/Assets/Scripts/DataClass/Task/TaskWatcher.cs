/*
 * Tracks one soldier type's displayed level against a target level. The soldier is resolved from
 * GameSystem.Soldiers by id, and each level-changed event is forwarded to the task callback.
 */
using System;

public class ArmyLevelTaskWatcher : BaseTaskWatcher
{
    int mTargetLevel;
    Soldier mSoldier;


    public ArmyLevelTaskWatcher(int targetId, int targetValue, Action onTaskProcessChangedCallback)
    {
        mSoldier = GameSystem.Soldiers[(SoldierId)targetId];
        mTargetLevel = targetValue;
        onTaskProcessChanged = onTaskProcessChangedCallback;
        mSoldier.Event_Level_Changed += OnSoldierLevelChanged;
    }

    private void OnSoldierLevelChanged()
    {
        onTaskProcessChanged();
    }

    public override int GetCurrentProcess()
    {
        return mSoldier.DisplayLevel;
    }

    public override int GetTargetProcess()
    {
        return mTargetLevel;
    }

    /// <summary>
    /// Detaches from the soldier's event once the task ends.
    /// </summary>
    public override void RemoveEventAfterTaskComplete()
    {
        mSoldier.Event_Level_Changed -= OnSoldierLevelChanged;
    }
}
