/*
 * Plays the intro cutscene, in which a camera clip sequence drives a running character and a herd
 * of NPC boars, fences, gates and a flag, then fades to the "Loading" scene. Start caches the
 * scene objects, freezes the NPC animators and disables the fence, gate and flag clips until the
 * Start, Door and Flag methods turn them on. Every Update raises AnimationEventStart, whose
 * handler moves the camera from NULL to Intro_sc01 and, once that clip stops, to Intro_sc03.
 * CharacterRunning moves objects forward each frame according to currentIndex and the NPC flags,
 * and Space on non-handheld devices skips ahead.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingIntro : MonoBehaviour {

	Animation _cameraAnimation;
	/// <summary>
	/// Maps camera steps to clip names; Intro_sc02 has an entry but ChangeCameraState never plays
	/// it.
	/// </summary>
	Dictionary<IntroAnimationIndex, string> _cameraAnimationDic = new Dictionary<IntroAnimationIndex, string>();

	GameObject _character;
	Animator _characterAnimator;
	/// <summary>
	/// Enum value whose name is the animator bool currently set true; while it is NULL,
	/// ChangeCharacterState ignores every request.
	/// </summary>
	public CharacterAnimationIndex _characterState;

	GameObject _npcGroup;
	GameObject _npcJump;
	Animator _npcJumpAnimation;
	GameObject _npcFront;
	Animator _npcFrontAnimation;
	/// <summary>
	/// Set by SlowNpc; during Intro_sc01 the NPC group then advances at PigRunSpeed.
	/// </summary>
	bool _slowDownSpeed;
	GameObject _npcCreature;
	Animator _npcCreatureAnimation;

	List<Animator> _npcGroupAnimation = new List<Animator>();

	Animation _fence;
	/// <summary>
	/// Set by StartNpc and cleared by SlowNpc; during Intro_sc01 it moves the NPC group at
	/// PigFlySpeed.
	/// </summary>
	bool _startNpc;

	GameObject _flagBig;
	Animation _flagBigAnimation;

	List<Animation> _doorAnimation = new List<Animation>();
	
	public float RunSpeed;
	public float DashSpeed;
	public float PigFlySpeed;
	public float PigRunSpeed;
	public float PigDashSpeed;
	public float _slowJump;
	public float PlayerDashPosition;
	public float PigJumpInPosition=120f;
	public float PigStartPosition;
	public float PigFollowPosition;
	MRFadeInOut fadeInOut;
	MRRouter _router;
	/// <summary>
	/// Camera step reached so far; the event handler branches on this value, not on the index it is
	/// passed.
	/// </summary>
	public IntroAnimationIndex currentIndex = IntroAnimationIndex.NULL;
	public List<string> SoundName = new List<string> ();
	/// <summary>
	/// True on handheld devices, where SkipScene watches touches instead of the Space key.
	/// </summary>
	bool stationType = false;
	public event IntroAnimationHandler AnimationEventStart;

	void Awake () 
	{
	}

	void Start () 
	{
		if(SystemInfo.deviceType == DeviceType.Handheld){
			stationType = true;
		}
		// Stores the next stage scene name in Global.loadName before the intro runs.
		Global.loadName = MRHelper.getStageScene();
		_cameraAnimation = GetComponent<Animation>();
		// ClampForever holds each camera clip on its last frame after it ends.
		_cameraAnimation.wrapMode = WrapMode.ClampForever;

		_cameraAnimationDic.Add(IntroAnimationIndex.Intro_sc01, "Intro_sc01");
		_cameraAnimationDic.Add(IntroAnimationIndex.Intro_sc02, "Intro_sc02");
		_cameraAnimationDic.Add(IntroAnimationIndex.Intro_sc03, "Intro_sc03");
		_character = MRSceneObj.Instance.Find("KuruBrothers_Intro");
		_characterAnimator = _character.GetComponentInChildren<Animator>();
		_npcGroup = MRSceneObj.Instance.Find("NpcGroup");
		// Every NPC animator is collected and frozen at speed 0 until StartNpc gives the animators
		// their speeds.
		foreach(Animator animator in _npcGroup.GetComponentsInChildren<Animator>())
		{
			_npcGroupAnimation.Add(animator);
		}
		foreach(Animator animationGroup in _npcGroupAnimation)
		{
			animationGroup.speed = 0;
		}
		// A zero PigStartPosition leaves the group where the scene placed it; the same zero test
		// is used for PigFollowPosition and PlayerDashPosition.
		if(PigStartPosition!=0)
		{
			_npcGroup.transform.position =new Vector3(0f,0f,PigStartPosition);
		}
		_npcJump = MRHelper.FindInChildren(_npcGroup, "A_Npc_Boar_HighPoly_Jump");
		_npcJumpAnimation = _npcJump.GetComponentInChildren<Animator>();
		_npcFront = MRHelper.FindInChildren(_npcGroup, "A_Npc_Boar_HighPoly_Front");
		_npcFrontAnimation = _npcFront.GetComponentInChildren<Animator>();
		// The jump and front boars are taken out of the group list so StartNpc, SlowNpc and the
		// follow step can drive them with their own speeds and states.
		_npcGroupAnimation.Remove(_npcJumpAnimation);
		_npcGroupAnimation.Remove(_npcFrontAnimation);
		_npcGroup.SetActive(false);
		_npcCreature = MRSceneObj.Instance.Find("A_NPC_Intro_Creature");
		_npcCreatureAnimation = _npcCreature.GetComponentInChildren<Animator>();
		_npcCreatureAnimation.enabled= false;
		_npcCreature.SetActive(false);
		GameObject fence = MRSceneObj.Instance.Find("Fence");
		_fence = MRHelper.FindInChildren(fence, "FenceSwitch").GetComponentInChildren<Animation>();
		_fence.Stop();
		_fence.enabled = false;

		_doorAnimation.Add(MRHelper.FindInChildren(fence, "CS01_Intro_Gate_L").GetComponent<Animation>());
		_doorAnimation.Add(MRHelper.FindInChildren(fence, "CS01_Intro_Gate_R").GetComponent<Animation>());

		foreach(Animation door in _doorAnimation)
		{
			door.Stop();
			door.enabled = false;
		}
		_flagBig = MRSceneObj.Instance.Find("GO_FlagBig");
		_flagBigAnimation = _flagBig.GetComponentInChildren<Animation>();
		_flagBigAnimation.Stop();
		_flagBigAnimation.enabled = false;

		// The fade object is created here with alpha 0 and faded out; this one instance is reused
		// for every later fade in this scene.
		GameObject mygameObject = (GameObject)GameObject.Instantiate(Singleton<CALVINEX.MRAssetManager>.Instance.Load("GO_FadeInOut"));
		fadeInOut = mygameObject.GetComponent<MRFadeInOut>();
		fadeInOut._alphaFadeValue = 0f;
		fadeInOut.fadeSpeed = 1f;
		fadeInOut.FadeOut();

		// Subscribed at the end of Start, after every object the handler touches has been cached.
		AnimationEventStart += HandleAnimationEventStart;
	}

	/// <summary>
	/// Animator parameters are named after the enum values: the old state's bool is cleared and the
	/// new one set. Example: going from RS_run to RS_dash calls SetBool("RS_run", false) and then
	/// SetBool("RS_dash", true). Asking for the current state does nothing.
	/// </summary>
	public void ChangeCharacterState(CharacterAnimationIndex state)
	{
		if (_characterState == CharacterAnimationIndex.NULL)
			return;
		
		if (_characterState != state)
		{
			_characterAnimator.SetBool(_characterState.ToString(), false);
			_characterAnimator.SetBool(state.ToString(), true);
			_characterState = state;
		}
	}

	/// <summary>
	/// The step is recorded even for Intro_sc02, which is not played, so the handler and
	/// CharacterRunning still see that step.
	/// </summary>
	public void ChangeCameraState(IntroAnimationIndex state)
	{
		if (currentIndex != state)
		{
			if (state != IntroAnimationIndex.Intro_sc02)
				_cameraAnimation.Play(_cameraAnimationDic[state]);
			currentIndex = state;
		}
	}

	/// <summary>
	/// Runs every frame from Update and also from SendEvent. On the first frame with no clip
	/// playing and no step, it starts Intro_sc01 with the prepare pose. After Intro_sc01 stops, it
	/// fades out again, moves the NPCs and the player to their follow and dash positions when those
	/// are set, and switches to Intro_sc03 with the dash state.
	/// </summary>
	void HandleAnimationEventStart (GameObject obj, IntroAnimationIndex index) 
	{
	
		if (_cameraAnimation.isPlaying == false && currentIndex == IntroAnimationIndex.NULL)
		{
			ChangeCameraState(IntroAnimationIndex.Intro_sc01);
			ChangeCharacterState(CharacterAnimationIndex.RS_prepare_intro);
		}
		else if (_cameraAnimation.isPlaying == false && currentIndex == IntroAnimationIndex.Intro_sc01)
		{
			fadeInOut.fadeSpeed = 1f;
			fadeInOut.FadeOut();
			if(PigFollowPosition!=0)
			{
				_npcGroup.transform.position =new Vector3(0f,0f,PigFollowPosition);
				// The main group switches to a full run while the jump boar jumps and the front
				// boar runs at 1.5 times speed.
				foreach(Animator animator in _npcGroupAnimation)
				{
					animator.SetBool("RS_run_slowly",false);
					animator.SetBool("RS_run", true);
				}
					_npcJumpAnimation.SetBool("RS_run_slowly",false);
					_npcJumpAnimation.SetBool("RS_jump_n",true);
					_npcFrontAnimation.SetBool("RS_jump_n",false);
					_npcFrontAnimation.SetBool("RS_run", true);
					_npcFrontAnimation.speed=1.5f;
			}
			if(PlayerDashPosition!=0)
			{
				_character.transform.position =new Vector3(0f,0f,PlayerDashPosition);
			}
			
			ChangeCameraState(IntroAnimationIndex.Intro_sc03);
			ChangeCharacterState(CharacterAnimationIndex.RS_dash);
		}
	}

	/// <summary>
	/// Each call moves the shared character and group whatever obj is, and Update calls it twice
	/// per frame, so each rate applies twice. Example: RunSpeed 5 at 60 frames per second moves the
	/// character 2 × 5 / 60 ≈ 0.17 units per frame.
	/// </summary>
	void CharacterRunning(GameObject obj)
	{
		if(_characterState == CharacterAnimationIndex.RS_run)
		{
			_character.transform.position += Time.deltaTime * RunSpeed * Vector3.forward;
		}
		// StartNpc and SlowNpc switch the group between the fly rate and the slower run rate
		// during Intro_sc01.
		if(currentIndex == IntroAnimationIndex.Intro_sc01&&_startNpc==true)
		{	
			_npcGroup.transform.position +=  Time.deltaTime * PigFlySpeed * Vector3.forward;
		}
		if(currentIndex == IntroAnimationIndex.Intro_sc01&&_slowDownSpeed==true)

		{	
			_npcGroup.transform.position +=  Time.deltaTime * PigRunSpeed * Vector3.forward;
		}
		// In Intro_sc03 the character and the NPC group both move at their dash rates.
		if(currentIndex == IntroAnimationIndex.Intro_sc03)
		{
			_character.transform.position +=  Time.deltaTime * DashSpeed * Vector3.forward;
			_npcGroup.transform.position +=  Time.deltaTime * PigDashSpeed * Vector3.forward;
		}
	}
	


	void ChangeAnimationSpeed(float speed)
	{
		_characterAnimator.speed = speed;

	}

	/// <summary>
	/// Enables and starts both gate clips, which Start stopped and disabled.
	/// </summary>
	void DoorOpen()
	{
		foreach(Animation door in _doorAnimation)
		{
			door.enabled = true;
			door.Play();
		}
	}

	void StartRunning()
	{
		ChangeCharacterState(CharacterAnimationIndex.RS_run);
	}

	void StartFadeIn()
	{
		fadeInOut.fadeSpeed=1f;
		fadeInOut.FadeIn();
	}

	/// <summary>
	/// Shows the creature and the NPC group and starts the fence clip, all of which Start hid or
	/// disabled.
	/// </summary>
	void StartFence()
	{
		_npcCreature.SetActive(true);
		_npcGroup.SetActive(true);
		_npcCreatureAnimation.enabled=true;
		_fence.enabled = true;
		_fence.Play();
	}
	
	void StartNpc()
	{
		_startNpc = true;
		for(int i =0;i<_npcGroupAnimation.Count;i++)
		{
			// Each boar gets a slightly different speed so they do not move in lockstep: index 0
			// plays at 1.0 and index 3 at 1.3.
			_npcGroupAnimation[i].speed = 1+i*0.1f;
			_npcGroupAnimation[i].SetBool("RS_jump_m",true);
		}
		_npcFrontAnimation.speed=1.5f;
		_npcFrontAnimation.SetBool("RS_jump_m",true);
		_npcJumpAnimation.speed=1.2f;
		_npcJumpAnimation.SetBool("RS_jump_m",true);
	}
	
	/// <summary>
	/// Stops the fly movement and switches to the slower run rate, sending the group and the jump
	/// boar to a slow run and the front boar to the other jump at _slowJump speed.
	/// </summary>
	void SlowNpc()
	{
		_startNpc = false;
		_slowDownSpeed = true;
		foreach(Animator animator in _npcGroupAnimation)
		{
			animator.SetBool("RS_jump_m",false);
			animator.SetBool("RS_run_slowly",true);
		}
		_npcJumpAnimation.SetBool("RS_jump_m",false);
		_npcJumpAnimation.SetBool("RS_run_slowly",true);
		_npcFrontAnimation.SetBool("RS_jump_m",false);
		_npcFrontAnimation.SetBool("RS_jump_n",true);
		// The front boar keeps this speed until the follow step in the handler sets it to 1.5.
		_npcFrontAnimation.speed=_slowJump;
	}

	void StartFlag()
	{
		_flagBigAnimation.enabled = true;
		_flagBigAnimation.Play();
	}
	/// <summary>
	/// Looks for a child named after SoundName[i] plus "(Clone)", the suffix Instantiate gives
	/// copies. If none exists, the prefab is instantiated once and placed at this transform's
	/// origin, and later calls replay that child.
	/// </summary>
	void playAudio(int i)
	{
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
	void Update () 
	{
		// Drives the intro state machine once per frame before movement and the skip check.
		AnimationEventStart(gameObject, currentIndex);
		CharacterRunning(_character);
		CharacterRunning(_npcGroup);
		SkipScene ();
	}

	void LoadMainRouter()
	{
		// The isLoadingLevel check and the caller's isLoading flag keep repeated triggers from
		// starting a second fade.
		if(!Application.isLoadingLevel){
			fadeInOut.onFadeIn= ()=>{
				loadScene();
			};
			fadeInOut.fadeSpeed=1.1f;
			fadeInOut.FadeIn();
		}
	}
	/// <summary>
	/// Called from the fade-in callback, so the scene switch happens only once the screen is
	/// covered.
	/// </summary>
	void loadScene(){
		Application.LoadLevel("Loading");
	}
	bool isLoading;
	/// <summary>
	/// isLoading makes the skip one-shot; on handheld devices a touch only sets the flag.
	/// </summary>
	void SkipScene () 
	{
		if(!isLoading){
			if(stationType){
				if(Input.touchCount>0){
					isLoading=true;
				}
		    }else{
				if (Input.GetKeyDown (KeyCode.Space)) {
					LoadMainRouter();
					isLoading=true;
				}
			}
		}
	}
	
	/// <summary>
	/// Takes an int and casts it to IntroAnimationIndex, then raises the same event Update raises;
	/// the handler does not read that index.
	/// </summary>
	public void SendEvent(int index)
	{
		if (AnimationEventStart != null)
			AnimationEventStart(this.gameObject, (IntroAnimationIndex)index);
	}
}
