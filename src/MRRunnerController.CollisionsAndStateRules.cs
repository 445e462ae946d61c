/*
 * Handles what happens when this runner touches another runner, and drives the ride on a flying
 * bird. The collision handler sorts each contact by whether the other is a player or an NPC, then
 * tries outcomes in a fixed order: stomping an NPC from a jump, dodging by jumping, boarding a
 * bird, or taking a hit. A hitHandled flag stops later outcomes once one claims the contact, and a
 * delayed re-check follows. The bird ride is a chain of phases gated by shared flags (_jumpToBird,
 * _flyWithBird, _isJumpFromBird, _isJumpDown): the runner jumps on, flies along, jumps off, and a
 * fade-in callback ends the ride. The closing predicates sort runner states into sets that decide
 * animator, flag and control handling.
 */
using UnityEngine;

public partial class MRRunnerController : MonoBehaviour, System.IComparable , ISkillUser{

    /// <summary>
    /// Responds only when this runner is one of the colliding pair. Player contacts are settled by
    /// comparing moveLength. Other contacts run through ordered checks, and the first check that
    /// sets hitHandled blocks the later ones.
    /// </summary>
    private void RunnersCollidedHanlder(object sender, MRRunnersCollidedEventArgs args) {
        // If this runner is neither runner1 nor runner2, other is simply runner2; the check below
        // then discards the event.
        MRRunner other = (args.runners.runner1 == _runner) ? args.runners.runner2 : args.runners.runner1;

        if (args.runners.runner1 == _runner || args.runners.runner2 == _runner) {
            // Player against player uses three exclusive cases on moveLength. If the lengths are
            // equal and neither runner is in Dash3, no case matches: 100 against 100 does nothing.
            if (other.runnerType == MRRunnerType.RT_Player) {
                MRRunnerController oc = _scene.GetRunnerController(other);
                if (!oc.IsHurted) {
                    // This runner is level with or ahead of the other, and the other is in Dash3
                    // while this runner is not. This runner takes the huge hurt unless the other
                    // runner is already in huge hurt.
                    if (other.MoveUtility.moveLength <= _runner.MoveUtility.moveLength &&
						_state != MRRunnerState.RS_Dash3 &&
						oc.State == MRRunnerState.RS_Dash3 &&
						oc._state != MRRunnerState.RS_HurtFromLeft_Huge &&
						oc._state != MRRunnerState.RS_HurtFromRight_Huge)
                    {
                        Hurt(MRRunnerState.RS_HurtFromLeft_Huge, oc.Runner, false, false);
                    }
                    else if (other.MoveUtility.moveLength > _runner.MoveUtility.moveLength  &&
						_state != MRRunnerState.RS_Dash3 &&
						_state != MRRunnerState.RS_HurtFromLeft_Huge &&
						_state != MRRunnerState.RS_HurtFromRight_Huge &&
						oc._state != MRRunnerState.RS_HurtFromLeft_Huge &&
						oc._state != MRRunnerState.RS_HurtFromRight_Huge)
                    {
                        // The other runner is ahead. This runner stops dead, its max speed and
                        // acceleration go back to normal, and it holds RS_CollisionFromFront for
                        // _collisionFromFrontTime. The timer and source are set before
                        // ChangeState.
                        _runner.Speed = 0;
                        _runner.MaxSpeed = _normalSpeed;
                        _runner.Acceleration = _normalAcc;

                        _timeFlag = _collisionFromFrontTime;
                        _hurtFrom = oc.Runner;
                        ChangeState(MRRunnerState.RS_CollisionFromFront);
                    }
                    else if (_runner.MoveUtility.moveLength > other.MoveUtility.moveLength && oc.State != MRRunnerState.RS_Dash3 &&
					        _state != MRRunnerState.RS_HurtFromLeft_Huge &&
					        _state != MRRunnerState.RS_HurtFromRight_Huge &&
					        oc._state != MRRunnerState.RS_HurtFromLeft_Huge &&
					        oc._state != MRRunnerState.RS_HurtFromRight_Huge)
                    {
                        // This runner is ahead and the other is not dashing. Instead of stopping,
                        // it drops to the configured minimum lead collision speed for
                        // _collisionFromBackTime.
                        _runner.Speed = _runnerInfo._normalInfo._minCollisionSpeedLead;
                        _runner.MaxSpeed = _normalSpeed;
                        _runner.Acceleration = _normalAcc;
                        _hurtFrom = oc.Runner;
                        _timeFlag = _collisionFromBackTime;
                        ChangeState(MRRunnerState.RS_CollisionFromBack);
                    }
                }
            }
            else if (_state != MRRunnerState.RS_HurtFromLeft_Huge && _state != MRRunnerState.RS_HurtFromRight_Huge){
                bool hitHandled = false;

                // An NPC is in reach when it shares this runner's track, or when its
                // CheckAttackTrack accepts this runner's track. The same reach test gates the
                // stomp, boarding and direct-hit checks below.
                if (other.GetNpcController() != null && (other.TrackLine.trackId == _runner.TrackLine.trackId || other.GetNpcController().CheckAttackTrack(_runner.TrackLine.trackId)))
                    if (_state == MRRunnerState.RS_Jump && other.CanBeAttacked && !other.GetNpcController().IsDefend && other.GetNpcController().type != StageObjectType.NPC_Boar_King)
                    {
                        AnimatorStateInfo currentAnimState = RunnerAnimator.GetCurrentAnimatorStateInfo(0);
                        // Together with the inner check, a stomp needs normalizedTime strictly
                        // between 0.5 and 0.8. At 0.6 it stomps; at 0.4 or 0.85 the contact falls
                        // through to the later checks.
                        if (currentAnimState.normalizedTime < 0.8f)
                        {
                            //按时间判断是否为下降过程前期
                            AnimatorStateInfo jumpAnimState = RunnerAnimator.GetCurrentAnimatorStateInfo(0);
                            if (jumpAnimState.normalizedTime > 0.5f)
                            {
                                if(!other.IsDead)
                                {
                                    // A stomp switches to RS_Jump_High and passes the current
                                    // combo to the NPC. It then calls the NPC's Hurt with its own
                                    // HPMax as the third argument.
                                    ChangeState(MRRunnerState.RS_Jump_High);
                                    other.GetNpcController()._comboNum = _counter.CurrentCombo;
                                    other.GetNpcController().Hurt(0.1f, true, other.GetNpcController().HPMax, false, 0.5f);
                                    // Marking the NPC dead at once makes repeat contacts with it
                                    // fail every !other.IsDead test, so it cannot be stomped or
                                    // hurt this runner again.
                                    other.IsDead = true;
                                    _conflictFlag = false;
                                    _timeFlag = 0;
                                    // The new jump clip restarts at normalized offset REJUMPTIME,
                                    // and _timeFlag restarts from zero.
                                    RunnerAnimator.Play(MRRunnerState.RS_Jump_High.ToString(), 0, REJUMPTIME);
                                    _conflictFlag = true;
                                    // With _canJumpMove set, CanMoveAndBarge accepts RS_Jump and
                                    // RS_Jump_High, so the runner can steer during the rebound.
                                    if (!_canJumpMove)
                                    {
                                        _canJumpMove = true;
                                    }
                                    
                                    MRAudioManager.Instance.playSound(SoundType.Sound_Level_Hit, _scene.MainCamera.gameObject);
                                }
                                // The contact is claimed even if the NPC was already dead.
                                // Touching an NPC that was just stomped, inside the window,
                                // therefore does no harm.
                                hitHandled = true;
                            }
                        }
                    }

                // Mirror of the block above for RS_Jump_High. It switches back to RS_Jump, so
                // chained stomps alternate between the two jump states.
                if (!hitHandled && other.GetNpcController() != null && (other.TrackLine.trackId == _runner.TrackLine.trackId || other.GetNpcController().CheckAttackTrack(_runner.TrackLine.trackId)))
                    if (_state == MRRunnerState.RS_Jump_High && other.CanBeAttacked && !other.GetNpcController().IsDefend && other.GetNpcController().type != StageObjectType.NPC_Boar_King)
                    {
                        AnimatorStateInfo currentAnimState = RunnerAnimator.GetCurrentAnimatorStateInfo(0);
                        if (currentAnimState.normalizedTime < 0.8f)
                        {
                            //按时间判断是否为下降过程前期
                            AnimatorStateInfo jumpAnimState = RunnerAnimator.GetCurrentAnimatorStateInfo(0);
                            if (jumpAnimState.normalizedTime > 0.5f)
                            {
                                if (!other.IsDead)
                                {
                                    ChangeState(MRRunnerState.RS_Jump);
                                    other.GetNpcController()._comboNum = _counter.CurrentCombo;
                                    other.GetNpcController().Hurt(0.1f, true, other.GetNpcController().HPMax, false, 0.5f);
                                    other.IsDead = true;
                                    _conflictFlag = false;
                                    _timeFlag = 0;
                                    RunnerAnimator.Play(MRRunnerState.RS_Jump.ToString(), 0, REJUMPTIME);
                                    _conflictFlag = true;
                                    if (!_canJumpMove)
                                    {
                                        _canJumpMove = true;
                                    }
                                    
                                    MRAudioManager.Instance.playSound(SoundType.Sound_Level_Hit, _scene.MainCamera.gameObject);
                                }
                                hitHandled = true;
                            }
                        }
                    }

                // From RS_Jump_Even there is no animation window: any contact in reach stomps. The
                // state becomes RS_Jump_High without replaying the clip.
                if (!hitHandled && other.GetNpcController() != null && (other.TrackLine.trackId == _runner.TrackLine.trackId || other.GetNpcController().CheckAttackTrack(_runner.TrackLine.trackId)))
                    if (_state == MRRunnerState.RS_Jump_Even && other.CanBeAttacked && !other.GetNpcController().IsDefend && other.GetNpcController().type != StageObjectType.NPC_Boar_King)
                    {           
                        if (!other.IsDead)
                        {
                            ChangeState(MRRunnerState.RS_Jump_High);
                            other.GetNpcController()._comboNum = _counter.CurrentCombo;
                            other.GetNpcController().Hurt(0.1f, true, other.GetNpcController().HPMax, false, 0.5f);
                            other.IsDead = true;
                            _conflictFlag = false;
                            _conflictFlag = true;
                            _timeFlag = 0;
                            
                            MRAudioManager.Instance.playSound(SoundType.Sound_Level_Hit, _scene.MainCamera.gameObject);
                        }
                        hitHandled = true;
                    }

                // Dodge check. It applies only to a live, attackable NPC that is neither the Boar
                // King nor a fly bird.
                if (!hitHandled && other.GetNpcController() != null && !other.IsDead && other.CanBeAttacked &&
                   other.GetNpcController().type != StageObjectType.NPC_Boar_King
                  && (other.GetNpcController().type != StageObjectType.NPC_FlyBird))
                {
                    // A defending NPC must be in normal reach. A non-defending one counts within
                    // one track either side: runner on track 2 and NPC on track 3 gives a
                    // difference of 1, which passes. The runner must be in one of the three jump
                    // states.
                    if (((other.GetNpcController().IsDefend && (other.TrackLine.trackId == _runner.TrackLine.trackId ||
                        other.GetNpcController().CheckAttackTrack(_runner.TrackLine.trackId))) ||
                        (!other.GetNpcController().IsDefend && Mathf.Abs(other.TrackLine.trackId - _runner.TrackLine.trackId) <= 1)) &&
                        (_state == MRRunnerState.RS_Jump || _state == MRRunnerState.RS_Jump_Even || _state == MRRunnerState.RS_Jump_High))
                    {
                        // If both the clip's normalizedTime and _timeFlag lie in [0.1,
                        // JUMPAVOIDMAX], the jump clears the NPC. The handler returns with no hurt
                        // and no delayed re-check.
                        if (RunnerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.1f &&
                            RunnerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime <= JUMPAVOIDMAX &&
                            _timeFlag >= 0.1f && _timeFlag <= JUMPAVOIDMAX)
                            return;
                    }
                }
                // A giant or ghost runner ignores every contact not already claimed, and no
                // re-check is scheduled.
                if (!hitHandled && (_isGiant || _isGhost))
                    return;

				// A relay baton runner cannot board. Boarding also requires the NPC to be in
				// normal reach.
				if (!hitHandled &&
				    !_isRelayBaton &&
				    other.GetNpcController() != null &&
				    (other.TrackLine.trackId == _runner.TrackLine.trackId ||
					    other.GetNpcController().CheckAttackTrack(_runner.TrackLine.trackId)))
                { // if be relaybatoned cannot be carryed 
                    // A jump-follow NPC always claims the contact, so it never hurts the runner.
                    // This holds even when it is dead or has no MRNPCController_FlyBird component.
                    if (other.GetNpcController().IsJumpFollow)
                    {
					    if (!other.IsDead && 
                            other.GetComponent<MRNPCController_FlyBird>() != null)
                        {
                            // Boarding starts only from running or a jump state. The state changes
                            // to RS_BirdStay before StartJumpToBird sets up the ride.
                            if (_state == MRRunnerState.RS_Running ||
                                _state == MRRunnerState.RS_Jump ||
                                _state == MRRunnerState.RS_Jump_High ||
                                _state == MRRunnerState.RS_Jump_Even)
                            {
                                ChangeState(MRRunnerState.RS_BirdStay);
                                StartJumpToBird(other);
                            }
                        }
                        hitHandled = true;
                    }
                }

                // An NPC in follow state ends the handler: no hurt and no re-check.
                if (!hitHandled && other.GetNpcController()!= null) {
					if (other.GetNpcController().IsFollowState)
						return;
				}
				// Direct hit from an NPC in reach that is still alive.
				if (!hitHandled &&
				    (other.TrackLine.trackId == _runner.TrackLine.trackId ||
					(other.GetNpcController () != null && 
					 other.GetNpcController ().CheckAttackTrack (_runner.TrackLine.trackId)))) {
					if (!other.IsDead) {
						// RS_Dash3 protects the runner unless it is an energy dash, and
						// RS_BladeStorm always protects. In both cases hitHandled stays false and
						// the later checks still run.
						if (_state != MRRunnerState.RS_Dash3 || (_state == MRRunnerState.RS_Dash3 && _isEnergyDash)) {
							if (_state != MRRunnerState.RS_BladeStorm) {
								// Recovery gate. When _ishurtedRecover is false, the hurt always
								// goes through. When it is true, the hurt goes through only if
								// _isRecover was already true; otherwise the contact is claimed
								// with no hurt.
								if (!_ishurtedRecover) {
									_isRecover = true;
								}
							    if (_isRecover) {
								    // _recoverTime is set before Hurt. If Hurt leaves the runner
								    // outside RS_HurtFromLeft_Huge while _isHitDefence is
								    // negative, _recoverTime becomes -0.2 instead.
								    _recoverTime = RECOVERTIME;
								    Hurt (MRRunnerState.RS_HurtFromLeft_Huge, other, false, false);
								    _isRecover = false;
								    if (_state != MRRunnerState.RS_HurtFromLeft_Huge && _isHitDefence < 0)
									    _recoverTime = -0.2f;
							    }
							    hitHandled = true;
							}
						}
					}
				}

                // Same hurt rules for a live NPC that is ahead on moveLength but cannot be
                // attacked. This check does not look at tracks.
                if(!hitHandled && other.MoveUtility.moveLength > _runner.MoveUtility.moveLength &&
				    !other.CanBeAttacked && !other.IsDead)
                {
                    if (_state != MRRunnerState.RS_Dash3 || (_state == MRRunnerState.RS_Dash3 && _isEnergyDash))
                    {
                        if (_state != MRRunnerState.RS_BladeStorm)
                        {
                            if (!_ishurtedRecover)
                            {
                                _isRecover = true;
                            }
                            if (_isRecover)
                            {
                                _recoverTime = RECOVERTIME;
                                Hurt(MRRunnerState.RS_HurtFromLeft_Huge, other, false, false);
                                _isRecover = false;

                                if (_state != MRRunnerState.RS_HurtFromLeft_Huge && _isHitDefence < 0)
                                    _recoverTime = -0.2f;
                            }
                            hitHandled = true;
                        }
                    }
                }
				if (!hitHandled && other.GetNpcController () != null) {
					// These four hazard types hurt the runner without any track check, and they
					// leave hitHandled false.
					if (other.GetNpcController ().type == StageObjectType.Npc_Fly_Fish ||
						other.GetNpcController ().type == StageObjectType.Npc_Wood_Barrel ||
						other.GetNpcController ().type == StageObjectType.NPC_Cross ||
						other.GetNpcController ().type == StageObjectType.Npc_Ball_Spike) {
						if (_state != MRRunnerState.RS_Dash3 || (_state == MRRunnerState.RS_Dash3 && _isEnergyDash)) {
							if (_state != MRRunnerState.RS_BladeStorm) {
								if (!_ishurtedRecover) {
									_isRecover = true;
								}
							    if (_isRecover) {
								    _recoverTime = RECOVERTIME;
								    Hurt (MRRunnerState.RS_HurtFromLeft_Huge, other, false, false);
								    _isRecover = false;
								    if (_state != MRRunnerState.RS_HurtFromLeft_Huge && _isHitDefence < 0)
									    _recoverTime = -0.2f;
							    }
							}
						}
					}
				}
                // The re-check fires 0.1 s later and uses the state at that moment. It hurts the
                // runner only if the runner is still rendered and not a ghost (as the bird's rider
                // is once it lands), on the NPC's attack track, not jumping, not in BladeStorm and
                // not already in huge hurt, and if the NPC is alive and not following. This
                // catches contacts that began during a jump that has since ended.
                MRTimerEvent.SetTimer(this, 0.1f, () =>
                { //等待0.1秒                  
                    // The timer is set on every path that gets this far, including after a stomp
                    // or boarding. In those cases only the state checks inside stop a second hurt,
                    // for example a runner still in RS_Jump_High.
                    if (_isRender && !_isGhost)
                    {
					    if (other.GetNpcController () != null) {
						    if (_state != MRRunnerState.RS_Dash3 || (_state == MRRunnerState.RS_Dash3 && _isEnergyDash)) {
							    if (other.TrackLine.trackId == _runner.TrackLine.trackId ||
								    other.GetNpcController ().CheckAttackTrack (_runner.TrackLine.trackId)) {
								    if (!other.IsDead &&
									    !other.GetNpcController ().IsFollowState &&
									    _state != MRRunnerState.RS_BladeStorm && 
									    _state != MRRunnerState.RS_Jump && 
									    _state != MRRunnerState.RS_Jump_High && 
									    _state != MRRunnerState.RS_Jump_Even && 
									    _state != MRRunnerState.RS_HurtFromLeft_Huge) {
									    // Unlike the direct checks above, the re-check calls Hurt
									    // without the _isRecover gate and does not touch
									    // _recoverTime.
									    Hurt (MRRunnerState.RS_HurtFromLeft_Huge, other, false, false);
								    }
							    }
						    }
					    }
                    }
                });
            }
        }
    }

    /// <summary>
    /// Clears the four phase flags so that JumpToBird, FlyWithBird and JumpFromBird all do nothing,
    /// and puts the equipment back at its local origin. _isStillJumpDown and the stored bird are
    /// left as they are.
    /// </summary>
    private void ResetJumpBird() {

        _flyWithBird = false;
        _jumpToBird = false; 
        _isJumpFromBird = false;  
        _isJumpDown = false;
        if (_transformEquip != null) {
            _transformEquip.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Starts the first ride phase. It records the bird and its controller and aims at the bird's
    /// monster position plus _offsetSpine, converted to this runner's local space. It also tells
    /// the bird to change its motion state.
    /// </summary>
    public void StartJumpToBird(MRRunner other) {

        _flyWithBird = false;
        _birdRunner = other;
        _jumpToBird = true;
        _isJumpFromBird = false;
        _birdController = _birdRunner.GetNpcController ();
        _monsterJumpToTarget = transform.InverseTransformPoint (((MRNPCController_FlyBird)_birdController)._monsterPosObj.transform.position + _offsetSpine);
        _transformEquip = _runner.Equipment.gameObject;
        _birdController.ChangeMotionState ();
        // The Contains check keeps a bird from being added to _followNPCControllers twice when the
        // runner boards it again.
        if (!_followNPCControllers.Contains(_birdController)) {
            _followNPCControllers.Add(_birdController);
        }
        
        _offsetMonsterPos = (_transformEquip.transform.position - ((MRNPCController_FlyBird)_birdController)._monsterPosObj.transform.position - _offsetSpine);
        // Only the vertical gap is kept. A raw offset of (0.3, 1.2, -0.5) becomes (0, 1.2, 0).
        _offsetMonsterPos = new Vector3 (0 , _offsetMonsterPos.y , 0);
    }

    /// <summary>
    /// Two-step approach: the runner first rises to a point _jumpUpHeight above the target, then
    /// drops onto the target. The target is recomputed on each call so the runner follows the
    /// moving bird.
    /// </summary>
    private void JumpToBird() {
    
        if (_jumpToBird) { 
            _monsterJumpToTarget = transform.InverseTransformPoint (((MRNPCController_FlyBird)_birdController)._monsterPosObj.transform.position + _offsetSpine);
            if (!_isJumpDown) {
                // Lerp with a fixed fraction closes that share of the remaining gap on each call.
                // With 0.2 and a gap of 5, the runner moves 1 and 4 remains. The gap never reaches
                // zero, so each phase ends on the _offsetDistance threshold.
                _transformEquip.transform.localPosition = Vector3.Lerp (
                    _transformEquip.transform.localPosition,
                    _monsterJumpToTarget + new Vector3 (0, _jumpUpHeight, 0),
					_jumpToBirdDuration);
                if (Vector3.Distance (_transformEquip.transform.localPosition, _monsterJumpToTarget + new Vector3 (0, _jumpUpHeight, 0)) < _offsetDistance) {
                    _isJumpDown = true;
                }
            } else {
                _transformEquip.transform.localPosition = Vector3.Lerp (
                    _transformEquip.transform.localPosition,
                    _monsterJumpToTarget,
			        _jumpToBirdDuration);
                if (Vector3.Distance (_transformEquip.transform.localPosition, _monsterJumpToTarget) < _offsetDistance) {
                    // _jumpToBird is cleared before StartBirdFlyUp so this approach stops acting
                    // once the runner is seated.
                    _jumpToBird = false;
                    StartBirdFlyUp ();
                }
            }
        }
    }

    /// <summary>
    /// Snaps the equipment exactly onto the target to remove the gap Lerp leaves behind. It then
    /// starts the bird flying and switches on the follow phase.
    /// </summary>
    private void StartBirdFlyUp() {
    
        _transformEquip.transform.localPosition = _monsterJumpToTarget;
        ((MRNPCController_FlyBird)_birdController).StartFly ();
        _flyWithBird = true;
    }

    /// <summary>
    /// While flying, the equipment is pinned to the bird's current point on every call, with no
    /// smoothing.
    /// </summary>
    private void FlyWithBird() {
        if (_flyWithBird) {
            _monsterJumpToTarget = transform.InverseTransformPoint (((MRNPCController_FlyBird)_birdController)._monsterPosObj.transform.position + _offsetSpine);
            _transformEquip.transform.localPosition = _monsterJumpToTarget;
        }
    }

    /// <summary>
    /// Ends the ride phases and starts the jump-off. CrossFade takes a normalized transition
    /// duration, so 1f blends over one full length of the current clip.
    /// </summary>
    public void StartJumpFromBird() { 
        _flyWithBird = false;
        _jumpToBird = false;
        _isJumpFromBird = true;
        _isJumpDown = false;
        _isStillJumpDown = false;
        RunnerAnimator.CrossFade(MRRunnerState.RS_Jump.ToString(), 1f);

    }

    /// <summary>
    /// Jump-off in two steps. The runner first eases toward a point _jumpDownHeight above and half
    /// of _jumpDownLength behind the bird (a length of 4 gives z -2), then falls at a constant
    /// rate.
    /// </summary>
    private void JumpFromBird() {
        if (_isJumpFromBird) {
            KeepJumpSky();
            _monsterJumpToTarget = transform.InverseTransformPoint (((MRNPCController_FlyBird)_birdController)._monsterPosObj.transform.position + _offsetSpine);
            if (!_isJumpDown) {
                _transformEquip.transform.localPosition = Vector3.Lerp (
                    _transformEquip.transform.localPosition,
                    _monsterJumpToTarget + new Vector3 (0, _jumpDownHeight, -_jumpDownLength * 0.5f),
                    _jumpFromBirdDuration);
                if (Vector3.Distance (_transformEquip.transform.localPosition, _monsterJumpToTarget + new Vector3 (0, _jumpDownHeight, -_jumpDownLength * 0.5f)) < _offsetDistance) {
                    _isJumpDown = true;
                }            
            } else {
                // The fall moves at (0, -2, -1) times MOVE_TRACK_SPEED per second; scaling by
                // deltaTime keeps it independent of frame rate.
                _transformEquip.transform.localPosition += new Vector3 (0, -2f, -1.0f) * Time.deltaTime * MOVE_TRACK_SPEED;

                // _isStillJumpDown makes the fade-in start only on the first falling call. Its
                // callback, FinishSkyMode, ends the ride.
                if(!_isStillJumpDown) {
                    _isStillJumpDown = true;
                    _scene.FadeInOut.onFadeIn = FinishSkyMode;
                    _scene.FadeInOut.FadeIn();
                }
            }
        }
    }

    /// <summary>
    /// Freezes the jump pose in the air. Once the jump clip reaches 0.7 normalized time, the
    /// animator speed is set to zero. The speed check skips the work once frozen, and FinishSkyMode
    /// restores speed 1.
    /// </summary>
    private void KeepJumpSky() {

        if (RunnerAnimator.speed != 0) {
            AnimatorStateInfo currentAnimState = RunnerAnimator.GetCurrentAnimatorStateInfo (0);
            if (currentAnimState.IsName (MRRunnerState.RS_Jump.ToString ())) {
                if (RunnerAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 0.7f) {
                    RunnerAnimator.speed = 0;
                } 
            }
        }
    }

    /// <summary>
    /// Runs as the fade-in callback. It returns the equipment to its origin, lets the bird finish
    /// its sky mode, fades back out and unfreezes the animator.
    /// </summary>
    private void FinishSkyMode()
    {

        _transformEquip.transform.localPosition = Vector3.zero;
        ((MRNPCController_FlyBird)_birdController).FinishSkyMode();
        // The race start's showFade is still set on the fade; this fade-out only covers the landing.
        _scene.FadeInOut.onFadeOut = null;
        _scene.FadeInOut.FadeOut();
        RunnerAnimator.speed = 1;
        // The bird lets go of the runner, which runs on.
        _otherControlState = false;
        ChangeState(MRRunnerState.RS_Running);
        // Starting the Ghost skill means the collision handler ignores unclaimed contacts and the
        // delayed re-check does nothing while _isGhost is set.
        skillMgr.startPlayerSkill(MRSkillType.Ghost);

    }

    /// <summary>
    /// Hurt entry for callers outside the collision handler. It uses the same recovery gate and the
    /// same -0.2 _recoverTime rule, but it also grants immunity while defending, giant or ghost.
    /// </summary>
    public void MainHurtEvent(MRRunner other) {

        if (_state == MRRunnerState.RS_HurtFromLeft_Huge || _state == MRRunnerState.RS_HurtFromRight_Huge ||
             _state == MRRunnerState.RS_BladeStorm || _isDefence || _isGiant || _isGhost)
        {
            return;
        }
        if (!_ishurtedRecover)
        {
            _isRecover = true;
        }
        if (_isRecover)
        {
            _recoverTime = RECOVERTIME;
            Hurt(MRRunnerState.RS_HurtFromLeft_Huge, other, false, false);
            _isRecover = false;
            if (_state != MRRunnerState.RS_HurtFromLeft_Huge && _isHitDefence < 0)
                _recoverTime = -0.2f;
        }
    }

    /// <summary>
    /// Stops the runner fully, with both current and minimum speed at zero. It then holds
    /// RS_Stagger for staggerTime with normal max speed and acceleration.
    /// </summary>
    public void Slip(){
        _runner.Speed = 0;
        _runner.MinSpeed = 0;
        _timeFlag = _actionInfos.staggerTime;
        _runner.MaxSpeed = _normalSpeed;
        _runner.Acceleration = _normalAcc;
        
        ChangeState(MRRunnerState.RS_Stagger);
    }	

    /// <summary>
    /// Membership test on the target state. States not listed, such as RS_Giant and RS_Vacuumed,
    /// return false.
    /// </summary>
    private bool NeedSetAnimatorParameter(MRRunnerState state)
    {
        if (state == MRRunnerState.RS_Pending
            || state == MRRunnerState.RS_Running
            || state == MRRunnerState.RS_Charge
            || state == MRRunnerState.RS_MoveLeft
            || state == MRRunnerState.RS_MoveRight
            || state == MRRunnerState.RS_Jump
			  || state == MRRunnerState.RS_Jump_High
			  || state == MRRunnerState.RS_Jump_Even
            || state == MRRunnerState.RS_BargeLeft_Normal
            || state == MRRunnerState.RS_BargeLeft_Middle
            || state == MRRunnerState.RS_BargeLeft_Big
            || state == MRRunnerState.RS_BargeLeft_Huge
            || state == MRRunnerState.RS_BargeRight_Normal
            || state == MRRunnerState.RS_BargeRight_Middle
            || state == MRRunnerState.RS_BargeRight_Big
            || state == MRRunnerState.RS_BargeRight_Huge
            || state == MRRunnerState.RS_HurtFromLeft_Normal
            || state == MRRunnerState.RS_HurtFromLeft_Middle
            || state == MRRunnerState.RS_HurtFromLeft_Big
            || state == MRRunnerState.RS_HurtFromLeft_Huge
            || state == MRRunnerState.RS_HurtFromRight_Normal
            || state == MRRunnerState.RS_HurtFromRight_Middle
            || state == MRRunnerState.RS_HurtFromRight_Big
            || state == MRRunnerState.RS_HurtFromRight_Huge
            || state == MRRunnerState.RS_Dash1
            || state == MRRunnerState.RS_Dash2
            || state == MRRunnerState.RS_Dash3
            || state == MRRunnerState.RS_StartDash1
            || state == MRRunnerState.RS_StartDash2
            || state == MRRunnerState.RS_StartDash3
            || state == MRRunnerState.RS_Stagger
            || state == MRRunnerState.RS_Finish_Win
            || state == MRRunnerState.RS_Finish_Lose
            || state == MRRunnerState.RS_Barge_Dash
            || state == MRRunnerState.RS_Prepare
            || state == MRRunnerState.RS_CollisionFromBack
            || state == MRRunnerState.RS_CollisionFromFront
            || state == MRRunnerState.RS_Podium_Win
            || state == MRRunnerState.RS_Podium_Good
            || state == MRRunnerState.RS_Podium_Lose
            || state == MRRunnerState.RS_Pending_Show
            || state == MRRunnerState.RS_BladeStorm
            || state == MRRunnerState.RS_Tired
            || state == MRRunnerState.RS_Attack_Behind
            || state == MRRunnerState.RS_Attack_Front
            || state == MRRunnerState.RS_Attack_HurtFromB
            || state == MRRunnerState.RS_Attack_HurtFromF
            || state == MRRunnerState.RS_Dash_Prepare
            || state == MRRunnerState.RS_Turned
            || state == MRRunnerState.RS_Terrify
            || state == MRRunnerState.RS_Fade_Out
            || state == MRRunnerState.RS_BirdStay ||
            state == MRRunnerState.RS_BladeStorm || state == MRRunnerState.RS_Tired)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A smaller set than the one above. It covers dash, finish, podium, idle, jump and bird
    /// states, but not move, barge, hurt, stagger or collision states.
    /// </summary>
    private bool NeedClearAnimatorParameter(MRRunnerState state)
    {
        if (state == MRRunnerState.RS_Dash1
            || state == MRRunnerState.RS_Dash2
            || state == MRRunnerState.RS_Dash3
            || state == MRRunnerState.RS_StartDash1
            || state == MRRunnerState.RS_StartDash2
            || state == MRRunnerState.RS_StartDash3
            || state == MRRunnerState.RS_Barge_Dash
            || state == MRRunnerState.RS_Finish_Win
            || state == MRRunnerState.RS_Finish_Lose
            || state == MRRunnerState.RS_Pending
            || state == MRRunnerState.RS_Running
            || state == MRRunnerState.RS_Charge
            || state == MRRunnerState.RS_Prepare
            || state == MRRunnerState.RS_Podium_Win
            || state == MRRunnerState.RS_Podium_Good
            || state == MRRunnerState.RS_Podium_Lose
            || state == MRRunnerState.RS_Pending_Show
            || state == MRRunnerState.RS_BladeStorm
            || state == MRRunnerState.RS_Tired
            || state == MRRunnerState.RS_Attack_HurtFromB
            || state == MRRunnerState.RS_Attack_HurtFromF
			|| state == MRRunnerState.RS_Fade_Out
            || state == MRRunnerState.RS_Attack_Behind || state == MRRunnerState.RS_Jump || state == MRRunnerState.RS_Jump_High || state == MRRunnerState.RS_Jump_Even||
            state == MRRunnerState.RS_BirdStay)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// RS_Pending is in this set but RS_Running is not; the set also covers move, jump, barge,
    /// hurt, collision and attack states.
    /// </summary>
    private bool NeedSetClearFlags(MRRunnerState state)
    {
        if (state == MRRunnerState.RS_Pending
            || state == MRRunnerState.RS_MoveLeft
            || state == MRRunnerState.RS_MoveRight
            || state == MRRunnerState.RS_Jump
			  || state == MRRunnerState.RS_Jump_High
				|| state == MRRunnerState.RS_Jump_Even
            || state == MRRunnerState.RS_BargeLeft_Normal
            || state == MRRunnerState.RS_BargeLeft_Middle
            || state == MRRunnerState.RS_BargeLeft_Big
            || state == MRRunnerState.RS_BargeLeft_Huge
            || state == MRRunnerState.RS_BargeRight_Normal
            || state == MRRunnerState.RS_BargeRight_Middle
            || state == MRRunnerState.RS_BargeRight_Big
            || state == MRRunnerState.RS_BargeRight_Huge
            || state == MRRunnerState.RS_HurtFromLeft_Normal
            || state == MRRunnerState.RS_HurtFromLeft_Middle
            || state == MRRunnerState.RS_HurtFromLeft_Big
            || state == MRRunnerState.RS_HurtFromLeft_Huge
            || state == MRRunnerState.RS_HurtFromRight_Normal
            || state == MRRunnerState.RS_HurtFromRight_Middle
            || state == MRRunnerState.RS_HurtFromRight_Big
            || state == MRRunnerState.RS_HurtFromRight_Huge
            || state == MRRunnerState.RS_Prepare
            || state == MRRunnerState.RS_Stagger
            || state == MRRunnerState.RS_CollisionFromFront
            || state == MRRunnerState.RS_CollisionFromBack
            || state == MRRunnerState.RS_Finish_Lose
            || state == MRRunnerState.RS_Finish_Win
            || state == MRRunnerState.RS_Attack_Behind
            || state == MRRunnerState.RS_Attack_Front
            || state == MRRunnerState.RS_Attack_HurtFromB
            || state == MRRunnerState.RS_Attack_HurtFromF
            || state == MRRunnerState.RS_Dash_Prepare
            || state == MRRunnerState.RS_Turned
            || state == MRRunnerState.RS_Terrify || state == MRRunnerState.RS_BirdStay)
        {
            return true;
        }
        return false;
    }

    private bool NeedKeepControlState(MRRunnerState state)
    {
        if (_scene.State == MRRaceState.InRace && state == MRRunnerState.RS_Attack_Behind)
        {
        }
        return false;
    }

    /// <summary>
    /// RS_Giant is the only state that returns true.
    /// </summary>
    private bool NeedChangeStateWithOutAnimation(MRRunnerState state)
    {
        if (state == MRRunnerState.RS_Giant)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Decided mostly by the state the animator is playing now, not by the new state. If the
    /// current clip is any barge clip except RS_BargeRight_Normal, it returns true for every new
    /// state. RS_BargeRight_Normal returns true only when the new state is RS_Dash3.
    /// </summary>
    private bool NeedChangeStateWithOutTransition(MRRunnerState newState)
    {
        if (RunnerAnimator.GetCurrentAnimatorStateInfo(0).IsName(MRRunnerState.RS_BargeLeft_Big.ToString()) ||
            RunnerAnimator.GetCurrentAnimatorStateInfo(0).IsName(MRRunnerState.RS_BargeLeft_Huge.ToString()) ||
            RunnerAnimator.GetCurrentAnimatorStateInfo(0).IsName(MRRunnerState.RS_BargeLeft_Middle.ToString()) ||
            RunnerAnimator.GetCurrentAnimatorStateInfo(0).IsName(MRRunnerState.RS_BargeLeft_Normal.ToString()) ||
            RunnerAnimator.GetCurrentAnimatorStateInfo(0).IsName(MRRunnerState.RS_BargeRight_Big.ToString()) ||
            RunnerAnimator.GetCurrentAnimatorStateInfo(0).IsName(MRRunnerState.RS_BargeRight_Huge.ToString()) ||
            RunnerAnimator.GetCurrentAnimatorStateInfo(0).IsName(MRRunnerState.RS_BargeRight_Middle.ToString()) ||
            (RunnerAnimator.GetCurrentAnimatorStateInfo(0).IsName(MRRunnerState.RS_BargeRight_Normal.ToString()) && newState == MRRunnerState.RS_Dash3))
        {
            return true;
        }
        return false;
    }
			
    /// <summary>
    /// General gates first: the main runner is not active in the prepare game, movement is allowed
    /// after the start effect, the race is not ending or ended, and the runner is not vacuumed.
    /// Running or giant with _jumpEndTime at 0.2 is refused until the value reaches 0. RS_Jump and
    /// RS_Jump_High need _canJumpMove, and RS_Jump_Even is never accepted.
    /// </summary>
    private bool CanMoveAndBarge(MRRunnerState state)
    {
        if (!_prepareGame.ActiveMainRunner && (!_startAffect ||
            (_startAffect && _canMove)) && _scene.State != MRRaceState.Ending &&
            _scene.State != MRRaceState.Ended && state != MRRunnerState.RS_Vacuumed && 
            (((state == MRRunnerState.RS_Running || state == MRRunnerState.RS_Giant) && _jumpEndTime <= 0) ||
           (state == MRRunnerState.RS_Charge || state == MRRunnerState.RS_Tired || state == MRRunnerState.RS_Dash_Prepare ||
            state == MRRunnerState.RS_Dash1 || state == MRRunnerState.RS_Dash2 || state == MRRunnerState.RS_Dash3 ||
            state == MRRunnerState.RS_Barge_Dash || state == MRRunnerState.RS_StartDash1 ||
            state == MRRunnerState.RS_StartDash2 || state == MRRunnerState.RS_StartDash3 || state == MRRunnerState.RS_BladeStorm
            || (state == MRRunnerState.RS_Jump_High && _canJumpMove) || 
			(state == MRRunnerState.RS_Jump && _canJumpMove) ||
			((state >= MRRunnerState.RS_BargeLeft_Normal && 
					state <= MRRunnerState.RS_BargeRight_Huge) ||
				state == MRRunnerState.RS_BirdStay)
            ))) 
	  
        {
            return true;
        }
       
        return false;
    }

    /// <summary>
    /// The two attack-hurt states always return true. The running, charge, tired, stagger and
    /// start-dash states return true only while _startAffect is set.
    /// </summary>
    private bool NeedClearControlFlags(MRRunnerState state)
    {
        if (state == MRRunnerState.RS_Attack_HurtFromB || state == MRRunnerState.RS_Attack_HurtFromF || (_startAffect && (state == MRRunnerState.RS_Running ||
             state == MRRunnerState.RS_Giant ||
            state == MRRunnerState.RS_Charge ||
            state == MRRunnerState.RS_Tired ||
            state == MRRunnerState.RS_Stagger ||
            state == MRRunnerState.RS_StartDash1 ||
            state == MRRunnerState.RS_StartDash2 ||
            state == MRRunnerState.RS_StartDash3)))
        {
            return true;
        }
        return false;
    }
}
