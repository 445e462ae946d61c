/*
 * Drives a chase camera that follows the main runner along one of several parallel spline lanes.
 * It layers clip animations, jump bobbing, lane-change rotations and scripted pose changes on top
 * of that movement. MRStart must run once after Awake: it rebuilds each lane spline at camera
 * height, sorts the lanes, measures the gaps between them, builds the MRMoveUtility, subscribes to
 * race and runner events and then calls Reset. Each frame the owner advances the camera with
 * ForwardInLine, MoveInLine or MoveTwoLine and calls UpdateLater. UpdateLater handles the
 * end-of-race clip, the jump offset, pose changes read from MRScene.cameraMode and the fading of
 * scenery between camera and runner. Pose changes are iTween tweens on the rotate child, so flags
 * such as _isChange and _canMove are cleared by completion callbacks and delayed coroutines.
 */
using System;
using System.Collections; 
using System.Collections.Generic;
using UnityEngine;

public class MRCameraTradittional : MonoBehaviour, IBaseCamera
{
	private MRScene _scene;
	
	/// <summary>
	/// Carries the move child along the current lane. It is created in MRStart, so every method
	/// that reaches it must run after MRStart.
	/// </summary>
	private MRMoveUtility _moveUtility;
	/// <summary>
	/// Sorted in MRStart using MRTrackLine's own ordering. Lane neighbours are found by trackId,
	/// not by array position.
	/// </summary>
	private MRTrackLine[] _cameraLines;
	private MRTrackLine _currentTrackLine;
	private MRTrackLine _oldTrackLine;
	private MRTrackLine _targetTrackLine;

	private Camera _mainCamera;
	private MRRunnerController _mainRunner;

	private Transform _moveTarget;
    public float AdjustPositionInBonus;

    [Tooltip("ホイール回転レート。この数値は大きいほど、走者が加速したときにホイールの回転がはやくなる")] private const float ROTATE_SPEED_RATE = 3f;
    [Tooltip("ホイール回転の最低レベル。この数値は小さいほど、走者が減速したときにホイールの回転がはやくなる")] private const float ROTATE_SPEED_MIN = 5f;
    [Tooltip("曲のカーヴ度合い。この数値は小さいほど、曲のカーヴがはやくなる")] private const float DEGREE_RATE = 20f;

	private float _adjustPosition;
	/// <summary>
	/// Lane height cached in MRStart. ResetCameraTrackLine reuses it after the lanes' local
	/// positions have been zeroed.
	/// </summary>
	private float _cameraHeight;

	#region Animations
    [Tooltip("タイトル画面アニメーションの名前")] private const string Camera_TurnOn = "Camera_Trad_00_TurnOn";
    [Tooltip("開始画面アニメーションの名前")] private const string Camera_StartRace = "Camera_Trad_01_StartRace";
    [Tooltip("走るアニメーションの名前")] private const string Camera_RaceLoop = "Camera_Trad_02_RaceLoop";
    [Tooltip("速力アップアニメーションの名前")] private const string Camera_DashLoop = "Camera_Trad_03_Dash02";
    [Tooltip("レース終了時アニメーションの名前")] private const string Camera_EndRace = "Camera_Trad_04_EndRace";
    [Tooltip("攻撃時アニメーションの名前")] private const string Camera_AttackLeft = "Camera_Trad_05_AttackLeft";
    [Tooltip("攻撃時アニメーションの名前")] private const string Camera_AttackRight = "Camera_Trad_06_AttackRight";
    [Tooltip("妨害を喰らう時アニメーションの名前")] private const string Camera_HitDefault = "Camera_Trad_07_HitDefault";
    [Tooltip("特殊モードのアニメーションの名前")] private const string Camera_Special = "Camera_Trad_08_HitSpecial";
    [Tooltip("ジャンプアニメーションの名前")] private const string Camera_Jump = "Camera_jump";
    [Tooltip("ジャプを喰らう時アニメーションの名前")] private const string Camera_Jump_Again = "Camera_Jump_Again";
    [Tooltip("床の凸凹に入る時アニメーションの名前")] private const string Camera_Shake = "Camera_shake";
    [Tooltip("レース完了時アニメーションの名前")] private const string Camera_Finish = "Camera_Finish";
    #endregion

    [Tooltip("回転時間")] public float rotateTime = 1f;
    [Tooltip("走り初めの開始間隔")] public float startDistance = 10f;
    [Tooltip("回転が始まるまでの時間")] public float startRotateDelay = 1f;
    [Tooltip("終了動画の開始の区間")] public float endAnimationStartDistance = 10f;
	
	private bool _isPlayEnd;
	private bool _isFinishLevel;

	private Transform _rotateTarget;
	private Animation _animation;

	/// <summary>
	/// Half the x gap between the start points of each pair of neighbouring sorted lanes, so it has
	/// one entry fewer than there are lanes. Starts at x 0 and x 3 give 1.5. Scales lateral travel
	/// in MoveInLine and MoveTwoLine.
	/// </summary>
	private float[] _lanePercentage;
	private float _currentLanePercentage;

	private bool _fishEye;
	private bool _isGetTrackLine;

	#region Camera Values
    private Vector3 _cameraPosition;
    private Vector3 _cameraRotation;

    private Transform _cameraPos_0;
    private Transform _cameraPos_1;
    private Transform _cameraPos_2;

    [Tooltip("ボーナス画面のカメラの座標")]public Vector3 BonusCameraPosition = Vector3.zero;

    private Vector3 _extraPosition = Vector3.zero;

    private bool _isChange;
    private bool _isMoveScreen;
    
    [Tooltip("各座標の回転状態")]public Vector3[] rotations = new Vector3[5];
    [Tooltip("回転モード")]public iTween.EaseType rotateType = iTween.EaseType.easeOutQuad;

    /// <summary>
    /// Filled in MRStart from the Camerapos_01 and Camerapos_02 children. MoveScreen offsets mode 1
    /// from entry 0 and mode 2 from entry 1.
    /// </summary>
    private Vector3[] _cameraPos = new Vector3[2];      //０：左からの基準点、１：右からの基準点
    private Vector3[] _cameraRot = new Vector3[2];      //０：左からの回転状態、１：右からの回転状態

    /// <summary>
    /// _stepCount is set from outside through StepCount, while _moveCount is the step whose offset
    /// has already been tweened. ChangeCameraEffect reacts whenever the two differ.
    /// </summary>
    private int _stepCount;
    private int _moveCount;
	
    [Tooltip("キャラクターの左座標")]public Vector3[] BackPosition;
    [Tooltip("キャラクターの右座標")]public Vector3[] BackRotation;
    [Tooltip("キャラクターの左回転状態")]public Vector3[] ForwardPosition;
    [Tooltip("キャラクターの右回転状態")]public Vector3[] ForwardRotation;

    public int changeTest = -1;
    /// <summary>
    /// Index 0 is the forward base pose and index 2 is the reverse base pose; indices 1 and 2 are
    /// also the targets for camera modes 1 and 2. Both lists must already hold at least three
    /// entries before MRStart, which writes them by index.
    /// </summary>
    public List<Vector3> CameraPos = new List<Vector3>();
    public List<Vector3> CameraRot = new List<Vector3>();
    #endregion

    #region Screen Values
    private Vector3[] _screenPosUp = new Vector3[2];
    private Vector3[] _screenPosDown = new Vector3[2];
    #endregion

    #region Move Speed
    private float _changeSpeed = 1f;
    /// <summary>
    /// Indexed like CameraPos; MRStart pads the list to three entries of 1 second each.
    /// </summary>
    public List<float> ChangeTime = new List<float>();

    private iTween.EaseType changeType = iTween.EaseType.easeOutQuad;
    #endregion

    /// <summary>
    /// Mirrors MRScene.cameraMode and is copied every unpaused frame. A value of 0 asks for a
    /// return to the base pose, values above 0 select a mode, and -1 marks that the return has been
    /// issued.
    /// </summary>
    private int change = -1;

    private bool _canMoveScreen = true;

    public bool _canMove = true;

    private int[] _isForward = new int[2];

	#region Back Forward Values
	public float BackForwardTime = 0.5f;
    public iTween.EaseType BackForwardType = iTween.EaseType.easeInOutQuad;
	#endregion

	#region Fade Shader
	private List<MRFadeShader> _fadeShaders = new List<MRFadeShader>();
	private List<Collider> _checkFadeColliders = new List<Collider>();
	#endregion

	#region Effects

	/// <summary>
	/// Holds this value until UpdateRotateSpeed first runs.
	/// </summary>
	private float _rotateSpeed = 5f;
	#endregion

	#region Properties
	public GameObject MoveUtility {
		get { return _moveTarget.gameObject; }
	}
	public MRMoveUtility Utility {
		get { return _moveUtility; }
	}
	public Camera MainCamera {
		get { return _mainCamera; }
	}
	public MRTrackLine TrackLine {
		get { return _currentTrackLine; }
		// Keeps the move utility's start point on the newly chosen lane. The utility is skipped
		// while it has not been built yet.
		private set {
			_currentTrackLine = value;
			if (_moveUtility != null)
				_moveUtility.startPosition = value.StartPoint;
		}
	}

    public bool CanMoveScreen { get { return _canMoveScreen; } }

    public bool IsChange { get { return _isChange; } }

    public int StepCount
    {
        get
        {
            return _stepCount;
        }

        set
        {
            _stepCount = value;
        }
    }

    public bool IsFirstJump { set { _isFirstJump = value; } }

    public float KeepTimeSpeed { set { _keepTimeSpeed = value; } }
	#endregion
	
	void Awake()
	{
		_mainCamera = GetComponentInChildren<Camera>();
        // FindChild searches direct children by name. The rotate utility is a child of the move
        // utility, so moving one carries the other and the camera.
        _moveTarget = this.transform.FindChild("CameraMoveUtility");
		_rotateTarget = _moveTarget.FindChild("CameraRotateUtility");
		_animation = GetComponentInChildren<Animation>();
	}
	
	// Use this for initialization
	public void MRStart () {
        _scene = MRScene.Instance;

		_cameraLines = GetComponentsInChildren<MRTrackLine>();

        if(_scene.CurrentLevel.Mode == MRMode.Collect)    //ボーナス画面の時
        {
            _adjustPosition = AdjustPositionInBonus;
            _extraPosition = BonusCameraPosition;
        }
        else
        {
            _adjustPosition = 0;
            _extraPosition = Vector3.zero;
        }

		// Read from the first lane before sorting and before local positions are zeroed further
		// down.
		_cameraHeight = _cameraLines[0].transform.localPosition.y + _adjustPosition;
				
		for(int i = 0; i < _cameraLines.Length; i++)
		{
            // Distance 0 keeps each spline on its own path and only adds height plus the
            // bonus-mode extra offset.
            SetTrackLinePosition(_cameraLines[i], 0, _cameraLines[i].transform.localPosition.y + _adjustPosition, new Vector3(_extraPosition.x, _extraPosition.y));
			// Records each lane's layout now, because the loop below zeroes local positions and
			// the gap sizes are measured from these values.
			_cameraLines[i].StartTrack = _cameraLines[i].transform.localPosition + Vector3.up * _adjustPosition + new Vector3(_extraPosition.x, _extraPosition.y);
		}
		
		_mainRunner = MRScene.Instance.GetMainRunnerController();

		Array.Sort(_cameraLines);
		// Integer division picks the middle index: 5 lanes give index 2, and 4 lanes also give
		// index 2.
		_currentTrackLine = _cameraLines[Mathf.CeilToInt((_cameraLines.Length / 2))];
		
		// The sign makes the camera start ahead of the origin when running forward, or back from
		// the spline end in reverse. This overwrites any inspector value.
		if(_scene.IsForward)
			startDistance = 10f;
		else
			startDistance = -10f;
			
		_lanePercentage = new float[_cameraLines.Length-1];
		
		for(int i = 0; i < _lanePercentage.Length; i++)
		{
			_lanePercentage[i] = Mathf.Abs(_cameraLines[i+1].StartTrack.x - _cameraLines[i].StartTrack.x) / 2f;
		}
		
		_moveUtility = new MRMoveUtility(_moveTarget, _currentTrackLine.StartPoint, 2);
		
		for(int i = 0; i < _cameraLines.Length; i++)
		{
            // World x is read before the next line zeroes the local position; swapping the two
            // lines would record the parent's x for every lane.
            _moveUtility.SetTrackGroupPosition(i, new Vector3(_cameraLines[i].transform.position.x, 0, 0));
            _cameraLines[i].transform.localPosition = Vector3.zero;
        }

		MRScene.Instance.RaceEventHandler += HandleMRSceneInstanceRaceEventHandler;

		_mainRunner.StateChanged += Handle_mainRunnerStateChanged;
		
		_fishEye = false;
		#region CameraPos
        _cameraPos_0 = _rotateTarget;
        _cameraPos_1 = MRHelper.FindInChildren(this.gameObject, "Camerapos_01").transform;   //ここはa_camera2.mp4カメラ位置
        _cameraPos_2 = MRHelper.FindInChildren(this.gameObject, "Camerapos_02").transform;   //ここはa_camera.mp4カメラ位置

        _cameraPos[0] = _cameraPos_1.localPosition;
        _cameraPos[1] = _cameraPos_2.localPosition;

        _cameraRot[0] = _cameraPos_1.eulerAngles;
        _cameraRot[1] = _cameraPos_2.eulerAngles;
        
        // Index 0 is refreshed from the rotate target on each call. An entry left at zero in the
        // inspector counts as unset and is filled from the matching child.
        CameraPos[0] = _cameraPos_0.localPosition;
        CameraRot[0] = _cameraPos_0.eulerAngles;

        if (CameraPos[1] == Vector3.zero)
        {
            CameraPos[1] = _cameraPos_1.localPosition;
            CameraRot[1] = _cameraPos_1.eulerAngles;
        }

        if (CameraPos[2] == Vector3.zero)
        {
            CameraPos[2] = _cameraPos_2.localPosition;
            CameraRot[2] = _cameraPos_2.eulerAngles;
        }

        // Picks the base pose that Reset and ChangeCameraEffect return to: entry 0 when running
        // forward, entry 2 in reverse.
        if (_scene.IsForward)   //左からの時
        {
            _cameraPosition = _cameraPos_0.localPosition;
            _cameraRotation = _cameraPos_0.eulerAngles;
        }
        else                    //右からの時
        {
            _cameraPosition = CameraPos[2];
            _cameraRotation = CameraRot[2];
        }

        for (int i = ChangeTime.Count; i < 3; i++) { ChangeTime.Add(1f); }

        // MoveScreen adds these offsets to a mode position: -5 on z for up, +5 for down.
        _screenPosUp[0] = new Vector3(0f, 0f, -5f);
        _screenPosDown[0] = new Vector3(0f, 0f, 5f);

        _screenPosUp[1] = new Vector3(0f, 0f, -5f);
        _screenPosDown[1] = new Vector3(0f, 0f, 5f);

        #endregion
        
        InitFadeShader();

        // Runs last because Reset uses the sorted lanes, the move utility and the base pose set
        // above.
        Reset();
	}
	
	private void InitFadeShader()
	{
		_fadeShaders.Clear();
		// Only shaders present when this runs are gathered.
		_fadeShaders.AddRange(FindObjectsOfType<MRFadeShader>());
		
		_checkFadeColliders.Clear();
		
		for(int i = 0; i < _fadeShaders.Count; i++)
		{
			_checkFadeColliders.AddRange(_fadeShaders[i].FadeBoxColliders);
		}
	}
	
	private void CheckAssetShelter()
	{
		// Casts a 0.5 radius sphere from the camera toward the runner. No distance limit is given,
		// so hits beyond the runner count too.
		RaycastHit[] hits = 
		Physics.SphereCastAll(_mainCamera.transform.position, 0.5f, Vector3.Normalize(_mainRunner.transform.position - _mainCamera.transform.position));
		
		foreach(MRFadeShader ms in _fadeShaders)
		{
			// Each shader fades in or out according to whether the cast touched it, so this runs
			// every unpaused frame.
			if(ms.CheckCollision(hits))
			{
				ms.FadeShaderEffect(true);
			}
			else
			{
				ms.FadeShaderEffect(false);
			}
		}
	}
	
	public void ResetCameraTrackLine()
	{
		// Rebuilds every lane at the cached height with no lateral shift.
		for(int i = 0; i < _cameraLines.Length; i++)
		{
            SetTrackLinePosition(_cameraLines[i], 0, _cameraHeight, _extraPosition);
		}
	}
	
	public void SetTrackLinePosition(MRTrackLine trackLine, float distance, float height, Vector3 extra)
	{
		// Builds an offset copy of the lane spline. Each point moves sideways in the XZ plane,
		// perpendicular to the segment from the previous point, by |distance + extra.x|, and rises
		// by height + extra.y. The result then replaces the spline.
		List<Vector3> newPoints = new List<Vector3>();

        Vector2 normal;	// 法線ベクトル
		
		Vector2 previous = Vector2.zero;	// 何ポイント前
		Vector2 current;	// 何ポイント後

        Vector2 subVec = Vector2.zero; //補助ベクトル

        Vector3 nextV3 = Vector3.zero; //次の座標

        foreach (Vector3 v3 in trackLine.TrackSpline.SplinePoints)
        {
            // A point within 1 unit of the origin has no usable direction, so it is shifted
            // straight along x and y and becomes the reference for the next point.
            if (v3.magnitude < 1f)
            {
                nextV3 = v3 + new Vector3(distance + extra.x, height + extra.y, 0);       //次の座標

                newPoints.Add(nextV3);                    //次の座標を追加
                previous = new Vector2(v3.x, v3.z);  //前の座標を更新

                continue;
            }

            current = new Vector2(v3.x, v3.z);       //次の座標
            subVec = current - previous;        //次と前の座標の差
                                                //前の座標から、新しい補助ベクトルを計算

            if (distance > 0)
            {
                normal = new Vector2(subVec.y, -subVec.x);      //補助ベクトルの垂直ベクトルを計算
            }
            else
            {
                normal = new Vector2(-subVec.y, subVec.x);      //補助ベクトルの垂直ベクトルを計算
            }

            // Example: previous (0,0), current (0,10) and distance 2 give normal (10,0).
            // Normalised and scaled by 2 this becomes x 2, z 10; distance -2 gives x -2, z 10.
            nextV3 = new Vector3((normal.normalized * Mathf.Abs(distance + extra.x) + current).x, //新しい補助ベクトルと垂直ベクトルから、
                                    v3.y + height + extra.y,                                        //新しい補助ベクトルと垂直ベクトルの和を伸ばし、
                                    (normal.normalized * Mathf.Abs(distance + extra.x) + current).y);   //次の座標を計算

            newPoints.Add(nextV3);        					//次の座標を追加
            previous = new Vector2(v3.x, v3.z);  	//前の座標を更新
        }
		
		trackLine.InitTrackSpline(newPoints.ToArray());
	}

	
	void Handle_mainRunnerStateChanged (object sender, MRRunnerStateChangedEventArgs evt)
	{				
		// Once the end clip has started, runner states no longer change camera animation.
		if(_isPlayEnd)
			return;
			
		if(evt.currentState == MRRunnerState.RS_MoveLeft)
		{
			MRTrackLine _nextLine = GetNextLine(_currentTrackLine, true);

            // Lane changes only tilt the camera in fish-eye mode, using the rotation stored for
            // the target lane's trackId.
            if (_fishEye)
            {
                iTween.RotateTo(_rotateTarget.gameObject, iTween.Hash("rotation", rotations[_nextLine.trackId], "time", rotateTime, "easetype", rotateType, "islocal", true, "delay", startRotateDelay));
            }
        }
		else if(evt.currentState == MRRunnerState.RS_MoveRight)
		{
			MRTrackLine _nextLine = GetNextLine(_currentTrackLine, false);

			if(_fishEye)
			{
				iTween.RotateTo(_rotateTarget.gameObject, iTween.Hash("rotation", rotations[_nextLine.trackId], "time", rotateTime, "easetype", rotateType, "islocal", true, "delay", startRotateDelay));
			}
		}
		
		if(evt.currentState == MRRunnerState.RS_Running || evt.currentState == MRRunnerState.RS_Tired || evt.currentState == MRRunnerState.RS_Charge)
		{
			_animation.CrossFade(Camera_RaceLoop);
		}
		else if(evt.currentState == MRRunnerState.RS_Dash1)
		{
			// The three dash levels share one clip, scaled by weight 0.3, 0.6 and 1.
			_animation[Camera_DashLoop].weight = 0.3f;
			_animation.CrossFade(Camera_DashLoop);
		}
		else if(evt.currentState == MRRunnerState.RS_Dash2)
		{
			_animation[Camera_DashLoop].weight = 0.6f;
			_animation.CrossFade(Camera_DashLoop);
		}
		else if(evt.currentState == MRRunnerState.RS_Dash3)
		{
			_animation[Camera_DashLoop].weight = 1f;
			_animation.CrossFade(Camera_DashLoop);
		}
		else if(evt.currentState == MRRunnerState.RS_BargeLeft_Normal
        || evt.currentState == MRRunnerState.RS_BargeLeft_Middle
        || evt.currentState == MRRunnerState.RS_BargeLeft_Big
        || evt.currentState == MRRunnerState.RS_BargeLeft_Huge)
		{
			_animation.CrossFade(Camera_AttackLeft);
		}
		else if(evt.currentState == MRRunnerState.RS_BargeRight_Normal ||
            evt.currentState == MRRunnerState.RS_BargeRight_Huge ||
        	evt.currentState == MRRunnerState.RS_BargeRight_Middle ||
        	evt.currentState == MRRunnerState.RS_BargeRight_Big)
		{
			_animation.CrossFade(Camera_AttackRight);
		}
		else if(evt.currentState >= MRRunnerState.RS_HurtFromLeft_Normal && evt.currentState <= MRRunnerState.RS_HurtBack_Laser && evt.currentState != MRRunnerState.RS_HurtFromRight_Normal)
		{
			_animation.Play(Camera_HitDefault);
			_cameraJump = false;
		}
		else if(evt.currentState == MRRunnerState.RS_HurtFromRight_Normal)
		{
			_animation.Play(Camera_AttackRight);
			_cameraJump = false;
		}
		else if(evt.currentState == MRRunnerState.RS_Jump && _isFirstJump)
		{
            _animation.Stop();
			_isFirstJump = false;
			_keepTime = 0;
			_cameraJump = true;
			_hitJump = false;
		}
		else if(evt.currentState == MRRunnerState.RS_Jump || evt.currentState == MRRunnerState.RS_Jump_High || evt.currentState == MRRunnerState.RS_Jump_Even)
		{
			_cameraJump = true;
			_hitJump = true;
		}
	}
	
	void HandleMRSceneInstanceRaceEventHandler (object sender, MREventArgs evt)
	{
		// Expects every event on RaceEventHandler to be MRRaceStateEventArgs; any other type
		// leaves e null.
		var e = evt as MRRaceStateEventArgs;
		if(e.currentState == MRRaceState.InRace)
		{
			_animation.Play(Camera_StartRace);
			// The loop clip is queued to cross-fade in after the start clip ends.
			_animation.CrossFadeQueued(Camera_RaceLoop);
		}
		
		// In finish-level mode the clips keep playing when the race ends.
		if(e.currentState == MRRaceState.Ended && !_isFinishLevel)
		{
			_animation.Stop();
		}
	}
	
	public void ForwardInLine(float forwardLength)
	{
		// Updated before moving, so the turn rate reflects the runner's current speed.
		UpdateRotateSpeed();
		ForwardInTrackLine(_moveUtility, TrackLine, forwardLength);
	}
	
	/// <summary>
	/// 走者にあわせて、コスモスモードとカメラの回転スピードを調整する
	/// 走攻者が速くなると、コスモスモードがはやくなり、カメラも回転スピードを高まり
	/// </summary>
	void UpdateRotateSpeed()
	{
		_rotateSpeed = _mainRunner.Runner.Speed * ROTATE_SPEED_RATE;
		// The upper bound equals the value itself, so this only raises results below
		// ROTATE_SPEED_MIN. Speed 1 gives 3, raised to 5; speed 4 gives 12, which is kept.
		_rotateSpeed = Mathf.Clamp(_rotateSpeed, ROTATE_SPEED_MIN, _mainRunner.Runner.Speed * ROTATE_SPEED_RATE);
	}
	
	
	#region For cosmos mode
	/// <summary>
	/// コスモス空間はスプライン位置を再計算しなければならないのので、改造した
	/// </summary>
    /// <param name="utility"></param>
    /// <param name="spline"></param>
    /// <param name="forwardLength"></param>
    /// <param name="needDelta"></param>
	private void ForwardInTrackLine(MRMoveUtility utility, MRTrackLine spline, float forwardLength, bool needDelta = true)
	{
		// Walks segment by segment from the stored index and in-segment offset. Lengths 5,5,5 at
		// index 0 with offset 2 and a step of 9 give 11, then 6 at index 1, then 1 at index 2. The
		// position becomes segment 2's start plus 1 along its orientation.
		int splineIndex = utility.splineIndex;
		
		utility.moveLength += forwardLength;
		float lenRemain = utility.forwardLength + forwardLength;
		float vertexDist = spline.GetSubLength(splineIndex);

		while (lenRemain >= vertexDist && splineIndex < spline.VertexCount)
		{
			lenRemain -= vertexDist;

			++splineIndex;
			vertexDist = spline.GetSubLength(splineIndex);
		}
		
		// Negative remainders step back. Index 2 with offset 1 and a step of -4 gives -3, which
		// becomes 5 - 3 = 2 at index 1.
		while(lenRemain < 0 && splineIndex < spline.VertexCount && splineIndex > 0)
		{
			--splineIndex;
			lenRemain = spline.GetSubLength(splineIndex) + lenRemain;
			vertexDist = spline.GetSubLength(splineIndex);
        }

		Quaternion orient = spline.GetOrientation(splineIndex);		// 次の座標の回転
		Vector3 pos = spline.GetPosition(splineIndex);		// 次の座標

		utility.forwardLength = lenRemain;			//前に走る距離
		
		// On zero-delta frames, such as a paused timescale, rotation is left alone while position
		// still updates.
		if (Time.deltaTime != 0)
		{
			if(needDelta)
			{
				//角度差に応じて、回転スピードを更新
				float rotateSpeedRatio = Quaternion.Angle(utility.transform.rotation, orient) / DEGREE_RATE;
				
				//現座標の回転は次の座標の回転までに回転する
				utility.transform.rotation = 
				Quaternion.RotateTowards(utility.transform.rotation, orient, rotateSpeedRatio * _rotateSpeed * Time.deltaTime);
				
				utility.trackTransform.rotation = utility.transform.rotation;
			}
			else
			{
				// Without delta the camera snaps straight to the segment orientation, as Reset
				// does when placing it in reverse.
				utility.transform.rotation = orient;
				utility.trackTransform.rotation = utility.transform.rotation;
			}
		}

		  utility.transform.position = orient * (utility.forwardLength * Vector3.forward) + pos;
        
		utility.SetTrackPosition(spline.trackId);
		
		utility.splineIndex = splineIndex;
		
	}
	#endregion
	
	public void MoveInLine(float forwardLength, bool toLeft)
	{
		// Moving left increases trackId, so the gap indexed by trackId is used; moving right uses
		// the gap at trackId - 1.
		_currentLanePercentage = _lanePercentage[(!toLeft)?TrackLine.trackId-1:TrackLine.trackId];

		MRHelper.MoveInTrackLine(_moveUtility,
			_currentTrackLine, GetNextLine(_currentTrackLine, toLeft), forwardLength * _currentLanePercentage);

		// Only a call whose distance exactly equals one track width commits the camera to the new
		// lane.
		if(forwardLength == MRScene.Instance.TrackWidth){
			TrackLine = GetNextLine(_currentTrackLine, toLeft);
		}
	}
	
	public void MoveTwoLine(float forwardLength, bool toLeft)
	{
		_currentLanePercentage = _lanePercentage[(!toLeft)?TrackLine.trackId-1:TrackLine.trackId];
					
		float percentage = _lanePercentage[(!toLeft)?TrackLine.trackId-2:TrackLine.trackId+1];
		MRTrackLine _nextLine = GetNextLine(_currentTrackLine, toLeft);
		_nextLine = GetNextLine(_nextLine, toLeft);
		
		MRHelper.MoveInTrackLine(_moveUtility, _currentTrackLine, 
                                 _nextLine, forwardLength * _currentLanePercentage);
		
		// The first call at or beyond one width only sets the flag. A later call at exactly two
		// widths clears it and commits two lanes over; a call at two widths while the flag is
		// clear only sets it.
		if(forwardLength >= MRScene.Instance.TrackWidth && !_isGetTrackLine){
			_isGetTrackLine = true;
		}
		else if(forwardLength == MRScene.Instance.TrackWidth * 2f){
			_isGetTrackLine = false;
			
			TrackLine = GetNextLine(_currentTrackLine, toLeft);
			TrackLine = GetNextLine(TrackLine, toLeft);
		}
	}
	
	public void Reset()
	{
		ResetAnimation();
		TrackLine = _cameraLines[Mathf.CeilToInt((_cameraLines.Length / 2))];
		_moveUtility.Reset();
		_moveUtility.ResetTOStartPosition();
		
		// In reverse the camera starts near the spline end (Length + startDistance, where
		// startDistance is negative) and snaps its rotation.
		if(!_scene.IsForward)
			ForwardInTrackLine(_moveUtility, TrackLine, TrackLine.Length + startDistance + _extraPosition.z, false);
		else
			ForwardInTrackLine(_moveUtility, TrackLine, startDistance + _extraPosition.z);
		// Outside fish-eye mode the lane tilt drops its z roll.
		if(_fishEye)
		{
			iTween.RotateTo(_rotateTarget.gameObject, iTween.Hash("rotation", rotations[TrackLine.trackId], "time", rotateTime, "easetype", rotateType, "islocal", true, "delay", startRotateDelay));
		}
		else
		{
			Vector3 rot = new Vector3(rotations[TrackLine.trackId].x, rotations[TrackLine.trackId].y, 0);
			iTween.RotateTo(_rotateTarget.gameObject, iTween.Hash("rotation", rot, "time", rotateTime, "easetype", rotateType, "islocal", true, "delay", startRotateDelay));
		}
		
		_isPlayEnd = false;
		
		_isFirstJump = true;
		_cameraJump = false;

        _isFinishLevel = false;
		
		_mainCamera.transform.localPosition = Vector3.zero;
		_mainCamera.transform.localRotation = Quaternion.identity;

		#region DoTween
		// Tweens back to the base pose after a 1 second delay. OnCompleteMoveScreen re-enables
		// movement when the tween finishes.
		if(_rotateTarget.position != _cameraPosition) 
		{
			iTween.MoveTo(_rotateTarget.gameObject, iTween.Hash("easeType", changeType, "time", _changeSpeed, "position", _cameraPosition, "delay", 1.0f, "islocal", true, "onComplete", "OnCompleteMoveScreen", "onCompleteTarget", this.gameObject));
        }
		
		if(_rotateTarget.eulerAngles != _cameraRotation)
		{	
			iTween.RotateTo(_rotateTarget.gameObject, iTween.Hash("rotation", _cameraRotation, "time", _changeSpeed, "easetype", changeType, "delay", 1f, "islocal", true));
		}
		#endregion
		
		// Clears the change flags at once and writes mode 0 back to the scene; Reset's own tweens
		// still finish later.
		OnCompleteCameraEffectOver();
	}

	public void ResetForEndless()
	{
		// Keeps the current lane and lateral position but restarts progress and in-segment offset
		// at zero before re-advancing by the start lead.
		_moveUtility.forwardLength = 0;
		_moveUtility.moveLength = 0;
		_moveUtility.splineIndex = 0;
		_moveUtility.transform.localPosition = new Vector3(_moveUtility.transform.localPosition.x, _moveUtility.transform.localPosition.y, 0);
        ForwardInTrackLine(_moveUtility, TrackLine, startDistance + _extraPosition.z);
	}
	
	public void ResetForFinishLevel()
	{
		// Marks finish-level mode so a race end does not stop the clips. No lane tilt, tween or
		// animation reset is done here.
		_isFinishLevel = true;
		
		TrackLine = _cameraLines[Mathf.CeilToInt((_cameraLines.Length / 2))];
		_moveUtility.Reset();
		_moveUtility.ResetTOStartPosition();
		ForwardInTrackLine(_moveUtility, TrackLine, startDistance + _extraPosition.z);
		_mainCamera.transform.localPosition = Vector3.zero;
		_mainCamera.transform.localRotation = Quaternion.identity;
	}
	
	void ResetAnimation()
	{
		// Unity blends higher layers first, so shake outranks jump, jump outranks hits, and the
		// race loop sits below every action clip. Both attack clips share layer 5.
		_animation[Camera_TurnOn].layer = 0;
		_animation[Camera_StartRace].layer = 1;
		_animation[Camera_RaceLoop].layer = 2;
		_animation[Camera_DashLoop].layer = 3;
		_animation[Camera_EndRace].layer = 4;
		_animation[Camera_AttackLeft].layer = 5;
		_animation[Camera_AttackRight].layer = 5;
		_animation[Camera_HitDefault].layer = 6;
		_animation[Camera_Special].layer = 7;
		_animation[Camera_Jump].layer = 8;
		_animation[Camera_Jump_Again].layer = 9;
		_animation[Camera_Shake].layer = 10;
		// Only the finish clip may be missing; the twelve clips above must all exist.
		if(_animation[Camera_Finish] != null)
			_animation[Camera_Finish].layer = 11;
			
		_animation.Stop();
		
		_keepTime = 0;
	}

	public void UpdateLater()
	{
		if(MRScene.Instance != null &&
		   MRScene.Instance.GamePause)
			return;
		
		// The end-clip, jump and first-jump logic only runs while in race. Mode changes and
		// scenery fading run on every unpaused frame.
		if(MRScene.Instance.State == MRRaceState.InRace)
		{
			if(MRScene.Instance.CurrentLevel.Mode != MRMode.Special)
			{
				// Forward on a 500 long spline with a lead of 10, the end clip starts once
				// moveLength passes 490. In reverse it starts once moveLength drops below 10.
				if((MRScene.Instance.IsForward && _mainRunner.Runner.MoveUtility.moveLength + endAnimationStartDistance > TrackLine.TrackSpline.Length) ||
					(!MRScene.Instance.IsForward && _mainRunner.Runner.MoveUtility.moveLength - endAnimationStartDistance < 0))
				{
					if(!_isPlayEnd)
					{
						_animation.CrossFade(Camera_EndRace);
						_isPlayEnd = true;

                        // Plays only once per Reset, because _isPlayEnd also blocks runner-state
                        // animation changes.
                        MRScene.Instance.InEnding = true;
					}
				}
			}	
			
			// Re-arms the plain first-jump bob once the runner has left all three jump states.
			if(!_isFirstJump)
			{
				if(_mainRunner.State != MRRunnerState.RS_Jump && 
					_mainRunner.State != MRRunnerState.RS_Jump_High &&
					_mainRunner.State != MRRunnerState.RS_Jump_Even)
					_isFirstJump = true;
			}
			
			if(_cameraJump)
			{
				// Height is 2·sin(1.25π·t). It is 2 at t 0.4, the peak, and back to 0 at t 0.8,
				// where the bob ends.
				if(_mainCamera.gameObject.transform.localPosition.y >= 0 && _keepTime < 0.8f)
				{
					if(_hitJump)
					{
						// The hit bob climbs to the peak and holds there until the runner's
						// current animator state is past halfway. It then drops into the plain
						// branch to descend.
						if(_keepTime <= 0.4f)
						{
							if(_keepTime < 0.4f)
							{
								_keepTime += Time.deltaTime * _keepTimeSpeed;
								if(_keepTime > 0.4f)
									_keepTime = 0.4f;
							}

							if(_mainRunner.RunnerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.5f)
							{
								_hitJump = false;
								_keepTime = 0.4f;	
							}

							_mainCamera.gameObject.transform.localPosition = 
							new Vector3(0,2f*Mathf.Sin(1.25f*_keepTime*Mathf.PI),0);
						}
						else if(_keepTime > 0.4f)
						{				
							// Mirrors t around the peak, so 0.6 becomes 0.2 at the same height.
							// This lets a hit bob starting past the peak climb back toward it.
							_keepTime = 0.8f - _keepTime;

                            _mainCamera.gameObject.transform.localPosition = 
							new Vector3(0,2f*Mathf.Sin(1.25f*_keepTime*Mathf.PI),0);
						}
					}
					else
					{
						_keepTime += Time.deltaTime * _keepTimeSpeed;
						_mainCamera.gameObject.transform.localPosition = 
						new Vector3(0,2f*Mathf.Sin(1.25f*_keepTime*Mathf.PI),0);
					}
				}
				else
				{
					// On landing or timeout the offset is cleared and the race loop is faded back
					// in.
					_mainCamera.gameObject.transform.localPosition = Vector3.zero;
					_animation.CrossFade(Camera_RaceLoop);
					_cameraJump = false;
				}
			}
		}

        // The scene's mode is copied every unpaused frame, so a value written there takes effect
        // on the next call.
        change = MRScene.Instance.cameraMode;

		ChangeCameraEffect();

		CheckAssetShelter();
	}

    private MRTrackLine GetNextLine(MRTrackLine current, bool toLeft)
    {
        // Left is trackId + 1 and right is trackId - 1.
        int next = (!toLeft) ? current.trackId - 1 : current.trackId + 1;

        foreach (MRTrackLine cl in _cameraLines)
        {
            if (next == cl.trackId)
            {
                return cl;
            }
        }
        
        // With no neighbour the current lane comes back, so moves at the outer lanes stay put.
        return current;
    }

	//可視範囲を変更
	public void SwitchFishEye()
	{
		_fishEye = !_fishEye;
	}
	
	#region Camera Action

	public void PlayAnimationEvent(string animationName)
	{
		_animation.Play(animationName);
	}

	public void StopAnimation()
    {
        _animation.Stop();
    }

	private bool _isFirstJump = true;
	private bool _cameraJump;
	private bool _hitJump;
	private float _keepTime = 0;
    private float _keepTimeSpeed = 1f; 

    /// <summary>
    /// Drops the camera back to zero height and restarts the bob timer. It leaves _cameraJump as it
    /// was.
    /// </summary>
    public void CameraJumpAnimation()
	{
        _animation.Stop();
			
		_isFirstJump = true;
			
        Vector3 pos = _mainCamera.gameObject.transform.localPosition;
        _mainCamera.gameObject.transform.localPosition = new Vector3(pos.x, 0, pos.z);
		_keepTime = 0f;
    }

    #endregion

	#region Camera Change Screen
	//-----------------------------------------------
	//終了すると画面をとまる、カメラをもとにもどる
	//-----------------------------------------------
	private void OnCompleteCameraEffectOver()
	{
        // Returns every flag to idle and writes mode 0 back to the scene, so ChangeCameraEffect
        // sees no pending change.
        _isChange = false;
		
		_canMoveScreen = true;
		_isMoveScreen = false;

		_canMove = true;
		
		_mainRunner.Runner.StepMode = 0;
		
		change = MRScene.Instance.cameraMode = 0;
	}
	
	IEnumerator CompleteCameraEffect()
	{
		// Runs 1.5 seconds after a return starts, so _isChange stays set while the return tween
		// plays.
		yield return new WaitForSeconds(1.5f);
		_isChange = false;
		
		_canMoveScreen = true;
		_isMoveScreen = false;
		
		change = MRScene.Instance.cameraMode = -1;
	}
	
	//move screen
	private void OnCompleteCameraEffectChange()
	{
		_canMoveScreen = true;
	}
	
	IEnumerator StopMoveScreen()
	{
		yield return new WaitForSeconds(1.5f);
		_canMoveScreen = false;
	}
	
	private void OnCompleteMoveScreen()
	{
		_canMove = true;
	}
	
	//-----------------------------------------------
	//画面を移動する
	//-----------------------------------------------
	public void MoveScreen(bool direction)
	{
		// Only mode 1 or 2 moves. The move takes half of _changeSpeed and re-enables movement when
		// done.
		if(!_isMoveScreen)
		{
			if(change == 1)
			{
				if(direction)
				{
                    iTween.MoveTo(_rotateTarget.gameObject, iTween.Hash("easeType", changeType, "time", 0.5f * _changeSpeed, "position", _cameraPos[0] + _screenPosDown[0], "islocal", true, "onComplete", "OnCompleteMoveScreen", "onCompleteTarget", this.gameObject));
				}
				else
				{
					iTween.MoveTo(_rotateTarget.gameObject, iTween.Hash("easeType", changeType, "time", 0.5f * _changeSpeed, "position", _cameraPos[0] + _screenPosUp[0], "islocal", true, "onComplete", "OnCompleteMoveScreen", "onCompleteTarget", this.gameObject));
				}
			}
			else if(change == 2)
			{
				if(direction){
					iTween.MoveTo(_rotateTarget.gameObject, iTween.Hash("easeType", changeType, "time", 0.5f * _changeSpeed, "position", _cameraPos[1] + _screenPosDown[1], "islocal", true, "onComplete", "OnCompleteMoveScreen", "onCompleteTarget", this.gameObject));
				}
				else{
					iTween.MoveTo(_rotateTarget.gameObject, iTween.Hash("easeType", changeType, "time", 0.5f * _changeSpeed, "position", _cameraPos[1] + _screenPosUp[1], "islocal", true, "onComplete", "OnCompleteMoveScreen", "onCompleteTarget", this.gameObject));
				}
			}
		}
		// Set even when no tween started, so later calls are ignored until a reset path clears it.
		_isMoveScreen = true;
	}

    //-----------------------------------------------
    //画面の前後を変更する
    //-----------------------------------------------

    //０：移動なし、１：モード１、２：モード２
    //０→１、０→２：変化時間
    //１→２、２→１、１→０、２→０：元に戻る時間

	private void ChangeCameraEffect()
	{
		// Inside this branch change is 0, so the ternaries pick ChangeTime[0] and base pose 0
		// forward or 2 in reverse, after a 1 second delay.
		if(change == 0 && _isChange) //元に戻る時
		{
			//カメラの座標と回転
			#region DoTween
			if(_rotateTarget.position != _cameraPosition) 
			{
                if (_scene.IsForward)
                {
                    iTween.MoveTo(_rotateTarget.gameObject, iTween.Hash("easeType", changeType, "time", ChangeTime[change <= 0 ? 0 : change], "position", CameraPos[change <= 0 ? 0 : change], "delay", 1f, "islocal", true, "onComplete", "OnCompleteMoveScreen", "onCompleteTarget", this.gameObject));
                }
                else
                {
                    iTween.MoveTo(_rotateTarget.gameObject, iTween.Hash("easeType", changeType, "time", ChangeTime[change <= 0 ? 0 : change], "position", CameraPos[change <= 0 ? 2 : change], "delay", 1f, "islocal", true, "onComplete", "OnCompleteMoveScreen", "onCompleteTarget", this.gameObject));
                }
            }
			
			if(_rotateTarget.eulerAngles != _cameraRotation) 
			{
                if (_scene.IsForward)
                {
                                iTween.RotateTo(_rotateTarget.gameObject, iTween.Hash("rotation", CameraRot[change <= 0 ? 0 : change], "time", ChangeTime[change <= 0 ? 0 : change], "easetype", changeType, "delay", 1f, "islocal", true));
				}
                else
                {
                    iTween.RotateTo(_rotateTarget.gameObject, iTween.Hash("rotation", CameraRot[change <= 0 ? 2 : change], "time", ChangeTime[change <= 0 ? 0 : change], "easetype", changeType, "delay", 1f, "islocal", true));
                }
            }
			#endregion
			
			for(int i = 0; i < _isForward.Length; i++){
				_isForward[i] = 0;
			}
			
			_mainRunner.Runner.StepMode = -2;
			
			// A runner still running with a step offset is made to jump as the pose returns.
			if(_mainRunner.State == MRRunnerState.RS_Running && _mainRunner.Runner.StepCount != 0)
			{
				_mainRunner.ChangeState(MRRunnerState.RS_Jump);
			}
			
			// Writing -1 makes this branch run once per return. The coroutine writes -1 again when
			// it clears _isChange.
			change = MRScene.Instance.cameraMode = -1;
			
			StartCoroutine(CompleteCameraEffect());
		}
		else if(change > 0 && !_isChange)		//変更し始める時
		{
			_isChange = true;
			_moveCount = _stepCount = 0;

			for(int i = 0; i < _isForward.Length; i++){
				_isForward[i] = 0;
			}
			
			//走者と他の空間を見えるために、走者が四方のエフェクトを出す
			ParticleSystem[] pars = _mainRunner.RunnerFX.Control_4Way;
			foreach(ParticleSystem part in pars)
			{
				part.Play();
			}

            //ここからはカメラの変化
            if (_scene.IsForward)
            {
                iTween.MoveTo(_rotateTarget.gameObject, iTween.Hash("easeType", changeType, "time", ChangeTime[change <= 0 ? 0 : change], "position", CameraPos[change <= 0 ? 0 : change], "islocal", true, "onComplete", "OnCompleteMoveScreen", "onCompleteTarget", this.gameObject));
                iTween.RotateTo(_rotateTarget.gameObject, iTween.Hash("rotation", CameraRot[change <= 0 ? 0 : change], "time", ChangeTime[change <= 0 ? 0 : change], "easetype", changeType, "islocal", true));

            }
            else
            {
                iTween.MoveTo(_rotateTarget.gameObject, iTween.Hash("easeType", changeType, "time", ChangeTime[change <= 0 ? 0 : change], "position", CameraPos[change <= 0 ? 2 : change], "islocal", true, "onComplete", "OnCompleteMoveScreen", "onCompleteTarget", this.gameObject));
                iTween.RotateTo(_rotateTarget.gameObject, iTween.Hash("rotation", CameraRot[change <= 0 ? 2 : change], "time", ChangeTime[change <= 0 ? 0 : change], "easetype", changeType, "islocal", true));
            }
		}else if(_moveCount != _stepCount){		//ステップ前後時の変更
			
			Vector3 v_1 = Vector3.zero;
			Vector3 v_2 = Vector3.zero;
			
			// Step 1 adds ForwardPosition[0] and step 2 adds entries 0 and 1; step -1 adds
			// BackPosition[0] and step -2 adds entries 0 and 1. Combinations not listed keep zero
			// offsets and return to the plain pose.
			if(_moveCount < _stepCount){	//移動ステップをあげる
				
				if(_moveCount >= 0){
					
					if(_stepCount == 1){
						
						v_1 = ForwardPosition[0];
						v_2 = ForwardRotation[0];
					}else if(_stepCount == 2){
						
						// The arrays must hold two entries to reach step 2 or -2.
						v_1 = ForwardPosition[0] + ForwardPosition[1];
						v_2 = ForwardRotation[0] + ForwardRotation[1];
					}
				}else{
					if(_stepCount == 0){
						
						v_1 = Vector3.zero;
						v_2 = Vector3.zero;
					}else if(_stepCount == -1){
						
						v_1 = BackPosition[0];
						v_2 = BackRotation[0];
					}
				}

                if (_scene.IsForward)
                {
                    iTween.MoveTo(_rotateTarget.gameObject, iTween.Hash("easeType", BackForwardType, "time", BackForwardTime, "position", CameraPos[change <= 0 ? 0 : change] + v_1, "islocal", true));
                    iTween.RotateTo(_rotateTarget.gameObject, iTween.Hash("rotation", CameraRot[change <= 0 ? 0 : change] + v_2, "time", BackForwardTime, "easetype", BackForwardType, "islocal", true));

                }
                else
                {
                    iTween.MoveTo(_rotateTarget.gameObject, iTween.Hash("easeType", BackForwardType, "time", BackForwardTime, "position", CameraPos[change <= 0 ? 2 : change] + v_1, "islocal", true));
                    iTween.RotateTo(_rotateTarget.gameObject, iTween.Hash("rotation", CameraRot[change <= 0 ? 2 : change] + v_2, "time", BackForwardTime, "easetype", BackForwardType, "islocal", true));
                }
            }else if(_moveCount > _stepCount){	//移動ステップを戻る

				if(_moveCount > 0){
					
					if(_stepCount == 1){
						
						v_1 = ForwardPosition[0];
						v_2 = ForwardRotation[0];
					}else if(_stepCount == 0){
						
						v_1 = Vector3.zero;
						v_2 = Vector3.zero;
					}
				}else{
					if(_stepCount == -1){
						
						v_1 = BackPosition[0];
						v_2 = BackRotation[0];
					}else if(_stepCount == -2){

						v_1 = BackPosition[0] + BackPosition[1];
						v_2 = BackRotation[0] + BackRotation[1];
					}
				}

                if (_scene.IsForward)
                {
                    iTween.MoveTo(_rotateTarget.gameObject, iTween.Hash("easeType", BackForwardType, "time", BackForwardTime, "position", CameraPos[change <= 0 ? 0 : change] + v_1, "islocal", true));
                    iTween.RotateTo(_rotateTarget.gameObject, iTween.Hash("rotation", CameraRot[change <= 0 ? 0 : change] + v_2, "time", BackForwardTime, "easetype", BackForwardType, "islocal", true));
                }
                else
                {
                    iTween.MoveTo(_rotateTarget.gameObject, iTween.Hash("easeType", BackForwardType, "time", BackForwardTime, "position", CameraPos[change <= 0 ? 2 : change] + v_1, "islocal", true));
                    iTween.RotateTo(_rotateTarget.gameObject, iTween.Hash("rotation", CameraRot[change <= 0 ? 2 : change] + v_2, "time", BackForwardTime, "easetype", BackForwardType, "islocal", true));
                }

            }
			
			// Marks the step as applied so the same tween is not reissued next frame.
			_moveCount = _stepCount;
		}
	}
	#endregion
}
