/*
 * Holds one resource's live state: its id and data row, a count kept in SecurityTool's encoded
 * form and decoded on each read, its production rate, an unlock flag, a linked building and
 * worker, and localized texts. Changes to count, rate and unlock are announced through Action
 * fields that pass the resource itself. The public constructor fetches the data and text keys from
 * the numeric id. The protected one sets only the id and data, and leaves the virtual text
 * properties and DoEffect to subclasses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GOLib.Tool;
using SLGSanGuo.DataClass;

public class Resource {

	public Action<Resource> Event_CountChanged;
	public Action<Resource> Event_ProduceRateChanged;
	public Action<Resource> Event_Unlocked;

	//resources consumed to make this one, and resources this one is used to make
	public List<ResourceId> fromResourceIdList = new List<ResourceId>();
	/// <summary>
	/// Parallel to fromResourceIdList: entry i is the amount of the resource at index i, and the
	/// to-lists pair up the same way.
	/// </summary>
	public List<int> fromResourceAmountList = new List<int>();
	public List<ResourceId> toResourceIdList = new List<ResourceId>();
	public List<int> toResourceAmountList = new List<int>();

	private ResourceId id;
	private ResourceData resourceData;
	/// <summary>
	/// Starts as EncryptInt(0) rather than 0 because ResourceCount decodes this field, and a raw 0
	/// would not decode to 0.
	/// </summary>
	private int resourceCount = SecurityTool.EncryptInt(0);
	private int produceRate = 0;
	private bool unlocked = false;

	private Building building;
	private Worker worker;

	private string nameText;
	private string spriteNameText;
	private string descriptionText;

	public Resource(ResourceId _id) {
		ResourceData data = null;
		ResourceDatas datas = DataManager.GetResourceDatas();
		// A missing table or id only logs a warning, and construction goes on with null data, so
		// ResourceData can be null.
		if (datas == null || !datas.dict.TryGetValue((int)_id, out data)) {
			Debug.LogWarning("Resource : invalid resourceId : " + (int)_id);
		}
		Init(_id, data);

		nameText = LocalizationTool.GetText("resource_name_" + (int)_id);
		descriptionText = LocalizationTool.GetText("resource_description_" + (int)_id);
		spriteNameText = string.Format("resource_{0}", (int)_id);
	}

	//for props, hero souls and AP shown as resources: the subclass gives the texts
	protected Resource(ResourceId _id, ResourceData _resourceData) {
		Init(_id, _resourceData);
	}

	private void Init(ResourceId _id, ResourceData _resourceData) {
		id = _id;
		resourceData = _resourceData;
	}

	public ResourceId Id {
		get { return id; }
	}

	public ResourceData ResourceData {
		get { return resourceData; }
	}

	public virtual int ResourceCount {
		get { return SecurityTool.DecryptInt(resourceCount); }
	}

	public virtual void SetCount(int count) {
		// Negative counts clamp to 0, so SetCount(-5) stores 0; the event fires on every call,
		// even when the count is unchanged.
		if (count < 0) { count = 0; }
		resourceCount = SecurityTool.EncryptInt(count);
		OnCountChanged();
	}

	protected void OnCountChanged() {
		if (Event_CountChanged != null) { Event_CountChanged(this); }
	}

	public int ProduceRate {
		get { return produceRate; }
		set {
			produceRate = value;
			if (Event_ProduceRateChanged != null) { Event_ProduceRateChanged(this); }
		}
	}

	public bool Unlocked {
		get { return unlocked; }
		set {
			bool lastUnlocked = unlocked;
			unlocked = value;
			// Fires only on a change from false to true; setting true again or relocking raises
			// nothing.
			if (unlocked && !lastUnlocked && Event_Unlocked != null) { Event_Unlocked(this); }
		}
	}

	public Building Building {
		get { return building; }
		set { building = value; }
	}

	public Worker Worker {
		get { return worker; }
		set { worker = value; }
	}

	public virtual string NameText {
		get { return nameText; }
	}

	public virtual string SpriteNameText {
		get { return spriteNameText; }
	}

	public virtual string DescriptionText {
		get { return descriptionText; }
	}

	//only a prop shown as a resource has an effect
	public virtual void DoEffect() {
	}
}
