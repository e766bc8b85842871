/*
 * Stores building rows (Type, Image name, CanDispatchHero flag as an int) in a Unity asset and,
 * after Unity loads the list, indexes them by ID in dict.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class BuildingDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<BuildingData>
	{
		public List<BuildingData> list;
		public Dictionary<int, BuildingData> dict;

		#region IDatas

		public List<BuildingData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, BuildingData>(this.list.Count);

			foreach(var item in this.list)
			{
				// A repeated ID throws here and aborts the rebuild.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class BuildingData
	{
		public int ID;
		public int Type;
		public string Image;
		public int CanDispatchHero;
	}
}
