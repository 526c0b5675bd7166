// Stand-in for the game's server, written from the client's code: reads the multipart form that
// ScreenShotScript.UploadFile posts to the bucket (WWWForm fields and one file part).
using System;
using System.Collections.Generic;
using System.Text;

public static class Multipart
{
	/// <summary>Field name to raw bytes; empty when the body is not multipart/form-data.</summary>
	public static Dictionary<string, byte[]> Parse(string contentType, byte[] body)
	{
		var fields = new Dictionary<string, byte[]>();
		int b = contentType == null ? -1 : contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
		if (b < 0) return fields;
		string boundary = contentType.Substring(b + 9).Split(';')[0].Trim().Trim('"');
		byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
		int pos = indexOf(body, delimiter, 0);
		while (pos >= 0) {
			int start = pos + delimiter.Length;
			if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
			int headerEnd = indexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
			int next = indexOf(body, delimiter, start);
			if (headerEnd < 0 || next < 0 || headerEnd > next) break;
			string headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
			int dataStart = headerEnd + 4, dataEnd = next - 2;	// the part ends with CRLF before the delimiter
			string name = param(headers, "name");
			if (name != null && dataEnd >= dataStart) fields[name] = body.AsSpan(dataStart, dataEnd - dataStart).ToArray();
			pos = next;
		}
		return fields;
	}

	static string param(string headers, string key)
	{
		foreach (string line in headers.Split("\r\n")) {
			if (!line.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase)) continue;
			foreach (string part in line.Split(';')) {
				string t = part.Trim();
				if (t.StartsWith(key + "=")) return t.Substring(key.Length + 1).Trim('"');
			}
		}
		return null;
	}

	static int indexOf(byte[] data, byte[] pattern, int from)
	{
		for (int i = from; i <= data.Length - pattern.Length; i++) {
			int j = 0;
			while (j < pattern.Length && data[i + j] == pattern[j]) j++;
			if (j == pattern.Length) return i;
		}
		return -1;
	}
}
