/*
 * Tracks a power gauge between 0 and −0.7: SetPowerValue steps the target, iTween tweens the
 * current value toward it, and UpdateValue copies each tweened value into the texture offset's y
 * while Update scrolls x.
 */
using UnityEngine;

public class MRPowerController : MonoBehaviour
{
	public enum PowerState
	{
		PowerEmpty,
		PowerOne,
		PowerTwo,
		PowerThree

	}

	public const float IncreaseTime = 0.2f;
	public const float IncreaseValue = -0.3f;
	public const float DecreaseValue = 0.3f;

	private const string textureName = "_MainTex";

	private PowerState _state;
	private float _currentPowerValue = -0.1f;
	private float _targetPowerValue = -0.1f;
	private Vector2 _texOffset = Vector2.zero;

	public PowerState State
	{
		get { return _state; }
	}

	public void MRStart()
	{
		this._state = PowerState.PowerEmpty;
	}

	public void reset()
	{
		_currentPowerValue = 0;
		_targetPowerValue = 0;
		this._state = PowerState.PowerEmpty;
		_texOffset = Vector2.zero;
	}

	public void SetPowerValue(bool up)
	{
		// IncreaseValue is negative, so going up moves toward −0.7; after reset three ups give
		// −0.3, −0.6, then −0.9 clamped to −0.7, and only that bottom value sets PowerOne.
		var val = up ? this._targetPowerValue + IncreaseValue : this._targetPowerValue + DecreaseValue;
		val = Mathf.Clamp(val, -0.7f, 0f);
		this._targetPowerValue = val;
		if (val == -0.7f)
		{
			this._state = PowerState.PowerOne;
		}
		else
		{
			this._state = PowerState.PowerEmpty;
		}
		// _currentPowerValue only changes through UpdateValue as the tween runs, so steps are taken
		// from _targetPowerValue and any running tween is replaced.
		iTween.Stop(gameObject, "value");
		iTween.ValueTo(gameObject, iTween.Hash("from", _currentPowerValue, "to", val, "time", IncreaseTime, "onupdate", "UpdateValue"));
	}

	public void UpdateValue(float val)
	{
		this._currentPowerValue = val;
		this._texOffset.y = val;
	}

	void Update()
	{
		_texOffset.x += Time.deltaTime;
		// x advances one unit per second and wraps to 0 on reaching 1.
		if (_texOffset.x >= 1)
		{
			_texOffset.x = 0;
		}
	}
}
