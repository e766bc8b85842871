/*
 * Holds soldier rows: image, army type, speed, food cost, arrays of HP, attack, defence and max
 * level, and resource and academy lists. dict is rebuilt by ID after each deserialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class SoldierDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<SoldierData>
	{
		public List<SoldierData> list;
		public Dictionary<int, SoldierData> dict;

		#region IDatas

		public List<SoldierData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, SoldierData>(this.list.Count);

			foreach(var item in this.list)
			{
				// A duplicate ID throws ArgumentException.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion

	}

	[Serializable]
	public class SoldierData
	{
		public int ID;
		public string Image;
		public int ArmyType;
		public int Speed;
		public int ConsumeFood;
		public int[] HPArray;
		public int[] AttackArray;
		public int[] DefenceArray;
		public int[] MaxLevelArray;
		public List<int> ResourceList;
		public List<int> AcademyList;
	}
}
