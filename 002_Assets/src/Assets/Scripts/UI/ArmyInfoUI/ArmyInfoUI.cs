/*
 * Shows a scrollable page of per-soldier items in two troop modes: one grid for attack-city
 * preparation and one for invasion. TroopModeChanged points infoGrid at the grid for the active
 * mode. Items are created per mode from the unlock table up to the city level. Count edits on
 * items go through RecordAndChangeSoldierPopulationCount, which applies them locally at once and
 * records net deltas in changedSoldierDict. The save dialog then sends those deltas with
 * SoldierDispatch or reverts them with ResumeSoldierPopulationCount. In invasion mode an army
 * sprite loops across topScene showing the centered soldier.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJson;
using System;
using System.Linq;

public class ArmyInfoUI : BaseUI
{
	public static ArmyInfoUI instance = null;
	public GameObject topScene = null;
	public UIGrid grid = null;
	public UIGrid fromAttackCityGrid = null;
	public UIPanel gridPanel = null;
	public UICenterOnChild centerOn = null;
	/// <summary>
	/// Horizontal speed of the army sprite in local units per second of real time; with the 500
	/// half-width below, one pass from -500 to 500 takes about 6.7 seconds.
	/// </summary>
	public const float ARMY_MOVE_SPEED = 150f;
	/// <summary>
	/// Half-width of the sprite's walk loop: it starts at -500 and wraps back there once x passes
	/// 500.
	/// </summary>
	public static int ARMY_INIT_POS_X = 500;
	public GameObject effect = null;
	[HideInInspector]
	public Dictionary<SoldierId, int> changedSoldierDict = new Dictionary<SoldierId, int>();
	public AutoAddSoldierDialog autoAddSoldierDialog = null;
	GameObject armyInfoItemPrefab = null;
	/// <summary>
	/// Effects handed out round-robin to whichever item becomes centered, see
	/// RenewCurrentCenteredItem.
	/// </summary>
	public List<Transform> liuGuangEffectList = new List<Transform>();

	public ArrowIndicatorItem arrowIndicatorItem = null;
	/// <summary>
	/// Set and cleared alongside changedSoldierDict by UpdateSaveDialogStateForSoldiers,
	/// ClearChange and ResumeSoldierPopulationCount; CheckIsNeedToShowSaveDialog reads it.
	/// </summary>
	private bool isNeedToSave = false;
	private ArmyInfoItem currentCenteredItem = null;
	private int liuGuangEffectIndex = 0;
	
	/// <summary>
	/// Grid for the current troop mode, assigned only in TroopModeChanged; item creation,
	/// repositioning and arrow updates all act on it, so that handler must have run before any of
	/// them.
	/// </summary>
	UIGrid infoGrid = null;
	GameObject myArmy = null;
	/// <summary>
	/// Reused position buffer for the army sprite; only x changes, y and z stay zero.
	/// </summary>
	Vector3 myArmyPos = new Vector3();
	
	/// <summary>
	/// Wires centering callbacks: centering a child of either grid updates the arrows and the army
	/// sprite, while centerOn drives the highlight effect.
	/// </summary>
	void Start ()
	{
		UISystem.Instance.armyInfoUI = this;
		
		pageGameObject.SetActive(false);
		
		grid.GetComponent<UICenterOnChild>().onCenter += UpdateArrowIndicator;
		grid.GetComponent<UICenterOnChild>().onCenter += ShowNewArmy;
		fromAttackCityGrid.GetComponent<UICenterOnChild>().onCenter += UpdateArrowIndicator;
		fromAttackCityGrid.GetComponent<UICenterOnChild>().onCenter += ShowNewArmy;
		centerOn.onCenter += RenewCurrentCenteredItem;
		// Switching troop mode swaps which grid infoGrid refers to and which grid is active.
		GameSystem.Instance.Event_TroopModeChanged += TroopModeChanged;
	}
	
	public void Init()
	{
		armyInfoItemPrefab = Resources.Load("Prefab/ArmyInfoItem") as GameObject;
		
		// Builds items for every soldier unlocked at or below the current level in both modes,
		// attack-city first; AttackCityMode is left false afterwards.
		GameSystem.AttackCityMode = true;
		AddNewArmyInfoItemForLevel(City.CityLevel, true);
		GameSystem.AttackCityMode = false;
		AddNewArmyInfoItemForLevel(City.CityLevel, true);
		
		// Both grids order their children by descending soldier id via SortByIdDesc.
		grid.sorting = UIGrid.Sorting.Custom;
		grid.onCustomSort = SortByIdDesc;
		grid.Reposition();
		
		fromAttackCityGrid.sorting = UIGrid.Sorting.Custom;
		fromAttackCityGrid.onCustomSort = SortByIdDesc;
		fromAttackCityGrid.Reposition();
		
		// Later level-ups add only soldiers unlocking at exactly the new level, since earlier ones
		// already exist.
		City.Instance.Event_LevelChanged += AddNewArmyInfoItemForCurrentLevel;
		
		// The army sprite starts at the left end of its loop and is mirrored horizontally by the
		// -1 x scale.
		myArmy = NGUITools.AddChild(topScene ,UISystem.Instance.battleUI.PrefabFootArmyNear);
		myArmyPos.x = -ARMY_INIT_POS_X;
		myArmy.transform.localScale = new Vector3(-1,1,1);
		
		GameSystem.Instance.Event_ResourceSyncFinished += ResumeChangeAfterResourceSynced;
		GameSystem.Instance.Event_ReenterGame_Finished += ClearChangeAfterReenterGameFinished;
		
		// On leaving the page the adjust factor is saved to the profile only if it differs from
		// the last saved value.
		this.Event_QuitQueue += page =>
		{
			if(ArmyInfoItem.AdjustFactor != ArmyInfoItem.OldAdjustFactor)
			{
				PlayerProfile.SaveArmyAdjustFactor(ArmyInfoItem.AdjustFactor);
				ArmyInfoItem.OldAdjustFactor = ArmyInfoItem.AdjustFactor;
			}
		};
	}
	
	/// <summary>
	/// Showing refits the adjust number of every existing item in the current mode; hiding in
	/// attack-city mode brings back the send-troops bar.
	/// </summary>
	public override void SetPageVisible (bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible (visible, popStackCount, changeVisibleCount);
		if(visible)
		{
			infoGrid.Reposition();
			
			if(GameSystem.AttackCityMode)
			{	
				foreach(var soldierPair in GameSystem.Soldiers)
				{
					if(soldierPair.Value.AttackCityPreparedSoldierStorage.ArmyInfoItem != null)
						soldierPair.Value.AttackCityPreparedSoldierStorage.ArmyInfoItem.SetAdjustNumberSuitable();
				}
			}
			else 
			{	
				foreach(var soldierPair in GameSystem.Soldiers)
				{
					if(soldierPair.Value.InvadeSoldierStorage.ArmyInfoItem != null)
						soldierPair.Value.InvadeSoldierStorage.ArmyInfoItem.SetAdjustNumberSuitable();
				}
			}
			
			this.effect.SetActive(false);
			
		}
		else 
		{
			if( GameSystem.AttackCityMode )
			{
				UISystem.Instance.attackCityUI.ShowPageBottomArmyPageSendTroopsBar(true);
			}
		}
	}
	
	void Update()
	{
		if( IsVisible )
		{
			if( !GameSystem.AttackCityMode )
			{
				UpdateArmyPos();
			}
			
			// Scrolling is switched off while the tutorial index lies between the add-expert and
			// choose-hero steps, inclusive.
			if( TutorialManager.CurrentIndex >= TutorialManager.Index_AddZhuanJia && TutorialManager.CurrentIndex <= TutorialManager.Index_EnterChooseHero )
			{
				gridPanel.GetComponent<UIScrollView>().enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Scrolls straight to the chosen soldier's item for the current mode before showing the page.
	/// </summary>
	public void EnterMeFromArmyGroupItem(ArmyGroupItem whichItem, int changeVisibleCount = 1)
	{
		var soldierStorage = whichItem.Soldier;
		
		ArmyInfoItem armyInfoItem = GameSystem.AttackCityMode ? soldierStorage.AttackCityPreparedSoldierStorage.ArmyInfoItem : soldierStorage.InvadeSoldierStorage.ArmyInfoItem;
		
		// The clip offset moves to the item's x and the panel moves by the opposite amount, so the
		// item sits at the panel origin; an item at x = 600 gives clipOffset 600 and panel x -600.
		gridPanel.clipOffset = new Vector2(armyInfoItem.gameObject.transform.localPosition.x, 0);
		gridPanel.transform.localPosition = new Vector3(-armyInfoItem.gameObject.transform.localPosition.x , gridPanel.transform.localPosition.y,gridPanel.transform.localPosition.z);
		
		if(GameSystem.AttackCityMode)
		{
			// The page sits 67 units higher in attack-city mode and at y = 0 otherwise.
			Vector3 pos = pageGameObject.transform.localPosition;
			pos.y = 67f;
			pageGameObject.transform.localPosition = pos;

		}
		else 
		{
			Vector3 pos = pageGameObject.transform.localPosition;
			pos.y = 0;
			pageGameObject.transform.localPosition = pos;

		}
		
		SetPageVisible(true, 0 ,changeVisibleCount);	
		UpdateArrowIndicator(armyInfoItem.gameObject);
	}
	
	/// <summary>
	/// Scrolls to the given item with the same offset math as above, without changing page
	/// visibility.
	/// </summary>
	public void EnterMeAndGoToItem(ArmyInfoItem whichItem)
	{
		ArmyInfoItem theItem = whichItem;
		
		gridPanel.clipOffset = new Vector2(theItem.gameObject.transform.localPosition.x, 0);
		gridPanel.transform.localPosition = new Vector3(-theItem.gameObject.transform.localPosition.x , gridPanel.transform.localPosition.y,gridPanel.transform.localPosition.z);
		
		UpdateArrowIndicator(theItem.gameObject);
	}
	
	/// <summary>
	/// Adds items to infoGrid for the current AttackCityMode; with level 3, the inclusive flag
	/// takes soldiers unlocking at 1, 2 or 3, otherwise only those unlocking at 3.
	/// </summary>
	public void AddNewArmyInfoItemForLevel(int level, bool isSoldierBelowLevelIncluded = false)
	{
		int count = infoGrid.transform.childCount;
		
		foreach(var idLevelPair in GameSystem.soldierUnlockTable)
		{
			bool condition;
			
			if(isSoldierBelowLevelIncluded)
				condition = idLevelPair.Value <= level;
			else 
				condition = idLevelPair.Value == level;
			
			if(condition)
			{
					// Skips soldiers that already have an item for this mode, so repeated calls
					// never create duplicates.
					if( (GameSystem.AttackCityMode ? GameSystem.Soldiers[idLevelPair.Key].AttackCityPreparedSoldierStorage.ArmyInfoItem : GameSystem.Soldiers[idLevelPair.Key].InvadeSoldierStorage.ArmyInfoItem) == null)
					{
						Soldier tmpSoldier = GameSystem.Soldiers[idLevelPair.Key];
						
						GameObject instantiatedItem = NGUITools.AddChild(infoGrid.gameObject, armyInfoItemPrefab);
						// The GameObject is named by the soldier's numeric id.
						instantiatedItem.name = Convert.ToInt32(tmpSoldier.Id).ToString();
						count++;
						
						ArmyInfoItem armyInfoItem = instantiatedItem.GetComponent<ArmyInfoItem>();		
						if(GameSystem.AttackCityMode)
						{
							// Reset gets 1 for attack-city items and 0 for invasion items, and the
							// item is stored on the matching storage of the soldier.
							armyInfoItem.Reset(tmpSoldier, 1);
							tmpSoldier.AttackCityPreparedSoldierStorage.ArmyInfoItem = armyInfoItem;
						}
						else 
						{
							armyInfoItem.Reset(tmpSoldier, 0);
							tmpSoldier.InvadeSoldierStorage.ArmyInfoItem = armyInfoItem;
						}
						
						// tmpSoldier is declared inside the loop, so each click handler opens the
						// description of its own soldier.
						EventDelegate.Add(armyInfoItem.soldierEventTrigger.onClick,()=>{
							UISystem.ShowSoldierDescDialog(tmpSoldier);
						});
						EventDelegate.Add(armyInfoItem.civilianEventTrigger.onClick,
							()=>{
								UISystem.ShowWorkerDescDialog(GameSystem.Workers[WorkerId.Civilian]);
							});
						armyInfoItem.UpdateAll();
						armyInfoItem.SetAdjustNumberSuitable();
					}
			}
		}
		
		infoGrid.Reposition();
	}
	
	public void AddNewArmyInfoItemForCurrentLevel()
	{
		// Same two-pass pattern as Init, for the exact current level only; it leaves
		// AttackCityMode false whatever it was before.
		GameSystem.AttackCityMode = true;
		AddNewArmyInfoItemForLevel(City.CityLevel);
		GameSystem.AttackCityMode = false;
		AddNewArmyInfoItemForLevel(City.CityLevel);
	}
	
	public void TroopModeChanged(bool troopMode)
	{
		if(troopMode)
		{
			// true selects the attack-city grid, false the invasion grid; only the selected one
			// stays active.
			infoGrid = fromAttackCityGrid;
			fromAttackCityGrid.gameObject.SetActive(true);
			grid.gameObject.SetActive(false);
		}
		else
		{
			infoGrid = grid;
			grid.gameObject.SetActive(true);
			fromAttackCityGrid.gameObject.SetActive(false);
		}
	}
    
    /// <summary>
    /// Handles the server reply to SoldierDispatch: on success the local changes are already
    /// applied, so only the pending record is cleared; on failure they are reverted and a reconnect
    /// is attempted.
    /// </summary>
    public void SoldierDispatchCallback(SimpleJson.JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        
        Debug.Log(string.Format("SoldierDispatchCallback --------------- with code:{0} data:{1}", code, data));

        if(code == NetworkManager.CODE_OK)
        {
            SimpleJson.JsonObject equip = data["equip"] as SimpleJson.JsonObject;
            
            // eids and nums are read pairwise by index, so nums needs at least as many entries as
            // eids.
            SimpleJson.JsonArray eids = equip["eids"] as SimpleJson.JsonArray;
            SimpleJson.JsonArray nums = equip["nums"] as SimpleJson.JsonArray;
            
            List<ResourceId> weaponIdList = new List<ResourceId>();
            List<int> weaponAmountList = new List<int>();
            
            for(int i = 0; i < eids.Count; i++)
            {
                weaponIdList.Add((ResourceId)Convert.ToInt32(eids[i]));
                weaponAmountList.Add(Convert.ToInt32(nums[i]));
            }
            
            
            SimpleJson.JsonArray armys = data["armys"] as SimpleJson.JsonArray;
            
            List<SoldierId> soldierIdList = new List<SoldierId>();
            List<int> soldierPopulationList = new List<int>();
            
            foreach(SimpleJson.JsonObject s in armys)
            {
                soldierIdList.Add((SoldierId)Convert.ToInt32(s["sid"]));
                soldierPopulationList.Add(Convert.ToInt32(s["num"]));
            }
			ClearChange();

			if( TutorialManager.CurrentIndex == TutorialManager.Index_SaveAddSoldier )
			{
				TutorialManager.NextStep();
			}
        }
        else 
        {
            ResumeSoldierPopulationCount();
            NetworkManager.Instance.TryReconnect();
        }
    }
    
    /// <summary>
    /// Applies a count change immediately and records it as pending; adding 3 soldiers with a
    /// required amount of 10 moves 3 civilians into the soldier and subtracts 30 of that resource,
    /// while a negative amount refunds.
    /// </summary>
    public void RecordAndChangeSoldierPopulationCount(Soldier whichSoldier, int amount)
    {
        if(amount == 0)
            return;
        
        // Deltas accumulate per soldier: +5 then -5 nets to zero, and the entry is removed, hiding
        // the save dialog.
        if(changedSoldierDict.ContainsKey(whichSoldier.Id))
            changedSoldierDict[whichSoldier.Id] += amount;
        else 
            changedSoldierDict.Add(whichSoldier.Id, amount);
        
        if(changedSoldierDict[whichSoldier.Id] == 0)
            changedSoldierDict.Remove(whichSoldier.Id);
        
        whichSoldier.PopulationCount += amount;
        
        GameSystem.Workers[WorkerId.Civilian].PopulationCount -= amount;
        
        for(int i = 0; i < whichSoldier.requiredResourceId.Count; i++)
        {
            GameSystem.ChangeResourceCount(whichSoldier.requiredResourceId[i], -amount * whichSoldier.requiredResourceAmount[i]);
        }
        
        UpdateSaveDialogStateForSoldiers();
        
        GameSystem.Instance.ComputeRealProduceRate();
    }
    
    //resume the civilian number and troop number to the previous stage
    public void ResumeSoldierPopulationCount()
    {
        // Undoes each pending net delta: it takes the soldiers back, returns them to civilians and
        // refunds each required resource at amount times delta.
        foreach(KeyValuePair<SoldierId, int> pair in changedSoldierDict)
        {
            if(GameSystem.AttackCityMode)
            {
                GameSystem.Soldiers[pair.Key].PopulationCount -= pair.Value;
            }
            else 
            {
                GameSystem.Soldiers[pair.Key].PopulationCount -= pair.Value;
            }
            
            GameSystem.Workers[WorkerId.Civilian].PopulationCount += pair.Value;
            
            for(int i = 0; i < GameSystem.Soldiers[pair.Key].requiredResourceId.Count; i++)
            {
                GameSystem.ChangeResourceCount(GameSystem.Soldiers[pair.Key].requiredResourceId[i], GameSystem.Soldiers[pair.Key].requiredResourceAmount[i] * pair.Value);
            }
        }
        changedSoldierDict.Clear();
        
        GameSystem.Instance.ComputeRealProduceRate();
        
        isNeedToSave = false;
    }

    /// <summary>
    /// After a sync overwrites resource counts, reapplies pending deductions only for synced ids,
    /// so unsaved changes stay reflected; 4 pending soldiers costing 10 food each take food down by
    /// 40 again.
    /// </summary>
    public void ResumeChangeAfterResourceSynced(List<ResourceId> syncedResourceIdList)
    {   
        foreach(KeyValuePair<SoldierId, int> pair in changedSoldierDict)
        {
            for(int i = 0; i < GameSystem.Soldiers[pair.Key].requiredResourceId.Count; i++)
            {
                if(syncedResourceIdList.Contains(GameSystem.Soldiers[pair.Key].requiredResourceId[i]))
                {
                    GameSystem.ChangeResourceCount(GameSystem.Soldiers[pair.Key].requiredResourceId[i], -GameSystem.Soldiers[pair.Key].requiredResourceAmount[i] * pair.Value);
                }
            }
        }
        
        // Civilians are reapplied as a resource, one per pending soldier, only when the civilian
        // count was part of the sync.
        if(syncedResourceIdList.Contains(ResourceId.Civilian))
        {
            foreach(KeyValuePair<SoldierId, int> pair in changedSoldierDict)
            {
                GameSystem.ChangeResourceCount(ResourceId.Civilian, -pair.Value);
            }
        }
    }

    /// <summary>
    /// Drops the pending record without reverting counts; used after the server accepted the
    /// changes or the game state was reloaded.
    /// </summary>
    public void ClearChange()
    {
        changedSoldierDict.Clear();
        isNeedToSave = false;
    }
    
    /// <summary>
    /// Keeps the save dialog open exactly while changes are pending.
    /// </summary>
    public void UpdateSaveDialogStateForSoldiers()
    {
        if(changedSoldierDict.Count != 0)
        {
            if(!UISystem.Instance.saveDialog.IsVisible)
                UISystem.ShowSaveDialog(ComfirmSaveDialog);
            isNeedToSave = true;
        }
        else 
        {
            if(UISystem.Instance.saveDialog.IsVisible)
                UISystem.Instance.saveDialog.Show(false);
            isNeedToSave = false;
        }
    }
    
    /// <summary>
    /// Saving sends the pending deltas to the server; the record is cleared only in the callback
    /// after success. Declining reverts them.
    /// </summary>
    public void ComfirmSaveDialog(bool save)
    {
        if(save)
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_soldier_confirm);
            NetworkManager.SoldierDispatch(changedSoldierDict, SoldierDispatchCallback);
        }
        else 
        {
            ResumeSoldierPopulationCount();
        }
    }

    /// <summary>
    /// Unsubscribes itself after clearing, so it runs once per subscription.
    /// </summary>
    public void SetPreTroopFinish()
    {
        ClearChange();

        UISystem.Instance.attackCityUI.Event_SetPreTroopFinish -= SetPreTroopFinish;
    }
    
    /// <summary>
    /// Closing the page discards unsaved changes by reverting them.
    /// </summary>
    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.saveDialog.Show(false);
        ResumeSoldierPopulationCount();
        SetPageVisible(false, 0, 1);

		if( TutorialManager.CurrentIndex == TutorialManager.Index_QuitArmyInfo )
		{
			TutorialManager.NextStep();
		}

    }
    
    /// <summary>
    /// The left arrow hides when the centered object is the grid's first child and the right arrow
    /// when it is the last; with a single child both hide.
    /// </summary>
    void UpdateArrowIndicator(GameObject currentCenteredObj)
    {
        if(currentCenteredObj == null)
            return;
        
        List<Transform> childList = infoGrid.GetChildList();
        
        Transform t = currentCenteredObj.transform;
        
        bool showArrowLeft = true;
        bool showArrowRight = true;
        
        if(t == childList[0])
            showArrowLeft = false;
        if(t == childList[childList.Count - 1])
            showArrowRight = false;
        
        arrowIndicatorItem.UpdateArrow(showArrowLeft, showArrowRight);
    }

	/// <summary>
	/// Acts only when the centered item changes: the old item's effect stops, and the new one gets
	/// the next effect in round-robin order, so with 3 effects the indices go 0, 1, 2, 0.
	/// </summary>
	void RenewCurrentCenteredItem(GameObject CenteredObj)
	{
		var item = CenteredObj.GetComponent<ArmyInfoItem>();
		if(currentCenteredItem != item)
		{
			if(currentCenteredItem != null)
				currentCenteredItem.StopEffectLiuGuang();

			if(item != null && liuGuangEffectList.Count > 0)
			{
				item.PlayEffectLiuGuang(liuGuangEffectList[liuGuangEffectIndex]);
				++liuGuangEffectIndex;
				if(liuGuangEffectIndex >= liuGuangEffectList.Count)
					liuGuangEffectIndex = 0;
			}

			currentCenteredItem = item;
		}
	}
    
    /// <summary>
    /// Reopens the save dialog if changes were pending.
    /// </summary>
    public void CheckIsNeedToShowSaveDialog()
    {
        if(isNeedToSave){
            UISystem.Instance.saveDialog.ToggleShow();
            UISystem.ShowSaveDialog(ComfirmSaveDialog);
            UISystem.Instance.saveDialog.SetPageVisible(true, 0, 0);
        }
    }
    
    /// <summary>
    /// Descending order by soldier id: for ids 5 and 3 it returns -(5 - 3) = -2, so 5 comes first.
    /// </summary>
    int SortByIdDesc(Transform a, Transform b)
    {
        return -(Convert.ToInt32(a.GetComponent<ArmyInfoItem>().Soldier.Id) 
                 - Convert.ToInt32(b.GetComponent<ArmyInfoItem>().Soldier.Id));
    }
    
    void ClearChangeAfterReenterGameFinished()
    {
        ClearChange();
        UISystem.Instance.saveDialog.Show(false);
    }

   
	public void ArmyInfoHelpOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_armyInfo"), LocalizationTool.GetText("help_title_armyInfo"));
	}

	public void ShowAutoAddSoldierDialog(SoldierId whichId)
	{
		autoAddSoldierDialog.SetContent(whichId);
		autoAddSoldierDialog.SetConfirmCallback(ConfirmAutoAddSoldier);
	}

	/// <summary>
	/// Sends a request only when the dialog was confirmed and at least one soldier can be added.
	/// </summary>
	void ConfirmAutoAddSoldier(bool flag)
	{
		if(flag)
		{
			if( autoAddSoldierDialog.CanAddSoldierCount > 0 )
			{
				NetworkManager.AutoAddSoldier(autoAddSoldierDialog.CurrentSoldier.Id, autoAddSoldierDialog.CanAddSoldierCount, AutoAddSoldierCallback);
			}
		}	
	}

	/// <summary>
	/// On success the response holds absolute values: each resChange key is a resource id string
	/// with its new count, and the soldier's count is replaced with num. A failure code changes
	/// nothing.
	/// </summary>
	void AutoAddSoldierCallback(JsonObject data)
	{
		var code = Convert.ToInt32(data["code"]);

		Debug.Log(string.Format("AutoAddSoldierCallback --------------- with code:{0} data:{1}",code,data));

		if (code == NetworkManager.CODE_OK)
		{
			var resChange = data["resChange"] as JsonObject;
			foreach(KeyValuePair<string,object> pair in resChange)
			{
				GameSystem.SetResourceCount((ResourceId)Convert.ToInt32(pair.Key),Convert.ToInt32(pair.Value));
			}
			
			var soldier = data["soldier"] as JsonObject;
			var sid = (SoldierId)Convert.ToInt32(soldier["sid"]);
			GameSystem.Soldiers[sid].PopulationCount = Convert.ToInt32(Convert.ToInt32(soldier["num"]));
		}
		
	}

	/// <summary>
	/// In invasion mode the army sprite shows the centered soldier; in attack-city mode it is
	/// hidden.
	/// </summary>
	public void ShowNewArmy(GameObject currentCenteredObj)
	{
		if(!GameSystem.AttackCityMode)
		{
			myArmy.SetActive(true);
			var item = currentCenteredObj.GetComponent<ArmyInfoItem>();
			myArmy.GetComponent<BattleArmyItem>().Soldier = item.Soldier;
		} 
		else
		{
			myArmy.SetActive(false);
		}
	}
	
	/// <summary>
	/// Moves the sprite by speed times real frame time: at 60 fps that is about 2.5 units a frame,
	/// and past 500 it wraps to -500.
	/// </summary>
	public void UpdateArmyPos()
	{
		float speed = ARMY_MOVE_SPEED* RealTime.deltaTime;
		myArmyPos.x += speed;
		
		if( myArmyPos.x > ARMY_INIT_POS_X )
		{
			myArmyPos.x = -ARMY_INIT_POS_X;
		}
		
		myArmy.transform.localPosition = myArmyPos;
	}
}
