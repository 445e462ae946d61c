// Stand-in for Unity's UnityEngine.GameObject: active state, tag, layer, components, messages, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true, inScene, keepOnLoad;

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			transform = (Transform)AttachCopy(typeof(Transform));
			this.inScene = inScene;
			if (inScene) PlayerHost.Register(this);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws for a tag not
		/// defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any number is kept as the layer here, while Unity logs an error for a layer outside 0 to
		/// 31.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get { return inScene && !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == activeSelfValue || destroyed) return;
			activeSelfValue = value;
			PlayerHost.SyncTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>
		/// This overload is internal here, while Unity offers a public AddComponent(Type).
		/// </summary>
		internal Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return transform;
			Component c = AttachCopy(componentType);
			if (c.GetType().Assembly != typeof(Object).Assembly) Serialization.Defaults(c, 0);
			PlayerHost.Sync(c);
			return c;
		}

		// Creates and attaches a component without any message (Instantiate copies, assets).
		internal Component AttachCopy(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.owner = this;
			components.Add(c);
			return c;
		}

		// Makes an asset copy part of the scene: registers the tree, then Awake/OnEnable where active.
		internal void PlaceInScene()
		{
			foreach (GameObject go in Tree(this, true)) { go.inScene = true; PlayerHost.Register(go); }
			PlayerHost.SyncTree(this);
		}

		internal static IEnumerable<GameObject> Tree(GameObject root, bool includeInactive)
		{
			if (!includeInactive && !root.activeInHierarchy) yield break;
			yield return root;
			foreach (Transform child in root.transform.children.ToArray())
				foreach (GameObject go in Tree(child.gameObject, includeInactive)) yield return go;
		}

		IEnumerable<Component> Live(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return Live(type).FirstOrDefault(); }
		public T[] GetComponents<T>() { return Live(typeof(T)).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return Tree(this, includeInactive || !inScene).SelectMany(go => go.Live(type)).ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy || !inScene)
					foreach (Component c in t.gameObject.Live(typeof(T))) return (T)(object)c;
			return default(T);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!PlayerHost.SendToObject(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Finds an active object by name, or by path ("a/b", "/root/child").
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool rootOnly = parts[0].Length == 0;
			if (rootOnly) parts = parts.Skip(1).ToArray();
			foreach (GameObject go in PlayerHost.SceneObjects())
			{
				if (go.name != parts[0] || !go.activeInHierarchy || (rootOnly && go.transform.parent != null)) continue;
				Transform t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts.Skip(1)));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
	}
}
