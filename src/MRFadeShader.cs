using UnityEngine;

/// <summary>
/// Scenery that fades out while it stands between the camera and the runner: the camera tells it
/// whether one of its colliders was hit. The renderers are not rebuilt, so nothing fades here.
/// </summary>
public class MRFadeShader : MonoBehaviour
{
	public Collider[] FadeBoxColliders = new Collider[0];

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
	}
}
