/*
 * Shows one task as an entry in the task UI, with its localized name, a red point when the task is
 * finished, and a pressed or unpressed look that depends on whether it is the task UI's current
 * selection. Setting the Task property moves event subscriptions from the old task to the new one
 * and refreshes the whole view. Clicking plays a press sound and makes this task the current
 * selection.
 */
using UnityEngine;

public class TaskItem : MonoBehaviour {
    public UISprite backgroundPressedSprite;
    public UISprite backgroundUnpressedSprite;
    public UILabel titlePressedLabel;
    public UILabel titleUnpressedlabel;
    public UISprite redPointSprite;

    private Task task;
    public Task Task
    {
        get
        {
            return task;
        }
        set
        {
            // Unsubscribing from the old task first stops its events from updating this item
            // later. Assigning null only detaches the item and does not refresh it.
            if(task != null)
            {
                task.Event_TaskProcessChanged -= UpdateTaskRedPoint;
                task.Event_TaskReadChanged -= UpdateTaskRedPoint;
                UISystem.Instance.taskUI.Event_CurrentTaskChanged -= UpdateSelectedState;
            }
            task = value;
            if (task != null)
            {
                task.Event_TaskProcessChanged += UpdateTaskRedPoint;
                task.Event_TaskReadChanged += UpdateTaskRedPoint;
                UISystem.Instance.taskUI.Event_CurrentTaskChanged += UpdateSelectedState;
                UpdateAll();
            }
        }
    }

    private void UpdateAll()
    {
        UpdateTaskName();
        UpdateTaskRedPoint();
        UpdateSelectedState();
    }

    private void UpdateTaskName()
    {
        titlePressedLabel.text = LocalizationTool.GetText("task_name_" + Task.taskId);
        // The unpressed label copies the pressed label's text, so both states show the same name.
        titleUnpressedlabel.text = titlePressedLabel.text;
    }

    private void UpdateTaskRedPoint()
    {
        // Only IsFinished decides whether the red point shows, even when the item was triggered by
        // the read-changed event.
        if(Task.IsFinished)
        {
            redPointSprite.gameObject.SetActive(true);
        }
        else
        {
            redPointSprite.gameObject.SetActive(false);
        }
    }

    private void UpdateSelectedState()
    {
        // Exactly one background and label pair is visible at a time.
        if(Task == UISystem.Instance.taskUI.CurrentSelectedTask)
        {
            backgroundPressedSprite.gameObject.SetActive(true);
            titlePressedLabel.gameObject.SetActive(true);
            backgroundUnpressedSprite.gameObject.SetActive(false);
            titleUnpressedlabel.gameObject.SetActive(false);
        }
        else
        {
            backgroundPressedSprite.gameObject.SetActive(false);
            titlePressedLabel.gameObject.SetActive(false);
            backgroundUnpressedSprite.gameObject.SetActive(true);
            titleUnpressedlabel.gameObject.SetActive(true);
        }
    }

    public void ItemOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.taskUI.CurrentSelectedTask = Task;
    }
}
