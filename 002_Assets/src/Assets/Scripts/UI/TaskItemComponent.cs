/*
 * Shows one entry of the task list built on TaskInstance_Old. Setting TaskInstance redraws the
 * entry, hiding it when there is no instance. Task_Old's read event redraws the entry again when
 * its own instance is read. Focus swaps the pressed and normal sprites and labels, and a click
 * passes the instance to the owning list.
 */
using UnityEngine;

public class TaskItemComponent : MonoBehaviour {
    public UILabel taskTitleUnpressedLabel;
    public UILabel taskTitlePressedLabel;
    public UISprite normalBGSprite;
    public UISprite focusBGSprite;
    public UISprite newSprite;

    public TaskListComponent owner;

    void Start()
    {
        // Subscribed once in Start. OnRead filters the event down to this entry's instance.
        Task_Old.Instance.OnTaskRead += OnRead;
    }

    #region Task Item Logic
    TaskInstance_Old taskInstance;
    public TaskInstance_Old TaskInstance
    {
        set
        {
            taskInstance = value;
            RefreshUI();
        }
        get
        {
            return taskInstance;
        }
    }

    void Awake()
    {

    }
    #endregion

    #region UI Piece
    public void SetFocus(bool isFocus)
    {
        normalBGSprite.gameObject.SetActive(!isFocus);
        focusBGSprite.gameObject.SetActive(isFocus);

        taskTitlePressedLabel.gameObject.SetActive(isFocus);
        taskTitleUnpressedLabel.gameObject.SetActive(!isFocus);
        if(isFocus)
        {
            // The new marker sits at y 21.8 when focused and at y 12 otherwise, with x and z kept.
            newSprite.transform.localPosition = new Vector3(newSprite.transform.localPosition.x, 21.8f, newSprite.transform.localPosition.z);
        }
        else
        {
            newSprite.transform.localPosition = new Vector3(newSprite.transform.localPosition.x, 12f, newSprite.transform.localPosition.z);
        }
    }
    #endregion

    #region UI interface
    public void OnClick()
    {
        owner.SelectItem(TaskInstance);
    }

    public void OnRead(TaskInstance_Old taskInstance)
    {
        if(this.taskInstance == taskInstance)
        {
            RefreshUI();
        }
    }

    public void RefreshUI()
    {
        bool showSelf = false;
        if(taskInstance != null)
        {
            showSelf = true;
        }
        // A null instance hides the whole entry and resets its focus.
        this.gameObject.SetActive(showSelf);
        if(!showSelf)
        {
            SetFocus(false);
            return;
        }
        SetFocus(taskInstance.selected);

        SLGSanGuo.DataClass.TaskData taskData = DataManager.GetTaskData(taskInstance.metaData.ID);
        // With no task data, the titles and the new marker keep their previous state.
        if (taskData == null) { return; }

        string nameKey = "task_name_" + taskData.ID.ToString();
        taskTitleUnpressedLabel.text = LocalizationTool.GetText(nameKey);
        taskTitlePressedLabel.text = LocalizationTool.GetText(nameKey);

        bool isComplete = Task_Old.Instance.CheckTaskComplete(taskInstance.metaData.ID);
        // The new marker shows when Task_Old reports the task as complete.
        newSprite.gameObject.SetActive(isComplete);
    }
    #endregion
}
