// Stand-in for the JSONObject library (a JSON parser for Unity): a parsed JSON node
// with the members src/ calls: new JSONObject(string), keys, list, GetField, this[string] and
// ToString(). Parsing is done by System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using UnityEngine;

public class JSONObject {
	enum Kind { Null, Object, Array, String, Number, Bool }

	Kind kind;
	string text;   // a string's value, a number's JSON text, or "true"/"false"

	/// <summary>Member names of an object, in document order (empty for other nodes).</summary>
	public List<string> keys = new List<string>();
	/// <summary>Member values of an object (same order as keys) or elements of an array.</summary>
	public List<JSONObject> list = new List<JSONObject>();

	JSONObject() { }

	/// <summary>Parses the text. Text that is not JSON gives a null node and a warning.</summary>
	public JSONObject(string json) {
		if (string.IsNullOrEmpty(json)) return;
		try {
			var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			using (JsonDocument doc = JsonDocument.Parse(EscapeRawControlChars(json), options)) Read(doc.RootElement);
		} catch (JsonException e) {
			Debug.LogWarning("JSONObject: improper JSON formatting: " + e.Message);
			kind = Kind.Null; keys.Clear(); list.Clear();
		}
	}

	void Read(JsonElement e) {
		switch (e.ValueKind) {
			case JsonValueKind.Object:
				kind = Kind.Object;
				foreach (JsonProperty p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(From(p.Value)); }
				break;
			case JsonValueKind.Array:
				kind = Kind.Array;
				foreach (JsonElement c in e.EnumerateArray()) list.Add(From(c));
				break;
			case JsonValueKind.String: kind = Kind.String; text = e.GetString(); break;
			case JsonValueKind.Number: kind = Kind.Number; text = e.GetRawText(); break;
			case JsonValueKind.True: kind = Kind.Bool; text = "true"; break;
			case JsonValueKind.False: kind = Kind.Bool; text = "false"; break;
			default: kind = Kind.Null; break;
		}
	}

	static JSONObject From(JsonElement e) { var o = new JSONObject(); o.Read(e); return o; }

	/// <summary>The value of an object's member, or null if there is no such member.</summary>
	public JSONObject GetField(string name) {
		if (kind != Kind.Object) return null;
		int i = keys.IndexOf(name);
		return i < 0 ? null : list[i];
	}

	public JSONObject this[string name] { get { return GetField(name); } }

	/// <summary>The node as compact JSON: a string keeps its quotes, a number is its JSON text.</summary>
	public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

	void Write(StringBuilder sb) {
		switch (kind) {
			case Kind.Object:
				sb.Append('{');
				for (int i = 0; i < list.Count; i++) {
					if (i > 0) sb.Append(',');
					Quote(sb, keys[i]); sb.Append(':'); list[i].Write(sb);
				}
				sb.Append('}');
				break;
			case Kind.Array:
				sb.Append('[');
				for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); list[i].Write(sb); }
				sb.Append(']');
				break;
			case Kind.String: Quote(sb, text); break;
			case Kind.Number: case Kind.Bool: sb.Append(text); break;
			default: sb.Append("null"); break;
		}
	}

	// JSON string escaping that leaves every printable character (accents, emoji, ...) as it is.
	static void Quote(StringBuilder sb, string s) {
		sb.Append('"');
		foreach (char c in s) {
			switch (c) {
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
					else sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}

	// src/ runs Regex.Unescape over Firebase's raw JSON before parsing it, which turns "\n" inside
	// strings into real line breaks. Those are escaped again here so that the strict parser takes them.
	static string EscapeRawControlChars(string json) {
		StringBuilder sb = null;
		bool inString = false, escaped = false;
		for (int i = 0; i < json.Length; i++) {
			char c = json[i];
			if (inString && c < ' ') {
				if (sb == null) sb = new StringBuilder(json, 0, i, json.Length + 16);
				sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
				escaped = false;
				continue;
			}
			if (inString) {
				if (escaped) escaped = false;
				else if (c == '\\') escaped = true;
				else if (c == '"') inString = false;
			} else if (c == '"') inString = true;
			if (sb != null) sb.Append(c);
		}
		return sb == null ? json : sb.ToString();
	}
}
