/*
 * Stores VIP tier rows: experience needed, a gift, and bonuses for AP, arena, people, shop refresh
 * and subcity tax. dict is keyed by the VIP value, not ID, and is rebuilt after each load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class VipDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<VipData>
	{
		public List<VipData> list;
		public Dictionary<int, VipData> dict;

		#region IDatas

		public List<VipData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, VipData>(this.list.Count);

			foreach(var item in this.list)
			{
				// dict[3] returns the row whose VIP is 3. Two rows with the same VIP throw.
				this.dict.Add(item.VIP, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class VipData
	{
		public int ID;
		public int VIP;
		public int VIPExp;
		public int GiftID;
		public int ApPlus;
		public int ApBuyPlus;
		public int ArenaPlus;
		public int ArenaReset;
		/// <summary>
		/// Float, unlike the other bonus fields.
		/// </summary>
		public float PeoplePlus;
		public int ShopRefreshPlus;
		public int SubPlus;
		public int SubTaxSpeedPlus;
		public int SubTaxStorePlus;
	}
}
