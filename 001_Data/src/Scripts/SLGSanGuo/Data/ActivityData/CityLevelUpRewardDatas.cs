/*
 * Loads city level-up reward rows, each pairing a Level with a GiftID, and builds an ID-keyed
 * dictionary from them when Unity finishes deserializing the asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class CityLevelUpRewardDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<CityLevelUpRewardData>
	{
		public List<CityLevelUpRewardData> list;
		public Dictionary<int, CityLevelUpRewardData> dict;

		#region IDatas

		public List<CityLevelUpRewardData> List
		{
			get { return this.list; }
			// Assigning a new list does not touch dict, which keeps the rows indexed at the last
			// deserialize.
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, CityLevelUpRewardData>(this.list.Count);

			foreach(var item in this.list)
			{
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class CityLevelUpRewardData
	{
		public int ID;
		public int Level;
		public int GiftID;
	}
}
