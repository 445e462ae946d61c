/*
 * Drives one race scene in this partial class, from setting up pooled pickups, the GUI, the
 * gameplay mode and the music through starting, pausing, resetting and restarting a race. Start
 * resolves the level, track, GUI and helper components, then either plays music or, when
 * Global.FadeReset is set, waits and calls Restart. Restart calls Reset, which returns every
 * controller, trigger, pickup, effect and counter to its initial state, and then StartRace, which
 * runs the RaceReady countdown and ends by calling _prepareGame.StartPrepare. When the prepare
 * stage reports back for the main runner through HandlerRaceEvent, the race moves in. The lookup
 * methods at the end filter the shared runner, NPC, obstacle and track-line collections by track
 * id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CALVINEX;

/// <summary>
/// The main class handles the GAME SCENE which Player controlls MonsterRunner to finish the whole game. 
/// <para>Implement <see cref="MREventArgs">IMREvent</see> interface to deal with all kinds of events. </para>
/// </summary>
public partial class MRScene : MonoBehaviour {
	//Pickup系統的資源建構
	public void addPickupZone(StageObjectType type,int num = 1){
		// The array is stored under pickupInfo.Id rather than under the type argument, so the two
		// must match for later lookups by type to find it.
		StageObjectInfo pickupInfo = StageObjectInfoMgr.GetInstance().GetInfoByType(type);
		GameObject[] tempPickups = new GameObject[num];
		for( int i = 0 ; i < num ; i++ )
		{
			// If the first Load returns null, it is tried once more before the prefab is
			// instantiated.
			GameObject go = MRAssetManager.Instance.Load(pickupInfo.Prefab) as GameObject;
			if( go == null )
			{
				go = MRAssetManager.Instance.Load(pickupInfo.Prefab) as GameObject;
			}
			GameObject ins = (GameObject.Instantiate(go) as GameObject); 
			ins.transform.parent = pickupZoneGO.transform;
			// Every pooled instance starts inactive; getPickUpObjectByType treats inactive as
			// free.
			ins.SetActive(false);
			tempPickups[i] = ins;
		}
		// Calling again for a type already pooled appends instead of replacing. For example, 50
		// existing coins plus num 5 gives a 55-slot array: the old ones are copied to 0..49 and
		// the new ones go to 50..54.
		if(_pickupsZone.ContainsKey((StageObjectType)pickupInfo.Id)){
			int count = _pickupsZone[(StageObjectType)pickupInfo.Id].Length;
			GameObject[] temp = new GameObject[count + num];
			_pickupsZone[(StageObjectType)pickupInfo.Id].CopyTo(temp,0);
			for(int k = 0;k < num;k++ ){
				temp[k + count] = tempPickups[k];
			}
			_pickupsZone[(StageObjectType)pickupInfo.Id] = temp;
		}else{
			this._pickupsZone[(StageObjectType)pickupInfo.Id] = tempPickups;
		}
		initPickupFX(pickupInfo);
	}
	//Pickup系統的資源建構
	public void initPickupZone()
	{
		// Parent objects for the pickup pool and its effects, both placed under this scene object.
		pickupZoneGO = new GameObject("pickupZone");
		pickupFX = new GameObject("pickupFX");
		pickupZoneGO.transform.parent = gameObject.transform;
		pickupFX.transform.parent = gameObject.transform;
		GameObject[] tempPickups = null;
		// Per-type pool sizes come from the config keyed by the level's Gameplay name; without
		// one, a fixed set of types and counts is used.
		Dictionary<int, PickupZoneInfo> data = PickupZoneInfoMgr.GetInstance().GetPickupZoneByKey(CurrentLevel.Gameplay);
		if(data == null){
			addPickupZone(StageObjectType.PICKUP_Coin_01,50);
			addPickupZone(StageObjectType.PICKUP_Coin_Chaser,50);
			addPickupZone(StageObjectType.PICKUP_AddStamina_01,5);
			addPickupZone(StageObjectType.PICKUP_Crystal_01,5);
			addPickupZone(StageObjectType.PICKUP_Speed_01,5);
			addPickupZone(StageObjectType.PICKUP_FillStamina_01,5);
			// This second call for AddStamina appends through addPickupZone, so that type ends up
			// with 10 instances.
			addPickupZone(StageObjectType.PICKUP_AddStamina_01,5);
			addPickupZone(StageObjectType.PICKUP_BladeStorm_01,5);
			return;
		}
		StageObjectType objectType = 0;
		foreach( var d in data){
			objectType = (StageObjectType)d.Key;
			StageObjectInfo pickupInfo = StageObjectInfoMgr.GetInstance().GetInfoByType(objectType);
			initPickupFX(pickupInfo);
			tempPickups = new GameObject[d.Value.ObjectNum];
			for( int i = 0 ; i < d.Value.ObjectNum ; i++ )
			{
				GameObject go = MRAssetManager.Instance.Load(pickupInfo.Prefab) as GameObject;
				if(go == null){
					go = MRAssetManager.Instance.Load(pickupInfo.Prefab) as GameObject;
					if(go == null)
						go = MRAssetManager.Instance.Load(pickupInfo.Prefab) as GameObject;
				}
				GameObject ins = (GameObject.Instantiate(go) as GameObject); 
				ins.transform.parent = pickupZoneGO.transform;
				ins.SetActive(false);
				tempPickups[i] = ins;
			}
			// Unlike addPickupZone, this assignment replaces any array already stored for the
			// type.
			this._pickupsZone[objectType] = tempPickups;
			tempPickups = null;
			initPickupFX(pickupInfo);
		}
	}
	void Start()
	{
		_modeAssets = MRModeAssets.Instance;
		//SkyMode stuffs
		if (_modeAssets != null)
		{
			_noSkyModeAssets = false;
			for (int i = 0; i < _modeAssets.SkyModeAssets.Count; ++i)
			{
				// Each sky mode asset is searched in turn, so if several contain a camera, the
				// last one found wins.
				GameObject skyModeCameraGO = MRHelper.FindInChildren(_modeAssets.SkyModeAssets[i], "Camera_SM", true); 
				if (skyModeCameraGO != null)
				{
					_skyModeCamera = skyModeCameraGO.GetComponent(typeof(Camera)) as Camera;
					_skyModeCameraAnimator = skyModeCameraGO.GetComponent (typeof(Animator)) as Animator;
				}
				GameObject skyModeCameraBoxGO = MRHelper.FindInChildren(_modeAssets.SkyModeAssets[i], "Camera_SkyBox_SM", true); 
				if (skyModeCameraBoxGO != null)
				{
					_skyBoxCamera = skyModeCameraBoxGO.GetComponent(typeof(Camera)) as Camera;
				}
			}
		}

		_currentLevel = Global.selectedLevel;
		_currentTrack = TrackInfoMgr.GetInstance().GetTrackById(_currentLevel.Track);
		_levelProfile = MRData.Instance.UserProfile.GetLevelProfile(_currentLevel);
		_moveLogicGroup = MRHelper.FindInChildren(MRData.Instance.gameObject, "MoveLogicGroup", true);
        // Level, track, profile and the shared MoveLogicGroup/Triggers objects are resolved here
        // before init_internal and the gameplay mode use them.
        _triggersObj = MRHelper.FindInChildren(MRData.Instance.gameObject, "Triggers", true);
		_gamePlayType = _currentLevel.RaceType;
		_gameplayAsset = MRHelper.FindInChildren(MRData.Instance.gameObject, _currentLevel.Gameplay, false);

		string inGameGUIName = MRHelper.getInGameGUI();
		MRPoolLevel poolLevel = GameObject.FindObjectOfType<MRPoolLevel>();

		if(poolLevel != null)
        {
            // A pooled GUI is reused when the pool holds one; otherwise the prefab is loaded and
            // instantiated. In both cases it sits at height 1000, away from the track.
            _inGameGUI = poolLevel.Find(inGameGUIName);
		}
		
		if (_inGameGUI != null)
		{
			GameObject parent = new GameObject(inGameGUIName);
			_inGameGUI.transform.position = new Vector3(0f, 1000f, 0f);
			_inGameGUI.transform.rotation = Quaternion.identity;
			_inGameGUI.transform.parent = parent.transform;
			_inGameGUI.SetActive(true);
		}
		else
		{
			GameObject go = MRAssetManager.Instance.Load(inGameGUIName) as GameObject;
			if(go == null){
				go = MRAssetManager.Instance.Load(inGameGUIName) as GameObject;
			}
			_inGameGUI = GameObject.Instantiate(go, new Vector3(0, 1000, 0), Quaternion.identity) as GameObject; 
		}

		_sceneGUI = MRCameraManager.Instance.GetComponent<MRSceneGUI>();
		_sceneGUI.MRStart();
		_prepareGame = GetComponent<MRPrepareGame>();
		_prepareGame.MRStart();

		// Removing the handler before adding it keeps it subscribed exactly once if Start runs for
		// a reused prepare component.
		_prepareGame.PrepareEventHandler -= new MREventHandler(HandlerRaceEvent);
		_prepareGame.PrepareEventHandler += new MREventHandler(HandlerRaceEvent);

		// ending stage
		_endStage = GetComponentInChildren<MREndStage>();
		if (_endStage != null)
		{
			_endStage.MRStart();
			_endStage.enabled = false;
		}

		// create TrackLine
		init_internal();

		// The race begins in Foreplay1; StartPendingShow moves it to Foreplay2 and StartRace to
		// Starting.
		_state = MRRaceState.Foreplay1;

		// Game Play Stuffs
		switch (_gamePlayType)
		{
			case MRGamePlayType.NormalRace:
				_gamePlay = new MRNormalRace();
				GameObject normalRaceCamObj = MRHelper.FindInChildren(mainRunner, "Camera", false);
				if (normalRaceCamObj != null)
				{
					// In a normal race, the camera object inside the main runner is turned off.
					normalRaceCamObj.gameObject.SetActive(false);
				}
				break;
			case MRGamePlayType.BossBattle:
				_gamePlay = new MRBossBattle();
				break;
			case MRGamePlayType.Tutorial:
				_gamePlay = new MRTutorial();
				break;
		}

		_gamePlay.SetScene(this);
		_gamePlay.MRStart();
		if (_miniMap != null)
		{
			_miniMap.MRStart();
		}

		// state:leaving
		_sceneGUI.LeavingGUI();


		// Fade Effect
		if(_fadeInOut == null) {
			_fadeInOut = MRFadeInOut.Instance;
			if(_currentLevel.Mode == MRMode.Special){
				// The special fade callbacks are hooked only for Special mode, again removed first
				// to avoid a double subscription.
				_fadeInOut.onSpecialFadeIn -= new FadeCallback(SpecialFadeIn);
				_fadeInOut.onSpecialFadeIn += new FadeCallback(SpecialFadeIn);
				_fadeInOut.onSpecialFadeOut -= new FadeCallback(SpeicalFadeOut);
				_fadeInOut.onSpecialFadeOut += new FadeCallback(SpeicalFadeOut);
			}
		}
		
		// A pending fade reset hands off to FadeReset, which restarts the race and with it the
		// music; otherwise music starts here.
		if (Global.FadeReset) {
			StartCoroutine (FadeReset());
		} else {
			PlayBackGroundMusic();
		}

		Resources.UnloadUnusedAssets();
	}

	IEnumerator FadeReset()
	{
		// Scaled time, so it stalls while PauseGame holds timeScale at 0.
		yield return new WaitForSeconds(0.5f);
		Global.FadeReset = false;
		if(_fadeInOut == null) {
			_fadeInOut = MRFadeInOut.Instance;
		}
		_fadeInOut.pause = false;
		Restart();
	}

	private void PlayBackGroundMusic(bool isRestart=false)
	{
		// Chapters 1 to 4 pick their stage track; any other chapter id falls back to the stage 1
		// track.
		switch(CurrentLevel.ParentChapter.Id){
		case 1:
			MRAudioManager.Instance.playMusic(MusicType.Music_Stage01, MainCamera.gameObject,isRestart);
			break;
		case 2:
			MRAudioManager.Instance.playMusic(MusicType.Music_Stage02, MainCamera.gameObject,isRestart);
			break;
		case 3:
			MRAudioManager.Instance.playMusic(MusicType.Music_Stage03, MainCamera.gameObject,isRestart);
			break;
		case 4:
			MRAudioManager.Instance.playMusic(MusicType.Music_Stage04, MainCamera.gameObject,isRestart);
			break;
		default:
			MRAudioManager.Instance.playMusic(MusicType.Music_Stage01, MainCamera.gameObject,isRestart);
			break;
		}
	}

	public void StopBackGroundMusic()
	{
		// Uses the same chapter-to-track mapping as PlayBackGroundMusic, so it stops the track
		// that was started.
		switch(CurrentLevel.ParentChapter.Id){
		case 1:
			MRAudioManager.Instance.StopMusic(MusicType.Music_Stage01, MainCamera.gameObject);
			break;
		case 2:
			MRAudioManager.Instance.StopMusic(MusicType.Music_Stage02, MainCamera.gameObject);
			break;
		case 3:
			MRAudioManager.Instance.StopMusic(MusicType.Music_Stage03, MainCamera.gameObject);
			break;
		case 4:
			MRAudioManager.Instance.StopMusic(MusicType.Music_Stage04, MainCamera.gameObject);
			break;
		default:
			MRAudioManager.Instance.StopMusic(MusicType.Music_Stage01, MainCamera.gameObject);
			break;
		}
	}

	public void AddSkillTentacleTrigger(MRSkillTentacleTrigger trigger) {
		_skillTentacleTriggers.Add (trigger);
	}

	public GameObject getPickUpFXByType(StageObjectType objectType) {
		GameObject goReturn = null;
		// Returns null when no effect was registered for the type; otherwise returns the single
		// shared effect object, activating it first.
		if(!_pickupsFX.ContainsKey(objectType)){
			return goReturn;	
		}
		if(_pickupsFX[objectType].activeSelf == false){
			_pickupsFX[objectType].SetActive(true);
		}
		goReturn = _pickupsFX[objectType];
		return goReturn;
	}

	public GameObject getPickUpObjectByType(StageObjectType objectType)
	{   
		GameObject goReturn = null;
		// Pool lookup: hands out and activates the first inactive instance. It returns null for an
		// unknown type or when every instance is in use, and an instance becomes free again only
		// once it is deactivated.
		if(!_pickupsZone.ContainsKey(objectType)){
			return goReturn;	
		}
		GameObject[] temp = _pickupsZone[objectType];
		if(temp != null){
			foreach(GameObject g in temp){
				if(g.activeSelf != true){
					g.SetActive(true);
					goReturn = g;
					break;
				}
			}
		}
		return goReturn;
	}

	public void Reset()
	{
		// Converts the profile's selected character id into the in-game monster index by adding
		// MONSTER_INDEX_START.
		Global.InGameSelectMonster = MRData.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START; // Optimization.
		PlayBackGroundMusic(true);

		// Stops any running RaceReady or FadeReset before the state is rebuilt.
		StopAllCoroutines();
		_gamePause = false;
		// The sky mode UI is restored while _state still says SkyMode, before it is overwritten
		// with Pending.
		if (_state == MRRaceState.SkyMode) {
			SetHideUIInSkyMode(true);
		}
		_state = MRRaceState.Pending;

		_skyModeCameraAnimationFinish = false;
		if (_skyModeCameraAnimator) {
			_skyModeCameraAnimator.enabled = true;
		}
		_skyModeStart = false;

		ChangeSceneToExtraMode (_state);

		// Special-mode progress goes back to its starting counters and is then advanced once by
		// IncreaseSpecialGroupLevel.
		if(_specialData != null){
			_specialData.GroupIndexList.Clear();
			_specialData.CurIndex = 0;
			_specialData.GroupIndex = 1;
			_specialData.GroupLevel = 1;
			_specialData.RoundLevel = 1;
			_specialData.NpcLevel = 4;
			_specialData.NpcData.Reset();
			_specialData.MonsterData.Reset();
			IncreaseSpecialGroupLevel();
		} 

		ResetRelayBatonMonsters();

		// close controllers
		foreach (MRRunnerController controller in _controllers)
		{
			controller.Reset();
		}

		// reset trigger
		foreach (MRTriggerData trgData in _triggerDataZone )
		{
			if(trgData != null)
			{
				// Trigger groups are moved back under the trigger zone at local origin and marked
				// available again.
				trgData.TriggerGroupObj.transform.parent = _triggersZone.transform;
				trgData.TriggerGroupObj.transform.localPosition = Vector3.zero;
				trgData.TriggerAvailable = true;
			}    
		}

		// reset npc
		foreach ( MRNPCControllerBase npc in _npcControllers )
		{
			npc.Reset();
		}
		
		foreach ( MRNPCTriggerPair npcp in _npcTriggerPairs )
		{
			npcp.enabled = true;
		}
		
		foreach ( MRFireBallTriggerPair trigger in _fireballTriggerPairs )
		{
			trigger.enabled = true;
		}
		
		foreach ( MRFireWallTriggerPair trigger in _firewallTriggerPairs )
		{
			trigger.enabled = true;
		}
		
		foreach ( MRTsunamiTriggerPair trigger in _tsunamiTriggerPairs )
		{
			trigger.enabled = true;
		}
		
		foreach ( MRRocketTriggerPair trigger in _rocketTriggerPairs )
		{
			trigger.enabled = true;
		}
		
		foreach ( MRRunnerPickupPair pickup in _runnerPickupPairs )
		{
			pickup.enabled = true;
		}
		
		foreach ( MRPickup pu in _pickups ) 
		{
			pu.Reset();
		}
		
		foreach ( MRRunnerAffectorPair rca in _runnerAffectorPairs ) 
		{
			rca.Reset();
			if(rca.affector.affectType == AffectorType.Hurdle){
				// The affector's grandparent holds the hurdle or obstacle controller that owns it,
				// and that controller is reset as well.
				rca.affector.transform.parent.parent.GetComponent<MRHurdleController>().Reset();
			}else if(rca.affector.affectType == AffectorType.Obstacle){
				rca.affector.transform.parent.parent.GetComponent<MRObstacleController>().Reset();
			}
		}
		
		foreach ( MRRunnerPickupFlyPair pair in _pickupFlyPairs )
		{
			pair.enabled = true;
		}
		
		foreach ( MRPickupFly p in _pickupFlys ) 
		{
			p.Reset();
		}
		
		foreach ( MRNPCController_AirBalloon nca in _ariBalloonFlys ) 
		{
			nca.Reset();
		}

		foreach (MRPickupChaser pc in _pickupChaser)
		{
			pc.Reset();
		}
		// Chaser pickups are reset and then dropped from the list, so the list is rebuilt during
		// each race.
		_pickupChaser.Clear();
		
		foreach ( MRReactorTriggerPair rtp in _reactorTriggerPairs )
		{
			rtp.Reset();
			// A reactor trigger can own a pickup spawner among its children, which is reset along
			// with it.
			MRPickupSpawner pickupSpawner = rtp.trigger.gameObject.GetComponentInChildren<MRPickupSpawner>();
			if(pickupSpawner != null){
				pickupSpawner.Reset();
			}
		}
		
		foreach (CameraEffectManager cefx in _cameraEffects)
		{
			cefx.Reset();
		}
		
		if (_counter)
		{
			_counter.Reset();
		}
		
		// camera
		MRCameraManager.Instance.Reset();
		
		_timeFlag = 0;
		
		if (_sceneGUI != null)
		{
			_sceneGUI.Reset();
		}
		
		if (_miniMap != null)
		{
			_miniMap.Reset();
		}
		if(_endStage != null){
			_endStage.enabled = false;
		}
		
		if (_prepareGame)
		{
			_prepareGame.Reset();
		}

		foreach(MRSlowZoneController fx in _slowZoneControllers)
		{
			if(fx != null){
				fx.Reset();
			}
		}

		foreach (MRRunnerController runnerCon in _controllers) {
			if(runnerCon.RunnerFX != null){
				runnerCon.RunnerFX.Reset();
			}
		}

		foreach (MRSkillTentacleTrigger trigger in _skillTentacleTriggers) {
			if(trigger != null){
				trigger.Reset();
			}
		}

		if (!_inGameGUI.activeSelf)
		{
			// The in-game GUI is reactivated in case it was hidden during the previous run.
			NGUITools.SetActive(_inGameGUI, true);
		}
		
		_paused = false;
		InEnding = false;
		_affectorShowWarning = false;
		cameraMode = -1;
		playerControl = PlayerControlType.normal;

		// extra Props:  Reintialize
		_extraPickupPairs.Clear();
		
		// initializing game play, and pass the stateflow if it needed
        _gamePlay.MRReset();

        _crossFadePro.Reset();
		// force the timeScale to 1
		Time.timeScale = 1f;
		_curRound = 0;
		_reviveCount = 0;

		_mainRunnerController.hideWarning();
	}

	public void ResetRelayBatonMonsters()
	{
		MRUserProfile userProfile = MRData.Instance.UserProfile;
		MRCharacterProfile characterProfile = userProfile.CharacterProfile;

		// Puts the relay baton monster line-up in the character profile back to match the main
		// runner character.
		characterProfile.SetRelayBatonMonstersInGame(_mainRunnerCharacter);
	}

	/// <summary>
	/// Gets the counter.
	/// </summary>
	/// <value>
	/// MRCounter.
	/// </value>
	public MRCounter Counter
	{
		get {
			return _counter;
		}
	}

    private IEnumerator RaceReady()
    {
        //舊的countdowm
        if (_gamePlayType != MRGamePlayType.BossBattle)
        {
	        // Non-boss races wait 0.8 s, prepare the runners, wait another 0.7 s and then enable
	        // the energy bar. Boss battles only yield for a zero-length wait before preparing.
	        yield return new WaitForSeconds(0.8f);
            foreach (MRRunnerController controller in _controllers)
            {
                controller.Prepare();
            }
            yield return new WaitForSeconds(0.7f);
            MRUICommonInGame commonInGame = _sceneGUI.uiManager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
            commonInGame.canUpdateEnergyBar = true;
            commonInGame.CheckShowStartPause();
        }
        else
        {
        	yield return new WaitForSeconds(0.0f);
            foreach (MRRunnerController controller in _controllers)
            {
                controller.Prepare();
            }
        }
        // Starts the prepare stage, whose events come back through HandlerRaceEvent.
        _prepareGame.StartPrepare();
    }

	public bool Restart()
	{
		Reset();
		
		// start it
		StartRace();
		
		return true;
	}

	public void StartRace()
	{
        // RaceReady is started by name so that the string form of StopCoroutine can stop a
        // previous run before a new one begins.
        StopCoroutine("RaceReady");
        StartCoroutine("RaceReady");

		MRRaceStateEventArgs e = new MRRaceStateEventArgs();
		e.currentState = MRRaceState.Starting;
		// The event is raised before _state changes, so listeners see the previous state as
		// oldState.
		e.oldState = _state;
		RaceStateEventHandler(this, e);
		_state = MRRaceState.Starting;
	}

	// in foreplay1, player has to press the start button to trigger the pendingshow state
	public void StartPendingShow()
	{
		// Main Runner change to Pending_Show state
		_mainRunnerController.ChangeState(MRRunnerState.RS_Pending_Show);

		_state = MRRaceState.Foreplay2;
	}

	public void PauseGame()
	{
		// The current timeScale is stored, and the counter is also told to stop timing.
		_timeScale = Time.timeScale;
		Time.timeScale = 0;
		_paused = true;
		_counter.IsTimePause = true;
	}

	public void ContinueGame()
	{
		// Resumes at a timeScale of exactly 1 instead of the stored one.
		Time.timeScale = 1;
		_paused = false;
		_counter.IsTimePause = false;
	}

	private void HandlerRaceEvent(System.Object sender, MREventArgs arg)
	{
		MRPrepareEventArgs e = arg as MRPrepareEventArgs;
		// Only events from the main runner change the race state; events for other runners are
		// ignored.
		if (e.isMainRunner)
		{
			_state = e.raceState;

			MRRaceStateEventArgs e1 = new MRRaceStateEventArgs();
			e1.currentState = MRRaceState.InRace;
			e1.oldState = _state;
			RaceStateEventHandler(this, e1);

			if (_gamePlayType != MRGamePlayType.BossBattle)
                _prepareGame.EndFlash();
			_startCount++;
			
			// send analytical event
			LevelInfo linfo = CurrentLevel;
			// A rank suffix is added to the analytics mission name only in Collect mode, and the
			// mode label comes from indexing levelMode by the mode value.
			string rank = string.Empty;
			if (linfo.Mode == MRMode.Collect) {
				rank = linfo.Rank.ToString();
			}
			SetHideMiniMap(true);
			Singleton<MRAnalytics>.Instance.LogMissionBegin(linfo.StageName + EventName.levelMode[(int)linfo.Mode] + rank);
			Singleton<MRAnalytics>.Instance.LogEvent(EventName.level + EventName.start + ":" + linfo.StageName + EventName.levelMode[(int)linfo.Mode] + rank);

		}
	}

	public float GetRaceTime() 
	{ 
		return _timeFlag; 
	}
	
	public void AddRaceTime(float time) 
	{ 
		// Race time accumulates only through this method; Reset sets it back to 0.
		_timeFlag += time; 
	}

	public MRTrackLine GetTrackLine(int trackId)
	{
		foreach (MRTrackLine line in _trackLines)
		{
			if (line.trackId == trackId)
				return line;
		}
		return null;
	}
	
	public MRTrackLine GetLeftLine(MRTrackLine line)
	{
		// Lines are ordered left to right in _trackLines, so the neighbour is the previous entry.
		// The first line has none, which also keeps i-1 from going below 0.
		if (line == _trackLines[0])
			return null;
		
		for (int i = 0; i < _trackLines.Length; i++)
		{
			if (line == _trackLines[i])
				return _trackLines[i-1];
		}
		
		return null;
	}
	
	public MRTrackLine GetRightLine(MRTrackLine line)
	{
		// The last line has no right neighbour, which keeps i+1 inside the array.
		if (line == _trackLines[_trackLines.Length-1])
			return null;
		
		for (int i = 0; i < _trackLines.Length; i++)
		{
			if (line == _trackLines[i])
				return _trackLines[i + 1];
		}
		
		return null;
	}
	
	public float GetOffsetFromCenter(MRTrackLine line)
	{
		// Track id 2 is the centre. For example, with TrackWidth 3, track 0 gives -6 and track 4
		// gives +6.
		return (line.trackId - 2) * Instance.TrackWidth;
	}

	public float GetOffsetFromCenterFB(MRTrackLine line)
	{
       return line.Length;
	}
	
	public MRRunnerController[] GetRunnerControllers(MRTrackLine line)
	{
		List<MRRunnerController> list = new List<MRRunnerController>();
		foreach (MRRunnerController con in _controllers)
		{
			// Collects runners whose current track line has the same id as the given line.
			if (con.Runner.TrackLine.trackId == line.trackId)
				list.Add(con);
		}
		
		return list.ToArray();
	}
	
	public List<MRNPCControllerBase> GetNPCControllers()
	{
		return _npcControllers;
	}

	public List<MRHurdleController> GetHurdles()
	{
		return _hurdles;
	}

	public List<MRObstacleController> GetObstacles()
	{
		return _obstacles;
	}

	public List<MRObstacleController> GetObstaclesById(int trackId)
	{
		List<MRObstacleController> list = new List<MRObstacleController>();
		foreach (MRObstacleController con in _obstacles)
		{
			// Returns a new list of obstacles whose TrackId matches.
			if (con.TrackId == trackId)
				list.Add(con);
		}
		
		return list;
	}

	public MRNPCControllerBase[] GetNPCControllers(MRTrackLine line)
	{
		List<MRNPCControllerBase> list = new List<MRNPCControllerBase>();
		foreach (MRNPCControllerBase con in _npcControllers)
		{
			// An NPC counts for a line if it runs on that line or if CheckAttackTrack reports that
			// it attacks it.
			if (con.Runner.TrackLine.trackId == line.trackId || con.CheckAttackTrack(line.trackId)) {				
				list.Add(con);
			}
		}
		
		return list.ToArray();
	}

	
	public MRNPCControllerBase[] GetNPCControllers(int id)
	{
		List<MRNPCControllerBase> list = new List<MRNPCControllerBase>();
		foreach (MRNPCControllerBase con in _npcControllers)
		{
			// Same filter as the line overload, but it takes the track id directly.
			if (con.Runner.TrackLine.trackId == id || con.CheckAttackTrack(id)) {				
				list.Add(con);
			}
		}
		
		return list.ToArray();
	}
	
	public List<MRRunnerAffectorPair> GetAffectorPair()
	{
		return _runnerAffectorPairs;
	}

	/// <summary>
	/// For Debug
	/// </summary>
	private void ListLoadedTextures()
	{
		// Builds a numbered list of named textures in memory. Unnamed ones are skipped, and the
		// text is emptied when index 500 is reached, so only entries after it remain.
		Object[] o = Resources.FindObjectsOfTypeAll(typeof(Texture));
		string msg="";
		for(int i=0;i<o.Length;i++)
		{
			if(o[i].name==string.Empty)
			{
				continue;
			}
			msg+=i+". "+o[i].name+"\n";
			if(i==500)
			{
				msg=string.Empty;
			}
		}
	}
}
