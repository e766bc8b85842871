/*
 * Holds trader rows with the same fields as the secret shop rows (Level, Type, Goods, num, price),
 * indexed by ID in dict after load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class TraderDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<TraderData>
	{
		public List<TraderData> list;
		public Dictionary<int, TraderData> dict;

		#region IDatas

		public List<TraderData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, TraderData>(this.list.Count);

			foreach(var item in this.list)
			{
				// Repeated IDs throw here.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class TraderData
	{
		public int ID;
		public int Level;
		public int Type;
		public int Goods;
		public int num;
		public int price;
	}
}
