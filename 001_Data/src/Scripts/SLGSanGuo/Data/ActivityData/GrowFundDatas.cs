/*
 * Keeps grow fund rows, a Level and a GiftID each, as a serialized list and derives an ID-keyed
 * dictionary from it after Unity loads the asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class GrowFundDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<GrowFundData>
	{
		public List<GrowFundData> list;
		public Dictionary<int, GrowFundData> dict;

		#region IDatas

		public List<GrowFundData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		/// <summary>
		/// Nothing needs writing back, because dict is derived from the list.
		/// </summary>
		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, GrowFundData>(this.list.Count);

			foreach(var item in this.list)
			{
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class GrowFundData
	{
		public int ID;
		public int Level;
		public int GiftID;
	}
}
