using UnityEngine;

/// <summary>
/// The race's end stage. The scene enables it once the end menu has waited after the finish, which
/// is what lets the race end only once. FireworkTransforms are the anchors of the podium
/// fireworks, set in the scene.
/// </summary>
public class MREndStage : MonoBehaviour
{
	public Transform[] FireworkTransforms = new Transform[0];

	public void MRStart()
	{
		enabled = false;
	}
}
