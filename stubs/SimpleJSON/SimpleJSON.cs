// Stand-in for the SimpleJSON library: JSONNode with the members src/ calls (Count, this[int],
// this[string], conversion to int and float), plus JSONNode.Parse to make nodes.
// Parsing is done by System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON {
	public class JSONNode {
		readonly List<string> names = new List<string>();
		readonly List<JSONNode> items = new List<JSONNode>();
		JsonValueKind kind = JsonValueKind.Null;
		string value;

		/// <summary>Parses the text; throws System.Text.Json.JsonException if it is not JSON.</summary>
		public static JSONNode Parse(string json) {
			using (JsonDocument doc = JsonDocument.Parse(json)) return From(doc.RootElement);
		}

		static JSONNode From(JsonElement e) {
			var n = new JSONNode { kind = e.ValueKind };
			if (e.ValueKind == JsonValueKind.Object)
				foreach (JsonProperty p in e.EnumerateObject()) { n.names.Add(p.Name); n.items.Add(From(p.Value)); }
			else if (e.ValueKind == JsonValueKind.Array)
				foreach (JsonElement c in e.EnumerateArray()) n.items.Add(From(c));
			else if (e.ValueKind == JsonValueKind.String) n.value = e.GetString();
			else if (e.ValueKind == JsonValueKind.Number) n.value = e.GetRawText();
			else if (e.ValueKind == JsonValueKind.True) n.value = "1";
			else if (e.ValueKind == JsonValueKind.False) n.value = "0";
			return n;
		}

		/// <summary>Elements of an array or members of an object; 0 for other nodes.</summary>
		public int Count { get { return items.Count; } }

		/// <summary>An element or member by position; a null node when out of range.</summary>
		public JSONNode this[int index] {
			get { return index >= 0 && index < items.Count ? items[index] : new JSONNode(); }
		}

		/// <summary>An object's member by name; a null node when missing.</summary>
		public JSONNode this[string name] {
			get {
				int i = kind == JsonValueKind.Object ? names.IndexOf(name) : -1;
				return i < 0 ? new JSONNode() : items[i];
			}
		}

		// Numbers, numeric strings and bools convert; anything else gives 0.
		double AsDouble() {
			double d;
			return value != null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
		}

		public static implicit operator int(JSONNode n) { return n == null ? 0 : (int)n.AsDouble(); }
		public static implicit operator float(JSONNode n) { return n == null ? 0f : (float)n.AsDouble(); }
	}
}
