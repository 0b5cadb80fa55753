using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace PrinoroMiniJSON
{
	/// <summary>
	/// JSON text to and from plain objects. Deserialize gives Dictionary&lt;string,object&gt; for objects,
	/// List&lt;object&gt; for arrays, long for whole numbers, double otherwise, string, bool and null; it
	/// returns null for text that is not JSON. Serialize takes any IDictionary, IList, string, bool,
	/// number and null; other values are written as their ToString() string.
	/// </summary>
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		public static string Serialize(object obj)
		{
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					Write(obj, w);
				return System.Text.Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement v in e.EnumerateArray()) list.Add(ToObject(v));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		static void Write(object v, Utf8JsonWriter w)
		{
			if (v == null) w.WriteNullValue();
			else if (v is string || v is char) w.WriteStringValue(v.ToString());
			else if (v is bool b) w.WriteBooleanValue(b);
			else if (v is IDictionary dict)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry e in dict)
				{
					w.WritePropertyName(e.Key.ToString());
					Write(e.Value, w);
				}
				w.WriteEndObject();
			}
			else if (v is IList list)
			{
				w.WriteStartArray();
				foreach (object item in list) Write(item, w);
				w.WriteEndArray();
			}
			else if (v is float f) w.WriteNumberValue(f);
			else if (v is double d) w.WriteNumberValue(d);
			else if (v is Enum) w.WriteNumberValue(Convert.ToInt64(v));
			else if (v is IConvertible c && c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.Decimal) w.WriteNumberValue(Convert.ToDecimal(c));
			else w.WriteStringValue(v.ToString());
		}
	}
}
