/*
 * Produces equipment locally by deducting the materials and adding the equipment at once, and
 * records both changes in two pending dictionaries until the server confirms them.
 * UploadNewEquipToServer sends the pending equipment. A successful reply overwrites counts with
 * server values and clears the pending state, while a failure reverses the local changes.
 * ResumeChangeAfterResourceSync reapplies pending changes after a resource sync, and
 * InitEventRegister hooks the re-enter event so pending state is cleared then.
 */
using System.Collections.Generic;
using SimpleJson;
using GOLib.ExtendType;

public class WorkShop
{
	private static WorkShop instance;
	public System.Action<ResourceId> Event_EquipCountChanged;

	/// <summary>
	/// Equipment made but not yet confirmed, keyed by id; an entry whose total reaches zero is
	/// removed.
	/// </summary>
	public Dictionary<ResourceId,int> newEquips = new Dictionary<ResourceId, int>();
	/// <summary>
	/// Pending material changes, stored as negative amounts because they are consumptions.
	/// </summary>
	public Dictionary<ResourceId,int> newEquipConsumes = new Dictionary<ResourceId, int>();

	public static WorkShop Instance {
        get {
            if (instance == null) {
                instance = new WorkShop ();
            }
            return instance;
        }
    }


    public void InitEventRegister()
    {
        GameSystem.Instance.Event_ReenterGame_Finished += ClearChangeAfterReenterGameFinish;
    }

#region Equip


	// 取消建造新装备存储器的改动
	public void CancelProduceEquip()
	{
		// 如果有没有上传的装备，cancel掉

		foreach(var item in newEquips)
		{
			// Subtracting each recorded value undoes it: the equipment gain is taken back, and
			// subtracting the negative material amounts returns the materials.
			GameSystem.ChangeResourceCount(item.Key, -item.Value);
		}

		foreach(var item in newEquipConsumes)
		{
			GameSystem.ChangeResourceCount(item.Key, -item.Value);
		}

		newEquips.Clear();
		newEquipConsumes.Clear();
	}

    // 在仓库资源数据从服务端同步完成后，应用建造装备带来的更新
	public void ResumeChangeAfterResourceSync(List<ResourceId> syncedResourceIdList)
	{
		foreach(var item in newEquips)
		{
            // Only ids in the synced list get their pending delta applied again.
            if (syncedResourceIdList.Contains(item.Key))
			    GameSystem.ChangeResourceCount(item.Key, item.Value);
		}
		
		foreach(var item in newEquipConsumes)
		{
            if (syncedResourceIdList.Contains(item.Key))
			    GameSystem.ChangeResourceCount(item.Key, item.Value);
		}
	}

	public int ProduceEquip(ResourceId equipId, int equipCount, out Resource notEnoughResource)
	{
		// 计算能造出装备的数量
		int maxEquipCount = int.MaxValue;
		// The makeable count is the minimum over all materials of available / required; 25 wood
		// needing 10 each and 7 stone needing 3 each gives min(2, 2) = 2.
		foreach( Pair<int,int> pair in GameSystem.resourceDatas.dict[(int)equipId].ConsumeResourceList)
		{
			int resourceCount = GameSystem.GetResourceCount((ResourceId)pair.d1);
			int equipCount2 = resourceCount / pair.d2;
			
			// Any one material too short for even a single item stops production, reports that
			// material and changes nothing.
			if(equipCount2 == 0)
			{
				notEnoughResource = GameSystem.Resources[(ResourceId)pair.d1];
				return 0;
			}
			
			if( equipCount2 < maxEquipCount)
			{
				maxEquipCount = equipCount2;
			}
			
			
		}
		notEnoughResource = null;
		int actualMakeCount = 0;
		// Caps the request at what the materials allow: a request of 5 with a maximum of 2 makes
		// 2. An equipment with no consume list leaves the maximum at int.MaxValue, so the full
		// request is made.
		if(maxEquipCount < equipCount)
		{
			actualMakeCount = maxEquipCount;
		}
		else
		{
			actualMakeCount = equipCount;
		}
		
		
		// A request of zero or less makes nothing and returns 0 with notEnoughResource null.
		if(actualMakeCount > 0)
		{
			// 计算所需材料
			foreach( Pair<int,int> pair in GameSystem.resourceDatas.dict[(int)equipId].ConsumeResourceList)
			{
				GameSystem.ChangeResourceCount((ResourceId)pair.d1, -pair.d2 * actualMakeCount);
				RecordNewEquipConsumes((ResourceId)pair.d1, -pair.d2 * actualMakeCount);
			}
			
			GameSystem.ChangeResourceCount(equipId, actualMakeCount);
			RecordNewEquip(equipId, actualMakeCount);
			
			
			return actualMakeCount;
		}
		return 0;
	}
	
	public void RecordNewEquip(ResourceId _id, int increaseCount)
	{
		if(newEquips.ContainsKey(_id))
		{
			newEquips[_id] += increaseCount;
		}
		else
		{
			
			newEquips.Add(_id, increaseCount);
		}
		
		// Dropping zero entries keeps Count accurate for the check in UploadNewEquipToServer.
		if(newEquips[_id] == 0)
		{
			newEquips.Remove(_id);
		}
		
		if (Event_EquipCountChanged != null)
        {
            Event_EquipCountChanged(_id);
        }
	}

	public void RecordNewEquipConsumes(ResourceId _id, int increaseCount)
	{
		if(newEquipConsumes.ContainsKey(_id))
		{
			newEquipConsumes[_id] += increaseCount;
		}
		else
		{
			
			newEquipConsumes.Add(_id, increaseCount);
		}

		if(newEquipConsumes[_id] == 0)
		{
			newEquipConsumes.Remove(_id);
		}
	}



	public void UploadNewEquipToServer()
	{
		// 装备有修改，通知服务端更新
		if( newEquips.Count > 0)
		{
			NetworkManager.MakeEquipment( newEquips, HandleMakeEquipmentFinish);
		}
	}

	public void HandleMakeEquipmentFinish(JsonObject data)
	{
		int code = System.Convert.ToInt32(data["code"]);
		
		UnityEngine.Debug.Log(string.Format("WorkShop::HandleMakeEquipmentFinish --------------- with code:{0} data:{1}", code, data));
		
		if (NetworkManager.CODE_OK == code)
		{		
			JsonArray equipActualInfos = data["equipments"] as JsonArray;
			foreach (JsonObject equipInfo in equipActualInfos)
			{
				// 更新装备数目
				ResourceId id = (ResourceId)System.Convert.ToInt32(equipInfo["eid"]);
				Resource resource = GameSystem.Resources[id];
				// Shows the locally recorded produced amount before the server's count replaces
				// the local one.
				UISystem.DisplayResourceChanged(resource, newEquips[id]);
				
				int count = System.Convert.ToInt32(equipInfo["num"]);
				GameSystem.SetResourceCount(id, count);
			}

			JsonObject newResources = data["newResources"] as JsonObject;
			foreach (KeyValuePair<string, object> resourceInfo in newResources)
			{
				ResourceId id = (ResourceId)System.Convert.ToInt32(resourceInfo.Key);
				int count = System.Convert.ToInt32(resourceInfo.Value);

				GameSystem.SetResourceCount(id, count);
			}
			
			// Pending state is cleared only after the server counts are applied, so a later sync
			// does not apply them again.
			ClearChange();

            if(TutorialManager.CurrentIndex == TutorialManager.Index_SaveProduceEquipe)
            {
                TutorialManager.NextStep();
            }
		}
		else if(NetworkManager.CODE_FAILED == code)
		{
			// On failure the local deductions and additions are reversed, then the UI is reset and
			// a reconnect is attempted.
			CancelProduceEquip();
			UISystem.Instance.workshopUI.ResetEquipments();
			NetworkManager.Instance.TryReconnect();
		}
	}
	
	private void ClearChange()
	{
		UISystem.CloseSaveDialog();
		newEquips.Clear();
		newEquipConsumes.Clear();
	}

    private void ClearChangeAfterReenterGameFinish()
    {
        UISystem.Instance.saveDialog.Show(false);
        ClearChange();
    }

#endregion
}
