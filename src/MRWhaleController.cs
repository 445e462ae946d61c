/*
 * Plays the thrower particle effect when the whale animator's WhaleThrower parameter rises above
 * 0.7 and keeps it 3 units above the Bone transform; below that value the effect is left as it is.
 */
using UnityEngine;

public class MRWhaleController : MonoBehaviour {

	private ParticleSystem _throwerFX;
	private Animator _animator;
	private Transform _bone;
	private Vector3 _positionOffset = new Vector3(0.0f, 3.0f, 0.0f);

	// Use this for initialization
	void Start () {
		_throwerFX = GetComponentInChildren<ParticleSystem>();
		_animator = GetComponentInChildren<Animator>();
		_bone = MRHelper.FindInChildren(gameObject, "Bone").transform;
	}
	
	// Update is called once per frame
	void Update () {

		if(_animator.GetFloat("WhaleThrower")>0.7f)
		{
			if(_throwerFX.isStopped)
			{
				_throwerFX.Play();
			}

			_throwerFX.transform.position = _bone.position + _positionOffset;
		}


	
	}
}
