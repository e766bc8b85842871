/*
 * Shows one consumable resource in an inventory slot and opens the workshop detail dialog when the
 * slot is clicked. Assigning Resource redraws the icon, the count and an outline chosen by
 * quality. An equipment-type resource gets a compose button. Confirming it finds the resource's
 * first target in toResourceIdList, finds this resource's required amount in that target's recipe,
 * and asks the server to make as many as the stock covers. The server's reply then overwrites the
 * local counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJson;
using UnityEngine;

/// <summary>
/// 物品栏的消耗道具
/// </summary>
public class ConsumableItem : MonoBehaviour
{	
	public UISprite outlineSprite;  //物品边框
	public UISprite icon;           //道具图标
	public UILabel number;          //数量

	/// <summary>
	/// 自身持有的资源
	/// </summary>
	private Resource resource;
	public Resource Resource
    {
		get 
		{
			return resource;
		}
		set 
		{
			resource = value;
			// Every assignment redraws immediately, so Resource must be non-null when set, because
			// Refresh reads its fields.
			Refresh();
		}
	}

	/// <summary>
	/// 刷新显示
	/// </summary>
	public void Refresh()	
	{
		icon.spriteName = Resource.SpriteNameText;
		number.text = string.Format("{0}", Resource.ResourceCount);
		// Quality is 1-based: quality 1 selects outlineSpriteList[0].
		outlineSprite.spriteName = UISystem.Instance.heroUI.outlineSpriteList[Resource.ResourceData.Quality - 1].spriteName;
	}

	public void OnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// The click sound plays even when no resource is assigned; the dialog opens only when one
		// is.
		if (resource != null)
		{
			ShowDetailDialog();
		}
	}

	
	public ConsumableDetailDialog ShowDetailDialog()
	{
		// The content is a localized "count: N" line, a blank line, and then the description.
		string contentStr = string.Format("{0}\n\n{1}", string.Format("{0}: {1}", TextManager.GetText("count"), resource.ResourceCount), resource.DescriptionText);
		//物品
		if (Resource.ResourceData.ResourceType == (int)ResourceType.ConsumableCrystal)
		{
			// Crystal consumables are shown with no confirm button.
			UISystem.Instance.workshopUI.detailDialog.SetContent(
				resource, resource.SpriteNameText, resource.NameText, contentStr, ConfirmStyle.NoButton);
		}
		//装备
		else if (Resource.ResourceData.ResourceType == (int)ResourceType.Equipment)
		{
			// Equipment-type resources get a Yes button, relabelled "compose", that routes to
			// ComposeCallback.
			UISystem.Instance.workshopUI.detailDialog.SetContent(
				resource, resource.SpriteNameText, resource.NameText, contentStr, ConfirmStyle.Yes, ComposeCallback);
			UISystem.Instance.workshopUI.detailDialog.SetYesButtonText(TextManager.GetText("compose"));
		}

		UISystem.Instance.workshopUI.detailDialog.Show(true);
		return UISystem.Instance.workshopUI.detailDialog;
	}

	public void ComposeCallback(bool confirm)
	{
		if (confirm)
		{
			Dictionary<ResourceId, int> supplies = new Dictionary<ResourceId, int>();
			ResourceId whichEquipment = (ResourceId)resource.toResourceIdList[0];
			Resource resourceEquipment = GameSystem.Resources[whichEquipment];

			// Linear search for this resource's position in the target's source list; if it is not
			// found, i ends equal to Count and the data_error dialog is shown.
			int i = 0;
			for (; i < resourceEquipment.fromResourceIdList.Count; i++)
			{
				if (resourceEquipment.fromResourceIdList[i] == resource.Id)
					break;
			}

			if (i < resourceEquipment.fromResourceIdList.Count)
			{
				int fromResourceAmount = resourceEquipment.fromResourceAmountList[i];
				if (fromResourceAmount > 0 && resource.ResourceCount >= fromResourceAmount)
				{
					// Integer division uses only whole batches: 25 in stock at 10 per unit
					// requests 2, leaving 5. The fromResourceAmount > 0 check above keeps this
					// from dividing by zero.
					int amount = resource.ResourceCount / fromResourceAmount;
					supplies.Add(resourceEquipment.Id, amount);
					NetworkManager.MakeEquipment(supplies, HandleMakeEquipmentFinish);
				}
				else
				{
					UISystem.ShowDialog(TextManager.GetText("count") + TextManager.GetText("not_enough"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
				}
			}
			else
			{
				UISystem.ShowDialog(TextManager.GetText("data_error"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
			}
		}
	}

	public void HandleMakeEquipmentFinish(JsonObject data)
	{
		// Local counts change only when code equals NetworkManager.CODE_OK; any other code is only
		// logged.
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("PropsItem::HandleMakeEquipmentFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code)
		{
			JsonArray resources = data["equipments"] as JsonArray;
			foreach (JsonObject r in resources)
			{
				ResourceId rId = (ResourceId)Convert.ToInt32(r["eid"]);
				int count = Convert.ToInt32(r["num"]);
				// Counts are set to the server's absolute values, not added to the local ones.
				GameSystem.SetResourceCount(rId, count);
			}

			JsonObject newResources = data["newResources"] as JsonObject;
			// Keys are resource ids sent as strings and parsed to int.
			foreach (KeyValuePair<string, object> r in newResources)
			{
				ResourceId rId = (ResourceId)Convert.ToInt32(r.Key);
				int count = Convert.ToInt32(r.Value);
				GameSystem.SetResourceCount(rId, count);
			}
		}
	}
}
