/*
 * Stores family signing reward rows, each a Level and one reward given as type, ID and count, and
 * indexes them by ID after load. The row class nests a PrizeType enum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class FamilySigningDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<FamilySigningData>
	{
		public List<FamilySigningData> list;
		public Dictionary<int, FamilySigningData> dict;

		#region IDatas

		public List<FamilySigningData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, FamilySigningData>(this.list.Count);

			foreach(var item in this.list)
			{
				// A duplicate ID aborts the rebuild with ArgumentException.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class FamilySigningData
	{
		public int ID;
		public int Level;
		public int Reward1Type;
		public int Reward1ID;
		public int Reward1Num;

		/// <summary>
		/// Numbered from 1 to 5, so 0 names no member.
		/// </summary>
		public enum PrizeType
		{
			Resource = 1,
			Hero = 2,
			Soldier = 3,
			APItem = 4,
			APAdded = 5,
		}
	}
}
