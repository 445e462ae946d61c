/*
 * Tosses a coin sideways and forward with a half-second linear iTween, and puts it back at the
 * origin, hidden.
 */
using UnityEngine;

public class MRClickCoinController : MonoBehaviour
{

	// Use this for initialization
	public void Start ()
	{
	}
	
	private Vector2 _dropDistance;
	public void dropAwayEffect()
	{
		gameObject.SetActive(true);
		_dropDistance.y = Random.Range (-6f,0f);
		// The side comes from the whole part of the random depth. For example, -2.7 truncates to
		// -2, which is even, giving x = 9. -3.4 gives -3, and -3 % 2 is -1, giving x = -9.
		if((int)(_dropDistance.y) % 2 == 0)
		{
			_dropDistance.x = 9;
		}
		else
		{
			_dropDistance.x = -9;
		}
		iTween.MoveBy(gameObject,iTween.Hash("easeType", iTween.EaseType.linear, "x", _dropDistance.x, "z", _dropDistance.y,
				"islocal", true, "time", 0.5f,"onCompleteTarget", gameObject));
	}
	public void resetEffect()
	{
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.SetActive(false);
	}
	
}
