/*
 * Keeps a single camera manager instance, finds the traditional, high and laser rigs among its
 * children and routes calls through whichever rig is current. Awake makes the traditional rig
 * current. MRStart needs the scene's GUI and main runner; it hides the camera buttons and starts
 * the laser rig for boss battles or the traditional one otherwise. Movement calls reach the rig
 * only while the race is InRace, and LateUpdate drives its per-frame update except while paused or
 * Ending.
 */
using UnityEngine;

public class MRCameraManager : MonoBehaviour {
    private IBaseCamera _cameraSystem;
    
	private MRCameraHigh _cameraHigh;
	private MRCameraTradittional _cameraTraditional;
	private MRCameraLaser _cameraLaser;
    private MRCameraManager _cameraManager;
    
	public enum CameraType
    {
		CameraTraditional,
		CameraHigh,
		CameraLaser
    }
	
    public static MRCameraManager Instance { get; private set; }

    public Camera MainCamera
    {
        get { return _cameraSystem.MainCamera; }
    }

    public MRCameraTradittional CameraTradittional
    {
        get { return _cameraTraditional; }
    }

    public MRCameraLaser CameraLaser
    {
        get { return _cameraLaser; }
    }

    public GameObject MoveUtility
    {
        get { return _cameraSystem.MoveUtility; }
    }

    public MRMoveUtility Utility
    {
        get { return _cameraSystem.Utility; }
    }

    private void Awake()
    {
        // A second manager destroys its own object and keeps the first as Instance.
        if (Instance != null && Instance != this)
        {
            GameObject.DestroyObject(gameObject);
            return;
        }
        Instance = this;
        _cameraTraditional = transform.GetComponentInChildren<MRCameraTradittional>();
        _cameraHigh = transform.GetComponentInChildren<MRCameraHigh>();
        _cameraLaser = transform.GetComponentInChildren<MRCameraLaser>();
        _cameraSystem = _cameraTraditional;
        _currentType = CameraType.CameraTraditional;
    }

    /// <summary>
    /// Deactivates all three camera objects; MRStart reactivates only the laser camera.
    /// </summary>
    public void DisableCamera()
    {
        _cameraTraditional.MainCamera.gameObject.SetActive(false);
        _cameraHigh.MainCamera.gameObject.SetActive(false);
        _cameraLaser.MainCamera.gameObject.SetActive(false);
    }
    
    public Transform _mainRunner;

    private CameraType _currentType;
    
    public CameraType CurrentCamType {
        get { return _currentType; }
    }
    
	private GameObject _buttonNormal;
	private GameObject _buttonHigh;
	private GameObject _buttonLaser;

	public void MRStart () {
        GameObject rightPanel = MRHelper.FindInChildren(MRScene.Instance.InGameGUI, "characterProfilePanel", false);
		_buttonNormal = MRHelper.FindInChildren(rightPanel, "GUI_Camera00", false);
		_buttonHigh = MRHelper.FindInChildren(rightPanel, "GUI_Camera01", false);
		_buttonLaser = MRHelper.FindInChildren(rightPanel, "GUI_Camera02", false);
        _mainRunner = MRScene.Instance.GetMainRunnerController().transform;
		
		// All three camera buttons are hidden, whatever the play type.
		MRHelper.MRHideController(_buttonNormal);
		MRHelper.MRHideController(_buttonLaser);
		MRHelper.MRHideController(_buttonHigh);

		// The high rig is hidden in both branches, and its MRStart is not called here.
		if (MRScene.Instance.GamePlayType == MRGamePlayType.BossBattle)
        {
			_cameraLaser.MRStart();
			MRHelper.MRShowController(_cameraLaser.gameObject);
			_cameraSystem = _cameraLaser;
			MRHelper.MRHideController(_cameraTraditional.gameObject);
			MRHelper.MRHideController(_cameraHigh.gameObject);
            _currentType = CameraType.CameraLaser;
            if (!_cameraLaser.MainCamera.gameObject.activeSelf)
            {
                _cameraLaser.MainCamera.gameObject.SetActive(true);
            }
        }
		else
        {
			_cameraTraditional.MRStart();
			MRHelper.MRShowController(_cameraTraditional.gameObject);
			_cameraSystem = _cameraTraditional;
			MRHelper.MRHideController(_cameraHigh.gameObject);
			MRHelper.MRHideController(_cameraLaser.gameObject);
            _currentType = CameraType.CameraTraditional;
        }
    }

    /// <summary>
    /// Forward, lateral and two-lane moves are dropped outside InRace.
    /// </summary>
    public void ForwardInLine(float forwardLength) {
        if (MRScene.Instance.State == MRRaceState.InRace) {
            _cameraSystem.ForwardInLine(forwardLength);
        }
    }
    
	public void MoveInLine(float moveLength, bool toLeft) {
        if (MRScene.Instance.State == MRRaceState.InRace) {
			_cameraSystem.MoveInLine(moveLength, toLeft);
        }
	}
	
	public void MoveTwoLine(float moveLength, bool toLeft) {
	    if (MRScene.Instance.State == MRRaceState.InRace) {
        	_cameraSystem.MoveTwoLine(moveLength, toLeft);
	    }
	}
	
	/// <summary>
	/// Runs after every Update, so the rig reacts to this frame's runner position.
	/// </summary>
	private void LateUpdate () {
        if (MRScene.Instance != null && MRScene.Instance.GamePause) return;

		if (MRScene.Instance.State != MRRaceState.Ending) {
			_cameraSystem.UpdateLater();
		}
	}
	
	public void Reset () {
        // Boss battles reset the laser rig, Special mode uses the traditional rig's endless reset,
        // and other levels use its normal reset.
        if (MRScene.Instance.GamePlayType == MRGamePlayType.BossBattle) {
            _cameraLaser.Reset();
        } else if (MRScene.Instance.CurrentLevel.Mode == MRMode.Special) {
            _cameraTraditional.ResetForEndless();
		} else {
			_cameraTraditional.Reset();
		}
	}
}
