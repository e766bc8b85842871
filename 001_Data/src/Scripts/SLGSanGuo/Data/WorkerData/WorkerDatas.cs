/*
 * Stores worker rows (ProduceResource, ConsumeFood, Image) and builds an ID-keyed dict from the
 * list once Unity has deserialized it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class WorkerDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<WorkerData>
	{
		public List<WorkerData> list;
		public Dictionary<int, WorkerData> dict;

		#region IDatas

		public List<WorkerData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, WorkerData>(this.list.Count);

			foreach(var item in this.list)
			{
				// A repeated ID throws ArgumentException and stops the rebuild.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class WorkerData
	{
		public int ID;
		public int ProduceResource;
		public int ConsumeFood;
		public string Image;
	}
}
