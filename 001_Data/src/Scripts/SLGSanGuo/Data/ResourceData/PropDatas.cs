/*
 * Stores prop rows (Effect, Value, Quality) in a Unity asset and builds an ID-keyed dict from the
 * list after load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class PropDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<PropData>
	{
		public List<PropData> list;
		public Dictionary<int, PropData> dict;

		#region IDatas

		public List<PropData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, PropData>(this.list.Count);

			foreach(var item in this.list)
			{
				// A duplicate ID makes Add throw here.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion

	}

	[Serializable]
	public class PropData
	{
		public int ID;
		public int Effect;
		public int Value;
		public int Quality;
	}
}
