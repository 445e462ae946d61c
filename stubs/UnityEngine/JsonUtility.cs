// Stand-in for Unity's UnityEngine.JsonUtility: real JSON by Unity's rules (public and [SerializeField] fields, no properties; nested [Serializable] classes, arrays and Lists; enums as numbers).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const int MaxDepth = 10;
		static readonly Assembly Engine = typeof(JsonUtility).Assembly;
		static readonly ConcurrentDictionary<Type, List<FieldInfo>> FieldCache = new ConcurrentDictionary<Type, List<FieldInfo>>();

		public static string ToJson(object obj)
		{
			if (obj == null) return string.Empty;
			if (!IsComposite(obj.GetType())) return "{}";
			MemoryStream ms = new MemoryStream();
			using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, obj, 0);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			// A MonoBehaviour type is created here like any other, while Unity's FromJson throws
			// an ArgumentException for it and requires FromJsonOverwrite.
			object target = New(type);
			FromJsonOverwrite(json, target);
			return target;
		}

		/// <summary>
		/// Private in this stub, unlike Unity, where FromJsonOverwrite is a public method for
		/// filling an existing object.
		/// </summary>
		static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			JsonDocument doc;
			try { doc = JsonDocument.Parse(json); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
			using (doc)
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
				ReadObject(doc.RootElement, objectToOverwrite);
			}
		}

		// The serialized fields, base class first; the engine's own classes (MonoBehaviour...) add none.
		static List<FieldInfo> Fields(Type type) { return FieldCache.GetOrAdd(type, FindFields); }

		static List<FieldInfo> FindFields(Type type)
		{
			List<FieldInfo> fields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && (t.Assembly != Engine || t.IsValueType); t = t.BaseType)
			{
				List<FieldInfo> own = new List<FieldInfo>();
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Supported(f.FieldType, false))
						own.Add(f);
				fields.InsertRange(0, own);
			}
			return fields;
		}

		static bool IsComposite(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || t.IsInterface || t.IsAbstract || t.IsGenericType || t == typeof(decimal)) return false;
			return !typeof(Object).IsAssignableFrom(t) || typeof(MonoBehaviour).IsAssignableFrom(t);
		}

		static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		}

		static bool Supported(Type t, bool element)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			Type e = ElementType(t);
			if (e != null) return !element && Supported(e, true);
			if (typeof(Object).IsAssignableFrom(t) || !IsComposite(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Assembly == Engine);
		}

		static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		static void WriteObject(Utf8JsonWriter w, object obj, int depth)
		{
			w.WriteStartObject();
			if (depth <= MaxDepth)
				foreach (FieldInfo f in Fields(obj.GetType()))
				{
					w.WritePropertyName(f.Name);
					WriteValue(w, f.FieldType, f.GetValue(obj), depth + 1);
				}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
		{
			if (t == typeof(string)) w.WriteStringValue((string)v ?? string.Empty);
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t == typeof(float) || t == typeof(double))
			{
				double d = Convert.ToDouble(v);
				if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteNumberValue(0);
				else if (t == typeof(float)) w.WriteNumberValue((float)v);
				else w.WriteNumberValue(d);
			}
			else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
			else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
			else if (ElementType(t) != null)
			{
				Type e = ElementType(t);
				w.WriteStartArray();
				if (v != null) foreach (object item in (IEnumerable)v) WriteValue(w, e, item, depth);
				w.WriteEndArray();
			}
			// Unity has no null for a serializable class: it writes the class's defaults.
			else WriteObject(w, v ?? New(t), depth);
		}

		static void ReadObject(JsonElement json, object target)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				JsonElement v;
				object value;
				if (json.TryGetProperty(f.Name, out v) && TryRead(v, f.FieldType, f.GetValue(target), out value))
					f.SetValue(target, value);
			}
		}

		// A value of the wrong kind leaves the field as it was.
		static bool TryRead(JsonElement v, Type t, object current, out object value)
		{
			value = null;
			JsonValueKind k = v.ValueKind;
			if (t == typeof(string))
			{
				if (k == JsonValueKind.String) value = v.GetString();
				return k == JsonValueKind.String || k == JsonValueKind.Null;
			}
			if (t == typeof(bool))
			{
				if (k != JsonValueKind.True && k != JsonValueKind.False) return false;
				value = k == JsonValueKind.True;
				return true;
			}
			if (t.IsPrimitive || t.IsEnum)
			{
				double d;
				if (k == JsonValueKind.Number) d = v.GetDouble();
				else if (k != JsonValueKind.String || !double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return false;
				if (t.IsEnum) value = Enum.ToObject(t, (long)d);
				else if (t == typeof(float) || t == typeof(double)) value = Convert.ChangeType(d, t);
				else
				{
					long l;
					value = Convert.ChangeType(k == JsonValueKind.Number && v.TryGetInt64(out l) ? l : (long)d, t);
				}
				return true;
			}
			Type e = ElementType(t);
			if (e != null)
			{
				if (k != JsonValueKind.Array) return false;
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
				foreach (JsonElement item in v.EnumerateArray())
				{
					object x;
					list.Add(TryRead(item, e, null, out x) && x != null ? x : (e.IsValueType ? Activator.CreateInstance(e) : e == typeof(string) ? null : New(e)));
				}
				if (t.IsArray)
				{
					Array a = Array.CreateInstance(e, list.Count);
					list.CopyTo(a, 0);
					value = a;
				}
				else value = list;
				return true;
			}
			if (k != JsonValueKind.Object) return false;
			value = current ?? New(t);
			ReadObject(v, value);
			return true;
		}
	}
}
