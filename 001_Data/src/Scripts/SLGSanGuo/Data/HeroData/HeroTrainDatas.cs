/*
 * Stores hero training rows (HeroLevel, limit and resource costs). dict is keyed by Level, not ID,
 * and is rebuilt from the list after each load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class HeroTrainDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<HeroTrainData>
	{
		public List<HeroTrainData> list;
		public Dictionary<int, HeroTrainData> dict;

		#region IDatas

		public List<HeroTrainData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, HeroTrainData>(this.list.Count);

			foreach(var item in this.list)
			{
				// With rows at Level 1 and 2, dict[1] gives the first. A repeated Level throws
				// even if the IDs differ.
				this.dict.Add(item.Level, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class HeroTrainData
	{
		public int ID;
		public int Level;
		public int HeroLevel;
		public int limit;
		public List<Pair<int, int>> ConsumeResourceList;
	}
}
