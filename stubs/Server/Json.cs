// Stand-in for the game's server, written from the client's code: JSON records and text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

/// <summary>
/// One JSON object. Keys are the client's field names (BaseData.SetFields matches them to the
/// non-public fields of the User*Data classes); values are int, long, short, string, bool, null,
/// lists or other records.
/// </summary>
public class Rec : Dictionary<string, object>
{
	public Rec() { }
	public Rec(IDictionary<string, object> other) : base(other) { }

	public long L(string key)
	{
		object v;
		if (!TryGetValue(key, out v) || v == null) return 0;
		if (v is string s) { long n; return long.TryParse(s, out n) ? n : 0; }
		if (v is bool b) return b ? 1 : 0;
		return Convert.ToInt64(v, CultureInfo.InvariantCulture);
	}
	public int I(string key) { return (int)L(key); }
	public string S(string key) { object v; return TryGetValue(key, out v) && v != null ? Convert.ToString(v, CultureInfo.InvariantCulture) : null; }
	public Rec Set(string key, object value) { this[key] = value; return this; }
	/// <summary>A copy with the data type code added, as DataManager.SetUserData dispatches on it.</summary>
	public Rec As(int type) { return new Rec(this).Set("type", type); }
}

public static class Json
{
	public static string Write(object value)
	{
		var sb = new StringBuilder();
		write(sb, value);
		return sb.ToString();
	}

	static void write(StringBuilder sb, object v)
	{
		switch (v) {
		case null: sb.Append("null"); break;
		case string s: str(sb, s); break;
		case bool b: sb.Append(b ? "true" : "false"); break;
		case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
		case float f: sb.Append(((double)f).ToString("R", CultureInfo.InvariantCulture)); break;
		case IDictionary<string, object> dic:
			sb.Append('{');
			bool first = true;
			foreach (var kv in dic) {
				if (!first) sb.Append(',');
				first = false;
				str(sb, kv.Key);
				sb.Append(':');
				write(sb, kv.Value);
			}
			sb.Append('}');
			break;
		case IEnumerable list:
			sb.Append('[');
			bool firstItem = true;
			foreach (object o in list) {
				if (!firstItem) sb.Append(',');
				firstItem = false;
				write(sb, o);
			}
			sb.Append(']');
			break;
		default: sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); break;
		}
	}

	static void str(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s) {
			switch (c) {
			case '"': sb.Append("\\\""); break;
			case '\\': sb.Append("\\\\"); break;
			case '\n': sb.Append("\\n"); break;
			case '\r': sb.Append("\\r"); break;
			case '\t': sb.Append("\\t"); break;
			default:
				if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
				break;
			}
		}
		sb.Append('"');
	}

	/// <summary>Reads JSON into Rec, List&lt;object&gt;, long, double, string, bool and null.</summary>
	public static object Read(string text)
	{
		using (var doc = JsonDocument.Parse(text)) {
			return convert(doc.RootElement);
		}
	}

	static object convert(JsonElement e)
	{
		switch (e.ValueKind) {
		case JsonValueKind.Object:
			var r = new Rec();
			foreach (var p in e.EnumerateObject()) r[p.Name] = convert(p.Value);
			return r;
		case JsonValueKind.Array:
			var l = new List<object>();
			foreach (var x in e.EnumerateArray()) l.Add(convert(x));
			return l;
		case JsonValueKind.String: return e.GetString();
		case JsonValueKind.Number: long n; return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
		case JsonValueKind.True: return true;
		case JsonValueKind.False: return false;
		default: return null;
		}
	}
}
