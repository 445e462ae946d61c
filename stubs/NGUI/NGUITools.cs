// Stand-in for NGUI's NGUITools and NGUIDebug: active states and layers of object trees, and debug output.
using UnityEngine;

public static class NGUITools
{
	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>Deactivating turns off the object alone. Activating turns it on and, when none of its
	/// children is on (the old all-off scheme), turns on each child the same way.</summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		go.SetActive(state);
		if (!state) return;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; ++i)
			SetActive(t.GetChild(i).gameObject, true);
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		for (int i = 0; i < go.transform.childCount; ++i)
			SetLayer(go.transform.GetChild(i).gameObject, layer);
	}
}

public static class NGUIDebug
{
	public static void Log(params object[] objs)
	{
		Debug.Log(string.Join(", ", objs));
	}
}
