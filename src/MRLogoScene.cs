/*
 * Shows the logo scene. A fade from white runs at start, and MRTimerEvent schedules a fade back to
 * white at _fadeInTime and a scene switch at _switchSceneTime. On the switch, a PlayerPrefs flag
 * under "intro" decides whether the intro scene plays or the stage scene from
 * MRHelper.getStageScene loads. Space starts loading Global.loadName directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class MRLogoScene : MonoBehaviour
{
	private const string INTRO_KEY = "intro";

	public float _fadeInTime=4f;
	public float _switchSceneTime= 5f;
	public float _fadeFromWhiteTime=0.1f;
	public float _fadeToWhiteTime=1f;

	public List<string> SoundName = new List<string> ();

	// Use this for initialization
	void Start () {
		GameObject mygameObject = (GameObject)GameObject.Instantiate(Singleton<CALVINEX.MRAssetManager>.Instance.Load("GO_FadeInOut"));
		MRFadeInOut fadeInOut = mygameObject.GetComponent<MRFadeInOut>();
		fadeInOut._alphaFadeValue = 0f;
		fadeInOut.fadeSpeed = _fadeFromWhiteTime;
		fadeInOut.FadeOut();

		MRTimerEvent.SetTimer(this, _fadeInTime, () => {
			fadeInOut.fadeSpeed = _fadeToWhiteTime;
			fadeInOut.FadeIn();			
		});

		MRTimerEvent.SetTimer(this, _switchSceneTime, () => {
			LoadMainRouter();
		});
	}

	// Update is called once per frame
	void Update () {
		SkipScene ();
	}

	/// <summary>
	/// A missing key reads as 0, which LoadMainRouter treats as the intro not yet having been
	/// shown.
	/// </summary>
	void loadIntro ()
	{
		Global.IntroCount = PlayerPrefs.GetInt (INTRO_KEY, 0);
	}
	
	public void saveIntro ()
	{
		PlayerPrefs.SetInt (INTRO_KEY, 1);
	}

	void SkipScene()
	{
		if (Input.GetKeyDown (KeyCode.Space)) {
			Application.LoadLevelAsync(Global.loadName);
		}
	}

	void LoadMainRouter ()
	{
		loadIntro ();
		if (Global.IntroCount == 0) {
			// The flag is saved before loading so the intro plays only on the first run; the key
			// name is also the intro scene's name.
			saveIntro ();
			Application.LoadLevel (INTRO_KEY);
		}else{
			Global.loadName = MRHelper.getStageScene();
			Application.LoadLevel (Global.loadName);
		}
	
	}

	/// <summary>
	/// Creates each sound's object once as a child at this transform's origin and replays it on
	/// later calls, finding it by the "(Clone)" suffix Instantiate adds.
	/// </summary>
	void playAudio(int i){		
		GameObject audio=MRHelper.FindInChildren(gameObject,SoundName[i]+"(Clone)");
		if(audio!=null){
			AudioSource a =audio.GetComponentInChildren<AudioSource>();
			a.Play();
		}else{
			GameObject _audio=(Singleton<CALVINEX.MRAssetManager>.Instance.Load(SoundName[i]) as GameObject);
			if(_audio==null){
				_audio=(Singleton<CALVINEX.MRAssetManager>.Instance.Load(SoundName[i]) as GameObject);
			}
			audio=(GameObject)Object.Instantiate(_audio);
			audio.transform.parent=gameObject.transform;
			audio.transform.localPosition = new Vector3(0, 0, 0);
			audio.transform.localEulerAngles = new Vector3(0, 0, 0);
			audio.transform.localScale = new Vector3(1f, 1f,1f);
			AudioSource a =audio.GetComponentInChildren<AudioSource>();
			a.Play();
		}
	}
}
