/*
 * Holds resource rows: type, rank, quality, required CityLevel, PickupWeight, storehouse slot and
 * costs. After Unity deserializes the list, OnAfterDeserialize indexes every row by ID in dict.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class ResourceDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<ResourceData>
	{
		public List<ResourceData> list;
		public Dictionary<int, ResourceData> dict;

		#region IDatas

		public List<ResourceData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, ResourceData>(this.list.Count);

			foreach(var item in this.list)
			{
				// Two rows sharing an ID throw and leave dict incomplete.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion

	}

	[Serializable]
	public class ResourceData
	{
		public int ID;
		public int ResourceType;
		public int ResourceRank;
		public int Quality;
		public int CityLevel;
		public int PickupWeight;
		public int StoreHouseIndex;
		public int ConsumeResource1;
		/// <summary>
		/// GOLib Pairs of two ints.
		/// </summary>
		public List<Pair<int, int>> ConsumeResourceList;
	}
}
