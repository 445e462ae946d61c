using UnityEngine;

/// <summary>
/// The high camera's dash zoom: the dash level it shows and the zoom time of each level.
/// </summary>
public class MRAnimationEvent : MonoBehaviour
{
	public AnimationFovState currentFovState;
	public float[] upFovTime = new float[3];
}
