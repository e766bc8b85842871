/*
 * Shows a pooled list of the player's armies for a pre-attack fight on a city, and sends the
 * chosen army into that fight. ShowMyAttackCityArmy stores the defending army and the source list,
 * then RefreshItems resizes the pool of rows and copies each source item's data into a row.
 * AddNewItem and RecycleUnusedItem move rows between the used and recycled lists. A row is picked
 * through SetCurrentSelectedItem, and the confirm button sends the pre-fight request. Its callback
 * builds the battle data, opens the battle UI and reports the winner's force; that report's
 * callback closes the panel and requests a fresh city summary. Init must run before the first show
 * so the row prefab is loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public class PreAttackCityDetailContent : MonoBehaviour
{
	public UIGrid grid;
	public UIScrollView scrollView;
	public Transform recycle;
	/// <summary>
	/// These source items are not displayed themselves. Their data is copied into the pooled rows.
	/// </summary>
	private List<AttackCityArmyItem> mCachedOriginItemList;
	private GameObject attackCityArmyItemPrefab;
	
	private AttackCityArmyItem mMySelectedArmyItem;
	
	private AttackCityArmyItem mAttackedArmyItem;
	
	/// <summary>
	/// Rows currently parented under the grid, in display order, where index i shows source item i.
	/// Spare rows wait in mRecycledItemList under recycle for reuse instead of being destroyed.
	/// </summary>
	private List<AttackCityArmyItem> mUsedItemList = new List<AttackCityArmyItem>();
	private List<AttackCityArmyItem> mRecycledItemList = new List<AttackCityArmyItem>();
	
	public void ShowMyAttackCityArmy( List<AttackCityArmyItem> myArmyItemList , AttackCityArmyItem attackedArmyItem )
	{
		gameObject.SetActive(true);
		
		// The selection is cleared before the rebuild, so a confirm right after opening sends
		// nothing until a row is picked.
		mMySelectedArmyItem = null;
		
		mAttackedArmyItem = attackedArmyItem;
        mCachedOriginItemList = myArmyItemList;
		RefreshItems(mCachedOriginItemList);		
	}
	
	
	///<summary>
	///NGUI Component OnClick delegate in Inspector
	///</summary>
	public void ButtonConfirmOnClick()
	{
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// With no pre-fight count left, a dialog is shown instead. With count left but no row
		// selected, the click does nothing.
		if (Player.HasPreAttackCityFightCount)
        {
			if (mMySelectedArmyItem != null)
            {
				NetworkManager.AttackCityPreFight(mMySelectedArmyItem.TroopId, mAttackedArmyItem.TroopId, mAttackedArmyItem.PeerUid, mAttackedArmyItem.PlayerName, AttackCityPreFightCallback);
			}
		}
		else
		{
            UISystem.ShowDialog(LocalizationTool.GetText("no_pre_fight_count"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
		}
	}
    private void AttackCityPreFightCallback(JsonObject data, JsonObject msg)
    {
        int _code = System.Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("AttackCityPreFightCallback --------------- with code:{0} data:{1}", _code, data));
		
		if(NetworkManager.CODE_OK == _code)
		{
			JsonObject battleInfo = data["battleInfo"] as JsonObject;
			JsonObject reward = data["reward"] as JsonObject;

			// battleInfo is handed to FightCallback below, so the result code and the rebuilt
			// reward list are written into it first.
			battleInfo["code"] = _code;
			Player.PreAttackCityFightCount = System.Convert.ToInt32(data["nSiegePK"]);
			
			// The reward arrives as three parallel arrays, which are zipped into one object per
			// reward. For example, type [1,2], id [5,7] and num [10,3] give {type:1,rid:5,num:10}
			// and {type:2,rid:7,num:3}. The loop length comes from the type array, so the id and
			// num arrays need at least as many entries.
			JsonArray jaga = new JsonArray();
			var rewardAM = reward["type"] as JsonArray;
			var rewardAI = reward["id"] as JsonArray;
			var rewardAN = reward["num"] as JsonArray;
			for(int i = 0; i < rewardAM.Count; i ++)
			{
				JsonObject jo = new JsonObject();
				jo["type"] = rewardAM[i];
				jo["rid"] = rewardAI[i];
				jo["num"] = rewardAN[i];
				jaga.Add(jo);
			}
			battleInfo["ress"] = jaga;
			
			BattleManager.iAmAttacker = false;
			UISystem.Instance.attackCityUI.ShowPKLog = true;
			BattleManager.iAmAttacker = true;
			UISystem.Instance.preBattleUI.BattleType = BattleType.PreAttackCity;
			UISystem.Instance.preBattleUI.PreAttackCityTarget = System.Convert.ToString(msg["defName"]);
			UISystem.Instance.preBattleUI.FightCallback(battleInfo);
			UISystem.Instance.battleUI.SetPageVisible(true);

			


			// The winning troop's soldiers are rebuilt from wintroop, and their fighting force is
			// computed and sent to the server with the winner's troop id.
			int winnerId = System.Convert.ToInt32(data["wintroopid"]);
			List<Soldier> list = GameSystem.ConstructSolderList(data["wintroop"] as JsonArray, 2);
			int myFightForce = GameSystem.CalculateArmyFightingForce(list, 2);
            NetworkManager.UpdatePreFightWinnerForce(winnerId, myFightForce , UpdatePreFightWinnerForceCallback);
		}
        else
        {
			gameObject.SetActive(false);
			UISystem.Instance.attackCityUI.ShowArmysPage();
        }
    }
    /// <summary>
    /// Only CODE_OK closes the panel; any other code leaves it open. The city summary is requested
    /// only when the player has a family, passing whether that family owns the chosen city.
    /// </summary>
    private void UpdatePreFightWinnerForceCallback(JsonObject data)
    {
        int _code = System.Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("UpdatePreFightWinnerForceCallback --------------- with code:{0} data:{1}", _code, data));
		
        if(NetworkManager.CODE_OK == _code)
        {
			gameObject.SetActive(false);
			UISystem.Instance.attackCityUI.ShowArmysPage();
			if (Player.Family != null)
			{
				NetworkManager.GetCitySummery(UISystem.Instance.attackCityUI.ChosenCityNo, Player.Family.OwnCityList.Contains(UISystem.Instance.attackCityUI.ChosenCityNo), CitySummary.GetCitySummeryFinish);
			}
            
        }
    }
	//目前只能单选
    public void SetCurrentSelectedItem(AttackCityArmyItem whichItem)
    {
        // Pressing an unpressed row selects it if CanSelect allows, and releases every other used
        // row, so at most one row stays pressed. Pressing the selected row again clears the
        // selection. A null item does nothing.
        if(whichItem != null)
        {
            if (!whichItem.selectButton.Press)
            {
                if (CanSelect(whichItem))
                {
                    whichItem.selectButton.Press = true;
                    mMySelectedArmyItem = whichItem;
                    
                    for (int i = 0; i < mUsedItemList.Count; ++i)
                    {
                        if (mUsedItemList[i] != whichItem)
                        {
                            mUsedItemList[i].selectButton.Press = false;
                        }
                    }
                }
            }
            else
            {
                whichItem.selectButton.Press = false;
                mMySelectedArmyItem = null;
            }
        }
    }
    private bool CanSelect(AttackCityArmyItem whichItem)
    {
        // A row is selectable only when its army has arrived and belongs to the current player.
        if (whichItem != null && whichItem.CheckArrived() && whichItem.PeerUid == Player.UID)
        {
            return true;
        }
        return false;
    }

    ///<summary>
    ///NGUI Component OnClick delegate in Inspector
    ///</summary>
    public void ButtonCancelOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		ButtonCloseOnClick();
    }
	
	public void ButtonCloseOnClick()
	{
		gameObject.SetActive(false);
	}

    /// <summary>
    /// Reuses the last recycled row if there is one, otherwise instantiates the prefab under the
    /// grid. Only new rows get the head-icon handler. Rows reach the recycled list only from the
    /// used list, so each one already had the handler set when it was created.
    /// </summary>
    private void AddNewItem()
    {
        if (mRecycledItemList.Count > 0)
        {
            AttackCityArmyItem item = mRecycledItemList[mRecycledItemList.Count - 1];
            item.transform.parent = grid.transform;
            mRecycledItemList.RemoveAt(mRecycledItemList.Count - 1);
            mUsedItemList.Add(item);
        }
        else
        {
            GameObject itemObj = NGUITools.AddChild(grid.gameObject, attackCityArmyItemPrefab);
            AttackCityArmyItem itemComp = itemObj.GetComponent<AttackCityArmyItem>();
            mUsedItemList.Add(itemComp);
            itemComp.Event_HeadIconOnClick = UISystem.Instance.attackCityUI.ACArmyItemHeadIconOnClick;
        }
    }

    /// <summary>
    /// Moves the last used row under the recycle parent. With no used rows, it does nothing.
    /// </summary>
    private void RecycleUnusedItem()
    {
        if (mUsedItemList.Count > 0)
        {
            AttackCityArmyItem item = mUsedItemList[mUsedItemList.Count - 1];
            item.transform.parent = recycle;
            mRecycledItemList.Add(item);
            mUsedItemList.RemoveAt(mUsedItemList.Count - 1);
        }
    }

	public void Init()
	{
		attackCityArmyItemPrefab = Resources.Load("Prefab/AttackCityArmyItem") as GameObject;
	}

    private void RefreshItems(List<AttackCityArmyItem> originItemList)
    {
        if (originItemList == null)
            return;
        // A positive offset adds rows and a negative one recycles them, so the used count ends
        // equal to the source count. For example, 5 used rows and 3 source items give an offset of
        // -2, and two rows are recycled.
        int countOffset = originItemList.Count - mUsedItemList.Count;

        if (countOffset > 0)
        {
            for (int i = 0; i < countOffset; ++i)
            {
                AddNewItem();
            }
        }
        else
        {
            for (int i = 0; i < -countOffset; ++i)
            {
                RecycleUnusedItem();
            }
        }

        for (int i = 0; i < originItemList.Count; ++i)
        {
			mUsedItemList[i].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

			mUsedItemList[i].SetMyArmyInfoContent(
                originItemList[i].Order,
                originItemList[i].ServerId,
				originItemList[i].PeerUid, originItemList[i].TroopId, originItemList[i].PlayerName,
				originItemList[i].IconId, 	
				originItemList[i].FightForce,
				originItemList[i].ArriveTimeStamp, originItemList[i].FamilyName, originItemList[i].IsAttackArmy);
            // Every row is reset to unpressed, matching the null selection set in
            // ShowMyAttackCityArmy.
            mUsedItemList[i].selectButton.Press = false;
		}
		// The grid lays out its changed children, and the scroll view returns to its start
		// position.
		grid.Reposition ();
		scrollView.ResetPosition ();
    }
}
