/*
 * Frees a set of heroes from their current assignments by re-sending each assignment without them,
 * and reports success once every pending hero's state changes to Free. StartSetState clears all
 * state and groups the heroes by what holds them: an invading soldier, a building, a prepared
 * attack-city soldier or the family team. It stops without sending anything if any hero is in a
 * state it does not handle. Each Set…Free method subscribes OnHeroStateChanged on the released
 * heroes and sends its request, and that handler clears heroes from mHeroSuccessStateDict. The
 * task chain's completion callback also raises Event_SetSuccess.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJson;

public class HeroFreeStateSetter
{
	public Action Event_SetSuccess;
	public Action Event_SetFailed;
	
	/// <summary>
	/// Only one family team hero is kept; if several heroes are FamilyTeamIdle, the last one wins.
	/// </summary>
	private HeroId mFamilyTeamHeroId;
	private List<Hero> mHeroList = new List<Hero>();
	private Dictionary<SoldierId, List<HeroId>> mInvadeSoldierToHeros = new Dictionary<SoldierId, List<HeroId>>();
	private Dictionary<BuildingId, List<HeroId>> mBuildingToHeros = new Dictionary<BuildingId, List<HeroId>>();
	private Dictionary<SoldierId, List<HeroId>> mAttackCityPreparedSoldierToHeros = new Dictionary<SoldierId, List<HeroId>>();
	/// <summary>
	/// Holds the heroes still waiting to become Free; Dictionary.Add throws if the same hero id
	/// appears twice in the input.
	/// </summary>
	private Dictionary<HeroId, bool> mHeroSuccessStateDict = new Dictionary<HeroId, bool>();
	private DispatchTaskChain mTaskChain = new DispatchTaskChain();

	public void StartSetState(List<Hero> pHeroList, Action successCallback, Action failedCalback = null)
	{
		// The reset happens before validation, so an empty or null list leaves everything cleared
		// and no callbacks stored.
		Event_SetSuccess = null;
		Event_SetFailed = null;
		mHeroList.Clear();
		mInvadeSoldierToHeros.Clear();
		mBuildingToHeros.Clear();
		mAttackCityPreparedSoldierToHeros.Clear();
		mFamilyTeamHeroId = HeroId.NULL;
		mHeroSuccessStateDict.Clear();

		if (null == pHeroList || pHeroList.Count <= 0) {
			return;
		}

		mHeroList.AddRange(pHeroList);
		Event_SetSuccess = successCallback;
		Event_SetFailed = failedCalback;

		bool dispatchJudge = true;

		for (int i = 0; i < mHeroList.Count; ++i) {
			switch (mHeroList[i].State) {
				case HeroState.FamilyTeamProcess:
				case HeroState.FamilyTeamFinished:
				case HeroState.AttackCityDispatched:
					// Any hero in these states or an unlisted state blocks the whole batch after
					// grouping, so no request is sent and neither event fires.
					dispatchJudge = false;
					break;
				case HeroState.AttackCityPrepared:
					SoldierId invoCityID = (SoldierId)mHeroList[i].IHeroStorage.Id;
					HeroId heroID1 = mHeroList[i].Id;

					mHeroSuccessStateDict.Add(heroID1, false);
					if (mAttackCityPreparedSoldierToHeros.ContainsKey(invoCityID)) {
						mAttackCityPreparedSoldierToHeros[invoCityID].Add(heroID1);
					}
					else {
						mAttackCityPreparedSoldierToHeros.Add(invoCityID, new List<HeroId>());
						mAttackCityPreparedSoldierToHeros[invoCityID].Add(heroID1);
					}

					break;

				case HeroState.FamilyTeamIdle:
					mHeroSuccessStateDict.Add(mHeroList[i].Id, false);
					mFamilyTeamHeroId = mHeroList[i].Id;
					break;
				case HeroState.InArmy:
					SoldierId soldierID = (SoldierId)mHeroList[i].IHeroStorage.Id;
					HeroId heroID = mHeroList[i].Id;

					mHeroSuccessStateDict.Add(heroID, false);
					if (mInvadeSoldierToHeros.ContainsKey(soldierID)) {
						mInvadeSoldierToHeros[soldierID].Add(heroID);
					}
					else {
						mInvadeSoldierToHeros.Add(soldierID, new List<HeroId>());
						mInvadeSoldierToHeros[soldierID].Add(heroID);
					}

					break;
				case HeroState.InBuilding:
					BuildingId buildingID = (BuildingId)mHeroList[i].IHeroStorage.Id;
					HeroId heroID2 = mHeroList[i].Id;

					mHeroSuccessStateDict.Add(heroID2, false);
					if (mBuildingToHeros.ContainsKey(buildingID)) {
						mBuildingToHeros[buildingID].Add(heroID2);
					}
					else {
						mBuildingToHeros.Add(buildingID, new List<HeroId>());
						mBuildingToHeros[buildingID].Add(heroID2);
					}

					break;
				default:
					dispatchJudge = false;
					break;
			}
		}

		if (!dispatchJudge) { 
			return;
		}

		// Requests go out in this order: invading soldiers, buildings, attack-city soldiers, then
		// the family team.
		if (mInvadeSoldierToHeros.Count > 0) {
			SetHeroInInvadeSoldierFree();
		}
		if (mBuildingToHeros.Count > 0) {
			SetHeroInBuildingFree();
		}
		if (mAttackCityPreparedSoldierToHeros.Count > 0) {
			SetHeroInAttackCitySoldierFree();
		}
		if (mFamilyTeamHeroId != HeroId.NULL) {
			SetHeroInFamilyTeamFree();
		}
		mTaskChain.Run(
			delegate(List<Hero> failedHeroList) {
				if (null != Event_SetSuccess) {
					Event_SetSuccess();
				}
			}
		);
	}

	/// <summary>
	/// For each soldier, copies its current heroes, removes the heroes being freed and sends the
	/// remainder as the new assignment. The reply goes to heroChoosingUI's callback.
	/// </summary>
	private void SetHeroInInvadeSoldierFree()
	{
		foreach(KeyValuePair<SoldierId, List<HeroId>> pair in mInvadeSoldierToHeros) { 
			List<Hero> pHeroList = new List<Hero>();

			// A soldier with no hero list sends an empty assignment.
			if (GameSystem.Soldiers[pair.Key].InvadeSoldierStorage.Heros != null) {
				pHeroList.AddRange(GameSystem.Soldiers[pair.Key].InvadeSoldierStorage.Heros);
			}

			for (int i = 0; i < pair.Value.Count; i++) {
				GameSystem.Heros[pair.Value[i]].Event_StateChanged += OnHeroStateChanged;

				pHeroList.Remove(GameSystem.Heros[pair.Value[i]]);
			}

			NetworkManager.DispatchHeroToSoldier(pHeroList, pair.Key, UISystem.Instance.heroChoosingUI.DispatchHeroToSoldierCallback);
		}
	}

	/// <summary>
	/// On a non-OK result code, shows an error dialog and unsubscribes every invading-soldier hero,
	/// so they no longer count toward success here.
	/// </summary>
	private void DispatchHeroToSoldierCallback(JsonObject data)
	{
		int resultCode = Convert.ToInt32(data["code"]);

		Debug.Log(string.Format("HeroFreeStateSetter.DispatchHeroToSoldierCallback", resultCode));

		UISystem.Instance.heroChoosingUI.DispatchHeroToSoldierCallback(data);

		if (resultCode != NetworkManager.CODE_OK) {
			//發生不明錯誤 直接跳dialog告知
			UISystem.ShowDialog("hero_dispatch_error", null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
			foreach(KeyValuePair<SoldierId, List<HeroId>> pair in mInvadeSoldierToHeros) {
				for (int i = 0; i < pair.Value.Count; ++i) {
					GameSystem.Heros[pair.Value[i]].Event_StateChanged -= OnHeroStateChanged;
				}
			}
		}
	}

	/// <summary>
	/// Works like the invading-soldier case but per building, sending each building's remaining
	/// heroes.
	/// </summary>
	private void SetHeroInBuildingFree()
	{
		foreach(KeyValuePair<BuildingId, List<HeroId>> pair in mBuildingToHeros) { 
			List<Hero> pHeroList = new List<Hero>();

			if (GameSystem.Buildings[pair.Key].Heros != null) {
				pHeroList.AddRange(GameSystem.Buildings[pair.Key].Heros);
			}

			for (int i = 0; i < pair.Value.Count; i++) {
				GameSystem.Heros[pair.Value[i]].Event_StateChanged += OnHeroStateChanged;

				pHeroList.Remove(GameSystem.Heros[pair.Value[i]]);
			}

			NetworkManager.DispatchHeroToBuilding(pHeroList, pair.Key, UISystem.Instance.heroChoosingUI.DispatchHeroToBuildingCallback);
		}
	}

	/// <summary>
	/// Subscribes the first hero in the family team storage, which may differ from
	/// mFamilyTeamHeroId, and then quits the team.
	/// </summary>
	private void SetHeroInFamilyTeamFree()
	{
		if (null != GameSystem.MyFamilyTeamStorage.Heros &&
		    GameSystem.MyFamilyTeamStorage.Heros.Count > 0) {
		    GameSystem.MyFamilyTeamStorage.Heros[0].Event_StateChanged += OnHeroStateChanged;
		    UISystem.Instance.familyUI.QuitTeam(null);
		}
	}

	/// <summary>
	/// Sends one batched request for all prepared soldiers. Each entry carries the soldier's
	/// population, the position from newAttackCityPkSoldiers or 0 if there is none, and its heroes
	/// minus the ones being freed.
	/// </summary>
	private void SetHeroInAttackCitySoldierFree()
	{
		List<SetPreTroopData> pushData = new List<SetPreTroopData>();
		foreach(KeyValuePair<SoldierId, List<HeroId>> pair in mAttackCityPreparedSoldierToHeros) {
			SetPreTroopData data = new SetPreTroopData();
			data.sid = Convert.ToInt32(pair.Key);
			data.num = GameSystem.Soldiers[pair.Key].AttackCityPreparedSoldierStorage.PopulationCount;
			if (GameSystem.newAttackCityPkSoldiers.ContainsKey(pair.Key)) {
				data.pos = GameSystem.newAttackCityPkSoldiers[pair.Key];
			}
			else {
				data.pos = 0;
			}
			data.heros.AddRange(GameSystem.Soldiers[pair.Key].AttackCityPreparedSoldierStorage.Heros);

			for (int i = 0; i < pair.Value.Count; i++) {
				GameSystem.Heros[pair.Value[i]].Event_StateChanged += OnHeroStateChanged;

				data.heros.Remove(GameSystem.Heros[pair.Value[i]]);
			}
			
			pushData.Add(data);
		}

		NetworkManager.SetAtkCityArmys(pushData, UISystem.Instance.attackCityUI.SetAtkCityArmysFinish);
	}

	private void OnHeroStateChanged(Hero whichHero)
	{
		// Unsubscribes on the first state change whatever the new state is; a hero that does not
		// become Free stays pending, so success is not raised from here.
		whichHero.Event_StateChanged -= OnHeroStateChanged;
		if (whichHero.State == HeroState.Free) {
			mHeroSuccessStateDict.Remove(whichHero.Id);
			if (mHeroSuccessStateDict.Count <= 0) {
				if (null != Event_SetSuccess) {
					Event_SetSuccess();
				}
			}
		}
	}
}
