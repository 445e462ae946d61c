using UnityEngine;

/// <summary>
/// A camera effect placed on the track: doEffectAction plays its animation on the race camera,
/// once per race until Reset.
/// </summary>
public class CameraEffectManager : MonoBehaviour
{
	public string effectAnimation = "Camera_shake";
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
			MRScene.Instance.CameraTrad.PlayAnimationEvent(effectAnimation);
		}
	}
}
