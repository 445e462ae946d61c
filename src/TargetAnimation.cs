/*
 * Serializable entry holding a target object, an animation name and an animator name.
 */
using UnityEngine;

/// <summary>
/// 动画参数（用于gif效果）
/// </summary>
[System.Serializable]
public class TargetAnimation {

	public GameObject Target;
	public string AnimationName;
	public string AnimatorName;
	
}
