/*
 * Handles a runner's close-range fights: deciding whether a barge, punch or pickup would connect,
 * running the barge itself, applying timed skills each check, and taking damage. The Can* queries
 * copy the runner's hit box and shift it to where the runner would be after a sideways or forward
 * move, then return the first matching target whose oriented box overlaps it. Hurt either queues a
 * hit in _hurtLevel, which CheckHurt counts down and replays, or applies it at once by changing
 * state. The state change raises events that HurtedEffectEventHandler uses to cut HP or time and
 * end the race, and that AttackChangedEventHandler uses to set animator speed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class MRRunnerController : MonoBehaviour, System.IComparable, ISkillUser {
    #region Attack
	private void BargeToRight(MRRunnerController controller) {
		// Remembers the barged runner so HurtingController can report it after the barge state
		// starts.
		_hurtingController = controller;
		// One-hit kills skip the power tiers and always use the huge barge and huge hurt, facing
		// by _isForward.
		if (_oneHitKills) {
			_timeFlag = _actionInfos.bargeHugeTime;
			// _isForward picks the barge side, and the victim gets the mirrored hurt: barging
			// right hurts from the left, barging left hurts from the right.
			if (_isForward) {
				ChangeState(MRRunnerState.RS_BargeRight_Huge);
				controller.Hurt(MRRunnerState.RS_HurtFromLeft_Huge, Runner);
			} else {
				ChangeState(MRRunnerState.RS_BargeLeft_Huge);
				controller.Hurt(MRRunnerState.RS_HurtFromRight_Huge, Runner);
			}
		} else if (_powerController != null) {
			// The power tier sets the barge length in _timeFlag and the barge and hurt strength:
			// empty is normal, one is middle, two is big, three is huge.
			switch(_powerController.State) {
				case MRPowerController.PowerState.PowerEmpty:
					_timeFlag = _actionInfos.bargeNormalTime;
					if (_isForward) {
						ChangeState(MRRunnerState.RS_BargeRight_Normal);
						controller.Hurt(MRRunnerState.RS_HurtFromLeft_Normal, Runner);
					} else {
						ChangeState(MRRunnerState.RS_BargeLeft_Normal);
						controller.Hurt(MRRunnerState.RS_HurtFromRight_Normal, Runner);
					}
					break;
				case MRPowerController.PowerState.PowerOne:
					_timeFlag = _actionInfos.bargeMiddleTime;
					// The PowerOne tier uses the right-side barge and left-side hurt without
					// checking _isForward.
					ChangeState(MRRunnerState.RS_BargeRight_Middle);
					controller.Hurt(MRRunnerState.RS_HurtFromLeft_Middle, Runner);
					break;
				case MRPowerController.PowerState.PowerTwo:
					_timeFlag = _actionInfos.bargeBigTime;
					if (_isForward) {
						ChangeState(MRRunnerState.RS_BargeRight_Big);
						controller.Hurt(MRRunnerState.RS_HurtFromLeft_Big, Runner);
					} else {
						ChangeState(MRRunnerState.RS_BargeLeft_Big);
						controller.Hurt(MRRunnerState.RS_HurtFromRight_Big, Runner);
					}
					break;
				case MRPowerController.PowerState.PowerThree:
					_timeFlag = _actionInfos.bargeHugeTime;
					if (_isForward) {
						ChangeState(MRRunnerState.RS_BargeRight_Huge);
						controller.Hurt(MRRunnerState.RS_HurtFromLeft_Huge, Runner);
					} else {
						ChangeState(MRRunnerState.RS_BargeLeft_Huge);
						controller.Hurt(MRRunnerState.RS_HurtFromRight_Huge, Runner);
					}
					break;
			}
			// Runs after whichever tier was used, so power is only spent once the victim's Hurt
			// call has been made.
			_powerController.SetPowerValue(true);
		} else {
			// Runners without a power controller always barge at middle strength.
			_timeFlag = _actionInfos.bargeMiddleTime;
			if (_isForward) {
				ChangeState(MRRunnerState.RS_BargeRight_Middle);
				controller.Hurt(MRRunnerState.RS_HurtFromLeft_Middle, Runner);
			} else {
				ChangeState(MRRunnerState.RS_BargeLeft_Middle);
				controller.Hurt(MRRunnerState.RS_HurtFromRight_Middle, Runner);
			}
		}
	}

	/// <summary>
	/// Determines whether this instance can barge the specified direction.
	/// </summary>
	/// <returns>The runner controller that would be barged; otherwise, <c>null</c>.</returns>
	/// <param name="line">Line.</param>
	/// <param name="direction">Direction.</param>
	public MRRunnerController CanBarge (MRTrackLine line, MRTrackDirection direction) {
		if (line == null) {
			return null;
		}
		MRRunnerController controller = null;
		MRRunnerController[] controllers = _scene.GetRunnerControllers(line);
		// Bounds is a struct, so this is a copy; moving its center leaves the runner's own
		// hitBounds unchanged.
		Bounds bounds = _runner.hitBounds;
		// For TD_NONE or TD_RIGHT the box is moved by the offset from the runner to its move
		// target one track width away. Any other direction keeps the box at the runner.
		if (direction == MRTrackDirection.TD_NONE || direction == MRTrackDirection.TD_RIGHT) {
			bool left = direction == MRTrackDirection.TD_LEFT;
			Vector3 targetPosition = _runner.GetMovePosition(left, _scene.TrackWidth);
			bounds.center = targetPosition - _runner.transform.position;
		}
		// Runners that are already hurt are skipped, and the first overlap wins, so list order
		// from GetRunnerControllers breaks ties.
		foreach (MRRunnerController item in controllers) {
			if (!item.IsHurted) {
				if (MRHelper.IntersectsOBB(bounds, _runner.transform, item.Runner.transform, item.Runner.bodyBounds)) {
					controller = item;
					break;
				}
			}
		}
		return controller;
	}
    public MRObstacleController CanBargeObstacle(int trackId, MRTrackDirection direction) {
        // Scans the obstacles registered under trackId, not a track line, and returns the first
        // working obstacle whose speed-affector box overlaps the shifted hit box.
        List<MRObstacleController> controllers = _scene.GetObstaclesById(trackId);
        float distance = _scene.TrackWidth;
        Bounds bounds = _runner.hitBounds;
        if(direction == MRTrackDirection.TD_NONE || direction == MRTrackDirection.TD_RIGHT)
        {
            bool left = direction == MRTrackDirection.TD_LEFT;
            Vector3 targetPosition = _runner.GetMovePosition(left, distance);
            bounds.center = targetPosition - _runner.transform.position;
        }
        foreach (var item in controllers)
        {
            if (item._isWork && MRHelper.IntersectsOBB(bounds, _runner.transform, item.transform, item.SpeedAffector.SpeedAffectorBounds))
            {
                return item;
            }
        }
        return null;
    }
    /// <summary>
    /// Determines whether this instance can barge the specified direction.
    /// </summary>
    /// <returns>The NPC controller that would be barged; otherwise, <c>null</c>.</returns>
    /// <param name="line">Line.</param>
    /// <param name="direction">Direction.</param>
    public MRNPCControllerBase CanBargeNPC (MRTrackLine line, MRTrackDirection direction) {
		if (line == null) {
			return null;
		}
		MRNPCControllerBase controller = null;
		MRNPCControllerBase[] controllers = _scene.GetNPCControllers(line);
		Bounds bounds = _runner.hitBounds;
        float distance = _scene.TrackWidth;
        // A long punch is active only when _longPunch is positive and _isLongPunch is set. It
        // doubles the reach; for example, a track width of 3 becomes 6.
        if (_longPunch > 0 && _isLongPunch)
        {
            distance = distance * 2;
        }
        if (direction == MRTrackDirection.TD_NONE || direction == MRTrackDirection.TD_RIGHT) {
			bool left = direction == MRTrackDirection.TD_LEFT;
            Vector3 targetPosition = _runner.GetMovePosition(left, distance);
			bounds.center = targetPosition - _runner.transform.position;
		}
        else if(direction == MRTrackDirection.TD_BACK || direction == MRTrackDirection.TD_FRONT)
        {
            bounds.center =  Vector3.zero ;
        }
		foreach (MRNPCControllerBase item in controllers) {

            // Inactive NPC objects are skipped before any overlap test.
            if (!item.Runner.gameObject.activeSelf)
            {
                continue;
            }
            // The NPC must not be hurt already and must accept attacks through CheckAttack.
            if (!item.IsHurted && item.CheckAttack()) {
				if (MRHelper.IntersectsOBB(bounds, _runner.transform, item.Runner.transform, item.Runner.bodyBounds)) {
					controller = item;
                    // Cross, flying fish, wood barrel and spike ball NPCs cannot be barged.
                    // Overlapping one makes the whole query return null, even if another NPC would
                    // have matched later.
                    if (controller.type == StageObjectType.NPC_Cross || controller.type == StageObjectType.Npc_Fly_Fish || controller.type == StageObjectType.Npc_Wood_Barrel || controller.type == StageObjectType.Npc_Ball_Spike) { 
                        return null;
                    }

                    break;
				} else {
					// NPCs that span extra tracks are also tested against their extra center
					// transform. This branch does not break, so a later overlapping NPC replaces
					// an earlier extra-track match.
					if (item.IsExtraTrack && item.ExtraTrackID != null) {
                        if (MRHelper.IntersectsOBB(bounds, _runner.transform, item.ExtraCenterPosition.transform, item.Runner.bodyBounds) )
                        {
                            controller = item;
                        }
                        if (controller != null && (controller.type == StageObjectType.NPC_Cross || controller.type == StageObjectType.Npc_Fly_Fish || controller.type == StageObjectType.Npc_Wood_Barrel || controller.type == StageObjectType.Npc_Ball_Spike)) { 
                            return null;
                        }
                    }
                }
			}
		}
		// Clears the one-shot long punch flag once the scan finishes without an early return.
		_isLongPunch = false;
		return controller;
	}
	/// <summary>
	/// Determines whether this instance can pick up in the specified direction.
	/// </summary>
	/// <returns>The pickup that would be collected; otherwise, <c>null</c>.</returns>
	/// <param name="line">Line.</param>
	/// <param name="direction">Direction.</param>
	public MRPickup CanPickup (MRTrackLine line, MRTrackDirection direction) {
		if (line == null) {
			return null;
		}
		MRPickup controller = null;
		Bounds bounds = _runner.hitBounds;
		if (direction == MRTrackDirection.TD_NONE || direction == MRTrackDirection.TD_RIGHT) {
			bool left = direction == MRTrackDirection.TD_LEFT;
			Vector3 targetPosition = _runner.GetMovePosition(left, _scene.TrackWidth);
			bounds.center = targetPosition - _runner.transform.position;
		}
		// Only four pickup types are considered: fill stamina, add stamina, time limit and random
		// skill. Disabled pickups are ignored even when they overlap.
		foreach (MRPickup item in _scene.Pickups) {
			if (item.pickupType == StageObjectType.PICKUP_FillStamina_01 || item.pickupType == StageObjectType.PICKUP_AddStamina_01 || item.pickupType == StageObjectType.PICKUP_TimeLimit_01 || item.pickupType == StageObjectType.RandomSkill) {
				if (MRHelper.IntersectsOBB(bounds, _runner.transform, item.transform, item.PickupBounds) && item.enabled) {
					controller = item;
					 break;
				}
			}
		}
		return controller;
	}
	/// <summary>
	/// Determines whether this instance can attack an NPC in the specified direction.
	/// </summary>
	/// <returns>The NPC controller that would be attacked; otherwise, <c>null</c>.</returns>
	/// <param name="line">Line.</param>
	/// <param name="direction">Direction.</param>
	public MRNPCControllerBase CanAttackFrontNPC (MRTrackLine line, MRTrackDirection direction) {
		if (line == null) {
			return null;
		}
		MRNPCControllerBase controller = null;
		MRNPCControllerBase[] controllers = _scene.GetNPCControllers(line);
		Bounds bounds = _runner.hitBounds;
        // Attack reach is the track width minus half a unit. For example, a width of 3 gives 2.5,
        // or 5 with a long punch.
        var attackDistance = _scene.TrackWidth - 0.5f;
        if (_longPunch > 0 && _isLongPunch)
        {
            attackDistance = attackDistance * 2 ;
        }
        // Only front and back directions move the box, to the point GetBackPosition gives for the
        // reach. Sideways directions test the unshifted hit box.
        if (direction == MRTrackDirection.TD_BACK || direction == MRTrackDirection.TD_FRONT)
        {
            Vector3 targetPosition = _runner.GetBackPosition(attackDistance);
            bounds.center = targetPosition - _runner.transform.position;
        }
        foreach (MRNPCControllerBase item in controllers) {
            // Dead NPCs are skipped outright, and hurt ones are skipped by the check below.
            if(item.IsDead)
            {
                continue;
            }
            if (!item.IsHurted)
            {
                if (MRHelper.IntersectsOBB(bounds, _runner.transform, item.Runner.transform, item.Runner.bodyBounds))
                {
                    controller = item;
                    if (controller.type == StageObjectType.NPC_Cross || controller.type == StageObjectType.Npc_Fly_Fish || controller.type == StageObjectType.Npc_Wood_Barrel || controller.type == StageObjectType.Npc_Ball_Spike )
                    {
                        return null;
                    }

                    break;
                }
            }
		}
		_isLongPunch = false;
		return controller;
	}

    private void OnDrawGizmos()
    {
    }

    /// <summary>
    /// 巨人技能
    /// </summary>
    /// <param name="giant"></param>
    public void GiantSkill(bool giant, int trackRange = 1, float giantScale = 2f) {
        // Stores the giant flag and the track range that BladeStormCheck reads to decide how many
        // tracks to each side it reaches.
        _isGiant = giant;
        _trackAttackRange = trackRange;
        Runner.GiantRunner(giant);

        // The animator object's local scale tweens linearly over one second, to giantScale times
        // one (for example, doubled at the default of 2) or back to unit scale. The state change
        // happens at once, while the tween is still running.
        if (giant)
        {
            iTween.ScaleTo(RunnerAnimator.gameObject, iTween.Hash("easeType", iTween.EaseType.linear,
                                                          "time", 1f,
                                                          "scale", giantScale * Vector3.one,
                                                          "islocal", true,
                                                          "onCompleteTarget", gameObject
                                                          ));
            ChangeState(MRRunnerState.RS_Giant);
        }
        else
        {
            iTween.ScaleTo(RunnerAnimator.gameObject, iTween.Hash("easeType", iTween.EaseType.linear,
                                                          "time", 1f,
                                                          "scale", Vector3.one,
                                                          "islocal", true,
                                                          "onCompleteTarget", gameObject
                                                          ));
            ChangeState(MRRunnerState.RS_Running);
        }
    }

    /// <summary>
    /// 狂飆技能:　同軌道 或 兩格有障礙物 或 NPC，會自動去撞、走開
    /// </summary>
    void BladeStormCheck()
    {
       
        // && binds tighter than ||, so an NPC is hit when it is within 5.5 units along the track
        // and is either on or attackable from the runner's track, or within _trackAttackRange
        // tracks. For example, with a range of 1, a runner on track 2 and an NPC on track 3 that
        // is 4 units ahead, the NPC is barged to the right.
        foreach (var item in _scene.GetNPCControllers()) {
            // Only running NPCs that are neither hurt nor invincible are eligible.
            if (item.IsRunning && !item.IsHurted && !item.IsInvincible ){

                if ((item.trackId == _runner.TrackLine.trackId || item.CheckAttackTrack(_runner.TrackLine.trackId))
                    && Mathf.Abs(item.Runner.MoveUtility.moveLength - _runner.MoveUtility.moveLength) <= 5.5f ||
                    (Mathf.Abs(item.trackId - _runner.TrackLine.trackId) <= _trackAttackRange && Mathf.Abs(item.Runner.MoveUtility.moveLength - _runner.MoveUtility.moveLength) <= 5.5f))
                {
                    MRTrackDirection direction = MRTrackDirection.TD_LEFT;

                    // NPCs on a higher track id are barged to the right; those on the same or a
                    // lower id are barged to the left.
                    if (item.trackId > _runner.TrackLine.trackId) 
                    {
                        direction = MRTrackDirection.TD_RIGHT;
                    }
                    SilentBargeNPC(item, direction);
                }
                else if (item.IsExtraTrack && item.ExtraTrackID != null)
                {
                    if (Mathf.Abs(item.Runner.MoveUtility.moveLength - _runner.MoveUtility.moveLength) <= 5.5f)
                    {
                        for (int i = 0; i < item.ExtraTrackID.Length; i++)
                        {
                            if (Mathf.Abs(item.ExtraTrackID[i] - _runner.TrackLine.trackId) <= _trackAttackRange)
                            {
                                MRTrackDirection direction = MRTrackDirection.TD_LEFT;
                                if (item.ExtraTrackID[i] > _runner.TrackLine.trackId)
                                {
                                    direction = MRTrackDirection.TD_RIGHT;
                                }
                                SilentBargeNPC(item, direction);
                            }
                        }
                    }
                }
            }
        }

        // Working obstacles on the same track, or any obstacle within _trackAttackRange tracks,
        // are smashed when within 5 world units by straight-line distance. No barge state is
        // entered; only the obstacle's collision reactions play.
        foreach (var item in MRScene.Instance.GetObstacles()) {
            if (item._isWork && item.TrackId == _runner.TrackLine.trackId && Vector3.Distance(item.transform.position, _runner.transform.position) <= 5f ||
                (Mathf.Abs(item.TrackId - _runner.TrackLine.trackId) <= _trackAttackRange && Vector3.Distance(item.transform.position, _runner.transform.position) <= 5f)) 
            {
                item.CollisionCameraAnimation();
                item.CollisionThrowReward();
                item.CollisionAnimation();
            }
        }
    }

    /// <summary>
    /// 屌打技能  : 同軌道 或 兩軌道有NPC會自動衝去撞
    /// </summary>
    /// <param name="strength"></param>
    public void SetFullStrengthCheck(bool strength, int range = 1) {
        // Stores the flag and the track range that FullStrengthCheck reads.
        _fullStrength = strength;
        _punchAttackRange = range;
    }

    void FullStrengthCheck()
    {
        // Acts only while plain running. At most one target is barged per call, because every hit
        // returns at once.
        if (_state == MRRunnerState.RS_Running) {
            foreach (var item in _scene.GetNPCControllers())
            {
                // The target must be on a different track within _punchAttackRange and within 4
                // units along the track. NPCs on the runner's own track are never chosen here.
                if (item.IsRunning && !item.IsHurted && Mathf.Abs(item.trackId - _runner.TrackLine.trackId) <= _punchAttackRange &&
                    item.trackId != _runner.TrackLine.trackId && Mathf.Abs(item.Runner.MoveUtility.moveLength - _runner.MoveUtility.moveLength) <= 4f)
                {
                    
                    // The side is picked by comparing track ids: a higher id uses BargeToRightNPC,
                    // otherwise BargeToLeftNPC.
                    MRTrackDirection direction = MRTrackDirection.TD_LEFT;
                    if (item.trackId > _runner.TrackLine.trackId) { 
                        direction = MRTrackDirection.TD_RIGHT; 
                        BargeToRightNPC(item);  
                        return; 
                    }
                    BargeToLeftNPC(item);
                    return;  
                }
                // For multi-track NPCs, reaching any extra track is enough, but the barge side
                // still comes from the NPC's main trackId.
                if (item.IsExtraTrack && item.ExtraTrackID != null && item.IsRunning && !item.IsHurted && Mathf.Abs(item.Runner.MoveUtility.moveLength - _runner.MoveUtility.moveLength) <= 4f)
                {
                    for (int i = 0; i < item.ExtraTrackID.Length; i++)
                    {
                        if (Mathf.Abs(item.ExtraTrackID[i] - _runner.TrackLine.trackId) <= _punchAttackRange)
                        {
                            MRTrackDirection direction = MRTrackDirection.TD_LEFT;
                            if (item.trackId > _runner.TrackLine.trackId)
                            {
                                direction = MRTrackDirection.TD_RIGHT;
                                BargeToRightNPC(item);
                                return;
                            }
                            BargeToLeftNPC(item);
                            return;
                        }
                    } 
                }
            }

            // Obstacles are tried only when no NPC matched. They use the same side rule, with a 5
            // unit world distance.
            foreach (var item in MRScene.Instance.GetObstacles())
            {
                if (item._isWork && Mathf.Abs(item.TrackId - _runner.TrackLine.trackId) <= _punchAttackRange &&
                    item.TrackId != _runner.TrackLine.trackId && Vector3.Distance(item.transform.position, _runner.transform.position) <= 5f)
                {
                    MRTrackDirection direction = MRTrackDirection.TD_LEFT;
                    if (item.TrackId > _runner.TrackLine.trackId)
                    {
                        direction = MRTrackDirection.TD_RIGHT;
                        BargeToRightObstacle(item);
                        return;
                    }
                    BargeToLeftObstacle(item);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// 翻身跳躍技能 : 前方１格有障礙物會自動跳躍
    /// </summary>
    private void AutoSmashCheck() {
        // Shares _punchAttackRange with FullStrengthCheck, and clears _autoSmash after one
        // obstacle barge so the skill fires once.
        if (_state == MRRunnerState.RS_Running ) {
            foreach (var item in MRScene.Instance.GetObstacles())
			{
				if (item._isWork && Mathf.Abs(item.TrackId - _runner.TrackLine.trackId) <= _punchAttackRange &&
                    item.TrackId != _runner.TrackLine.trackId && Vector3.Distance(item.transform.position, _runner.transform.position) <= 5f)
				{
                    MRTrackDirection direction = MRTrackDirection.TD_LEFT;
                    if (item.TrackId > _runner.TrackLine.trackId)
                    {
                        direction = MRTrackDirection.TD_RIGHT;
                        BargeToRightObstacle(item);
                        _autoSmash = false;
                        return;
                    }
                    BargeToLeftObstacle(item);
                    _autoSmash = false;
                    return;
				}
			}
        }
    }

    /// <summary>
    /// 跳躍技能 : 前方有跳躍道具
    /// </summary>
    private void AutoJumpCheck()
    {
        // Only the main runner auto-jumps. It checks the layer-0 animator state by name, so a
        // runner whose logic state is running but whose animation is mid-transition will not jump.
        if (isMainRunner) {
            if (_animators[0].GetCurrentAnimatorStateInfo(0).IsName("RS_Running"))
            {
                foreach (var item in MRScene.Instance.GetHurdles())
                {
                    // A working hurdle on the same track within 4 world units triggers one jump.
                    // _autoJump is cleared and _isAutoJump marks the jump as skill-driven.
                    if (item._iswork && item.TrackId == _runner.TrackLine.trackId && Vector3.Distance(item.transform.position, _runner.transform.position) <= 4f)
                    {
                        ChangeState(MRRunnerState.RS_Jump);
                        _autoJump = false;
                        _isAutoJump = true;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 埋手削鑽石+x技能
    /// </summary>
    /// <param name="isExtra"></param>
    public void SetExtraCoinsAttackCheck(bool isExtra = false)
    {
        _coinAttack = isExtra;
    }
    #endregion

	private void AttackChangedEventHandler(object sender, MRRunnerStateChangedEventArgs evt) {
		if (evt.controller.isMainRunner) {
			// Depends on enum order: every state from RS_BargeLeft_Normal through
			// RS_HugePunchMinusLeft counts as an attack and plays at _levelSpeedRate. Leaving that
			// range resets the speed to 1 only when it differs.
			if (evt.currentState >= MRRunnerState.RS_BargeLeft_Normal && evt.currentState <= MRRunnerState.RS_HugePunchMinusLeft) {
				SetLevelSpeed(_levelSpeedRate);
			} else if (_animators[0].speed != 1f) {
				SetLevelSpeed(1f);
			}
		}
	}

	public void SetLevelSpeed (float speedRate = 1f) {
		// Only the first animator's speed is changed; other entries in _animators are left alone.
		_animators[0].speed = 1f * speedRate;
	}

	#region Runner Hurt

	/// <summary>
	///  Runner 被打 參數  
	///  
	///  View MRRunner_Skill.xlsx 
	/// 
	///  _hurtFrom : NPC
	/// 
	/// </summary>
	public MRRunner HurtFrom {
		get {
			return _hurtFrom;
		}
	}		

	/// <summary>
	/// The runner this controller last barged, set at the start of BargeToRight.
	/// </summary>
	public MRRunnerController HurtingController {
		get {
			return _hurtingController;
		}
	}	

	/// <summary>
	/// Hurt 被撞到
	/// </summary>
	/// <param name="hurtLevel">Hurt level.</param>
	/// <param name="hurtFrom">Hurt from.</param>
	/// <param name="lazyHurt">If set to <c>true</c> lazy hurt.</param>
	public void Hurt (MRRunnerState hurtLevel, MRRunner hurtFrom, bool lazyHurt = true, bool throwCoin = false, int hurtvalue = 0) {
        // While hurt and not in recovery, further hits are ignored entirely.
        if (_hurted && !_isRecover) {
            return;
        }
		// Damage is kept negative so HurtedEffectEventHandler can add it to HP. In Special mode
		// the NPC's attack is scaled by StrengthIncrement.
		_hurtHugeValue = 0;
        float strengthRate = 1.0f;
        int subscore = 0;
        if (_scene.CurrentLevel.Mode == MRMode.Special)
        {
            strengthRate = _scene.SpecialData.NpcData.StrengthIncrement;
        }
      
        // Only attackers carrying an NPC controller with matching NpcInfo set damage, score loss
        // and time loss. For example, Attack 30 with a rate of 1.5 gives -45.
        if (hurtFrom != null) {
            MRNPCControllerBase ctl = hurtFrom.gameObject.GetComponent<MRNPCControllerBase>();

            if (ctl != null)
            {
                NpcInfo info = NpcInfoMgr.GetInstance().GetNpcInfo((int)ctl.type, ctl._npcLevel);
                if (info != null)
                {
                    _hurtHugeValue = -(int)(info.Attack * strengthRate);
                    subscore = StageObjectInfoMgr.GetInstance().GetInfoByType(ctl.type).SubScore;
                    _hurtHugeTimeValue = info.ReduceTime;
                }
            }     
		}
        
        // The tutorial cutscene always takes half of _maxHP. Other modes subtract the scaled extra
        // hurtvalue, so 10 at a rate of 1.5 turns -45 into -60.
        if (_scene.CurrentLevel.Mode == MRMode.TutorialCutscene )
        {
            _hurtHugeValue =  - _maxHP/2;
        }
        else
        {
            _hurtHugeValue -= (int)(hurtvalue * strengthRate);
        }
        // Vacuumed and relay-baton runners return here, after _hurtHugeValue has already been
        // recomputed.
        if (runnervacuumed && State == MRRunnerState.RS_Vacuumed)
        {
            return;
        }
        if (_isRelayBaton)
        {
            return;
        }
        // _isHitDefence counts shield charges. A positive count blocks the hit, uses one charge
        // and deals the attacking NPC's full HP back to it if that NPC is alive, running and not
        // invincible. A count of 0 drops to -1, which turns the check off. For example, 2 lets two
        // hits be blocked and the third goes through.
        if (_isHitDefence >= 0)
        {
            if (_isHitDefence > 0)
            {
                _isDefence = true;
                _isHitDefence--;
                if (hurtFrom != null)
                {
                    if (hurtFrom.GetNpcController() != null && !hurtFrom.GetNpcController().IsDead && !hurtFrom.GetNpcController().IsInvincible && hurtFrom.GetNpcController().IsRunning)
                    {
                        hurtFrom.GetNpcController().Hurt(0, true, hurtFrom.GetNpcController().HP, true, 1);
                    }
                }

                return;
            }
            else
            {
                _isHitDefence--;
            }
        }

        // A successful passive roll still plays the normal hurt state, but sets
        // _isTalentHitDefence so HurtedEffectEventHandler skips the HP loss for it.
        if (CheckRunnerPassiveSkillRate(_hitDefenceRate))
        {
            ChangeState( MRRunnerState.RS_HurtFromRight_Normal );
            _counter.MonsterHurtEffect(0);
            _isTalentHitDefence = true;
            return;
        }

        _isTalentHitDefence = false;

        // Lazy hits are delayed. RS_Count means nothing is queued, so only the first lazy hit is
        // stored, with its wind-up time from the matching hurt tier. Later lazy hits are dropped
        // until CheckHurt replays it.
        if (lazyHurt)
        {
			if (_hurtLevel == MRRunnerState.RS_Count) {
				_hurtLevel = hurtLevel;
				switch (hurtLevel) {
					case MRRunnerState.RS_HurtFromLeft_Normal:
					case MRRunnerState.RS_HurtFromRight_Normal:
						_hurtPreTimeLeft = _actionInfos.lightHurtInfo.preActionTime;
						break;
					case MRRunnerState.RS_HurtFromLeft_Middle:
					case MRRunnerState.RS_HurtFromRight_Middle:
						_hurtPreTimeLeft = _actionInfos.mediumHurtInfo.preActionTime;
						break;
					case MRRunnerState.RS_HurtFromLeft_Big:
					case MRRunnerState.RS_HurtFromRight_Big:
						_hurtPreTimeLeft = _actionInfos.bigHurtInfo.preActionTime;
						break;
					case MRRunnerState.RS_HurtFromLeft_Huge:
					case MRRunnerState.RS_HurtFromRight_Huge:
						_hurtPreTimeLeft = _actionInfos.hugeHurtInfo.preActionTime;
						break;
				}
				_hurtFrom = hurtFrom;
			}		
		} else {
			// An immediate hit stops the runner and restores normal top speed and acceleration
			// before the hurt state starts.
			_runner.Speed = 0f;
			_runner.MaxSpeed = _normalSpeed;
			_runner.Acceleration = _normalAcc;

            //runner 搶金幣
            int qiangbi = 0;

			// Sets the hurt length and the gold, qiangbi, taken by the attacker: 5, 10 and 15 for
			// normal, middle and big, and 20 for a huge hit from the right. A huge hit from the
			// left gives 0.
			switch (hurtLevel) {
				case MRRunnerState.RS_HurtFromLeft_Normal:
				case MRRunnerState.RS_HurtFromRight_Normal:
					_timeFlag = _actionInfos.lightHurtInfo.lastTime;
					qiangbi = 5;
					break;
				case MRRunnerState.RS_HurtFromLeft_Middle:
				case MRRunnerState.RS_HurtFromRight_Middle:
					_timeFlag = _actionInfos.mediumHurtInfo.lastTime;
					qiangbi = 10;
					break;
				case MRRunnerState.RS_HurtFromLeft_Big:
				case MRRunnerState.RS_HurtFromRight_Big:
					_timeFlag = _actionInfos.bigHurtInfo.lastTime;
					qiangbi = 15;
					break;
				case MRRunnerState.RS_HurtFromLeft_Huge:
					_timeFlag = _actionInfos.hugeHurtInfo.lastTime;
					qiangbi = 0;
					break;
				case MRRunnerState.RS_HurtFromRight_Huge:
					_timeFlag = _actionInfos.hugeHurtInfo.lastTime;
					qiangbi = 20;
					break;
			}
			_hurtFrom = hurtFrom;

			// Gold is added through this controller's _counter only when the main runner landed
			// the hit.
			if (_hurtFrom != null && _hurtFrom == _scene.GetMainRunnerController().Runner && qiangbi > 0)
            {
                _counter.AddGold(transform.position, qiangbi);
            }
            CheckTalentAnimaitorSpeed(MRRunnerState.RS_HurtFromLeft_Huge);
            ChangeState(hurtLevel);
			// Clears the queue so the next lazy hit can be stored, and marks the runner hurt,
			// which blocks new hits until recovery.
			_hurtLevel = MRRunnerState.RS_Count;
			_hurted = true;
            _hurtedTime++;

            if (_powerController != null)
            {
                // Dropping coins also lowers power. The main runner loses SubScore, clamped at 0.
                // Other runners throw coins: 1 below a combo of 2, otherwise comboExtraReward,
                // capped at the gold they hold. For example, gold 3 with a reward of 5 throws 3
                // coins and removes 3 gold.
                if( throwCoin )
                {
                    _powerController.SetPowerValue(false);
                    if (isMainRunner)
                    {
                        _counter.CalculateScore(-subscore);
                        _counter.Score = _counter.Score >0 ?_counter.Score: 0;
                    }
                    else
                    {
                        var startValue = MRScene.Instance.Counter.CurrentCombo < 2 ? 1 : MRScene.Instance.Counter.comboExtraReward;
                        if (_counter.Gold - startValue < 0)
                        {
                            startValue = _counter.Gold;
                        }
                        StartCoroutine(GeneratePickupChaser(startValue));
                        _counter.CalculateGold(-startValue);
                        _counter.CalculateScore(-subscore);

                    }
                    
                }
            }

            MRAudioManager.Instance.playSound(SoundType.Sound_Level_Hurt, _scene.MainCamera.gameObject);
        }
        // The recovery timer restarts on every path that reaches here, including a hit that was
        // only queued.
        _recoverTime = RECOVERTIME;
	}

    public void RunnerVacuumed()
    {
        // Zeroes speed and sets runnervacuumed; while the state stays RS_Vacuumed, Hurt ignores
        // hits. RunnerRecover clears the flag and resumes running.
        ChangeState(MRRunnerState.RS_Vacuumed);
        _runner.Speed = 0f;
        _runner.MaxSpeed = _normalSpeed;
        _runner.Acceleration = _normalAcc;
        runnervacuumed = true;

    }

    public void RunnerRecover()
    {
        runnervacuumed = false;
        ChangeState(MRRunnerState.RS_Running);
    }

    IEnumerator GeneratePickupChaser(int amount) {
        // Throws one coin chaser every 0.1 seconds, so an amount of 5 takes about half a second.
        // An amount of 0 throws nothing.
        for (int i = 0; i < amount; i++) {
            MRPickupChaser chaser = MRPickupChaser.GeneratePrefab(transform, StageObjectType.PICKUP_Coin_Chaser);
            chaser.Throw(_runner);
            yield return new WaitForSeconds(0.1f );
        }
    }

    IEnumerator GenerateJackpot(int coins, float duration, MRTrackLine track) {
        // Spreads the coins evenly over the duration; for example, 20 coins over 2 seconds gives
        // one every 0.1 seconds.
        float delay = duration / (float) coins;
        int count = 0;
        for (int i = 0; i < coins; i++) {
            MRPickupChaser chaser = MRPickupChaser.GeneratePrefab(transform, StageObjectType.PICKUP_Coin_Chaser);
            chaser.Throw(_runner, track);
            count++;
            float r = UnityEngine.Random.Range(0f, 1f);
            // The chance of switching track grows with the coins thrown since the last switch. At
            // a count of 1 or 2 the right side is not positive, so no switch happens. At 3, r must
            // be below about 0.316, and at 4 below about 0.447. After a switch the count restarts.
            if (r * r < 0.1f * (count-2)) {
                count = 0;
                MRTrackLine right = _scene.GetRightLine(track);
                MRTrackLine left = _scene.GetLeftLine(track);
                bool chooseleft = UnityEngine.Random.Range(0f, 1f) < 0.5;
                // Left is chosen on a coin flip when it exists. Otherwise the right line is used
                // when it exists, and the track stays the same when neither does.
                if (chooseleft && left != null) {
                    track = left;
                }
                else if (right != null) {
                    track = right;
                }
            }
            yield return new WaitForSeconds(delay);
        }
    }

	private void CheckHurt () {
		// Counts down the queued hit's wind-up by the frame time. It then replays it as an
		// immediate Hurt, which uses the default throwCoin and hurtvalue and recomputes damage
		// from the stored attacker.
		if (_hurtLevel != MRRunnerState.RS_Count) {
			_hurtPreTimeLeft -= UnityEngine.Time.deltaTime;
            if (_hurtPreTimeLeft <= 0f ) {
                Hurt(_hurtLevel, _hurtFrom, false);
			}
		}
	}

	private void HurtedEffectEventHandler(object sender, MRRunnerStateChangedEventArgs evt) {
		// Only the main runner loses HP here, and only the huge-from-left and normal-from-right
		// states change it; other hurt states change no HP.
		if (evt.controller.isMainRunner) {
            if (_scene.CurrentLevel.Mode == MRMode.TutorialCutscene)
            {
                // In the tutorial cutscene, _tutorialHurt lets exactly one hit take effect. The
                // method always returns afterwards, so the death check below never runs in that
                // mode.
                if (_tutorialHurt)
                {
                    if (evt.currentState == MRRunnerState.RS_HurtFromLeft_Huge)
                    {
                        _tutorialHurt = false;
                       
                        if (HP > 0)
                        {
                            
                            // oldhp is what the runner is shown losing if the undead passive saves
                            // it. For example, HP 30 hit for -45 becomes 1 and reports 29.
                            int oldhp = HP -1;
                            HP += _hurtHugeValue;
                            
                            if (HP <= 0)
                            {
                                if (CheckRunnerPassiveSkillRate(_unDeadRate))
                                {
                                    HP = 1;
                                    _counter.MonsterHurtEffect(oldhp);
                                    return;
                                }
                                else
                                {
                                    HP = 0;
                                }
                            }
                        }
                        _counter.MonsterHurtEffect(_hurtHugeValue);
                    }
                    else if (evt.currentState == MRRunnerState.RS_HurtFromRight_Normal)
                    {
                        _tutorialHurt = false;
                        // A hit blocked by the hit-defence talent consumes the flag and takes no
                        // HP.
                        if (_isTalentHitDefence)
                        {
                            _isTalentHitDefence = false;
                            return;
                        }
                        if (HP > 0)
                        {
                            int oldhp = HP - 1;
                            HP += HURTNORMALVALUE;
                            if (HP <= 0)
                            {
                                if (CheckRunnerPassiveSkillRate(_unDeadRate))
                                {
                                    HP = 1;
                                    _counter.MonsterHurtEffect(oldhp );
                                    return;
                                }
                                else
                                {
                                    HP = 0;
                                }
                            }
                        }
                        _counter.MonsterHurtEffect(HURTNORMALVALUE);
                    }
                }

                return;
            }
            // Time Attack costs remaining time instead of HP and never reaches the death check.
            if (_scene.CurrentLevel.Mode == MRMode.TimeAttack)
            {
                if (evt.currentState == MRRunnerState.RS_HurtFromLeft_Huge)
                {
                    _scene.Counter.addLeftTimeAttack(-_hurtHugeTimeValue);
                }
                else if(evt.currentState == MRRunnerState.RS_HurtFromRight_Normal)
                {
                    _scene.Counter.addLeftTimeAttack(-_hurtNormalTimeValue);
                }
                

                return;
            }   

			if (evt.currentState == MRRunnerState.RS_HurtFromLeft_Huge) {
				if (HP > 0) {
                    int oldhp = HP - 1;
					HP += _hurtHugeValue;
					if (HP <= 0) {
                        if (CheckRunnerPassiveSkillRate(_unDeadRate))
                        {
                            HP = 1;
                            _counter.MonsterHurtEffect(oldhp );
                            return;
                        }
                        else
                        {
                            HP = 0;
                        }
					}
				}
                _counter.MonsterHurtEffect(_hurtHugeValue);
            } else if (evt.currentState == MRRunnerState.RS_HurtFromRight_Normal) {
                if (_isTalentHitDefence)
                {
                    _isTalentHitDefence = false;
                    return;
                }
				if (HP > 0) {
					int oldhp = HP - 1;
                    HP += HURTNORMALVALUE;
					if (HP <= 0) {
                        if (CheckRunnerPassiveSkillRate(_unDeadRate))
                        {
                            HP = 1;
                            _counter.MonsterHurtEffect(oldhp );
                            return;
                        }
                        else
                        {
                            HP = 0;
                        }
					}
				}
                _counter.MonsterHurtEffect(HURTNORMALVALUE);
            }
			// At 0 HP the runner is marked dead, and the race ends unless relay-baton monsters are
			// available and this runner needs a relay baton.
			if (HP <= 0) {
				_isDead = true;

                if (!Singleton<MRData>.Instance.UserProfile.CharacterProfile.CheckRelayBatonMonsters() || !_needRelayBaton)
                {
                    _scene.EndRaceNow();
                }
				
			}
		}
	}
    #endregion

}
