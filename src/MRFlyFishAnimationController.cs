/*
 * Caches this object's Animation and cross-fades to flyfish_attack only when that clip exists.
 */
using UnityEngine;

public class MRFlyFishAnimationController : MonoBehaviour 
{	
	private Animation _animationFlyFish;
	// Use this for initialization
	void Start ()
	{
		_animationFlyFish = gameObject.GetComponent<Animation>();
	}
	
	public void FlyfishAttack()
	{
		if(_animationFlyFish["flyfish_attack"] != null)
		{
			_animationFlyFish.CrossFade("flyfish_attack");
		}
	}
}
