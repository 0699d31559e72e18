// Stand-in for the SimpleJSON library (not a package here), over System.Text.Json: a parsed tree of nodes.
// A missing key of an object reads as an empty node; text that is not JSON parses to null.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
	/// <summary>
	/// Parses text with System.Text.Json and copies the element tree into JSONClass, JSONArray and
	/// JSONData nodes. Numbers and booleans are kept as their raw text and null as an empty string,
	/// so the As getters parse that text when they are read.
	/// </summary>
	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			if (string.IsNullOrEmpty(text)) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(text))
					return JSONNode.From(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}

	public class JSONNode
	{
		/// <summary>The child of that key; null on a node that is not an object.</summary>
		public virtual JSONNode this[string key] { get { return null; } }
		public virtual JSONNode this[int index] { get { return null; } }
		public virtual string Value { get { return string.Empty; } }
		public virtual int Count { get { return 0; } }

		public int AsInt { get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (int)AsDouble; } }
		public float AsFloat { get { return (float)AsDouble; } }
		public double AsDouble { get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0; } }
		public bool AsBool { get { bool v; return bool.TryParse(Value, out v) ? v : AsInt != 0; } }
		public JSONArray AsArray { get { return this as JSONArray; } }
		public JSONClass AsObject { get { return this as JSONClass; } }

		public override string ToString() { return Value; }

		internal static JSONNode From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var obj = new JSONClass();
					foreach (JsonProperty p in e.EnumerateObject()) obj.Add(p.Name, From(p.Value));
					return obj;
				case JsonValueKind.Array:
					var arr = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray()) arr.Add(From(item));
					return arr;
				case JsonValueKind.String:
					return new JSONData(e.GetString());
				case JsonValueKind.Null:
					return new JSONData(string.Empty);
				default:
					return new JSONData(e.GetRawText());
			}
		}
	}

	public class JSONClass : JSONNode
	{
		readonly Dictionary<string, JSONNode> _Items = new Dictionary<string, JSONNode>();

		public void Add(string key, JSONNode node) { _Items[key] = node; }

		public override JSONNode this[string key]
		{
			get { JSONNode n; return _Items.TryGetValue(key, out n) ? n : new JSONNode(); }
		}
		public override int Count { get { return _Items.Count; } }
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> _Items = new List<JSONNode>();

		public void Add(JSONNode node) { _Items.Add(node); }

		public override JSONNode this[int index] { get { return index >= 0 && index < _Items.Count ? _Items[index] : new JSONNode(); } }
		public override int Count { get { return _Items.Count; } }
	}

	public class JSONData : JSONNode
	{
		readonly string _Value;

		public JSONData(string value) { _Value = value; }

		public override string Value { get { return _Value; } }
	}
}
