/*
 * Holds per-level building settings such as worker counts, CD, effect, prerequisite building and
 * resource costs. Unlike most tables here, dict is keyed by Level, not ID, and is rebuilt after
 * each load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class BuildingLevelDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<BuildingLevelData>
	{
		public List<BuildingLevelData> list;
		public Dictionary<int, BuildingLevelData> dict;

		#region IDatas

		public List<BuildingLevelData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, BuildingLevelData>(this.list.Count);

			foreach(var item in this.list)
			{
				// For rows with Level 1 and 2, dict[2] returns the level-2 row. Two rows with the
				// same Level throw even when their IDs differ.
				this.dict.Add(item.Level, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class BuildingLevelData
	{
		public int ID;
		public int Level;
		public int Worker;
		public int WorkerLimit;
		public int CD;
		public int Effect;
		public float EffectValue;
		public int NeedBuilding;
		public int NeedBuildingLevel;
		public int ProduceSpeed;
		/// <summary>
		/// Each entry is a GOLib Pair of two ints.
		/// </summary>
		public List<Pair<int, int>> ConsumeResourceList;
	}
}
