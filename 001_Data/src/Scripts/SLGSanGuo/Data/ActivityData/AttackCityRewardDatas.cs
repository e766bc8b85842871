/*
 * Keeps attack-city reward rows in a Unity asset and, once Unity has filled the list, indexes them
 * by ID in dict. Each row carries RankingType, a RankFrom and RankTo pair, and Reward1Count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class AttackCityRewardDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<AttackCityRewardData>
	{
		public List<AttackCityRewardData> list;
		public Dictionary<int, AttackCityRewardData> dict;

		#region IDatas

		public List<AttackCityRewardData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			// Sized to the row count up front; a null list throws here before any row is read.
			this.dict = new Dictionary<int, AttackCityRewardData>(this.list.Count);

			foreach(var item in this.list)
			{
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class AttackCityRewardData
	{
		public int ID;
		public int RankingType;
		public int RankFrom;
		public int RankTo;
		public int Reward1Count;
	}
}
