/*
 * Turns serialized text rows into a string-to-string map from Key to Text after Unity loads the
 * asset. Row IDs are not kept in dict.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
	public class TextDatas : ScriptableObject, ISerializationCallbackReceiver, IDatas<TextData>
	{
		public List<TextData> list;
		public Dictionary<string, string> dict;

		#region IDatas

		public List<TextData> List
		{
			get { return this.list; }
			set { this.list = value; }
		}

		public void OnBeforeSerialize()
		{ }

		public void OnAfterDeserialize()
		{
			this.dict = new Dictionary<string, string>(this.list.Count);

			foreach(var item in this.list)
			{
				// The indexer overwrites rather than throws, so when two rows share a Key the
				// later row's Text wins. A null Key throws.
				this.dict[item.Key] = item.Text;
			}
		}

		#endregion
	}

	[Serializable]
	public class TextData
	{
		public int ID;
		public string Key;
		public string Text;
	}
}
