/*
 * Plays every UITweener under this object together. Init collects the tweens once and disables
 * them, and TweenPlayForward restarts each from its beginning.
 */
using UnityEngine;

public class MRUITweenController : MonoBehaviour 
{
	private UITweener[] _tweens;
	
	public float _durationTime;
	
	public void Init()
	{
		if (_tweens == null)
		{
			_tweens = GetComponentsInChildren<UITweener>();
			Reset ();
		}
	}
	
	private void Reset()
	{
		if (_tweens != null)
		{
			foreach (UITweener temp in _tweens)
			{
				temp.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// The result never falls below the existing _durationTime, because that field keeps the
	/// running maximum.
	/// </summary>
	public float GetMaxDelayTime()
	{
		foreach (UITweener temp in _tweens)
		{
			_durationTime = Mathf.Max(_durationTime, temp.duration);
		}
		return _durationTime;
	}
	
	public void TweenPlayForward()
	{
		if (_tweens == null)
			return;
		
		foreach (UITweener temp in _tweens)
		{
			temp.PlayForward();
			temp.ResetToBeginning();
			temp.enabled = true;
		}
	}
	
	public void TweenPlayReverse()
	{		
		foreach (UITweener temp in _tweens)
		{
			temp.PlayReverse();
		}
	}
	
}
