/*
 * Stores vassal rows, a MaxResource cap and a map from resource ID to count, and builds an
 * ID-keyed dict from the list after Unity loads the asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class VassalDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<VassalData>
	{
		public List<VassalData> list;
		public Dictionary<int, VassalData> dict;

		#region IDatas

		public List<VassalData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, VassalData>(this.list.Count);

			foreach(var item in this.list)
			{
				// A repeated ID makes Add throw and stops the rebuild.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class VassalData
	{
		public int ID;
		public int MaxResource;
		public Dictionary<int, int> ResourceIdToCount;
	}
}
