/*
 * Plays legacy Animation clips, Animator bool parameters, particle systems, camera animations and
 * sounds, for this object or for a set of configured target objects. Start caches components once:
 * _animationGroup and _animatorGroup run parallel to TargetAnimationGroup, and _particleGroup runs
 * parallel to TargetParticleGroup. An int target passed later therefore indexes both a configured
 * list and its cache. In the methods that take a target, -1 acts on this object's own components,
 * 0 or more acts on that list entry, and any other negative value does nothing. Sounds are spawned
 * as children of a main camera found in Start or on the first playAudio.
 */
using UnityEngine;
using System.Collections.Generic;
using CALVINEX;

public class MRPlayEvent : MonoBehaviour {
	public delegate void AnimatorEvent ();
	
	/// <summary>
	/// Parent for spawned sound objects. It comes from MRScene when that is available, otherwise
	/// from the first Camera in the search result that carries an AudioListener, and it stays null
	/// if neither exists.
	/// </summary>
	private GameObject _mainCamera;
	public  string _animationName;
	public  string _animatorName;
	private Animation _animation;
	private Animator _animator;
	private ParticleSystem[] _particle;
	/// <summary>
	/// Raised by playAnimatorEvents, and nothing happens while no handler is subscribed.
	/// </summary>
	public AnimatorEvent AniEvents;
	
	/// <summary>
	/// Asset names passed to MRAssetManager.Load. playAudio's index picks one, and the spawned copy
	/// is found again by that name plus "(Clone)".
	/// </summary>
	public List<string> SoundName = new List<string>();
	public List<TargetAnimation> TargetAnimationGroup = new List<TargetAnimation>();
	public List<GameObject> TargetParticleGroup = new List<GameObject>();
		
	private List<Animation> _animationGroup = new List<Animation>();
	private List<Animator> _animatorGroup = new List<Animator>();
	private List<ParticleSystem[]> _particleGroup = new List<ParticleSystem[]>();

	void Start () {

		if(MRScene.Instance != null && MRScene.Instance.MainCamera != null)
		{
			_mainCamera = MRScene.Instance.MainCamera.gameObject;
		}else{
			
			var cameras = GameObject.FindObjectsOfType<Camera>();
			foreach(var camera in cameras){
				if(camera.gameObject.GetComponent<AudioListener>() != null){
					_mainCamera = camera.gameObject;
					break;
				}
			}
		}
		
		_animation = this.gameObject.GetComponent<Animation>();
		_animator  = this.gameObject.GetComponent<Animator>();
		_particle  = this.gameObject.GetComponentsInChildren<ParticleSystem>();
		
		// An entry is added even when GetComponent returns null, which keeps indices aligned with
		// TargetAnimationGroup. Entries added to the public lists after Start get no cache.
		for(int i=0; i<TargetAnimationGroup.Count; i++){
		    _animationGroup.Add(TargetAnimationGroup[i].Target.GetComponent<Animation>());
		}
		
		for(int i=0; i<TargetAnimationGroup.Count; i++){
		    _animatorGroup.Add(TargetAnimationGroup[i].Target.GetComponent<Animator>());
		}
		
		for(int i=0; i<TargetParticleGroup.Count; i++){
		    _particleGroup.Add(TargetParticleGroup[i].GetComponentsInChildren<ParticleSystem>());
		}
	}
	
    #region CameraEventFunc
    private void playCameraAnimation(string animationName)
    {
		// Boss mode routes to CameraLaser only while the race state is InRace. Every other mode
		// routes to CameraTrad whatever the state.
		if(MRScene.Instance.CurrentLevel.Mode == MRMode.Boss){
			if(MRScene.Instance.State == MRRaceState.InRace)
			{
				MRScene.Instance.CameraLaser.PlayAnimationEvent(animationName);
			}
		}else{
			MRScene.Instance.CameraTrad.PlayAnimationEvent(animationName);
		}
    }
	#endregion
	
    #region AnimationEventFunc
	private void playAnimation(int target)
	{
		if(target == -1)
		{		
			// A null _animationName plays the component's default clip. Calling Stop first makes a
			// clip that is already playing restart from its beginning.
			if(_animationName == null) {
				_animation.Stop();
				_animation.Play();	
			}else{
				_animation.Stop();
				_animation.Play(_animationName);
			}
		}else if(target >= 0)
		{
			// An inactive target is activated before its Animation is played.
			if(!TargetAnimationGroup[target].Target.activeSelf) {
				TargetAnimationGroup[target].Target.SetActive(true);
			}
			
			if(_animationName == null) {
				_animationGroup[target].Stop();
				_animationGroup[target].Play();	
			}else{
				_animationGroup[target].Stop();
				_animationGroup[target].Play(TargetAnimationGroup[target].AnimationName);
			}
		}
	}
	
	private void stopAnimation(int target)
	{
		if(target == -1)
		{
			_animation.Stop();
		}else if(target >= 0)
		{
			_animationGroup[target].Stop();
		}
		
	}
	
	private void hideAnimation(int target)
	{
		if(target == -1) {
			if(this.gameObject.activeSelf) {
				this.gameObject.SetActive(false);
			}		
		}else if(target >= 0) {
			if(TargetAnimationGroup[target].Target.activeSelf) {
				TargetAnimationGroup[target].Target.SetActive(false);
			}			
		}
	}
    #endregion
	
	#region AnimatorEventFunc
	private void playAnimator(int target)
	{
		if(target == -1)
		{
			// Only sets the bool parameter to true; the transition it leads to is defined in the
			// Animator controller.
			_animator.SetBool(_animatorName, true);
		}else if(target >= 0)
		{
			if(!TargetAnimationGroup[target].Target.activeSelf) {
				TargetAnimationGroup[target].Target.SetActive(true);
			}
			
			_animatorGroup[target].SetBool(TargetAnimationGroup[target].AnimatorName, true);	
		}
	}
	
	private void stopAnimator(int target)
	{
		if(target == -1)
		{
			_animator.SetBool(_animatorName, false);
		}else if(target >= 0)
		{
			_animatorGroup[target].SetBool(TargetAnimationGroup[target].AnimatorName, false);
		}
		
	}
	
	private void hideAnimator(int target)
	{
		if(target == -1) {
			if(this.gameObject.activeSelf) {
				this.gameObject.SetActive(false);
			}	
		}else if(target >= 0) {
			if(TargetAnimationGroup[target].Target.activeSelf) {
				TargetAnimationGroup[target].Target.SetActive(false);
			}	
		}
	}
    #endregion
	
    #region ParticleEventFunc
	private void playParticle(int target)
	{
		if(target == -1)
		{
			// Stop then Play restarts every child particle system, including ones already
			// emitting.
			foreach(var particle in _particle) {
				particle.Stop();
				particle.Play();
			}
		}else if(target >= 0){
			
			if(!TargetParticleGroup[target].activeSelf) {
				TargetParticleGroup[target].SetActive(true);
			}
			
			foreach(ParticleSystem particle in _particleGroup[target]) {
				particle.Stop();
				particle.Play();
			}
		}
	}
	
	private void stopParticle(int target)
	{
		if(target == -1)
		{
			foreach(var particle in _particle) {
				particle.Stop();
			}
		}else if(target >= 0){
			
			if(!TargetParticleGroup[target].activeSelf) {
				TargetParticleGroup[target].SetActive(true);
			}
			
			foreach(ParticleSystem particle in _particleGroup[target]) {
				particle.Stop();
			}	
		}

	}
	
	private void hideParticle(int target)
	{
		if(target == -1) {
			if(this.gameObject.activeSelf) {
				this.gameObject.SetActive(false);
			}	
		}else if(target >= 0) {
			if(TargetParticleGroup[target].activeSelf) {
				TargetParticleGroup[target].SetActive(false);
			}	
		}
	}
	#endregion
	
    #region SoundEventFunc
	private void playAudio(int i)
	{
		if(_mainCamera == null){
			if(MRScene.Instance != null && MRScene.Instance.MainCamera != null)
			{
				_mainCamera = MRScene.Instance.MainCamera.gameObject;
			}else{
				
				var cameras = GameObject.FindObjectsOfType<Camera>();
				foreach(var camera in cameras){
					if(camera.gameObject.GetComponent<AudioListener>() != null){
						_mainCamera = camera.gameObject;
						break;
					}
				}
			}
		}
		
		// Looks for an instance spawned earlier under the camera by SoundName plus Unity's
		// "(Clone)" suffix. Repeated calls then replay that AudioSource rather than stacking
		// copies.
		GameObject obj = MRHelper.FindInChildren(_mainCamera, SoundName[i] + "(Clone)", false);
		if(obj != null) {
			AudioSource source = obj.GetComponentInChildren<AudioSource>();
			source.Play();	
			return;
		}else{
			GameObject gobj = MRAssetManager.Instance.Load(SoundName[i]) as GameObject;
			if (gobj == null) {
            	gobj = MRAssetManager.Instance.Load(SoundName[i]) as GameObject;
        	}
			
			// A new instance is parented to the camera with zero local position and rotation and
			// unit scale, so it sits at the camera.
			obj = (GameObject)GameObject.Instantiate(gobj);
			obj.transform.parent = _mainCamera.transform;
			obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			obj.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			AudioSource source = obj.GetComponentInChildren<AudioSource>();
			source.Play();	
		}			
	}
    #endregion
	
	private void playAnimatorEvents() {
		
		if(AniEvents != null) {
			AniEvents();
		}
		
	}
}
