/*
 * Binds one list row to an ArmyAcademyResearch. Reset moves the state-change subscription to the
 * new research and redraws, every state change redraws the row, and the button starts the research
 * unless another is running. OnDestroy drops the subscription.
 */
using UnityEngine;

// One research of the army academy's list: its name, what it needs, how long it takes, and its state.
public class ArmyAcademyResearchItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel conditionLabel;
    public UILabel timeLabel;
    public GameObject researchButton;
    public GameObject processObject;
    public GameObject finishedObject;
    public GameObject lockedObject;

    private ArmyAcademyResearch mResearch;

    public void Reset(ArmyAcademyResearch research)
    {
        // Unsubscribing first keeps a reused row from redrawing for a research it no longer shows.
        if (mResearch != null)
        {
            mResearch.Event_StateChanged -= OnStateChanged;
        }

        mResearch = research;

        // A null research only detaches; the labels keep their last text.
        if (mResearch != null)
        {
            mResearch.Event_StateChanged += OnStateChanged;
            UpdateAll();
        }
    }

    public void ResearchOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (mResearch == null || mResearch.State != ArmyAcademyResearchType.available)
        {
            return;
        }

        // Only one research may run at a time, so a dialog is shown instead while the current one
        // is in progress.
        ArmyAcademyResearch current = UISystem.Instance.armyAcademyUI.CurrentResearch;
        if (current != null && current.IsResearching)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("research_in_process"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty);
            return;
        }

        mResearch.StartResearch();
    }

    void OnStateChanged(ArmyAcademyResearch research)
    {
        if (research == mResearch)
        {
            UpdateAll();
        }
    }

    void OnDestroy()
    {
        if (mResearch != null)
        {
            mResearch.Event_StateChanged -= OnStateChanged;
        }
    }

    void UpdateAll()
    {
        nameLabel.text = mResearch.ResearchName;
        conditionLabel.text = string.Format(LocalizationTool.GetText("research_need_academy_level_"), mResearch.AcademyData.AcademyLevel);
        // Multiplies ResearchTime by 60,000 with the last step in long arithmetic (90 gives
        // 5,400,000) before formatting.
        timeLabel.text = CommonTools.TimeToFormat2(mResearch.ResearchTime * 60 * 1000L);

        ArmyAcademyResearchType state = mResearch.State;
        researchButton.SetActive(state == ArmyAcademyResearchType.available);
        processObject.SetActive(state == ArmyAcademyResearchType.process);
        finishedObject.SetActive(state == ArmyAcademyResearchType.finished);
        // Locked and notAvailable share one marker, so exactly one of the four objects is active
        // for each of the five states.
        lockedObject.SetActive(state == ArmyAcademyResearchType.locked || state == ArmyAcademyResearchType.notAvailable);
    }
}
