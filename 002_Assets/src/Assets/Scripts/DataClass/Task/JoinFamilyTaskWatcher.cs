/*
 * Reports whether the player is in a family as 0 or 1 against a fixed target of 1. It notifies the
 * task again when the family is dismissed, lost or quit.
 */
using System;
using UnityEngine;

public class JoinFamilyTaskWatcher : BaseTaskWatcher
{
    public JoinFamilyTaskWatcher(Action onTaskProcessChangedCallback)
    {
        onTaskProcessChanged = onTaskProcessChangedCallback;
        Player.Instance.Event_FamilyDismissed += OnFamilyChanged;
        Player.Instance.Event_FamilyLost += OnFamilyChanged;
        Player.Instance.Event_FamilyQuited += OnFamilyChanged;
    }

    private void OnFamilyChanged()
    {
        onTaskProcessChanged();
    }

    public override int GetCurrentProcess()
    {
        // Any nonzero FamilyId counts as joined, so progress never exceeds the target of 1.
        return Player.FamilyId == 0 ? 0 : 1;
    }

    public override int GetTargetProcess()
    {
        return 1;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        Player.Instance.Event_FamilyDismissed -= OnFamilyChanged;
        Player.Instance.Event_FamilyLost -= OnFamilyChanged;
        Player.Instance.Event_FamilyQuited -= OnFamilyChanged;
    }
}
