// Stand-in for NGUI's EventDelegate: one thing to call when a tween ends, given as a callback or as a method name on a behaviour.
using System;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback call;

	public EventDelegate(Callback call)
	{
		this.call = call;
	}

	/// <summary>The callers name parameterless methods of their own class, private ones too; a name that is not there calls nothing.</summary>
	public EventDelegate(MonoBehaviour target, string method)
	{
		call = (Callback)Delegate.CreateDelegate(typeof(Callback), target, method, false, false);
	}

	internal void Run()
	{
		if (call != null) call();
	}
}
