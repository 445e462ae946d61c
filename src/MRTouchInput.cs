using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One finger (or the mouse) from press to release, in screen pixels; startTime is Time.time at
/// the press.
/// </summary>
public class MRTouchInfo
{
	public Vector2 startPosition;
	public Vector2 currentPosition;
	public Vector2 endPosition;
	public float startTime;
	public bool moved;
}

public class MRMultiTouchEventArg : EventArgs
{
	public MRTouchInfo touchInfo;
	public MRMultiTouchEventArg(MRTouchInfo info) { touchInfo = info; }
}

public class MRMouseTouchEventArg : EventArgs
{
	public MRTouchInfo touchInfo;
	public MRMouseTouchEventArg(MRTouchInfo info) { touchInfo = info; }
}

/// <summary>A finished swipe, as the tutorial analyses it.</summary>
public class Swipe
{
	public Vector3 start;
	public Vector3 end;
	public float startTime;
}

public class SwipeMouse
{
	public Vector3 start;
	public Vector3 end;
	public float startTime;
}

/// <summary>
/// Turns the touch screen into events, one CheckInput a frame: touchDown at a press, touchMoved
/// while a finger moves, touchEnded at the release, and swiped at the release of a finger that
/// has moved.
/// </summary>
public class MRMultiTouchManager
{
	public event EventHandler<MRMultiTouchEventArg> touchDown;
	public event EventHandler<MRMultiTouchEventArg> touchMoved;
	public event EventHandler<MRMultiTouchEventArg> touchEnded;
	public event EventHandler<MRMultiTouchEventArg> swiped;

	private List<MRTouchInfo> _touches = new List<MRTouchInfo>();

	/// <summary>
	/// Fingers are told apart by their index in Input.touches: a new index is a press, a missing
	/// one a release.
	/// </summary>
	public void CheckInput()
	{
		Touch[] touches = Input.touches;
		for (int i = 0; i < touches.Length; i++)
		{
			Vector2 position = touches[i].position;
			if (i >= _touches.Count)
			{
				MRTouchInfo info = new MRTouchInfo { startPosition = position, currentPosition = position, startTime = Time.time };
				_touches.Add(info);
				Raise(touchDown, info);
			}
			else if (position != _touches[i].currentPosition)
			{
				_touches[i].currentPosition = position;
				_touches[i].moved = true;
				Raise(touchMoved, _touches[i]);
			}
		}
		while (_touches.Count > touches.Length)
		{
			MRTouchInfo info = _touches[_touches.Count - 1];
			_touches.RemoveAt(_touches.Count - 1);
			info.endPosition = info.currentPosition;
			Raise(touchEnded, info);
			if (info.moved)
			{
				Raise(swiped, info);
			}
		}
	}

	private void Raise(EventHandler<MRMultiTouchEventArg> handler, MRTouchInfo info)
	{
		if (handler != null)
		{
			handler(this, new MRMultiTouchEventArg(info));
		}
	}
}

/// <summary>
/// The mouse as one finger, with MRMultiTouchManager's events but touchDown.
/// </summary>
public class MRMouseTouchManager
{
	public event EventHandler<MRMouseTouchEventArg> touchMoved;
	public event EventHandler<MRMouseTouchEventArg> touchEnded;
	public event EventHandler<MRMouseTouchEventArg> swiped;

	private MRTouchInfo _touch;

	public void CheckInput()
	{
		Vector2 position = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			_touch = new MRTouchInfo { startPosition = position, currentPosition = position, startTime = Time.time };
		}
		if (_touch == null)
		{
			return;
		}
		if (position != _touch.currentPosition)
		{
			_touch.currentPosition = position;
			_touch.moved = true;
			Raise(touchMoved, _touch);
		}
		if (Input.GetMouseButtonUp(0))
		{
			MRTouchInfo info = _touch;
			_touch = null;
			info.endPosition = position;
			Raise(touchEnded, info);
			if (info.moved)
			{
				Raise(swiped, info);
			}
		}
	}

	private void Raise(EventHandler<MRMouseTouchEventArg> handler, MRTouchInfo info)
	{
		if (handler != null)
		{
			handler(this, new MRMouseTouchEventArg(info));
		}
	}
}

/// <summary>
/// The type of MRRunnerController's input manager field (_manager), which nothing reads yet.
/// </summary>
public class MRInputManager
{
}
