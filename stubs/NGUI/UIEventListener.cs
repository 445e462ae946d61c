// Stand-in for NGUI's UIEventListener: holds the delegates that a click, press or drag on the object calls.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;
	public VoidDelegate onDragEnd;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	// The messages that NGUI's event system sends to the touched object.
	protected void OnClick() { if (onClick != null) onClick(gameObject); }
	protected void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	protected void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	protected void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }
}
