/*
 * Animates localScale between originalScale and wantedScale over duration seconds after an
 * optional delay, shaped by curve. Reset restores originalScale and rewinds time and delay, and
 * StartScale begins the run. Reverse flips direction mid-run while keeping the current scale, by
 * mirroring the elapsed time. With scaleType loop the scale bounces back and forth; with once it
 * stops at the end and can deactivate the object.
 */
using UnityEngine;

public class MRScaler : MonoBehaviour {

	public Vector3 originalScale = new Vector3(1.0f, 1.0f, 1.0f);
	public Vector3 wantedScale = new Vector3(1.0f, 1.0f, 1.0f);
	public float duration = 1.0f;
	public float delay = 0.0f;
	public AnimationCurve curve = new AnimationCurve();
	public bool reverse = false;
	
	public MRScaleType scaleType;
	public bool disableAfterScaled = false;
	
	private bool _scaling = false;
	private float _scaleTime;	
	private float _delayTime;
	private bool _currentOrder;
	private float _currentPercent = 0.0f;
	
	void OnEnable () {
	}

	void Start () {
		
	}
	
	public void Reset()
	{
		_delayTime = delay;
		_scaling = false;
		_scaleTime = 0.0f;
		_currentPercent = 0.0f;
		_currentOrder = reverse;
		
		transform.localScale = originalScale;
	}
	
	public void StartScale()
	{
		if(_scaling)
			return;
		
		_scaling = true;
	}
	
	public void Reverse(bool rev)
	{
		if(rev != _currentOrder){
			_currentOrder = rev;
			// Example: with duration 1 and 0.3 s elapsed, time becomes 0.7, so the reversed pass
			// resumes at the same percent, 0.3.
			_scaleTime = duration - _scaleTime;	
		}
	}
	
	void Update () {
		
		// Idles only when not scaling and already at the end scale for the current direction.
		// Otherwise the delay still counts down.
		if(!_scaling && ((_currentOrder && transform.localScale == originalScale) || 
			(!_currentOrder && transform.localScale == wantedScale)))
			return;
		
		if(_delayTime > 0.0f)
		{
			_delayTime -= Time.deltaTime;
			if(_delayTime < 0.0f)
			{
				_delayTime = 0.0f;
			}
		}else if(_scaling)
		{
			_scaleTime += Time.deltaTime;
			
			_currentPercent = _scaleTime / duration;
			
			if(_currentPercent > 1.0f)
			{
				switch(scaleType)
				{
				case MRScaleType.loop:
					
					_currentOrder = !_currentOrder;
					
					_scaleTime = 0.0f;
					_currentPercent = 0.0f;
					transform.localScale = !_currentOrder ? wantedScale : originalScale;
					break;
				case MRScaleType.once:
					
					_scaling = false;	
					transform.localScale = !_currentOrder ? wantedScale : originalScale;
					if(disableAfterScaled)
						transform.gameObject.SetActive(false);
					return;
				}
			}
			
			if(!_currentOrder){
				// The percent is also multiplied by curve.Evaluate(percent). At 0.5 with a curve
				// value of 1 the scale is halfway; a curve value of 0 gives originalScale. The
				// reversed branch uses 1 - percent.
				transform.localScale = (wantedScale - originalScale) * _currentPercent * curve.Evaluate(_currentPercent) + originalScale;
			}else{
				transform.localScale = (wantedScale - originalScale) * (1.0f - _currentPercent) * curve.Evaluate(1.0f - _currentPercent) + originalScale;
			}
		}
	}
}
