/*
 * Places a hurdle on a track line and resolves what a runner does to it. MRStart must run first:
 * it loads and parents the visual, sets the speed affector to slow by 0.66, moves the object along
 * the line by Length plus TriggerLength, and caches the main runner and controller that SlowSpeed
 * falls back to. SlowSpeed either credits a jump clear or knocks the hurdle over, possibly slowing
 * and penalizing the main runner. _iswork and _clearHurdle keep each outcome to one pass until
 * Reset or RandomReset re-arms them.
 */
using System;
using System.Collections;
using CALVINEX;
using UnityEngine;

public class MRHurdleController : MonoBehaviour
{
	public StageObjectType type = StageObjectType.Hurdle;
	private GameObject _slowRender;

	/// <summary>
	/// Multiplier on the runner's maximum speed after a hit, also written into the speed affector
	/// in MRStart.
	/// </summary>
	private float _slowFactor = 0.66f;
	public bool _iswork = true;
	private float _speedTime = 1f;
	private StageObjectInfo _info;
	private MRSpeedAffector _affector;
	public int TrackId;
	public float Length;
	public float TriggerLength;
	public int _score;
	
	
	private Animation _animation;
	private BoxCollider _box;
	private MRMoveUtility utility;
	public MRSpeedAffector SpeedAffector
	{
		get { return _affector; }
	}
	private MRRunner _runner;
	private float _normalSpeed;
	private MRRunnerController _runnerController;

	/// <summary>
	/// Set on the first jump over this hurdle so the clear is counted and scored once per Reset.
	/// </summary>
	private bool _clearHurdle;

	public MRMoveUtility MoveUtility { get { return utility; } }

	public void MRStart()
	{
		_info = StageObjectInfoMgr.GetInstance().GetInfoByType(type);
		var prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		if (prefab == null)
		{
			prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		}
		_slowRender = (GameObject)UnityEngine.Object.Instantiate(prefab);
		_slowRender.transform.parent = this.transform;
		_slowRender.transform.localPosition = Vector3.zero;
		_slowRender.transform.localRotation = Quaternion.identity;
		this._affector = this.GetComponentInChildren<MRSpeedAffector>();
		this._affector.affectFactor = this._slowFactor;
		this._affector.affectType = AffectorType.Hurdle;
		MRTrackLine line = MRScene.Instance.GetTrackLine(TrackId);
		utility = new MRMoveUtility(this.transform, line.StartPoint, TrackId);
		MRTrackSpline spline = line.TrackSpline;
		MRHelper.ForwardInTrackLine(utility, line, Length + TriggerLength);
		if (!MRScene.Instance.IsForward)
		{
			// When the scene runs backwards the visual is turned half a turn about Y.
			_slowRender.transform.localEulerAngles += 180f * Vector3.up;
		}
		this._animation = this.gameObject.GetComponentInChildren<Animation>();
		this._animation.playAutomatically = false;
		this._runnerController = MRScene.Instance.GetMainRunnerController();
		this._runner = _runnerController.Runner;
		this._normalSpeed = 8.3f;
		this._score = StageObjectInfoMgr.GetInstance().GetInfoByType(type).Score;
	}

	public void CollisionAnimation()
	{
		_animation["Trk01_Hurdle_anmi"].speed = 1;
		_animation.Play("Trk01_Hurdle_anmi");
	}
	
 	public void SlowSpeed(MRRunner runner =null)
 	{
		// A knocked-down hurdle ignores contacts until Reset sets _iswork again.
		if (!_iswork) return;

		MRRunnerController targetController = null;
		if (runner != null)
		{
			targetController = runner.GetController();
		}
		else
		{
			targetController = _runnerController;
			runner = _runner;
		}

		// A jump clears the hurdle: only the first one counts and scores, and _iswork stays true
		// so later contacts are still handled.
		if (targetController.State == MRRunnerState.RS_Jump || targetController.State == MRRunnerState.RS_Jump_High
		    || targetController.State == MRRunnerState.RS_Jump_Even)
		{
			if (!_clearHurdle)
			{
				_clearHurdle = true;
				targetController.clearHurdleNum += 1;
				MRScene.Instance.Counter.checkClearHurdleNum();
				MRScene.Instance.Counter.CalculateScore(_score, this.transform);
			}
			return;
		}

		// Giant runners, or ones whose IsRecover is false, knock the hurdle over with no slowdown
		// or penalty.
		if (targetController.IsGiant || !targetController.IsRecover)
		{
			CollisionAnimation();
			_iswork = false;
			return;
		}


		if (targetController.IsGhost)
		{
			return;
		}

		// A defence charge absorbs the hit: one is spent and the runner keeps its speed.
		if (targetController.IsHitDefence > 0)
		{
			CollisionAnimation();
			_iswork = false;
			targetController.IsHitDefence -= 1;
			return;
		}

		if (targetController.isMainRunner && !targetController.isAI)
		{
			targetController.HurtNormalReduceTime = _info.Duration;
			targetController.hurtedTime += 1;

			targetController.ChangeState(MRRunnerState.RS_HurtFromRight_Normal);
			targetController.TimeFlag = MRScene.Instance._runnerInfos.actionInfos.bargeNormalTime;

			// For the main runner speed becomes 8.3 × 0.66 = 5.478, also used as MinSpeed, and
			// Acceleration (8.3 − 5.478) / 1 = 2.822 brings it back to 8.3.
			runner.MaxSpeed = _normalSpeed;
			runner.Speed = _runner.MaxSpeed * this._slowFactor;
			runner.MinSpeed = _runner.Speed;
			runner.Acceleration = (this._normalSpeed - _runner.Speed) / this._speedTime;
			// A hit costs twice the hurdle's score, e.g. _score 10 gives −20; the AI branch below
			// skips this.
			MRScene.Instance.Counter.CalculateScore(-(_score * 2));
		}
		else if (targetController.isMainRunner && targetController.isAI)
		{
			targetController.HurtNormalReduceTime = _info.Duration;
			targetController.hurtedTime += 1;

			targetController.ChangeState(MRRunnerState.RS_HurtFromRight_Normal);
			targetController.TimeFlag = MRScene.Instance._runnerInfos.actionInfos.bargeNormalTime;

			runner.MaxSpeed = _normalSpeed;
			runner.Speed = _runner.MaxSpeed * this._slowFactor;
			runner.MinSpeed = _runner.Speed;
			runner.Acceleration = (this._normalSpeed - _runner.Speed) / this._speedTime;
		}
		// Every runner reaching here, main or not, knocks the hurdle over and disables it.
		CollisionAnimation();
		_iswork = false;
	}
	
	IEnumerator GeneratePickupChaser(int amount)
	{
		int i = 0;
		while (i < amount)
		{
			MRPickupChaser chaser = MRPickupChaser.GeneratePrefab(transform, StageObjectType.PICKUP_Coin_Chaser);
			chaser.Throw(_runner, null, 0f);
			yield return new WaitForSeconds(0.1f);
			i++;
		}
	}

	/// <summary>
	/// Unlike the jump branch this has no _clearHurdle guard, so each call counts one more clear.
	/// </summary>
	public void AddHurdleClearNum(MRRunner runner)
	{
		runner.GetController().clearHurdleNum += 1;
		MRScene.Instance.Counter.checkClearHurdleNum();
		MRScene.Instance.Counter.CalculateScore(_score, this.transform);
	}

	public void RandomReset()
	{
		MRTrackLine line = MRScene.Instance.GetTrackLine(TrackId);
		MRTrackSpline spline = line.TrackSpline;
		MRMoveUtility util = new MRMoveUtility(this.transform, line.StartPoint, TrackId);
		MRHelper.ForwardInTrackLine(util, line, Length + TriggerLength, true);
		Reset();
	}
	
	public void Reset()
	{
		_iswork = true;
		_clearHurdle = false;
		if (_animation != null)
		{
			// Holding the knock-down clip at speed 0 keeps it still until CollisionAnimation sets
			// speed 1.
			_animation.Play();
			_animation["Trk01_Hurdle_anmi"].speed = 0;
		}
	}
}
