/*
 * Holds daily job rows, a JobId and a GiftID each, in a ScriptableObject and rebuilds an ID-to-row
 * dictionary from the serialized list in OnAfterDeserialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class DailyJobDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<DailyJobData>
	{
		public List<DailyJobData> list;
		public Dictionary<int, DailyJobData> dict;

		#region IDatas

		public List<DailyJobData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, DailyJobData>(this.list.Count);

			foreach(var item in this.list)
			{
				// A duplicate ID throws ArgumentException and stops the rebuild partway.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class DailyJobData
	{
		public int ID;
		public int JobId;
		public int GiftID;
	}
}
