// Stand-in for the MiniJSON plug-in, written from its callers (ConnectionBase.cs; BaseData and
// DataManager unbox what it returns). Built on System.Text.Json. Deserialize gives objects as
// Dictionary<string,object>, arrays as List<object>, whole numbers as long, fractions as double,
// strings, bools and null; it returns null for invalid JSON. Serialize writes those kinds back
// (and other numbers, IDictionary, IList/IEnumerable; any other value as its ToString()).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (var doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) d[p.Name] = ToObject(p.Value);
					return d;
				case JsonValueKind.Array:
					var l = new List<object>();
					foreach (var v in e.EnumerateArray()) l.Add(ToObject(v));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long n) ? n : (object)e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (var ms = new MemoryStream())
			{
				using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					Write(w, obj);
				return System.Text.Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object o)
		{
			switch (o)
			{
				case null: w.WriteNullValue(); break;
				case string s: w.WriteStringValue(s); break;
				case char c: w.WriteStringValue(c.ToString()); break;
				case bool b: w.WriteBooleanValue(b); break;
				case float f: w.WriteNumberValue(f); break;
				case double v: w.WriteNumberValue(v); break;
				case decimal m: w.WriteNumberValue(m); break;
				case ulong u: w.WriteNumberValue(u); break;
				case sbyte or byte or short or ushort or int or uint or long: w.WriteNumberValue(Convert.ToInt64(o)); break;
				case IDictionary dict:
					w.WriteStartObject();
					foreach (DictionaryEntry kv in dict) { w.WritePropertyName(kv.Key.ToString()); Write(w, kv.Value); }
					w.WriteEndObject();
					break;
				case IEnumerable list:
					w.WriteStartArray();
					foreach (var item in list) Write(w, item);
					w.WriteEndArray();
					break;
				default: w.WriteStringValue(o.ToString()); break;
			}
		}
	}
}
