/*
 * Runs the runner's state machine and its lane and sky-mode movement. ChangeState is the central
 * transition: it resets fields for the state being left, sets animator bools named after the enum
 * values, crossfades where needed, and then raises lm with the old and new state. The handlers
 * here with matching signatures react to those events for the main runner. UpdateExtraControl
 * consumes the buffered _inputState and turns it into attacks or lane moves. The barge methods
 * choose a strength tier, set _timeFlag to that tier's duration, switch to a Barge state on the
 * side mirrored by _isForward, and damage the NPC, runner or obstacle that was struck.
 */
using System;
using UnityEngine;

public partial class MRRunnerController : MonoBehaviour, IComparable, ISkillUser
{
	/// <summary>
	/// Resets fields owned by the state being left. Hurt states clear the attack direction and hurt
	/// timer. The run, dash, charge and giant family restore MaxSpeed to _normalSpeed and MinSpeed
	/// to 0, and cancel any pending start effect. Any other state changes nothing.
	/// </summary>
	private void ClearControlFlags(MRRunnerState state)
	{
		switch (state)
		{
		case MRRunnerState.RS_Attack_HurtFromB:
		case MRRunnerState.RS_Attack_HurtFromF:
			_attackBF = false;
			_hurtStayTime = 0f;
			break;
		case MRRunnerState.RS_Stagger:
		case MRRunnerState.RS_StartDash1:
		case MRRunnerState.RS_StartDash2:
		case MRRunnerState.RS_StartDash3:
		case MRRunnerState.RS_Running:
		case MRRunnerState.RS_Tired:
		case MRRunnerState.RS_Charge:
		case MRRunnerState.RS_Giant:
			_runner.MaxSpeed = _normalSpeed;
			_runner.MinSpeed = 0f;
			_startAffect = false;
			_startAffectTime = 0f;
			break;
		}
	}

	public bool NeedExtraControlFlags()
	{
		// True only during the race while the runner is in an attack, a barge, a lane move or a
		// jump state; outside InRace it is always false.
		if (_scene.State == MRRaceState.InRace && (_state == MRRunnerState.RS_Attack_Behind || _state == MRRunnerState.RS_Attack_Front || _state == MRRunnerState.RS_BargeLeft_Big || _state == MRRunnerState.RS_BargeLeft_Huge || _state == MRRunnerState.RS_BargeLeft_Middle || _state == MRRunnerState.RS_BargeLeft_Normal || _state == MRRunnerState.RS_BargeRight_Big || _state == MRRunnerState.RS_BargeRight_Huge || _state == MRRunnerState.RS_BargeRight_Middle || _state == MRRunnerState.RS_BargeRight_Normal || _state == MRRunnerState.RS_MoveLeft || _state == MRRunnerState.RS_MoveRight || _state == MRRunnerState.RS_Jump || _state == MRRunnerState.RS_Jump_High || _state == MRRunnerState.RS_Jump_Even))
		{
			return true;
		}
		return false;
	}

	public bool CanExtraControlFlags()
	{
		// All three conditions must hold: the race is on, an input is buffered, and the runner is
		// in plain Running. _inputState is the same field UpdateExtraControl consumes.
		if (_scene.State == MRRaceState.InRace && _inputState != MRInputState.IS_Null && _state == MRRunnerState.RS_Running)
		{
			return true;
		}
		return false;
	}

	public void CheckOtherControlFlags(MRRunnerState state)
	{
		// Once the runner enters RS_BirdStay during the race, this flag makes ChangeState keep
		// _state as it is and turns CrossFadeState into a no-op, for as long as the flag stays
		// set.
		if (_scene.State == MRRaceState.InRace && state == MRRunnerState.RS_BirdStay)
		{
			_otherControlState = true;
		}
	}

	public bool IsFollowControlFlags(MRRunnerState state)
	{
		// True only while the current state is RS_BirdStay and the requested state is Running, a
		// lane move, Jump or Dash3; any other pairing gives false.
		if (_scene.State == MRRaceState.InRace && _state == MRRunnerState.RS_BirdStay && (state == MRRunnerState.RS_Running || state == MRRunnerState.RS_MoveLeft || state == MRRunnerState.RS_MoveRight || state == MRRunnerState.RS_Jump || state == MRRunnerState.RS_Dash3))
		{
			return true;
		}
		return false;
	}

	public void UpdateExtraControl()
	{
		// Every branch resets _inputState to IS_Null, so one buffered input triggers at most one
		// action. An IS_Front input arriving while _isAutoJump is set is dropped without an
		// attack.
		if (_inputState == MRInputState.IS_Back)
		{
			AttackBehind();
			_inputState = MRInputState.IS_Null;
		}
		else if (_inputState == MRInputState.IS_Front)
		{
			if (!_isAutoJump)
			{
				AttackFront();
			}
			_inputState = MRInputState.IS_Null;
		}
		else if (_inputState == MRInputState.IS_Left)
		{
			// When _isLookFromBack is set, the sides are swapped: IS_Left calls MoveRight and
			// IS_Right calls MoveLeft.
			if (_isLookFromBack)
			{
				MoveRight();
			}
			else
			{
				MoveLeft();
			}
			_inputState = MRInputState.IS_Null;
		}
		else if (_inputState == MRInputState.IS_Right)
		{
			if (_isLookFromBack)
			{
				MoveLeft();
			}
			else
			{
				MoveRight();
			}
			_inputState = MRInputState.IS_Null;
		}
	}

	public void ChangeState(MRRunnerState state)
	{
		// While vacuumed with runnervacuumed set, every request is ignored, and no lm event is
		// raised either.
		if (_state == MRRunnerState.RS_Vacuumed && runnervacuumed)
		{
			return;
		}
		if (_conflictFlag)
		{
			_conflictFlag = false;
		}
		// The previous state is kept so the event can report the transition after _state has been
		// overwritten.
		MRRunnerState state2 = _state;
		// A request for the current state, or any request while _otherControlState is set, skips
		// all animator work. The event below still fires in that case, with old and new state
		// equal.
		if (_state != state && !_otherControlState)
		{
			if (NeedClearControlFlags(_state))
			{
				ClearControlFlags(_state);
			}
			if (NeedClearAnimatorParameter(_state))
			{
				// Animator parameters are addressed by the enum's ToString, so each Animator must
				// declare bools whose names match the state names exactly.
				foreach (Animator animator in _animators)
				{
					animator.SetBool(_state.ToString(), false);
				}
			}
			if (NeedSetAnimatorParameter(state))
			{
				foreach (Animator animator2 in _animators)
				{
					animator2.SetBool(state.ToString(), true);
				}
			}
			if (NeedSetClearFlags(state))
			{
				// The array is indexed by the enum's integer value, so it must have at least as
				// many slots as the enum has states.
				_clearFlags[(int)state] = 2;
			}
			if (NeedChangeStateWithOutAnimation(state) && state == MRRunnerState.RS_Giant)
			{
				// Entering RS_Giant plays the Charge clip, not a clip named after Giant.
				RunnerAnimator.CrossFade(MRRunnerState.RS_Charge.ToString(), 0.1f);
			}
			if (NeedChangeStateWithOutTransition(state))
			{
				RunnerAnimator.CrossFade(state.ToString(), 0.1f);
			}
			// CheckOtherControlFlags looks at the incoming state, so it may turn on
			// _otherControlState in the same call that enters BirdStay. Later calls are then
			// blocked.
			CheckOtherControlFlags(state);
			_state = state;
		}
		if (lm != null)
		{
			// The new state in the event is _state, which equals the requested state only if the
			// guard above let the change through.
			MRRunnerStateChangedEventArgs e = new MRRunnerStateChangedEventArgs(this, state2, _state);
			lm(this, e);
		}
	}

	protected void CrossFadeState(MRRunnerState State, float duration = 0f, int layer = 0, float time = 0f)
	{
		// Does nothing while another controller owns the runner; see CheckOtherControlFlags.
		if (!_otherControlState)
		{
			RunnerAnimator.CrossFade(State.ToString(), duration, layer, time);
		}
	}

	private void StateTimeEventHandler(object sender, MRRunnerStateChangedEventArgs evt)
	{
		// ChangeState raises the event even when nothing changed, so the oldState check limits the
		// reset of _stateTime to a real entry into Running by the main runner.
		if (evt.controller.isMainRunner && evt.currentState == MRRunnerState.RS_Running && evt.currentState != evt.oldState)
		{
			_stateTime = _actionInfos.stateTime;
		}
	}

	private void StateHideAnimation(object sender, MRRunnerStateChangedEventArgs evt)
	{
		if (evt.controller.isMainRunner)
		{
			// Passes the new state's name to the _ppController for the main runner only.
			_ppController.SetHideAnimation(evt.currentState.ToString());
		}
	}

	private void ReviseAnimation()
	{
		// Acts when a revise is pending and layer 0 is not playing the clip named after _state.
		// For move or barge states other than Running, when not giant, it snaps to the right clip
		// with a 0.01 s crossfade. In every other case it just drops the request.
		if (_needRevise && !RunnerAnimator.GetCurrentAnimatorStateInfo(0).IsName(_state.ToString()))
		{
			if ((CanMoveAndBarge(_state) || _state == MRRunnerState.RS_MoveLeft || _state == MRRunnerState.RS_MoveRight) && !_isGiant)
			{
				if (_state != MRRunnerState.RS_Running)
				{
					_needRevise = false;
					RunnerAnimator.CrossFade(_state.ToString(), 0.01f);
				}
			}
			else
			{
				_needRevise = false;
			}
		}
		// For Running the request is held until layer 0 finishes its transition, and only then
		// cleared.
		if (_needRevise && !RunnerAnimator.IsInTransition(0) && _state == MRRunnerState.RS_Running)
		{
			_needRevise = false;
		}
	}

	private void TiredUpdate(float maxRate = 1f)
	{
		// The stamina ratio is divided by maxRate. For example, 30 stamina out of 100 gives 0.3
		// with maxRate 1, which is tired. With maxRate 0.5 the same stamina gives 30/50 = 0.6,
		// which is not.
		float num = (float)Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.currentstamina / (_staminaLevelInfo.Stamina * maxRate);
		if (num <= 0.33f)
		{
			if (_state == MRRunnerState.RS_Running || (_state == MRRunnerState.RS_Dash3 && _isEnergyDash))
			{
				// Only Running, or Dash3 during an energy dash, turns into Tired. The change is
				// scheduled 0.01 s later through MRTimerEvent rather than made at once.
				MRTimerEvent.SetTimer(this, 0.01f, delegate
				{
					ChangeState(MRRunnerState.RS_Tired);
				});
			}
		}
		else if (_state == MRRunnerState.RS_Tired)
		{
			// Recovery happens only once the ratio is back above 0.33 while the runner is still
			// Tired.
			ChangeState(MRRunnerState.RS_Running);
		}
	}

	private void MoveToLeft(MRTrackLine trackLine)
	{
		// Moves one track width toward the left. The state chosen is mirrored by _isForward: a
		// runner not facing forward plays RS_MoveRight. The move sound is played on the main
		// camera.
		_runner.Move(trackLine, _moveSpeed, _scene.TrackWidth, true);
		if (_isForward)
		{
			ChangeState(MRRunnerState.RS_MoveLeft);
			CrossFadeState(MRRunnerState.RS_MoveLeft);
		}
		else
		{
			ChangeState(MRRunnerState.RS_MoveRight);
			CrossFadeState(MRRunnerState.RS_MoveRight);
		}
		MRAudioManager.Instance.playSound(SoundType.Sound_Level_Move, _scene.MainCamera.gameObject);
	}

	/// <summary>
	/// A push from the edge lane has no lane to go to (null): the runner stays in its lane.
	/// </summary>
	public void FireToLeft(MRTrackLine trackLine)
	{
		if (trackLine != null) _runner.Move(trackLine, _moveSpeed, _scene.TrackWidth, true);
	}

	public void FireToRight(MRTrackLine trackLine)
	{
		// Same as FireToLeft but with the direction flag false, toward the right.
		if (trackLine != null) _runner.Move(trackLine, _moveSpeed, _scene.TrackWidth, false);
	}

	/// <summary>
	/// num counts lanes. A value of 2 moves two track widths in one call. As with FireToLeft, a
	/// missing lane (null) leaves the runner in its lane.
	/// </summary>
	public void FlyToLeft(MRTrackLine trackLine, int num = 1)
	{
		if (trackLine != null) _runner.Move(trackLine, _moveSpeed, _scene.TrackWidth * num, true);
	}

	public void FlyToRight(MRTrackLine trackLine, int num = 1)
	{
		// Mirror of FlyToLeft; the lateral distance is TrackWidth times num.
		if (trackLine != null) _runner.Move(trackLine, _moveSpeed, _scene.TrackWidth * num, false);
	}

	private void BladeStormToLeft(MRTrackLine trackLine)
	{
		// Moves one lane with no state change, animation or sound.
		_runner.Move(trackLine, _moveSpeed, _scene.TrackWidth, true);
	}

	private void BladeStormToRight(MRTrackLine trackLine)
	{
		_runner.Move(trackLine, _moveSpeed, _scene.TrackWidth, false);
	}

	private void MoveToRight(MRTrackLine trackLine)
	{
		// Mirror of MoveToLeft: forward runners play RS_MoveRight and runners not facing forward
		// play RS_MoveLeft.
		_runner.Move(trackLine, _moveSpeed, _scene.TrackWidth, false);
		if (_isForward)
		{
			ChangeState(MRRunnerState.RS_MoveRight);
			CrossFadeState(MRRunnerState.RS_MoveRight);
		}
		else
		{
			ChangeState(MRRunnerState.RS_MoveLeft);
			CrossFadeState(MRRunnerState.RS_MoveLeft);
		}
		MRAudioManager.Instance.playSound(SoundType.Sound_Level_Move, _scene.MainCamera.gameObject);
	}

	private void JumpToLine(MRTrackLine trackLine, bool isLeft)
	{
		// The caller picks the side. The state is left unchanged, so the current jump animation
		// keeps playing during the lane shift.
		_runner.Move(trackLine, _moveSpeed, _scene.TrackWidth, isLeft);
		MRAudioManager.Instance.playSound(SoundType.Sound_Level_Move, _scene.MainCamera.gameObject);
	}

	public void MoveSpeed(float rate)
	{
		foreach (Animator animator in _animators)
		{
			// Speed is rate times _aniSpeed for every animator; for example, rate 1.5 with
			// _aniSpeed 2 gives a speed of 3.
			animator.speed = rate * _aniSpeed;
		}
	}

	private void MoveChangedEventHandler(object sender, MRRunnerStateChangedEventArgs evt)
	{
		if (evt.controller.isMainRunner)
		{
			if (evt.currentState == MRRunnerState.RS_MoveLeft || evt.currentState == MRRunnerState.RS_MoveRight)
			{
				// Lane moves use _levelSpeedRate. Other states restore 1 only when the first
				// animator's speed differs from 1, so _animators must not be empty.
				SetLevelSpeed(_levelSpeedRate);
			}
			else if (_animators[0].speed != 1f)
			{
				SetLevelSpeed(1f);
			}
		}
	}

	protected void MoveToScreenPosition(Vector3 screenPosition)
	{
		MoveByScreenPosition(screenPosition);
	}

	protected void MoveByScreenPosition(Vector3 screenPosition)
	{
		// Both sky-mode flags must be set; otherwise touches are ignored and followers are not
		// reset.
		if (!_scene._skyModeCameraAnimationFinish || !_scene._skyModeStart)
		{
			return;
		}
		RotateSkyModeCamera();
		// The runner's screen z, its depth from the camera, is reused so the touch and the drag
		// start both land on the plane at the runner's depth.
		Vector3 runnerScreenPosition = _scene.SkyModeCamera.WorldToScreenPoint(base.transform.position);
		// Pixels become viewport coordinates by dividing by the screen size; for example, x = 540
		// on a 1080-wide screen gives 0.5.
		Vector3 position = new Vector3(screenPosition.x / Screen.width, screenPosition.y / Screen.height, runnerScreenPosition.z);
		Vector3 touchPoint = _scene.SkyModeCamera.ViewportToWorldPoint(position);
		position = new Vector3(_skyScreenStartPosition.x / Screen.width, _skyScreenStartPosition.y / Screen.height, runnerScreenPosition.z);
		Vector3 startPoint = _scene.SkyModeCamera.ViewportToWorldPoint(position);
		Vector3 newPosition = Vector3.zero;
		Vector3 oldPosition = Vector3.zero;
		touchPoint = startPoint + (touchPoint - startPoint) * 1f;
		float dragLength = Vector3.Distance(touchPoint, startPoint);
		Vector3 direction = Vector3.Normalize(touchPoint - startPoint);
		// There are three bands by world-space drag length: 3 or more speeds up, 0.6 up to 3 slows
		// down, and anything shorter, or a blocked direction, stops and releases the followers.
		if (dragLength >= 3f && CheckSkyModePositionLimit(direction))
		{
			direction = new Vector3(direction.x, direction.y, 0f);
			_currentMoveSkySpeed += Time.deltaTime * 1f;
			// Speed grows by deltaTime each frame and is capped at 0.1 × dragLength. For example,
			// a drag of 5 units caps it at 0.5.
			_currentMoveSkySpeed = ((!(_currentMoveSkySpeed > 0.1f * dragLength)) ? _currentMoveSkySpeed : (0.1f * dragLength));
			oldPosition = base.transform.position;
			base.transform.position += direction * _currentMoveSkySpeed;
			newPosition = base.transform.position;
			foreach (MRNPCControllerBase followNPCController in _followNPCControllers)
			{
				// Following NPCs are steered in the same direction each frame the runner moves.
				followNPCController.ChangeFollowInDirection(direction);
			}
			newPosition = oldPosition + (newPosition - oldPosition) * 1f;
			touchPoint = _scene.SkyModeCamera.WorldToViewportPoint(newPosition);
			touchPoint = new Vector3(touchPoint.x * Screen.width, touchPoint.y * Screen.height, 0f);
			startPoint = _scene.SkyModeCamera.WorldToViewportPoint(oldPosition);
			startPoint = new Vector3(startPoint.x * Screen.width, startPoint.y * Screen.height, 0f);
			// The drag anchor is shifted by the runner's on-screen movement, so the anchor trails
			// the runner and dragLength shrinks as the runner nears the finger.
			_skyScreenStartPosition += touchPoint - startPoint;
		}
		else if (dragLength >= 0.6f && CheckSkyModePositionLimit(direction))
		{
			direction = new Vector3(direction.x, direction.y);
			_currentMoveSkySpeed -= Time.deltaTime * 1f;
			// In the slow band, speed falls by deltaTime per frame but never below 0.1, so a short
			// drag still moves the runner at least 0.1 per frame.
			_currentMoveSkySpeed = ((!(_currentMoveSkySpeed < 0.1f)) ? _currentMoveSkySpeed : 0.1f);
			oldPosition = base.transform.position;
			base.transform.position += direction * _currentMoveSkySpeed;
			newPosition = Trans.position;
			foreach (MRNPCControllerBase followNPCController in _followNPCControllers)
			{
				followNPCController.ChangeFollowInDirection(direction);
			}
			newPosition = oldPosition + (newPosition - oldPosition) * 1f;
			touchPoint = _scene.SkyModeCamera.WorldToViewportPoint(newPosition);
			touchPoint = new Vector3(touchPoint.x * Screen.width, touchPoint.y * Screen.height, 0f);
			startPoint = _scene.SkyModeCamera.WorldToViewportPoint(oldPosition);
			startPoint = new Vector3(startPoint.x * Screen.width, startPoint.y * Screen.height, 0f);
			_skyScreenStartPosition += touchPoint - startPoint;
		}
		else
		{
			// Stopping resets the speed, so the next long drag accelerates again from zero.
			ChangeBackFollowNpc();
		}
	}

	private void SetSkyModePositionLimit()
	{
		// Bounds are the world positions of viewport corners (0,0) and (1,1) at the runner's
		// depth. They are computed lazily, with Vector3.zero serving as the marker for not yet
		// set.
		if (_minSkyPosition == Vector3.zero)
		{
			Vector3 vector = _scene.SkyModeCamera.WorldToScreenPoint(base.transform.position);
			Vector3 position = new Vector3(0f, 0f, vector.z);
			_minSkyPosition = _scene.SkyModeCamera.ViewportToWorldPoint(position);
		}
		if (_maxSkyPosition == Vector3.zero)
		{
			Vector3 vector2 = _scene.SkyModeCamera.WorldToScreenPoint(base.transform.position);
			Vector3 position2 = new Vector3(1f, 1f, vector2.z);
			_maxSkyPosition = _scene.SkyModeCamera.ViewportToWorldPoint(position2);
		}
	}

	private bool CheckSkyModePositionLimit(Vector3 direction)
	{
		SetSkyModePositionLimit();
		// The move is refused only when the runner is already at or past a bound and the direction
		// points further out on that axis. Since the check is per axis, one blocked axis rejects
		// the whole move, including its other component.
		if ((direction.x > 0f && base.transform.position.x >= _maxSkyPosition.x) || (direction.x < 0f && base.transform.position.x <= _minSkyPosition.x) || (direction.y > 0f && base.transform.position.y >= _maxSkyPosition.y) || (direction.y < 0f && base.transform.position.y <= _minSkyPosition.y))
		{
			return false;
		}
		return true;
	}

	private void RotateSkyModeCamera()
	{
		// Pitches the camera by the negative vertical offset in degrees. For example, a runner 5
		// units above the camera gives -5° about x. Outside ±_skyModeCameraBorder the last
		// rotation is kept.
		Vector3 vector = base.transform.position - _scene.SkyModeCamera.transform.position;
		if (vector.y < _skyModeCameraBorder && vector.y > 0f - _skyModeCameraBorder)
		{
			_scene.SkyModeCamera.transform.localRotation = Quaternion.Euler(new Vector3(0f - vector.y, 0f, 0f));
		}
	}

	protected void ChangeBackFollowNpc()
	{
		// Resets speed and tells each follower to resume its normal follow.
		_currentMoveSkySpeed = 0f;
		foreach (MRNPCControllerBase followNPCController in _followNPCControllers)
		{
			followNPCController.ChangeBackFollow();
		}
	}

	public void ResetMoveInSpecial()
	{
		// Applies only in Special mode while the speed is below 8. The speed becomes NpcLevel - 1,
		// capped at 8; for example, level 4 gives 3 and level 12 gives 8.
		if (_scene.CurrentLevel.Mode == MRMode.Special && _runner.SpecialModeSpeed < 8f)
		{
			_runner.SpecialModeSpeed = (float)(_scene.SpecialData.NpcLevel - 1) * 1f;
			if (_runner.SpecialModeSpeed > 8f)
			{
				_runner.SpecialModeSpeed = 8f;
			}
		}
	}

	private void SilentBargeNPC(MRNPCControllerBase controller, MRTrackDirection direction, int hurtValue = 0)
	{
		// _timeFlag is set even when the target is already hurt. No barge state is entered here,
		// so no barge animation plays.
		_timeFlag = _actionInfos.bargeMiddleTime;
		if (!controller.IsHurted)
		{
			bool missFront;
			if (direction == MRTrackDirection.TD_LEFT)
			{
				missFront = true;
			}
			else if (direction == MRTrackDirection.TD_RIGHT)
			{
				missFront = false;
			}
			else
			{
				// Any direction other than left or right is decided by a coin flip.
				missFront = UnityEngine.Random.Range(0f, 1f) > 0.5f;
			}
			controller._comboNum = _counter.CurrentCombo;
			// A hurtValue of 0 means use this runner's _strength; any other value is dealt as
			// given.
			if (hurtValue == 0)
			{
				controller.Hurt(_actionInfos.mediumHurtInfo.preActionTime, !missFront, _strength);
			}
			else
			{
				controller.Hurt(_actionInfos.mediumHurtInfo.preActionTime, !missFront, hurtValue);
			}
			controller.hasTwoLife = false;
			MRAudioManager.Instance.playSound(SoundType.Sound_Level_Hit, _scene.MainCamera.gameObject);
		}
	}

	private void SilentBarge(MRRunnerController controller, MRTrackDirection direction)
	{
		// Unlike the NPC version, this always hurts the target. A push from the left gives
		// missLeft = true, so the victim plays RS_HurtFromRight_Middle.
		_hurtingController = controller;
		_timeFlag = _actionInfos.bargeMiddleTime;
		bool missLeft;
		if (direction == MRTrackDirection.TD_LEFT)
		{
			missLeft = true;
		}
		else if (direction == MRTrackDirection.TD_RIGHT)
		{
			missLeft = false;
		}
		else
		{
			missLeft = UnityEngine.Random.Range(0f, 1f) > 0.5f;
		}
		controller.Hurt((!missLeft) ? MRRunnerState.RS_HurtFromLeft_Middle : MRRunnerState.RS_HurtFromRight_Middle, Runner, true);
	}

	private void BargeToLeftObstacle(MRObstacleController controller)
	{
		// The obstacle is hurt first, then the runner plays a middle barge whose side is mirrored
		// by _isForward, as in MoveToLeft.
		controller.Hurt();
		_timeFlag = _actionInfos.bargeMiddleTime;
		if (_isForward)
		{
			ChangeState(MRRunnerState.RS_BargeLeft_Middle);
		}
		else
		{
			ChangeState(MRRunnerState.RS_BargeRight_Middle);
		}
	}

	private void BargeToRightObstacle(MRObstacleController controller)
	{
		controller.Hurt();
		_timeFlag = _actionInfos.bargeMiddleTime;
		if (_isForward)
		{
			ChangeState(MRRunnerState.RS_BargeRight_Middle);
		}
		else
		{
			ChangeState(MRRunnerState.RS_BargeLeft_Middle);
		}
	}

	private void BargeToLeftNPC(MRNPCControllerBase controller)
	{
		// Branches are tried in priority order: a high jump only sets its time and keeps the
		// state, then one-hit kills gives a huge barge, then a power controller gives a random
		// tier, and anything else gives a middle barge.
		if (_state == MRRunnerState.RS_Jump_High)
		{
			_timeFlag = _actionInfos.jumpHighTime;
		}
		else if (_oneHitKills)
		{
			_timeFlag = _actionInfos.bargeHugeTime;
			if (_isForward)
			{
				ChangeState(MRRunnerState.RS_BargeLeft_Huge);
			}
			else
			{
				ChangeState(MRRunnerState.RS_BargeRight_Huge);
			}
		}
		else if (_powerController != null)
		{
			MRPowerController.PowerState powerState = _powerController.State;
			// With int arguments Random.Range excludes the upper bound, so num is 0, 1 or 2, and
			// the tier is the PowerState with that integer value.
			int num = UnityEngine.Random.Range(0, 3);
			powerState = (MRPowerController.PowerState)num;
			switch (powerState)
			{
			case MRPowerController.PowerState.PowerEmpty:
				_timeFlag = _actionInfos.bargeNormalTime;
				if (_isForward)
				{
					ChangeState(MRRunnerState.RS_BargeLeft_Normal);
				}
				else
				{
					ChangeState(MRRunnerState.RS_BargeRight_Normal);
				}
				break;
			case MRPowerController.PowerState.PowerOne:
				_timeFlag = _actionInfos.bargeMiddleTime;
				if (_isForward)
				{
					ChangeState(MRRunnerState.RS_BargeLeft_Middle);
				}
				else
				{
					ChangeState(MRRunnerState.RS_BargeRight_Middle);
				}
				break;
			case MRPowerController.PowerState.PowerTwo:
				_timeFlag = _actionInfos.bargeBigTime;
				if (_isForward)
				{
					ChangeState(MRRunnerState.RS_BargeLeft_Big);
				}
				else
				{
					ChangeState(MRRunnerState.RS_BargeRight_Big);
				}
				break;
			case MRPowerController.PowerState.PowerThree:
				_timeFlag = _actionInfos.bargeHugeTime;
				if (_isForward)
				{
					ChangeState(MRRunnerState.RS_BargeLeft_Huge);
				}
				else
				{
					ChangeState(MRRunnerState.RS_BargeRight_Huge);
				}
				break;
			}
			// SetPowerValue(true) is called after whichever tier was picked.
			_powerController.SetPowerValue(true);
		}
		else
		{
			_timeFlag = _actionInfos.bargeMiddleTime;
			if (_isForward)
			{
				ChangeState(MRRunnerState.RS_BargeLeft_Middle);
			}
			else
			{
				ChangeState(MRRunnerState.RS_BargeRight_Middle);
			}
		}
		// Drops, coins and damage are applied only if the NPC is not already hurt. The drop and
		// coin rates pass through CheckRunnerPassiveSkillRate first.
		if (!controller.IsHurted)
		{
			controller.CheckThrowDropItem(CheckRunnerPassiveSkillRate(_dropRandomItemRate));
			controller.CheckCoinAddition(CheckRunnerPassiveSkillRate(_coinAdditionRate));
			controller._comboNum = _counter.CurrentCombo;
			// With _fullStrength the damage equals the NPC's current HP. The false argument marks
			// a left barge; BargeToRightNPC passes true.
			if (!_fullStrength)
			{
				controller.Hurt(_actionInfos.mediumHurtInfo.preActionTime, false, _strength);
			}
			else
			{
				controller.Hurt(_actionInfos.mediumHurtInfo.preActionTime, false, controller.HP);
			}
			MRAudioManager.Instance.playSound(SoundType.Sound_Level_Hit, _scene.MainCamera.gameObject);
		}
	}

	private void BargeToRightNPC(MRNPCControllerBase controller)
	{
		// Mirror of BargeToLeftNPC with Right and Left states swapped. Here the hit sound plays
		// before the rewards are applied.
		if (_state == MRRunnerState.RS_Jump_High)
		{
			_timeFlag = _actionInfos.jumpHighTime;
		}
		else if (_oneHitKills)
		{
			_timeFlag = _actionInfos.bargeHugeTime;
			if (_isForward)
			{
				ChangeState(MRRunnerState.RS_BargeRight_Huge);
			}
			else
			{
				ChangeState(MRRunnerState.RS_BargeLeft_Huge);
			}
		}
		else if (_powerController != null)
		{
			MRPowerController.PowerState powerState = _powerController.State;
			int num = UnityEngine.Random.Range(0, 3);
			powerState = (MRPowerController.PowerState)num;
			switch (powerState)
			{
			case MRPowerController.PowerState.PowerEmpty:
				_timeFlag = _actionInfos.bargeNormalTime;
				if (_isForward)
				{
					ChangeState(MRRunnerState.RS_BargeRight_Normal);
				}
				else
				{
					ChangeState(MRRunnerState.RS_BargeLeft_Normal);
				}
				break;
			case MRPowerController.PowerState.PowerOne:
				_timeFlag = _actionInfos.bargeMiddleTime;
				if (_isForward)
				{
					ChangeState(MRRunnerState.RS_BargeRight_Middle);
				}
				else
				{
					ChangeState(MRRunnerState.RS_BargeLeft_Middle);
				}
				break;
			case MRPowerController.PowerState.PowerTwo:
				_timeFlag = _actionInfos.bargeBigTime;
				if (_isForward)
				{
					ChangeState(MRRunnerState.RS_BargeRight_Big);
				}
				else
				{
					ChangeState(MRRunnerState.RS_BargeLeft_Big);
				}
				break;
			case MRPowerController.PowerState.PowerThree:
				_timeFlag = _actionInfos.bargeHugeTime;
				if (_isForward)
				{
					ChangeState(MRRunnerState.RS_BargeRight_Huge);
				}
				else
				{
					ChangeState(MRRunnerState.RS_BargeLeft_Huge);
				}
				break;
			}
			_powerController.SetPowerValue(true);
		}
		else
		{
			_timeFlag = _actionInfos.bargeMiddleTime;
			if (_isForward)
			{
				ChangeState(MRRunnerState.RS_BargeRight_Middle);
			}
			else
			{
				ChangeState(MRRunnerState.RS_BargeLeft_Middle);
			}
		}
		if (!controller.IsHurted)
		{
			MRAudioManager.Instance.playSound(SoundType.Sound_Level_Hit, _scene.MainCamera.gameObject);
			controller.CheckThrowDropItem(CheckRunnerPassiveSkillRate(_dropRandomItemRate));
			controller.CheckCoinAddition(CheckRunnerPassiveSkillRate(_coinAdditionRate));
			controller._comboNum = _counter.CurrentCombo;
			if (!_fullStrength)
			{
				controller.Hurt(_actionInfos.mediumHurtInfo.preActionTime, true, _strength);
			}
			else
			{
				controller.Hurt(_actionInfos.mediumHurtInfo.preActionTime, true, controller.HP);
			}
		}
	}

	private void BargeToLeft(MRRunnerController controller)
	{
		// The victim's hurt state comes from the side opposite the barge: a forward runner barging
		// left sends the target into HurtFromRight. Each barge tier is paired with the hurt tier
		// of the same size. Unlike the NPC path, there is no already-hurt check.
		_hurtingController = controller;
		if (_oneHitKills)
		{
			_timeFlag = _actionInfos.bargeHugeTime;
			if (_isForward)
			{
				ChangeState(MRRunnerState.RS_BargeLeft_Huge);
				controller.Hurt(MRRunnerState.RS_HurtFromRight_Huge, Runner, true);
			}
			else
			{
				ChangeState(MRRunnerState.RS_BargeRight_Huge);
				controller.Hurt(MRRunnerState.RS_HurtFromLeft_Huge, Runner, true);
			}
		}
		else if (_powerController != null)
		{
			MRPowerController.PowerState powerState = _powerController.State;
			int num = UnityEngine.Random.Range(0, 3);
			powerState = (MRPowerController.PowerState)num;
			switch (powerState)
			{
			case MRPowerController.PowerState.PowerEmpty:
				_timeFlag = _actionInfos.bargeNormalTime;
				if (_isForward)
				{
					ChangeState(MRRunnerState.RS_BargeLeft_Normal);
					controller.Hurt(MRRunnerState.RS_HurtFromRight_Normal, Runner, true);
				}
				else
				{
					ChangeState(MRRunnerState.RS_BargeRight_Normal);
					controller.Hurt(MRRunnerState.RS_HurtFromLeft_Normal, Runner, true);
				}
				break;
			case MRPowerController.PowerState.PowerOne:
				_timeFlag = _actionInfos.bargeMiddleTime;
				if (_isForward)
				{
					ChangeState(MRRunnerState.RS_BargeLeft_Middle);
					controller.Hurt(MRRunnerState.RS_HurtFromRight_Middle, Runner, true);
				}
				else
				{
					ChangeState(MRRunnerState.RS_BargeRight_Middle);
					controller.Hurt(MRRunnerState.RS_HurtFromLeft_Middle, Runner, true);
				}
				break;
			case MRPowerController.PowerState.PowerTwo:
				_timeFlag = _actionInfos.bargeBigTime;
				if (_isForward)
				{
					ChangeState(MRRunnerState.RS_BargeLeft_Big);
					controller.Hurt(MRRunnerState.RS_HurtFromRight_Big, Runner, true);
				}
				else
				{
					ChangeState(MRRunnerState.RS_BargeRight_Big);
					controller.Hurt(MRRunnerState.RS_HurtFromLeft_Big, Runner, true);
				}
				break;
			case MRPowerController.PowerState.PowerThree:
				_timeFlag = _actionInfos.bargeHugeTime;
				if (_isForward)
				{
					ChangeState(MRRunnerState.RS_BargeLeft_Huge);
					controller.Hurt(MRRunnerState.RS_HurtFromRight_Huge, Runner, true);
				}
				else
				{
					ChangeState(MRRunnerState.RS_BargeRight_Huge);
					controller.Hurt(MRRunnerState.RS_HurtFromLeft_Huge, Runner, true);
				}
				break;
			}
			_powerController.SetPowerValue(true);
		}
		else
		{
			_timeFlag = _actionInfos.bargeMiddleTime;
			if (_isForward)
			{
				ChangeState(MRRunnerState.RS_BargeLeft_Middle);
				controller.Hurt(MRRunnerState.RS_HurtFromRight_Middle, Runner, true);
			}
			else
			{
				ChangeState(MRRunnerState.RS_BargeRight_Middle);
				controller.Hurt(MRRunnerState.RS_HurtFromLeft_Middle, Runner, true);
			}
		}
	}
}
