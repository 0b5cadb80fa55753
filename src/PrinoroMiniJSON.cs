using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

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
				int i = 0;
				object value = Parse(json, ref i);
				SkipSpace(json, ref i);
				return i == json.Length ? value : null;
			}
			catch (FormatException) { return null; }
			catch (IndexOutOfRangeException) { return null; }
		}

		public static string Serialize(object obj)
		{
			StringBuilder sb = new StringBuilder();
			Write(obj, sb);
			return sb.ToString();
		}

		static void SkipSpace(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
		}

		static object Parse(string s, ref int i)
		{
			SkipSpace(s, ref i);
			char c = s[i];
			if (c == '{')
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				i++;
				SkipSpace(s, ref i);
				if (s[i] == '}') { i++; return dict; }
				while (true)
				{
					SkipSpace(s, ref i);
					if (s[i] != '"') throw new FormatException();
					string key = ParseString(s, ref i);
					SkipSpace(s, ref i);
					if (s[i++] != ':') throw new FormatException();
					dict[key] = Parse(s, ref i);
					SkipSpace(s, ref i);
					char d = s[i++];
					if (d == '}') return dict;
					if (d != ',') throw new FormatException();
				}
			}
			if (c == '[')
			{
				List<object> list = new List<object>();
				i++;
				SkipSpace(s, ref i);
				if (s[i] == ']') { i++; return list; }
				while (true)
				{
					list.Add(Parse(s, ref i));
					SkipSpace(s, ref i);
					char d = s[i++];
					if (d == ']') return list;
					if (d != ',') throw new FormatException();
				}
			}
			if (c == '"') return ParseString(s, ref i);
			if (Word(s, ref i, "true")) return true;
			if (Word(s, ref i, "false")) return false;
			if (Word(s, ref i, "null")) return null;
			int start = i;
			while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
			string num = s.Substring(start, i - start);
			if (num.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(num, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long l))
				return l;
			return double.Parse(num, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		static bool Word(string s, ref int i, string word)
		{
			if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0) return false;
			i += word.Length;
			return true;
		}

		static string ParseString(string s, ref int i)
		{
			StringBuilder sb = new StringBuilder();
			i++;
			while (true)
			{
				char c = s[i++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				c = s[i++];
				switch (c)
				{
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u': sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
					default: sb.Append(c); break;
				}
			}
		}

		static void Write(object v, StringBuilder sb)
		{
			if (v == null) sb.Append("null");
			else if (v is string || v is char) WriteString(v.ToString(), sb);
			else if (v is bool b) sb.Append(b ? "true" : "false");
			else if (v is IDictionary dict)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry e in dict)
				{
					if (!first) sb.Append(',');
					first = false;
					WriteString(e.Key.ToString(), sb);
					sb.Append(':');
					Write(e.Value, sb);
				}
				sb.Append('}');
			}
			else if (v is IList list)
			{
				sb.Append('[');
				for (int n = 0; n < list.Count; n++)
				{
					if (n > 0) sb.Append(',');
					Write(list[n], sb);
				}
				sb.Append(']');
			}
			else if (v is float f) sb.Append(f.ToString("R", CultureInfo.InvariantCulture));
			else if (v is double d) sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
			else if (v is Enum) sb.Append(Convert.ToInt64(v));
			else if (v is IConvertible c && c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.Decimal)
				sb.Append(c.ToString(CultureInfo.InvariantCulture));
			else WriteString(v.ToString(), sb);
		}

		static void WriteString(string s, StringBuilder sb)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
