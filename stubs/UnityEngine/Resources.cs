// Stand-in for Unity's UnityEngine.Resources: text assets from the build output's Resources folder; blank
// placeholders for the art that the repository does not hold.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] textExtensions = { ".xml", ".txt", ".json", ".bytes" };
		static Dictionary<string, string> textFiles;
		static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			if (loaded.TryGetValue((path, type), out Object asset) && asset != null) return asset;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = TextFile(path);
				if (file != null) asset = new TextAsset(name, File.ReadAllBytes(file));
				else if (type == typeof(TextAsset)) return null;
			}
			return loaded[(path, type)] = asset ?? Placeholder(type, name);
		}

		// The file of a text asset; paths are matched without regard to case, as in Unity.
		static string TextFile(string path)
		{
			string root = Application.dataPath + "/Resources/";
			string file = textExtensions.Select(e => root + path + e).FirstOrDefault(File.Exists);
			if (file != null || !Directory.Exists(root)) return file;
			if (textFiles == null)
			{
				textFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (string f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
					if (textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
						textFiles.TryAdd(Path.ChangeExtension(f.Substring(root.Length), null).Replace('\\', '/'), f);
			}
			return textFiles.TryGetValue(path, out file) ? file : null;
		}

		// A blank asset of the type asked: for GameObject (or no type) an empty "prefab" that is not part of
		// the scene (no messages until it is instantiated); for a component type, such a prefab holding it.
		internal static Object Placeholder(Type type, string name)
		{
			if (type == null || type == typeof(Object) || type == typeof(GameObject)) return new GameObject(name, false);
			if (typeof(Component).IsAssignableFrom(type))
			{
				var prefab = new GameObject(name, false);
				return type == typeof(Transform) ? prefab.transform : prefab.AddComponent(type);
			}
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
			var asset = (Object)Activator.CreateInstance(type);
			asset.name = name;
			return asset;
		}

		internal static void Clear() { loaded.Clear(); }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true, progressValue = 1f }; }
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var key in loaded.Where(p => p.Value == (object)assetToUnload).Select(p => p.Key).ToArray()) loaded.Remove(key);
		}
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			IEnumerable<Object> all = PlayerHost.SceneObjects().SelectMany(go => go.components.Cast<Object>().Prepend(go)).Concat(loaded.Values);
			return all.Where(o => o != null && type.IsInstanceOfType(o)).Distinct().ToArray();
		}
	}
}
