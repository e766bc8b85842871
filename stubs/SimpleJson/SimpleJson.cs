// Replacement for SimpleJson's static SimpleJson class: JSON text to JsonObject/JsonArray values and back, through System.Text.Json.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJson
{
	public static class SimpleJson
	{
		static readonly JsonDocumentOptions readOptions = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip,
		};

		static readonly JsonWriterOptions writeOptions = new JsonWriterOptions
		{
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
		};

		// Objects come back as JsonObject, arrays as JsonArray, numbers as long when integral, else double.
		public static object DeserializeObject(string json)
		{
			using (JsonDocument document = JsonDocument.Parse(json, readOptions))
			{
				return ToValue(document.RootElement);
			}
		}

		/// <summary>
		/// The parsed value is handed back only when it already is a T, and anything else throws,
		/// whereas SimpleJson's own generic version builds a T from the JSON through its serializer
		/// strategy.
		/// </summary>
		public static T DeserializeObject<T>(string json)
		{
			object value = DeserializeObject(json);
			if (value == null)
				return default(T);
			if (value is T)
				return (T)value;
			throw new InvalidCastException("JSON text is a " + value.GetType().Name + ", not a " + typeof(T).Name);
		}

		public static string SerializeObject(object value)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, writeOptions))
				{
					Write(writer, value);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static object ToValue(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					JsonObject obj = new JsonObject();
					foreach (JsonProperty property in element.EnumerateObject())
						obj[property.Name] = ToValue(property.Value);
					return obj;
				case JsonValueKind.Array:
					JsonArray array = new JsonArray();
					foreach (JsonElement item in element.EnumerateArray())
						array.Add(ToValue(item));
					return array;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					if (element.TryGetInt64(out whole))
						return whole;
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		static void Write(Utf8JsonWriter writer, object value)
		{
			if (value == null)
			{
				writer.WriteNullValue();
			}
			else if (value is string || value is char)
			{
				writer.WriteStringValue(value.ToString());
			}
			else if (value is bool)
			{
				writer.WriteBooleanValue((bool)value);
			}
			else if (value is Enum)
			{
				writer.WriteNumberValue(Convert.ToInt64(value));
			}
			else if (value is float)
			{
				float f = (float)value;
				if (float.IsNaN(f) || float.IsInfinity(f))
					writer.WriteNullValue();
				else
					writer.WriteNumberValue(f);
			}
			else if (value is double)
			{
				double d = (double)value;
				if (double.IsNaN(d) || double.IsInfinity(d))
					writer.WriteNullValue();
				else
					writer.WriteNumberValue(d);
			}
			else if (value is decimal)
			{
				writer.WriteNumberValue((decimal)value);
			}
			else if (value is ulong)
			{
				writer.WriteNumberValue((ulong)value);
			}
			else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
			{
				writer.WriteNumberValue(Convert.ToInt64(value));
			}
			else if (value is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				writer.WriteStartArray();
				foreach (object item in (IEnumerable)value)
					Write(writer, item);
				writer.WriteEndArray();
			}
			else
			{
				// Any other object is written as its ToString() text, where SimpleJson's own
				// serializer writes a class's public fields and properties as a JSON object.
				writer.WriteStringValue(value.ToString());
			}
		}
	}
}
