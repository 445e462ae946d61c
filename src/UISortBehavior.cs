using UnityEngine;

/// <summary>
/// Holds this renderer one render-queue step below the linked NGUI widget's draw call, so the
/// widget draws over it.
/// </summary>
public class UISortBehavior : MonoBehaviour
{
    [System.NonSerialized] private Renderer m_renderer = null;
    public UIWidget widgetInFrontOfMe;  // The widget that should be drawn in front of this renderer.

	void Awake () 
    {
        // cache the renderer since we'll be using it every frame anyway
	    m_renderer = GetComponent<Renderer>();
	}

	void LateUpdate () 
    {
        // Nothing changes until the widget has a draw call; the queue is recomputed every frame
        // because NGUI can reassign it.
        if (widgetInFrontOfMe != null && widgetInFrontOfMe.drawCall != null)
        {
            // on every frame, sort our materials so they render just before the one that's linked
            int frontOfMeRenderQueue = widgetInFrontOfMe.drawCall.renderQueue - 1;

            foreach (Material material in m_renderer.materials)
            {
                material.renderQueue = frontOfMeRenderQueue;
            }
        }
	}

}
