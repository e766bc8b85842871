/*
 * Holds login reward rows, each mapping a Day to a GiftID, and after Unity deserializes the list
 * fills dict so each row can be fetched by its ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class LoginRewardDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<LoginRewardData>
	{
		public List<LoginRewardData> list;
		public Dictionary<int, LoginRewardData> dict;

		#region IDatas

		public List<LoginRewardData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, LoginRewardData>(this.list.Count);

			foreach(var item in this.list)
			{
				// The key is ID, not Day, so a lookup by day has to scan list.
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class LoginRewardData
	{
		public int ID;
		public int Day;
		public int GiftID;
	}
}
