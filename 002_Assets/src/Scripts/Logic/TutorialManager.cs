/*
 * Tracks the player's place in a numbered tutorial as one integer held by a lazily created
 * singleton and exposed through static members. Each write to CurrentIndex fires a before-change
 * and an after-change event. NextStep and PreviousStep move the index by one and push it to the
 * server as an "index;version;0" string. LoadServerData parses that string back and adjusts the
 * saved step so a resumed session lands on a step it can re-enter. The index also decides which
 * home buttons are unlocked and whether the tutorial counts as finished.
 */
using UnityEngine;
using SimpleJson;

public class TutorialManager {
	
	/// <summary>
	/// Written into every saved string; on load, a save with a lower version is treated as a
	/// finished tutorial.
	/// </summary>
	private static int Tutorial_Version = 2;
	/// <summary>
	/// Step numbers have gaps (7, 14, 15, 27 and others have no constant), so moving by one step,
	/// as NextStep does, can land on a number not named here.
	/// </summary>
	public static int Index_WelcomePlayer 					= 1;
	public static int Index_PlayerFirstDlg 					= 2;
	public static int Index_GotoBuilding 					= 3;
	public static int Index_StartBuildFarm 					= 4;
	public static int Index_SpeedUpBuildFarm 				= 5;
	public static int Index_GotoMyCity 						= 6;	
	public static int Index_EnterName                       = 8;
	public static int Index_UpgradeCity 					= 9;
	public static int Index_ViewCityLevelUp 				= 10;
	public static int Index_CloseCityLevelUp 				= 11;
	public static int Index_EnemyArrive	 					= 12;
	public static int Index_EnterBattle 					= 13;
	public static int Index_CaoCaoCome 						= 16;
	public static int Index_LiuBeiCome 						= 17;
	public static int Index_SunJianCome 					= 18;
	public static int Index_PickLiuBei 						= 19;
	public static int Index_PickSunJian 					= 20;
	public static int Index_PickCaocao 						= 21;
	public static int Index_StartFightVSZhangJiao 			= 22;
    public static int Index_EndBattle                       = 23;
    public static int Index_CloseBattleResult               = 24;
	public static int Index_GoBackToCityAfterBattle 		= 25;
	public static int Index_ZhangJiaoEscape 				= 26;
	public static int Index_LiuBeiEncourage 				= 28;
	public static int Index_GotoBuildingAgain 				= 30;
	public static int Index_StartBuildMill 					= 31;
	public static int Index_SpeedUpBuildMill 				= 32;
	public static int Index_StartBuildWoodField 			= 33;
	public static int Index_SpeedUpBuildWoodField 			= 34;
	public static int Index_StartBuildRockField				= 35;
	public static int Index_SpeedUpBuildRockField 			= 36;
	public static int Index_GotoPopulation 					= 37;
	public static int Index_DispatchFarmer 					= 38;
	public static int Index_DispatchMiller 					= 39;
	public static int Index_DispatchWooder 					= 40;
	public static int Index_DispatchRocker 					= 41;
	public static int Index_SaveDispatchWorker 				= 42;
	public static int Index_IntroStoreHouse 				= 44;
	public static int Index_GotoMyCityAgain 				= 45;
	public static int Index_UpgradeCityAgain 				= 46;
	public static int Index_ConfirmUpgradeCityAgain 		= 47;
	public static int Index_ViewCityLevelUpAgain 			= 48;
	public static int Index_CloseCityLevelUpAgain 			= 49;
	public static int Index_RobberAppear 					= 50;
	public static int Index_RandomEvent 					= 52;
	public static int Index_ViewTigerMachineRoll 			= 53;
	public static int Index_CloseRandomEvent 				= 54;
    public static int Index_RandomEventAgain 				= 56;
	public static int Index_ViewTigerMachineRollAgain 		= 57;
	public static int Index_CloseRandomEventAgain 			= 58;
	public static int Index_GotoHero 						= 59;
	public static int Index_GotoHeroDetail 					= 60;
	public static int Index_IntroSkill 						= 61;
	public static int Index_UpgradeHero						= 63;
	public static int Index_GotoWorkshop					= 64;
	public static int Index_ProduceBrick					= 65;
	public static int Index_SaveProduceEquipe				= 66;
	public static int Index_GotoArmy						= 67;
	public static int Index_GotoZhuanJia					= 68;
	public static int Index_AddZhuanJia						= 69;
	public static int Index_SaveAddSoldier					= 70;
	public static int Index_EnterChooseHero					= 71;
	public static int Index_ChooseHero						= 72;
	public static int Index_SaveChoosedHero					= 73;
	public static int Index_QuitArmyInfo					= 74;
	
	public static int Index_EnterAttackRobber				= 75;
	public static int Index_AttackRobber					= 76;
	public static int Index_PickArmy1						= 77;
	public static int Index_StartFightVSRobber  			= 78;
    public static int Index_EndBattleAgain                  = 79;
    public static int Index_CloseBattleResultAgain          = 80;
	public static int Index_GoBackToCityAfterBattleAgain 	= 81;
	public static int Index_GotoTask						= 83;
	public static int Index_TutorialFinish					= 84;
	

    public System.Action Event_BeforeIndexChange;
    public System.Action Event_AfterIndexChange;

    private static TutorialManager instance;

    public static TutorialManager Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new TutorialManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Backing value for CurrentIndex; it stays 0 until LoadServerData or a step method assigns it.
    /// </summary>
    private int currentIndex;
    public static int CurrentIndex
    {
        get{ return Instance.currentIndex; }
        // Every assignment, including the ++ and -- in the step methods, runs the before event,
        // stores the value, logs it, then runs the after event, so listeners of the before event
        // still read the old index.
        set
        {
            // this event should be done before this change
            if (Instance.Event_BeforeIndexChange != null)
            {
                Instance.Event_BeforeIndexChange();
            }

            Instance.currentIndex = value;
            Debug.LogWarning("Tutorial Index Change : " + value);
			
            // this event should be done after this change
            if (Instance.Event_AfterIndexChange != null)
            {
                Instance.Event_AfterIndexChange();
            }
        }
    }

    public static bool TutorialFinish
    {
       // True from step 84 onward, so any index past the last step also counts as finished.
       get { return CurrentIndex >= TutorialManager.Index_TutorialFinish; }
    }

    public static bool UnlockAllButton
    {
        get {
			// Unlocks everything one step before Index_GotoTask, that is from 82 onward.
			return CurrentIndex >=Index_GotoTask-1;
		}
    }

    /// <summary>
    /// Checks run from the highest threshold down and the first match wins: index 62 is at least
    /// Index_GotoHero (59) but below Index_GotoWorkshop (64), so it gets {0,1,2,3}. Below
    /// Index_GotoBuilding the array is empty.
    /// </summary>
    public static int[] GetUnlockHomeButtonIndex()
    {
		if (CurrentIndex >= Index_GotoArmy)
		{
            return new int[]{0,1,2,3,4,5};
		}
		if (CurrentIndex >= Index_GotoWorkshop)
		{
			return new int[]{0,1,2,3,4};
		}
        if (CurrentIndex >= Index_GotoHero)
        {
			return new int[]{0,1,2,3};
        }
        else if (CurrentIndex >= Index_GotoPopulation)
        {
			return new int[]{0,2,3};
        }
        else if (CurrentIndex >= Index_GotoMyCity)
        {
			return new int[]{0,2};
        }
        else if (CurrentIndex >= Index_GotoBuilding)
        {
			return new int[]{2};
        }
        return new int[0];
    }

    public static void LoadServerData(JsonObject data)
    {
        // content holds the string written by GetTutorialDataString, such as "45;2;0"; an empty
        // value resets the index to 0.
        string indexString = data["content"].ToString();
        if (string.IsNullOrEmpty(indexString))
        {
			CurrentIndex = 0;
        }
        else
        {
            var strs = data["content"].ToString().Split(new char[]{';'});
            // Only the first two fields are read; the trailing 0 written on save is ignored.
            int index = System.Convert.ToInt32(strs[0]);
            int version = System.Convert.ToInt32(strs[1]);

            // A save from an older tutorial version skips straight to the finished state.
            if (version < Tutorial_Version)
            {
                index = Index_TutorialFinish;
            }
            else
            {
                // for complex logic to recover



				if(index == Index_SaveChoosedHero ||index == Index_ConfirmUpgradeCityAgain)
				{
					// For these two steps the saved index moves back one, so a saved
					// Index_SaveChoosedHero (73) resumes at 72.
					--index;
					
				}
				else if( index == Index_GotoMyCity || index == Index_GotoMyCityAgain 
						|| index == Index_QuitArmyInfo
						|| (index == Index_SpeedUpBuildFarm && GameSystem.Buildings[BuildingId.Field].BuildState == BuildState.Built)
						|| (index == Index_SpeedUpBuildMill && GameSystem.Buildings[BuildingId.Mill].BuildState == BuildState.Built)
						|| (index == Index_SpeedUpBuildWoodField && GameSystem.Buildings[BuildingId.WoodField].BuildState == BuildState.Built)
						|| (index == Index_SpeedUpBuildRockField && GameSystem.Buildings[BuildingId.RockField].BuildState == BuildState.Built)){
					// These steps move forward one, the speed-up steps only when the matching
					// building already reports Built; a saved 5 with the farm built resumes at 6.
					index ++;
					
				}
				else if(index > Index_ZhangJiaoEscape && index <= Index_LiuBeiEncourage)
				{
					// Follow-up steps collapse to the first step of their group: a saved 27 or 28
					// resumes at 26. The dispatch, produce, soldier and robber groups below work
					// the same way, and earlier branches take priority.
					index = Index_ZhangJiaoEscape;
					
				}
				else if(index > Index_DispatchFarmer && index <= Index_SaveDispatchWorker)
				{
					index = Index_DispatchFarmer;
					
				}
				else if(index > Index_ProduceBrick && index <= Index_SaveProduceEquipe)
				{
					index = Index_ProduceBrick;
					
				}
				else if(index > Index_AddZhuanJia && index <= Index_SaveAddSoldier)
				{
					index = Index_AddZhuanJia;
					
				}
				else if(index > Index_AttackRobber && index <= Index_StartFightVSRobber)
				{
					index = Index_AttackRobber;
					
				}
				else if(index > Index_EnterBattle && index <= Index_StartFightVSZhangJiao)
				{
					// A saved 14 through 22 falls back to Index_EnterBattle (13).
					index = Index_EnterBattle;
					
				}
                else if (index >= Index_EndBattle && index <= Index_GoBackToCityAfterBattle)
                {
                    // A battle that had already ended resumes after the return to the city, so 23,
                    // 24 and 25 all become 26.
                    index = Index_GoBackToCityAfterBattle + 1;
					
                }
                else if (index >= Index_EndBattleAgain && index <= Index_GoBackToCityAfterBattleAgain)
                {
                    index = Index_GoBackToCityAfterBattleAgain + 1;
                }
				else if (index == Index_ViewCityLevelUp || index == Index_CloseCityLevelUp)
				{
					// Saved on either level-up step, the index moves past both, so 10 or 11
					// becomes 12.
					index = Index_CloseCityLevelUp + 1;
				}
				else if (index == Index_ViewCityLevelUpAgain || index == Index_CloseCityLevelUpAgain)
				{
					index = Index_CloseCityLevelUpAgain + 1;
				}
				else if (index == Index_ViewTigerMachineRoll || index == Index_CloseRandomEvent)
				{
					// 53 or 54 becomes 55; in the next branch, 57 or 58 becomes 59.
					index = Index_CloseRandomEvent + 1;
				}
				else if (index == Index_ViewTigerMachineRollAgain || index == Index_CloseRandomEventAgain)
				{
					index = Index_CloseRandomEventAgain + 1;
				}
            }

            // anti sync cloud data assiant
			if(Constant.TUTORIAL_FIX > 0)
			{
	            // With the fix enabled, an index of 55 is moved on to 59 when the player has fewer
	            // YuanBao than the draw cost and no free draw. This check runs after every branch
	            // above, including the older-version case.
	            if (index == TutorialManager.Index_CloseRandomEvent + 1
	                && Player.YuanBao < Constant.DIAMOND_DRAW_COST && !UISystem.Instance.portralUI.CanFreeDraw())
	            {
	                index = TutorialManager.Index_CloseRandomEventAgain + 1;
	            }
			}

            // Assigning through the property makes the change events fire for the loaded index
            // too.
            CurrentIndex = index;
            Debug.Log("Tutorial Index Init : " + index);
        }
    }

    public static void CheckTutorial()
    {
        // Starts the tutorial UI only while the index is below the number of tutorial data
        // entries; at or past that count nothing happens.
        if(CurrentIndex < DataManager.GetTutorialDatas().list.Count)
        {
            UISystem.Instance.tutorialUI.StartTutorial();
        }
    }

    public static void PreviousStep()
    {
        // Moves back through the property, so the change events fire before the new index is sent
        // to the server.
        CurrentIndex--;
        NetworkManager.UpdateTurtorialData(GetTutorialDataString(), UpdateTutorialDataFinish);
    }

    public static void NextStep()
    {
        CurrentIndex++;
        NetworkManager.UpdateTurtorialData(GetTutorialDataString(), UpdateTutorialDataFinish);

        // These checks use the new index: reaching step 2 triggers one ActiveGame call, and any
        // index of 84 or above triggers the other on each call.
        if (Instance.currentIndex == Index_PlayerFirstDlg)
        {
            NetworkManager.Instance.ActiveGame(5);
        }

        if (TutorialManager.TutorialFinish)
        {
            NetworkManager.Instance.ActiveGame(6);
        }
    }

    static string GetTutorialDataString()
    {
        // Produces, for example, "46;2;0" for step 46, the format LoadServerData splits on ';'.
        return string.Format("{0};{1};{2}", CurrentIndex, Tutorial_Version, 0);
    }

    static void UpdateTutorialDataFinish(JsonObject data)
    {
        Debug.Log("UpdateTutorialDataFinish --------------- " + data.ToString());

        int code = System.Convert.ToInt32(data["code"]);

        if (NetworkManager.CODE_OK == code)
        {
        }
    }
}
