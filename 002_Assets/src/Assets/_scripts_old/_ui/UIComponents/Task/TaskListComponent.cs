/*
 * Shows tasks in a recycled scrolling list. Start loads the row prefab, then creates ten pooled
 * rows. UIWrapContent calls InitializeItem to bind a row to the task at its position.
 * AddTaskItemComponent and RemoveTaskItemComponent edit taskList, kept sorted by metadata ID, then
 * refresh the scroll view. SelectItem keeps a single selected task through the selected flags and
 * focusTaskInstance, refreshes row focus and raises OnItemSelected.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using UnityEngine;

public class TaskListComponent : MonoBehaviour
{
    public UIGrid grid;
    public UIScrollView scrollView;
    public System.Action<TaskInstance_Old> OnItemSelected;
    public UIWrapContent wrapContent;

    public List<TaskItemComponent> taskItemList = new List<TaskItemComponent>();
    public OrderedDictionary orderedTasks = new OrderedDictionary();
    public List<TaskInstance_Old> taskList = new List<TaskInstance_Old>();
    private TaskInstance_Old focusTaskInstance;
    private GameObject taskItemPrefab;
    void Start()
    {
        taskItemPrefab = Resources.Load("Prefab/TaskItemComponent") as GameObject;
        // The range starts empty; AddTaskItemComponent widens minIndex downward as tasks are
        // added.
        wrapContent.minIndex = 0;
        wrapContent.maxIndex = 0;

        wrapContent.onInitializeItem += InitializeItem;

        // Ten rows are created no matter how many tasks exist; the wrap content rebinds them while
        // scrolling.
        for (int i = 0; i < 10; i++)
        {
            CreateTaskItemComponenet(null, i);
        }

        Debug.Log("TaskListComponent::Start::" + taskItemList.Count);
    }

    void Update()
    {

    }

    void UpdateTaskItemsState()
    {
        for (int i = 0; i < taskItemList.Count; i++)
        {
            TaskItemComponent taskItemComp = taskItemList[i];

            if (taskItemComp.TaskInstance != null)
            {
                taskItemComp.SetFocus(taskItemComp.TaskInstance.selected);
            }
        }
    }

    void InitializeItem(GameObject itemObj, int wrapIndex, int realIndex)
    {
        TaskInstance_Old taskInstance = null;
        // Real indices run from 0 downward, so they are negated: realIndex -2 shows taskList[2].
        // Outside the list the row gets null.
        if (-realIndex >= 0 && -realIndex < taskList.Count)
        {
            taskInstance = taskList[-realIndex];
        }

        TaskItemComponent taskItemComp = itemObj.GetComponent<TaskItemComponent>();
        taskItemComp.TaskInstance = taskInstance;

        scrollView.InvalidateBounds();
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);

        // Activation selects the first task, or clears the selection when the list is empty.
        if (active == true)
        {
            this.SelectItem(0);
        }
    }

    public TaskInstance_Old GetItem(int index)
    {
        if (index < 0 || index >= taskList.Count)
        {
            return null;
        }

        return taskList[index];
    }

    public void SelectItem(int index)
    {
        // An out-of-range index clears the selection and still raises OnItemSelected with null.
        if (index < 0 || index >= taskList.Count)
        {
            SelectItem((TaskInstance_Old)null);
            return;
        }

        TaskInstance_Old taskInstance = taskList[index];

        this.SelectItem(taskInstance);
    }

    public void SelectItem(TaskInstance_Old taskInstance)
    {
        // The old flag is cleared before the new one is set, so reselecting the same task leaves
        // it selected.
        if (focusTaskInstance != null)
            focusTaskInstance.selected = false;
        if (taskInstance != null)
            taskInstance.selected = true;

        focusTaskInstance = taskInstance;
        UpdateTaskItemsState();

        if (OnItemSelected != null)
            OnItemSelected(taskInstance);
    }

    public TaskItemComponent CreateTaskItemComponenet(TaskInstance_Old taskInstance, int index)
    {
        GameObject taskGO = NGUITools.AddChild(grid.gameObject, taskItemPrefab);
        taskGO.name = "TaskItem_" + index;

        TaskItemComponent newTaskItem = taskGO.GetComponent<TaskItemComponent>();
        newTaskItem.owner = this;
        newTaskItem.TaskInstance = taskInstance;

        taskItemList.Add(newTaskItem);
        return newTaskItem;
    }

    public TaskItemComponent AddTaskItemComponent(TaskInstance_Old taskInstance)
    {
        taskList.Add(taskInstance);
        taskList.Sort(SortByTaskId);
        // Example: with 4 tasks the wrap range is -3 to 0, matching the negated indices in
        // InitializeItem.
        wrapContent.minIndex = -(taskList.Count - 1);

        UpdateUI();

        // The first task is auto-selected only when nothing has focus yet.
        if (focusTaskInstance == null)
        {
            SelectItem(0);
        }
        // The created row is never returned; callers always get null.
        return null;
    }

    public void RemoveTaskItemComponent(TaskInstance_Old taskInstance)
    {
        // Dropping focus first means the SelectItem(0) below does not touch the removed task's
        // selected flag.
        if (focusTaskInstance == taskInstance)
        {
            focusTaskInstance = null;
        }

        taskList.Remove(taskInstance);
        UpdateUI();

        SelectItem(0);
    }

    public void UpdateUI()
    {
        // ResetPosition moves the content, so the wrap is sorted before and after to match rows to
        // the new scroll position.
        wrapContent.SortBasedOnScrollMovement();
        grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        wrapContent.SortBasedOnScrollMovement();
    }

    public void UpdateItemsState()
    {
        foreach (TaskItemComponent item in taskItemList)
        {
            item.RefreshUI();
        }
    }

    int SortByTaskId(TaskInstance_Old a, TaskInstance_Old b)
    {
        // Subtracting IDs gives ascending order by metadata ID.
        return a.metaData.ID - b.metaData.ID;
    }
}
