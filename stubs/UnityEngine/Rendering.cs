// Stand-in for Unity's rendering types (Renderer, Material, Shader, Mesh, Texture, Font, GL, Screen, RenderSettings, LayerMask, Gizmos): value holders, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] _materials = new Material[] { new Material() };
		public Material material { get { return _materials.Length > 0 ? _materials[0] : null; } set { if (_materials.Length == 0) _materials = new Material[1]; _materials[0] = value; } }
		/// <summary>
		/// Unity's material getter makes a per-renderer copy of the shared material, but here
		/// material and sharedMaterial are the same object, so a change through either one shows in
		/// both.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return _materials; } set { _materials = value ?? new Material[0]; } }
		// No mesh data: an empty box at the object's position.
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	public class Material : Object
	{
		Dictionary<string, object> _props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;
		T Get<T>(string name) { object v; return _props.TryGetValue(name, out v) && v is T ? (T)v : default(T); }
		public bool HasProperty(string name) { return _props.ContainsKey(name); }
		public void SetFloat(string name, float value) { _props[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetColor(string name, Color value) { _props[name] = value; }
		public Color GetColor(string name) { return _props.ContainsKey(name) ? Get<Color>(name) : Color.white; }
		public void SetTextureOffset(string name, Vector2 value) { _props[name + "_ST"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get<Vector2>(name + "_ST"); }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader here, whereas Unity's Shader.Find returns null when no
		/// shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Color[] colors = new Color[0];
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		// Unity copies the shared mesh on first access of .mesh; here both are one mesh.
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
	}

	public class Texture : Object { }

	public class Texture2D : Texture { }

	public class Font : Object { }

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	public static class Screen
	{
		// A landscape phone screen.
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class RenderSettings
	{
		public static Color fogColor;
		public static Color ambientLight;
		public static float ambientIntensity = 1f;
	}

	public struct LayerMask
	{
		// Unity's built-in layers, then the project's own layers that the scripts name (8 on).
		static readonly string[] Layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Items", "Monster", "UltraEffectLayer", "TopUI" };
		int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
		public static int NameToLayer(string layerName) { return Array.IndexOf(Layers, layerName); }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}
}
