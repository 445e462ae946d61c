/*
 * Handles a runner's rightward input and what happens when the runner collects pickups during a
 * race. MoveRight tries its options in a fixed order: barge a runner, jump a lane, barge an NPC,
 * barge an obstacle, reach two lanes with a long punch, or just move. A giant runner can only
 * blade-storm or move. OnPickup applies the effect for the pickup's type, then fires any skill
 * named in the pickup's info. Random skills show an effect, choose an ability different from the
 * last one, and release it from a one-second coroutine. BladeStormSkill enters a giant state that
 * ends through the named IChangeState1 coroutine, which shares _stateDuration and _nextState with
 * IChangeState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CALVINEX;
using UnityEngine;

public partial class MRRunnerController : MonoBehaviour, IComparable, ISkillUser
{
	public void MoveRight()
	{
		// A StepMode of -1, or a scene that forbids moving, drops the input outright, without even
		// buffering it.
		if (_runner.StepMode == -1 || !_scene.canMove())
		{
			return;
		}
		// When the current state allows neither moving nor barging, the input is kept as IS_Right
		// only if NeedExtraControlFlags agrees; otherwise it is lost.
		if (CanMoveAndBarge(_state))
		{
			MRTrackLine rightLine = _scene.GetRightLine(_runner.TrackLine);
			// The lane two to the right is used only by the long-punch branches, and each of them
			// checks it for null.
			MRTrackLine rightLine2 = _scene.GetRightLine(rightLine);
			MRRunnerController mRRunnerController = null;
			MRNPCControllerBase mRNPCControllerBase = null;
			MRObstacleController mRObstacleController = null;
			// The first matching branch wins. A runner in the adjacent lane is barged before a
			// mid-air jump-move is tried, and jump-moving is skipped under cross control.
			if (rightLine != null && !_isGiant)
			{
				if ((mRRunnerController = CanBarge(rightLine, MRTrackDirection.TD_RIGHT)) != null && !DisableBargeRight)
				{
					BargeToRight(mRRunnerController);
				}
				else if ((_state == MRRunnerState.RS_Jump_High || _state == MRRunnerState.RS_Jump) && _scene.playerControl != PlayerControlType.cross && !DisableBargeRight)
				{
					_canJumpMove = false;
					JumpToLine(rightLine, false);
				}
				else if ((mRNPCControllerBase = CanBargeNPC(rightLine, MRTrackDirection.TD_RIGHT)) != null && !DisableBargeRight)
				{
					BargeToRightNPC(mRNPCControllerBase);
					// With _longPunch above 1, a successful NPC barge also reaches two lanes over.
					// _isLongPunch is set even when no NPC stands there.
					if (rightLine2 != null && _longPunch > 1)
					{
						_isLongPunch = true;
						if ((mRNPCControllerBase = CanBargeNPC(rightLine2, MRTrackDirection.TD_RIGHT)) != null)
						{
							BargeToRightNPC(mRNPCControllerBase);
						}
					}
				}
				else if ((mRObstacleController = CanBargeObstacle(rightLine.trackId, MRTrackDirection.TD_RIGHT)) != null && !DisableBargeRight)
				{
					BargeToRightObstacle(mRObstacleController);
				}
				else if (rightLine2 != null && !DisableBargeRight && _longPunch > 0)
				{
					_isLongPunch = true;
					if ((mRNPCControllerBase = CanBargeNPC(rightLine2, MRTrackDirection.TD_RIGHT)) != null)
					{
						BargeToRightNPC(mRNPCControllerBase);
					}
					else if (!DisableMoveRight && !rightLine.isLock)
					{
						MoveToRight(rightLine);
					}
				}
				else if (!DisableMoveRight && !rightLine.isLock)
				{
					MoveToRight(rightLine);
				}
			}
			else if (_isGiant && rightLine != null && !rightLine.isLock && !DisableMoveRight)
			{
				if (_state == MRRunnerState.RS_BladeStorm)
				{
					BladeStormToRight(rightLine);
				}
				else if (rightLine2 != null && !rightLine2.isLock)
				{
					MoveToRight(rightLine);
				}
			}
		}
		else if (NeedExtraControlFlags())
		{
			_inputState = MRInputState.IS_Right;
		}
	}

	public void OnPickup(MRPickup pickup)
	{
		// Nothing is granted outside InRace or when the pickup object is already inactive.
		if (MRScene.Instance.State != MRRaceState.InRace)
		{
			return;
		}
		if (!pickup.gameObject.activeSelf)
		{
			return;
		}
		if (pickup.pickupType == StageObjectType.PICKUP_AddStamina_01)
		{
			// The tutorial cutscene heals the full HPMax. Elsewhere the heal is HPMax times
			// EffectValue, rounded, so HPMax 200 with EffectValue 0.25 heals 50.
			if (_scene.CurrentLevel.Mode == MRMode.TutorialCutscene)
			{
				RecoverHealth(Mathf.RoundToInt(HPMax));
			}
			else
			{
				RecoverHealth(Mathf.RoundToInt((float)HPMax * pickup.Info.EffectValue));
			}
		}
		else if (pickup.pickupType == StageObjectType.PICKUP_FillStamina_01)
		{
			RecoverHealth(Mathf.RoundToInt((float)HPMax * pickup.Info.EffectValue));
		}
		else if (pickup.pickupType == StageObjectType.PICKUP_DoubleStaminaCost_01)
		{
			// In Special mode this pickup calls LevelUp(0) on the monster data; otherwise it heals
			// a fixed 2.
			if (_scene.CurrentLevel.Mode == MRMode.Special)
			{
				_scene.SpecialData.MonsterData.LevelUp(0);
			}
			else
			{
				RecoverHealth(2);
			}
		}
		else if (pickup.pickupType == StageObjectType.PICKUP_TimeLimit_01)
		{
			float duration = pickup.Info.Duration;
			_scene.Counter.addLeftTimeAttack(duration);
		}
		else if (pickup.pickupType == StageObjectType.PICKUP_Speed_01)
		{
			// In Special mode this calls LevelUp(2) instead of dashing. Attack_Behind and
			// huge-hurt states are first reset to running, and the dash waits 0.1 s or 0.5 s so it
			// starts after the state change. While jumping, no dash is given.
			if (_scene.CurrentLevel.Mode == MRMode.Special)
			{
				_scene.SpecialData.MonsterData.LevelUp(2);
			}
			else if (State == MRRunnerState.RS_Attack_Behind)
			{
				ChangeState(MRRunnerState.RS_Running);
				MRTimerEvent.SetTimer(this, 0.1f, delegate
				{
					_dashController.Dash(MRDashType.Acc2);
				});
			}
			else if (State == MRRunnerState.RS_HurtFromLeft_Huge || State == MRRunnerState.RS_HurtFromRight_Huge)
			{
				ChangeState(MRRunnerState.RS_Running);
				MRTimerEvent.SetTimer(this, 0.5f, delegate
				{
					_dashController.Dash(MRDashType.Acc2);
				});
			}
			else if (State != MRRunnerState.RS_Jump && State != MRRunnerState.RS_Jump_High && State != MRRunnerState.RS_Jump_Even)
			{
				_dashController.Dash(MRDashType.Acc2);
			}
		}
		else if (pickup.pickupType == StageObjectType.PICKUP_BladeStorm_01 && !_isGiant && _scene.State == MRRaceState.InRace)
		{
			PickUpRandomSkill();
		}
		else if (pickup.pickupType == StageObjectType.PICKUP_OneHitKills_01)
		{
			if (_scene.CurrentLevel.Mode == MRMode.Special)
			{
				_scene.SpecialData.MonsterData.LevelUp(1);
			}
		}
		else if (pickup.pickupType == StageObjectType.PICKUP_Jackpot_01)
		{
			// Integer Random.Range excludes its maximum, so the +1 makes Coin inclusive: ExtraCoin
			// 5 and Coin 10 yield 5 to 10. The same count feeds both the counter and
			// GenerateJackpot on the current lane.
			int coins = UnityEngine.Random.Range(pickup.Info.ExtraCoin, pickup.Info.Coin + 1);
			float duration2 = pickup.Info.Duration;
			_scene.Counter.GetJackpot(coins, duration2);
			StartCoroutine(GenerateJackpot(coins, duration2, _runner.TrackLine));
		}
		else if (pickup.pickupType == StageObjectType.PICKUP_Bomb && _isRecover && _state != MRRunnerState.RS_Jump && _state != MRRunnerState.RS_Jump_High && _state != MRRunnerState.RS_Jump_Even && !_isGiant)
		{
			if (!_ishurtedRecover)
			{
				_isRecover = true;
			}
			if (_isRecover)
			{
				_recoverTime = RECOVERTIME;
				Hurt(MRRunnerState.RS_HurtFromLeft_Huge, null, false, false, 20);
				_isRecover = false;
				// If Hurt did not leave the runner in the huge-hurt state and _isHitDefence is
				// negative, _recoverTime becomes -0.2 instead of RECOVERTIME.
				if (_state != MRRunnerState.RS_HurtFromLeft_Huge && _isHitDefence < 0)
				{
					_recoverTime = -0.2f;
				}
			}
		}
		else if (pickup.pickupType == StageObjectType.RandomSkill && _scene.State == MRRaceState.InRace)
		{
			PickUpRandomSkill();
		}
		// This runs after every branch above, so one pickup can both apply its typed effect and
		// fire a skill. Total means no skill. A buff is added only for a nonzero BuffType when the
		// counter exists.
		if (pickup.Info.SkillType != MRSkillType.Total)
		{
			_skillMgr.GetSkillBytype(pickup.Info.SkillType).doLogic();
			if (pickup.Info.BuffType != 0 && _counter != null && _counter.CommonInGame != null)
			{
				_counter.CommonInGame.AddSkillBuff(pickup.Info.BuffType);
			}
		}
	}

	private void PickUpRandomSkill()
	{
		GameObject effectPrefab = Singleton<MRAssetManager>.Instance.Load("PFX_RandomSkill") as GameObject;
		GameObject effect = UnityEngine.Object.Instantiate(effectPrefab);
		// Any earlier child effects under likerunner are destroyed first, so only the new effect
		// remains. Unity defers Destroy to the end of the frame, which keeps childCount stable
		// during the loop.
		for (int i = 0; i < likerunner.transform.childCount; i++)
		{
			UnityEngine.Object.Destroy(likerunner.transform.GetChild(i).gameObject);
		}
		effect.transform.SetParent(likerunner.transform);
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localRotation = Quaternion.identity;
		effect.transform.localScale = Vector3.one;
		ParticleSystem[] componentsInChildren = effect.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particleSystem in componentsInChildren)
		{
			particleSystem.Stop();
			// Stop followed by Play restarts each particle system from its beginning.
			particleSystem.Play();
		}
		AbilityInfo infoByType;
		if (_scene.CurrentLevel.Mode == MRMode.Normal || _scene.CurrentLevel.Mode == MRMode.Challenge)
		{
			// Rank 1 of Normal or Challenge always grants BladeStorm.
			if (_scene.CurrentLevel.Rank == 1)
			{
				infoByType = AbilityInfoMgr.Instance.InfosT[MRSkillType.BladeStorm];
			}
			else
			{
				// The candidates are 1 to Infos.Count, minus the previous pick, so the same skill
				// never comes twice in a row. With 4 infos and a last pick of 2, the choice is
				// among 1, 3 and 4.
				_randomSkillIndexList.Clear();
				for (int j = 1; j <= AbilityInfoMgr.Instance.Infos.Count; j++)
				{
					if (j != _randomSkillIndex)
					{
						_randomSkillIndexList.Add(j);
					}
				}
				_randomSkillIndex = _randomSkillIndexList[UnityEngine.Random.Range(0, _randomSkillIndexList.Count)];
				infoByType = AbilityInfoMgr.Instance.Infos[_randomSkillIndex];
			}
		}
		else
		{
			// Other modes use the same no-repeat choice, without the rank-1 case.
			_randomSkillIndexList.Clear();
			for (int k = 1; k <= AbilityInfoMgr.Instance.Infos.Count; k++)
			{
				if (k != _randomSkillIndex)
				{
					_randomSkillIndexList.Add(k);
				}
			}
			_randomSkillIndex = _randomSkillIndexList[UnityEngine.Random.Range(0, _randomSkillIndexList.Count)];
			infoByType = AbilityInfoMgr.Instance.Infos[_randomSkillIndex];
		}
		GameObject randomPickupFX = MRHelper.FindInChildren(effect, "FX_RandomPickup", false);
		// The chosen ability's RandomOffset drives the effect's _RandomOffset shader value. The
		// skill itself fires later, from the coroutine.
		randomPickupFX.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetFloat("_RandomOffset", infoByType.RandomOffset);
		StartCoroutine(ReleaseSkill(effect, infoByType.AbilityType));
	}

	private IEnumerator ReleaseSkill(GameObject _obj, MRSkillType type)
	{
		// The one-second wait lets the effect play first. Race state is checked again after it,
		// because the race may have ended meanwhile.
		yield return new WaitForSeconds(1f);
		if (_scene.CurrentLevel.Mode == MRMode.Normal || _scene.CurrentLevel.Mode == MRMode.Challenge)
		{
			// On rank 2 before the skill tutorial is complete, MagicBean replaces the chosen skill
			// and the movement locks are lifted. UnLockAbility takes the info ID minus one.
			if (_scene.CurrentLevel.Rank == 2 && _scene.State == MRRaceState.InRace && !Singleton<MRData>.Instance.UserProfile.TutorialProfile.completeSkillTutorial)
			{
				EnableMoveBarge();
				_skillMgr.GetSkillBytype(MRSkillType.MagicBean).doLogic();
				Singleton<MRData>.Instance.UserProfile.UnLockAbility(AbilityInfoMgr.Instance.GetInfoByType(MRSkillType.MagicBean).ID - 1);
				yield break;
			}
		}
		if (_scene.State == MRRaceState.InRace)
		{
			_skillMgr.GetSkillBytype(type).doLogic();
			Singleton<MRData>.Instance.UserProfile.UnLockAbility(AbilityInfoMgr.Instance.GetInfoByType(type).ID - 1);
		}
	}

	private void ReleaseProSkill()
	{
		if (_scene.State == MRRaceState.InRace)
		{
			ChangeState(MRRunnerState.RS_Running);
			// The monster's abilityId is cast straight to MRSkillType.
			_skillMgr.GetSkillBytype((MRSkillType)_monsterProfile.GetMonsterInfo.abilityId).doLogic();
		}
	}

	private void EnableMoveBarge()
	{
		// This acts only in a rank-2 Tutorial race. It clears the main runner's disable flags, and
		// front barging comes back 0.1 s after the rest.
		if (MRScene.Instance.CurrentLevel.RaceType == MRGamePlayType.Tutorial && MRScene.Instance.CurrentLevel.Rank == 2)
		{
			MRScene.Instance.GetMainRunnerController().DisableMoveLeft = false;
			MRScene.Instance.GetMainRunnerController().DisableMoveRight = false;
			MRTimerEvent.SetTimer(MRScene.Instance, 0.1f, delegate
			{
				MRScene.Instance.GetMainRunnerController().DisableBargeFront = false;
			});
			MRScene.Instance.GetMainRunnerController().DisableBargeRight = false;
			MRScene.Instance.GetMainRunnerController().DisableBargeLeft = false;
			MRScene.Instance.GetMainRunnerController().DisableCharegeAttack = false;
			MRScene.Instance.GetMainRunnerController().DisableBargeBack = false;
		}
	}

	private void IChangeState(float duration, MRRunnerState state)
	{
		// Stopping by name before starting by name restarts the timer on each call instead of
		// stacking coroutines. Unity's string StopCoroutine stops only coroutines started with the
		// string overload.
		StopCoroutine("IChangeState1");
		_stateDuration = duration;
		_nextState = state;
		StartCoroutine("IChangeState1");
	}

	private IEnumerator IChangeState1()
	{
		yield return new WaitForSeconds(_stateDuration);
		ChangeState(_nextState);
		// When the timer ends, the runner switches to the stored state and giant mode is cleared,
		// which closes a blade storm.
		_isGiant = false;
	}

	public void pickUpEffect()
	{
		// The mask is shown and pulsed, then hidden after REJUMPTIME.
		if (_pickupMask != null && !_pickupMask.activeSelf)
		{
			_pickupMask.SetActive(true);
		}
		pickupEffectChange(0.25f, 1f);
		if (_pickupMask != null)
		{
			MRTimerEvent.SetTimer(this, REJUMPTIME, delegate
			{
				_pickupMask.SetActive(false);
			});
		}
	}

	public void PickUpFlyCoinEffect()
	{
		// Flying-coin particles play only in SkyMode, and ground coin particles only outside it,
		// so the two never play together.
		if (_scene.State != MRRaceState.SkyMode)
		{
			return;
		}
		foreach (ParticleSystem particleSystem in _pickupCoinFlyParticle)
		{
			particleSystem.Play();
		}
	}

	public void pickUpCoinEffect()
	{
		if (_scene.State == MRRaceState.SkyMode)
		{
			return;
		}
		foreach (ParticleSystem particleSystem in _pickupCoinParticle)
		{
			particleSystem.Play();
		}
	}

	private void PickUpItemEffect()
	{
		if (_pickupMask != null && _pickupMask.activeSelf)
		{
			// The tweened _pickupEffectTime is copied into _ChargeLevel on every mask material
			// while the mask is visible.
			for (int i = 0; i < _pickupmaskRender.GetComponent<Renderer>().materials.Length; i++)
			{
				_pickupmaskRender.GetComponent<Renderer>().materials[i].SetFloat("_ChargeLevel", _pickupEffectTime);
			}
		}
	}

	private void pickupEffectChange(float fromValue, float toValue)
	{
		// The first tween rises from fromValue to toValue in 0.075 s; the second falls back after
		// a 0.075 s delay, making a 0.15 s pulse. Both report through pickupTimeChange by name.
		iTween.ValueTo(base.gameObject, iTween.Hash("from", fromValue, "to", toValue, "time", 0.075f, "onUpdate", "pickupTimeChange", "onCompleteTarget", base.gameObject));
		iTween.ValueTo(base.gameObject, iTween.Hash("from", toValue, "to", fromValue, "time", 0.075f, "delay", 0.075f, "onUpdate", "pickupTimeChange", "onCompleteTarget", base.gameObject));
	}

	public void ChangeChargeColor(bool isActive)
	{
		if (isActive)
		{
			// Activating sets a red outline and a full charge level. Deactivating restores
			// _defaultColor but leaves _ChargeLevel as it was. Both paths write only when material
			// 0 has _OutlineColour.
			_isAddExtraStrength = true;
			_chargeMask.SetActive(true);
			for (int i = 0; i < _chargeMask.GetComponent<Renderer>().materials.Length; i++)
			{
				if (_chargeMask.GetComponent<Renderer>().materials[0].HasProperty("_OutlineColour"))
				{
					_chargeMask.GetComponent<Renderer>().materials[i].SetColor("_OutlineColour", Color.red);
					_chargeMask.GetComponent<Renderer>().materials[i].SetFloat("_ChargeLevel", 1f);
				}
			}
		}
		else
		{
			_isAddExtraStrength = false;
			_chargeMask.SetActive(false);
			for (int j = 0; j < _chargeMask.GetComponent<Renderer>().materials.Length; j++)
			{
				if (_chargeMask.GetComponent<Renderer>().materials[0].HasProperty("_OutlineColour"))
				{
					_chargeMask.GetComponent<Renderer>().materials[j].SetColor("_OutlineColour", _defaultColor);
				}
			}
		}
	}

	private void pickupTimeChange(float value)
	{
		_pickupEffectTime = value;
	}

	public void SetSkillPickupRange(List<StageObjectType> types = null, int range = 1)
	{
		_pickupRange = range;
		// The catcher's box around the runner, range units across and along the lanes (lanes are 2 apart).
		_runner.CoinCatcherBounds = new Bounds(Vector3.zero, new Vector3(range, 2.2f, range));
		// The type filter is rebuilt on every call; null or an empty list leaves it empty, which
		// CheckCatchedPickup treats as accepting all types.
		_canCatchedPickups.Clear();
		if (types != null && types.Count > 0)
		{
			for (int i = 0; i < types.Count; i++)
			{
				_canCatchedPickups.Add(types[i]);
			}
		}
	}

	public bool CheckCatchedPickup(StageObjectType type)
	{
		if (_canCatchedPickups.Count == 0)
		{
			return true;
		}
		for (int i = 0; i < _canCatchedPickups.Count; i++)
		{
			if (type == _canCatchedPickups[i])
			{
				return true;
			}
		}
		return false;
	}

	public bool CheckAutoPickup()
	{
		// Auto pickup needs both the flag set and a positive count.
		if (_autoPick && _autoPickCount > 0)
		{
			return true;
		}
		return false;
	}

	private void UpdateStateOnHead()
	{
		// Only active icons are placed, in the order of _stateOnHeadInfos.
		List<GameObject> list = new List<GameObject>();
		float offset = -1f;
		float spacing = 1f;
		foreach (MRHeadStateInfo stateOnHeadInfo in _stateOnHeadInfos)
		{
			if (stateOnHeadInfo.Obj.activeSelf)
			{
				list.Add(stateOnHeadInfo.Obj);
				offset += spacing;
			}
		}
		// For n visible icons offset ends as (n - 1) * 0.5, which centres the row. With 3 icons the
		// local x values are 1, 0 and -1.
		offset *= 0.5f;
		for (int j = 0; j < list.Count; j++)
		{
			// Each icon is lifted to head height plus _heightOnHead in world space. Its local x
			// and z are then zeroed, and x is set to offset minus j, so the icons step toward
			// lower local x.
			list[j].transform.position = new Vector3(list[j].transform.position.x, _head.transform.position.y + _heightOnHead, list[j].transform.position.z);
			list[j].transform.localPosition = new Vector3(0f, list[j].transform.localPosition.y, 0f);
			list[j].transform.localPosition = new Vector3(list[j].transform.localPosition.x - (float)j * spacing + offset, list[j].transform.localPosition.y, list[j].transform.localPosition.z);
		}
	}

	public void BladeStormSkill(float duration, int trackRange = 1, float scale = 1f)
	{
		_trackAttackRange = trackRange;
		float delayDuration = 0f;
		// Attack_Behind switches to the storm after 0.1 s. Hurt or jumping states wait 0.5 s. Any
		// other state starts the storm at once.
		if (State == MRRunnerState.RS_Attack_Behind)
		{
			ChangeState(MRRunnerState.RS_Running);
			MRTimerEvent.SetTimer(this, 0.1f, delegate
			{
				ChangeState(MRRunnerState.RS_BladeStorm);
				_isGiant = true;
			});
		}
		else if (State == MRRunnerState.RS_HurtFromLeft_Huge || State == MRRunnerState.RS_HurtFromRight_Huge || State == MRRunnerState.RS_Jump || State == MRRunnerState.RS_Jump_Even || State == MRRunnerState.RS_Jump_High)
		{
			ChangeState(MRRunnerState.RS_Running);
			// Only the 0.5 s delay is added to the timer, so in that case the storm still lasts
			// the full duration after it starts.
			delayDuration = 0.5f;
			MRTimerEvent.SetTimer(this, 0.5f, delegate
			{
				ChangeState(MRRunnerState.RS_BladeStorm);
				_isGiant = true;
			});
		}
		else if (State != MRRunnerState.RS_Jump && State != MRRunnerState.RS_Jump_High && State != MRRunnerState.RS_Jump_Even && State != MRRunnerState.RS_HurtFromLeft_Huge && State != MRRunnerState.RS_HurtFromRight_Huge)
		{
			ChangeState(MRRunnerState.RS_BladeStorm);
			_isGiant = true;
		}
		// IChangeState returns the runner to running and clears giant mode once the total time has
		// passed.
		IChangeState(duration + delayDuration, MRRunnerState.RS_Running);
	}
}
