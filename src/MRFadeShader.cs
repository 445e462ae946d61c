using UnityEngine;

/// <summary>
/// Scenery that fades out while it stands between the camera and the runner: a hit on one of
/// its colliders fades its renderers to fadeAlpha, no hit brings them back.
/// </summary>
public class MRFadeShader : MonoBehaviour
{
	public Collider[] FadeBoxColliders = new Collider[0];
	public float fadeAlpha = 0.3f;

	public bool CheckCollision(RaycastHit[] hits)
	{
		foreach (RaycastHit hit in hits)
		{
			if (System.Array.IndexOf(FadeBoxColliders, hit.collider) >= 0)
			{
				return true;
			}
		}
		return false;
	}

	public void FadeShaderEffect(bool fade)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			Color c = r.material.GetColor("_Color");
			c.a = fade ? fadeAlpha : 1f;
			r.material.SetColor("_Color", c);
		}
	}
}
