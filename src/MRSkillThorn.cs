/*
 * Runs a boss skill that drops lava blasts on a 5×5 grid of points that travel with the main
 * runner. doLogic raises the camera, picks which 13 of the 25 points will blast, places every
 * point on its track line, and sets _useSkill. From then on MRUpdate drives moveThorns, which
 * keeps the grid at the runner's speed and steps excuteThorn. In each of TotalCount rounds, ground
 * markers show for a warning time, then the marked points explode and the runner is checked for
 * one hit during the damage time before the next set is picked. After the last round changeCamera
 * locks movement and tweens the camera back, and once that tween time has passed Cancontrol
 * re-enables movement and finishes the skill.
 */
using System.Collections.Generic;
using UnityEngine;
using CALVINEX;

public class MRSkillThorn : MRSkillBase
{
	/// <summary>
	/// The grid has 5 columns by 5 rows; _safeCount of these points stay inactive each round, so
	/// _thornNum - _safeCount (13) blast.
	/// </summary>
	private const int _thornNum=25;
	private const int TotalCount = 3;
	private int _randomIndex;
	/// <summary>
	/// _randomIndexArr holds the indices left inactive this round, with length _safeCount.
	/// _confirmIndexArr holds the indices that show a marker and then blast, with length _thornNum
	/// - _safeCount. randomIndex refills both each round.
	/// </summary>
	private int[] _randomIndexArr;
    private int[] _confirmIndexArr;
	/// <summary>
	/// _deltaThornPosX spaces the grid columns sideways and _deltaThornPosZ spaces the rows along
	/// the track, but MRStart overwrites the row spacing with the runner's MaxMoveDistance before
	/// the grid is built.
	/// </summary>
	private float _deltaThornPosX=2;
	private float _deltaThornPosZ=2.5f;
    /// <summary>
    /// DeltaTime, scaled by _skillRate, is the warning time before the blasts; DurationTime is how
    /// long a blast stays live for hit checks.
    /// </summary>
    private const float DeltaTime = 1.5f;
    private const float DurationTime = 1.5f;

    public Vector3 cameraPos = new Vector3(0, 8.3f, -2.38f);
    /// <summary>
    /// MRStart overwrites cameraOldPos and cameraOldRot with the camera rig's starting local pose,
    /// and every restore tween returns to them.
    /// </summary>
    private Vector3 cameraOldPos = new Vector3(0, 2f, 0);
    public Vector3 cameraRot = new Vector3(-45, 0, 0);
    private Vector3 cameraOldRot = Vector3.zero;

    private bool _useSkill = false;

    /// <summary>
    /// initThornGroup fills _thornPositionGroup in the same order as the three GameObject arrays,
    /// so one index names the same grid point in all four.
    /// </summary>
    private List<ThornPosition> _thornPositionGroup = new List<ThornPosition>();
	private GameObject[] _thornGroup=new GameObject[_thornNum];
	private GameObject[] _objGroup = new GameObject[_thornNum];
    private GameObject[] _signGroup = new GameObject[_thornNum];

	private MRRunnerController _mainRunnerController;

	private MRScene _scene;

	private MRTrackLine _targetTrackLine;

	private GameObject _fireball;
	private GameObject _fireRes;
    private GameObject _signRes;

    private Transform _camera;
    private Transform _cameraControl;
	
	/// <summary>
	/// Scratch list reused by randomIndex to draw indices without repeats.
	/// </summary>
	private List<int> xNum = new List<int>();

    /// <summary>
    /// _currentCount is the number of rounds left, _currentTime is the warning countdown and
    /// _durationTime is the damage countdown; excuteThorn drives all three.
    /// </summary>
    private int _currentCount;
    private float _currentTime;
    private float _durationTime;

    /// <summary>
    /// _isChangeCamera guards changeCamera so the end sequence starts only once. cameraMoveupTime
    /// is the length of every camera tween and also the delay before Cancontrol runs.
    /// </summary>
    bool _isChangeCamera = false;
    float cameraMoveupTime = 1.6f;

    private bool _isGameOver;
    public bool _isHurt = false;

    private MRCameraLaser _cameraLaser;
    private GameObject _thorns;
    private GameObject Camerapos_00;
    private GameObject Camerapos_01;
    private GameObject Camerapos_02;

    /// <summary>
    /// Set to true at the start of each round and cleared on the first hit, so the runner is hurt
    /// at most once per round.
    /// </summary>
    private bool _needCheckHurt;

    /// <summary>
    /// Number of grid points left empty each round; the two index arrays are sized from it in
    /// initThornGroup.
    /// </summary>
    private int _safeCount = 12;
    
    public override void MRStart()
	{
        skillType = MRSkillType.Thorn;

        // The rig sits two levels above the camera: _camera is the camera's parent, and
        // _cameraControl is that object's parent and is the object every tween moves.
        _camera = MRScene.Instance.MainCamera.transform.parent;
        _cameraLaser = MRCameraManager.Instance.transform.GetComponentInChildren<MRCameraLaser>();
        _cameraControl = _camera.parent;
        cameraOldPos = _cameraControl.localPosition;
        cameraOldRot = _cameraControl.localEulerAngles;

        Camerapos_00 = _cameraLaser.gameObject.FindInChildren("Camerapos_00");
        Camerapos_01 = _cameraLaser.gameObject.FindInChildren("Camerapos_01");
        Camerapos_02 = _cameraLaser.gameObject.FindInChildren("Camerapos_02");

		_scene = MRScene.Instance;
		_mainRunnerController=_scene.GetMainRunnerController();
		// Row spacing comes from the runner's MaxMoveDistance, and initThornGroup must run after
		// this line to use it.
		_deltaThornPosZ = _mainRunnerController.Runner.MaxMoveDistance;

		_targetTrackLine = _scene.GetTrackLine(2);
		initThornGroup();
		base.MRStart();
	}
	
	private void initThornGroup()
    {
        _randomIndexArr = new int[_safeCount];
        _confirmIndexArr = new int[_thornNum-_safeCount];
        _thorns = new GameObject("Thorns");
        _thorns.transform.parent = _mainRunnerController.transform.parent;
        _thorns.transform.localPosition = Vector3.zero;
        _thorns.transform.localRotation = Quaternion.identity;
        _thorns.transform.localScale = Vector3.one;

        // Builds 25 positions column by column, with i as the sideways column and j as the row
        // offset along the track. count0 runs from 0 to 4 with the column and count1 from -2 to 2
        // with the row. The list index is (i+2)*5 + (j+2); for example, index 7 is i = -1, j = 0,
        // at x = -2 and z = 0.
        int count0 = 0;
        for (int i = -2; i < 3; i++)
        {
            int count1 = -2;
            for (int j = -2; j < 3; j++)
            {
                _thornPositionGroup.Add(new ThornPosition(_deltaThornPosX* i, _deltaThornPosZ* j,count0,count1));
                count1++;
            }
            count0++;
        }
        
        _fireRes = Singleton<MRAssetManager>.Instance.Load("Boss03_LavaExplode") as GameObject;
        _signRes = Singleton<MRAssetManager>.Instance.Load("Boss03_TargetGround") as GameObject;

        // Each grid point gets a holder object with an explosion effect and a ground marker as
        // children. It also gets a Chaser-type MRRunner so it can be moved along a track line like
        // a runner.
        for (int i = 0; i < _thornNum; i++)
        {
            _thornGroup[i] = new GameObject("Thorn");
            _thornGroup[i].transform.parent = _thorns.transform;
            _thornGroup[i].transform.localPosition = Vector3.zero;
            _thornGroup[i].transform.localRotation = Quaternion.identity;
            _thornGroup[i].transform.localScale = Vector3.one;

            _objGroup[i] = Instantiate(_fireRes) as GameObject;
            _objGroup[i].transform.parent = _thornGroup[i].transform;
            _objGroup[i].transform.localPosition = Vector3.zero;
            _objGroup[i].transform.localRotation = Quaternion.identity;
            _objGroup[i].transform.localScale = Vector3.one;

            _signGroup[i] = Instantiate(_signRes) as GameObject;
            _signGroup[i].transform.parent = _thornGroup[i].transform;
            _signGroup[i].transform.localPosition = Vector3.zero;
            _signGroup[i].transform.localRotation = Quaternion.identity;
            _signGroup[i].transform.localScale = Vector3.one;

            MRRunner runner = _thornGroup[i].AddComponent<MRRunner>();
            runner.MRStart(_scene);
            runner.runnerType = MRRunnerType.Chaser;
        }
        // The whole grid stays hidden until doLogic activates it.
        _thorns.SetActive(false);
    }

	/// <summary>
	/// Called on every MRUpdate. It does nothing until doLogic sets _useSkill, and it stops once
	/// cameraEnd or a reset clears that flag.
	/// </summary>
	private void moveThorns()
	{
        if (!_useSkill) return;
        excuteThorn();
        // Setting Speed, MinSpeed and MaxSpeed to the main runner's current speed keeps the grid
        // at a fixed offset from the runner.
        for (int i = 0; i < _thornNum; i++)
        {
            MRRunner runner = _thornGroup[i].GetComponent<MRRunner>();
            runner.Speed = _mainRunnerController.Runner.Speed;
            runner.MinSpeed = runner.MaxSpeed = _mainRunnerController.Runner.Speed;
            runner.ApplySpeed();
        }
	}

	/// <summary>
	/// Resets each point's runner onto its grid track line and moves it forward to the main
	/// runner's distance plus the point's z offset, so the grid is centred on the runner's
	/// distance.
	/// </summary>
	private void summonThorns()
	{
		for (int i=0;i<_thornNum;i++)
		{
            MRRunner runner = _thornGroup[i].GetComponent<MRRunner>();
		    runner.Reset(_scene.GetTrackLine(_thornPositionGroup[i].trackID));
            runner.ForwardInTrackLine(runner.MoveUtility, _scene.GetTrackLine(_thornPositionGroup[i].trackID),
                _mainRunnerController.Distance() + _thornPositionGroup[i].z, true);
        }
	}
    /// <summary>
    /// Two-phase timer for one round. While _currentTime is positive the markers are showing, and
    /// on the frame it reaches zero the marked points switch to explosions. After that the else
    /// branch counts down _durationTime and checks for hits every frame. When it runs out a round
    /// is used up: if rounds remain, randomThorn starts the next one, otherwise changeCamera starts
    /// the end sequence. Once _currentCount is zero, neither branch runs.
    /// </summary>
    private void excuteThorn()
    {
        if(_currentTime>0&&_currentCount>0)
        {
            _currentTime-= Time.deltaTime;
            if (_currentTime <= 0)
            {

                for (int i = 0; i < _thornNum - _safeCount; i++)
                {
                     _thornGroup[_confirmIndexArr[i]].SetActive(true);
                     _objGroup[_confirmIndexArr[i]].SetActive(true);
                     _signGroup[_confirmIndexArr[i]].SetActive(false);
                    // Stop followed by Play restarts each blast effect from the beginning, since
                    // the same objects are reused every round.
                    foreach (ParticleSystem particle in  _objGroup[_confirmIndexArr[i]].GetComponentsInChildren<ParticleSystem>())
                    {
                        particle.Stop();
                        particle.Play ();
                    }
                }
                // Hides the safe indices again so they stay inactive even if they were shown in an
                // earlier round.
                for (int i = 0; i < _randomIndexArr.Length; i++)
                {
                    _thornGroup[_randomIndexArr[i]].SetActive(false);
                }
            }
        }
        else if(_durationTime>0&&_currentCount>0)
        {
            checkRunnerHurted();
            _durationTime-= Time.deltaTime; 
            if (_durationTime <= 0)
             {
                 _currentCount--;
                 if (_currentCount <= 0)
                 {
                     changeCamera();
                 }
                 else
                 {
                     randomThorn();   
                 }
             }
        }
    }

    /// <summary>
    /// Starts one round. randomIndex fills _confirmIndexArr and returns the safe set, the hit flag
    /// is re-armed and both countdowns are reloaded. The blast points are activated with their
    /// markers restarted, and the safe points are hidden.
    /// </summary>
    private void randomThorn()
    {
      _randomIndexArr= randomIndex(_thornNum-_safeCount, _thornNum);
      _needCheckHurt = true;
      // For example, with _skillRate at 1 each round has 1.5 s of warning and 1.5 s of damage, so
      // TotalCount's 3 rounds last about 9 s before the camera returns.
      _currentTime = DeltaTime*_skillRate;
      _durationTime = DurationTime;

      for (int i = 0; i < _thornNum - _safeCount; i++)
      {
          _thornGroup[_confirmIndexArr[i]].SetActive(true);
          _signGroup[_confirmIndexArr[i]].SetActive(true);
          ParticleSystem[] particles = _signGroup[_confirmIndexArr[i]].GetComponentsInChildren<ParticleSystem>();
          foreach (ParticleSystem particle in particles)
          {
              particle.Stop();
              particle.Play();
          }
      }
      for (int i = 0; i < _randomIndexArr.Length; i++)
      {
          _thornGroup[_randomIndexArr[i]].SetActive(false);
      }
    }
    
	/// <summary>
	/// Picks num entries for _confirmIndexArr and returns the rest. Each pick is drawn from the
	/// whole remaining list.
	/// </summary>
	private int[] randomIndex(int num,int total)
	{
        xNum.Clear();

        for (int i = 0; i < total; i++)
        {
            xNum.Add(i);
        }

        for (int i = 1; i <= num; i++)
        {
            // ins falls anywhere in the remaining list, which shrinks by one after each pick.
            int ins = Random.Range(0, xNum.Count);

            _confirmIndexArr[i-1] = xNum[ins];
            xNum.RemoveAt(ins);
        }
        
		// With num 13 and total 25, the 12 indices left over are returned in ascending order,
		// because RemoveAt keeps the remaining entries in order.
		return xNum.ToArray();
	}
     /// <summary>
     /// Hurts the main runner when, during a race with the grid shown, its track id and step count
     /// match those of any blast point. _needCheckHurt limits this to one MainHurtEvent per round.
     /// </summary>
     private void checkRunnerHurted()
     {
        if (_scene.State == MRRaceState.InRace)
        {
             if (_thorns.activeSelf)
             {
                 for (int i = 0; i < _confirmIndexArr.Length; i++)
                 {
                     if (_mainRunnerController.Runner.TrackLine.trackId == _thornPositionGroup[_confirmIndexArr[i]].trackID && _mainRunnerController.Runner.StepCount == _thornPositionGroup[_confirmIndexArr[i]].stepCount)
                     {
                        //碰撞检测
                        if (_needCheckHurt)
                         {
                             _needCheckHurt = false;
                             _mainRunnerController.MainHurtEvent(null);
                        }
                     }
                 }
            }
        }
    }
	
	/// <summary>
	/// cameraEnd runs before moveThorns, so a finished camera laser clears _useSkill before the
	/// grid is stepped in the same frame.
	/// </summary>
	public override void MRUpdate() {
        cameraEnd();
        moveThorns ();
        base.MRUpdate();
    }

    /// <summary>
    /// When the camera laser reports it has finished while the skill is active, this tweens the rig
    /// back to its saved pose and clears _useSkill, which stops moveThorns and excuteThorn.
    /// </summary>
    void cameraEnd()
    {
        if (MRScene.Instance.State == MRRaceState.InRace)
        {
            if (_cameraLaser._isPlayEnd&&_useSkill)
            {
                iTween.RotateTo(_cameraControl.gameObject, iTween.Hash("rotation", cameraOldRot, "time", cameraMoveupTime, "easetype",
                iTween.EaseType.easeInOutQuart, "islocal", true));
                iTween.MoveTo(_cameraControl.gameObject, iTween.Hash(
                       "easeType", iTween.EaseType.easeInOutQuart,
                       "time", cameraMoveupTime,
                       "position", cameraOldPos,
                       "islocal", true));

                _useSkill = false;
            }
        }
    }


    /// <summary>
    /// When the race state changes to Ending, this tweens the camera back if the laser's StopPlay
    /// flag is set and the skill is active. The event is expected to carry MRRaceStateEventArgs.
    /// </summary>
    private void HandleMRSceneInstanceRaceEventHandler(object sender, MREventArgs evt)
    {
        MRRaceStateEventArgs args = evt as MRRaceStateEventArgs;
        if (args.currentState == MRRaceState.Ending)
        {
            if (_cameraLaser.StopPlay&&_useSkill)
            {
                iTween.RotateTo(_cameraControl.gameObject, iTween.Hash("rotation", cameraOldRot, "time", cameraMoveupTime, "easetype",
            iTween.EaseType.easeInOutQuart, "islocal", true));
                iTween.MoveTo(_cameraControl.gameObject, iTween.Hash(
                   "easeType", iTween.EaseType.easeInOutQuart,
                   "time", cameraMoveupTime,
                   "position", cameraOldPos,
                   "islocal", true));
            }
        }
    }

    /// <summary>
    /// Hides the grid, tweens the camera back, re-enables sideways moves and forward barging, and
    /// clears the skill's flags and remaining rounds. Returns early if the grid was never built.
    /// </summary>
    private void gameOver()
    {
        if (_thorns == null) return;
        if (_thorns.activeSelf)
        {
            _thorns.SetActive(false);
        }
        StopAllCoroutines();
        iTween.RotateTo(_cameraControl.gameObject, iTween.Hash("rotation", cameraOldRot, "time", cameraMoveupTime, "easetype",
        iTween.EaseType.easeInOutQuart, "islocal", true));
        iTween.MoveTo(_cameraControl.gameObject, iTween.Hash(
           "easeType", iTween.EaseType.easeInOutQuart,
           "time", cameraMoveupTime,
           "position", cameraOldPos,
           "islocal", true));
        MRScene.Instance.GetMainRunnerController().DisableMoveLeft = false;
        MRScene.Instance.GetMainRunnerController().DisableMoveRight = false;
        MRScene.Instance.GetMainRunnerController().DisableBargeFront = false;
        _isChangeCamera = false;
        _isHurt = false;
        _useSkill = false;
        _currentCount = 0;
        base.MRUpdate();
        base.Reset();
    }
    /// <summary>
    /// Stops the skill immediately. Thorn speeds go to zero, effects stop and the grid hides.
    /// Running tweens are cancelled and the rig is snapped, not tweened, to its saved pose. The
    /// four movement locks that changeCamera sets are lifted, and player control returns to jump.
    /// </summary>
    public override void Reset()
    {
        for (int i = 0; i < _thornNum; i++)
        {
            MRRunner runner = _thornGroup[i].GetComponent<MRRunner>();
            runner.Speed = 0;
            runner.MinSpeed = runner.MaxSpeed = 0;
        }
        foreach (GameObject thorn in _thornGroup)
        {
            ParticleSystem[] particle= thorn.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem singleParticle in particle)
            {
                singleParticle.Stop();
            }
        }
        if (_thorns.activeSelf)
        {
            _thorns.SetActive(false);
        }
        iTween.Stop(_cameraControl.gameObject);
        _cameraControl.localPosition = cameraOldPos;
        _cameraControl.localEulerAngles = cameraOldRot;
        StopAllCoroutines();
        MRScene.Instance.GetMainRunnerController().DisableMoveLeft = false;
        MRScene.Instance.GetMainRunnerController().DisableMoveRight = false;
        MRScene.Instance.GetMainRunnerController().DisableBargeFront = false;
        MRScene.Instance.GetMainRunnerController().DisableBargeBack = false;
        _isChangeCamera = false;
        _isHurt = false;
        _useSkill = false;
        _needCheckHurt = false;
        _scene.playerControl = PlayerControlType.jump;
        base.MRUpdate();
        base.Reset();
        base.StopAllCoroutines();
    }

    /// <summary>
    /// Reports completion to the skill user, lets the manager move on to its next skill, and hides
    /// the grid.
    /// </summary>
    public override void skillFnish()
    {
        skillUser.doSkillFinish(skillType);
        base.Reset();
        _useSkill = false;
        canNextSkill = true;
        skillMgr.nextSkill();
        _thorns.SetActive(false);

    }

    public override void excute()
    {
        base.excute();
    }

    /// <summary>
    /// Order matters here. The round count is set and the grid shown before randomThorn picks the
    /// first blast set, then summonThorns places the points, and _useSkill is set last so
    /// moveThorns starts driving them.
    /// </summary>
    public override void doLogic()
    {
        _currentCount=TotalCount;
        _thorns.SetActive(true);
        // Player control switches to cross while the skill runs; Reset sets it back to jump.
        _scene.playerControl = PlayerControlType.cross;

        CameraMoveUp();
        randomThorn();
        summonThorns();
        _useSkill = true;

        base.doLogic(); 
	}

    /// <summary>
    /// Runs only during a race. It replays the runner's four-way control effects, turns the laser
    /// camera to the middle, sets its StopPlay flag (which Cancontrol clears again), and tweens the
    /// rig to the Camerapos_01 pose over cameraMoveupTime.
    /// </summary>
    private void CameraMoveUp()
    {
        if (_scene.State != MRRaceState.InRace)
        {
            return;
        }
        foreach (var item in _mainRunnerController.RunnerFX.Control_4Way)
        {
            item.Stop();
            item.Play();
        }
        _cameraLaser.RotateCameraToMiddle();
        _cameraLaser.StopPlay = true;
        Vector3 rot = Camerapos_01.transform.localEulerAngles;
        iTween.MoveTo(_cameraControl.gameObject, iTween.Hash(
          "easeType", iTween.EaseType.easeInOutQuart,
          "time", cameraMoveupTime,
          "position", Camerapos_01.transform.localPosition,
          "islocal", true));
        iTween.RotateTo(_cameraControl.gameObject, iTween.Hash("rotation", rot, "time", cameraMoveupTime, "easetype",
         iTween.EaseType.easeInOutQuart, "islocal", true));
        xNum.Clear();
    }
    /// <summary>
    /// 如果不在中轨，则跳跃到中轨
    /// </summary>
    private void MoveToMiddleTrack()
    {
        if (_mainRunnerController.Runner.TrackLine.trackId > 2)
        {
            _mainRunnerController.Runner.Move(_targetTrackLine, _mainRunnerController.RunnerMoveSpeed, MRScene.Instance.TrackWidth, true);
            _mainRunnerController.ChangeState(MRRunnerState.RS_Jump);
            MRAudioManager.Instance.playSound(SoundType.Sound_Level_Move, MRScene.Instance.MainCamera.gameObject);
        }
        else if (_mainRunnerController.Runner.TrackLine.trackId<2)
        {
            _mainRunnerController.Runner.Move(_targetTrackLine, _mainRunnerController.RunnerMoveSpeed, MRScene.Instance.TrackWidth, false);
            _mainRunnerController.ChangeState(MRRunnerState.RS_Jump);
            MRAudioManager.Instance.playSound(SoundType.Sound_Level_Move, MRScene.Instance.MainCamera.gameObject);
        }
    }
    /// <summary>
    /// 修改相机角度
    /// </summary>
    public void changeCamera()
    {
        if (_isChangeCamera) return;
        _isChangeCamera = true;
        MRScene.Instance.GetMainRunnerController().DisableMoveLeft = true;
        MRScene.Instance.GetMainRunnerController().DisableMoveRight = true;
        MRScene.Instance.GetMainRunnerController().DisableBargeFront = true;
        MRScene.Instance.GetMainRunnerController().DisableBargeBack = true;

        MRTimerEvent.SetTimer(this, 0.5f, () =>
        {
            _mainRunnerController.Runner.StepMode = -2;
            _mainRunnerController.Runner.StepDistance = 5f;
        });
        iTween.RotateTo(_cameraControl.gameObject, iTween.Hash("rotation", cameraOldRot, "time", cameraMoveupTime, "easetype",
        iTween.EaseType.easeInOutQuart, "islocal", true));
        iTween.MoveTo(_cameraControl.gameObject, iTween.Hash(
           "easeType", iTween.EaseType.easeInOutQuart,
           "time", cameraMoveupTime,
           "position", cameraOldPos,
           "islocal", true));

        MRTimerEvent.SetTimer(this, cameraMoveupTime, () =>
        {
            Cancontrol();
        });
    }

    /// <summary>
    /// Finishes the skill, then lifts changeCamera's locks and releases the laser camera's StopPlay
    /// flag.
    /// </summary>
    private void Cancontrol()
    {
      _isChangeCamera = false;
      _cameraLaser.StopPlay = false;
        _isHurt = false;
        skillFnish();
        MRScene.Instance.GetMainRunnerController().DisableMoveLeft = false;
        MRScene.Instance.GetMainRunnerController().DisableMoveRight = false;
        MRScene.Instance.GetMainRunnerController().DisableBargeFront = false;
        MRScene.Instance.GetMainRunnerController().DisableBargeBack = false;
    }

   }
