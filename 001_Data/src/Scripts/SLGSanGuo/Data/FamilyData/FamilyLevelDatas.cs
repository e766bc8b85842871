/*
 * Holds family level rows, an ActiveValue and a MemberLimit each, and rebuilds dict after Unity
 * deserializes the list so rows can be fetched by ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class FamilyLevelDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<FamilyLevelData>
	{
		public List<FamilyLevelData> list;
		public Dictionary<int, FamilyLevelData> dict;

		#region IDatas

		public List<FamilyLevelData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, FamilyLevelData>(this.list.Count);

			foreach(var item in this.list)
			{
				// Two rows with one ID throw ArgumentException here.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class FamilyLevelData
	{
		public int ID;
		public int ActiveValue;
		public int MemberLimit;
	}
}
