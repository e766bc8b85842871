/*
 * Stores army training rows: a CD, HP, attack and defense bonuses, and resource costs as GOLib int
 * Pairs. After Unity loads the list, they are indexed by ID in dict.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class ArmyTrainDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<ArmyTrainData>
	{
		public List<ArmyTrainData> list;
		public Dictionary<int, ArmyTrainData> dict;

		#region IDatas

		public List<ArmyTrainData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, ArmyTrainData>(this.list.Count);

			foreach(var item in this.list)
			{
				// IDs must be unique, or Add throws.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion

	}

	[Serializable]
	public class ArmyTrainData
	{
		public int ID;
		public int CD;
		public int HPPlus;
		public int AttackPlus;
		public int DefensePlus;
		public List<Pair<int, int>> ConsumeResourceList;
	}
}
