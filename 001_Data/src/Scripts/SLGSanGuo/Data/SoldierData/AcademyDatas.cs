/*
 * Holds academy research rows: academy level, max level, research type and value, soldier
 * transfer, research time and Warbook. OnAfterDeserialize rebuilds dict from the list for lookup
 * by ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class AcademyDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<AcademyData>
	{
		public List<AcademyData> list;
		public Dictionary<int, AcademyData> dict;

		#region IDatas

		public List<AcademyData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, AcademyData>(this.list.Count);

			foreach(var item in this.list)
			{
				// A repeated ID throws and aborts the rebuild.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion

	}

	[Serializable]
	public class AcademyData
	{
		public int ID;
		public int AcademyLevel;
		public int MaxLevel;
		public int ResearchType;
		public int ResearchValue;
		public int SoldierTransfer;
		public int ResearchTime;
		public int Warbook;
	}
}
