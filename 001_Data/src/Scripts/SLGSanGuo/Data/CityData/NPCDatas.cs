/*
 * Keeps NPC rows, an ID and an Image name each, in a Unity asset and indexes them by ID after the
 * list is deserialized.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class NPCDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<NPCData>
	{
		public List<NPCData> list;
		public Dictionary<int, NPCData> dict;

		#region IDatas

		public List<NPCData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, NPCData>(this.list.Count);

			foreach(var item in this.list)
			{
				// Throws on a repeated ID.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class NPCData
	{
		public int ID;
		public string Image;
	}
}
