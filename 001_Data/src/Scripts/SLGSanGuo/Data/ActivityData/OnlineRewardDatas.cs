/*
 * Holds online-time reward rows, an OnlineSecond threshold and a GiftID each, and indexes them by
 * ID in dict after Unity deserializes the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class OnlineRewardDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<OnlineRewardData>
	{
		public List<OnlineRewardData> list;
		public Dictionary<int, OnlineRewardData> dict;

		#region IDatas

		public List<OnlineRewardData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, OnlineRewardData>(this.list.Count);

			foreach(var item in this.list)
			{
				// Add rejects a repeated ID with ArgumentException, so IDs must be unique.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class OnlineRewardData
	{
		public int ID;
		public int OnlineSecond;
		public int GiftID;
	}
}
