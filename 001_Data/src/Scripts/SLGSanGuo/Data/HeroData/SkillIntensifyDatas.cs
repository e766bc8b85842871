/*
 * Stores hero evolution rows in a Unity asset and, once Unity has loaded the list, rebuilds a
 * dictionary keyed by row ID for lookups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class HeroEvolutionDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<HeroEvolutionData>
	{
		public List<HeroEvolutionData> list;
		public Dictionary<int, HeroEvolutionData> dict;

		#region IDatas

		public List<HeroEvolutionData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, HeroEvolutionData>(this.list.Count);

			foreach(var item in this.list)
			{
				// Add throws ArgumentException on a repeated ID, so every row's ID must be unique.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion

	}

	[Serializable]
	public class HeroEvolutionData
	{
		public int ID;
		public int Quality;
		public int Level;
		public int ConsumeCount;
		public int Money;
		public float Ratio;
	}
}
