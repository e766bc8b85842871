/*
 * Stores month check-in rows, each tagged with Month and Day and naming a GiftID, and rebuilds an
 * ID-keyed dictionary from the list when Unity loads the asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class MonthCheckInDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<MonthCheckInData>
	{
		public List<MonthCheckInData> list;
		public Dictionary<int, MonthCheckInData> dict;

		#region IDatas

		public List<MonthCheckInData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, MonthCheckInData>(this.list.Count);

			foreach(var item in this.list)
			{
				// Keyed by ID only; finding the row for a Month and Day pair means scanning list.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class MonthCheckInData
	{
		public int ID;
		public int Month;
		public int Day;
		public int GiftID;
	}
}
