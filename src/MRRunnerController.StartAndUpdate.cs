/*
 * Sets up a race runner and then drives its per-frame state machine. MRStart caches scene,
 * animator, effect and profile data and registers event handlers; most of the setup and handler
 * wiring is only for the main runner, and every runner ends with Reset(). Update relies on the
 * fields MRStart fills. Each frame it first applies speed and energy recovery for moving states,
 * then runs timers that return hurt, attack, barge, jump and dash states to running or to a finish
 * state, then runs the shared per-frame helpers. LateUpdate releases dash and charge after all
 * Update calls, CompareTo ranks runners by finish time, and the relay-baton methods swap and
 * revive the active monster model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MRRunnerController : MonoBehaviour, IComparable, ISkillUser
{
    /// <summary>
    /// Builds the runner's cached references in a fixed order. Later steps read earlier ones: _head
    /// before _heightOnHead, _runnerFX before _skillRing, and the materials before the mask
    /// renderers that receive them. Every handler is removed before it is added, so calling MRStart
    /// again leaves each handler registered once instead of stacking duplicates.
    /// </summary>
    public virtual void MRStart()
    {
        _scene = MRScene.Instance;
        _runner = GetComponent(typeof(MRRunner)) as MRRunner;
        // Every Animator under the runner goes into _animators. Index 0 is later used for the base
        // animation speed and for replaying the hurt clip, so at least one Animator must exist.
        Animator[] originalAniators = this.GetComponentsInChildren<Animator>();

        foreach (Animator oa in originalAniators)
        {
            _animators.Add(oa);
        }
        _rotateObj = RunnerAnimator.gameObject;
        _transform = transform;

        // Reads the first animator's current speed into _aniSpeed.
        _aniSpeed = _animators[0].speed;

        // The flag array is allocated with a fixed 54 slots, which are zero at start.
        _clearFlags = new int[54];

        _runnerFX = GetComponentInChildren<MRRunnerFX>();

        _scene.RunnersCollidedEventHandler -= RunnersCollidedHanlder;
        _scene.RunnersCollidedEventHandler += RunnersCollidedHanlder;
        // The counter comes from the scene.
        _counter = _scene.Counter;

        // _head is the child found under the name "hips". Its local height becomes
        // _defaultHeadHeight only when it is found.
        _head = MRHelper.FindInChildren(RunnerAnimator.gameObject, "hips", false);
        if (_head != null)
        {
            _defaultHeadHeight = _head.transform.localPosition.y;
        }
        // The on-head offset is the "head" child's local height above the "hips" child, plus 1.5.
        // For example, head at 1.2 and hips at 0.8 give 0.4 + 1.5 = 1.9.
        _heightOnHead = MRHelper.FindInChildren(RunnerAnimator.gameObject, "head", false).transform.localPosition.y - _head.transform.localPosition.y + 1.5f;

        if (_runnerFX != null)
        {
            _runnerFX.MRStart();
        }
        // _skillRing is read from the effects component after that component has been started.
        _skillRing = _runnerFX.ProSkillRing;

        // Power, dash, prepare-game wiring, profile stats, masks, particles and the lm handlers
        // are set up only on the main runner.
        if (isMainRunner)
        {
            _powerController = GetComponent(typeof(MRPowerController)) as MRPowerController;
            _powerController.MRStart();

            _dashController = GetComponentInChildren(typeof(MRDashController)) as MRDashController;
            _dashController.MRStart();

            _prepareGame = _scene.PrepareGame;
            _prepareGame.PrepareEventHandler -= HandlerRaceEvent;
            _prepareGame.PrepareEventHandler += HandlerRaceEvent;

            // Four slots, each indexed by the integer value of a powerup type. Each owned powerup
            // is stored in its own slot, so a type whose value is 2 lands in slot 2. Slots for
            // powerups the profile lacks keep the enum's default value. This requires every listed
            // powerup to have a value from 0 to 3.
            _powerupType = new MRPowerupType[4];
            _monsterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster;
            _monsterLevelInfo = _monsterProfile.GetMonsterLevelInfo;
            // Stamina info is looked up by the current monster's ID and its stamina level. The
            // level speed rate comes from the monster's level info.
            _staminaLevelInfo = StaminaLevelInfoMgr.Instance.GetStaminaLevelInfo(_monsterProfile.MonsterID, _monsterProfile.StaminaLevel);
            _levelSpeedRate = _monsterLevelInfo.LevelSpeed;

            int health = HealthLevelInfoMgr.Instance.GetHealthLevelInfo(_monsterProfile.MonsterID, _monsterProfile.HealthLevel).Health;
            // HP and HPMax both start at the health value from the health level table for this
            // monster and health level.
            HP = HPMax = health;

            foreach (MRPowerupType powerupType in Singleton<MRData>.Instance.UserProfile.CharacterProfile.powerups)
            {
                _powerupType[(int)powerupType] = powerupType;
            }

            _warningTip = gameObject.GetComponentInChildren<MRWarningTip>();
            if (_warningTip != null)
            {
                _warningTip.MRStart();
            }

            _skillMgr = GetComponent<SkillManager>();
            _skillMgr.MRStart();

            // The skinned mesh renderers and their shared meshes are added in the same order, so
            // _mesh[i] belongs to _skinMeshRender[i].
            SkinnedMeshRenderer[] skinMeshs = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer skinMesh in skinMeshs)
            {
                _skinMeshRender.Add(skinMesh);
            }

            for (int i = 0; i < _skinMeshRender.Count; i++)
            {
                _mesh.Add(_skinMeshRender[i].sharedMesh);
            }

            // The magic shield child is optional. Without it, no shield renderer is cached and
            // none of the material setup below runs.
            _skillMagicShield = MRHelper.FindInChildren(gameObject, "Skill_MagicMask", true);
            if (_skillMagicShield != null)
            {
                _magicShieldRender = _skillMagicShield.GetComponent<SkinnedMeshRenderer>();
            }

            // The attack materials come from the MRCharacterMaterial found under this runner's
            // parent object.
            _characterMaterial = gameObject.transform.parent.gameObject.GetComponentInChildren(typeof(MRCharacterMaterial)) as MRCharacterMaterial;
            _holdAttackEffect = _characterMaterial._holdAttackMaterial;
            // Only the monster whose ID is MONSTER_INDEX_START + 3 gets the flow material as a
            // second effect.
            if (_monsterLevelInfo.MonsterID == (Global.MONSTER_INDEX_START + 3))
            {
                _otherAttackEffect = _characterMaterial._flowMaterial;
            }

            if (_magicShieldRender != null)
            {
                // The shield's current materials are saved in order into _originalMaterial.
                int materialCount = _magicShieldRender.GetComponent<Renderer>().materials.Length;
                for (int i = 0; i < materialCount; i++)
                {
                    _originalMaterial.Add(_magicShieldRender.GetComponent<Renderer>().materials[i]);
                }

                // The replacement list has as many entries as the shield has materials. Slot 0
                // uses the other effect when one was set, and every other slot uses the
                // hold-attack material. For example, three materials on the flow monster give
                // [flow, hold, hold], and on any other monster [hold, hold, hold].
                for (int i = 0; i < materialCount; i++)
                {
                    if (i == 0 && _otherAttackEffect != null)
                    {
                        _changeMaterial.Add(_otherAttackEffect);
                    }
                    else
                    {
                        _changeMaterial.Add(_holdAttackEffect);
                    }
                }

            }

            // The charge and pickup masks are looked up only when the shield exists. Both get a
            // copy of the replacement material array, so they match the shield's material count.
            if (_skillMagicShield != null)
            {
                _chargeMask = MRHelper.FindInChildren(gameObject, "Skill_Charge", true);
                _chargemaskRender = _chargeMask.GetComponent<SkinnedMeshRenderer>();
                _chargeMask.GetComponent<Renderer>().materials = _changeMaterial.ToArray();

                // The default outline colour is read from the first material if it has the
                // property, and otherwise from the second.
                if (_chargeMask.GetComponent<Renderer>().materials[0].HasProperty("_OutlineColour"))
                {
                    _defaultColor = _chargeMask.GetComponent<Renderer>().materials[0].GetColor("_OutlineColour");
                }
                else
                {
                    _defaultColor = _chargeMask.GetComponent<Renderer>().materials[1].GetColor("_OutlineColour");
                }
                _pickupMask = MRHelper.FindInChildren(gameObject, "Pickup", true);
                _pickupmaskRender = _pickupMask.GetComponent<SkinnedMeshRenderer>();
                _pickupmaskRender.GetComponent<Renderer>().materials = _changeMaterial.ToArray();
            }

            // The two coin pickup effects are kept as arrays of every ParticleSystem under the
            // named children.
            _pickupCoinParticle = MRHelper.FindInChildren(gameObject, "PFX_CoinPickup", true).GetComponentsInChildren<ParticleSystem>();
            _pickupCoinFlyParticle = MRHelper.FindInChildren(gameObject, "PFX_CoinPickupBird", true).GetComponentsInChildren<ParticleSystem>();

            // Current strength and normalStrength both start from the profile's current strength.
            _strength = normalStrength = Singleton<MRData>.Instance.UserProfile.GetCurStrengthInfo().Strength;

            // Each lm handler is removed before it is added, so it is registered once even if
            // MRStart runs again.
            lm -= DashChangedEventHandler;
            lm += DashChangedEventHandler;
            lm -= ChargeChangedEventHandler;
            lm += ChargeChangedEventHandler;
            lm -= AttackChangedEventHandler;
            lm += AttackChangedEventHandler;
            lm -= MoveChangedEventHandler;
            lm += MoveChangedEventHandler;
            lm -= StateTimeEventHandler;
            lm += StateTimeEventHandler;


            // Only one of these three branches runs. In the tutorial cutscene only _tutorialHurt
            // is set. _isLookFromBack is set only when the scene is forward and looks from behind.
            if (_scene.CurrentLevel.Mode == MRMode.TutorialCutscene)
            {
                _tutorialHurt = true;
            }
            else if (!_scene.IsForward)
            {
                _isForward = false;
            }
            else if (_scene.IsLookFromBack)
            {
                _isLookFromBack = true;
            }
            // The hurt-effect handler is left off in Boss mode.
            if (_scene.CurrentLevel.Mode != MRMode.Boss)
            {
                lm -= HurtedEffectEventHandler;
                lm += HurtedEffectEventHandler;
            }

            // The hide-animation handler is added only when an MRMikaPPController exists under the
            // runner.
            _ppController = gameObject.GetComponentInChildren<MRMikaPPController>();
            if (_ppController != null)
            {
                lm -= StateHideAnimation;
                lm += StateHideAnimation;
            }

            lm -= RelayBatonEventHandler;
            lm += RelayBatonEventHandler;
        }
        // Reset runs for every runner, main or not, after all cached references are in place.
        Reset();
    }

    /// <summary>
    /// Orders runners by _reachTime, where zero means the runner has not finished. Finished runners
    /// come first, earliest time first, and two unfinished runners compare equal. For example, if
    /// this runner has 12.5 and the other 10.0, the result is 1 and this runner sorts after the
    /// other. If this runner has 12.5 and the other 0, the result is -1.
    /// </summary>
    public int CompareTo(object obj)
    {
        MRRunnerController demo = obj as MRRunnerController;

        // Both runners have finished, so their times are compared directly.
        if (demo.ReachTime != 0.0f && _reachTime != 0.0f)
        {
            if (demo._reachTime < _reachTime)
            {
                return 1;
            }
            else if (demo._reachTime == _reachTime)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        else if (demo._reachTime == 0.0f && _reachTime != 0.0f)
        {
            return -1;
        }
        else if (demo._reachTime != 0.0f && _reachTime == 0.0f)
        {
            return 1;
        }
        else
        {
            return 0;
        }

    }

    /// <summary>
    /// Runs in a fixed order each frame: pause and run-out exits, following object, end-of-race
    /// countdown, race-state logic, then the effect helpers.
    /// </summary>
    protected virtual void Update()
    {
        if (_scene != null)
        {
            // Either pause flag stops the whole frame, including every timer below, so the timers
            // freeze rather than run down.
            if (_scene.GamePause || _scene.Paused)
            {
                return;
            }
        }
        // While the run-out-and-change sequence is active it takes the whole frame and skips the
        // state machine.
        if (_runOutAndChange)
        {
            RunOutAndChangeAnimation();
            return;
        }

        // On the first frame the follower object is only created. From the next frame on it copies
        // this runner's position and rotation, with unit scale.
        if (likerunner != null)
        {
            likerunner.transform.position = transform.position;
            likerunner.transform.rotation = transform.rotation;
            likerunner.transform.localScale = Vector3.one;
        }
        else
        {
            likerunner = new GameObject("likeRunner");
        }

        // After the race ends, the main runner keeps running while _endRunTime is positive. On the
        // first frame it goes negative, it is clamped to 0 and the runner is reset onto its track
        // line, unless the selected level's rank equals the chapter's level count. From then on
        // every frame returns here. For example, 0.05 left and a 0.1 s frame gives -0.05; the next
        // frame resets, and the frames after that return.
        if (isMainRunner && _scene.State == MRRaceState.Ended)
        {
            if (_endRunTime <= 0.0f)
            {
                if (_endRunTime < 0.0f)
                {
                    _endRunTime = 0.0f;
                    if (Global.selectedLevel.Rank != Global.selectedLevel.ParentChapter.Levels.Count)
                    {
                        _runner.Reset(_scene.GetTrackLine(_runnerInfo._trackId));
                    }
                }
                return;
            }
            _endRunTime -= Time.deltaTime;
        }

        // The state logic runs only in race states ordered after EffectModeCD in the enum, and
        // never in SkyMode.
        if (_scene.State > MRRaceState.EffectModeCD && _scene.State != MRRaceState.SkyMode)
        {
            // These are the states in which the runner moves at its normal rate: running, sideways
            // moves, barges, collisions, attacks, jumps, tired and bird stay.
            if (_state == MRRunnerState.RS_Running ||
                _state == MRRunnerState.RS_Giant ||
                _state == MRRunnerState.RS_Charge ||
                _state == MRRunnerState.RS_MoveLeft ||
              _state == MRRunnerState.RS_MoveRight ||
              _state == MRRunnerState.RS_Finish_Win ||
                _state == MRRunnerState.RS_Finish_Lose ||
                _state == MRRunnerState.RS_BargeLeft_Normal ||
                _state == MRRunnerState.RS_BargeLeft_Middle ||
                _state == MRRunnerState.RS_BargeLeft_Big ||
                _state == MRRunnerState.RS_BargeLeft_Huge ||
                _state == MRRunnerState.RS_BargeRight_Normal ||
                _state == MRRunnerState.RS_BargeRight_Middle ||
                _state == MRRunnerState.RS_BargeRight_Big ||
                _state == MRRunnerState.RS_BargeRight_Huge ||
                _state == MRRunnerState.RS_CollisionFromBack ||
                _state == MRRunnerState.RS_CollisionFromFront ||
                _state == MRRunnerState.RS_Attack_Front ||
                _state == MRRunnerState.RS_Attack_Behind ||
                _state == MRRunnerState.RS_Jump ||
                _state == MRRunnerState.RS_Jump_High ||
                _state == MRRunnerState.RS_Jump_Even ||
                _state == MRRunnerState.RS_Tired ||
                _state == MRRunnerState.RS_BirdStay
                )
            {
                // Movement and energy recovery wait until the race has left Starting. In Special
                // mode energy is recovered with the monster's speed increment for any runner.
                // Otherwise only non-AI runners recover energy, at a factor of 1.
                if (_scene.State != MRRaceState.Starting && _state != MRRunnerState.RS_Vacuumed)
                {
                    if (_scene.CurrentLevel.Mode == MRMode.Special)
                    {
                        Singleton<MRData>.Instance.UserProfile.RecoverEnergy(_scene.SpecialData.MonsterData.SpeedIncrement, _energyRecoverRate);
                    }
                    else if (!isAI)
                    {
                        Singleton<MRData>.Instance.UserProfile.RecoverEnergy(1.0f, _energyRecoverRate);
                    }
                    _runner.ApplySpeed();
                }
            }
            else if (_state == MRRunnerState.RS_Dash_Prepare)
            {
                _runner.ApplySpeed();

                if (_scene.State == MRRaceState.Ending && isMainRunner)
                {
                    if (_scene.IsFirst)
                    {
                        ChangeState(MRRunnerState.RS_Finish_Win);
                    }
                    else
                    {
                        ChangeState(MRRunnerState.RS_Finish_Lose);
                    }
                }
            }
            else if (_state == MRRunnerState.RS_Attack_HurtFromB ||
                _state == MRRunnerState.RS_Attack_HurtFromF)
            {
                _timeFlag -= Time.deltaTime;
                if (_hurtStayTime > 0)
                {
                    _hurtStayTime -= Time.deltaTime;
                }
                if (_hurtStayTime < 0.0f)
                {
                    _runner.ApplySpeed();
                }
                if (_timeFlag < 0.0f)
                {
                    ChangeState(MRRunnerState.RS_Running);
                }
            }

            // This is a second chain, separate from the one above. A state can get its speed from
            // the first chain and its timer or exit check from this one in the same frame.
            if (_state == MRRunnerState.RS_MoveLeft ||
                _state == MRRunnerState.RS_MoveRight)
            {
                // A sideways move ends once no move length remains, and the runner goes back to
                // giant or normal running.
                if (_runner.MoveLengthLeft <= 0.0f)
                {
                    if (_isGiant)
                    {
                        ChangeState(MRRunnerState.RS_Giant);
                    }
                    else
                    {
                        ChangeState(MRRunnerState.RS_Running);
                    }
                }
            }
            else if (_state == MRRunnerState.RS_Jump)
            {
                // _timeFlag must be 0 when the jump starts. The first frame then loads it with the
                // current clip's length, and it counts down from there.
                _animatorStateInfo = RunnerAnimator.GetCurrentAnimatorStateInfo(0);
                if (_timeFlag == 0.0f)
                {
                    _timeFlag = RunnerAnimator.GetCurrentAnimatorStateInfo(0).length;
                }

                // After 60% of the jump clip has played, steering during the jump is turned off.
                if (_animatorStateInfo.IsName(MRRunnerState.RS_Jump.ToString()) && _animatorStateInfo.normalizedTime > 0.6f)
                {
                    _canJumpMove = false;
                }
                _timeFlag -= Time.deltaTime;
                // As soon as the animator starts blending into the running clip, _state is set
                // directly, without ChangeState, and _needRevise records this. The second check is
                // a fallback for when the clip is already running and the timer has run out. These
                // checks depend on animator state names matching the enum names.
                if (RunnerAnimator.IsInTransition(0))
                {
                    AnimatorStateInfo nextStateInfo = RunnerAnimator.GetNextAnimatorStateInfo(0);
                    if (nextStateInfo.IsName(MRRunnerState.RS_Running.ToString()) && !_needRevise)
                    {
                        _state = MRRunnerState.RS_Running;
                        _needRevise = true;
                        _isAutoJump = false;
                    }
                }
                if (_animatorStateInfo.IsName(MRRunnerState.RS_Running.ToString()) && _timeFlag < 0.0f)
                {
                    _state = MRRunnerState.RS_Running;
                    _isAutoJump = false;
                }
            }
            else if (_state == MRRunnerState.RS_Jump_High)
            {
                // The high jump uses the same timer, steering cut-off and return to running as the
                // normal jump, keyed to its own clip name.
                _animatorStateInfo = RunnerAnimator.GetCurrentAnimatorStateInfo(0);
                if (_timeFlag == 0.0f)
                {
                    _timeFlag = RunnerAnimator.GetCurrentAnimatorStateInfo(0).length;
                }

                if (_animatorStateInfo.IsName(MRRunnerState.RS_Jump_High.ToString()) && _animatorStateInfo.normalizedTime > 0.6f)
                {
                    _canJumpMove = false;
                }
                _timeFlag -= Time.deltaTime;
                if (RunnerAnimator.IsInTransition(0))
                {
                    AnimatorStateInfo nextStateInfo = RunnerAnimator.GetNextAnimatorStateInfo(0);
                    if (nextStateInfo.IsName(MRRunnerState.RS_Running.ToString()) && !_needRevise)
                    {
                        _state = MRRunnerState.RS_Running;
                        _needRevise = true;
                        _isAutoJump = false;
                    }
                }
                if (_animatorStateInfo.IsName(MRRunnerState.RS_Running.ToString()) && _timeFlag < 0.0f)
                {
                    _state = MRRunnerState.RS_Running;
                    _isAutoJump = false;
                }
            }
            else if (_state == MRRunnerState.RS_Jump_Even)
            {
                // The even jump ends only on the running clip with _timeFlag below zero. This
                // branch does not count the timer down.
                _animatorStateInfo = RunnerAnimator.GetCurrentAnimatorStateInfo(0);
                if (_animatorStateInfo.IsName(MRRunnerState.RS_Running.ToString()) && _timeFlag < 0.0f)
                {
                    _state = MRRunnerState.RS_Running;
                }
            }
            else if (_state == MRRunnerState.RS_Attack_Front ||
              _state == MRRunnerState.RS_Attack_Behind)
            {
                // When the attack timer runs out after a barge-front attack, time scale goes back
                // to 1 and the runner gets a dash. The acceleration is set so that the speed moves
                // back to normal over bargeDashLastTime. For example, normal 10, factor 1.5,
                // talent rate 1 and last time 2 give a speed of 15 and an acceleration of (10 -
                // 15) / 2 = -2.5.
                _timeFlag -= Time.deltaTime;
                if (_timeFlag <= 0.0f)
                {
                    if (_attackBF)
                    {
                        Time.timeScale = 1.0f;
                        _runner.MinSpeed = _normalSpeed;
                        _runner.Speed = _dashController.bargeDashFactor * _normalSpeed * _talentDashSpeedRate;
                        _runner.Acceleration = (_normalSpeed - _runner.Speed) / _dashController.bargeDashLastTime;
                        ChangeState(MRRunnerState.RS_Running);
                        _attackBF = false;
                    }
                    else
                    {
                        ChangeState(MRRunnerState.RS_Running);
                    }
                }
            }
            else if (_state == MRRunnerState.RS_BargeLeft_Normal ||
              _state == MRRunnerState.RS_BargeLeft_Middle ||
              _state == MRRunnerState.RS_BargeLeft_Big ||
              _state == MRRunnerState.RS_BargeLeft_Huge ||
              _state == MRRunnerState.RS_BargeRight_Normal ||
              _state == MRRunnerState.RS_BargeRight_Middle ||
              _state == MRRunnerState.RS_BargeRight_Big ||
              _state == MRRunnerState.RS_BargeRight_Huge)
            {
                // When a barge timer runs out, a non-main runner simply runs again. The main
                // runner goes to win or lose during Ending, and otherwise has any start boost
                // cleared before it runs again.
                _timeFlag -= Time.deltaTime;
                if (_timeFlag <= 0.0f)
                {
                    if (!isMainRunner)
                    {
                        ChangeState(MRRunnerState.RS_Running);
                    }
                    else if (_scene.State == MRRaceState.Ending)
                    {
                        if (_scene.IsFirst)
                        {
                            ChangeState(MRRunnerState.RS_Finish_Win);
                        }
                        else
                        {
                            ChangeState(MRRunnerState.RS_Finish_Lose);
                        }
                    }
                    else
                    {
                        if (_startAffect)
                        {
                            _startAffect = false;
                            _startAffectTime = 0.0f;
                        }
                        ChangeState(MRRunnerState.RS_Running);
                    }
                }
            }
            else if (_state == MRRunnerState.RS_HurtFromLeft_Normal ||
              _state == MRRunnerState.RS_HurtFromLeft_Middle ||
              _state == MRRunnerState.RS_HurtFromLeft_Big ||
              _state == MRRunnerState.RS_HurtFromLeft_Huge ||
              _state == MRRunnerState.RS_HurtFromRight_Normal ||
              _state == MRRunnerState.RS_HurtFromRight_Middle ||
              _state == MRRunnerState.RS_HurtFromRight_Big ||
              _state == MRRunnerState.RS_HurtFromRight_Huge ||
              _state == MRRunnerState.RS_CollisionFromFront ||
              _state == MRRunnerState.RS_CollisionFromBack)
            {
                // Hurt and collision states move only while sideways move length remains.
                if (_runner.MoveLengthLeft > 0.0f)
                {
                    _runner.ApplySpeed();
                }
                if (isMainRunner)
                {
                    // For the main runner, while the clip is between 90% and 100% done, the
                    // RS_HurtFromLeft_Huge clip is played, except in RS_HurtFromRight_Normal.
                    AnimatorStateInfo _stateInfo = _animators[0].GetCurrentAnimatorStateInfo(0);
                    if (_stateInfo.normalizedTime > 0.9f)
                    {
                        if ((_animators[0].GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) && _state != MRRunnerState.RS_HurtFromRight_Normal)
                        {
                            _animators[0].Play("RS_HurtFromLeft_Huge");
                        }
                    }
                }
                _timeFlag -= Time.deltaTime;
                // When the hurt timer runs out, max speed and acceleration go back to their normal
                // values and _hurted is cleared before the state changes.
                if (_timeFlag <= 0.0f)
                {
                    _runner.MaxSpeed = _normalSpeed;
                    _runner.Acceleration = _normalAcc;
                    _hurted = false;
                    if (isMainRunner)
                    {
                        if (_scene.State == MRRaceState.Ending)
                        {
                            if (_scene.IsFirst)
                            {
                                ChangeState(MRRunnerState.RS_Finish_Win);
                            }
                            else
                            {
                                ChangeState(MRRunnerState.RS_Finish_Lose);
                            }
                        }
                        else
                        {
                            ChangeState(MRRunnerState.RS_Running);
                        }
                    }
                    else if (!isMainRunner)
                    {
                        ChangeState(MRRunnerState.RS_Running);
                    }
                }
            }
            else if (((_state == MRRunnerState.RS_Dash1 ||
              _state == MRRunnerState.RS_Dash2 ||
              _state == MRRunnerState.RS_Dash3 ||
              _state == MRRunnerState.RS_BladeStorm ||
              _state == MRRunnerState.RS_StartDash1 ||
              _state == MRRunnerState.RS_StartDash2 ||
              _state == MRRunnerState.RS_StartDash3) && (isMainRunner)) ||
              (_state == MRRunnerState.RS_Barge_Dash ||
              _isEnergyDash)
              )
            {
                _runner.ApplySpeed();
                if (_state == MRRunnerState.RS_BladeStorm)
                {
                    BladeStormCheck();
                }

                // A dash ends once the speed has settled at MinSpeed and no start boost is active.
                // For the main runner outside Ending, blade storm and energy dash do not end this
                // way.
                if (_runner.Speed == _runner.MinSpeed && !_startAffect)
                {
                    if (isMainRunner)
                    {
                        if (_scene.State == MRRaceState.Ending)
                        {
                            if (_scene.IsFirst)
                            {
                                ChangeState(MRRunnerState.RS_Finish_Win);
                            }
                            else
                            {
                                ChangeState(MRRunnerState.RS_Finish_Lose);
                            }
                        }
                        else if (_state != MRRunnerState.RS_BladeStorm && !_isEnergyDash)
                        {
                            ChangeState(MRRunnerState.RS_Running);
                        }
                    }
                    else
                    {
                        ChangeState(MRRunnerState.RS_Running);
                    }
                }

                // An energy dash spends stamina every frame, scaled by the Special-mode monster
                // increment when there is one. When stamina cannot be paid, the dash ends and its
                // countdown and speed affector are reset.
                if (_isEnergyDash)
                {
                    float _monsterIncrement = 1.0f;
                    if (_scene.CurrentLevel.Mode == MRMode.Special)
                    {
                        _monsterIncrement = _scene.SpecialData.MonsterData.SpeedIncrement;
                    }

                    if (!Singleton<MRData>.Instance.UserProfile.ConsumeStamina(StaminaCostType.Dash, 1.0f, _monsterIncrement, _dashTimeRate))
                    {
                        if (_state != MRRunnerState.RS_Running)
                        {
                            ChangeState(MRRunnerState.RS_Running);
                        }
                        _isEnergyDash = false;
                        _intervalDash = 0.0f;
                        _dashCountDown = false;
                        _runner.SpeedAffector = 1.0f;
                    }
                }
            }
            else if (_state == MRRunnerState.RS_Stagger)
            {
                _runner.ApplySpeed();
                _timeFlag -= Time.deltaTime;
                if (_timeFlag <= 0.0f)
                {
                    _runner.MaxSpeed = _normalSpeed;
                    _runner.Acceleration = _normalAcc;
                    ChangeState(MRRunnerState.RS_Running);
                }
            }

            // The start boost times out here, unless the runner is mid-barge. The runner then
            // goes from its current speed to normal speed over one second, between the two. For
            // example, going from 15 to 10 gives an acceleration of -5, from 0 to 10 one of 10.
            if (_startAffectTime > 0.0f)
            {
                _startAffectTime -= Time.deltaTime;
                if (_startAffectTime <= 0.0f && _state != MRRunnerState.RS_Barge_Dash &&
                  _state != MRRunnerState.RS_BargeRight_Normal &&
                  _state != MRRunnerState.RS_BargeLeft_Normal)
                {
                    _startAffect = false;
                    _runner.MinSpeed = Mathf.Min(_normalSpeed, _runner.Speed);
                    _runner.MaxSpeed = Mathf.Max(_normalSpeed, _runner.Speed);
                    _runner.Acceleration = (_normalSpeed - _runner.Speed) / 1.0f;
                    ChangeState(MRRunnerState.RS_Running);
                }
            }

            // During the race proper, the dash cooldown and countdown run, and at most one
            // automatic ability is checked. Giant comes first, then full strength, then auto
            // smash, then auto jump.
            if (_scene.State == MRRaceState.InRace)
            {
                if (_dashCD > 0.0f)
                {
                    _dashCD -= Time.deltaTime;
                }

                DashCountDown();

                if (_isGiant)
                {
                    BladeStormCheck();
                }
                else if (_fullStrength)
                {
                    FullStrengthCheck();
                }
                else if (_autoSmash)
                {
                    AutoSmashCheck();
                }
                else if (_autoJump)
                {
                    AutoJumpCheck();
                }
            }
            CheckHurt();

            // _stateTime counts down only while it is non-negative, so it stops one frame past
            // zero.
            if (_stateTime >= 0.0f)
            {
                _stateTime -= Time.deltaTime;
            }

            // The jump-end timer runs only while running and is clamped at 0.
            if (_state == MRRunnerState.RS_Running && _jumpEndTime > 0.0f)
            {
                _jumpEndTime -= Time.deltaTime;
                if (_jumpEndTime < 0.0f)
                {
                    _jumpEndTime = 0.0f;
                }
            }

            if (CanExtraControlFlags())
            {
                UpdateExtraControl();
            }
        }

        // These helpers run every unpaused frame, even before the race states checked above. In
        // SkyMode only the jump from the bird runs, and flying with the bird runs in both cases.
        if (_scene.State != MRRaceState.SkyMode)
        {
            PickUpItemEffect();
            UpdateStateOnHead();
            CheckTalentAnimatorSpeedBack();
            CheckAnimatorParameters();
            RecoverFromHurt();
            ChangeRelayBatonMonsterAnimation();
            EndSpeedUpDropDown();
            JumpToBird();
            ChargeSkillEffect();
        }
        else
        {
            JumpFromBird();
        }

        FlyWithBird();
    }
    /// <summary>
    /// Runs after every Update of the frame. It checks only GamePause, not Paused, and releases
    /// dash and charge and revises the animation outside SkyMode.
    /// </summary>
    void LateUpdate()
    {
        if (_scene != null && _scene.GamePause)
        {
            return;
        }
        if (_scene.State != MRRaceState.SkyMode)
        {
            releaseDash();
            releaseCharge();
            ReviseAnimation();
        }
    }

    /// <summary>
    /// With no name given, a monster is picked at random. Only relay-baton monsters that are not
    /// the current monster and can still relay are candidates. The pick is marked as used and set
    /// as the in-game selection. With a name, that monster is used directly.
    /// </summary>
    public void ChangeRelayBatonMonster(string monster = null)
    {
        if (monster == null)
        {
            List<MRRelayBatonMonster> relayBatonMonsters = new List<MRRelayBatonMonster>();
            foreach (MRRelayBatonMonster rbm in Singleton<MRData>.Instance.UserProfile.CharacterProfile.RelayBatonMonsters)
            {
                if (rbm.MonsterProfile != Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster && rbm.CanRelay)
                {
                    relayBatonMonsters.Add(rbm);
                }
            }
            // Random.Range with integers excludes the upper bound. With three candidates the index
            // is 0, 1 or 2.
            int index = UnityEngine.Random.Range(0, relayBatonMonsters.Count);
            relayBatonMonsters[index].CanRelay = false;
            Global.InGameSelectMonster = relayBatonMonsters[index].MonsterProfile.MonsterID;
            // Only the group entry whose key matches the picked monster stays active, and all the
            // others are hidden. Its model then supplies the runner's parameters.
            foreach (KeyValuePair<string, GameObject> rbr in _scene.RelayBatonRunnerGroup)
            {
                if (rbr.Key == relayBatonMonsters[index].Monster)
                {
                    rbr.Value.SetActive(true);
                }
                else
                {
                    rbr.Value.SetActive(false);
                }
            }
            ChangeRunnerModelParameterState(_scene.RelayBatonRunnerGroup[relayBatonMonsters[index].Monster]);
        }
        else
        {
            // The same activate-one, hide-the-rest pass is done for the named monster.
            foreach (KeyValuePair<string, GameObject> rbr in _scene.RelayBatonRunnerGroup)
            {
                if (rbr.Key == monster)
                {
                    rbr.Value.SetActive(true);
                }
                else
                {
                    rbr.Value.SetActive(false);
                }
            }
            ChangeRunnerModelParameterState(_scene.RelayBatonRunnerGroup[monster]);
        }
    }

    /// <summary>
    /// During the race, a dead runner waiting to drop in counts down _dropFromTopTime. Once it goes
    /// below zero, the runner is revived into running with a 0.1 s cross-fade to the running clip.
    /// </summary>
    public void ChangeRelayBatonMonsterAnimation()
    {
        if (_scene.State == MRRaceState.InRace && _isDead && _dropFromTopTime > 0)
        {
            _dropFromTopTime -= Time.deltaTime;
            if (_dropFromTopTime < 0)
            {
                _isDead = false;
                _isDropFromTop = false;
                ChangeState(MRRunnerState.RS_Running);
                RunnerAnimator.CrossFade(MRRunnerState.RS_Running.ToString(), 0.1f);
            }
        }

    }
}
