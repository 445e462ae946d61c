/*
 * Runs a tentacle hammer attack that warns on the runner's track, strikes after a countdown, and
 * can repeat for a set number of strikes. startSkill locks the runner's current track, plays the
 * warning effects and sets leftTime. While the scene is InRace, MRUpdate moves the hammer along
 * with the runner, counts leftTime down to executeSkill, then runs a tentacle timer that unlocks
 * the track and calls startSkill again while strikes remain. Changing lanes shortens the countdown
 * through stopSkill. After the last strike, the finish callback fires once the finish wait runs
 * out; Reset clears the locks and timers and deactivates the objects for pooling.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MRSkillTailHammer : MRSkillController
{
	/// <summary>
	/// Length of the tentacle phase in seconds; the track is unlocked at half of it, 0.35.
	/// </summary>
	private const float TentacleTime = 0.7f;
	/// <summary>
	/// Finish wait restored when the last strike is scheduled.
	/// </summary>
	private const float WaitForFinish = 0.75f;
	
	/// <summary>
	/// Inspector warning time, copied into _warningTime on start and on Reset.
	/// </summary>
	public float waringTime = 1f;
    public float leftTime = 0f;
	/// <summary>
	/// Upper bound on each countdown; LeftTimeChange lowers it to no less than 0.6.
	/// </summary>
	public float preLeftTime = 1f;
	/// <summary>
	/// Longest countdown left once the runner changes lanes.
	/// </summary>
	public float attackDelayTime = 0.6f;
	
	//技能释放前的警告时间
	private float _warningTime = 1f;
	
	/// <summary>
	/// Strikes remaining; startSkill decrements it once per strike.
	/// </summary>
	private int _count = 0;
	
	private bool _isLock = true;
	
	private bool isActive = false;
	
	/// <summary>
	/// True while no countdown is pending; startSkill clears it and the last strike sets it again.
	/// </summary>
	private bool isTimeFinish = true;
	
	private GameObject _skillTarget = null; // skill target
	
    // Effect container
    private ParticleSystem[] waringParticles = null;
    private ParticleSystem[] attackParticles = null;
	
	private bool _useSkillCondition = false;
	
    // Use this for initialization
    public override void MRStart()
    {
        _effectGame = MRHelper.FindInChildren(gameObject, "GO_PFX_CharacterFall");
		waringParticles = _effectGame.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem p in waringParticles){
			p.Stop();
		}
		
		_attackEffectGame = MRHelper.FindInChildren(gameObject, "GO_PFX_Attack");
		attackParticles = _attackEffectGame.GetComponentsInChildren<ParticleSystem>();
		
		tentacle = MRHelper.FindInChildren(gameObject, "A_Skill_Tentacle");
		_tentacleAnimator = tentacle.GetComponentInChildren<Animator>();
		if(_tentacleAnimator != null){
			// Speed 0 holds the tentacle frozen until executeSkill sets it to 1.
			_tentacleAnimator.speed = 0;
			_animalEventMgr = _tentacleAnimator.GetComponent<AnimationEventManager>();
			_animalEventMgr.animationDatas[0].onHandleEventTime += onAnimalAttackFinish;
		}
		
		_controller = MRScene.Instance.GetMainRunnerController();
		// Removing before adding keeps a single subscription if MRStart runs again.
		_controller.StateChanged -= RunnerStateChangedEventHandler;
		_controller.StateChanged += RunnerStateChangedEventHandler;
		_warningTime = waringTime;
    }
	
	/// <summary>
	/// Called from the animation event: freezes and hides the tentacle once the attack plays.
	/// </summary>
	public void onAnimalAttackFinish(){
		_tentacleAnimator.speed = 0;
		if(tentacle.activeSelf){
			tentacle.SetActive(false);
		}
	}
	
	private float _waitForFinish = 0.75f;
	
	private float _offset = 10f;
	
	private float _skillRate = 1f;
	
    public void startSkill(GameObject skillTarget, int skillCount=0, float rate = 1f)
    {
		
		_skillRate = rate;

		if(this.tentacle.activeSelf == false){
			this.tentacle.SetActive(true);
		}
		// A count of 0 keeps the current _count, which is how repeat strikes continue the
		// sequence.
		if(skillCount != 0){
			_count = skillCount;
		}
        _track = MRScene.Instance.GetTrackLine(_controller.Runner.TrackLine.trackId);
		// Every locked track is recorded so Reset can unlock all of them.
		if(!this._trackLineGroup.Contains(_track)){
			this._trackLineGroup.Add(_track);
		}
		_skillTarget = skillTarget; // target
		_track.isLock = true;
		_count--;
		foreach(ParticleSystem p in waringParticles){
			p.Play();
		}
		_controller.showWarning();
		isActive = true;
		// _warningTime is clamped to at least 1, the countdown is min(_warningTime, preLeftTime)
		// times rate, and then _warningTime drops by 1. With both at 1 and rate 1.5, leftTime is
		// 1.5.
		if(_warningTime < 1f){
			_warningTime = 1f;
		}
        leftTime = (_warningTime < preLeftTime? _warningTime : preLeftTime) * rate;
		
		_warningTime --;
		isTimeFinish = false;
		// Last strike scheduled: restart the finish wait so the callback follows this strike.
		if(_count <= 0){
			_waitForFinish = WaitForFinish;
		}
    }
	
	public void LeftTimeChange()
	{
		
		// Each call cuts 0.1: 1, 0.9, 0.8, 0.7, then it stays at 0.6.
		preLeftTime -= 0.1f;
		preLeftTime = preLeftTime > 0.6 ? preLeftTime : 0.6f;
	}
    
	private void waitForSkillFinish()
	{
		if(isTimeFinish){
			// The callback fires once, on the frame the wait crosses zero.
			if(this._waitForFinish > 0)
			{
				this._waitForFinish -= Time.deltaTime;
				if(_waitForFinish <= 0){
					foreach(ParticleSystem p in waringParticles){
						p.Stop();
					}
					if(this.onHandleAttackFinish != null){
						this.onHandleAttackFinish();
					}
				}
			}
		}
	}
	
	private void startSkillAgain()
	{

		// Phase one counts down to the strike; the else branch runs the tentacle phase after it.
		if(this.leftTime > 0 && isTimeFinish == false)
		{
            leftTime -= Time.deltaTime;
			// time out
			if (leftTime <= 0)
			{
				executeSkill();
                //if no count then finish
                if (_count <= 0)
				{
					isTimeFinish = true;
					isActive = false;
				}
			}	
		}
		else{
			if(this._tentacleTime > 0)
			{
				this._tentacleTime -= Time.deltaTime;
				if(_track != null && _track.isLock){
					// The track unlocks when the timer reaches _tentacleLockTime, half of
					// TentacleTime.
					if(_tentacleTime <= _tentacleLockTime || _tentacleTime <= 0){
						_track.isLock = false;
					}
				}
				if(this._tentacleTime <= 0){
					if(_count > 0){
						// Repeat strike: count 0 keeps _count, and the same rate is passed on.
						startSkill(_skillTarget, 0, _skillRate);
					}
				}
			}
		}
	}
	
	private void stopSkill(){
		// Only shortens: 0.9 becomes 0.6, while 0.3 stays 0.3.
		leftTime = leftTime > attackDelayTime ? attackDelayTime : leftTime;
	}
	
    private void executeSkill()
    {
		// Damage applies only if the runner is rendered, the race is on and the runner is still on
		// the locked track.
		if(isActive && _controller.isRender && MRScene.Instance.State == MRRaceState.InRace && _track.trackId == _controller.Runner.TrackLine.trackId){
			_controller.MainHurtEvent(null);
		}
		// The animation restarts from frame 0, and the event check later calls
		// onAnimalAttackFinish.
		this._tentacleAnimator.speed = 1;
		_tentacleAnimator.Play("Tentacle_Attack",0,0);
		this._animalEventMgr.startEventCheck("Base Layer.Tentacle_Attack");
		this._tentacleTime = TentacleTime;
		this._tentacleLockTime = 0.5f * this._tentacleTime;
		foreach(ParticleSystem p in waringParticles){
			p.Stop();
			p.Clear();
		}
		foreach(ParticleSystem p in attackParticles){
			p.Play();
		}
		_controller.hideWarning();
		
		MRAudioManager.Instance.playSound(SoundType.Sound_Level_Hammer, MRScene.Instance.MainCamera.gameObject);
    }
	
	private MRRunnerController _controller = null;
	
	private MRTrackLine _track = null;
	
	private MRRunner _runner = null;
	public MRRunner Runner{
		get{return _runner;}
		set{_runner = value;}
	}
	// for pooling - Tentacle
	private GameObject tentacle = null;
	public GameObject Tentacle{
		get{return this.tentacle;}
	}
	
	// for pooling - Effect
	private GameObject _effectGame = null;
	public GameObject EffectGame{
		get{return _effectGame;}
		set{_effectGame = value;}
	}
	
	// for pooling
	private GameObject _attackEffectGame = null;
	public GameObject AttackEffectGame{
		get{return this._attackEffectGame;}
		set{this._attackEffectGame = value;}
	}
	
	private Animator _tentacleAnimator = null;
	private AnimationEventManager _animalEventMgr = null;
	[NonSerialized]
	public HandleTailFinish onHandleAttackFinish;
	
	//触手动画时间
	private float _tentacleLockTime = 0f;
	private float _tentacleTime = 0f;
	private List<MRTrackLine> _trackLineGroup = new List<MRTrackLine>();
	
    public override void MRUpdate()
    {
        
        // checking
        if (null != MRScene.Instance && MRScene.Instance.State == MRRaceState.InRace)
        {
            skillEffect();
			waitForSkillFinish();
            startSkillAgain();
			trackChangedEvent();
        }
    }
	
	public void Reset()
	{
		foreach(ParticleSystem p in waringParticles){
			p.Stop();
			p.Clear();
		}
		_controller.hideWarning();
		// Keeps waitForSkillFinish idle after a reset; with both timers at 0, startSkillAgain does
		// nothing either.
		isTimeFinish = false;
		isActive = false;
		if(_track != null){
			_track.isLock = false;
		}
		foreach(MRTrackLine t in this._trackLineGroup)
		{
			t.isLock = false;
		}
		if(_tentacleAnimator != null){
			_tentacleAnimator.speed = 0;
		}
		leftTime = 0f;
		_tentacleTime = 0f;
		_warningTime = waringTime;
		// Positions are zeroed and the object deactivated so a pool can reuse it.
		this.gameObject.transform.localPosition = Vector3.zero;
		this.tentacle.transform.localPosition = Vector3.zero;
		if(this.tentacle.activeSelf){
			this.tentacle.SetActive(false);
		}

		if(this.gameObject.activeSelf){
			this.gameObject.SetActive(false);
		}
	}
    /// <summary>
    /// render effect immediately
    /// </summary>
    private void skillEffect()
    {
		// Keeps the hammer on the locked track at the runner's current move length.
		transform.position = MRHelper.getTrackPositionByLength(_track.trackId, 0f, _controller.Runner.MoveUtility.moveLength);
    }
	
	private void RunnerStateChangedEventHandler(object sender, MRRunnerStateChangedEventArgs evt)
	{
		// A sideways move hides the warning and, if a strike is pending, shortens its countdown.
		if (evt.currentState == MRRunnerState.RS_MoveLeft ||
		    evt.currentState == MRRunnerState.RS_MoveRight)
		{
			_controller.hideWarning();
			if(isActive){
				if(_isLock){
					stopSkill();
				}
			}
		}
	}
	
	private void trackChangedEvent()
	{
		if(isActive){
			if(_track != null){
			// on new track
				if(_track.trackId != _controller.Runner.TrackLine.trackId){
      				_controller.hideWarning();
					
					if(_isLock){
						stopSkill();
					}
				}else if(_track.trackId == _controller.Runner.TrackLine.trackId && !_isLock){
					_isLock = true;
				}
			}
		}
	}
}
