/*
 * Stores task rows: type, target type, ID and value, publisher type and value, reward and Jump.
 * After Unity deserializes the list, OnAfterDeserialize indexes every row by ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class TaskDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<TaskData>
	{
		public List<TaskData> list;
		public Dictionary<int, TaskData> dict;

		#region IDatas

		public List<TaskData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, TaskData>(this.list.Count);

			foreach(var item in this.list)
			{
				// A repeated ID makes Add throw.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class TaskData
	{
		public int ID;
		public int Type;
		public int TargetType;
		public int TargetID;
		public int TargetValue;
		public int PublisherType;
		public int PublisherValue;
		public int TaskReward;
		public int Jump;
	}
}
