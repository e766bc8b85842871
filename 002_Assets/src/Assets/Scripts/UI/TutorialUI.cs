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

	// a step that only talks goes on when its words are clicked; Zhang Jiao's words lead into the first battle
	public void ButtonNextOnClick()
	{
		if (TutorialManager.CurrentIndex == TutorialManager.Index_EnterBattle)
		{
			UISystem.Instance.preBattleUI.BattleType = BattleType.Tutorial;
			UISystem.Instance.battleUI.BattleFieldPrepare(0, Player.HeadIconId, 0, Player.PlayerName, LocalizationTool.GetText("tutorial_enemy_name"));
		}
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

		// the player names himself in a page that no button opens; the first battle's result and the way back
		// are those of the battle against Zhang Jiao
		if (show && index == TutorialManager.Index_EnterName)
		{
			UISystem.ShowRenameDialog(RenameType.NewName);
		}
		else if (index == TutorialManager.Index_CloseBattleResult)
		{
			UISystem.Instance.preBattleUI.BattleType = BattleType.TutorialVSZhangJiaoAgain;
		}
	}
}
