/*
 * Shows one family exploration team: its name, state text, background, member slots, event markers
 * and progress slider. Assigning FamilyTeam runs UpdateAll, which hides the row for index 0, fills
 * member slots in order and blanks the rest. It then formats the state by familyTeamState and
 * calls UpdateTeamEvents and UpdateTeamProcess, which act only in the Process state. teamId serves
 * as the start timestamp passed to Constant's hour conversions. A click joins the team when the
 * local player has no current hero and the team has fewer than five members.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FamilyTeamItem : MonoBehaviour, IDynamicSpritesProvider {
	
	public UILabel teamNameLabel;
	public UILabel teamStateLabel;
	public UISprite backgroundSprite;
	public UISprite s_backgroundSprite;
	public Color teamEmptyTextColor;
	public Color teamFullTextColor;
	public Color teamProcessTextColor;
	
	public TeamEventTypeRecorder teamEventType;
	
	public UISlider processSlider;
	public GameObject processObject;
	
	/// <summary>
	/// Sprites that receive the Family atlas when Start runs.
	/// </summary>
	public UISprite[] dynamicSprites;
	
	public List<FamilyTeamMemberItem> familyTeamMemberItemList = new List<FamilyTeamMemberItem>();
	public List<TeamEventObject> teamEventObjectList = new List<TeamEventObject>();
	
	private FamilyTeam familyTeam;
	
	/// <summary>
	/// Explicit interface implementation that exposes dynamicSprites to atlas-providing code.
	/// </summary>
	UISprite[] IDynamicSpritesProvider.DynamicSprites { get { return dynamicSprites; } set { dynamicSprites = value; } }
	
	public FamilyTeam FamilyTeam {
		get{
			return familyTeam;
		} set {
			// Every assignment, including the same team again, refreshes the whole row.
			familyTeam = value;
			UpdateAll();
		}
	}
	
	private void Start() {
		DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Family, gameObject, dynamicSprites);
	}
	
	private void OnDestroy() {
		if(UISystem.Instance != null && UISystem.Instance.familyUI != null) {
		}
	}
	
	private void UpdateAll() {
		// Index 0 hides the row, but the rest of the update still runs on the hidden object.
		if(familyTeam.index == 0) {
			gameObject.SetActive(false);
		} else {
			gameObject.SetActive(true);
		}
		
		// With more members than slots, nothing is refreshed and the previous contents stay on
		// screen.
		if(familyTeam.familyMemberList.Count > familyTeamMemberItemList.Count) {
			Debug.LogWarning("FamilyTeamItem.UpdateAll : familyMemberList.Count is Greater than playerHeroItemList.Count, so Stopped");
			return;
		}
		
		// i carries over between loops: with 3 members and 5 slots, slots 0–2 get members and
		// slots 3–4 are reset with null.
		int i = 0;
		for(; i < familyTeam.familyMemberList.Count; i++) {
			familyTeamMemberItemList[i].Reset(familyTeam.familyMemberList[i], familyTeam);
		}
		
		for(; i < familyTeamMemberItemList.Count; i++) {
			familyTeamMemberItemList[i].Reset(null, familyTeam);
		}
		
		
		teamNameLabel.text = string.Format(LocalizationTool.GetText("team_index_"), familyTeam.index);
		
		long teamStartTime;
		// A zero teamId falls back to the current server time scaled by 1000 to teamId's units, so
		// the Ready label can still show an hour.
		if(FamilyTeam.teamId != 0) {
			teamStartTime = FamilyTeam.teamId;
		} else {
			teamStartTime = Convert.ToInt64(GameSystem.GetCurrentServerTime() * 1000);
		}
		
		switch(familyTeam.familyTeamState)
		{
		case FamilyTeamState.Ready:
			backgroundSprite.gameObject.SetActive(true);
			s_backgroundSprite.gameObject.SetActive(false);
			processObject.SetActive(false);
			
			// Five members counts as full here and in ItemOnClick; "{0:00}:00" turns hour 8 into
			// "08:00".
			if(familyTeam.familyMemberList.Count < 5) {
				teamStateLabel.color = teamEmptyTextColor;
				teamStateLabel.text = string.Format(LocalizationTool.GetText("team_state_idle_"), string.Format("{0:00}:00", Constant.TranslateTimeStampToFamilyTeamStartHour(teamStartTime)));
			} else {
				teamStateLabel.color = teamEmptyTextColor;
				teamStateLabel.text = string.Format(LocalizationTool.GetText("team_state_full_"), string.Format("{0:00}:00", Constant.TranslateTimeStampToFamilyTeamStartHour(teamStartTime)));
			}
			break;
			
		// Process swaps in the alternate background and shows the progress bar.
		case FamilyTeamState.Process:
			backgroundSprite.gameObject.SetActive(false);
			s_backgroundSprite.gameObject.SetActive(true);
			processObject.SetActive(true);
			
			teamStateLabel.color = teamProcessTextColor;
			teamStateLabel.text = string.Format(LocalizationTool.GetText("team_state_process_"), string.Format("{0:00}:00", Constant.TranslateTimeStampToFamilyTeamEndHour(teamStartTime)));
			break;
			
		case FamilyTeamState.Finished:
			backgroundSprite.gameObject.SetActive(false);
			s_backgroundSprite.gameObject.SetActive(true);
			processObject.SetActive(false);
			
			teamStateLabel.color = teamProcessTextColor;
			teamStateLabel.text = "探索结束(木有文本)";
			break;
		}
		
		UpdateTeamEvents();
		UpdateTeamProcess();
	}
	
	private void UpdateTeamEvents() {
		if(this.FamilyTeam == null || this.FamilyTeam.familyTeamState != FamilyTeamState.Process) {
			return;
		}
		
		// Events are generated before the list is read; teamEventObjectList is indexed by the same
		// i, so it needs at least as many entries as teamEventList.
		this.FamilyTeam.GenerateTeamEvents();
		
		for(int i = 0; i < this.FamilyTeam.teamEventList.Count; i++) {
			switch(this.FamilyTeam.teamEventList[i].teamEventType)
			{
			case TeamEventType.army:
				teamEventObjectList[i].Reset(true, teamEventType.armySprite);
				break;
				
			case TeamEventType.civilian:
				teamEventObjectList[i].Reset(true, teamEventType.civilianSprite);
				break;
				
			case TeamEventType.package:
				teamEventObjectList[i].Reset(true, teamEventType.packageSprite);
				break;
				
			case TeamEventType.robber:
				teamEventObjectList[i].Reset(true, teamEventType.robberSprite);
				break;
				
			// Any other event type hides its marker.
			default:
				teamEventObjectList[i].Reset(false, null);
				break;
			}
		}
	}
	
	private void UpdateTeamProcess() {
		if(this.FamilyTeam == null || this.FamilyTeam.familyTeamState != FamilyTeamState.Process) {
			return;
		}
		
		long teamStartTime = this.FamilyTeam.teamId;
		int endTime = Constant.TranslateTimeStampToFamilyTeamEndHour(teamStartTime);
		// The run is a four-hour window ending at the end hour: with end 14, start is 10 and a
		// current time of 11:30 gives 1.5 / 4 = 0.375.
		int startTime = endTime - 4;
		
		DateTime currentTime = Constant.StampToDateTime(Convert.ToInt64(GameSystem.GetCurrentServerTime() * 1000));
		// Minutes become a fraction of an hour, e.g. 11:30 becomes 11.5.
		float currentTimeHour = currentTime.Hour + currentTime.Minute / 60.0f;
		
		float totalTime = endTime - startTime;
		if(totalTime < 0) {
			totalTime += 24;
		}
		currentTimeHour -= startTime;
		if(currentTimeHour < 0) {
			currentTimeHour += 24;
		}
		processSlider.value = currentTimeHour / totalTime;
		
		// Markers are compared with the slider thumb by world x position, so events to the left of
		// the thumb count as finished.
		for(int i = 0; i < teamEventObjectList.Count; i++) {
			if(processSlider.thumb.position.x > teamEventObjectList[i].transform.position.x) {
				teamEventObjectList[i].FinishEvent();
			}
		}
	}
	
	public void ItemOnClick() {
		// Joining is offered only when the local player's family team storage has no current hero.
		if(GameSystem.MyFamilyTeamStorage.CurrentHero == null){
			if(this.FamilyTeam != null && this.FamilyTeam.familyMemberList.Count < 5) {
				UISystem.Instance.familyUI.JoinTargetFamilyTeam(this.FamilyTeam.teamId);
			}
		}
	}
	
	private void LoadAtlas() {
		UIAtlas atlas = UISystem.Instance.familyUI.familyAtlas;
		
		for(int i = 0; i < dynamicSprites.Length; i++) {
			dynamicSprites[i].atlas = atlas;
		}
	}
}
