/*
 * Stores NPC city rows (State, Location, CityType, Satrap) as a serialized list and rebuilds an
 * ID-keyed dictionary from it in OnAfterDeserialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class NPCCityDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<NPCCityData>
	{
		public List<NPCCityData> list;
		public Dictionary<int, NPCCityData> dict;

		#region IDatas

		public List<NPCCityData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, NPCCityData>(this.list.Count);

			foreach(var item in this.list)
			{
				// IDs must be unique, since Add throws on a repeat.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class NPCCityData
	{
		public int ID;
		public int State;
		public int Location;
		public int CityType;
		public int Satrap;
	}
}
