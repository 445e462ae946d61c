/*
 * Places a breakable obstacle on a track and resolves runner contacts with it. MRStart loads the
 * visual, configures the affector as an Obstacle slowing by 0.66, positions the object along the
 * track line, and caches the animator, legacy animation, particles, item and shadow children and
 * the main runner. SlowSpeed picks an outcome from the runner's state: pass over, smash with score
 * and reward, absorb with a defence charge, or knock over and slow the human main runner. Smashing
 * starts throwReward, which rolls a drop table and spawns pickup chasers for the result. _isWork
 * gates every collision effect and Reset restores it along with the visuals.
 */
using System;
using System.Collections;
using CALVINEX;
using UnityEngine;

public class MRObstacleController : MRTriggerReactor
{
	private const float PICKUPITEMSPEED = 25f;
	private const float ADJUSTDISTANCE = 10f;
	/// <summary>
	/// Drop ids paired by index with _droppercent; the weights sum to 1 and are read as a
	/// cumulative table in throwReward.
	/// </summary>
	private int[] dropIds = { 1001, 1012, 1011 };

	private float[] _droppercent = { 0.6f, 0.3f, 0.1f };

	/// <summary>
	/// TimeAttack levels always drop this id instead of rolling dropIds.
	/// </summary>
	private int coinDropId = 1001;
	private int timeDropId = 1024;

	public StageObjectType type = StageObjectType.ObstacleBarrel;
	private MRScene _scene;
	private GameObject _slowRender;
	GameObject _itemObj;
	GameObject _shadowObj;

	private float _slowFactor = 0.66f;
	public bool _isWork = true;
	private float _speedTime = 1f;
	/// <summary>
	/// throwReward fetches a real drop only for the first _itemCount of its _dropCount rounds; both
	/// are 1, so one drop is rolled.
	/// </summary>
	private int _itemCount = 1;
	private int _dropCount = 1;
	private StageObjectInfo _info;
	private MRSpeedAffector _affector;
	public int TrackId;
	public float Length;
	public float TriggerLength;
	public int _score;
	private float _warningDistance = 15f;
	private MRMoveUtility utility;

	private Animator _animator;
	private Animation _animation;
	private ParticleSystem[] _particle;

	private BoxCollider _box;
	private MRRunner _runner;
	public MRRunner Runner { get { return _runner; } }
	private float _normalSpeed;
	private MRRunnerController _runnerController;

	public int _hurtvalue = 5;

	private bool _hitHurdle;
	private DropInfoMgr mDropInfoMgr;

	public MRSpeedAffector SpeedAffector
	{
		get { return _affector; }
	}

	public float WarningDistance
	{
		get { return _warningDistance; }
	}

	public MRMoveUtility MoveUtility
	{
		get { return utility; }
	}

	public void MRStart()
	{
		_scene = MRScene.Instance;
		mDropInfoMgr = DropInfoMgr.Instance;
		_info = StageObjectInfoMgr.GetInstance().GetInfoByType(type);
		var prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		if (prefab == null)
		{
			prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		}
		_slowRender = (GameObject)UnityEngine.Object.Instantiate(prefab);
		_slowRender.transform.parent = this.transform;
		_slowRender.transform.localPosition = Vector3.zero;
		this._affector = this.GetComponentInChildren<MRSpeedAffector>();
		this._affector.affectFactor = this._slowFactor;
		this._affector.affectType = AffectorType.Obstacle;
		_itemObj = MRHelper.FindInChildren(this.gameObject, "Obstacle_Item", true);
		_shadowObj = MRHelper.FindInChildren(this.gameObject, "DotShadow", true);
		MRTrackLine line = MRScene.Instance.GetTrackLine(TrackId);
		utility = new MRMoveUtility(this.transform, line.StartPoint, TrackId);
		MRTrackSpline spline = line.TrackSpline;
		MRHelper.ForwardInTrackLine(utility, line, Length + TriggerLength);

		if (!MRScene.Instance.IsForward)
		{
			_slowRender.transform.localEulerAngles += 180f * Vector3.up;
		}

		_animator = this.gameObject.GetComponentInChildren<Animator>();
		if (_animator != null)
		{
			// Speed 0 freezes the animator until CollisionKnockOver sets it to 1.
			_animator.speed = 0;
		}
		_animation = this.gameObject.GetComponentInChildren<Animation>();
		if (_animation != null)
		{
			_animation.wrapMode = WrapMode.Once;
			_animation.Stop();
		}
		_particle = this.gameObject.GetComponentsInChildren<ParticleSystem>();
		_runnerController = MRScene.Instance.GetMainRunnerController();
		_runner = _runnerController.Runner;
		_normalSpeed = 8.3f;
		this._score = StageObjectInfoMgr.GetInstance().GetInfoByType(type).Score;
		this._hurtvalue = StageObjectInfoMgr.GetInstance().GetInfoByType(type).HurtValue;
	}

	public void CollisionCameraAnimation()
	{
		// Must be called before CollisionAnimation or CollisionKnockOver, which clear _isWork and
		// would turn this into a no-op.
		if (!_isWork) return;
		if (_scene.CurrentLevel.Mode == MRMode.Boss)
		{
			_scene.CameraLaser.PlayAnimationEvent("Camera_shake");
		}
		else
		{
			_scene.CameraTrad.PlayAnimationEvent("Camera_shake");
		}
	}

	public void CollisionAnimation()
	{
		if (!_isWork) return;
		// Clearing the flag first makes any repeat call return at the guard above.
		_isWork = false;
		if (_itemObj != null && _itemObj.activeSelf)
		{
			_itemObj.SetActive(false);
		}
		if (_shadowObj != null && _shadowObj.activeSelf)
		{
			_shadowObj.SetActive(false);
		}
		foreach (var p in _particle)
		{
			// Stop then Play restarts each burst even if it was still running.
			p.Stop();
			p.Play();
		}
	}

	public void CollisionKnockOver()
	{
		if (!_isWork) return;
		_isWork = false;
		// With an animator the knock-over clip plays at once; without one the item is hidden and
		// the particles burst instead.
		if (_animator != null)
		{
			_animator.speed = 1.0f;
			_animator.CrossFade("KnockOver", 0f, 0, 0f);
		}
		else if (_itemObj != null)
		{
			if (_itemObj.activeSelf)
			{
				_itemObj.SetActive(false);
			}
			foreach (var p in _particle)
			{
				p.Stop();
				p.Play();
			}
		}
		if (_shadowObj != null && _shadowObj.activeSelf)
		{
			_shadowObj.SetActive(false);
		}
	}

	public void CollisionThrowReward()
	{
		if (!_isWork) return;
		StartCoroutine(throwReward());
	}

	public void SlowSpeed(MRRunner runner = null)
	{
		if (!_isWork) return;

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

		// Jumping runners pass over: _hitHurdle is set but nothing else changes and _isWork stays
		// true.
		if (targetController.State == MRRunnerState.RS_Jump || targetController.State == MRRunnerState.RS_Jump_High
		    || targetController.State == MRRunnerState.RS_Jump_Even)
		{
			if (!_hitHurdle)
			{
				_hitHurdle = true;
			}
			return;
		}

		// Dash, blade storm and giant states smash the obstacle once, guarded by _hitHurdle,
		// adding _score. Shake and reward come before CollisionAnimation because both check
		// _isWork, which it clears.
		if (targetController.IsEnergyDash || targetController.State == MRRunnerState.RS_BladeStorm || targetController.State == MRRunnerState.RS_Giant)
		{
			if (!_hitHurdle)
			{
				_hitHurdle = true;
				MRScene.Instance.Counter.CalculateScore(_score, this.transform);
				CollisionCameraAnimation();
				CollisionThrowReward();
				CollisionAnimation();
			}
			return;
		}

		// IsGiant smashes without adding score or setting _hitHurdle; the _isWork checks inside
		// still stop repeats.
		if (targetController.IsGiant)
		{
			CollisionCameraAnimation();
			CollisionThrowReward();
			CollisionAnimation();
			return;
		}


		// A defence charge is spent to break the obstacle without slowing the runner.
		if (targetController.IsHitDefence > 0)
		{
			CollisionCameraAnimation();
			CollisionThrowReward();
			CollisionAnimation();
			targetController.IsHitDefence -= 1;
			return;
		}

		// Ghost runners, or ones whose IsRecover is false, leave the obstacle intact.
		if (targetController.IsGhost || !targetController.IsRecover)
		{
			return;
		}

		// Only a main runner that is not AI is hurt; any other runner falls out with nothing
		// changed and _isWork still true.
		if (targetController.isMainRunner && !targetController.isAI)
		{
			CollisionCameraAnimation();
			CollisionKnockOver();
			targetController.HurtNormalReduceTime = _info.Duration;
			targetController.hurtedTime += 1;

			targetController.ChangeState(MRRunnerState.RS_HurtFromRight_Normal);
			targetController.TimeFlag = _scene._runnerInfos.actionInfos.bargeNormalTime;

			runner.MaxSpeed = _normalSpeed;
			// With the main runner, speed becomes 8.3 × 0.66 = 5.478 and recovers at (8.3 − 5.478)
			// / 1 = 2.822 per second; the score drops by twice _score.
			runner.Speed = _runner.MaxSpeed * this._slowFactor;
			runner.MinSpeed = _runner.Speed;
			runner.Acceleration = (this._normalSpeed - _runner.Speed) / this._speedTime;
			MRScene.Instance.Counter.CalculateScore(-(_score * 2));
		}
	}

	/// <summary>
	/// Adds _score even if _isWork is already false; the reward and break steps still need it true.
	/// </summary>
	public void Hurt()
	{
		MRScene.Instance.Counter.CalculateScore(_score, this.transform);
		CollisionThrowReward();
		CollisionAnimation();
	}

	IEnumerator GeneratePickupChaser(int amount)
	{
		int i = 0;
		while (i < amount)
		{
			MRPickupChaser chaser = MRPickupChaser.GeneratePrefab(transform, StageObjectType.PICKUP_Coin_Chaser);
			// Coin chasers are thrown at the main runner with distance 3, 0.1 seconds apart.
			chaser.Throw(_runner, null, 3.0f);
			yield return new WaitForSeconds(0.1f);
			i++;
		}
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
		_hitHurdle = false;
		_isWork = true;
		if (_animator != null)
		{
			// Crossfading to KnockOver at offset 0 with speed 0 parks the animator at the start of
			// that clip, ready for the next knock-over.
			_animator.CrossFade("KnockOver", 0f, 0, 0f);
			_animator.speed = 0;
		}
		if (_animation != null)
		{
			_animation.Stop();
		}
		if (_itemObj != null && !_itemObj.activeSelf)
		{
			_itemObj.SetActive(true);
		}
		if (_shadowObj != null && !_shadowObj.activeSelf)
		{
			_shadowObj.SetActive(true);
		}
	}

	protected IEnumerator GeneratePickupChaser(int amount, int goodsid)
	{
		int i = 0;
		// Throw distance grows by 1 per chaser up to ADJUSTDISTANCE: 3, 4, … 10, then stays at 10.
		float AdjDistance = 3f;
		StageObjectInfo info = StageObjectInfoMgr.GetInstance().GetInfoById(goodsid);
		while (i < amount)
		{
			MRPickupChaser chaser = MRPickupChaser.GeneratePrefab(transform, info.Type);
			chaser.speed = PICKUPITEMSPEED;

			//튜토리얼일때는 어차피 같은 라인이기때문에..
			//다른레인에서 들어오는 아이템을 막기위해서.
			if ((MRMode.Scenario == _scene.CurrentLevel.Mode || _scene.CurrentLevel.Mode == MRMode.Challenge) 
			    && _scene.CurrentLevel.Rank == 2 && !Singleton<MRData>.Instance.UserProfile.TutorialProfile.completeSkillTutorial)
			{
				chaser.Throw(null, _runner.TrackLine, AdjDistance, this.transform);
			}
			else
			{
				chaser.Throw(null, null, AdjDistance, this.transform);
			}

			if (chaser != null)
			{
				// Each chaser is registered in the scene's PickupChaser list.
				MRScene.Instance.PickupChaser.Add(chaser);
			}
			yield return new WaitForSeconds(0.1f);
			i++;
			
			if (AdjDistance < ADJUSTDISTANCE)
			{
				AdjDistance ++;
			} 
		}
	}
	
	IEnumerator throwReward()
	{
		int i = 0;
		while (i < _dropCount)
		{
			var value = UnityEngine.Random.Range(0f, 1f);
			var dropIndex = 0;
			// Cumulative pick: bounds are 0.6, 0.9, 1.0; a roll of 0.75 fails 0.6 and passes 0.9,
			// picking index 1 (id 1012). A roll not below the last bound leaves index 0.
			for (int j = 0; j < dropIds.Length; j++)
			{
				var percent = 0f;
				for (int k = 0; k <= j; k++)
				{
					percent += _droppercent[k];
				}
				if (value < percent)
				{
					dropIndex = j;
					break;
				}
			}
			// When i is at or past _itemCount the default DropItem is passed on unchanged.
			DropItem item = new DropItem();
			if (i < _itemCount)
			{
				if (_scene.CurrentLevel.Mode == MRMode.TimeAttack)
				{
					item = mDropInfoMgr.GetDropItem(coinDropId, MRScene.Instance.Counter.CurrentCombo);
				}
				else
				{
					item = mDropInfoMgr.GetDropItem(dropIds[dropIndex], MRScene.Instance.Counter.CurrentCombo);
				}
			}
			// Each drop spawns its chasers on a separate coroutine, so drops overlap instead of
			// waiting for one another.
			StartCoroutine(GeneratePickupChaser(item.count, item.goodsid));
			yield return new WaitForSeconds(0.1f);
			i++;
		}
	}
}
