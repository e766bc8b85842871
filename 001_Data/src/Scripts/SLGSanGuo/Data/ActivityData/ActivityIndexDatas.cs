/*
 * Stores activity index rows (ID, Status) in a Unity asset. Unity serializes only the list, not
 * the Dictionary, so OnAfterDeserialize rebuilds dict after every load to give lookup by ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class ActivityIndexDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<ActivityIndexData>
	{
		public List<ActivityIndexData> list;
		public Dictionary<int, ActivityIndexData> dict;

		#region IDatas

		public List<ActivityIndexData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, ActivityIndexData>(this.list.Count);

			foreach(var item in this.list)
			{
				// Dictionary.Add throws on a repeated ID, so two rows sharing an ID make the load
				// fail.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class ActivityIndexData
	{
		public int ID;
		public int Status;
	}
}
