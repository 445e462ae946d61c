/*
 * Swaps a runner's model data in from an MRRunnerModelInfo, runs the relay-baton second life, and
 * resets runner state between races. Race start arrives through HandlerRaceEvent, which sets
 * speed, acceleration and the opening animation from the prepare result. The second life is a
 * chain: RelayBatonEventHandler arms a run-out timer, RunOutAndChangeAnimation counts it down, and
 * RelayBatonEvent then revives the runner. Reset clears per-race flags and rebuilds speeds; for
 * the main runner it either calls showFade at once or registers it as the MRFadeInOut onFadeOut
 * callback. MoveLeft picks one lane action in a fixed priority: barge a runner, jump, barge an NPC
 * or obstacle, then a plain move.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class MRRunnerController : MonoBehaviour, ISkillUser, IComparable
{
    /// <summary>
    /// Copies references from the model's MRRunnerModelInfo into this controller and recomputes HP,
    /// max HP and strength with equipment bonuses. ResetChargeSkill runs last, after every new
    /// reference is in place.
    /// </summary>
    private void ChangeRunnerModelParameterState(GameObject monster)
	{
		MRRunnerModelInfo curRMI = monster.GetComponent<MRRunnerModelInfo>();
		// Puts the model back at the parent origin, undoing any forward offset left by
		// RunOutAndChangeAnimation.
		monster.transform.localPosition = Vector3.zero;  
      
		_monsterProfile = curRMI.MonsterProfile;
		_runnerModelInfo = curRMI;
		_runner.Equipment = curRMI.Equipment;
		_ID = curRMI.ID;
        _allCrlObj = curRMI.AllCrlObj;
        // Flat equipment life is added before the percent is applied, then rounded. For example,
        // HP 100, EquipLifePoint 20 and EquipLifePercent 0.1 give (100 + 20) × 1.1 = 132.
        HP = Mathf.RoundToInt((curRMI.HP + _runner.Equipment.GetEquipInfo().EquipLifePoint) * (1f + _runner.Equipment.GetEquipInfo().EquipLifePercent));
        _maxHP = Mathf.RoundToInt((curRMI.MaxHP + _runner.Equipment.GetEquipInfo().EquipLifePoint) * (1f + _runner.Equipment.GetEquipInfo().EquipLifePercent));
		// The lists are cleared and refilled element by element, so the controller keeps its own
		// list instances.
		_skinMeshRender.Clear();
		foreach(SkinnedMeshRenderer smr in curRMI.SkinMeshRender){
			_skinMeshRender.Add(smr);
		}
		_mesh.Clear();
		foreach(Mesh mesh in curRMI.SkinMesh){
			_mesh.Add(mesh);
		}
		_rotateObj = curRMI.RotateObj;
		_animators.Clear();
		foreach(Animator anim in curRMI.Animators){
			_animators.Add(anim);
            // Animators may have been frozen at speed 0 by a paused fade in Reset, so each new one
            // starts at normal speed.
            anim.speed = 1.0f;
		}
		_animatorStateInfo = RunnerAnimator.GetCurrentAnimatorStateInfo(0);
        _monsterLevelInfo = curRMI.MonsterLevelInfo;
        _staminaLevelInfo = curRMI.StaminaLevelInfo;
        // The chained assignment gives _strength and normalStrength the same equipment-adjusted
        // value, using the same point-then-percent formula as HP.
        _strength = normalStrength = Mathf.RoundToInt((curRMI.NormalStrength + _runner.Equipment.GetEquipInfo().EquipStrengthPoint) * (1f + _runner.Equipment.GetEquipInfo().EquipStrengthPercent));
        _skillMagicShield = curRMI.SkillMagicShield;
		_magicShieldRender = curRMI.MagicShieldRender;

		_originalMaterial.Clear ();
		foreach (Material material in curRMI.OriginalMaterial) {
			_originalMaterial.Add (material);
		}
		_changeMaterial.Clear ();
		foreach (Material material in curRMI.ChangeMaterial) {
			_changeMaterial.Add (material);
		}
		_holdAttackEffect = curRMI.HoldAttackEffect;
		_otherAttackEffect = curRMI.OtherAttackEffect;
		_characterMaterial = curRMI.CharacterMaterial;
        _pickupMask = curRMI.PickupMask;
        _pickupmaskRender = curRMI.PickupmaskRender;
		_head = curRMI.Head;
		_defaultHeadHeight = curRMI.DefaultHeadHeight;
		_heightOnHead = curRMI.HeightOnHead;
		// Head-state objects of the outgoing model are hidden before the list is replaced;
		// afterwards nothing would still reference them to turn them off.
		foreach (MRHeadStateInfo headStateInfo in _stateOnHeadInfos) {
			if (headStateInfo.Obj.activeSelf) { 
				headStateInfo.Obj.SetActive(false);
			}
		}
			
		_stateOnHeadInfos.Clear ();
		for (int i = 0; i < curRMI.StateOnHeadInfos.Count; i++){
			_stateOnHeadInfos.Add (curRMI.StateOnHeadInfos [i]);
		}
		_chargeMask = curRMI.ChargeMask;
        _chargemaskRender = curRMI.ChargemaskRender;
        _chargeRenderEffect.SetMeshRenderValue(curRMI.ChargeRenderEffect);
        _pickupRenderEffect.SetMeshRenderValue(curRMI.PickupRenderEffect);
        _warningTip = curRMI.WarningTip;
		ResetChargeSkill ();
    }
    /// <summary>
    /// Revives the runner for its second life. Clearing _needRelayBaton first means
    /// RelayBatonEventHandler cannot arm a second revival.
    /// </summary>
    void RelayBatonEvent()
    {
        _needRelayBaton = false;
        ChangeRelayBatonMonster(null);
        foreach(var mrm in _skinMeshRender)
        {
            mrm.enabled = true;
        }
        // Passing 0 to the hurt effect and hiding the damage label removes leftover damage
        // feedback from the first life.
        _counter.MonsterHurtEffect(0);
        _counter.HideDamageLabel();
        this._skillMgr.Reset();
        this._skillMgr.InitSkillData();
        // Normalized time 0 restarts the fade-out clip on layer 0, even if that state is already
        // playing.
        RunnerAnimator.Play(MRRunnerState.RS_Fade_Out.ToString(), 0, 0);
        _counter.CommonInGame.ResetStaminaOfMonster(_monsterProfile);
        // Stamina is refilled to the full fraction 1 for both the monster and the user profile.
        Singleton<MRData>.Instance.UserProfile.ResetStamina(1f);
        _isRelayBaton = true;
        // These timers are only set here; they give the revival a 3-second relay window and a
        // 1-second drop from above.
        _relayBatonTime = 3f;
        _isDropFromTop = true;
        _dropFromTopTime = 1f;
    }
    /// <summary>
    /// Arms the run-out only when all three hold: a second life is pending, the runner is dead, and
    /// the race is running. It then also needs a transition into RS_Running from one of the two
    /// listed hurt states.
    /// </summary>
    public void RelayBatonEventHandler(System.Object sender, MRRunnerStateChangedEventArgs evt)
    {
        if(_needRelayBaton && 
           _isDead && 
           _scene.State == MRRaceState.InRace)
        {
            if(evt.currentState == MRRunnerState.RS_Running)
            {
                if(evt.oldState == MRRunnerState.RS_HurtFromLeft_Huge ||
                   evt.oldState == MRRunnerState.RS_HurtFromRight_Normal)
                {
                    // Starts a 1.5-second run-out that RunOutAndChangeAnimation counts down.
                    _runOutAndChange = true;
                    _runOutChangeTime = 1.5f;
					foreach(var mrm in _skinMeshRender)
					{
						if(!mrm.enabled)
						{
							mrm.enabled = true;
						}
					}
                }
            }
        }
    }
    /// <summary>
    /// Each call re-enables the renderers and shifts the model forward by _runOutSpeed. The shift
    /// is a fixed amount per call and is not scaled by time.
    /// </summary>
    private void RunOutAndChangeAnimation()
    {
		foreach(var mrm in _skinMeshRender)
		{
			if(!mrm.enabled)
			{
				mrm.enabled = true;
			}
		}
        if(_runOutChangeTime > 0)
        {
            // The timer drops by Time.deltaTime. RelayBatonEvent fires only on the call that takes
            // it from positive to zero or below. If the timer is already at or below zero, only
            // the renderer step runs.
            _runOutChangeTime -= Time.deltaTime;
            _runnerModelInfo.gameObject.transform.localPosition += Vector3.forward * _runOutSpeed;
            if(_runOutChangeTime <= 0)
            {
                _runOutAndChange = false;
                RelayBatonEvent();
            }
        }
    }
    /// <summary>
    /// Adds _hp and clamps the result to the range 0 to HPMax. The effect receives the real gain,
    /// for example HP 90, HPMax 100 and _hp 30 give HP 100 and an effect value of 10. A negative
    /// _hp lowers HP but never below 0.
    /// </summary>
    public void RecoverHealth(int _hp)
    {
        int diff = HP;
		HP = Mathf.Clamp(HP + _hp, 0, HPMax);
        _counter.MonsterRecoverEffect(HP - diff);
		if(_scene.CurrentLevel.Mode == MRMode.Normal || _scene.CurrentLevel.Mode == MRMode.Challenge)
		{
			// In Normal and Challenge modes each heal removes one recorded hit, and the count
			// never goes below zero.
			if(_hurtedTime > 0)
			{
				_hurtedTime = _hurtedTime - 1;
			}
		}
    }

    /// <summary>
    /// Challenge, Normal and Special modes refill HP and remove one recorded hit. Boss mode clears
    /// the hit count without healing, and any other mode does nothing.
    /// </summary>
    public void RecoverAllHealth()
    {
        if(_scene.CurrentLevel.Mode == MRMode.Challenge || _scene.CurrentLevel.Mode == MRMode.Normal 
           || _scene.CurrentLevel.Mode == MRMode.Special){
            HP = HPMax;
            // The effect is given HPMax, not the amount actually restored.
            _counter.MonsterRecoverEffect(HPMax);
			if(_hurtedTime > 0)
			{
				_hurtedTime = _hurtedTime - 1;
			}
        } else if(_scene.CurrentLevel.Mode == MRMode.Boss) {
			_hurtedTime = 0;
		}       
    }

    public void Restart()
    {
        _scene.Restart();
    }

    protected void ApplyPrepareStageBar(float time, bool hold) {
        _prepareGame.ApplyPrepareStageBar(time, hold);
    }

    /// <summary>
    /// This coroutine overload waits the given seconds and then allows movement. It shares its name
    /// with the immediate public overload below.
    /// </summary>
    IEnumerator EnableMove(float time){
        yield return new WaitForSeconds(time);
        _canMove = true;
    }
    public void EnableMove(){
        _canMove = true;
    }
    /// <summary>
    /// Only RaceStateChange is handled. For that event, arg must be an MRPrepareEventArgs, because
    /// the as-cast yields null otherwise and the next member access would throw.
    /// </summary>
    protected void HandlerRaceEvent (System.Object sender, MREventArgs arg) 
    {
        if (arg.eve == MREventArgs.GameEvent.RaceStateChange) 
        {
            MRPrepareEventArgs mrPrepareEventArgs = arg as MRPrepareEventArgs;
            
            // Runs only when both this runner and the event are the main runner. A mismatch in
            // either direction does nothing.
            if (isMainRunner && mrPrepareEventArgs.isMainRunner) 
            {
                if(Singleton<MRData>.Instance.UserProfile.CheckEquippedItem(MRDefine.DOUBLELife))
                {
                    _needRelayBaton = true;
                }
                // Movement stays disabled for _unControlTime seconds, whatever the prepare result
                // is.
                StartCoroutine(EnableMove(_runnerInfo._prepareStayInfo._unControlTime));                
                if(mrPrepareEventArgs.prepareState == PrepareState.Prepare_Nothing)
                {
                    ChangeState(MRRunnerState.RS_Running);
                } 
                else if(mrPrepareEventArgs.prepareState == PrepareState.Prepare_DashSmall)
                {
                    // Dash tiers use array index 0, 1 and 2 for small, medium and heavy, so
                    // _dashAcc and _dashMaxSpeed need at least three entries.
                    _runner.Acceleration = _runnerInfo._prepareStayInfo._dashAcc[0];
                    _runner.MaxSpeed = _runnerInfo._prepareStayInfo._dashMaxSpeed[0];
                    ChangeState(MRRunnerState.RS_StartDash1);
                    MRAudioManager.Instance.playSound(SoundType.Sound_Level_Charge_Good, _scene.MainCamera.gameObject);
                }
                else if(mrPrepareEventArgs.prepareState == PrepareState.Prepare_DashMedium)
                {
                    _runner.Acceleration = _runnerInfo._prepareStayInfo._dashAcc[1];
                    _runner.MaxSpeed = _runnerInfo._prepareStayInfo._dashMaxSpeed[1];
                    ChangeState(MRRunnerState.RS_StartDash2);
                    MRAudioManager.Instance.playSound(SoundType.Sound_Level_Charge_Good, _scene.MainCamera.gameObject);
                }
                else if(mrPrepareEventArgs.prepareState == PrepareState.Prepare_DashHeavery)
                {
                    _runner.Acceleration = _runnerInfo._prepareStayInfo._dashAcc[2];
                    _runner.MaxSpeed = _runnerInfo._prepareStayInfo._dashMaxSpeed[2];
                    // Only the heavy dash plays its animator state directly before ChangeState.
                    RunnerAnimator.Play(MRRunnerState.RS_StartDash3.ToString());
                    ChangeState(MRRunnerState.RS_StartDash3);
                    MRAudioManager.Instance.playSound(SoundType.Sound_Level_Charge_Perfect, _scene.MainCamera.gameObject);
                } 
                else if(mrPrepareEventArgs.prepareState == PrepareState.Prepare_Stagger)
                {
                    // Stagger zeroes both speed and minimum speed so the runner starts from a
                    // standstill. _timeFlag takes the stagger duration.
                    _runner.Speed = 0;
                    _runner.MinSpeed = 0;
                    _timeFlag = _actionInfos.staggerTime;
                    _runner.MaxSpeed = _runnerInfo._prepareStayInfo._staggerMaxSpeed;
                    _runner.Acceleration = _runnerInfo._prepareStayInfo._staggerAcc;
                    ChangeState(MRRunnerState.RS_Stagger);
                    MRAudioManager.Instance.playSound(SoundType.Sound_Level_Charge_Fail, _scene.MainCamera.gameObject);
                }
                // In every prepare branch the hold ends and the start effect runs for _stayTime
                // seconds.
                _isHolding = false;
                _startAffect = true;
                _startAffectTime = _runnerInfo._prepareStayInfo._stayTime;
            } 
            else if(mrPrepareEventArgs.isMainRunner == false && this.isMainRunner == false)
            {
                // Every non-main runner starts with the same Dash1 setup from its own
                // _prepareStayInfo.
                _runner.MinSpeed = 0;
                _runner.MaxSpeed = _runnerInfo._prepareStayInfo._maxSpeed;
                _runner.Acceleration = _runnerInfo._prepareStayInfo._acc;
                ChangeState(MRRunnerState.RS_Dash1);
                _startAffectTime = _runnerInfo._prepareStayInfo._stayTime;
                _startAffect = true;
            }
        }
    }

    /// <summary>
    /// StopAllCoroutines cancels any pending EnableMove, fadeOutEffect or fadeOutAnimation started
    /// on this component.
    /// </summary>
    private void showFade()
    {
        StopAllCoroutines();
        foreach(Animator anim in _animators)
        {
            anim.speed = 1.0f;    
        }
        _scene.crossFadePro.pauseCameraTrad(false);
        // A runner already in RS_Pending_Show is left untouched.
        if (_state != MRRunnerState.RS_Pending_Show) {
            ChangeState(MRRunnerState.RS_Pending);
            if (isMainRunner && _scene.GamePlayType != MRGamePlayType.BossBattle) {            
                if (_state != MRRunnerState.RS_Prepare) {
                    StartCoroutine(fadeOutEffect());
                }
                StartCoroutine(fadeOutAnimation());
                // Dropping y to -100 hides the runner until fadeOutAnimation restores y to 0 in
                // forward scenes.
                this.gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x,
                                                                      -100,
                                                                      gameObject.transform.localPosition.z);
                // Special mode rebuilds its track confirmations, gameplay and random triggers from
                // the selected level on every fade.
                if (Global.selectedLevel.Mode == MRMode.Special)
                {
                    _scene.RestartSpecialMode();
                    Runner.TrackLine.TrackSpline.AddConfirmTracks(true);
                    MRHelper.buildGamePlaySpecial(Global.selectedLevel.Gameplay, Global.GamePlay, Global.TrackLines, 0, _scene.SpecialNpcLevel, true);
                    MRHelper.AddRandomTrigger(Global.selectedLevel.Gameplay, Global.GamePlay, Global.TrackLines, _scene.SpecialNpcLevel);
                }
            }
        }

    }

    /// <summary>
    /// Starts with ResetJumpBird and ResetForCurMonster, then relinks the main character for relay
    /// baton before the per-race flags are cleared.
    /// </summary>
    public virtual void Reset()
    {
        ResetJumpBird();
        ResetForCurMonster();
        ChangeRelayBatonMonster(_scene.MainRunnerCharacter);

		this._skillMgr.InitSkillData();
                                
        _runner.MinSpeed = 0;  
        _runner.Speed = 0;
        _runner.SpecialModeSpeed = 0;
        _startAffectTime = 0;
        _hurtStayTime = 0;
        _startAffect = false;
        _reachTime = 0;
        _isHolding = false;
        _hurted = false;
        _speedupTimes = 0;
        _hurtedTime = 0;
        _canMove = false;
        _hurtingController = null;
        _oneHitKills = false;
        runnervacuumed = false;
        _attackBF = false;
        _releaseInput = true;
        _dashTime = 0;
        _intervalDash = 0;
        _isEnergyDash = false;
        _dashCountDown = false;
        _conflictFlag = false;
        _canJumpMove = false;
        _needRevise = false;
        // The end-of-run timer restarts at 5.
        _endRunTime = 5;
        _isGiant = false;
        _extraStrength = 0;
        _isAddExtraStrength = false;
        _isGhost = false;
        _isBreakDash = false;
        // HP is refilled only after the death and relay flags have been cleared.
        HP = HPMax;
        _isRelayBaton = false;
        _relayBatonTime = 0;
        _isDropFromTop = false;
        _dropFromTopTime = 0;
        _isDead = false;
        _fullStrength = false;
        _runOutAndChange = false;
        _runOutChangeTime = 0;
        _isSpeedUpDropDown = false;
        _isLongPunch = false;
        _coinAttack = false;
        _punchAttackRange = 1;
        _trackAttackRange = 1;
        _otherControlState = false;
        _isAutoJump = false;
        _isTalentHitDefence = false;
        _isChargeSkill = false;

        if(_warningTip != null)
        {
            _warningTip.NeedWarning = false;
        }

        if(_pickupMask != null)
        {
            foreach(ParticleSystem ps in _pickupCoinParticle)
            {
                ps.Stop();
            }

            _pickupMask.SetActive(false);
        }

        if(_pickupCoinFlyParticle != null)
        {
            foreach(ParticleSystem ps in _pickupCoinFlyParticle)
            {
                ps.Stop();
            }
        }

		foreach(Animator anim in _animators)
		{
			anim.speed = 1.0f;
		}
		if(isMainRunner) {
			Runner.GiantRunner(false);
            if(Singleton<MRData>.Instance.UserProfile != null)
            {
                // The main runner's top speed comes from the character level. Challenge mode
                // scales it, for example a level speed of 10 and a HardModeSpeed of 1.2 give 12.
                // If UserProfile is null, the previous speed values are kept.
                _normalSpeed = GrowUpInfoMgr.GetInstance().GetSpeedByLevel(Singleton<MRData>.Instance.UserProfile.CharacterProfile.characterLevel);
                if(Global.selectedLevel.Mode == MRMode.Challenge)
                {
                    GamePlayInfo info = GamePlayInfoMgr.GetInstance().getInfoByName(Global.selectedLevel.Gameplay, true);
                    _normalSpeed *= info.HardModeSpeed;
                }
				_normalAcc = 8f;
                // Lane-change speed is the product of the base constant, the level rate and the
                // talent rate.
                _moveSpeed = MOVE_TRACK_SPEED * _levelSpeedRate * _talentMoveSpeedRate;
            }
            this._skillMgr.Reset();
		}
		else {
			// Other runners take their speeds from their own _runnerInfo, and only the talent rate
			// is applied to lane-change speed.
			_normalSpeed = _runnerInfo._normalInfo._normalSpeed;
			_normalAcc = _runnerInfo._normalInfo._normalAcc;
            _moveSpeed = _runnerInfo._normalInfo._MoveSpeed * _talentMoveSpeedRate;
		}
        _runner.MaxSpeed = _normalSpeed;
        _runner.Acceleration = _normalAcc;
		_runner.Move(null, 0, 0, false);
		// The runner is placed back on the track line chosen by _trackId after a zero move.
		_runner.Reset(_scene.GetTrackLine(_runnerInfo._trackId));
		if (_dashController != null) {
			_dashController.Reset();
		}
        _dashCD = 0;
		// Global time scale is restored in case a slow-down or pause left it changed.
		Time.timeScale = 1;
		if(_powerController != null)
		{
			_powerController.reset();
		}
		_actionInfos = _scene._runnerInfos.actionInfos;
		if(_counter.CommonInGame != null) {
			_counter.CommonInGame.ResetStaminaOfMonster(_monsterProfile);
		}
		Singleton<MRData>.Instance.UserProfile.ResetStamina(1f);

        if(gameObject.transform.localScale != Vector3.one)
        {
            // A running iTween is stopped before the scale is restored, so the tween cannot
            // overwrite it.
            iTween.Stop(gameObject);
            gameObject.transform.localScale = Vector3.one;
        }
		foreach(var mrm in _skinMeshRender)
		{
			if(!mrm.enabled)
			{
				mrm.enabled = true;
			}
		}
        iTween.Stop(RunnerAnimator.gameObject);
        if(RunnerAnimator.gameObject.transform.localScale != Vector3.one)
        {
            RunnerAnimator.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        Runner.GiantRunner(false);
        foreach (MRHeadStateInfo headStateInfo in _stateOnHeadInfos) {
			if (headStateInfo.Obj.activeSelf) { 
				headStateInfo.Obj.SetActive(false);
			}
		}
        _followNPCControllers.Clear();
		if (_skillRing != null) {
			ResetChargeSkill ();
		}

		// For the main runner outside boss battles, a paused fade hides the runner, freezes
		// animators and defers showFade to the fade-out callback. An unpaused fade calls showFade
		// immediately.
		if (isMainRunner) {
			if (_scene.CurrentLevel.Mode == MRMode.Special) {
				_runner.TrackLine.TrackSpline.Reset ();
			}
			MRFadeInOut fadeInOutObj = null;                
			fadeInOutObj = MRFadeInOut.Instance;

			if (fadeInOutObj != null) {
				if (_scene.GamePlayType != MRGamePlayType.BossBattle) {
					if (fadeInOutObj.pause) {
						if (isMainRunner && _scene.GamePlayType != MRGamePlayType.BossBattle) {
							this.gameObject.transform.localPosition = new Vector3 (gameObject.transform.localPosition.x,
								-100,
								gameObject.transform.localPosition.z);
						}
						foreach (Animator anim in _animators) {
							anim.speed = 0;    
						}
						// With Global.FadeReset set, the runner goes straight to RS_Fade_Out at y
						// 0. The early return skips registering the callback and unpausing the
						// fade.
						if (Global.FadeReset) {
							_scene.crossFadePro.pauseCameraTrad(false);
							ChangeState (MRRunnerState.RS_Fade_Out);
							this.gameObject.transform.localPosition = new Vector3 (gameObject.transform.localPosition.x,
								0,
								gameObject.transform.localPosition.z);
							return;
						}
						_scene.crossFadePro.pauseCameraTrad(true);
						// showFade is registered before pause is released, so it is in place when
						// the fade-out callback runs.
						fadeInOutObj.onFadeOut = (FadeCallback) (() => {
							showFade ();
						});                        
						fadeInOutObj.pause = false;
					} else {
						showFade ();
					}
				} else {
					// Boss battles only release the fade pause, with no hiding or fade animation.
					if (fadeInOutObj != null) {
						fadeInOutObj.pause = false;
					}
				}
			}
	    }    
    }

    /// <summary>
    /// Resets only the model-related state: warnings, pickup particles, animator speed, main-runner
    /// speeds, skills, renderers and scale. Reset calls it first.
    /// </summary>
    private void ResetForCurMonster()
    {
        if(_warningTip != null)
        {
            _warningTip.NeedWarning = false;
        }

        if(_pickupMask != null)
        {
            foreach(ParticleSystem ps in _pickupCoinParticle)
            {
                ps.Stop();
            }

            _pickupMask.SetActive(false);
        }

        if(_pickupCoinFlyParticle != null)
        {
            foreach(ParticleSystem ps in _pickupCoinFlyParticle)
            {
                ps.Stop();
            }
        }

        foreach(Animator anim in _animators)
        {
            anim.speed = 1.0f;
        }
        if(isMainRunner) {
            Runner.GiantRunner(false);
            if(Singleton<MRData>.Instance.UserProfile != null)
            {
                _normalSpeed = GrowUpInfoMgr.GetInstance().GetSpeedByLevel(
                    Singleton<MRData>.Instance.UserProfile.CharacterProfile.characterLevel);
                if(Global.selectedLevel.Mode == MRMode.Challenge)
                {
                    GamePlayInfo info = GamePlayInfoMgr.GetInstance().getInfoByName(Global.selectedLevel.Gameplay, true);
                    _normalSpeed *= info.HardModeSpeed;
                }
				_normalAcc = 8f;
                _moveSpeed = MOVE_TRACK_SPEED * _levelSpeedRate * _talentMoveSpeedRate;
            }
            this._skillMgr.Reset();
        }

        foreach(var mrm in _skinMeshRender)
        {
            if(!mrm.enabled)
            {
                mrm.enabled = true;
            }
        }

        iTween.Stop(RunnerAnimator.gameObject);
        if(RunnerAnimator.gameObject.transform.localScale != Vector3.one)
        {
            RunnerAnimator.gameObject.transform.localScale = Vector3.one;
        }
        Runner.GiantRunner(false);  
    }

    /// <summary>
    /// Outside Boss mode, the state changes only if layer 0 is not already in RS_Prepare, so
    /// repeated calls do not restart the clip.
    /// </summary>
    public void Prepare()
    {        
        if (_scene.CurrentLevel.Mode != MRMode.Boss)
        {
            if (!RunnerAnimator.GetCurrentAnimatorStateInfo(0).IsName(MRRunnerState.RS_Prepare.ToString()))
            {
                ChangeState(MRRunnerState.RS_Prepare);
            }
        }
    }
    public void doSkillAnimation(MRSkillType skillType)
	{
		_runnerFX.playAbilityEffect(skillType);
		// The ability effect starts before the current skill's logic runs, and currentSkill must
		// be set.
		_skillMgr.currentSkill.doLogic();
	}

	public void doSkillFinish(MRSkillType skillType)
	{
		_runnerFX.stopAbilityEffect(skillType);
	}

    public float Distance()
    {
        return _runner.Distance;
    }

    /// <summary>
    /// After a delay, plays the enter sound and shows the fall particles for 4 seconds, then stops
    /// and hides them.
    /// </summary>
    IEnumerator fadeOutEffect() {        
        yield return new WaitForSeconds(fadeOutEffectDelayTime);
        MRAudioManager.Instance.playSound(SoundType.Sound_Level_Enter, _scene.MainCamera.gameObject);
        // The fall-effect prefab is created once under the runner's parent at local origin. Its
        // particle systems are cached for later calls, which only show the existing object.
        if (fallEffect == null) {
            GameObject fallEffectRes = Singleton<CALVINEX.MRAssetManager>.Instance.Load("GO_PFX_CharacterFall") as GameObject;
            fallEffect = Instantiate(fallEffectRes) as GameObject;
            fallEffect.transform.SetParent(this.gameObject.transform.parent);
            fallEffect.transform.localPosition = new Vector3(0, 0, 0);
			fallParticles = fallEffect.GetComponentsInChildren<ParticleSystem> ();
        }
        else {
            MRHelper.MRShowController(fallEffect);
        }
		foreach(ParticleSystem ps in fallParticles)
		{
			ps.Play ();
		}
        yield return new WaitForSeconds(4f);        
		foreach(ParticleSystem ps in fallParticles)
		{
			ps.Stop ();
		}
        MRHelper.MRHideController(fallEffect);

    }
    IEnumerator fadeOutAnimation() {                
        yield return new WaitForSeconds(fadeOutAnimationDelayTime);
        ChangeState(MRRunnerState.RS_Fade_Out);
        RunnerAnimator.Play(MRRunnerState.RS_Fade_Out.ToString());
        // Yielding 0 waits one frame so the fade-out state is entered before the position is
        // reset.
        yield return 0;

        if (!_scene.IsForward)
        {
            //Reset where runner died instead of beginning point
            _runner.Reset(_runner.TrackLine);                
        }
        else
        {
            this.gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x,
                                                                  0,
                                                                  gameObject.transform.localPosition.z);
        }
        // The start line is set up again for the current level after the runner is repositioned.
        MRStartLine.Init(_scene.CurrentLevel);
    }

    /// <summary>
    /// Runs a per-state countdown over indices 0 to 53. Each call decrements every positive entry,
    /// and when one reaches zero the bool parameter named after that MRRunnerState value is cleared
    /// on every animator. For example, a flag of 2 is cleared on the second call. _clearFlags needs
    /// at least 54 entries.
    /// </summary>
    private void CheckAnimatorParameters()
	{
		for(int i = 0; i < 54; ++i)
		{
			if(_clearFlags[i] > 0)
			{
				_clearFlags[i]--;
				if(_clearFlags[i] == 0)
				{
					MRRunnerState mrr = (MRRunnerState)i;
					foreach(Animator anim in _animators)
					{
						anim.SetBool(mrr.ToString(), false);
					}
					_clearFlags[i] = 0;
				}
			}
		}
    }

    /// <summary>
    /// Returns the runner that a left barge would shove, or null, without performing the barge. The
    /// disable flag is checked after CanBarge runs.
    /// </summary>
    public MRRunnerController CanBargeLeft()
    {
        if (CanMoveAndBarge(_state))
        {
            MRTrackLine destLine = _scene.GetLeftLine(_runner.TrackLine);
            MRRunnerController characterShove = null;
            if (destLine != null)
            {
                if ((characterShove = CanBarge(destLine, MRTrackDirection.TD_LEFT)) != null && !DisableBargeLeft)
                {
                    return characterShove;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Mirrors CanBargeLeft for the right-hand lane.
    /// </summary>
    public MRRunnerController CanBargeRight()
    {
        if (CanMoveAndBarge(_state))
        {
            MRTrackLine destLine = _scene.GetRightLine(_runner.TrackLine);
            MRRunnerController characterShove = null;
            if (destLine != null)
            {
                if ((characterShove = CanBarge(destLine, MRTrackDirection.TD_RIGHT)) != null && !DisableBargeRight)
                {
                    return characterShove;
                }
            }

        }
        return null;
    }

    public void MoveLeft()
    {
        // A StepMode of -1, or a scene that forbids movement, ignores the input entirely.
        if(_runner.StepMode == -1 || !_scene.canMove())
        {
            return;
        }
        if(CanMoveAndBarge(_state))
        {
            MRTrackLine destLine = _scene.GetLeftLine(_runner.TrackLine);
            MRTrackLine destLine2 = _scene.GetLeftLine(destLine);
            MRRunnerController characterShove = null;
            MRNPCControllerBase npc = null;
            MRObstacleController ob = null;

            // A normal-size runner tries in order: barge a runner, jump across, barge an NPC,
            // barge an obstacle, reach two lanes over, and finally a plain move into an unlocked
            // lane.
            if(destLine != null && !_isGiant)
            {
				if((characterShove = CanBarge(destLine, MRTrackDirection.TD_LEFT)) != null && !DisableBargeLeft)
                {
                    BargeToLeft(characterShove);
                } 
                else
                {
                    if((_state == MRRunnerState.RS_Jump_High || _state == MRRunnerState.RS_Jump)
                       && _scene.playerControl != PlayerControlType.cross && !DisableBargeLeft)
                    {
						_canJumpMove = false;
						JumpToLine(destLine, true);
                    }
					else if((npc = CanBargeNPC(destLine, MRTrackDirection.TD_LEFT)) != null && !DisableBargeLeft) 
					{
						BargeToLeftNPC(npc);
                        // With _longPunch above 1, a successful adjacent NPC barge also strikes an
                        // NPC two lanes over.
                        if(destLine2 != null && _longPunch > 1)
                        {
                            _isLongPunch = true;
                            if((npc = CanBargeNPC(destLine2, MRTrackDirection.TD_LEFT)) != null)
					        {
						       BargeToLeftNPC(npc);
					        }
                        }
					}
                    else if((ob = CanBargeObstacle(destLine.trackId, MRTrackDirection.TD_LEFT)) != null && !DisableBargeLeft)
                    {
                        BargeToLeftObstacle(ob);
                    }
                    else if(destLine2 != null && !DisableBargeLeft && _longPunch > 0)
                    {
                        _isLongPunch = true;
                        if ((npc = CanBargeNPC(destLine2, MRTrackDirection.TD_LEFT)) != null)
                        {
                            BargeToLeftNPC(npc);
                        } 
                        else if (!DisableMoveLeft && !destLine.isLock) 
                        {
                            MoveToLeft(destLine);
                        }
                    } 
                    else if(!DisableMoveLeft && !destLine.isLock)
                    {
                        MoveToLeft(destLine);
                    }
                }
            } 
            else if(_isGiant && destLine != null && !destLine.isLock && !DisableMoveLeft)
            {
                // A giant runner never barges. During BladeStorm it storms into the adjacent lane;
                // otherwise it moves only when the lane two over also exists and is unlocked.
                if(_state == MRRunnerState.RS_BladeStorm)
                {
                    BladeStormToLeft(destLine);
                }
                else if(destLine2 != null && !destLine2.isLock)
                {
                    MoveToLeft(destLine);
                }
            }
        }
        else if(NeedExtraControlFlags())
        {
            // When the current state forbids movement but NeedExtraControlFlags returns true, the
            // left input is stored in _inputState instead.
            _inputState = MRInputState.IS_Left;
        }
    }
}
