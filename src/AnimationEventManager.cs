using System;
using UnityEngine;

/// <summary>
/// One animator state to watch and the normalized time at which its callback fires.
/// </summary>
[Serializable]
public class AnimationEventData
{
	public string stateName;
	public float eventNormalizedTime;
	public HandleEventTime onHandleEventTime;
}

/// <summary>
/// Fires the callback of an animator state when it reaches its event time. startEventCheck arms
/// one state; curStateName is "null" while nothing is armed, and firing disarms.
/// </summary>
public class AnimationEventManager : MonoBehaviour
{
	public AnimationEventData[] animationDatas = new AnimationEventData[0];
	public string curStateName = "null";
	private Animator _animator;

	public AnimationEventData[] AnimationDatas { get { return animationDatas; } }

	public void startEventCheck(string stateName)
	{
		curStateName = stateName;
	}

	public void endEventCheck()
	{
		curStateName = "null";
	}

	void Update()
	{
		if (curStateName == "null")
		{
			return;
		}
		if (_animator == null)
		{
			_animator = GetComponentInChildren<Animator>();
		}
		AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo(0);
		foreach (AnimationEventData data in animationDatas)
		{
			if (data.stateName == curStateName && info.IsName(curStateName) && info.normalizedTime >= data.eventNormalizedTime)
			{
				endEventCheck();
				if (data.onHandleEventTime != null)
				{
					data.onHandleEventTime();
				}
				return;
			}
		}
	}
}
