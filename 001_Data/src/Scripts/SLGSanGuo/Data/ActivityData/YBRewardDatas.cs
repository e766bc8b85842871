/*
 * Keeps YB reward rows, a YB amount and a GiftID each, in a Unity asset and builds dict from the
 * list after load for lookup by ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class YBRewardDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<YBRewardData>
	{
		public List<YBRewardData> list;
		public Dictionary<int, YBRewardData> dict;

		#region IDatas

		public List<YBRewardData> List
		{
			get { return this.list; }
			// dict is not rebuilt here.
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<int, YBRewardData>(this.list.Count);

			foreach(var item in this.list)
			{
				this.dict.Add(item.ID, item);
			}
		}

		#endregion
	}

	[Serializable]
	public class YBRewardData
	{
		public int ID;
		public int YB;
		public int GiftID;
	}
}
