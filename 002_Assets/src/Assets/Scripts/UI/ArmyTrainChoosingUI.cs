/*
 * Lists the unlocked soldiers in a scrolling wrap list so the player can pick which soldier the
 * training page shows. Eight items are pre-made under recycle. Each newly owned soldier moves one
 * pooled item into the table, and UIWrapContent reuses those items while scrolling. InitializeItem
 * binds each item to a soldier through a negated real index. Picking a soldier passes it to
 * armyTrainingUI and hides this page.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJson;

public class ArmyTrainChoosingUI: BaseUI
{
	public UITable table = null;
	public UIScrollView scrollView = null;
	public UIWrapContent wrapContent = null;
	public Transform recycle = null;
    GameObject armyTrainChoosingItemPrefab = null;

    /// <summary>
    /// Owned soldiers with no duplicates; their order decides which soldier each wrap index shows.
    /// </summary>
    List<Soldier> ownedSoldierList = new List<Soldier>();
    List<ArmyTrainChoosingItem> usedArmyTrainChoosingItemList = new List<ArmyTrainChoosingItem>();
    List<ArmyTrainChoosingItem> recycledArmyTrainChoosingItemList = new List<ArmyTrainChoosingItem>();
	
	void Start()
    {
		UISystem.Instance.armyTrainChoosingUI = this;
        
        pageGameObject.SetActive(false);
	}
	
    void Update ()
    {
	}
    
    public override void SetPageVisible (bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible (visible, popStackCount, changeVisibleCount);
        if(visible)
        {	
			// Sorting by descending id before re-sorting the wrap content makes real index 0 show
			// the highest id.
			ownedSoldierList.Sort(SortByIdDesc);
            wrapContent.SortAlphabetically();

            table.GetComponentInParent<UIScrollView>().ResetPosition();
            wrapContent.SortAlphabetically();
        }
    }
    
    public void Init()
    {
        armyTrainChoosingItemPrefab = Resources.Load("Prefab/ArmyTrainChoosingItem") as GameObject;
        
        // Only 8 items are pooled; more soldiers still join ownedSoldierList and are shown by
        // reusing items as the list scrolls.
        for(int i = 0; i < 8; i++)
        {
            var instantiatedItemObj = NGUITools.AddChild(recycle.gameObject, armyTrainChoosingItemPrefab);    
            ArmyTrainChoosingItem armyTrainChoosingItem = instantiatedItemObj.GetComponent<ArmyTrainChoosingItem>();
			instantiatedItemObj.name = i.ToString();
            recycledArmyTrainChoosingItemList.Add(armyTrainChoosingItem);
        }
        
        foreach(KeyValuePair<SoldierId, Soldier> pair in GameSystem.Soldiers)
        {
            // Every soldier is subscribed, so one still locked now is added when it unlocks.
            pair.Value.Event_Unlock += AddLastUnlockedSoldierToTable;
            
            
            if(!pair.Value.Unlocked)
            {
            }
            else 
            {
                AddSoldierToTable(pair.Value);
            }
        }
        
        table.sorting = UITable.Sorting.None;
        table.Reposition();
        
        // Real indices run from -(n-1) to 0, for example -3 to 0 for 4 soldiers.
        wrapContent.minIndex = -(ownedSoldierList.Count - 1);
        wrapContent.maxIndex = 0;
        wrapContent.onInitializeItem += InitializeItem;
        wrapContent.SortBasedOnScrollMovement();
    }

    void InitializeItem(GameObject itemObj, int wrapIndex, int realIndex)
    {
        // Negates the real index into a list position: real index -2 shows ownedSoldierList[2],
        // and out-of-range indices leave the item as it is.
        if(-realIndex >= 0 && -realIndex < ownedSoldierList.Count)
        {
            ArmyTrainChoosingItem item = itemObj.GetComponent<ArmyTrainChoosingItem>();
            
            item.Soldier = ownedSoldierList[-realIndex];
            scrollView.InvalidateBounds();
        }
    }
    
    public void AddSoldierToTable(Soldier whichSoldier)
    {
        if(ownedSoldierList.Contains(whichSoldier))
            return;
        
		ownedSoldierList.Add(whichSoldier);
		
        // Takes the last pooled item, if any remain, and moves it under the table.
        if(recycledArmyTrainChoosingItemList.Count > 0)
        {
            //remove the last one
            
            ArmyTrainChoosingItem itemTrans = recycledArmyTrainChoosingItemList[recycledArmyTrainChoosingItemList.Count - 1];
            itemTrans.transform.parent = table.transform;
            recycledArmyTrainChoosingItemList.Remove(itemTrans);
            usedArmyTrainChoosingItemList.Add(itemTrans);
        }
        
        table.Reposition();
        
        wrapContent.minIndex = -(ownedSoldierList.Count - 1);
        wrapContent.SortBasedOnScrollMovement();
    }
    
    public void RemoveSoldierFromTable(Soldier whichSoldier)
    {
        Debug.Log("RemoveSoldierFromTable: This Method Has Not Been Completed Yet");
    }
    
    /// <summary>
    /// The unlock event passes a Population, which is cast to Soldier.
    /// </summary>
    public void AddLastUnlockedSoldierToTable(Population whichSoldier)
    {
        AddSoldierToTable(whichSoldier as Soldier);
    }
    
    public void SetSoldierToArmyTrainingUI(Soldier whichSoldier)
    {
        UISystem.Instance.armyTrainingUI.CurrentSoldier = whichSoldier;
        SetPageVisible(false, 0, 0);
    }
    
    public void ButtonCloseOnClick()
    {
        SetPageVisible(false, 0, 0);
    }
    
    int SortByIdDesc(Soldier a, Soldier b)
	{
		return -(Convert.ToInt32(a.Id) - Convert.ToInt32(b.Id));
	}
}
