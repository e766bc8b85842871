/*
 * Holds event rows, an Event value and a CityLevel each, in a Unity asset and fills an ID-keyed
 * dict from the list once Unity has deserialized it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class EventDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<EventData>
	{
		public List<EventData> list;
		public Dictionary<int, EventData> dict;

		#region IDatas

		public List<EventData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, EventData>(this.list.Count);

			foreach(var item in this.list)
			{
				// A duplicate ID throws here.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class EventData
	{
		public int ID;
		public int Event;
		public int CityLevel;
	}
}
