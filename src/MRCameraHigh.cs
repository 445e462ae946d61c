/*
 * Drives the high-angle race camera. MRStart collects and sorts the child track lines, puts a move
 * utility on the middle one, subscribes to race and runner events, then calls Reset, which places
 * the rig startDistance along that line and assigns animation layers. Race events play the turn-on
 * and start clips. Runner state changes, handled only while the manager reports CameraHigh, keep
 * the race loop running, stop it on hurt states and blend in the dash clip by dash level. MRStart
 * must run before Reset, ForwardInLine or UpdateLater, since they use the utility and animation it
 * sets up.
 */
using System;
using UnityEngine;

public class MRCameraHigh : MonoBehaviour, IBaseCamera {

	private const string Camera_TurnOn = "Camera_High_00_TurnOn";
	private const string Camera_StartRace = "Camera_High_01_StartRace";
	private const string Camera_RaceLoop = "Camera_High_02_RaceLoop";
	private const string Camera_Dash02 = "Camera_High_03_Dash02";
	private const string Camera_EndRace = "Camera_High_04_EndRace";
	
	public float startDistance = 10.0f;
	public float fovUpLastTime = 1.0f;
	public float fovUpValue = 98;
	public float fovBackLastTime = 1.0f;
	public float backPercentage = 0.8f;
    public float fovBackTime = 1.0f;
    public float endAnimationStartDistance = 50.0f;
	
	private MRMoveUtility _moveUtility;
	private MRTrackLine[] _cameraLines;
	private MRTrackLine _currentTrackLine;
    private MRTrackLine _targetTrackLine;

    private Camera _mainCamera;
    private Transform _moveTarget;

	private MRRunnerController _mainRunnerController;

	private Animation _animation;

	private bool _isPlayEnd;
	
	private MRAnimationEvent _animationEvent;
	
	private bool _fishEye=false;

	public GameObject MoveUtility {
        get { return _moveTarget.gameObject; }
    }

    public MRMoveUtility Utility {
        get { return _moveUtility; }
    }

    public Camera MainCamera {
        get { return _mainCamera; }
    }

    /// <summary>
    /// Setting the line also sets the utility's start position to that line's start point.
    /// </summary>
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
	
	#region init
	private void Awake () {
        _mainCamera = GetComponentInChildren<Camera>();
        _moveTarget = transform.FindChild("CameraMoveUtility");
    }
	
	public void MRStart () {
        _cameraLines = GetComponentsInChildren<MRTrackLine>();
        Array.Sort(_cameraLines);

        _mainRunnerController = MRScene.Instance.GetMainRunnerController();

        // Length / 2 is integer division, so CeilToInt has nothing to round: 5 lines give index 2,
        // and 4 lines also give index 2.
        _currentTrackLine = _cameraLines[Mathf.CeilToInt(_cameraLines.Length / 2)];
        _moveUtility = new MRMoveUtility(_moveTarget, _currentTrackLine.StartPoint, 2);
		
		_animation = GetComponentInChildren<Animation>();
		_animationEvent = _animation.gameObject.GetComponent<MRAnimationEvent>();
        _mainRunnerController.StateChanged += Handle_mainRunnerControllerStateChanged;
		MRScene.Instance.RaceEventHandler += HandleMRSceneInstanceRaceEventHandler;
		
		Reset();
	}

	void HandleMRSceneInstanceRaceEventHandler (object sender, MREventArgs evt)
	{
		MRRaceStateEventArgs stateChange = evt as MRRaceStateEventArgs;
		if (stateChange.currentState == MRRaceState.Starting)
		{
			_animation.Play(Camera_TurnOn);
		}
		else if (stateChange.currentState == MRRaceState.InRace)
		{
			_animation.Play(Camera_StartRace);
			// The loop is queued to fade in after the start clip finishes.
			_animation.CrossFadeQueued(Camera_RaceLoop);
		}
	}
	
	private void Handle_mainRunnerControllerStateChanged (object sender, MRRunnerStateChangedEventArgs evt)
	{
		
		// Runner events are ignored unless the manager's current camera type is the high camera.
		if (MRCameraManager.Instance.CurrentCamType == MRCameraManager.CameraType.CameraHigh)
		{
			if (evt.currentState == MRRunnerState.RS_Running || evt.currentState == MRRunnerState.RS_Tired || evt.currentState == MRRunnerState.RS_Charge)
			{
				if (!_animation.IsPlaying(Camera_RaceLoop))
				{
					_animation.CrossFade(Camera_RaceLoop);
				}
			}
			else if (evt.currentState >= MRRunnerState.RS_HurtFromRight_Normal && evt.currentState <= MRRunnerState.RS_HurtFromLeft_Huge)
			{
				// Hurt states are matched as the enum range HurtFromRight_Normal to
				// HurtFromLeft_Huge, so this depends on their declared order.
				_animation.Stop(Camera_RaceLoop);
			}
			
			// Dash blending is skipped while the end-race clip plays. Dash levels 1, 2 and 3 set
			// the Dash02 weight to 0.3, 0.66 and 1, and fade in over upFovTime[0], [1] and [2].
			if (!_animation.IsPlaying(Camera_EndRace))
			{
				if (evt.currentState == MRRunnerState.RS_Dash1)
				{
					_animation[Camera_Dash02].weight = 0.3f;
					_animationEvent.currentFovState = AnimationFovState.Dash1;
					_animation.CrossFade(Camera_Dash02, _animationEvent.upFovTime[0]);
				}
				else if (evt.currentState == MRRunnerState.RS_Dash2)
				{
					_animation[Camera_Dash02].weight = 0.66f;
					_animationEvent.currentFovState = AnimationFovState.Dash2;
					_animation.CrossFade(Camera_Dash02, _animationEvent.upFovTime[1]);
				}
				else if (evt.currentState == MRRunnerState.RS_Dash3)
				{
					_animation[Camera_Dash02].weight = 1f;
					_animationEvent.currentFovState = AnimationFovState.Dash3;
					_animation.CrossFade(Camera_Dash02, _animationEvent.upFovTime[2]);
				}
			}
		}
	}
	#endregion

    public void ForwardInLine(float forwardLength) {
        MRHelper.ForwardInTrackLine(_moveUtility, TrackLine, forwardLength, true);
    }

    public void MoveInLine(float forwardLength, bool toLeft) {}
	
	public void MoveTwoLine(float forwardLength, bool toLeft) {}

	public void UpdateLater () {
        if (MRScene.Instance != null && MRScene.Instance.GamePause) return;

        if (MRScene.Instance.CurrentLevel.Mode != MRMode.Special && MRScene.Instance.State == MRRaceState.InRace) {
			Vector3 runnerPos = _mainRunnerController.transform.position;
			// Fires once per reset. With endAnimationStartDistance 50 and a track ending at z
			// 1000, the end clip starts when the runner passes z 950. _isPlayEnd then blocks
			// repeats until Reset clears it.
			if ((runnerPos.z + endAnimationStartDistance) > TrackLine.TrackSpline.EndPoint.z && !_isPlayEnd) {
				_animation.CrossFade(Camera_EndRace);
				_isPlayEnd = true;
			}
		}
	}
	
	#region Reset func
	public void Reset () {
        _moveUtility.Reset();
        _moveUtility.ResetTOStartPosition();
		
		_animation.Stop();
		
		// Higher layers take blend weight first, so end-race overrides dash, and dash overrides
		// the race loop.
		_animation[Camera_RaceLoop].layer = 1;
		_animation[Camera_Dash02].layer = 2;
		_animation[Camera_EndRace].layer = 3;

        MRHelper.ForwardInTrackLine(_moveUtility, TrackLine, startDistance, true);
		_isPlayEnd = false;
	}

    /// <summary>
    /// Left maps to trackId + 1 and right to trackId - 1. If no line has that id, the current line
    /// is returned.
    /// </summary>
    private MRTrackLine GetNextLine(MRTrackLine current, bool toLeft) {
        int nextLineId = !toLeft ? current.trackId - 1 : current.trackId + 1;
        foreach (MRTrackLine line in _cameraLines)
        {
            if (nextLineId == line.trackId)
            {
                return line;
            }
        }
        return current;
    }

    public void SwitchFishEye()
    {
        _fishEye =!_fishEye;
    }
    #endregion
}
