using UnityEngine;

/// <summary>
/// A camera effect placed on the track: doEffectAction shakes the race camera, once per race
/// until Reset.
/// </summary>
public class CameraEffectManager : MonoBehaviour
{
	private bool _played;

	public void MRStart()
	{
		_played = false;
	}

	public void Reset()
	{
		_played = false;
	}

	public void doEffectAction()
	{
		if (!_played)
		{
			_played = true;
			MRScene.Instance.CameraTrad.PlayAnimationEvent("Camera_shake");
		}
	}
}
