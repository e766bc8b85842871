/*
 * Draws one member slot in a team row. A filled slot shows the hero portrait with level and skill
 * highlights and the player's name, styled differently for the local player. An empty slot shows a
 * placeholder sprite. FamilyTeamItem calls Reset with a member or null plus the team, and the team
 * is kept so that clicking an empty slot can join it.
 */
using UnityEngine;

public class FamilyTeamMemberItem : MonoBehaviour {
	
	public UILabel playerNameLabel;
	
	public UISprite heroSprite;
	public UITexture heroTexture;
	public UISprite noPlayerSprite;
	
	public GameObject heroHighLightObject1;
	public GameObject heroHighLightObject2;
		
	private FamilyTeamMember familyTeamMember;
	private FamilyTeam familyTeam;
	
	public void Reset(FamilyTeamMember member, FamilyTeam team) {
		familyTeamMember = member;
		familyTeam = team;
		UpdateAll();
	}
	
	/// <summary>
	/// A slot with a hero opens the hero dialog; any other slot joins the stored team when the
	/// player has no current hero, so familyTeam must be set by then.
	/// </summary>
	public void ItemOnClick() {
		if(familyTeamMember != null && familyTeamMember.playerHero != null){
			UISystem.ShowHeroDescDialog(familyTeamMember.playerHero, 0);
		} else {
			if(GameSystem.MyFamilyTeamStorage.CurrentHero == null){
				UISystem.Instance.familyUI.JoinTargetFamilyTeam(familyTeam.teamId);
			}
		}
	}
	
	private void UpdateAll() {
		UpdateHero();
		UpdatePlayerName();
	}
	
	private void UpdateHero() {
		// Highlights are cleared first so a reused slot does not keep the previous hero's marks.
		heroHighLightObject1.SetActive(false);
		heroHighLightObject2.SetActive(false);
		
		if(familyTeamMember != null && familyTeamMember.playerHero != null){
			noPlayerSprite.gameObject.SetActive(false);
			heroSprite.gameObject.SetActive(false);
			heroTexture.gameObject.SetActive(true);
			
			Hero.LoadHeroImageScalable(familyTeamMember.playerHero.SpriteNameText, heroTexture, true, 1.0f);
			// More than two valid skills lights highlight 2 and level 50 or above lights highlight
			// 1; both can show at once.
			if(familyTeamMember.playerHero.ValidHeroSkillList.Count > 2) {
				heroHighLightObject2.SetActive(true);
			}
			if(familyTeamMember.playerHero.Level >= 50){			
				heroHighLightObject1.SetActive(true);
			}
		} else {
			heroSprite.gameObject.SetActive(false);
			heroTexture.gameObject.SetActive(false);
			noPlayerSprite.gameObject.SetActive(true);
		}
	}
	
	private void UpdatePlayerName() {
		if(familyTeamMember != null) {
			playerNameLabel.text = familyTeamMember.playerName;
			// The local player's name gets its own colour and an outline; other names switch the
			// effect back off because slots are reused.
			if(familyTeamMember.playerId == Player.UID) {
				playerNameLabel.color = Constant.ColorByteToFloat(236, 250, 60, 255);
				playerNameLabel.effectStyle = UILabel.Effect.Outline;
				playerNameLabel.effectColor = Constant.ColorByteToFloat(78, 57, 27, 255);
			} else {
				playerNameLabel.effectStyle = UILabel.Effect.None;
				playerNameLabel.color = Constant.ColorByteToFloat(144, 79, 35, 255);
			}
		} else {
			// An empty slot's name is blank in every team state.
			playerNameLabel.text = string.Empty;
			
			if(familyTeam != null) {
				switch(familyTeam.familyTeamState)
				{
				case FamilyTeamState.Ready:
					playerNameLabel.text = string.Empty;
					break;
					
				case FamilyTeamState.Process:
					playerNameLabel.text = string.Empty;
					break;
				}
			}
		}
	}
}
