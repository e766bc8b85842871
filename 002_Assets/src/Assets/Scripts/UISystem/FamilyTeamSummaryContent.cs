/*
 * Fills a summary panel from one FamilyTeam and then shows it. The reward and close buttons both
 * hide the panel, and only the reward button asks the family UI to claim the reward.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

// The result of a finished family team exploration: the team, its score, each member's score, and the reward button.
public class FamilyTeamSummaryContent : MonoBehaviour
{
    public UILabel teamNameLabel;
    public UILabel teamScoreLabel;
    public UILabel memberScoreLabel;
    public List<FamilyTeamMemberItem> familyTeamMemberItemList = new List<FamilyTeamMemberItem>();

    public void EnterMeWithFamilyTeam(FamilyTeam team)
    {
        // The localized text is a format string whose {0} takes the team index. A missing key
        // shows the bare key, so no number appears.
        teamNameLabel.text = string.Format(LocalizationTool.GetText("team_index_"), team.index);
        teamScoreLabel.text = team.teamScore.ToString();

        StringBuilder scores = new StringBuilder();
        for (int i = 0; i < team.familyMemberList.Count; i++)
        {
            // The newline goes before every entry but the first, so there is no trailing break. No
            // members gives an empty label.
            if (i > 0)
            {
                scores.Append("\n");
            }
            scores.AppendFormat("{0} {1}", team.familyMemberList[i].playerName, team.familyMemberList[i].playerScore);
        }
        memberScoreLabel.text = scores.ToString();

        for (int i = 0; i < familyTeamMemberItemList.Count; i++)
        {
            // Slots past the member count get null. With 2 members and 5 slots, slots 2 to 4 are
            // reset with null and the team.
            familyTeamMemberItemList[i].Reset(i < team.familyMemberList.Count ? team.familyMemberList[i] : null, team);
        }

        gameObject.SetActive(true);
    }

    public void GainRewardOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        gameObject.SetActive(false);
        UISystem.Instance.familyUI.GainFamilyTeamReward();
    }

    public void CloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        gameObject.SetActive(false);
    }
}
