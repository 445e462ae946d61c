// Stand-in for NGUI's UIEventListener: the click, press and drag handlers that screens hang on a button object (no input system sends them here).
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool pressed);
	public delegate void DragDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public DragDelegate onDrag;
	public VoidDelegate onDragEnd;

	/// <summary>The object's listener, added on first use.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener found = go.GetComponent<UIEventListener>();
		return found != null ? found : go.AddComponent<UIEventListener>();
	}
}
