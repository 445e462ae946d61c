/*
 * Handles the runner's per-frame combat and boost behaviour. It blinks the mesh while the runner
 * recovers from a hit, sets dash speed curves, and runs an energy dash that spends stamina. It
 * also scales attack strength with how long attack is held, and fills a skill ring that casts the
 * profession skill. Most methods read Time.deltaTime and change shared fields, so each should run
 * once per frame for its timers to stay correct. The state-change handlers undo the speed
 * affectors that entering dash or charge sets. The ring moves through the states Charge, Full and
 * Cast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MRRunnerController : MonoBehaviour, IComparable, ISkillUser
{
	/// <summary>
	/// Counts _recoverTime down and blinks the mesh through HurtedRecoverEffect. When the timer
	/// reaches zero outside huge hurt, ghost and relay baton, it restores the scene main runner's
	/// scale to one and re-enables every skinned mesh.
	/// </summary>
	private void RecoverFromHurt()
	{
		// A huge hurt always asks for blinking, even if no flag was set yet.
		if (this._state == MRRunnerState.RS_HurtFromLeft_Huge && !this._ishurtedRecover)
		{
			this._ishurtedRecover = true;
		}
		// A hit landing while defending ends the defence and starts blinking.
		if (this._isHitDefence >= 0 && this._isDefence)
		{
			this._isDefence = false;
			this._ishurtedRecover = true;
		}
		// Ghost and relay baton blink every frame whatever the timer says.
		if (this._isGhost || this._isRelayBaton)
		{
			this.HurtedRecoverEffect();
		}
		else if (this._recoverTime >= -0.2f)
		{
			// The timer keeps counting until it passes -0.2, which gives a short tail after zero.
			// For example, a timer starting at 1.0 stays in this branch for about 1.2 seconds. The
			// first frame at or below zero sets _isRecover and stops the blink request.
			this._recoverTime -= Time.deltaTime;
			if (this._recoverTime <= 0f && !this._isRecover)
			{
				this._isRecover = true;
				this._ishurtedRecover = false;
			}
			if (this._ishurtedRecover)
			{
				this.HurtedRecoverEffect();
			}
		}
		else if (this._hurtedEffectFactor < 1f)
		{
			// Past the tail, the factor is snapped to 1 and the direction set to rising, so the
			// next blink cycle starts from a known value.
			this._effectChange = false;
			this._hurtedEffectFactor = 1f;
			if (this._ishurtedRecover)
			{
				this.HurtedRecoverEffect();
			}
		}
		if (this._recoverTime <= 0f && this._state != MRRunnerState.RS_HurtFromLeft_Huge && !this._isGhost && !this._isRelayBaton)
		{
			// Scale is written only when it differs from one.
			if (this._scene.mainRunner.transform.localScale != Vector3.one)
			{
				this._scene.mainRunner.transform.localScale = Vector3.one;
			}
			foreach (SkinnedMeshRenderer meshRenderer in this._skinMeshRender)
			{
				if (!meshRenderer.enabled)
				{
					meshRenderer.enabled = true;
				}
			}
			this._isRender = true;
		}
		if (this._isRelayBaton)
		{
			// When the baton timer goes below zero, the meshes are re-enabled and the flag is
			// cleared. From the next frame the restore block above can run.
			this._relayBatonTime -= Time.deltaTime;
			if (this._relayBatonTime < 0f)
			{
				foreach (SkinnedMeshRenderer meshRenderer in this._skinMeshRender)
				{
					if (!meshRenderer.enabled)
					{
						meshRenderer.enabled = true;
					}
				}
				this._isRelayBaton = false;
			}
		}
	}

	/// <summary>
	/// Moves _hurtedEffectFactor up and down at one unit per second between HURTEFFECTRANGEMIN and
	/// 0.1. Meshes are shown while the factor falls and hidden while it rises, which gives a blink.
	/// For example, rising from 0, the factor crosses 0.1 after about 0.1 s and the meshes appear.
	/// </summary>
	private void HurtedRecoverEffect()
	{
		// Cleared here and set again by RecoverFromHurt once recovery ends.
		this._isRender = false;
		if (this._effectChange)
		{
			this._hurtedEffectFactor -= Time.deltaTime * 1f;
			if (this._hurtedEffectFactor < MRRunnerController.HURTEFFECTRANGEMIN)
			{
				this._effectChange = false;
			}
		}
		else
		{
			this._hurtedEffectFactor += Time.deltaTime * 1f;
			if (this._hurtedEffectFactor > 0.1f)
			{
				this._effectChange = true;
			}
		}
		// While a magic shield skill is active and unfinished, the factor still moves, but mesh
		// visibility and the warning tip are left as they are.
		if (this._skillMgr.currentSkill != null && this._skillMgr.currentSkill.skillType == MRSkillType.MagicShield && !this._skillMgr.currentSkill.isSkillFinished && !this._skillMgr.currentSkill.canCD)
		{
			return;
		}
		if (this._effectChange)
		{
			foreach (SkinnedMeshRenderer meshRenderer in this._skinMeshRender)
			{
				meshRenderer.enabled = true;
			}
		}
		else
		{
			foreach (SkinnedMeshRenderer meshRenderer in this._skinMeshRender)
			{
				meshRenderer.enabled = false;
			}
		}
		this._warningTip.NeedWarning = false;
	}

	/// <summary>
	/// Toggles only the GameObject of the first skinned mesh, and calls SetActive only when the
	/// state actually changes. _skinMeshRender must hold at least one element.
	/// </summary>
	public void SetMagicShieldState(bool active)
	{
		if (!this._skinMeshRender[0].gameObject.activeSelf && active)
		{
			this._skinMeshRender[0].gameObject.SetActive(active);
		}
		else if (this._skinMeshRender[0].gameObject.activeSelf && !active)
		{
			this._skinMeshRender[0].gameObject.SetActive(active);
		}
	}

	public MRDashController DashController
	{
		get
		{
			return this._dashController;
		}
	}

	public bool CanDash()
	{
		return true;
	}

	/// <summary>
	/// For Acc1 to Acc3, the offset from Acc1 indexes the factor and duration arrays (Acc1 gives 0,
	/// Acc3 gives 2). This relies on the three enum values being consecutive.
	/// </summary>
	public void DashInternal()
	{
		if (this._dashController != null)
		{
			MRDashType dashType = this._dashController.DashType;
			switch (dashType)
			{
			case MRDashType.Acc1:
			case MRDashType.Acc2:
			case MRDashType.Acc3:
			{
				int index = (int)(dashType - MRDashType.Acc1);
				this._runner.MinSpeed = this._normalSpeed;
				// Speed jumps to factor × normal speed × talent rate and is capped there. The
				// negative acceleration then brings it back down to the _normalSpeed floor.
				// Example: normal 10, factor 1.5, rate 1, duration 2 gives speed 15 and
				// acceleration (10 - 15) / 2 = -2.5 per second.
				this._runner.Speed = this._dashController.accelerationFactors[index] * this._normalSpeed * this._talentDashSpeedRate;
				this._runner.MaxSpeed = this._runner.Speed;
				this._runner.Acceleration = (this._normalSpeed - this._runner.Speed) / this._dashController.acclerationLastTimes[index];
				// A nonzero _dashTime replaces the table duration once and is then consumed.
				if (this._dashTime != 0f)
				{
					this._runner.Acceleration = (this._normalSpeed - this._runner.Speed) / this._dashTime;
					this._dashTime = 0f;
				}
				if (dashType == MRDashType.Acc1)
				{
					this.ChangeState(MRRunnerState.RS_Dash1);
				}
				else if (dashType == MRDashType.Acc2)
				{
					this.ChangeState(MRRunnerState.RS_Dash2);
				}
				else if (dashType == MRDashType.Acc3)
				{
					this.ChangeState(MRRunnerState.RS_Dash3);
				}
				this._speedupTimes++;
				break;
			}
			}
		}
	}

	/// <summary>
	/// Does nothing in boss mode. Otherwise it moves one stamina point into targetStamina and
	/// returns if none is left. The Dash3 state and the boosted speed affector apply only from
	/// running, charge, barge or bird-stay states.
	/// </summary>
	public void EnergyDash()
	{
		if (this._scene.CurrentLevel.Mode == MRMode.Boss)
		{
			return;
		}
		if (this._monsterProfile.staminaCount > 0)
		{
			this._monsterProfile.staminaCount--;
			this._monsterProfile.targetStamina++;
		}
		else
		{
			return;
		}
		// The first energy dash opens a window that DashCountDown closes after _intervalDashTime,
		// resetting _dashCount.
		if (!this._dashCountDown)
		{
			this._dashCountDown = true;
			this._intervalDash = 0f;
			this._dashCount = 0;
		}
		if (this._state == MRRunnerState.RS_Running || this._state == MRRunnerState.RS_Charge || this._state == MRRunnerState.RS_BargeLeft_Big || this._state == MRRunnerState.RS_BargeLeft_Huge || this._state == MRRunnerState.RS_BargeLeft_Middle || this._state == MRRunnerState.RS_BargeLeft_Normal || this._state == MRRunnerState.RS_BargeRight_Big || this._state == MRRunnerState.RS_BargeRight_Huge || this._state == MRRunnerState.RS_BargeRight_Middle || this._state == MRRunnerState.RS_BargeRight_Normal || this._state == MRRunnerState.RS_BirdStay)
		{
			this.ChangeState(MRRunnerState.RS_Dash3);
			this._isEnergyDash = true;
			this._runner.SpeedAffector = this._energyDashSpeed * this._talentDashSpeedRate;
		}
	}

	/// <summary>
	/// Per-frame timer for the window opened in EnergyDash. For example, with _intervalDashTime at
	/// 1.5 the window closes on the first frame past 1.5 s.
	/// </summary>
	private void DashCountDown()
	{
		if (this._dashCountDown)
		{
			this._intervalDash += Time.deltaTime;
			if (this._intervalDash > this._intervalDashTime)
			{
				this._dashCountDown = false;
				this._intervalDash = 0f;
				this._dashCount = 0;
			}
		}
	}

	/// <summary>
	/// During the race, the current monster may recover only while no energy dash is active.
	/// </summary>
	private void releaseDash()
	{
		if (this._scene.State == MRRaceState.InRace)
		{
			if (!this._isEnergyDash)
			{
				Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.canRecover = true;
			}
			else
			{
				Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.canRecover = false;
			}
		}
	}

	/// <summary>
	/// Leaving Dash3 ends the energy dash and sets the affector back to 1, unless the new state is
	/// a sideways move. This way sidestepping keeps the boost. The break-dash check runs after
	/// every main-runner state change.
	/// </summary>
	private void DashChangedEventHandler(object sender, MRRunnerStateChangedEventArgs evt)
	{
		if (evt.controller.isMainRunner)
		{
			if (evt.oldState == MRRunnerState.RS_Dash3 && evt.currentState != MRRunnerState.RS_MoveLeft && evt.currentState != MRRunnerState.RS_MoveRight && this._isEnergyDash)
			{
				this._intervalDash = 0f;
				this._dashCountDown = false;
				this._isEnergyDash = false;
				this._runner.SpeedAffector = 1f;
			}
			this.BreakDashCheck();
		}
	}

	/// <summary>
	/// While _isBreakDash is set, returning to running puts the runner straight back into Dash3
	/// with a 0.1 cross-fade.
	/// </summary>
	private void BreakDashCheck()
	{
		if (this._scene.State == MRRaceState.InRace && this._state == MRRunnerState.RS_Running && this._isBreakDash)
		{
			this.ChangeState(MRRunnerState.RS_Dash3);
			this.RunnerAnimator.CrossFade(MRRunnerState.RS_Dash3.ToString(), 0.1f);
		}
	}

	/// <summary>
	/// Toggles the affector only between 1 and MOVE_TRACK_SPEED. Any other value, such as the one
	/// set during energy dash or charge, is left untouched.
	/// </summary>
	public void OnCheat()
	{
		if (this._scene.State == MRRaceState.InRace)
		{
			if (this.Runner.SpeedAffector == 1f)
			{
				this.Runner.SpeedAffector = MRRunnerController.MOVE_TRACK_SPEED;
			}
			else if (this.Runner.SpeedAffector == MRRunnerController.MOVE_TRACK_SPEED)
			{
				this.Runner.SpeedAffector = 1f;
			}
		}
	}

	public bool NeedSetEndState()
	{
		return this._state == MRRunnerState.RS_Running || this._state == MRRunnerState.RS_Giant || this._state == MRRunnerState.RS_Charge || this._state == MRRunnerState.RS_MoveLeft || this._state == MRRunnerState.RS_MoveRight || this._state == MRRunnerState.RS_Jump || this._state == MRRunnerState.RS_Jump_High || this._state == MRRunnerState.RS_Jump_Even || this._state == MRRunnerState.RS_Stagger || this._state == MRRunnerState.RS_Tired;
	}

	/// <summary>
	/// The range check uses enum order from RS_Running to RS_MoveRight. A giant never attacks.
	/// </summary>
	private bool CanAttack()
	{
		return (((this._state >= MRRunnerState.RS_Running && this._state <= MRRunnerState.RS_MoveRight) || this._state == MRRunnerState.RS_Charge || this._state == MRRunnerState.RS_Tired || this._state == MRRunnerState.RS_Barge_Dash || this._state == MRRunnerState.RS_Dash1 || this._state == MRRunnerState.RS_Dash2 || this._state == MRRunnerState.RS_Dash3 || this._state == MRRunnerState.RS_BirdStay) && !this._isGiant);
	}

	/// <summary>
	/// Acts only when layer 0 is actually playing the clip named after the jump state and its
	/// normalized time is between _startDropDownTime and _endDropDownTime. It then speeds up both
	/// the animator and the camera. EndSpeedUpDropDown undoes this once the runner is no longer
	/// jumping.
	/// </summary>
	private void DropDownSpeedUpAnimation()
	{
		if (this._state == MRRunnerState.RS_Jump || this._state == MRRunnerState.RS_Jump_High || this._state == MRRunnerState.RS_Jump_Even)
		{
			AnimatorStateInfo currentStateInfo = this.RunnerAnimator.GetCurrentAnimatorStateInfo(0);
			if (currentStateInfo.IsName(this._state.ToString()))
			{
				AnimatorStateInfo timeStateInfo = this.RunnerAnimator.GetCurrentAnimatorStateInfo(0);
				if (timeStateInfo.normalizedTime >= this._startDropDownTime && this.RunnerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime <= this._endDropDownTime)
				{
					this._isSpeedUpDropDown = true;
					this.RunnerAnimator.speed = this._dropDownSpeed;
					this._scene.CameraTrad.KeepTimeSpeed = this._dropDownSpeed;
				}
			}
		}
	}

	private void EndSpeedUpDropDown()
	{
		if (this._isSpeedUpDropDown && this._scene.State == MRRaceState.InRace && this._state != MRRunnerState.RS_Jump && this._state != MRRunnerState.RS_Jump_High && this._state != MRRunnerState.RS_Jump_Even)
		{
			this._isSpeedUpDropDown = false;
			this.RunnerAnimator.speed = 1f;
			this._scene.CameraTrad.KeepTimeSpeed = 1f;
		}
	}

	/// <summary>
	/// Handles back input. RunnerMode may consume the input as a step. Otherwise it energy dashes,
	/// except in collect mode or during break dash, or buffers IS_Back. The drop-down speed-up is
	/// tried after either branch, so pressing back late in a jump speeds up the fall.
	/// </summary>
	public void AttackBehind()
	{
		if (this.DisableBargeBack)
		{
			return;
		}
		if (this.RunnerMode(false))
		{
			this._runnerFX.ChangeLineDustFB();
			return;
		}
		if (this.CanAttack() && !this.DisableBargeBack && !this._isBreakDash && this._scene.CurrentLevel.Mode != MRMode.Collect)
		{
			this.EnergyDash();
		}
		else if (this.NeedExtraControlFlags())
		{
			this._inputState = MRInputState.IS_Back;
		}
		this.DropDownSpeedUpAnimation();
	}

	/// <summary>
	/// Handles front input. It jumps if attacking is allowed, resetting _timeFlag and enabling jump
	/// movement. Otherwise it buffers IS_Front unless an auto jump is running.
	/// </summary>
	public void AttackFront()
	{
		if (this.DisableBargeFront)
		{
			return;
		}
		if (this.RunnerMode(true))
		{
			this._runnerFX.ChangeLineDustFB();
			return;
		}
		if (this.CanAttack() && !this.DisableBargeFront)
		{
			// The talent animator speed is set before the state change, so the jump clip starts at
			// the adjusted speed.
			this.CheckTalentAnimaitorSpeed(MRRunnerState.RS_Jump);
			if (this._scene.CameraTrad != null)
			{
				this._scene.CameraTrad.CameraJumpAnimation();
			}
			this.ChangeState(MRRunnerState.RS_Jump);
			this.CrossFadeState(MRRunnerState.RS_Jump, 0f, 0, 0.1f);
			this._timeFlag = 0f;
			this._conflictFlag = true;
			this._canJumpMove = true;
			MRAudioManager.Instance.playSound(SoundType.Sound_Level_HitNotice, this._scene.MainCamera.gameObject);
		}
		else if (this.NeedExtraControlFlags() && !this._isAutoJump)
		{
			this._inputState = MRInputState.IS_Front;
		}
	}

	private void CheckTalentAnimaitorSpeed(MRRunnerState state)
	{
		if (Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo().Info.Type == TatentType.ActionTime && state == MRRunnerState.RS_Jump)
		{
			this.RunnerAnimator.speed = this._jumpSpeedRate;
		}
		else if (Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo().Info.Type == TatentType.ActionTime && state == MRRunnerState.RS_HurtFromLeft_Huge)
		{
			this.RunnerAnimator.speed = this._recoverSpeedRate;
		}
		else
		{
			this.RunnerAnimator.speed = 1f;
		}
	}

	/// <summary>
	/// Puts animator speed back to 1 once none of the talent-sped states is active.
	/// </summary>
	private void CheckTalentAnimatorSpeedBack()
	{
		if (this._state != MRRunnerState.RS_Jump && this._state != MRRunnerState.RS_Jump_High && this._state != MRRunnerState.RS_HurtFromLeft_Huge && this.RunnerAnimator.speed != 1f)
		{
			this.RunnerAnimator.speed = 1f;
		}
	}

	/// <summary>
	/// Returns true when the movement mode consumes the input. noJump consumes all input and jump
	/// passes it through. In cross mode, front sets StepMode 2 and back sets StepMode 1. Front is
	/// refused at StepCount -2 or below and back at 2 or above. A refused step still returns true.
	/// </summary>
	private bool RunnerMode(bool isFront)
	{
		if (!this._scene.IsMoveScreen())
		{
			return false;
		}
		switch (this._scene.playerControl)
		{
		case PlayerControlType.noJump:
			return true;
		case PlayerControlType.jump:
			return false;
		case PlayerControlType.cross:
			this.Runner.StepDistance = this.Runner.NormalDistance;
			if (isFront)
			{
				if (this._runner.StepMode == -1 || !this._scene.canMove() || this._runner.StepCount <= -2 || this._scene.cameraMode == 0)
				{
					return true;
				}
				this._runner.StepMode = 2;
			}
			else
			{
				if (this._runner.StepMode == -1 || !this._scene.canMove() || this._runner.StepCount >= 2 || this._scene.cameraMode == 0)
				{
					return true;
				}
				this._runner.StepMode = 1;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs after the delay. A front attack hits every other runner on the same track 0 to 5 units
	/// ahead. Each target drops to speed 0 and regains normal speed in 1.5 s at normal / 1.5 per
	/// second. A back attack hurts only the nearest NPC behind.
	/// </summary>
	private IEnumerator DelayForAttack(float time, bool front)
	{
		yield return new WaitForSeconds(time);
		if (front)
		{
			foreach (MRRunnerController controller in this._scene.GetRunnerControllers())
			{
				if (controller.Runner.TrackLine.trackId == this._runner.TrackLine.trackId && controller != this)
				{
					float distance = controller.Runner.MoveUtility.moveLength - this.Runner.MoveUtility.moveLength;
					if (distance < 5f && distance > 0f)
					{
						this._attackBF = true;
						controller.Runner.MinSpeed = 0f;
						controller.Runner.MaxSpeed = controller._normalSpeed;
						controller.Runner.Speed = 0f;
						controller.Runner.Acceleration = controller._normalSpeed / 1.5f;
						controller.HurtStayTime = 0.5f;
						controller.TimeFlag = 2f;
						controller.ChangeState(MRRunnerState.RS_Attack_HurtFromB);
					}
				}
			}
		}
		else
		{
			// The search starts at _attackBDistance and shrinks to each closer NPC found, so only
			// the nearest NPC that is not already hurt or dead is hit.
			MRNPCControllerBase closeController = null;
			float closeDistance = this._attackBDistance;
			foreach (MRNPCControllerBase controller in this._scene.GetNPCControllers())
			{
				if (controller != null && controller.Runner.TrackLine.trackId == this._runner.TrackLine.trackId && controller != this && !controller.IsHurted && !controller.IsDead)
				{
					float distance = this.Runner.MoveUtility.moveLength - controller.Runner.MoveUtility.moveLength;
					if (distance < closeDistance && distance > 0f)
					{
						closeController = controller;
						closeDistance = distance;
					}
				}
			}
			if (closeController != null)
			{
				this._attackBF = true;
				closeController.Hurt(0.5f, true, this._strength, false, 1f);
			}
		}
		yield break;
	}

	/// <summary>
	/// Same nearest-behind search as the back branch of DelayForAttack, but run immediately.
	/// </summary>
	private void DelayAttackBehind()
	{
		MRNPCControllerBase controller = null;
		float distance = this._attackBDistance;
		foreach (MRNPCControllerBase npcController in this._scene.GetNPCControllers())
		{
			if (npcController != null && npcController.Runner.TrackLine.trackId == this._runner.TrackLine.trackId && npcController != this && !npcController.IsHurted && !npcController.IsDead)
			{
				float gap = this.Runner.MoveUtility.moveLength - npcController.Runner.MoveUtility.moveLength;
				if (gap < distance && gap > 0f)
				{
					controller = npcController;
					distance = gap;
				}
			}
		}
		if (controller != null)
		{
			this._attackBF = true;
			controller.Hurt(0.5f, true, this._strength, false, 1f);
		}
	}

	/// <summary>
	/// Hold time grows while attack is held, no attack is running and charging is allowed;
	/// otherwise it resets to zero. The multiplier is 1 below step 1, then 1 + 0.66 × time, then 2
	/// from step 3 on.
	/// </summary>
	protected void checkHoldAttack()
	{
		if (this._isHoldAttack && !this._isAttack && !this.DisableCharegeAttack)
		{
			this._holdAttackTime += Time.deltaTime;
		}
		else
		{
			this._holdAttackTime = 0f;
		}
		if (this.HoldAttackTime >= 0f && this.HoldAttackTime < this.ChargeTime_Step_1)
		{
			this._attackAddition = 1f;
		}
		if (this.HoldAttackTime >= this.ChargeTime_Step_1 && this.HoldAttackTime < this.ChargeTime_Step_3)
		{
			// Example: holding for 1 s inside the middle band gives a multiplier of 1.66.
			this._attackAddition = 1f + this.HoldAttackTime * 0.66f;
		}
		else if (this.HoldAttackTime >= this.ChargeTime_Step_3)
		{
			this._attackAddition = 2f;
		}
		// When not charging, the mask stays visible only if extra strength is active.
		if (this._chargeMask != null)
		{
			if (this._holdAttackTime > 0f)
			{
				this._chargeMask.SetActive(true);
			}
			else if (!this._isAddExtraStrength)
			{
				this._chargeMask.SetActive(false);
			}
			if (this._holdAttackTime > 0f)
			{
				for (int i = 0; i < this._chargeMask.GetComponent<Renderer>().materials.Length; i++)
				{
					if (this._chargeMask.GetComponent<Renderer>().materials[i].HasProperty("_OutlineColour"))
					{
						this._chargeMask.GetComponent<Renderer>().materials[i].SetColor("_OutlineColour", this._defaultColor);
						// The charge level is 0.66 × hold time, clamped to 1, so it reaches full
						// at about 1.52 s.
						this._chargeMask.GetComponent<Renderer>().materials[i].SetFloat("_ChargeLevel", (this.HoldAttackTime * 0.66f >= 1f) ? 1f : (this.HoldAttackTime * 0.66f));
					}
				}
			}
		}
		if (this._scene.CurrentLevel.Mode == MRMode.Special)
		{
			// Special mode scales strength by the level's increment and leaves out _extraStrength.
			// Other modes add _extraStrength as a flat bonus after truncating to int.
			this._strength = (int)((float)this.normalStrength * this._attackAddition * this._scene.SpecialData.MonsterData.StrengthIncrement);
		}
		else
		{
			this._strength = (int)((float)this.normalStrength * this._attackAddition) + this._extraStrength;
		}
		// With extra strength and no charge, the outline is forced red at full level. The colour
		// check keeps this from rewriting materials every frame.
		if (this._isAddExtraStrength && this._chargeMask.activeSelf && this._holdAttackTime <= 0f)
		{
			for (int j = 0; j < this._chargeMask.GetComponent<Renderer>().materials.Length; j++)
			{
				if (this._chargeMask.GetComponent<Renderer>().materials[j].HasProperty("_OutlineColour") && this._chargeMask.GetComponent<Renderer>().materials[j].GetColor("_OutlineColour") != Color.red)
				{
					this._chargeMask.GetComponent<Renderer>().materials[j].SetColor("_OutlineColour", Color.red);
					this._chargeMask.GetComponent<Renderer>().materials[j].SetFloat("_ChargeLevel", 1f);
				}
			}
		}
	}

	/// <summary>
	/// Same hold timer and mask handling as checkHoldAttack, but it sets _isChargeSkill for
	/// ChargeSkillEffect and does not touch strength.
	/// </summary>
	protected void checkHoldSkill()
	{
		if (this._isHoldAttack && !this._isAttack && !this.DisableCharegeAttack)
		{
			this._holdAttackTime += Time.deltaTime;
			if (!this._isChargeSkill)
			{
				this._isChargeSkill = true;
			}
		}
		else
		{
			this._isChargeSkill = false;
			this._holdAttackTime = 0f;
		}
		if (this._chargeMask != null)
		{
			if (this._holdAttackTime > 0f)
			{
				this._chargeMask.SetActive(true);
			}
			else if (!this._isAddExtraStrength)
			{
				this._chargeMask.SetActive(false);
			}
			if (this._holdAttackTime > 0f)
			{
				for (int i = 0; i < this._chargeMask.GetComponent<Renderer>().materials.Length; i++)
				{
					if (this._chargeMask.GetComponent<Renderer>().materials[i].HasProperty("_OutlineColour"))
					{
						this._chargeMask.GetComponent<Renderer>().materials[i].SetColor("_OutlineColour", this._defaultColor);
						this._chargeMask.GetComponent<Renderer>().materials[i].SetFloat("_ChargeLevel", (this.HoldAttackTime * 0.66f >= 1f) ? 1f : (this.HoldAttackTime * 0.66f));
					}
				}
			}
		}
		if (this._isAddExtraStrength && this._chargeMask.activeSelf && this._holdAttackTime <= 0f)
		{
			for (int j = 0; j < this._chargeMask.GetComponent<Renderer>().materials.Length; j++)
			{
				if (this._chargeMask.GetComponent<Renderer>().materials[j].HasProperty("_OutlineColour") && this._chargeMask.GetComponent<Renderer>().materials[j].GetColor("_OutlineColour") != Color.red)
				{
					this._chargeMask.GetComponent<Renderer>().materials[j].SetColor("_OutlineColour", Color.red);
					this._chargeMask.GetComponent<Renderer>().materials[j].SetFloat("_ChargeLevel", 1f);
				}
			}
		}
	}

	/// <summary>
	/// During the race the hold ends unless the runner is in charge state. Outside the race the
	/// mask is hidden.
	/// </summary>
	private void releaseCharge()
	{
		if (this._scene.State == MRRaceState.InRace)
		{
			if (this._state != MRRunnerState.RS_Charge)
			{
				this._isHoldAttack = false;
			}
		}
		else if (this._chargeMask != null && this._chargeMask.activeSelf)
		{
			this._chargeMask.SetActive(false);
		}
	}

	public MRRunnerController.ChargeSkillState MChargeSkillState
	{
		get
		{
			return this._chargeSkillState;
		}
	}

	/// <summary>
	/// Reloads the duration from level info, zeroes both ring offsets and leaves the state at
	/// Charge. It writes sharedMaterial, so every renderer using those materials sees the reset.
	/// </summary>
	private void ResetChargeSkill()
	{
		this.ChargeSkillTime = (float)this._monsterLevelInfo.proSkillTime;
		this._ringMeshVec = Vector2.zero;
		this._ringCastVec = Vector2.zero;
		this._skillRing.RingMesh.sharedMaterial.SetTextureOffset("_MainTex", this._ringMeshVec);
		this._skillRing.RingCastMesh.sharedMaterial.SetTextureOffset("_MainTex", this._ringCastVec);
		this._curChargeTime = 0f;
		this._chargeSkillState = MRRunnerController.ChargeSkillState.Charge;
		this._runnerFX.StopSkillReadyEffect();
	}

	/// <summary>
	/// Adds time only while charging and clamps it to the duration. The ring offset moves by the
	/// same fraction, for example +0.2 for 2 s of a 10 s duration.
	/// </summary>
	public void IncreaseChargeTime(float increaseTime)
	{
		if (this._chargeSkillState == MRRunnerController.ChargeSkillState.Charge)
		{
			this._curChargeTime += increaseTime;
			if (this._curChargeTime > this.ChargeSkillTime)
			{
				this._curChargeTime = this.ChargeSkillTime;
			}
			this._ringMeshVec.x += increaseTime / this.ChargeSkillTime;
		}
	}

	/// <summary>
	/// Per-frame ring update, skipped in boss, time-attack, collect and tutorial modes. In Charge
	/// the ring fills with time. In Full, holding fills the cast ring and then casts. Once the use
	/// particle stops, Cast returns to Charge.
	/// </summary>
	public void ChargeSkillEffect()
	{
		if (this._scene.State == MRRaceState.InRace && this._scene.CurrentLevel.Mode != MRMode.Boss && this._scene.CurrentLevel.Mode != MRMode.TimeAttack && this._scene.CurrentLevel.Mode != MRMode.Collect && this._scene.CurrentLevel.Mode != MRMode.TutorialCutscene && this._skillRing != null)
		{
			if (this._chargeSkillState == MRRunnerController.ChargeSkillState.Charge)
			{
				if (this._curChargeTime < this.ChargeSkillTime)
				{
					this._curChargeTime += Time.deltaTime;
					if (this._curChargeTime >= this.ChargeSkillTime)
					{
						this._curChargeTime = this.ChargeSkillTime;
					}
				}
				// The mesh eases 10% per frame toward the filled fraction. For example, 5 s of a
				// 10 s duration with max x 1 gives a target of 0.5.
				float targetMeshX = this._curChargeTime / this.ChargeSkillTime * this._ringMeshVecMax.x;
				this._ringMeshVec.x = Mathf.Lerp(this._ringMeshVec.x, targetMeshX, 0.1f);
				// Reaching 95% of max counts as full: the ring snaps to max, the particles play
				// and the state becomes Full.
				if (this._ringMeshVec.x >= this._ringMeshVecMax.x * this._deltaChargeRate)
				{
					this._ringMeshVec = this._ringMeshVecMax;
					this._skillRing.RingFullParticle.Play();
					this._chargeSkillState = MRRunnerController.ChargeSkillState.Full;
					this._runnerFX.PlaySkillReadyEffect();
				}
				this._skillRing.RingMesh.sharedMaterial.SetTextureOffset("_MainTex", this._ringMeshVec);
			}
			else if (this._chargeSkillState == MRRunnerController.ChargeSkillState.Full)
			{
				if (this._isChargeSkill)
				{
					if (!this._skillRing.RingCastMesh.gameObject.activeSelf)
					{
						this._skillRing.RingCastMesh.gameObject.SetActive(true);
					}
					// The cast ring's x follows the hold fraction and snaps to max past 95%.
					float targetCastX = this.HoldAttackTime / this.HoldSkillTime * this._ringCastVecMax.x;
					this._ringCastVec.x = Mathf.Lerp(this._ringCastVec.x, targetCastX, 0.1f);
					if (this._ringCastVec.x > this._ringCastVecMax.x * this._deltaChargeRate)
					{
						this._ringCastVec.x = this._ringCastVecMax.x;
					}
					if (this._ringCastVec.x >= this._ringCastVecMax.x * this._deltaChargeRate)
					{
						// After x is nearly full, y fills over the rest of the hold. Example: with
						// HoldSkillRate 0.5 and HoldSkillTime 2, holding 1.5 s gives a target of
						// (1.5 - 1) / 1 = half of max y.
						float targetCastY = (this.HoldAttackTime - MRRunnerController.HoldSkillRate * this.HoldSkillTime) / ((1f - MRRunnerController.HoldSkillRate) * this.HoldSkillTime) * this._ringCastVecMax.y;
						this._ringCastVec.y = Mathf.Lerp(this._ringCastVec.y, targetCastY, 0.1f);
						if (this._ringCastVec.y > this._ringCastVecMax.y * this._deltaChargeRate)
						{
							this._ringCastVec.y = this._ringCastVecMax.y;
						}
					}
					// Both axes must reach max before the skill is cast.
					if (this._ringCastVec.x >= this._ringCastVecMax.x && this._ringCastVec.y >= this._ringCastVecMax.y)
					{
						this._chargeSkillState = MRRunnerController.ChargeSkillState.Cast;
						this.ResetChargeSkill();
						this._skillRing.RingFullParticle.Stop();
						this._skillRing.RingUseParticle.Play();
						this.ReleaseProSkill();
					}
					this._skillRing.RingCastMesh.sharedMaterial.SetTextureOffset("_MainTex", this._ringCastVec);
				}
				else
				{
					// Releasing before the cast eases the cast ring back toward zero while the
					// full particle keeps playing.
					this._ringCastVec.x = Mathf.Lerp(this._ringCastVec.x, 0f, 0.1f);
					this._ringCastVec.y = Mathf.Lerp(this._ringCastVec.y, 0f, 0.1f);
					this._skillRing.RingCastMesh.sharedMaterial.SetTextureOffset("_MainTex", this._ringCastVec);
					if (!this._skillRing.RingFullParticle.isPlaying)
					{
						this._skillRing.RingFullParticle.Play();
					}
				}
			}
			else if (this._chargeSkillState == MRRunnerController.ChargeSkillState.Cast && this._skillRing.RingUseParticle.isStopped)
			{
				this._chargeSkillState = MRRunnerController.ChargeSkillState.Charge;
			}
		}
	}

	/// <summary>
	/// Casts the profession skill without the hold, resetting the ring the same way a completed
	/// cast does.
	/// </summary>
	protected void ReleaseSkillAtOnce()
	{
		this.ResetChargeSkill();
		this._skillRing.RingFullParticle.Stop();
		this._skillRing.RingUseParticle.Play();
		this._runnerFX.StartSkillCastEffect();
		this.ReleaseProSkill();
	}

	/// <summary>
	/// Raycasts from the mouse position and matches by collider name. A collider on any object
	/// whose name equals this GameObject's name also counts.
	/// </summary>
	protected bool CheckClickMonster()
	{
		if (MRScene.Instance.State == MRRaceState.InRace)
		{
			Ray ray = this._scene.MainCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit) && hit.collider != null && hit.collider.name == base.gameObject.name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Charge speed applies only when entering charge from running. It is reverted only if the
	/// affector still equals the charge speed, so a different boost is not overwritten.
	/// </summary>
	private void ChargeChangedEventHandler(object sender, MRRunnerStateChangedEventArgs evt)
	{
		if (evt.controller.isMainRunner)
		{
			if (evt.currentState == MRRunnerState.RS_Charge && evt.oldState == MRRunnerState.RS_Running)
			{
				this._runner.SpeedAffector = this._chargeSpeed;
			}
			else if (evt.oldState == MRRunnerState.RS_Charge && this._runner.SpeedAffector == this._chargeSpeed)
			{
				this._runner.SpeedAffector = 1f;
			}
		}
	}

	public void showWarning()
	{
		if (this._warningTip != null)
		{
			this._warningTip.NeedWarning = true;
		}
	}

	public void hideWarning()
	{
		if (this._warningTip != null)
		{
			this._warningTip.NeedWarning = false;
		}
	}

	/// <summary>
	/// Sets speed rates from the energy value. Below 15 gives 0.7 and 0.5. With 15 or more during
	/// an energy dash it gives 1.5 and 1; below 30 otherwise it gives 0.8 and 1. Example: 20
	/// without a dash gives 0.8. Zero or less stops the runner; runners that are not main always
	/// get 1 and 1.
	/// </summary>
	public void changeSpeed(float value)
	{
		if (this.isMainRunner && value < MRRunnerController.RATE1_ENERGY)
		{
			this._runner.rateSpeed = 0.7f;
			this._runner.rateMoveSpeed = 0.5f;
		}
		else if (this.isMainRunner && value >= MRRunnerController.RATE1_ENERGY && this._isEnergyDash)
		{
			this._runner.rateSpeed = 1.5f;
			this._runner.rateMoveSpeed = 1f;
		}
		else if (this.isMainRunner && value < MRRunnerController.RATE2_ENERGY)
		{
			this._runner.rateSpeed = MRRunnerController.RATE1_SPEED;
			this._runner.rateMoveSpeed = 1f;
		}
		else
		{
			this._runner.rateSpeed = 1f;
			this._runner.rateMoveSpeed = 1f;
		}
		if (this.isMainRunner && value <= 0f)
		{
			this._runner.rateSpeed = 0f;
			this._runner.rateMoveSpeed = 0f;
		}
	}

	/// <summary>
	/// Percentage roll: Random.Range with int bounds returns 0 to 99. A rate of 30 succeeds 30% of
	/// the time, 100 or more always succeeds and 0 never does.
	/// </summary>
	private bool CheckRunnerPassiveSkillRate(int rate)
	{
		if (rate == 0)
		{
			return false;
		}
		int roll = UnityEngine.Random.Range(0, 100);
		return roll < rate;
	}

	public int _exclusiveCount;

	/// <summary>
	/// Public static thresholds and rate used by changeSpeed.
	/// </summary>
	public static float RATE1_SPEED = 0.8f;

	public static float RATE1_ENERGY = 15f;

	public static float RATE2_ENERGY = 30f;

	private Vector3 _startPos;

	private Vector3 _lastPos;

	private Vector3 _recoverPos;

	private string _recoverAnim = string.Empty;

	protected int _effectIndex = -1;

	protected MRInputManager _manager;

	protected bool _recoverFromHurt;

	protected float _dropDownTime = 0.033333335f;

	/// <summary>
	/// Normalized jump-clip window and animator speed used by DropDownSpeedUpAnimation.
	/// </summary>
	protected float _startDropDownTime = 0.6f;

	protected float _endDropDownTime = 0.75f;

	protected float _dropDownSpeed = 1.3f;

	protected float _gCollosionY = 1f;

	public bool _ChaseMusic;

	public string _IdleChaseMusic;

	public static float _attackRestraint = 1f;

	public bool _inSpeedWear;

	public bool _ignorePauseCall;

	protected float _boostSpeed = 10f;

	protected float _speedBoundary = 12f;

	private Vector3 _prePosition = Vector3.zero;

	private Vector3 _curPosition = Vector3.one;

	public bool IsRender = true;

	public bool CanMoveZHor = true;

	public bool IsAutoJumpMonkey;

	public int _comboFlag;

	protected bool _hadBoost;

	public AudioClip[] defendHitAudios;

	private bool _isPreventSkillLimit;

	protected bool _animationSpeddUp;

	protected bool _animationSpeedCheck = true;

	protected float _animationSpeed = 1f;

	protected float _multjumpheight = 3f;

	protected float _multjumpwidth = 4f;

	protected bool _timeBattleStartSpeedUp;

	protected bool _jumpSpeedUp;

	protected bool _dashSpeedBuff;

	protected float _talentRecoverTime = 1.5f;

	/// <summary>
	/// Length of the dash window that DashCountDown closes.
	/// </summary>
	private float _intervalDashTime = 1.5f;

	private bool _isSaved;

	private bool _isFrozeSave;

	protected float _holdAttackTimeStep1 = 0.2f;

	protected float _holdAttackTimeStep2 = 0.4f;

	protected float _holdAttackTimeStep3 = 0.8f;

	protected float _curholdAttackTimeStep_1 = 0.5f;

	protected float _curholdAttackTimeStep_2 = 2f;

	protected float _curholdAttackTimeStep_3 = 3.5f;

	public float HoldSkillRatedefault = 0.5f;

	private float _holdSkillRate = 0.23f;

	public bool IsCge;

	public bool isLeftCge;

	public bool isRightCge;

	protected int _currolLength;

	/// <summary>
	/// Full texture offset of the charge ring; ChargeSkillEffect treats 95% of it as full.
	/// </summary>
	private Vector2 _ringMeshVecMax = new Vector2(1f, 1.5f);

	private float _deltaChargeRate = 0.95f;

	public GameObject _fireEffectObj;

	public GameObject _ghostEffectObj;

}
