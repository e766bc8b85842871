/*
 * Stores secret shop rows (Level, Type, Goods, num, price) and rebuilds an ID-keyed dict from the
 * list whenever Unity deserializes the asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class SecretShopDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<SecretShopData>
	{
		public List<SecretShopData> list;
		public Dictionary<int, SecretShopData> dict;

		#region IDatas

		public List<SecretShopData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, SecretShopData>(this.list.Count);

			foreach(var item in this.list)
			{
				// A duplicate ID makes Add throw.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class SecretShopData
	{
		public int ID;
		public int Level;
		public int Type;
		public int Goods;
		public int num;
		public int price;
	}
}
