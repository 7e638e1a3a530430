// Stand-in for SimpleJSON (a small JSON reader/writer library): a real JSON parser and writer with the members the
// game calls. JSON.Parse gives null for empty or malformed text. A missing key or index (or a key asked of a
// non-object) gives a "missing" node: it equals null, reads as "" / 0 / false, converts to a null string and has no
// children. A JSON null literal behaves the same but writes "null". Numbers keep their text; they are read with the
// invariant culture. ToString() writes compact JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SimpleJSON
{
	/// <summary>
	/// JSON.Parse hands the text to JSONNode.Parse, whose Parser reads values recursively into
	/// JSONClass, JSONArray and JSONData nodes and returns null unless exactly one value fills the
	/// text; any lookup that misses returns the shared JSONMissing node, and ToString walks the
	/// tree through each node's Write.
	/// </summary>
	public static class JSON
	{
		public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
	}

	public abstract class JSONNode
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public virtual JSONNode this[string aKey] { get { return JSONMissing.Instance; } }
		public virtual JSONNode this[int aIndex] { get { return JSONMissing.Instance; } }
		public virtual string Value { get { return ""; } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
		public virtual IEnumerable<string> Keys { get { yield break; } }
		// Anything but an array reads as an empty array, so the game's loops over a missing list run zero times.
		public virtual JSONArray AsArray { get { return new JSONArray(); } }
		internal virtual bool IsNull { get { return false; } }
		internal virtual bool IsContainer { get { return false; } }

		public int AsInt
		{
			get
			{
				int i; double d;
				if (int.TryParse(Value, NumberStyles.Integer, Inv, out i)) return i;
				if (double.TryParse(Value, NumberStyles.Float, Inv, out d) && d > int.MinValue && d < int.MaxValue) return (int)d;
				return 0;
			}
		}
		public float AsFloat { get { float f; return float.TryParse(Value, NumberStyles.Float, Inv, out f) ? f : 0f; } }
		public double AsDouble { get { double d; return double.TryParse(Value, NumberStyles.Float, Inv, out d) ? d : 0.0; } }
		/// <summary>
		/// Numeric text counts as true here only when its value is non-zero, so "0" gives false;
		/// SimpleJSON's AsBool tries bool.TryParse and otherwise returns true for any non-empty
		/// text, so "0" gives true there.
		/// </summary>
		public bool AsBool
		{
			get
			{
				bool b; double d;
				if (bool.TryParse(Value, out b)) return b;
				if (double.TryParse(Value, NumberStyles.Float, Inv, out d)) return d != 0;
				return !string.IsNullOrEmpty(Value);
			}
		}

		internal abstract void Write(StringBuilder sb);
		public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

		public static implicit operator string(JSONNode d) { return (object)d == null || d.IsNull ? null : d.Value; }
		public static implicit operator JSONNode(string s) { return s == null ? null : new JSONData(s, JSONData.Kind.String); }

		// null matches a missing node or a JSON null; a string matches a value node with that text.
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null) return (object)a == null || a.IsNull;
			if ((object)a == null) return b is JSONNode && ((JSONNode)b).IsNull;
			string s = b as string;
			if (s != null) return !a.IsContainer && !a.IsNull && a.Value == s;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static JSONNode Parse(string aJSON)
		{
			if (aJSON == null) return null;
			var p = new Parser(aJSON);
			try
			{
				p.SkipWs();
				if (p.AtEnd) return null;
				JSONNode n = p.ReadValue();
				p.SkipWs();
				return p.AtEnd ? n : null;
			}
			catch (FormatException) { return null; }
		}

		internal static void WriteString(StringBuilder sb, string s)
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
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4", Inv));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		static readonly Regex NumberText = new Regex(@"^-?(0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?$");

		sealed class Parser
		{
			readonly string s;
			int i;
			public Parser(string text) { s = text; if (s.Length > 0 && s[0] == '\uFEFF') i = 1; }
			public bool AtEnd { get { return i >= s.Length; } }
			static FormatException Bad() { return new FormatException(); }
			public void SkipWs() { while (i < s.Length && (s[i] == ' ' || s[i] == '\t' || s[i] == '\n' || s[i] == '\r')) i++; }
			char Peek() { if (i >= s.Length) throw Bad(); return s[i]; }
			void Expect(string word) { if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0) throw Bad(); i += word.Length; }

			public JSONNode ReadValue()
			{
				SkipWs();
				char c = Peek();
				switch (c)
				{
					case '{': return ReadObject();
					case '[': return ReadArray();
					case '"': return new JSONData(ReadString(), JSONData.Kind.String);
					case 't': Expect("true"); return new JSONData("true", JSONData.Kind.Bool);
					case 'f': Expect("false"); return new JSONData("false", JSONData.Kind.Bool);
					case 'n': Expect("null"); return new JSONData("", JSONData.Kind.Null);
				}
				if (c == '-' || (c >= '0' && c <= '9')) return ReadNumber();
				throw Bad();
			}

			JSONNode ReadObject()
			{
				var o = new JSONClass();
				i++;
				SkipWs();
				if (Peek() == '}') { i++; return o; }
				while (true)
				{
					SkipWs();
					if (Peek() != '"') throw Bad();
					string key = ReadString();
					SkipWs();
					if (Peek() != ':') throw Bad();
					i++;
					o.Set(key, ReadValue());
					SkipWs();
					char c = Peek(); i++;
					if (c == '}') return o;
					if (c != ',') throw Bad();
				}
			}

			JSONNode ReadArray()
			{
				var a = new JSONArray();
				i++;
				SkipWs();
				if (Peek() == ']') { i++; return a; }
				while (true)
				{
					a.list.Add(ReadValue());
					SkipWs();
					char c = Peek(); i++;
					if (c == ']') return a;
					if (c != ',') throw Bad();
				}
			}

			string ReadString()
			{
				var sb = new StringBuilder();
				i++;
				while (true)
				{
					char c = Peek(); i++;
					if (c == '"') return sb.ToString();
					if (c != '\\') { sb.Append(c); continue; }
					char e = Peek(); i++;
					switch (e)
					{
						case '"': case '\\': case '/': sb.Append(e); break;
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'n': sb.Append('\n'); break;
						case 'r': sb.Append('\r'); break;
						case 't': sb.Append('\t'); break;
						case 'u':
							int code;
							if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier, Inv, out code)) throw Bad();
							sb.Append((char)code); i += 4; break;
						default: throw Bad();
					}
				}
			}

			JSONNode ReadNumber()
			{
				int start = i;
				while (i < s.Length && "+-.eE0123456789".IndexOf(s[i]) >= 0) i++;
				string text = s.Substring(start, i - start);
				if (!NumberText.IsMatch(text)) throw Bad();
				return new JSONData(text, JSONData.Kind.Number);
			}
		}
	}

	// A string, number, true/false or null value.
	public class JSONData : JSONNode
	{
		internal enum Kind { String, Number, Bool, Null }
		readonly string value;
		readonly Kind kind;
		internal JSONData(string aValue, Kind aKind) { value = aValue; kind = aKind; }
		public override string Value { get { return value; } }
		internal override bool IsNull { get { return kind == Kind.Null; } }
		internal override void Write(StringBuilder sb)
		{
			if (kind == Kind.String) WriteString(sb, value);
			else sb.Append(kind == Kind.Null ? "null" : value);
		}
	}

	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		internal readonly List<JSONNode> list = new List<JSONNode>();
		public override JSONNode this[int aIndex] { get { return aIndex >= 0 && aIndex < list.Count ? list[aIndex] : JSONMissing.Instance; } }
		public override int Count { get { return list.Count; } }
		public override IEnumerable<JSONNode> Childs { get { return list; } }
		public override JSONArray AsArray { get { return this; } }
		internal override bool IsContainer { get { return true; } }
		public IEnumerator<JSONNode> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int k = 0; k < list.Count; k++) { if (k > 0) sb.Append(','); list[k].Write(sb); }
			sb.Append(']');
		}
	}

	// A JSON object; keys keep their order of appearance (a repeated key keeps its first place, last value).
	public class JSONClass : JSONNode
	{
		readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();
		readonly List<string> order = new List<string>();
		internal void Set(string key, JSONNode value) { if (!dict.ContainsKey(key)) order.Add(key); dict[key] = value; }
		public override JSONNode this[string aKey] { get { JSONNode n; return aKey != null && dict.TryGetValue(aKey, out n) ? n : JSONMissing.Instance; } }
		public override JSONNode this[int aIndex] { get { return aIndex >= 0 && aIndex < order.Count ? dict[order[aIndex]] : JSONMissing.Instance; } }
		public override int Count { get { return order.Count; } }
		public override IEnumerable<JSONNode> Childs { get { foreach (string k in order) yield return dict[k]; } }
		public override IEnumerable<string> Keys { get { return order; } }
		internal override bool IsContainer { get { return true; } }
		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int k = 0; k < order.Count; k++)
			{
				if (k > 0) sb.Append(',');
				WriteString(sb, order[k]);
				sb.Append(':');
				dict[order[k]].Write(sb);
			}
			sb.Append('}');
		}
	}

	sealed class JSONMissing : JSONNode
	{
		internal static readonly JSONMissing Instance = new JSONMissing();
		internal override bool IsNull { get { return true; } }
		internal override void Write(StringBuilder sb) { }
	}
}
