/*
 * Runs a boss fire-rain attack: a pool of five lane-bound fire balls is built once, and on each
 * use every lane but one gets a ball that falls from above beside the player and explodes. MRStart
 * builds the pool under the player's parent and hides it. doLogic arms the timers and calls
 * startFireRain, which starts the drop tweens and places each ball's runner on its lane at the
 * player's distance. Each MRUpdate keeps the active balls at the player's speed, ends the skill
 * when the duration runs out, and calls Reset one second later. Each tween ends in ballExplosion,
 * which hurts the player if the ball's lane matches theirs.
 */
using CALVINEX;
using System;
using System.Collections;
using System.Collections.Generic;

public class MRSkillFireRain : MRSkillBase {
	private const int TotalCount = 3;	//火球雨的个数
	/// <summary>
	/// Index i serves as both the pool slot and the track line from GetTrackLine(i), so this count
	/// is also the number of lanes covered.
	/// </summary>
	private int _ballNum = 5;			//火球的个数
	/// <summary>
	/// Both times are multiplied by _skillRate in dropFireRain; at rate 1 a ball waits 0.5 s, falls
	/// for 0.5 s and explodes 1 s after the skill starts.
	/// </summary>
	private float _dropTime = 0.5f;		//掉落时间
	private float _delayTime = 0.5f;  	//延迟时间
	private UnityEngine.GameObject _rainBallRes = null;
	private UnityEngine.GameObject _shadowRes = null;
	private UnityEngine.GameObject _explosionRes = null;
	private UnityEngine.GameObject _fireRain = null;
	/// <summary>
	/// The lists below are filled together in initFireRain and share one index per ball: the lane
	/// holder with its MRRunner, the falling ball, its shadow, the collider and the two particle
	/// arrays.
	/// </summary>
	private List<UnityEngine.GameObject> _rainBallGroup = new List<UnityEngine.GameObject>();
	private List<UnityEngine.GameObject> _dropBallGroup = new List<UnityEngine.GameObject>();
	private List<UnityEngine.GameObject> _ballShadowGroup = new List<UnityEngine.GameObject>();

	private List<UnityEngine.BoxCollider> _rainBallBox = new List<UnityEngine.BoxCollider>();
	private List<UnityEngine.ParticleSystem[]> _ballParticleGroup = new List<UnityEngine.ParticleSystem[]>();
	private List<UnityEngine.ParticleSystem[]> _explosionParticleGroup = new List<UnityEngine.ParticleSystem[]>();
	private int _fireRainCount = 0;
	private bool _useSkill = false;
	/// <summary>
	/// doLogic sets this to the duration plus one second, and moveFireRain calls Reset when it
	/// counts down to zero.
	/// </summary>
	private float _resetTime = 0f;

	private MRScene _scene;
	private MRRunnerController _mainRunnerController;

	/// <summary>
	/// The scene and player controller must be cached before initFireRain, which parents the pool
	/// to the player controller's parent.
	/// </summary>
	public override void MRStart() {
		_scene = MRScene.Instance;
		_mainRunnerController = _scene.GetMainRunnerController();
		skillType = MRSkillType.FireRain;
		initFireRain();
		base.MRStart();
	}

	//创建火球、影子和爆炸
	private void initFireRain() {
		_fireRain = new UnityEngine.GameObject("FireRain");
		_fireRain.transform.parent = _mainRunnerController.transform.parent;
		_fireRain.transform.localPosition = UnityEngine.Vector3.zero;
		_fireRain.transform.localRotation = UnityEngine.Quaternion.identity;
		_fireRain.transform.localScale = UnityEngine.Vector3.one;

		_rainBallRes = MRAssetManager.Instance.Load("Boss01_FireBall_Small") as UnityEngine.GameObject;
		_shadowRes = MRAssetManager.Instance.Load("Fire_FS_Shadow") as UnityEngine.GameObject;
		_explosionRes = MRAssetManager.Instance.Load("Boss_Explosion") as UnityEngine.GameObject;
		// Each holder carries the shadow and explosion at its origin and the ball ten units above
		// it, so the holder's MRRunner moves all three along a lane together.
		for(int i = 0; i < _ballNum; i++) {
			UnityEngine.GameObject barrelParent = new UnityEngine.GameObject("RainBall");
			barrelParent.transform.parent = _fireRain.transform;
			barrelParent.transform.localPosition = UnityEngine.Vector3.zero;
			barrelParent.transform.localRotation = UnityEngine.Quaternion.identity;
			barrelParent.transform.localScale = UnityEngine.Vector3.one;

			UnityEngine.GameObject shadowIns = UnityEngine.GameObject.Instantiate(_shadowRes) as UnityEngine.GameObject;
			shadowIns.transform.parent = barrelParent.transform;
			shadowIns.transform.localPosition = UnityEngine.Vector3.zero;
			shadowIns.transform.localRotation = UnityEngine.Quaternion.identity;
			shadowIns.transform.localScale = UnityEngine.Vector3.one;

			UnityEngine.GameObject explosionIns = UnityEngine.GameObject.Instantiate(_explosionRes) as UnityEngine.GameObject;
			explosionIns.transform.parent = barrelParent.transform;
			explosionIns.transform.localPosition = UnityEngine.Vector3.zero;
			explosionIns.transform.localRotation = UnityEngine.Quaternion.identity;
			explosionIns.transform.localScale = UnityEngine.Vector3.one;


			UnityEngine.GameObject ballIns = UnityEngine.GameObject.Instantiate(_rainBallRes) as UnityEngine.GameObject;
			ballIns.transform.parent = barrelParent.transform;
			ballIns.transform.localPosition = UnityEngine.Vector3.up * 10;
			ballIns.transform.localRotation = UnityEngine.Quaternion.identity;
			ballIns.transform.localScale = UnityEngine.Vector3.one;
			
			var ballRunner = barrelParent.AddComponent<MRRunner>();
			ballRunner.MRStart(_scene);
			ballRunner.runnerType = MRRunnerType.Chaser;

			_rainBallGroup.Add(barrelParent);
			_dropBallGroup.Add(ballIns);
			_ballShadowGroup.Add(shadowIns);
			_rainBallBox.Add(ballIns.GetComponentInChildren<UnityEngine.BoxCollider>());
			var parArr = ballIns.GetComponentsInChildren<UnityEngine.ParticleSystem>();
			foreach (var par in parArr) {
				// Ball particles play on awake so they start when a ball is shown again; explosion
				// particles do not, so they play only from ballExplosion.
				par.playOnAwake = true;
			}
			_ballParticleGroup.Add(parArr);

			var explosionParticleArr = explosionIns.GetComponentsInChildren<UnityEngine.ParticleSystem>();
			foreach (var par in explosionParticleArr) {
				par.playOnAwake = false;
			}
			_explosionParticleGroup.Add(explosionParticleArr);
		}
		// The pool stays hidden until startFireRain shows it.
		_fireRain.SetActive(false);
	}

	private void startFireRain() {
		// Drop tweens start before the root is shown, and every ball is tweened, including the one
		// on the empty lane.
		dropFireRain();
		_fireRain.SetActive(true);
		// Integer Random.Range excludes its upper bound, so with five balls the empty lane is one
		// of 0 to 3; hiding that holder also keeps its ballExplosion from hurting the player.
		int index = UnityEngine.Random.Range(0, _ballNum-1);
		for(int i = 0; i < _ballNum; i++) {
			if(i == index) {
				_rainBallGroup[i].SetActive(false);
			} else {
				// Ball and shadow may still be hidden from the last ballExplosion, because Reset
				// re-enables only the holders.
				if(!_rainBallGroup[i].activeSelf) {
					_rainBallGroup[i].SetActive(true);
				}

				if(!_dropBallGroup[i].activeSelf) {
					_dropBallGroup[i].SetActive(true);
				}
				if(!_ballShadowGroup[i].activeSelf) {
					_ballShadowGroup[i].SetActive(true);
				}

				// The runner is put on lane i and moved forward to the player's current distance
				// so the ball falls beside the player.
				var runner = _rainBallGroup[i].GetComponent<MRRunner>();
				runner.Reset(_scene.GetTrackLine(i));
				runner.ForwardInTrackLine(runner.MoveUtility, _scene.GetTrackLine(i), _mainRunnerController.Distance(), true);
			}
		}
	}

	private void moveFireRain() {
		// This countdown runs even after the skill ends; with a duration of 3 s, skillFnish fires
		// at 3 s and Reset at 4 s.
		if(_resetTime > 0) {
			_resetTime -= UnityEngine.Time.deltaTime;
			if(_resetTime <= 0) {
				Reset();
			}
		}

		if(!_useSkill) {
			return;
		}
		
		// Speed, minimum and maximum are all pinned to the player's speed so the balls keep pace
		// while falling.
		for(int i = 0; i < _ballNum; i++) {
			if(_rainBallGroup[i].activeSelf) {
				var runner = _rainBallGroup[i].GetComponent<MRRunner>();
				runner.Speed = _mainRunnerController.Runner.Speed;
				runner.MinSpeed = runner.MaxSpeed = _mainRunnerController.Runner.Speed;
				runner.ApplySpeed();
			}
		}
		
		// skillFnish here does not clear _useSkill, so speed matching continues until Reset.
		if(curduration > 0f) {
			curduration -= UnityEngine.Time.deltaTime;
			if (curduration <= 0f) {
				skillFnish();
			}
		}
	}

	/// <summary>
	/// Rewinds every ball to ten units up and tweens it down to its holder's origin with a cubic
	/// ease-in; when the fall ends, iTween calls ballExplosion by name on this object with the
	/// ball's index.
	/// </summary>
	private void dropFireRain() {
		for(int i = 0; i < _dropBallGroup.Count; i++) {
			foreach (var par in _ballParticleGroup[i]) {
				if (!par.isPlaying) {
					par.Play();
				}
			}
			_dropBallGroup[i].transform.localPosition = UnityEngine.Vector3.up * 10;
			Hashtable hashtable = iTween.Hash("easeType", iTween.EaseType.easeInCubic, "time", _dropTime * _skillRate, "delay", _delayTime * _skillRate, "position", UnityEngine.Vector3.zero, "islocal", true, 
			                                  "onComplete", "ballExplosion", "onCompleteParams", i, "onCompleteTarget", gameObject);
			iTween.MoveTo(_dropBallGroup[i], hashtable);
		}

	}

	/// <summary>
	/// Always hides the ball and shadow and plays the explosion; damage needs the pool and the
	/// holder to be shown and the holder's lane to equal the player's at the moment of impact.
	/// </summary>
	private void ballExplosion(int index) {
		_dropBallGroup[index].SetActive(false);
		_ballShadowGroup[index].SetActive(false);
		foreach (var par in _explosionParticleGroup[index]) {
			par.Play();
		}
			
		if(_fireRain.activeSelf) {
			if(_rainBallGroup[index].activeSelf) {
				if (_rainBallGroup[index].GetComponent<MRRunner>().TrackLine.trackId == _mainRunnerController.Runner.TrackLine.trackId) {
					_mainRunnerController.MainHurtEvent(null);
				}
			}
		}
	}

	public override void MRUpdate() {
		moveFireRain();
		base.MRUpdate();
	}

	/// <summary>
	/// Re-enables every holder, stops the explosions, zeroes the runner speeds, stops any running
	/// tween and rewinds each ball, then clears the skill state and hides the pool.
	/// </summary>
	public override void Reset() {
		for (int j = 0; j < _ballNum; j++) {
			if (!_rainBallGroup[j].activeSelf) {
				_rainBallGroup[j].SetActive(true);
			}

			foreach (var par in _explosionParticleGroup[j]) {
				par.Stop();
			}
			var runner = _rainBallGroup[j].GetComponent<MRRunner>();
			runner.Speed = 0f;
			runner.MinSpeed = runner.MaxSpeed = 0f;
		}

		foreach (var ball in _dropBallGroup) {
			iTween.Stop(ball);
			ball.transform.localPosition = UnityEngine.Vector3.up * 10;
		}

		_useSkill = false;
		_resetTime = 0f;
		_fireRainCount = 0;
		if(_fireRain.activeSelf) {
			_fireRain.SetActive(false);
		}
		base.Reset();
		StopAllCoroutines();
	}

	/// <summary>
	/// Hands control back to the skill user and manager without calling base.skillFnish.
	/// </summary>
	public override void skillFnish() {
		skillUser.doSkillFinish(skillType);
		canNextSkill = true;
		skillMgr.nextSkill();
		_mainRunnerController.hideWarning();
	}

	public override void excute() {
		base.excute();
	}

	/// <summary>
	/// The timers are set before startFireRain because moveFireRain reads them from the next update
	/// on.
	/// </summary>
	public override void doLogic() {
		_useSkill = true;
		curduration = Duration;
		_resetTime = curduration + 1f;
		_fireRainCount = TotalCount;
		startFireRain();
		base.doLogic();
	}
}
