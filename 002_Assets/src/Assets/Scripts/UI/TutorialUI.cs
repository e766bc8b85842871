using UnityEngine;

/// <summary>
/// The tutorial's overlay: while the tutorial runs it shows the guide of the current step
/// (indicators[i] is the guide of tutorial index i, over the button to press) and follows the index as it changes.
/// </summary>
public class TutorialUI : MonoBehaviour
{
	public GameObject pageGameObject;
	public TutorialIndicator[] indicators;

	bool mInited;
	bool mStarted;

	public void Init()
	{
		if (!mInited)
		{
			TutorialManager.Instance.Event_AfterIndexChange += Refresh;
			for (int i = 0; i < indicators.Length; ++i)
			{
				indicators[i].index = i;
			}
			mInited = true;
		}
		Refresh();
	}

	public void StartTutorial()
	{
		mStarted = true;
		Refresh();
	}

	// a step that only talks goes on when its words are clicked
	public void ButtonNextOnClick()
	{
		TutorialManager.NextStep();
	}

	void Refresh()
	{
		int index = TutorialManager.CurrentIndex;
		bool show = mStarted && !TutorialManager.TutorialFinish;
		pageGameObject.SetActive(show);

		for (int i = 0; i < indicators.Length; ++i)
		{
			if (show && i == index)
			{
				indicators[i].Show();
			}
			else if (indicators[i].gameObject.activeSelf)
			{
				indicators[i].Hide();
			}
		}
	}
}
