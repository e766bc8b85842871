/*
 * Keeps month-card group purchase rows, a Number and a GiftID each, in a ScriptableObject. After
 * Unity restores the list, OnAfterDeserialize rebuilds dict from it, keyed by row ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class MonthCardGroupPurchaseDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<MonthCardGroupPurchaseData>
	{
		public List<MonthCardGroupPurchaseData> list;
		public Dictionary<int, MonthCardGroupPurchaseData> dict;

		#region IDatas

		public List<MonthCardGroupPurchaseData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, MonthCardGroupPurchaseData>(this.list.Count);

			foreach(var item in this.list)
			{
				// Two rows with the same ID make Add throw and leave dict partly filled.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class MonthCardGroupPurchaseData
	{
		public int ID;
		public int Number;
		public int GiftID;
	}
}
