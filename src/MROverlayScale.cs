/*
 * Plays a scale tween on this object between Rate times its starting scale and its starting scale.
 * Start builds or reuses a TweenScale and hooks its finish event to TweenReverseOver.
 * TweenReverseOver deactivates the object last passed to PlayOverlay.
 */
using UnityEngine;

/// <summary>
/// 1.控制模型物体覆盖层动画
/// 2.运行专用渐变动画(切换场景)专用
/// </summary>
public class MROverlayScale : MonoBehaviour {

	private GameObject _obj;
	private Vector3 _originalScale;
	private Vector3 _targetScale;
	private TweenScale _tweenScale;
	
	public float Rate = 100.0f;
	public float Duration = 1.0f;

	private bool _needPlayForward = true;
	private bool _needPlayReverse = false;

	// use for initialize
	private void Start () {
		_originalScale = transform.localScale;
		// With the default Rate of 100 and a unit scale, the tween runs from (100, 100, 100) down
		// to (1, 1, 1) over Duration seconds.
		_targetScale = Rate * _originalScale;
		_tweenScale = gameObject.GetComponent<TweenScale>();
		if (_tweenScale == null) {
			_tweenScale = gameObject.AddComponent<TweenScale>();
		}
		_tweenScale.style = UITweener.Style.Once;
		_tweenScale.duration = Duration;
		_tweenScale.from = _targetScale;
		_tweenScale.to = _originalScale;
		EventDelegate eventDelegate = new EventDelegate(this, "TweenReverseOver");
		_tweenScale.onFinished.Add (eventDelegate);
	}

	// 1.改动画层级
	// 2.播放动画
	public void PlayOverlay(bool isForward, GameObject obj = null) {
		// Each call moves the object and all its children to the TopUI layer before playing.
		NGUITools.SetLayer (gameObject, LayerMask.NameToLayer ("TopUI"));
		_obj = obj;

		if (isForward && _tweenScale != null) {
			// Playing, resetting and playing again restarts the tween from its beginning in the
			// chosen direction, even if it was midway.
			_tweenScale.PlayForward();
			_tweenScale.ResetToBeginning();
			_tweenScale.PlayForward();
		}else if (!isForward && _tweenScale != null) {
			_tweenScale.PlayReverse();
			_tweenScale.ResetToBeginning();
			_tweenScale.PlayReverse();
		}

		if (_tweenScale == null) {
			_originalScale = transform.localScale;
			_targetScale = Rate * _originalScale;
			_tweenScale = gameObject.AddComponent<TweenScale>();
			_tweenScale.style = UITweener.Style.Once;
			_tweenScale.duration = Duration;
			_tweenScale.from = _targetScale;
			_tweenScale.to = _originalScale;
		}
	}

	// 动画结束时调用
	private void TweenReverseOver() {
		if (_obj != null) {
			_obj.SetActive (false);
		}
	}

	private void Update () {
	}
}
