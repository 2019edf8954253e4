// Stand-in for VoxelBusters Runtime Serialization (RSManager and its attributes): saves
// [RuntimeSerializable] objects as a JSON string in PlayerPrefs and fills a given object back from it.
// Written for the members src/ calls: [RuntimeSerializable], [RuntimeSerializable(null, true, false)],
// [RuntimeSerializeField], RSManager.Serialize(obj, key, eSaveTarget.PLAYER_PREFS),
// RSManager.Deserialize(key, target).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace VoxelBusters.RuntimeSerialization {
	/// <summary>Marks a class whose fields RSManager saves: by default its public fields and the
	/// ones marked [RuntimeSerializeField].</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
	public sealed class RuntimeSerializableAttribute : Attribute {
		public Type ObjectType { get; private set; }
		public bool SerializeAllPublicFields { get; private set; }
		public bool SerializeAllNonPublicFields { get; private set; }

		public RuntimeSerializableAttribute() : this(null, true, false) { }
		public RuntimeSerializableAttribute(Type objectType, bool serializeAllPublicFields, bool serializeAllNonPublicFields) {
			ObjectType = objectType;
			SerializeAllPublicFields = serializeAllPublicFields;
			SerializeAllNonPublicFields = serializeAllNonPublicFields;
		}
	}

	/// <summary>Marks a field (usually private) that RSManager saves.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RuntimeSerializeFieldAttribute : Attribute { }

	public enum eSaveTarget { PLAYER_PREFS }

	public static class RSManager {
		const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Saves obj under key (the whole object graph as one JSON string).</summary>
		public static void Serialize(object obj, string key, eSaveTarget target) {
			if (obj == null) { Debug.LogError("RSManager: nothing to serialize for key " + key); return; }
			if (Attr(obj.GetType()) == null) { Debug.LogError("RSManager: " + obj.GetType().Name + " is not [RuntimeSerializable]"); return; }
			var stream = new MemoryStream();
			using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteValue(w, obj);
			string json = Encoding.UTF8.GetString(stream.ToArray());
			if (target == eSaveTarget.PLAYER_PREFS) PlayerPrefs.SetString(key, json);
		}

		/// <summary>Fills target from what was saved under key and returns it. A null target is created
		/// first. When nothing is saved under key (or it cannot be read), target is left as it is.</summary>
		public static T Deserialize<T>(string key, T target) {
			object obj = target;
			Type type = obj != null ? obj.GetType() : typeof(T);
			if (!PlayerPrefs.HasKey(key)) return target;
			try {
				using (JsonDocument doc = JsonDocument.Parse(PlayerPrefs.GetString(key, string.Empty))) {
					if (doc.RootElement.ValueKind != JsonValueKind.Object) return target;
					if (obj == null) obj = Activator.CreateInstance(type, true);
					Fill(obj, doc.RootElement);
				}
			} catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException || e is OverflowException) {
				Debug.LogError("RSManager: could not read the data saved under " + key + ": " + e.Message);
			}
			return (T)obj;
		}

		static RuntimeSerializableAttribute Attr(Type t) {
			return (RuntimeSerializableAttribute)Attribute.GetCustomAttribute(t, typeof(RuntimeSerializableAttribute), true);
		}

		// The fields saved for a type, base classes first: public ones when the attribute says so,
		// non-public ones when it says so or when they carry [RuntimeSerializeField].
		static List<FieldInfo> Fields(Type type) {
			var fields = new List<FieldInfo>();
			var chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
			foreach (Type t in chain) {
				RuntimeSerializableAttribute a = Attr(t) ?? new RuntimeSerializableAttribute();
				foreach (FieldInfo f in t.GetFields(Instance)) {
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)) continue;
					bool marked = f.IsDefined(typeof(RuntimeSerializeFieldAttribute), false);
					if (f.IsPublic ? a.SerializeAllPublicFields || marked : a.SerializeAllNonPublicFields || marked) fields.Add(f);
				}
			}
			return fields;
		}

		static Type ListItemType(Type t) {
			if (t.IsArray) return t.GetElementType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			return null;
		}

		static void WriteValue(Utf8JsonWriter w, object v) {
			if (v == null) { w.WriteNullValue(); return; }
			Type t = v.GetType();
			if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
			switch (Type.GetTypeCode(t)) {
				case TypeCode.String: w.WriteStringValue((string)v); return;
				case TypeCode.Char: w.WriteStringValue(v.ToString()); return;
				case TypeCode.Boolean: w.WriteBooleanValue((bool)v); return;
				case TypeCode.Single: w.WriteNumberValue((float)v); return;
				case TypeCode.Double: w.WriteNumberValue((double)v); return;
				case TypeCode.Decimal: w.WriteNumberValue((decimal)v); return;
				case TypeCode.UInt64: w.WriteNumberValue((ulong)v); return;
				case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
				case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64:
					w.WriteNumberValue(Convert.ToInt64(v)); return;
			}
			if (ListItemType(t) != null) {
				w.WriteStartArray();
				foreach (object item in (IEnumerable)v) WriteValue(w, item);
				w.WriteEndArray();
				return;
			}
			if (Attr(t) == null) {
				Debug.LogError("RSManager: " + t.Name + " is not [RuntimeSerializable]; saved as null");
				w.WriteNullValue();
				return;
			}
			w.WriteStartObject();
			foreach (FieldInfo f in Fields(t)) { w.WritePropertyName(f.Name); WriteValue(w, f.GetValue(v)); }
			w.WriteEndObject();
		}

		// Sets each saved field that the object still has; fields missing from the data keep their values.
		static void Fill(object obj, JsonElement e) {
			foreach (FieldInfo f in Fields(obj.GetType())) {
				JsonElement v;
				if (e.TryGetProperty(f.Name, out v)) f.SetValue(obj, ReadValue(v, f.FieldType));
			}
		}

		static object ReadValue(JsonElement e, Type t) {
			if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
			switch (Type.GetTypeCode(t)) {
				case TypeCode.String: return e.GetString();
				case TypeCode.Char: string s = e.GetString(); return s.Length > 0 ? s[0] : '\0';
				case TypeCode.Boolean: return e.GetBoolean();
				case TypeCode.Single: return e.GetSingle();
				case TypeCode.Double: return e.GetDouble();
				case TypeCode.Decimal: return e.GetDecimal();
				case TypeCode.UInt64: return e.GetUInt64();
				case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
				case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64:
					return Convert.ChangeType(e.GetInt64(), t);
			}
			Type itemType = ListItemType(t);
			if (itemType != null) {
				var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
				foreach (JsonElement c in e.EnumerateArray()) items.Add(ReadValue(c, itemType));
				if (!t.IsArray) return items;
				Array array = Array.CreateInstance(itemType, items.Count);
				items.CopyTo(array, 0);
				return array;
			}
			object obj = Activator.CreateInstance(t, true);
			Fill(obj, e);
			return obj;
		}
	}
}

namespace VoxelBusters.Utility {
	// src/ has `using VoxelBusters.Utility;` but uses nothing from it; a namespace exists only if a
	// type is declared in it.
	static class NamespacePlaceholder { }
}
