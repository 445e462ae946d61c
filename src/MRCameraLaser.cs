/*
 * Drives the boss-battle camera. MRStart rebuilds each child track line's spline at its height,
 * keeps each line's x offset in the move utility, places the utility on the middle line and
 * subscribes to race and runner events. ForwardInLine advances the utility along the current
 * spline, first through a straight lead-in of Global.BossStartOffset length, turning toward each
 * segment's orientation at a rate tied to runner speed. Lane changes tween the camera parent
 * toward an entry of rotations, and other runner states play dash, barge, hurt and loop clips on
 * layered animations. Reset and ResetForFinishLevel return the rig to its start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MRCameraLaser : MonoBehaviour, IBaseCamera {
	#region Fields
	
	/// <summary>
	/// The rotate speed is runner speed times ROTATE_SPEED_RATE, raised to at least
	/// ROTATE_SPEED_MIN. DEGREE_RATE scales how fast the utility turns per degree of remaining
	/// angle.
	/// </summary>
	private const float ROTATE_SPEED_RATE = 3.0f;
	private const float ROTATE_SPEED_MIN = 5.0f;
	private const float DEGREE_RATE = 20f;
	private const string Camera_StartRace = "Camera_Laser_01_StartRace";
	private const string Camera_RaceLoop = "Camera_Laser_02_RaceLoop";
	private const string Camera_Dash = "Camera_Laser_03_Dash02";
	private const string Camera_EndRace = "Camera_High_04_EndRace";
	private const string Camera_AttackLeft = "Camera_Laser_05_AttackLeft";
	private const string Camera_AttackRight = "Camera_Laser_06_AttackRight";
	private const string Camera_Hurt = "Camera_Laser_07_HitDefault";
    private const string Camera_Shake = "Camera_shake";
    private const string Camera_Scorpy = "Scorpy_SC01";
    private const string Camera_Gruppy = "Gruppy_SC03";
    private const string Camera_Finish = "Camera_Finish_Boss";

    private MRMoveUtility _moveUtility;
    private GameObject _cameraParent;
	private MRTrackLine[] _cameraLines;
	private MRTrackLine _currentTrackLine;
	private MRTrackLine _targetTrackLine;

    private Camera _mainCamera;
    private Transform _moveTarget;
	
	private MRRunnerController _mainRunnerController;
	
	/// <summary>
	/// Per-lane parent rotations. They are indexed by trackId at start and by 4 minus the target
	/// lane on lane changes, so lanes 0 to 4 need five entries.
	/// </summary>
	public Vector3[] rotations;

	private Animation _animation;

	public bool _isPlayEnd = false;
	
	private bool _fishEye=false;
	
	private bool _stopPlay=false;
    
    public float startDistance = 10.0f;
    public float rotateTime = 1f;
    public iTween.EaseType rotateType = iTween.EaseType.easeInOutQuart;
    public float startRotateDelay = 0.25f;

    public float endAnimationStartDistance = 10.0f;
    
    /// <summary>
    /// When false, lane changes leave the camera parent's rotation as it is.
    /// </summary>
    private bool _cameraMove = true;
	#endregion
	
	#region Property
	public GameObject MoveUtility {
        get { return _moveTarget.gameObject; }
    }

    public MRMoveUtility Utility {
        get { return _moveUtility; }
    }

    public Camera MainCamera {
        get { return _mainCamera; }
    }

	private float _rotateSpeed = 5.0f;
    public MRTrackLine TrackLine {
        get { return _currentTrackLine; }
        private set {
            _currentTrackLine = value;
            if (_moveUtility != null)
            {
                _moveUtility.startPosition = value.StartPoint;
            }
        }
	}
	
	public bool StopPlay
    {
		get { return _stopPlay; }
		set { _stopPlay = value; }
	}

    public bool CameraMove
    {
        get { return _cameraMove; }
        set { _cameraMove = value; }
    }
	#endregion
	
	#region init
	
	/// <summary>
	/// Set by ResetForFinishLevel so the race-ended event no longer stops the animations; Reset
	/// clears it.
	/// </summary>
	private bool _isFinishLevel;

	private void Awake () {
        _mainCamera = GetComponentInChildren<Camera>();
        _moveTarget = transform.FindChild("CameraMoveUtility");
        _cameraParent = MRHelper.FindInChildren(gameObject, "CameraParent", false);
        _animation = _mainCamera.GetComponent<Animation>();
	}
	
	public void MRStart () {
        _cameraLines = GetComponentsInChildren<MRTrackLine>();
        // Each spline is rebuilt with zero sideways offset and raised by the line's local y. The
        // local position is saved as StartTrack before sorting.
        for (int i = 0; i < _cameraLines.Length; i++)
        {
            SetTrackLinePosition(_cameraLines[i], 0, _cameraLines[i].transform.localPosition.y);
            _cameraLines[i].StartTrack = _cameraLines[i].transform.localPosition;
        }
        Array.Sort(_cameraLines);

        _mainRunnerController = MRScene.Instance.GetMainRunnerController();

        // Integer division: 5 lines select index 2.
        _currentTrackLine = _cameraLines[Mathf.CeilToInt(_cameraLines.Length / 2)];
        _moveUtility = new MRMoveUtility(_moveTarget, _currentTrackLine.StartPoint, 2);
        // After sorting, group i gets line i's world x, and then the line's transform is zeroed.
        // Its height is already in the spline points.
        for (int i = 0; i < _cameraLines.Length; i ++)
        {
            _moveUtility.SetTrackGroupPosition(i, new Vector3(_cameraLines[i].transform.position.x, 0, 0));
            _cameraLines[i].transform.localPosition = Vector3.zero;
        }

        MRScene.Instance.RaceEventHandler += HandleMRSceneInstanceRaceEventHandler;
        _mainRunnerController.StateChanged += Handle_mainRunnerControllerStateChanged;

        // _fishEye is cleared here, so the start rotation below always takes the branch that
        // zeroes z.
        _fishEye = false;
        _isPlayEnd = false;
        _moveUtility.Reset();
        _moveUtility.ResetTOStartPosition();
        ForwardInTrackLine(_moveUtility, TrackLine, startDistance);
		if(_fishEye)
		{
	        iTween.RotateTo(_cameraParent, iTween.Hash("rotation", rotations[TrackLine.trackId],
	                               "time", rotateTime, "easetype", rotateType, "islocal", true, "delay", startRotateDelay));
		}
		else
		{
			Vector3 rotateTo = new Vector3(rotations[TrackLine.trackId].x, rotations[TrackLine.trackId].y, 0);
			iTween.RotateTo(_cameraParent, iTween.Hash("rotation",rotateTo,
	                               "time", rotateTime, "easetype", rotateType, "islocal", true, "delay", startRotateDelay));
		}
        // The camera sits at the parent's origin with no local rotation; only the parent turns.
        _mainCamera.transform.localPosition = Vector3.zero;
        _mainCamera.transform.localRotation = Quaternion.identity;
	}
    
    /// <summary>
    /// Shifts every spline point sideways in the XZ plane by distance, perpendicular to the
    /// direction from the previous point, and raises it by height. For a point (0, y, 10) after one
    /// at the origin with distance 2, dir is (0, 10) and rotate is (10, 0), so the result is (2, y
    /// + height, 10). A negative distance turns the other way, giving (-2, y + height, 10).
    /// </summary>
    public void SetTrackLinePosition(MRTrackLine trackLine, float distance, float height)
    {
        List<Vector3> points = new List<Vector3>();
        Vector2 rotate = Vector2.zero;
        Vector2 pre = Vector2.zero;
        Vector2 diff = Vector2.zero;
        Vector3 result = Vector3.zero;
        foreach (Vector3 v in trackLine.TrackSpline.SplinePoints)
        {
            // Points within one unit of the origin are only shifted along x and lifted. They
            // become the reference for the next direction.
            if (v.magnitude < 1)
            {
                result = v + new Vector3(distance, height, 0);
                pre = new Vector2(v.x, v.z);
                points.Add(result);
                continue;
            }
            Vector2 cur = new Vector2(v.x, v.z);
            Vector2 dir = cur - pre;
            
            if (distance > 0)
            {
                rotate.x = dir.y;
                rotate.y = -dir.x;
                
            }
            else
            {
                rotate.x = -dir.y;
                rotate.y = dir.x;
            }
            
            // A repeated point gives a zero direction, whose normalized value is zero, so that
            // point gets no sideways shift.
            diff = rotate.normalized * Mathf.Abs(distance) + cur;
            result = new Vector3(diff.x, v.y + height, diff.y);
            points.Add(result);
            pre = new Vector2(v.x, v.z);
        }
        trackLine.InitTrackSpline(points.ToArray());
    }

	private void Handle_mainRunnerControllerStateChanged (object sender, MRRunnerStateChangedEventArgs evt)
	{
		// The camera does not react once the end clip has started or while StopPlay is set.
		if (_isPlayEnd || _stopPlay) return;
		
		if (evt.currentState == MRRunnerState.RS_MoveLeft)
		{
            if (_cameraMove)
            {
			    // The lane comes from the runner's current track line. Moving left from trackId 3
			    // gives cameraNum 2 and rotations[2]; moving right from 1 also gives rotations[2].
			    int cameraNum = _mainRunnerController.Runner.TrackLine.trackId - 1;
                // Any running tween on the parent is dropped first, so the new rotation does not
                // compete with it.
                iTween.DestoryDirectly(_cameraParent.gameObject);
			    // With fish eye on, the full rotation is used; otherwise z is set to 0.
			    if(_fishEye)
				{
			        iTween.RotateTo(_cameraParent, iTween.Hash("rotation", rotations[(4-cameraNum)],
			                               "time", rotateTime, "easetype", rotateType, "islocal", true, "delay", startRotateDelay));
				}
				else
				{
					Vector3 rotateTo = new Vector3(rotations[(4-cameraNum)].x, rotations[(4-cameraNum)].y, 0);
					iTween.RotateTo(_cameraParent, iTween.Hash("rotation", rotateTo,
			                               "time", rotateTime, "easetype", rotateType, "islocal", true, "delay", startRotateDelay));
				}
            }
		}
		else if (evt.currentState == MRRunnerState.RS_MoveRight)
		{
            if (_cameraMove)
            {
			    int cameraNum = _mainRunnerController.Runner.TrackLine.trackId + 1;
                iTween.DestoryDirectly(_cameraParent.gameObject);
			    if(_fishEye)
				{
			        iTween.RotateTo(_cameraParent, iTween.Hash("rotation", rotations[(4-cameraNum)],
			                               "time", rotateTime, "easetype", rotateType, "islocal", true, "delay", startRotateDelay));
				}
				else
				{
					Vector3 rotateTo = new Vector3(rotations[(4-cameraNum)].x, rotations[(4-cameraNum)].y, 0);
					iTween.RotateTo(_cameraParent, iTween.Hash("rotation", rotateTo,
			                               "time", rotateTime, "easetype", rotateType, "islocal", true, "delay", startRotateDelay));
				}
            }
		}
        else if (evt.currentState >= MRRunnerState.RS_PretoughDash && evt.currentState <= MRRunnerState.RS_ToughDash)
        {
            // Matches the enum range PretoughDash to ToughDash, so it depends on declaration
            // order.
            _animation.Play(Camera_Dash);
        }
        else if (evt.currentState == MRRunnerState.RS_BargeLeft_Normal || evt.currentState == MRRunnerState.RS_BargeLeft_Middle 
                        || evt.currentState == MRRunnerState.RS_BargeLeft_Big || evt.currentState == MRRunnerState.RS_BargeLeft_Huge)
        {
			_animation.Play(Camera_AttackLeft);
        }
        else if (evt.currentState == MRRunnerState.RS_BargeRight_Normal || evt.currentState == MRRunnerState.RS_BargeRight_Huge 
                        || evt.currentState == MRRunnerState.RS_BargeRight_Middle || evt.currentState == MRRunnerState.RS_BargeRight_Big)
        {
			_animation.Play(Camera_AttackRight);
		}
        else if (evt.currentState >= MRRunnerState.RS_HurtFromRight_Normal && evt.currentState <= MRRunnerState.RS_HurtFromLeft_Huge && evt.currentState != MRRunnerState.RS_HurtFromRight_Normal)
        {
			// Covers every hurt state in the range except HurtFromRight_Normal, which plays the
			// right attack clip below.
			_animation.Play(Camera_Hurt);
        }
        else if(evt.currentState == MRRunnerState.RS_HurtFromRight_Normal)
        {
            _animation.Play(Camera_AttackRight);
        }
        else if (evt.currentState == MRRunnerState.RS_Running || evt.currentState == MRRunnerState.RS_Tired 
                || evt.currentState == MRRunnerState.RS_Charge)
        {
			_animation.Play(Camera_RaceLoop);
        }
	}

	private void HandleMRSceneInstanceRaceEventHandler (object sender, MREventArgs evt) {
		MRRaceStateEventArgs stateChange = evt as MRRaceStateEventArgs;
		// After ResetForFinishLevel, the ended race leaves the animations running.
		if (stateChange.currentState == MRRaceState.Ended && !_isFinishLevel)
        {
			_animation.Stop();
		}
	}
	#endregion

    public void ForwardInLine(float forwardLength) {
        UpdateRotateSpeed();

        ForwardInTrackLine(_moveUtility, TrackLine, forwardLength);
    }

    private void UpdateRotateSpeed() {
        // Clamp with a max equal to the value only lifts it to ROTATE_SPEED_MIN. Speed 1 gives 3,
        // which is raised to 5; speed 4 gives 12, which stays unchanged.
        _rotateSpeed = _mainRunnerController.Runner.Speed * ROTATE_SPEED_RATE;
        _rotateSpeed = Mathf.Clamp(_rotateSpeed, ROTATE_SPEED_MIN, _mainRunnerController.Runner.Speed * ROTATE_SPEED_RATE);
    }

    /// <summary>
    /// splineIndex -1 means the utility is still in the straight lead-in of length
    /// abs(Global.BossStartOffset). forwardLength holds the distance past the current index, and
    /// moveLength totals everything moved.
    /// </summary>
    private void ForwardInTrackLine(MRMoveUtility utility,MRTrackLine spline, float forwardLength)
    {
        int currentIndex = utility.splineIndex;
        utility.moveLength += forwardLength;
        float restLength = (utility.forwardLength + forwardLength);
        if (currentIndex == -1)
        {
            // Crossing the lead-in enters the spline at index 0 with the leftover length.
            if (restLength >= Mathf.Abs(Global.BossStartOffset))
            {
                restLength -= Mathf.Abs(Global.BossStartOffset);
                ++currentIndex;
            }
            else
            {
                Vector3 velocity = new Vector3(0, 0, forwardLength);
                utility.forwardLength += forwardLength;
                // While startPoint is nonzero and the accumulated length is within startPoint
                // minus BossStartOffset, the length is counted but the transform stays put.
                if (utility.startPoint != 0 && utility.forwardLength <= utility.startPoint - Global.BossStartOffset)
                    return;
                utility.transform.position += velocity;
                utility.SetTrackPosition(spline.trackId);
                return;
            }
        }
		
		var subLength = spline.GetSubLength(currentIndex);
		// Consumes whole segments. With segment lengths 4, 4, 4 and restLength 10 at index 0, it
		// stops at index 2 with 2 left, so the utility sits 2 units along segment 2.
		while (restLength >= subLength && currentIndex < spline.VertexCount)
        {
	        ++currentIndex;
	        restLength -= subLength;
			subLength = spline.GetSubLength(currentIndex);
		}
			
		// A negative remainder steps back one segment at a time, stopping at index 0.
		while (restLength < 0 && (currentIndex < spline.VertexCount && currentIndex > 0))
		{
            --currentIndex;
            restLength += spline.GetSubLength(currentIndex);
            subLength = spline.GetSubLength(currentIndex);
        }
		
        Quaternion orientation = spline.GetOrientation(currentIndex);
        Vector3 subSplinePosition = spline.GetPosition(currentIndex);
		
        utility.forwardLength = restLength;
        // Skipped when deltaTime is 0, as it is with a zero time scale, so no rotation step is
        // taken.
        if (Time.deltaTime != 0)
        {
            // Turn rate grows with the remaining angle. At 40 degrees off, t is 2; with
            // _rotateSpeed 5 and deltaTime 0.02 the step is at most 0.2 degrees.
            float t = Quaternion.Angle(utility.transform.rotation, orientation) / DEGREE_RATE;
            utility.transform.rotation = Quaternion.RotateTowards(utility.transform.rotation, orientation,
                                                                 t * _rotateSpeed * Time.deltaTime);
            utility.trackTransform.rotation = utility.transform.rotation;
        }

        utility.transform.position = orientation * (utility.forwardLength * Vector3.forward) + subSplinePosition;

        utility.SetTrackPosition(spline.trackId);
        utility.splineIndex = currentIndex;
	}
	
	public void MoveInLine(float forwardLength, bool toLeft)
    {
    }

    public void MoveTwoLine(float forwardLength, bool toLeft) { }

    public void UpdateLater() {
        if (MRScene.Instance != null && MRScene.Instance.GamePause) return;

        if (MRScene.Instance.CurrentLevel.Mode != MRMode.Special && MRScene.Instance.State == MRRaceState.InRace) {
            // Fires once. With spline length 500 and endAnimationStartDistance 10, the end clip
            // starts when the runner's moveLength passes 490, and the scene's InEnding flag is
            // also set.
            if (_mainRunnerController.Runner.MoveUtility.moveLength + endAnimationStartDistance > TrackLine.TrackSpline.Length && !_isPlayEnd) {

				_animation[Camera_EndRace].speed = 1.0f;
                _animation.CrossFade(Camera_EndRace);
                _isPlayEnd = true;
				MRScene.Instance.InEnding = true;
            }
        }
    }
	
	#region Reset func
	/// <summary>
	/// Clears the end, stop and finish flags and re-enables lane moves. _fishEye is kept, so the
	/// toggle survives a reset.
	/// </summary>
	public void Reset () {
        _moveUtility.Reset();
        _moveUtility.ResetTOStartPosition();
        _animation.Stop();
        ResetAnimation();
		_isPlayEnd = false;
		_stopPlay = false;
        _cameraMove = true;
		_isFinishLevel=false;
        ForwardInTrackLine(_moveUtility, TrackLine, startDistance);
		if(_fishEye)
		{
	        iTween.RotateTo(_cameraParent, iTween.Hash("rotation", rotations[TrackLine.trackId],
	                               "time", rotateTime, "easetype", rotateType, "islocal", true, "delay", startRotateDelay));
		}
		else
		{
			Vector3 rotateTo = new Vector3(rotations[TrackLine.trackId].x, rotations[TrackLine.trackId].y, 0);
			iTween.RotateTo(_cameraParent, iTween.Hash("rotation",rotateTo,
	                               "time", rotateTime, "easetype", rotateType, "islocal", true, "delay", startRotateDelay));
		}
		
		_mainCamera.transform.localPosition = Vector3.zero;
        _mainCamera.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Assigns layers, where a higher layer takes blend weight first, then starts the start-race
	/// clip. The shake and boss-finish clips are optional and get a layer only if present; the
	/// others are indexed directly.
	/// </summary>
	private void ResetAnimation()
    {
		_animation[Camera_StartRace].layer = 1;
		_animation[Camera_RaceLoop].layer=2;
		_animation[Camera_Dash].layer=3;
		_animation[Camera_EndRace].layer=6;
		_animation[Camera_AttackLeft].layer = 4;
		_animation[Camera_AttackRight].layer = 4;
		_animation[Camera_Hurt].layer = 5;

        if (_animation[Camera_Shake] != null)
        {
            _animation[Camera_Shake].layer = 6;
        }

        if (_animation[Camera_Finish] != null)
        {
            _animation[Camera_Finish].layer = 7;
        }
		
		_animation.Play(Camera_StartRace);
	}
	
	/// <summary>
	/// Sets TrackLine through its setter, so the utility's start position follows the middle line,
	/// then rewinds the utility. Unlike Reset, it does not touch animations or the parent rotation.
	/// </summary>
	public void ResetForFinishLevel()
    {
		_isFinishLevel=true;
		TrackLine=_cameraLines[Mathf.CeilToInt(_cameraLines.Length / 2)];
        _moveUtility.Reset();
        _moveUtility.ResetTOStartPosition();
        ForwardInTrackLine(_moveUtility, TrackLine, startDistance);
		_mainCamera.transform.localPosition = Vector3.zero;
        _mainCamera.transform.localRotation = Quaternion.identity;
	}
    #endregion
    
    /// <summary>
    /// Plays any clip on the camera's Animation by name.
    /// </summary>
    public void PlayAnimationEvent(string animationName)
    {
        _animation.Play(animationName);
    }
    
    public void StopAnimation()
    {
        _animation.Stop();
    }

    /// <summary>
    /// Always tweens to rotations[2] with z 0, whatever the fish-eye setting.
    /// </summary>
    public void RotateCameraToMiddle()
    {
        iTween.DestoryDirectly(_cameraParent.gameObject);
        Vector3 rotateTo = new Vector3(rotations[2].x, rotations[2].y, 0);
        iTween.RotateTo(_cameraParent, iTween.Hash("rotation", rotateTo,
                               "time", rotateTime, "easetype", rotateType, "islocal", true, "delay", startRotateDelay));
    }

    /// <summary>
    /// Affects only later parent tweens: on keeps the rotation's z, off zeroes it.
    /// </summary>
    public void SwitchFishEye()
    {
        _fishEye =!_fishEye;
    }

    public void playScorpyStart(){
        _animation.Play(Camera_Scorpy);
    }

    public void playGruppyStart(){
        _animation.Play(Camera_Gruppy);
    }
}
