/*
 * Shows the family's city-war status one city at a time: the state, name, info text, countdown and
 * go-attack button are rebuilt for whichever entry of mCityList the arrows select. RefreshContent
 * asks the server for the family's city data. Its callback rebuilds the list and shows the entry
 * at mCityIndex. For a nonzero city id that first fetches a city summary, and UpdateAll runs only
 * when that fetch succeeds. The Update* methods read the shared AttackCityState from attackCityUI
 * and the latest CitySummary.Instance, so the summary has to arrive before they run. Countdowns
 * run as handlers on UpdateAction, which Update calls every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using SLGSanGuo.DataClass;


public class FamilyAttackCityContent : MonoBehaviour {
	
	public UILabel attackStateLabel;
	public UILabel cityNameLabel;
	public UILabel infoLabel;
	public UILabel leftTimeLabel;
	
	public UIButtonStateEx goAttackCityButton;
	public ArrowIndicatorItem arrowIndicatorItem;
	public TweenAlpha whiteTween;
	
	private bool mIsInited = false;
	/// <summary>
	/// Index of the shown entry in mCityList. It is kept across list rebuilds, and
	/// ShowDefaultCityInfo resets it to 0 when the new list is too short for it.
	/// </summary>
	private int mCityIndex = 0;
	/// <summary>
	/// Per-frame countdown handlers. UpdateTime removes all three before adding at most one, so no
	/// more than one countdown ticks at a time.
	/// </summary>
	private System.Action UpdateAction;
	private List<FamilyAttackCityData> mCityList = new List<FamilyAttackCityData>();
	
	private void Init() {
		if (!mIsInited) {
			mIsInited = true;
		}
	}
	
	/// <summary>
	/// Runs whichever countdown handler UpdateTime subscribed. With none subscribed the field is
	/// null and nothing happens.
	/// </summary>
	void Update() {
		if (UpdateAction != null) {
			UpdateAction();
		}
	}
	
	/// <summary>
	/// Data is requested only when both the family and attack-city UIs exist and the scene is
	/// merged. Otherwise the panel keeps what it already shows.
	/// </summary>
	public void RefreshContent() {
		if (UISystem.Instance.familyUI != null && UISystem.Instance.attackCityUI != null && SceneManager.SceneMerged) {
			NetworkManager.GetMyFamilyCityData(GetMyFamilyCityDataCallback);
		} else {
			return;
		}
	}
	
	/// <summary>
	/// Skips all work, including the world-map forward, if this object is inactive when the reply
	/// arrives. On success the list is rebuilt from Player.Family rather than from data itself.
	/// </summary>
	private void GetMyFamilyCityDataCallback(JsonObject data) {
		if (!gameObject.activeSelf) {
			return;
		}
		// The world map receives the reply before the code check, so it also sees failed replies.
		UISystem.Instance.worldMapUI.GetMyFamilyCityDataFinish(data);
		int resCode = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GetMyFamilyCityDataCallback --------------- with code:{0} data:{1}",resCode,data));
		if (NetworkManager.CODE_OK == resCode) {
			RenewAttackCityList();
			ShowDefaultCityInfo();
		}
	}
	
	/// <summary>
	/// Owned cities from OwnCityList enter as type 2, then DeclareWarCityId enters as type 1 if it
	/// is nonzero and not already owned. Example: owned cities 5 and 8 with declared city 8 give
	/// [5/2, 8/2]; with declared city 9 they give [5/2, 8/2, 9/1]. Without a family or any city,
	/// the placeholder (0, 0) keeps the list non-empty, which every mCityList[mCityIndex] lookup
	/// relies on.
	/// </summary>
	private void RenewAttackCityList() {
		mCityList.Clear();
		if (Player.FamilyId != 0 && Player.Family != null) {
			for (int i = 0; i < Player.Family.OwnCityList.Count; ++i) {
				mCityList.Add(new FamilyAttackCityData(Player.Family.OwnCityList[i],2));
			}
			if (Player.Family.DeclareWarCityId != 0) {
				// The hasCity scan stops a declared city that is also owned from appearing twice.
				bool hasCity = false;
				for (int j = 0; j < mCityList.Count; ++j) {
					if (mCityList[j].cityId == Player.Family.DeclareWarCityId) {
						hasCity = true;
						break;
					}
				}
				if (!hasCity) {
					mCityList.Add(new FamilyAttackCityData(Player.Family.DeclareWarCityId,1));
				}
			}
		}
		if (mCityList.Count <= 0) {
			mCityList.Add(new FamilyAttackCityData(0,0));
		}
	}
	
	private void ShowDefaultCityInfo() {
		Init();
		
		// Clamps an index left over from a longer list.
		if (mCityIndex >= mCityList.Count) {
			mCityIndex = 0;
		}
		ShowCityInfo(mCityList[mCityIndex]);
	}
	
	private void ShowCityInfo(FamilyAttackCityData pCityData) {
		// The left arrow is enabled when an entry exists before the index, and the right arrow
		// when one exists after it. With 3 entries and index 0 this gives (false, true).
		arrowIndicatorItem.UpdateArrow(mCityIndex-1 >= 0, mCityIndex+1 < mCityList.Count);
		// A real city needs its summary first, because the Update* methods read
		// CitySummary.Instance. The placeholder entry is drawn at once.
		if (pCityData.cityId != 0) {
			NetworkManager.GetCitySummery(pCityData.cityId, pCityData.type == 2, HandleCitySummery, 1, 0);
		}else {
			UpdateAll();
		}
	}
	
	/// <summary>
	/// Stores the summary through CitySummary.GetCitySummeryFinish and redraws only on success, so
	/// a failed request leaves the previous labels on screen.
	/// </summary>
	private void HandleCitySummery(JsonObject data, JsonObject msg) {
		CitySummary.GetCitySummeryFinish(data, msg);
		int resCode = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("HandleCitySummery --------------- with code:{0} data:{1}",resCode,data));
		if (NetworkManager.CODE_OK == resCode){		
			UpdateAll();
		}
	}
	
	private void UpdateAll() {
		// Restarting the tween from its first frame replays the flash on every redraw, even if it
		// was still playing.
		whiteTween.ResetToBeginning ();
		whiteTween.PlayForward ();
		UpdateCityState();
		UpdateCityName();
		UpdateInfo();
		UpdateTime();
		UpdateButton();
	}
	
	/// <summary>
	/// Text and colour follow AttackCityState. In PreWar, InWar and Result, a type 2 entry whose
	/// summary lists no declaring family shows the not-declared text in green. The PreWar and
	/// Result texts set no colour, so the label keeps its previous one.
	/// </summary>
	private void UpdateCityState() {
		if (mCityList[mCityIndex].cityId != 0) {
			if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.DeclareAndSendArmy) {
				if (CitySummary.Instance.declareFamilys.Count > 0) {
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_declared");
					attackStateLabel.color = Color.red;
				}else {
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_not_declared");
					attackStateLabel.color = Color.green;
				}
			}else if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.NotOpen) {
				attackStateLabel.text = LocalizationTool.GetText("attack_atate_not_declared");
				attackStateLabel.color = Color.green;
			}else if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.PreWar) {
				if (mCityList[mCityIndex].type == 2 && CitySummary.Instance.declareFamilys.Count <= 0) {
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_not_declared");
					attackStateLabel.color = Color.green;
				}else {
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_pre_war");
				}
			}else if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.InWar) {
				if (mCityList[mCityIndex].type == 2 && CitySummary.Instance.declareFamilys.Count <= 0) {
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_not_declared");
					attackStateLabel.color = Color.green;
				}else {
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_in_war");
					attackStateLabel.color = Color.red;
				}
			}else if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.Result) {
				if (mCityList[mCityIndex].type == 2 && CitySummary.Instance.declareFamilys.Count <= 0) {
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_not_declared");
					attackStateLabel.color = Color.green;
				}else {
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_result");
				}
			}
		}else {
			attackStateLabel.text = LocalizationTool.GetText("attack_atate_not_declared");
			attackStateLabel.color = Color.green;
		}
	}
	
	/// <summary>
	/// Joins the localized state prefix taken from the city's NPCCityData with its localized name.
	/// For city 12 the name key is npc_city_name_12.
	/// </summary>
	private void UpdateCityName() {
		if (mCityList[mCityIndex].cityId != 0) {
			NPCCityData npcCityData = DataManager.GetNPCCityData(mCityList[mCityIndex].cityId);
			string state = LocalizationTool.GetText(string.Format ("state_{0}",npcCityData.State));
			string name = LocalizationTool.GetText(string.Format ("npc_city_name_{0}", mCityList[mCityIndex].cityId));
			cityNameLabel.text = state+name;
		}else {
			cityNameLabel.text = LocalizationTool.GetText("no_declared_city");
		}
	}
	
	/// <summary>
	/// Picks a localized message from AttackCityState, the entry type and whether the summary lists
	/// any declaring family. Keys ending in an underscore receive the city name as their argument.
	/// In Result, warResult 1 and 2 select the attacker and defender texts; any other value leaves
	/// infoLabel unchanged.
	/// </summary>
	private void UpdateInfo() {
		if (mCityList[mCityIndex].cityId != 0) {
			if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.DeclareAndSendArmy) {
				if (mCityList[mCityIndex].type == 1) {
					string cityName = LocalizationTool.GetText(string.Format ("npc_city_name_{0}", mCityList[mCityIndex].cityId));
					infoLabel.text = string.Format(LocalizationTool.GetText ("your_family_declared_city_"),cityName);
				}else if (mCityList[mCityIndex].type == 2) {
					string cityName = LocalizationTool.GetText(string.Format ("npc_city_name_{0}", mCityList[mCityIndex].cityId));
					if (CitySummary.Instance.declareFamilys.Count <= 0) {
						infoLabel.text = string.Format(LocalizationTool.GetText ("your_family_city_not_be_declared_"),cityName);
					}else {
						infoLabel.text = string.Format(LocalizationTool.GetText ("your_family_city_be_declared_"),cityName);
					}
				}
			}else if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.NotOpen) {
				if (mCityList[mCityIndex].type == 2) {
					string cityName = LocalizationTool.GetText(string.Format ("npc_city_name_{0}", mCityList[mCityIndex].cityId));
					infoLabel.text = string.Format(LocalizationTool.GetText ("your_family_city_not_be_declared_"),cityName);
				}else {
					infoLabel.text = string.Format(LocalizationTool.GetText ("your_family_not_declare_city"));
				}
			}else if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.PreWar) {
				if (mCityList[mCityIndex].type == 2 && CitySummary.Instance.declareFamilys.Count <= 0) {
					string cityName = LocalizationTool.GetText(string.Format ("npc_city_name_{0}", mCityList[mCityIndex].cityId));
					infoLabel.text = string.Format(LocalizationTool.GetText ("your_family_city_not_be_declared_"),cityName);
				}else {
					infoLabel.text = string.Format(LocalizationTool.GetText ("attack_city_pre_war"));
				}
			}else if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.InWar) {
				if (mCityList[mCityIndex].type == 2 && CitySummary.Instance.declareFamilys.Count <= 0) {
					string cityName = LocalizationTool.GetText(string.Format ("npc_city_name_{0}", mCityList[mCityIndex].cityId));
					infoLabel.text = string.Format(LocalizationTool.GetText ("your_family_city_not_be_declared_"),cityName);
				}else {
					infoLabel.text = string.Format(LocalizationTool.GetText ("attack_city_in_war"));
				}
			}else if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.Result) {
				if (mCityList[mCityIndex].type == 2 && CitySummary.Instance.declareFamilys.Count <= 0) {
					string cityName = LocalizationTool.GetText(string.Format ("npc_city_name_{0}", mCityList[mCityIndex].cityId));
					infoLabel.text = string.Format(LocalizationTool.GetText ("your_family_city_not_be_declared_"),cityName);
				}else {
					if (CitySummary.Instance.warResult == 1) {
						infoLabel.text = string.Format(LocalizationTool.GetText ("attack_city_attacker_win"));
					}else if (CitySummary.Instance.warResult == 2) {
						infoLabel.text =string.Format(LocalizationTool.GetText ("attack_city_defender_win"));
					}
				}
			}
		}else {
			infoLabel.text = string.Format(LocalizationTool.GetText ("your_family_not_declare_city"));
		}
	}
	
	private void UpdateTime() {
		// Removing all three handlers first keeps repeated redraws from stacking countdowns.
		// Removing a handler that is not subscribed does nothing.
		UpdateAction -= CheckAttackCityLeftTime;
		UpdateAction -= CheckAttackCityStartLeftTime;
		UpdateAction -= CheckDeclareCityStartTime;
		// During DeclareAndSendArmy the label counts down GetLeftSendArmyTime. It is worded as
		// attack time for type 1 entries and for type 2 entries with a declaring family, and as
		// declare time for all others.
		if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.DeclareAndSendArmy) {
			leftTimeLabel.gameObject.SetActive(true);
			if (mCityList[mCityIndex].type == 1) {
				TimeSpan leftTime = UISystem.Instance.attackCityUI.GetLeftSendArmyTime();
				// A span of 1 day 2:03:04 passes 1, 2, 3 and 4 into time_style_ddhhmmss_, and that
				// result fills attack_city_left_time_.
				leftTimeLabel.text = string.Format(LocalizationTool.GetText("attack_city_left_time_"),string.Format(LocalizationTool.GetText ("time_style_ddhhmmss_"),leftTime.Days,leftTime.Hours,leftTime.Minutes,leftTime.Seconds));
				UpdateAction += CheckAttackCityLeftTime;
			}else if (mCityList[mCityIndex].type == 2) {
				TimeSpan leftTime = UISystem.Instance.attackCityUI.GetLeftSendArmyTime();
				if (CitySummary.Instance.declareFamilys.Count > 0) {
					leftTimeLabel.text = string.Format(LocalizationTool.GetText("attack_city_left_time_"),string.Format(LocalizationTool.GetText ("time_style_ddhhmmss_"),leftTime.Days,leftTime.Hours,leftTime.Minutes,leftTime.Seconds));
					UpdateAction += CheckAttackCityLeftTime;
				}else {
					leftTimeLabel.text = string.Format(LocalizationTool.GetText("declare_city_left_time_"),string.Format(LocalizationTool.GetText ("time_style_ddhhmmss_"),leftTime.Days,leftTime.Hours,leftTime.Minutes,leftTime.Seconds));
					UpdateAction += CheckDeclareCityStartTime;
				}
			}else {
				TimeSpan leftTime = UISystem.Instance.attackCityUI.GetLeftSendArmyTime();
				leftTimeLabel.text = string.Format(LocalizationTool.GetText("declare_city_left_time_"),string.Format(LocalizationTool.GetText ("time_style_ddhhmmss_"),leftTime.Days,leftTime.Hours,leftTime.Minutes,leftTime.Seconds));
				UpdateAction += CheckDeclareCityStartTime;
			}
		}else if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.PreWar) {
			// In PreWar only type 1 entries, or type 2 entries with a declaring family, count down
			// GetLeftPreWarTime. Every other case hides the label.
			leftTimeLabel.gameObject.SetActive(true);
			if (mCityList[mCityIndex].type == 1) {
				TimeSpan leftTime = UISystem.Instance.attackCityUI.GetLeftPreWarTime();
				leftTimeLabel.text = string.Format(LocalizationTool.GetText("attack_city_start_left_time_"),string.Format(LocalizationTool.GetText ("time_style_ddhhmmss_"),leftTime.Days,leftTime.Hours,leftTime.Minutes,leftTime.Seconds));
				UpdateAction += CheckAttackCityStartLeftTime;
			}else if (mCityList[mCityIndex].type == 2) {
				if (CitySummary.Instance.declareFamilys.Count > 0) {
					TimeSpan leftTime = UISystem.Instance.attackCityUI.GetLeftPreWarTime();
					leftTimeLabel.text = string.Format(LocalizationTool.GetText("attack_city_start_left_time_"),string.Format(LocalizationTool.GetText ("time_style_ddhhmmss_"),leftTime.Days,leftTime.Hours,leftTime.Minutes,leftTime.Seconds));
					UpdateAction += CheckAttackCityStartLeftTime;
				}else {
					leftTimeLabel.gameObject.SetActive(false);
				}
			}else {
				leftTimeLabel.gameObject.SetActive(false);
			}
		}else {
			leftTimeLabel.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Press marks the button as usable. In NotOpen only type 2 entries qualify; in every other
	/// state any entry with a nonzero city id does.
	/// </summary>
	private void UpdateButton() {
		if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.NotOpen) {
			if (mCityList[mCityIndex].type == 2) {
				goAttackCityButton.Press = true;
			}else {
				goAttackCityButton.Press = false;
			}
		}else {
			if (mCityList[mCityIndex].cityId == 0) {
				goAttackCityButton.Press = false;
			}else {
				goAttackCityButton.Press = true;
			}
		}
	}
	
	/// <summary>
	/// Ticks every frame while subscribed. Once the span goes negative it unsubscribes itself and
	/// hides the label.
	/// </summary>
	private void CheckAttackCityLeftTime() {
		TimeSpan time = UISystem.Instance.attackCityUI.GetLeftSendArmyTime();
		if (time.TotalMilliseconds < 0) {
			UpdateAction -= CheckAttackCityLeftTime;
			leftTimeLabel.gameObject.SetActive(false);
		}
		leftTimeLabel.text = string.Format(LocalizationTool.GetText("attack_city_left_time_"),string.Format(LocalizationTool.GetText ("time_style_ddhhmmss_"),time.Days,time.Hours,time.Minutes,time.Seconds));
	}
	
	/// <summary>
	/// Same per-frame tick as CheckAttackCityLeftTime, worded with the declare-time text.
	/// </summary>
	private void CheckDeclareCityStartTime() {
		TimeSpan time = UISystem.Instance.attackCityUI.GetLeftSendArmyTime();
		if (time.TotalMilliseconds < 0) {
			UpdateAction -= CheckDeclareCityStartTime;
			leftTimeLabel.gameObject.SetActive(false);
		}
		leftTimeLabel.text = string.Format(LocalizationTool.GetText("declare_city_left_time_"),string.Format(LocalizationTool.GetText ("time_style_ddhhmmss_"),time.Days,time.Hours,time.Minutes,time.Seconds));
	}
	
	/// <summary>
	/// Same tick, but it counts down GetLeftPreWarTime with the start-of-war text.
	/// </summary>
	private void CheckAttackCityStartLeftTime() {
		TimeSpan time = UISystem.Instance.attackCityUI.GetLeftPreWarTime();
		if (time.TotalMilliseconds < 0) {
			UpdateAction -= CheckAttackCityStartLeftTime;
			leftTimeLabel.gameObject.SetActive(false);
		}
		leftTimeLabel.text = string.Format(LocalizationTool.GetText("attack_city_start_left_time_"),string.Format(LocalizationTool.GetText ("time_style_ddhhmmss_"),time.Days,time.Hours,time.Minutes,time.Seconds));
	}
	
	/// <summary>
	/// When Press is set, opens the city view through mainUI. It then either fetches the city
	/// summary or shows attackCityUI's page for city id 0.
	/// </summary>
	public void ButtonGoAttackCityOnClick() {
		if (goAttackCityButton.Press) {
			UISystem.Instance.mainUI.ButtonCityOnClick();
			if (mCityList[mCityIndex].cityId != 0) {
				// The reply goes only to CitySummary.GetCitySummeryFinish, so this panel is not
				// redrawn by it.
				NetworkManager.GetCitySummery(mCityList[mCityIndex].cityId,mCityList[mCityIndex].type == 2,CitySummary.GetCitySummeryFinish);
			}else {
				UISystem.Instance.attackCityUI.ShowPage(mCityList[mCityIndex].cityId);
			}
		}else {
			// The dialog gives the reason the button is off: not open, no family, or no city in
			// the list. Other off cases show nothing.
			if (UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.NotOpen) {
				UISystem.ShowDialog(LocalizationTool.GetText ("attack_city_not_open"));
			}else {
				if (Player.Family == null) {
					UISystem.ShowDialog(LocalizationTool.GetText ("family_level_not_enough"));
				}else {
					if (mCityList[mCityIndex].cityId == 0) {
						UISystem.ShowDialog(LocalizationTool.GetText ("family_owner_not_declare"));
					}
				}	
			}
		}
	}
	
	/// <summary>
	/// Steps one entry back and reloads it. At the first entry it does nothing.
	/// </summary>
	public void LeftArrowOnClick() {
		if (mCityIndex > 0) {
			mCityIndex--;
		}else {
			return;
		}
		ShowCityInfo(mCityList[mCityIndex]);
	}
	
	/// <summary>
	/// Steps one entry forward and reloads it. At the last entry it does nothing.
	/// </summary>
	public void RightArrowOnClick() {
		if (mCityIndex + 1 < mCityList.Count) {
			mCityIndex++;
		}else {
			return;
		}
		ShowCityInfo(mCityList[mCityIndex]);
	}
	
}
