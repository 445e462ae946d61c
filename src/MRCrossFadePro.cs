/*
 * Runs the pre-race camera intro. MRStart takes the second camera from the scene, stops camera3's
 * animation and disables the managed camera, then calls Reset. Outside boss battles, Reset shows
 * camera3, plays its turn-on clip and starts a countdown of cam1ShowTime seconds. Update counts
 * down and sets _play one frame after the countdown ends, or at once when camera1 is hidden by
 * SkipAnimation or the S key during Foreplay2. DoFade cross-fades two cameras through
 * MRScreenWipe.
 */
using UnityEngine;
using System.Collections;

public class MRCrossFadePro : MonoBehaviour
{
	public Camera camera1;
	private Camera camera2;
	public Camera camera3;

	public float fadeTime = 1f;
	public float cam1ShowTime = 5f;
	
	private bool inProgress = false;
	private float _showTime = 0;
	private bool _play = false;
	
	private MRScene _scene;
	
	private bool _startTag = false;
	
	private bool pauseCamera = false;
	
	private Animation _animation;
	
	public void MRStart()
	{
		_scene = MRScene.Instance;
		camera2 = _scene.MainCharacterShowCamera;
		_animation = camera3.GetComponentInChildren<Animation>();
		if(_animation != null)
		{
			_animation.Stop();
			_animation.playAutomatically = false;
		}
		
		MRCameraManager.Instance.DisableCamera();
		
		Reset();
	}
	
	public void SkipAnimation()
	{
		if(camera1.gameObject.activeSelf)
		{
			camera1.transform.gameObject.SetActive(false);
			
			_play = true;
		}
	}
	
	void Update()
	{
		// While the game is paused, the countdown and the skip key are frozen.
		if(MRScene.Instance != null && MRScene.Instance.GamePause)
			return;
		
		if(_showTime > 0)
		{
			_showTime -= Time.deltaTime;
			// If a skip has already set _play, no timer coroutine is started.
			if(_showTime <= 0 && !_play)
			{
				_showTime = 0;
				StartCoroutine(WaitTimer());
			}
		}
		
		if(_play && !_startTag)
		{
			_startTag = true;
		}
		
		if(camera1.gameObject.activeSelf && _scene.State == MRRaceState.Foreplay2 && Input.GetKeyDown(KeyCode.S))
		{
			camera1.transform.gameObject.SetActive(false);
			_play = true;
		}
	}
	
	IEnumerator WaitTimer()
	{
		// Waits a single frame before setting _play.
		yield return 0;
		_play = true;
	}

	private IEnumerator DoFade(Camera cam1, Camera cam2, float time)
	{
		if(!cam2.gameObject.activeSelf)
		{
			cam2.gameObject.SetActive(true);
		}
		
		if (cam1.gameObject.activeSelf && cam2.gameObject.activeSelf) {
			if (inProgress) {
				yield return false;
			}
				
			// inProgress stays true across the wait on MRScreenWipe's fade.
			inProgress = true;
			yield return StartCoroutine(MRScreenWipe.use.CrossFadePro(cam1, cam2, time));
			inProgress = false;
		}
	}
	
	public virtual void Reset()
	{
		// This needs MRStart to have set camera2 and _scene first.
		camera2.gameObject.SetActive(false);
		if(_scene.GamePlayType != MRGamePlayType.BossBattle)
		{
			_showTime = cam1ShowTime;
			_startTag = false;
			_play = false;
			camera1.gameObject.SetActive(false);
			camera3.gameObject.SetActive(true);
			// While paused, the clip is not restarted here; pauseCameraTrad(false) rewinds and
			// plays it later.
			if(!pauseCamera)
			{
				_animation.Rewind("Camera_Trad_00_TurnOn");
				_animation.Play("Camera_Trad_00_TurnOn");
			}
		}
		else
		{
			camera1.gameObject.SetActive(false);
		}
	}
	
	public void pauseCameraTrad(bool pause)
	{
		pauseCamera = pause;
		if(pauseCamera)
		{
			if(_animation != null)
			{
				_animation.Stop();
			}
		}
		else
		{
			if(_animation != null)
			{
				_animation.Rewind("Camera_Trad_00_TurnOn");
				_animation.Play("Camera_Trad_00_TurnOn");
			}
		}
	}
}
