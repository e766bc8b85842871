/*
 * Prop wraps a prop id with its PropData and a private Resource subclass that carries the count,
 * name, sprite and description. Using a prop branches on PropData.Effect: rename opens a dialog,
 * and migration puts the world map into prop-using mode. Any other effect asks the server, whose
 * reply sets the new count and hands any reward to ItemHelper.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GOLib.ExtendType;
using SimpleJson;
using SLGSanGuo.DataClass;

public class Prop {

	public const int EFFECT_RENAME = 1;
	public const int EFFECT_MIGRATION = 2;

	private PropId id;
	private PropData propData;
	private Resource resource;

	public Prop(PropId _id) {
		id = _id;
		// propData must be set before PropResource is built, because the PropResource constructor
		// reads prop.propData.
		propData = DataManager.GetPropData((int)_id);
		resource = new PropResource(this);
	}

	public PropId Id {
		get { return id; }
	}

	public PropData PropData {
		get { return propData; }
	}

	//props share the resources' read/write path: the count lives in this resource
	public Resource Resource {
		get { return resource; }
	}

	public int PropCount {
		get { return resource.ResourceCount; }
		set { resource.SetCount(value); }
	}

	public string NameText {
		get { return resource.NameText; }
	}

	public string SpriteNameText {
		get { return resource.SpriteNameText; }
	}

	public void DoEffect(int count) {
		switch (propData.Effect) {
		case EFFECT_RENAME:
			UISystem.ShowRenameDialog(RenameType.UseRenameCard, id);
			break;
		case EFFECT_MIGRATION:
			UISystem.Instance.worldMapUI.PropUsingMode = true;
			UISystem.Instance.worldMapUI.MigrationPropId = id;
			UISystem.Instance.worldMapUI.EnterFromStateMap(true);
			break;
		default:
			// Only this branch passes count on; rename and migration act once regardless of count.
			NetworkManager.UseProp(id, count, HandleUsePropFinish);
			break;
		}
	}

	private void HandleUsePropFinish(JsonObject data) {
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("HandleUsePropFinish --------------- with code:{0} data:{1}", code, data));
		// On a failure code nothing changes locally.
		if (NetworkManager.CODE_OK == code) {
			// The count is replaced by the server's number, not lowered locally.
			PropCount = Convert.ToInt32(data["propNum"]);

			object reward;
			if (data.TryGetValue("reward", out reward)) {
				ItemHelper.ReceiveItems(reward as JsonObject, true, true, false);
			}
		}
	}

	private class PropResource : Resource {
		private Prop prop;
		private string nameText;
		private string spriteNameText;
		private string descriptionText;

		/// <summary>
		/// The resource id is the prop's id number cast to ResourceId, and its ResourceData is
		/// built from the PropData.
		/// </summary>
		public PropResource(Prop _prop) : base((ResourceId)(int)_prop.id, CreateResourceData(_prop.propData)) {
			prop = _prop;
			// The keys come from the id number: id 5 gives prop_name_5, prop_description_5 and
			// sprite prop_5.
			nameText = LocalizationTool.GetText("prop_name_" + (int)prop.id);
			descriptionText = LocalizationTool.GetText("prop_description_" + (int)prop.id);
			spriteNameText = string.Format("prop_{0}", (int)prop.id);
		}

		private static ResourceData CreateResourceData(PropData propData) {
			ResourceData data = new ResourceData();
			data.ID = propData.ID;
			data.ResourceType = (int)ResourceType.Prop_ResourceProp;
			data.Quality = propData.Quality;
			//a prop can turn up in the city's stroll: the slot machine holds a slot for each resource with a pickup weight
			data.PickupWeight = 1;
			data.ConsumeResourceList = new List<Pair<int, int>>();
			return data;
		}

		public override string NameText {
			get { return nameText; }
		}

		public override string SpriteNameText {
			get { return spriteNameText; }
		}

		public override string DescriptionText {
			get { return descriptionText; }
		}

		public override void DoEffect() {
			// Used through the Resource path, the prop is always used once.
			prop.DoEffect(1);
		}
	}
}
