/*
 * Stores per-level city settings: limits on deploys, soldiers and subcities, the resources,
 * soldiers and buildings it unlocks, and the buildings it needs. dict is keyed by Level and
 * rebuilt after each load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class CityLevelDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<CityLevelData>
	{
		public List<CityLevelData> list;
		public Dictionary<int, CityLevelData> dict;

		#region IDatas

		public List<CityLevelData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, CityLevelData>(this.list.Count);

			foreach(var item in this.list)
			{
				// Level must be unique across rows; a repeat makes Add throw, whatever the IDs.
				this.dict.Add(item.Level, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class CityLevelData
	{
		public int ID;
		public int Level;
		public int Class;
		public int DeployLimit;
		public int SoldierLimit;
		public int SubcityLimit;
		public int[] UnlockResourceArray;
		public int[] UnlockSoldierArray;
		public int[] UnlockBuildingArray;
		/// <summary>
		/// Entries are GOLib Pairs of two ints.
		/// </summary>
		public List<Pair<int, int>> NeedBuildingList;
	}
}
