using UnityEngine;

/// <summary>
/// The tutorial's overlay: while the tutorial runs it shows the guide of the current step
/// (stepObjects[i] is the guide of tutorial index i) and follows the index as it changes.
/// </summary>
public class TutorialUI : MonoBehaviour
{
	public GameObject pageGameObject;
	public GameObject[] stepObjects;

	bool mInited;
	bool mStarted;

	public void Init()
	{
		if (!mInited)
		{
			TutorialManager.Instance.Event_AfterIndexChange += Refresh;
			mInited = true;
		}
		Refresh();
	}

	public void StartTutorial()
	{
		mStarted = true;
		Refresh();
	}

	void Refresh()
	{
		int index = TutorialManager.CurrentIndex;
		bool show = mStarted && !TutorialManager.TutorialFinish;
		pageGameObject.SetActive(show);

		if (stepObjects != null)
		{
			for (int i = 0; i < stepObjects.Length; ++i)
			{
				if (stepObjects[i] != null)
				{
					stepObjects[i].SetActive(show && i == index);
				}
			}
		}
	}
}
