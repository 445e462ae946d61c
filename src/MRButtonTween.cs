/*
 * Moves the button's own GameObject with scale and position tweens. TweenScale and TweenPosition
 * components are added the first time an animation needs them and reused after that.
 * StartAnimation plays them with the configured styles. PlayForward and PlayBack force a single
 * pass from→to or to→from. While a scale tween is in use, the UIButtonScale component is disabled
 * so its own scaling does not override the tween. Reset destroys the tweens, restores the
 * transform values recorded in Start (or given to SetPositionOld) and turns UIButtonScale back on.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MRButtonTween : MonoBehaviour
{
	/// <summary>
	/// Added on demand by the play methods and destroyed by Reset. Unity's overloaded null
	/// comparison treats a destroyed component as null, so the next play adds a fresh one.
	/// </summary>
	TweenScale _scale = null;
	/// <summary>
	/// Looked up only when a scale tween starts, so Reset re-enables UIButtonScale only after a
	/// play call that had AddTweenScale set.
	/// </summary>
	UIButtonScale buttonscale;
	//是否添加位置的动画
	public bool AddTweenPosition = false;
	//是否添加大小的动画
	public bool AddTweenScale = true;
	TweenPosition _position = null;
	/// <summary>
	/// Restore targets for Reset. Until Start runs they hold their defaults: zero position and
	/// Vector3.one scale.
	/// </summary>
	Vector3 positionold;
	Vector3 scaleold = Vector3.one;
	/// <summary>
	/// Read only by StartAnimation; PlayForward and PlayBack replace it with Once.
	/// </summary>
	public UITweener.Style scalestyle = UITweener.Style.PingPong;
	public AnimationCurve scaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public Vector3 scalefrom = Vector3.one;
	public Vector3 scaleto = Vector3.one;
	public float scaledurationtime = 1.0f;
	
	public UITweener.Style positionstyle = UITweener.Style.PingPong;
	public AnimationCurve positionCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public Vector3 positionfrom = Vector3.one;
	public Vector3 positionto = Vector3.one;
	public float positiontime = 1.0f;
	void Start()
	{
		scaleold = transform.localScale;
		positionold = transform.localPosition;
	}
	/// <summary>
	/// Replaces the position captured in Start, so a later Reset moves the button here instead.
	/// </summary>
	public void SetPositionOld(Vector3 pos)
	{
		positionold=pos;
	}
	public void StartAnimation()
	{
		
		if(AddTweenScale)
		{
			if(_scale == null)
			{
				_scale = gameObject.AddComponent<TweenScale>();
			}
			_scale.from = scalefrom;
			_scale.to = scaleto;
			_scale.duration = scaledurationtime;
			_scale.animationCurve = scaleCurve;
			_scale.style = scalestyle ;
			// Rewinding before PlayForward makes a repeated call restart from the from value
			// rather than continue from where an earlier run stopped.
			_scale.ResetToBeginning();
			_scale.PlayForward();
			// Disabling UIButtonScale keeps its hover and press scaling from fighting the tweened
			// scale until Reset.
			buttonscale=gameObject.GetComponent<UIButtonScale>();
			buttonscale.enabled=false;
		}
		if(AddTweenPosition)
		{
			if(_position == null)
			{
				_position = gameObject.AddComponent<TweenPosition>();
			}
			_position.from = positionfrom;
			_position.to = positionto;
			_position.duration =positiontime;
			_position.animationCurve = positionCurve;
			_position.style = positionstyle ;
			_position.ResetToBeginning();
			_position.PlayForward();
		}
	}
	public void PlayForward()
	{
		if(AddTweenScale)
		{
			if(_scale == null)
			{
				_scale = gameObject.AddComponent<TweenScale>();
			}
			_scale.from = scalefrom;
			_scale.to = scaleto;
			_scale.duration =scaledurationtime;
			_scale.animationCurve = scaleCurve;
			// Once overrides scalestyle, so the pass plays a single time and stops at scaleto.
			_scale.style = UITweener.Style.Once;
			_scale.ResetToBeginning();
			_scale.PlayForward();
			buttonscale=gameObject.GetComponent<UIButtonScale>();
			buttonscale.enabled=false;
		}
		if(AddTweenPosition)
		{
			if(_position == null)
			{
				_position = gameObject.AddComponent<TweenPosition>();
			}
			_position.from =positionfrom;
			_position.to = positionto;
			_position.duration =positiontime;
			_position.animationCurve = positionCurve;
			_position.style = UITweener.Style.Once;
			_position.ResetToBeginning();
			_position.PlayForward();
		}
	}
	public void PlayBack()
	{
		if(AddTweenScale)
		{
			if(_scale == null)
			{
				_scale = gameObject.AddComponent<TweenScale>();
			}
			// Swapping from and to while still calling PlayForward animates scaleto back to
			// scalefrom, using the same curve and duration.
			_scale.from = scaleto;
			_scale.to = scalefrom;
			_scale.duration = scaledurationtime;
			_scale.animationCurve = scaleCurve;
			_scale.style = UITweener.Style.Once;
			_scale.ResetToBeginning();
			_scale.PlayForward();
			buttonscale=gameObject.GetComponent<UIButtonScale>();
			buttonscale.enabled=false;
		}
		if(AddTweenPosition)
		{
			if(_position == null)
			{
				_position = gameObject.AddComponent<TweenPosition>();
			}
			_position.from = positionto;
			_position.to = positionfrom;
			_position.duration =positiontime;
			_position.animationCurve = positionCurve;
			_position.style = UITweener.Style.Once;
			_position.ResetToBeginning();
			_position.PlayForward();
		}
	}
	public void Reset()
	{
		if(_scale != null)
		{
			// Destroy takes effect at the end of the frame, so the tween is disabled first to keep
			// it from writing the scale over the restored value in the meantime.
			_scale.enabled = false;
			transform.localScale=scaleold;
			Destroy(_scale);
		}
		if(_position != null)
		{
			transform.localPosition=positionold;
			Destroy(_position);
		}
		if(buttonscale != null)
		{
			buttonscale.enabled=true;
		}
	}
}
