/*
 * Holds NewRechargeData rows in a Unity asset and, after the list is deserialized, fills dict
 * keyed by each row's ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class RechargeDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<NewRechargeData>
	{
		public List<NewRechargeData> list;
		public Dictionary<int, NewRechargeData> dict;

		#region IDatas

		public List<NewRechargeData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, NewRechargeData>(this.list.Count);

			foreach(var item in this.list)
			{
				// Throws on a duplicate ID.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}
}
