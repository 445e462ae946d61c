// Stand-in for NGUI's UIPanel, UIRoot, UICamera, UIScrollView, SpringPanel, UIInput and UIButtonScale: they keep the values set; clipping, input and drawing are not rebuilt.
using UnityEngine;

public class UIPanel : UIRect
{
	float mAlpha = 1f;
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public float width { get { return baseClipRegion.z; } }
}

public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280;
	public int manualHeight = 720;
}

public class UICamera : MonoBehaviour
{
	public LayerMask eventReceiverMask = -1;
}

public class UIInput : MonoBehaviour
{
	public string value = "";
}

public class UIButtonScale : MonoBehaviour
{
}

/// <summary>Keeps the drag amounts and momentum; the content is not measured.</summary>
public class UIScrollView : MonoBehaviour
{
	public Vector3 currentMomentum = Vector3.zero;
	public bool restrictWithinPanel = true;
	Vector2 mDragAmount;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		mDragAmount = new Vector2(x, y);
	}

	public void ResetPosition()
	{
		mDragAmount = Vector2.zero;
		currentMomentum = Vector3.zero;
	}
}

/// <summary>Springs the panel's local position to a target (unscaled time), moving the clip offset the other way.</summary>
public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	protected void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * Time.unscaledDeltaTime));
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
		}
		transform.localPosition = after;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector3 moved = after - before;
			panel.clipOffset = new Vector2(panel.clipOffset.x - moved.x, panel.clipOffset.y - moved.y);
		}
	}
}
