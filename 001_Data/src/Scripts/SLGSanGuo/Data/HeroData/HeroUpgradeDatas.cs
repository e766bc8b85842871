/*
 * Keeps hero upgrade rows, each naming one ConsumeResource and its count, and indexes them by ID
 * in dict after Unity loads the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class HeroUpgradeDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<HeroUpgradeData>
	{
		public List<HeroUpgradeData> list;
		public Dictionary<int, HeroUpgradeData> dict;

		#region IDatas

		public List<HeroUpgradeData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, HeroUpgradeData>(this.list.Count);

			foreach(var item in this.list)
			{
				// IDs must be unique, or Add throws.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class HeroUpgradeData
	{
		public int ID;
		public int ConsumeResource;
		public int ConsumeResourceCount;
	}
}
