// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenColor, TweenAlpha): each moves one value from `from` to `to` over the frames.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, PingPong }

	public Style style;
	public float delay;
	public float duration;
	public bool ignoreTimeScale = true; // the callers switch it off where a tween must follow game time
	/// <summary>Maps time (0..1) to progress; callers add keys to the 0→1 line or hand in curves of their own.</summary>
	public AnimationCurve animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	/// <summary>Run when a Once tween reaches the end it was heading for; may be replaced or set to null.</summary>
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	Direction heading = Direction.Forward;
	float time;     // 0 at from, 1 at to
	float waitLeft; // seconds of delay still to wait

	public Direction direction { get { return heading; } }

	public void SetOnFinished(EventDelegate.Callback call)
	{
		onFinished = new List<EventDelegate> { new EventDelegate(call) };
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	/// <summary>Moves on in the given direction from where it stands; a tween that was off is switched on (and waits its delay).</summary>
	public void Play(bool forward = true)
	{
		heading = forward ? Direction.Forward : Direction.Reverse;
		enabled = true;
	}

	/// <summary>Snaps to the start of the current heading (from when forward, to when reversed) and waits the delay again.</summary>
	public void ResetToBeginning()
	{
		time = heading == Direction.Forward ? 0f : 1f;
		waitLeft = delay;
		Show(time);
	}

	protected void OnEnable()
	{
		waitLeft = delay;
	}

	protected void Update()
	{
		float step = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		waitLeft -= step;
		if (waitLeft > 0f) return;
		step = Mathf.Min(step, -waitLeft);
		waitLeft = 0f;

		int sign = (int)heading;
		time += duration > 0f ? sign * step / duration : sign;
		if (style == Style.PingPong)
		{
			// Bounces off either end and keeps going.
			if (time > 1f) { time = 2f - time; heading = Direction.Reverse; }
			else if (time < 0f) { time = -time; heading = Direction.Forward; }
			time = Mathf.Clamp01(time);
			Show(time);
			return;
		}
		bool arrived = sign > 0 ? time >= 1f : time <= 0f;
		time = Mathf.Clamp01(time);
		Show(time);
		if (!arrived) return;
		// Off first, so a finish handler may start the tween again.
		enabled = false;
		if (onFinished != null)
			foreach (EventDelegate done in onFinished.ToArray()) done.Run();
	}

	void Show(float t)
	{
		Apply(animationCurve.Evaluate(t));
	}

	/// <summary>Sets the value at progress p: exactly from at 0 and exactly to at 1 (callers compare with ==).</summary>
	protected abstract void Apply(float p);

	protected static Vector3 Between(Vector3 a, Vector3 b, float p)
	{
		return p == 0f ? a : p == 1f ? b : Vector3.LerpUnclamped(a, b, p);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void Apply(float p) { value = Between(from, to, p); }
}

public class TweenScale : UITweener
{
	public Vector3 from, to;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void Apply(float p) { value = Between(from, to, p); }
}

/// <summary>Colours the widget on its object.</summary>
public class TweenColor : UITweener
{
	public Color from, to;

	protected override void Apply(float p)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.color = p == 0f ? from : p == 1f ? to : Color.Lerp(from, to, p);
	}
}

/// <summary>Fades the widget on its object; without one it only keeps the value.</summary>
public class TweenAlpha : UITweener
{
	public float from, to;
	float own;

	public float value
	{
		get { UIWidget widget = GetComponent<UIWidget>(); return widget != null ? widget.alpha : own; }
		set { own = value; UIWidget widget = GetComponent<UIWidget>(); if (widget != null) widget.alpha = value; }
	}

	protected override void Apply(float p) { value = p == 0f ? from : p == 1f ? to : from + (to - from) * p; }
}
