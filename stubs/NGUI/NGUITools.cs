// Stand-in for NGUI's NGUITools and NGUIDebug: showing/hiding objects, moving object trees to a layer, and a debug line.
using UnityEngine;

public static class NGUITools
{
	/// <summary>True when the object is on in the scene (its parents too).</summary>
	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>The callers show and hide panels whose children keep their own on/off state.</summary>
	public static void SetActive(GameObject go, bool on)
	{
		if (go != null) go.SetActive(on);
	}

	/// <summary>Puts the object and everything under it on the layer.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform) SetLayer(child.gameObject, layer);
	}
}

public static class NGUIDebug
{
	public static void Log(params object[] parts)
	{
		Debug.Log(string.Join(" ", parts));
	}
}
