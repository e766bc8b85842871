/*
 * Holds tutorial rows, which carry only an ID, and rebuilds dict from the list after load so a row
 * can be checked by ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class TutorialDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<TutorialData>
	{
		public List<TutorialData> list;
		public Dictionary<int, TutorialData> dict;

		#region IDatas

		public List<TutorialData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, TutorialData>(this.list.Count);

			foreach(var item in this.list)
			{
				// Throws on a duplicate ID.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class TutorialData
	{
		public int ID;
	}
}
