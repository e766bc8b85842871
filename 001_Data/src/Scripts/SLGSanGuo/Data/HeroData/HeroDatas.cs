/*
 * Holds hero rows: type, quality, nation, the three stats Force, Wisdom and Leadership, image name
 * and offsets, and nested skill lists. After Unity deserializes the list, dict is rebuilt for
 * lookup by ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class HeroDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<HeroData>
	{
		public List<HeroData> list;
		public Dictionary<int, HeroData> dict;

		#region IDatas

		public List<HeroData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, HeroData>(this.list.Count);

			foreach(var item in this.list)
			{
				// A repeated ID throws here.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class HeroData
	{
		public int ID;
		public int Type;
		public int Quality;
		public int Nation;
		public int Force;
		public int Wisdom;
		public int Leadership;
		public string Image;
		public int LOffsetX;
		public int LOffsetY;
		public int LScale;
		public int TOffsetX;
		public int TOffsetY;
		/// <summary>
		/// Each inner list holds ints for one entry.
		/// </summary>
		public List<List<int>> SkillList;
	}
}
