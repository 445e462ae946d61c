using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's state block: the level and its track lines, the runners, NPCs and every collision
/// pair the race checks, the race state machine with its events, and the per-frame race loop.
/// </summary>
public partial class MRScene : MonoBehaviour
{
	/// <summary>
	/// The scene of the running race, set in Awake. It is kept when the scene goes (it then equals
	/// null), so the race objects destroyed after it (MRPickup.OnDestroy) still reach its lists.
	/// </summary>
	public static MRScene Instance { get; private set; }

	/// <summary>
	/// Lanes are two units apart, with lane 2 at x = 0.
	/// </summary>
	private const float TRACKWIDTH = 2f;
	private const float MENUSTAYTIME = 1f;

	#region race state
	private LevelInfo _currentLevel;
	private TrackInfo _currentTrack;
	private MRLevelProfile _levelProfile;
	private MRGamePlayType _gamePlayType;
	private IMRGamePlay _gamePlay;
	private MRRaceState _state = MRRaceState.Pending;
	private bool _isForward = true;
	private float _timeFlag;
	private float _timeScale = 1f;
	private bool _paused;
	private bool _gamePause;
	private int _startCount;
	private int _curRound;
	private int _reviveCount;
	private int _rank;
	private float _menuStayTime = MENUSTAYTIME;
	private bool _affectorShowWarning;
	private bool MenuStay;
	private MREventHandler ns = delegate { };
	#endregion

	#region scene objects
	private GameObject _moveLogicGroup;
	private GameObject _triggersObj;
	private GameObject _gameplayAsset;
	private GameObject _inGameGUI;
	private GameObject _triggersZone;
	private MRModeAssets _modeAssets;
	private bool _noSkyModeAssets = true;
	private Camera _skyModeCamera;
	private Camera _skyBoxCamera;
	private Animator _skyModeCameraAnimator;
	public bool _skyModeCameraAnimationFinish;
	private MRSceneGUI _sceneGUI;
	private MRPrepareGame _prepareGame;
	private MREndStage _endStage;
	private MRFadeInOut _fadeInOut;
	private MRSceneMiniMap _miniMap;
	private MRCrossFadePro _crossFadePro;
	private MRCounter _counter;
	private CameraEffectManager _cameraEffectManager;
	private MRSpecialData _specialData;
	private string _mainRunnerCharacter;
	private MRRunnerController _mainRunnerController;
	private MRRunnerController[] _controllers = new MRRunnerController[0];
	private MRTrackLine[] _trackLines = new MRTrackLine[0];
	private int _triggerDataGroupCount = 1;
	private GameObject pickupFX;
	private MRRunnerEquipment equip;
	#endregion

	#region pools and pairs
	private List<MRRunner> _runners = new List<MRRunner>();
	private List<MRNPCControllerBase> _npcControllers = new List<MRNPCControllerBase>();
	private List<MRPickup> _pickups = new List<MRPickup>();
	private List<MRPickupFly> _pickupFlys = new List<MRPickupFly>();
	private List<MRPickupChaser> _pickupChaser = new List<MRPickupChaser>();
	private List<MRNPCController_AirBalloon> _ariBalloonFlys = new List<MRNPCController_AirBalloon>();
	private List<MRSpeedAffector> _affectors = new List<MRSpeedAffector>();
	private List<MRSlowZoneController> _slowZoneControllers = new List<MRSlowZoneController>();
	private List<MRHurdleController> _hurdles = new List<MRHurdleController>();
	private List<MRObstacleController> _obstacles = new List<MRObstacleController>();
	private List<MRChangeLaneTrigger> _laneTriggers = new List<MRChangeLaneTrigger>();
	private List<MRTrigger> _triggers = new List<MRTrigger>();
	private List<CameraEffectManager> _cameraEffects = new List<CameraEffectManager>();
	private List<MRSkillTentacleTrigger> _skillTentacleTriggers = new List<MRSkillTentacleTrigger>();
	private List<MRTriggerData> _triggerDataZone = new List<MRTriggerData>();
	private List<TriggerGroupInfo> _randomTriggerGroup = new List<TriggerGroupInfo>();
	private List<MRRunnerPair> _pairsNeedCollisionCheck = new List<MRRunnerPair>();
	private List<MRRunnerAffectorPair> _runnerAffectorPairs = new List<MRRunnerAffectorPair>();
	private List<MRRunnerPickupPair> _runnerPickupPairs = new List<MRRunnerPickupPair>();
	private List<MRRunnerPickupPair> _extraPickupPairs = new List<MRRunnerPickupPair>();
	private List<MRRunnerPickupFlyPair> _pickupFlyPairs = new List<MRRunnerPickupFlyPair>();
	private List<MRReactorTriggerPair> _reactorTriggerPairs = new List<MRReactorTriggerPair>();
	private List<MRNPCTriggerPair> _npcTriggerPairs = new List<MRNPCTriggerPair>();
	private List<MRFireBallTriggerPair> _fireballTriggerPairs = new List<MRFireBallTriggerPair>();
	private List<MRFireWallTriggerPair> _firewallTriggerPairs = new List<MRFireWallTriggerPair>();
	private List<MRTsunamiTriggerPair> _tsunamiTriggerPairs = new List<MRTsunamiTriggerPair>();
	private List<MRRocketTriggerPair> _rocketTriggerPairs = new List<MRRocketTriggerPair>();
	private Dictionary<StageObjectType, GameObject[]> _pickupsZone = new Dictionary<StageObjectType, GameObject[]>();
	private Dictionary<StageObjectType, GameObject> _pickupsFX = new Dictionary<StageObjectType, GameObject>();
	#endregion

	#region public fields
	public GameObject mainRunner;
	public GameObject pickupZoneGO;
	public MRRunnerInfos _runnerInfos;
	public bool _skyModeStart;
	public bool InEnding;
	public bool IsLookFromBack;
	public int cameraMode = -1;
	public PlayerControlType playerControl = PlayerControlType.normal;
	public GameObject FlyTrggiersObj;
	public List<MRTrigger> NormalTriggers = new List<MRTrigger>();
	public Dictionary<string, GameObject> RelayBatonRunnerGroup = new Dictionary<string, GameObject>();
	public List<MRMoveUtility> MoveUtilityGroup = new List<MRMoveUtility>();
	#endregion

	#region events
	/// <summary>
	/// Race state changes (MRRaceStateEventArgs); Ended is what takes the race to its results.
	/// </summary>
	public event MREventHandler RaceEventHandler { add { ns += value; } remove { ns -= value; } }
	public event EventHandler<MRRunnersCollidedEventArgs> RunnersCollidedEventHandler;
	public event EventHandler<MRRunnerSlowZoneEventArgs> RunnerSlowZoneEventHandler;

	private void RaceStateEventHandler(object sender, MREventArgs e)
	{
		ns(sender, e);
	}
	#endregion

	#region properties
	public LevelInfo CurrentLevel { get { return _currentLevel; } }
	public MRLevelProfile LevelProfile { get { return _levelProfile; } }
	public MRGamePlayType GamePlayType { get { return _gamePlayType; } }
	public IMRGamePlay GamePlay { get { return _gamePlay; } }
	public MRRaceState State { get { return _state; } set { _state = value; } }
	public bool IsForward { get { return _isForward; } }
	public float TrackWidth { get { return TRACKWIDTH; } }
	public bool GamePause { get { return _gamePause; } set { _gamePause = value; } }
	public bool Paused { get { return _paused; } }
	private int EndRank { get { return _rank; } }
	public int ReviveCount { get { return _reviveCount; } }
	public bool TutorialMode { get { return _gamePlayType == MRGamePlayType.Tutorial; } }
	public GameObject InGameGUI { get { return _inGameGUI; } }
	public MRSceneGUI SceneGUI { get { return _sceneGUI; } }
	public MRPrepareGame PrepareGame { get { return _prepareGame; } }
	public MREndStage EndStage { get { return _endStage; } }
	public MRFadeInOut FadeInOut { get { return _fadeInOut != null ? _fadeInOut : (_fadeInOut = MRFadeInOut.Instance); } }
	public MRCrossFadePro crossFadePro { get { return _crossFadePro; } }
	public Camera MainCamera { get { return MRCameraManager.Instance.MainCamera; } }
	/// <summary>The camera under the main runner that shows its character.</summary>
	public Camera MainCharacterShowCamera
	{
		get
		{
			GameObject go = mainRunner != null ? MRHelper.FindInChildren(mainRunner, "Camera", true) : null;
			return go != null ? go.GetComponent<Camera>() : null;
		}
	}
	public Camera SkyModeCamera { get { return _skyModeCamera; } }
	public MRCameraTradittional CameraTrad { get { return MRCameraManager.Instance.CameraTradittional; } }
	public MRCameraLaser CameraLaser { get { return MRCameraManager.Instance.CameraLaser; } }
	public List<MRPickup> Pickups { get { return _pickups; } }
	public List<MRPickupChaser> PickupChaser { get { return _pickupChaser; } }
	public List<MRRunnerPickupPair> RunnerPickupPairs { get { return _runnerPickupPairs; } }
	public List<MRRunnerPickupPair> ExtraPickupPairs { get { return _extraPickupPairs; } }
	public GameObject GamePlayAsset { get { return _gameplayAsset; } }
	public string MainRunnerCharacter { get { return _mainRunnerCharacter; } }
	public MRSpecialData SpecialData { get { return _specialData; } }
	public int SpecialNpcLevel { get { return _specialData.NpcLevel; } }
	public int SpecialMaxDistance { get { return _specialData.MaxDistance; } set { _specialData.MaxDistance = value; } }
	public int SpecialFadeDistance { get { return _specialData.FadeDistance; } set { _specialData.FadeDistance = value; } }
	#endregion

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// The race loop: race time runs only in race, the game play mode updates every frame, and the
	/// collision pairs are checked only while the race is on; ending and ended are checked last.
	/// </summary>
	void Update()
	{
		if (_paused || _gamePause || _gamePlay == null)
		{
			return;
		}
		_gamePlay.MRUpdate(Time.deltaTime);
		if (_state == MRRaceState.InRace || _state == MRRaceState.SkyMode)
		{
			_timeFlag += Time.deltaTime;
			AddExtraPickup();
			CheckPairs();
		}
		CheckEnding();
		CheckEnded();
	}

	/// <summary>
	/// Leaving the race from a menu: its sequences and music stop; the caller fades and loads
	/// the next scene.
	/// </summary>
	public void Quit()
	{
		StopAllCoroutines();
		StopBackGroundMusic();
	}

	public MRRunnerController GetMainRunnerController()
	{
		return _mainRunnerController;
	}

	public MRRunnerController GetRunnerController(MRRunner runner)
	{
		foreach (MRRunnerController c in _controllers)
		{
			if (c.Runner == runner)
			{
				return c;
			}
		}
		return null;
	}

	public MRRunnerController[] GetRunnerControllers()
	{
		return _controllers;
	}

	/// <summary>
	/// Collects what the gameplay built for this level (lanes, runners, triggers) and starts it:
	/// the lanes sorted by id, the main runner first among the controllers, then the pools.
	/// </summary>
	private void init_internal()
	{
		_isForward = _currentLevel.Mode != MRMode.Collect;
		List<MRTrackLine> lines = new List<MRTrackLine>();
		foreach (GameObject go in Global.TrackLines ?? new GameObject[0])
		{
			if (go != null)
			{
				lines.Add(go.GetComponent<MRTrackLine>());
			}
		}
		lines.Sort();
		_trackLines = lines.ToArray();

		GameObject gameplay = Global.GamePlay != null ? Global.GamePlay : gameObject;
		_controllers = gameplay.GetComponentsInChildren<MRRunnerController>(true);
		_runnerInfos = FindInScene<MRRunnerInfos>();
		_counter = FindInScene<MRCounter>();
		_miniMap = FindInScene<MRSceneMiniMap>();
		_crossFadePro = FindInScene<MRCrossFadePro>();
		_cameraEffectManager = MRCameraManager.Instance.GetComponentInChildren<CameraEffectManager>();
		if (_cameraEffectManager == null)
		{
			_cameraEffectManager = MRCameraManager.Instance.gameObject.AddComponent<CameraEffectManager>();
		}
		if (_endStage == null)
		{
			// The end of the race waits on the end stage being enabled, so a scene without one gets one.
			_endStage = gameObject.AddComponent<MREndStage>();
			_endStage.MRStart();
			_endStage.enabled = false;
		}
		foreach (MRRunnerController c in _controllers)
		{
			if (c.isMainRunner || _mainRunnerController == null)
			{
				_mainRunnerController = c;
			}
		}
		if (_mainRunnerController != null)
		{
			_mainRunnerController.isMainRunner = true;
			mainRunner = _mainRunnerController.gameObject;
			// The main runner sorts first, matching the runner infos, whose main entry is index 0.
			Array.Sort(_controllers, (a, b) => a == _mainRunnerController ? -1 : b == _mainRunnerController ? 1 : 0);
		}
		RunnerInfo[] infos = _runnerInfos != null ? _runnerInfos.runnerInfos : null;
		for (int i = 0; i < _controllers.Length; i++)
		{
			if (infos != null && i < infos.Length)
			{
				_controllers[i].Info = infos[i];
			}
			_runners.Add(_controllers[i].GetComponent<MRRunner>());
		}
		AddRelayBatonModels();
		InitRelayBaton();
		if (_currentLevel.Mode == MRMode.Special)
		{
			_specialData = new MRSpecialData();
			_specialData.Info = GamePlayInfoMgr.GetInstance().getInfoByName(_currentLevel.Gameplay, false);
			_specialData.GroupIndexList = new List<int>();
			_specialData.NpcData = new MRSpecialNPCData();
			_specialData.MonsterData = new MRSpecialMonsterData();
			_specialData.GroupLevel = _specialData.RoundLevel = 1;
			_specialData.NpcLevel = 4;
		}

		// Every runner of the game play, the NPCs' too, gets its move utility.
		foreach (MRRunner runner in gameplay.GetComponentsInChildren<MRRunner>(true))
		{
			runner.MRStart(this);
		}
		foreach (MRRunnerController c in _controllers)
		{
			c.MRStart();
		}
		if (_counter != null)
		{
			_counter.MRStart();
		}
		MRCameraManager.Instance.MRStart();
		if (_crossFadePro != null)
		{
			_crossFadePro.MRStart();
		}
		initPickupZone();
		// The fly pickups come before the game play objects: the fly birds pair with them there.
		if (FlyTrggiersObj != null)
		{
			_pickupFlys.AddRange(FlyTrggiersObj.GetComponentsInChildren<MRPickupFly>(true));
			foreach (MRPickupFly p in _pickupFlys)
			{
				p.MRStart();
			}
			_ariBalloonFlys.AddRange(FlyTrggiersObj.GetComponentsInChildren<MRNPCController_AirBalloon>(true));
			foreach (MRNPCController_AirBalloon b in _ariBalloonFlys)
			{
				b.MRStart();
			}
		}
		AddGameplayObjects(gameplay.transform);
		AddSourceTrigger();
		foreach (MRRunner runner in _runners)
		{
			AddRunnerPairCollisionCheck(runner);
		}
		foreach (MRNPCControllerBase npc in _npcControllers)
		{
			AddRunnerPairCollisionCheck(npc.Runner);
			foreach (MRChangeLaneTrigger t in _laneTriggers)
			{
				_npcTriggerPairs.Add(new MRNPCTriggerPair(npc, t));
			}
		}
		if (_counter != null)
		{
			_counter.GetControllers();
		}
	}

	private T FindInScene<T>() where T : Component
	{
		T found = GetComponentInChildren<T>();
		return found != null ? found : FindObjectOfType<T>();
	}

	/// <summary>
	/// The current monster's model and each relay monster's, loaded by its model name, go under the
	/// main runner under that name, equipped and started, and are recorded for the relay.
	/// </summary>
	private void AddRelayBatonModels()
	{
		MRCharacterProfile profile = MRData.Instance.UserProfile.CharacterProfile;
		List<MRMonsterProfile> monsters = new List<MRMonsterProfile> { profile.CurMonster };
		foreach (MRRelayBatonMonster m in profile.RelayBatonMonsters)
		{
			if (m.MonsterProfile.MonsterID != profile.CurMonster.MonsterID)
			{
				monsters.Add(m.MonsterProfile);
			}
		}
		foreach (MRMonsterProfile monster in monsters)
		{
			string model = monster.GetCurMonsterModel();
			GameObject obj = Instantiate(CALVINEX.MRAssetManager.Instance.Load(model)) as GameObject;
			obj.name = model;
			obj.transform.parent = mainRunner.transform;
			AddMonsterEquipment(obj, monster);
			obj.GetComponent<MRRunnerModelInfo>().MRStart(monster);
			profile.SetRelayBatonMonsterObj(monster, model);
		}
	}

	/// <summary>
	/// The relay-baton models are children of the main runner named after their monster; the
	/// current monster's one is the main runner's character.
	/// </summary>
	private void InitRelayBaton()
	{
		MRCharacterProfile profile = MRData.Instance.UserProfile.CharacterProfile;
		foreach (MRRelayBatonMonster m in profile.RelayBatonMonsters)
		{
			GameObject model = mainRunner != null && m.Monster != null ? MRHelper.FindInChildren(mainRunner, m.Monster, true) : null;
			if (model != null)
			{
				RelayBatonRunnerGroup[m.Monster] = model;
			}
			if (m.MonsterProfile == profile.CurMonster)
			{
				_mainRunnerCharacter = m.Monster;
			}
		}
	}

	/// <summary>The gold and crystals of a pickup that the main runner takes go to the counter.</summary>
	private void PayPickup(Vector3 position, int gold, int crystals)
	{
		if (gold > 0)
		{
			_counter.AddGold(position, gold);
		}
		if (crystals > 0)
		{
			_counter.AddCrystals(position, crystals);
		}
	}

	/// <summary>
	/// Every pair is tested once a frame. Runner pairs raise RunnersCollided; pickups go to the
	/// runner that touches them; affectors raise RunnerSlowZone on entering and leaving and scale
	/// the runner's speed meanwhile (hurdles and obstacles act through their controllers); the
	/// skill projectiles and lane triggers are told of their hits (a fire ball or wall also hurts the
	/// runner it reaches); reactors start and stop with the main runner's distance.
	/// </summary>
	private void CheckPairs()
	{
		foreach (MRRunnerPair p in _pairsNeedCollisionCheck.ToArray())
		{
			p.Sort();
			if (p.CheckCollision() && RunnersCollidedEventHandler != null)
			{
				RunnersCollidedEventHandler(this, p.arg);
			}
		}
		foreach (MRRunnerPickupPair p in _runnerPickupPairs.ToArray())
		{
			// A picked pickup is hidden and pays no more (the catcher's test reads the component's enabled, not Enabled).
			if (p.pickup.gameObject.activeSelf && (p.CheckCollision() || p.CheckCoinCatcherCollision() || p.CheckCoinAutoPickCollision()))
			{
				p.controller.OnPickup(p.pickup);
				if (p.controller == _mainRunnerController)
				{
					PayPickup(p.pickup.transform.position, p.pickup.PickupGold, p.pickup.PickupCrystals);
				}
				p.pickup.Picked(p.controller);
			}
		}
		foreach (MRRunnerPickupFlyPair p in _pickupFlyPairs.ToArray())
		{
			if (p.CheckCollision())
			{
				PayPickup(p.pickup.transform.position, p.pickup.PickupGold, p.pickup.PickupCrystals);
				p.pickup.Picked(_mainRunnerController);
			}
		}
		// A special-mode segment's objects go at its level-up, and their pairs with them.
		_runnerAffectorPairs.RemoveAll(p => p.affector == null);
		foreach (MRRunnerAffectorPair p in _runnerAffectorPairs.ToArray())
		{
			if (p.CheckCollision())
			{
				AffectorCollided(p);
			}
		}
		CheckShowWarning(_runnerAffectorPairs.Exists(p => p.runner == _mainRunnerController.Runner && !p.moveIn && p.CheckFrontCollision()));
		foreach (MRFireBallTriggerPair p in _fireballTriggerPairs.ToArray())
		{
			if (p.enabled && p.CheckCollision()) { p.enabled = false; p.fireballController.CollidedWithTrigger(p); p.runner.GetController().MainHurtEvent(p.fireballController.Runner); }
		}
		foreach (MRFireWallTriggerPair p in _firewallTriggerPairs.ToArray())
		{
			if (p.enabled && p.CheckCollision()) { p.enabled = false; p.fireballController.CollidedWithTrigger(p); p.runner.GetController().MainHurtEvent(p.fireballController.Runner); }
		}
		foreach (MRTsunamiTriggerPair p in _tsunamiTriggerPairs.ToArray())
		{
			if (p.enabled && p.CheckCollision()) { p.enabled = false; p.tsunamiController.CollidedWithTrigger(p); }
		}
		foreach (MRRocketTriggerPair p in _rocketTriggerPairs.ToArray())
		{
			if (p.enabled && p.rocketController.HP > 0 && p.CheckCollision()) { p.enabled = false; p.rocketController.CollidedWithRocketTrigger(p); }
		}
		foreach (MRNPCTriggerPair p in _npcTriggerPairs.ToArray())
		{
			if (p.enabled && p.CheckCollision())
			{
				p.enabled = false;
				p.npcController.CollidedWithTrigger(p.trigger);
			}
		}
		foreach (MRReactorTriggerPair p in _reactorTriggerPairs.ToArray())
		{
			if (!p.triggered && p.CheckActive(_mainRunnerController, _isForward))
			{
				p.StartTrigger();
			}
			else if (p.triggered && !p.endTriggered && p.CheckInactive(_mainRunnerController, _isForward))
			{
				p.StopTrigger();
			}
		}
	}

	/// <summary>
	/// Pairs a runner with every runner controller for the collision check; MRRunnerPair's equality
	/// ignores order, so a pair is never added twice.
	/// </summary>
	public void AddRunnerPairCollisionCheck(MRRunner runner)
	{
		foreach (MRRunnerController c in _controllers)
		{
			MRRunnerPair pair = new MRRunnerPair(c.Runner, runner);
			if (c.Runner != runner && !_pairsNeedCollisionCheck.Contains(pair))
			{
				_pairsNeedCollisionCheck.Add(pair);
			}
		}
	}

	private void AffectorCollided(MRRunnerAffectorPair p)
	{
		MRSpeedAffector affector = p.affector;
		bool moveIn = p.moveIn && !p.moveOut;
		if (affector.affectType == AffectorType.Hurdle || affector.affectType == AffectorType.Obstacle)
		{
			if (moveIn)
			{
				Transform owner = affector.transform.parent.parent;
				if (affector.affectType == AffectorType.Hurdle) owner.GetComponent<MRHurdleController>().SlowSpeed(p.runner);
				else owner.GetComponent<MRObstacleController>().SlowSpeed(p.runner);
			}
			return;
		}
		p.runner.SpeedAffector = moveIn ? affector.affectFactor : 1f;
		if (RunnerSlowZoneEventHandler != null)
		{
			MRRunnerSlowZoneEventArgs e = new MRRunnerSlowZoneEventArgs();
			e.runner = p.runner;
			e.type = affector.affectType;
			e.moveIn = moveIn;
			e.moveOut = !moveIn;
			e.isFirstMoveIn = p.isFirstMoveIn;
			RunnerSlowZoneEventHandler(this, e);
		}
	}

	/// <summary>
	/// Sky mode: the sky camera takes over, the in-race UI hides, the fly pickups and balloons start, and the race
	/// state becomes SkyMode until FinishSkyMode puts it back in race.
	/// </summary>
	public void StartSkyMode()
	{
		if (_noSkyModeAssets || _state != MRRaceState.InRace)
		{
			return;
		}
		SetHideUIInSkyMode(false);
		ChangeSceneToExtraMode(MRRaceState.SkyMode);
		_skyModeStart = true;
		foreach (MRPickupFly p in _pickupFlys)
		{
			p.StartPickupFly();
		}
		foreach (MRNPCController_AirBalloon b in _ariBalloonFlys)
		{
			b.StartSpawn();
		}
	}

	public void FinishSkyMode()
	{
		if (_state != MRRaceState.SkyMode)
		{
			return;
		}
		_skyModeStart = false;
		_skyModeCameraAnimationFinish = true;
		ChangeSceneToExtraMode(MRRaceState.InRace);
		SetHideUIInSkyMode(true);
	}

	/// <summary>
	/// Switches the sky mode assets and camera on for SkyMode and off for any other state, and
	/// tells the listeners when the race state changes.
	/// </summary>
	private void ChangeSceneToExtraMode(MRRaceState state)
	{
		bool sky = state == MRRaceState.SkyMode;
		if (_modeAssets != null)
		{
			foreach (GameObject go in _modeAssets.SkyModeAssets)
			{
				if (go != null) go.SetActive(sky);
			}
		}
		if (_skyModeCamera != null)
		{
			_skyModeCamera.enabled = sky;
		}
		if (_skyBoxCamera != null)
		{
			_skyBoxCamera.enabled = sky;
		}
		if (_state != state)
		{
			MRRaceStateEventArgs e = new MRRaceStateEventArgs();
			e.oldState = _state;
			e.currentState = state;
			_state = state;
			RaceStateEventHandler(this, e);
		}
	}

	private void SetHideUIInSkyMode(bool show)
	{
		if (_inGameGUI != null)
		{
			_inGameGUI.SetActive(show);
		}
		SetHideMiniMap(show);
	}

	public void SetHideMiniMap(bool show)
	{
		if (_sceneGUI != null && _sceneGUI.MinimapPanel != null)
		{
			_sceneGUI.MinimapPanel.SetActive(show && _sceneGUI.enableMinimap);
		}
	}

	/// <summary>
	/// Special mode: the built trigger groups go back under TriggersZone, available again.
	/// </summary>
	private void RecycleTriggerData()
	{
		foreach (MRTriggerData data in _triggerDataZone)
		{
			if (data != null && data.TriggerGroupObj != null && _triggersZone != null)
			{
				data.TriggerGroupObj.transform.parent = _triggersZone.transform;
				data.TriggerGroupObj.transform.localPosition = Vector3.zero;
				data.TriggerAvailable = true;
			}
		}
	}

	/// <summary>
	/// A special-mode lap is over: its trigger groups are recycled (the runner levels up next).
	/// </summary>
	public void ResetTriggerDataZone()
	{
		RecycleTriggerData();
	}
}
