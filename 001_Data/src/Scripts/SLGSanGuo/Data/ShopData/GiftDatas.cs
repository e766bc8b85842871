/*
 * Stores gift rows, each a RewardList of nested GOLib Pairs (an int paired with an int pair), and
 * indexes them by ID after Unity loads the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
	public class GiftDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<GiftData>
	{
		public List<GiftData> list;
		public Dictionary<int, GiftData> dict;

		#region IDatas

		public List<GiftData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, GiftData>(this.list.Count);

			foreach(var item in this.list)
			{
				// A repeated ID throws ArgumentException.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class GiftData
	{
		public int ID;
		public List<Pair<int, Pair<int, int>>> RewardList;
	}
}
