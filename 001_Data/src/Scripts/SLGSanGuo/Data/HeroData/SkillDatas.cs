/*
 * Holds skill rows with two effect and value pairs plus building and soldier restriction arrays,
 * and rebuilds an ID-keyed dict from the list in OnAfterDeserialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class SkillDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<SkillData>
	{
		public List<SkillData> list;
		public Dictionary<int, SkillData> dict;

		#region IDatas

		public List<SkillData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, SkillData>(this.list.Count);

			foreach(var item in this.list)
			{
				// Throws on a duplicate ID.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion

	}

	[Serializable]
	public class SkillData
	{
		public int ID;
		public int Effect1;
		/// <summary>
		/// Float, unlike the int Effect1 it pairs with.
		/// </summary>
		public float EffectValue1;
		public int Effect2;
		public float EffectValue2;
		public int[] BuildingRestrictionArray;
		public int[] SoldierRestrictionArray;
	}
}
