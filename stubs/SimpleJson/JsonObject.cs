// Replacement for SimpleJson's JsonObject: a JSON object as a string-keyed dictionary; ToString() gives its JSON text.
using System.Collections.Generic;

namespace SimpleJson
{
	public class JsonObject : Dictionary<string, object>
	{
		public override string ToString()
		{
			return SimpleJson.SerializeObject(this);
		}
	}
}
