/*
 * Fetches the family's enemy log from the server into FamilyEnemyLog records and shows one pooled
 * FamilyEnemyLogItem per record in a table. Items beyond the record count move under the recycle
 * transform, and pooled items are reused before any new ones are instantiated from the prefab.
 * OnEnable fetches only while mCanRefresh is set. The flag is cleared after each fetch and set
 * again when the family UI raises Event_QuitQueue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;


public class FamilyEnemyLog {
	
	public long time;
	public int playerId;
	public int familyId;
	public string playerName;
	public string familyName;
	public string logText = string.Empty;
}

public class FamilyEnemyLogContent : MonoBehaviour {
	
	public UITable table;
	public UIScrollView scrollView;
	public Transform recycle;
	
	private GameObject mFamilyEnemyLogItemPrefab;
	private bool mIsInited = false;
	private List<FamilyEnemyLogItem> mUsedItemList = new List<FamilyEnemyLogItem>();
	private List<FamilyEnemyLogItem> mRecycledItemList = new List<FamilyEnemyLogItem>();
	private List<FamilyEnemyLog> mFamilyEnemyLogList = new List<FamilyEnemyLog>();
	private bool mCanRefresh = true;
	
	/// <summary>
	/// Loads the item prefab and subscribes to the family UI's quit event, both only on the first
	/// call.
	/// </summary>
	private void Init() {
		if (!mIsInited) {
			mFamilyEnemyLogItemPrefab = Resources.Load("Prefab/FamilyEnemyLogItem") as GameObject;
			UISystem.Instance.familyUI.Event_QuitQueue+=delegate (BaseUI ui) {
				mCanRefresh = true;
			};
			mIsInited = true;
		}
	}
	
	void OnEnable() {
		if (mCanRefresh && UISystem.Instance.familyUI != null) {
			RefreshFamilyEnemyLogs();
			mCanRefresh = false;
		}
	}
	
	public void RefreshFamilyEnemyLogs() {
		Init();
		// Without a family the records are emptied and every item is recycled, with no request.
		if (Player.FamilyId == 0 || Player.Family == null) {
			mFamilyEnemyLogList.Clear();
			RefreshItems();
		}else {
			NetworkManager.GetFamilyEnemyLog(RefreshFamilyEnemyLogsCallback);
		}
	}
	
	/// <summary>
	/// A non-OK code leaves the old records and items in place. Each entry reads the log, intime,
	/// atkUid, atkTeamID, atkTeamName and atkNick fields.
	/// </summary>
	private void RefreshFamilyEnemyLogsCallback(JsonObject data) {
		int resCode = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("RefreshFamilyEnemyLogsCallback --------------- with code:{0} data:{1}",resCode,data));
		if (NetworkManager.CODE_OK == resCode) {
			JsonArray logArray = data["data"] as JsonArray;
			mFamilyEnemyLogList.Clear();
			for (int i = 0; i < logArray.Count; ++i) {
				JsonObject logObj = logArray[i] as JsonObject;
				FamilyEnemyLog log = new FamilyEnemyLog();
				log.logText = Convert.ToString(logObj["log"]);
				log.time = Convert.ToInt64(logObj["intime"]);
				log.playerId = Convert.ToInt32(logObj["atkUid"]);
				log.familyId = Convert.ToInt32(logObj["atkTeamID"]);
				log.familyName = Convert.ToString(logObj["atkTeamName"]);	
				log.playerName = Convert.ToString(logObj["atkNick"]);
				mFamilyEnemyLogList.Add(log);
			}
			RefreshItems();
		}
	}
	
	private void RefreshItems() {
		// Example: 5 records with 3 items in use add 2 items; 2 records with 5 items recycle 3.
		// Either way the fill loop ends with exactly one item per record.
		int delta = mFamilyEnemyLogList.Count - mUsedItemList.Count;
		if (delta >= 0) {
			for (int i = 0; i < delta; ++i) {
				AddNewItem();
			}
		}else {
			for (int i = 0; i < -delta; ++i) {
				RecycleUnusedItem();
			}
		}
		for (int i = 0; i < mFamilyEnemyLogList.Count; ++i) {
			mUsedItemList[i].FamilyEnemyLog = mFamilyEnemyLogList[i];
		}
		// Makes the table lay out the changed rows and returns the scroll view to its start.
		table.repositionNow = true;
		scrollView.ResetPosition();
	}
	
	private void AddNewItem() {
		// Reuses the first pooled item, moving it back under the table, before instantiating a new
		// one.
		if (mRecycledItemList.Count > 0) {
			FamilyEnemyLogItem recycleItem = mRecycledItemList[0];
			recycleItem.transform.parent = table.transform;
			mUsedItemList.Add(recycleItem);
			mRecycledItemList.Remove(recycleItem);
		}else {
			GameObject go = NGUITools.AddChild(table.gameObject,mFamilyEnemyLogItemPrefab);
			FamilyEnemyLogItem item = go.GetComponent<FamilyEnemyLogItem>();
			mUsedItemList.Add(item);
		}
	}
	
	private void RecycleUnusedItem() {
		if (mUsedItemList.Count > 0) {
			FamilyEnemyLogItem unusedItem = mUsedItemList[0];
			unusedItem.transform.parent = recycle;
			mUsedItemList.Remove(unusedItem);
			mRecycledItemList.Add(unusedItem);
		}
	}
}
