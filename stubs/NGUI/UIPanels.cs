// Stand-in for NGUI's UIPanel, UIScrollView, SpringPanel, UIRoot, UICamera, UIInput and UIButtonScale: the values the screens set and read; clipping, dragging and input are not rebuilt.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	/// <summary>x, y: where the clip window sits; z, w: its width and height.</summary>
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;

	public float width { get { return baseClipRegion.z; } }
}

/// <summary>Nothing drags it here, so it never has momentum and drag amounts move nothing.</summary>
public class UIScrollView : MonoBehaviour
{
	public Vector3 currentMomentum;
	public bool restrictWithinPanel;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	public void SetDragAmount(float x, float y, bool updateScrollbars) { }

	public void ResetPosition() { }
}

/// <summary>Eases the object's local position to a target (in real time, so it also runs while the game is paused), then switches itself off.</summary>
public class SpringPanel : MonoBehaviour
{
	Vector3 target;
	float strength;

	public static void Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel spring = go.GetComponent<SpringPanel>();
		if (spring == null) spring = go.AddComponent<SpringPanel>();
		spring.target = pos;
		spring.strength = strength;
		spring.enabled = true;
	}

	protected void Update()
	{
		// Each frame covers a share of the distance left (strength 8 at 30 frames a second: about a quarter).
		Vector3 now = Vector3.Lerp(transform.localPosition, target, strength * Time.unscaledDeltaTime);
		if ((now - target).magnitude < 0.5f)
		{
			now = target;
			enabled = false;
		}
		transform.localPosition = now;
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualWidth, manualHeight;
}

public class UICamera : MonoBehaviour
{
	public LayerMask eventReceiverMask;
}

public class UIInput : MonoBehaviour
{
	public string value;
}

public class UIButtonScale : MonoBehaviour
{
}
