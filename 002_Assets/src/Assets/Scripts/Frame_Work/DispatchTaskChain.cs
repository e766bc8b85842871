/*
 * Runs the added tasks one at a time, starting each one from the previous task's finish callback.
 * It merges their failed heroes without duplicates and hands the merged list once to the callback
 * given to Run. Run keeps the task list, so the chain can be run again; ClearAndReset empties it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Runs dispatch tasks one after another, each after the server answered the one before.
/// </summary>
public class DispatchTaskChain
{
    private List<BaseDispatchTask> mTaskList = new List<BaseDispatchTask>();
    private List<Hero> mFailedHeroList = new List<Hero>();
    private Action<List<Hero>> mFinishCallback;
    private int mCurrentIndex;

    public void ClearAndReset()
    {
        mTaskList = new List<BaseDispatchTask>();
        mFailedHeroList = new List<Hero>();
        mFinishCallback = null;
        mCurrentIndex = 0;
    }

    public void AddDispatchTask(BaseDispatchTask task)
    {
        if (task != null)
            mTaskList.Add(task);
    }

    public void Run(Action<List<Hero>> finishCallback)
    {
        mFinishCallback = finishCallback;
        mFailedHeroList = new List<Hero>();
        mCurrentIndex = 0;
        RunNextTask();
    }

    private void RunNextTask()
    {
        // The callback is cleared before it runs, so a callback that starts a new Run does not
        // have its new callback wiped.
        if (mCurrentIndex >= mTaskList.Count)
        {
            Action<List<Hero>> callback = mFinishCallback;
            List<Hero> failedHeroList = mFailedHeroList;
            mFinishCallback = null;
            if (callback != null)
                callback(failedHeroList);
            return;
        }

        BaseDispatchTask task = mTaskList[mCurrentIndex];
        // The index moves before the task runs because a task may call back at once, which
        // re-enters RunNextTask.
        mCurrentIndex++;
        task.Run(OnTaskFinished);
    }

    private void OnTaskFinished(List<Hero> failedHeros)
    {
        if (failedHeros != null)
        {
            for (int i = 0; i < failedHeros.Count; i++)
            {
                if (!mFailedHeroList.Contains(failedHeros[i]))
                    mFailedHeroList.Add(failedHeros[i]);
            }
        }
        RunNextTask();
    }
}
