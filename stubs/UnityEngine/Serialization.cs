// Stand-in for Unity's serialization of script fields: defaults on AddComponent and copies for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialization
	{
		const int MaxDepth = 7;
		static readonly Dictionary<(Type, bool), FieldInfo[]> cache = new Dictionary<(Type, bool), FieldInfo[]>();
		static readonly Type[] engineBases = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object), typeof(object) };

		// The fields Unity serializes (public or [SerializeField], of a serializable type), or every field when
		// serializedOnly is false (the engine's own components); the engine's bookkeeping fields are left out.
		internal static FieldInfo[] Fields(Type type, bool serializedOnly)
		{
			if (cache.TryGetValue((type, serializedOnly), out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && !engineBases.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!serializedOnly || (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)))
						list.Add(f);
			return cache[(type, serializedOnly)] = list.ToArray();
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
			if (t.Assembly == typeof(Object).Assembly) return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
		}
		static bool IsElement(Type t) { return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t); }
		static bool IsPlainClass(Type t) { return t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && !typeof(IList).IsAssignableFrom(t); }

		// As Unity leaves a new script: null arrays empty, null lists new, null strings "", null [Serializable]
		// class fields a new instance; references to Unity objects stay null.
		internal static void Defaults(object target, int depth)
		{
			if (depth > MaxDepth) return;
			foreach (FieldInfo f in Fields(target.GetType(), true))
			{
				Type t = f.FieldType;
				object value = f.GetValue(target);
				if (value == null)
				{
					if (t == typeof(string)) value = "";
					else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
					else if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) continue;
					else value = Activator.CreateInstance(t, true);
					f.SetValue(target, value);
				}
				if (IsPlainClass(t) && t.Assembly != typeof(Object).Assembly) Defaults(value, depth + 1);
			}
		}

		// A copy of a serialized value for Instantiate: objects of the copied tree remapped, arrays, lists and
		// [Serializable] class instances copied.
		internal static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return Object.Remap(o, map);
				case string _: return value;
				case Array a:
					var array = (Array)a.Clone();
					if (!a.GetType().GetElementType().IsValueType)
						for (int i = 0; i < array.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
					return array;
			}
			Type t = value.GetType();
			if (t.IsValueType || depth > MaxDepth) return value;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
				return list;
			}
			if (!IsSerializable(t) || t.Assembly == typeof(Object).Assembly || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return value;
			object copy = Activator.CreateInstance(t, true);
			foreach (FieldInfo f in Fields(t, true)) f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
			return copy;
		}
	}
}
