/*
 * Stores hero level reward rows in a Unity asset and indexes them by ID after load. Each row holds
 * a Level, a HeroIdList of hero IDs and a GiftID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class HeroLevelRewardDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<HeroLevelRewardData>
	{
		public List<HeroLevelRewardData> list;
		public Dictionary<int, HeroLevelRewardData> dict;

		#region IDatas

		public List<HeroLevelRewardData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			// An empty list yields an empty dict; a null list throws at Count.
			this.dict = new Dictionary<int, HeroLevelRewardData>(this.list.Count);

			foreach(var item in this.list)
			{
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class HeroLevelRewardData
	{
		public int ID;
		public int Level;
		public List<int> HeroIdList;
		public int GiftID;
	}
}
