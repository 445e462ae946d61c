/*
 * Boss skill in which the two ball-spike hands cross the track from side to side in turn, two
 * passes each, while the player is switched to cross control. doLogic sets both pass counts to 2,
 * sets the spike speed and starts CameraMoveUp. When the camera's rotation tween completes, iTween
 * calls StartRocket, which lets BallSpikeCross launch the first pass. Each pass ends when the
 * spike's local x goes past ±24. That takes one from the side's count and gives the turn to the
 * other side. When both counts reach 0, changeCamera eases the rig back and Cancontrol finishes
 * the skill, whose skillFnish sets the counts to -1.
 */
using UnityEngine;

public class MRSkillSideRocket : MRSkillBase
{
	private GameObject leftHand;
	private GameObject rightHand;
	public float moveLeftHand;
	public float moveRightHand;
	public float MoveTime = 3f;
	
	private bool _startRocket;
	/// <summary>
	/// Passes left per side. The count is -1 when idle, 2 after doLogic, and counted down to 0 by
	/// BallSpikeCross. MRUpdate moves the spikes while either count is above 0 and starts the
	/// ending once both are 0.
	/// </summary>
	private int _leftFlyCount = -1;
	private int _rightFlyCount = -1;
	private const int FLYCOUNT = 2;
	/// <summary>
	/// Added to _ownRate after each launch, so each pass runs a little faster than the one before.
	/// </summary>
	public float DELTASPEED = 0.01f;
	private float _moveSpeed = 4;
	private const float NORMALSPEED = 12;
	/// <summary>
	/// Local x distance past which a crossing spike counts as done: above 24 for the left spike and
	/// below -24 for the right.
	/// </summary>
	private const float RESETDISTANCE = 24;
	private bool _isLeftCross;
	private bool _isRightCross;
	/// <summary>
	/// _canNext allows a single launch and is set again when a pass ends. _nextCross picks the
	/// side, with true meaning left.
	/// </summary>
	private bool _canNext = true;
	private bool _nextCross = true;
	#region camera
	private Transform _camera;
	private Transform _cameraControl;
	private bool _isChangeCamera;
	private bool _isGameOver;
	private Vector3 cameraOldPos = new Vector3(0, 2, 0);
	private Vector3 cameraOldRot = Vector3.zero;
	private float cameraMoveupTime = 1.6f;
	private GameObject Camerapos_01;
	private MRCameraLaser _cameraLaser;
	#endregion
	
	private MRNPCController_BallSpike _leftBallSpike;
	private MRNPCController_BallSpike _rightBallSpike;
	
	private MRRunnerController _mainRunnerController;
	private MRSkillPigGroup _skillPigGroup;
	
	private bool isLeftHandAlive;
	private bool isRightHandAlive;
	private bool needBreak;

	
	public override void MRStart ()
	{
		skillType = MRSkillType.Rocket;
		_camera = MRScene.Instance.MainCamera.transform.parent;
		_cameraLaser = MRCameraManager.Instance.transform.GetComponentInChildren<MRCameraLaser>();
		_cameraControl = _camera.parent;
		cameraOldPos = _cameraControl.localPosition;
		cameraOldRot = _cameraControl.localEulerAngles;
		Camerapos_01 = MRHelper.FindInChildren(_cameraLaser.gameObject, "Camerapos_01");
		
		leftHand = MRHelper.FindInChildren(MRData.Instance.gameObject, "scorpy_left_hand");
		rightHand = MRHelper.FindInChildren(MRData.Instance.gameObject, "scorpy_right_hand");
		
		_leftBallSpike = leftHand.GetComponent<MRNPCController_BallSpike>();
		_rightBallSpike = rightHand.GetComponent<MRNPCController_BallSpike>();
		_mainRunnerController = MRScene.Instance.GetMainRunnerController();
		
		// The MRSkillPigGroup must sit on the same GameObject, otherwise GetComponent returns null
		// and the BanBoars calls throw.
		_skillPigGroup = gameObject.GetComponent<MRSkillPigGroup>();
		_skillPigGroup.BanBoars.Add(_leftBallSpike);
		_skillPigGroup.BanBoars.Add(_rightBallSpike);
		
		_leftBallSpike.justForSummon = true;
		_rightBallSpike.justForSummon = true;
		_leftBallSpike.isLeftHand = true;
		_rightBallSpike.isLeftHand = false;
		
		_leftBallSpike.RotatePrefab();
		_rightBallSpike.RotatePrefab();
		
		_leftBallSpike.handRocketHitted += onRocketHitted;
		_rightBallSpike.handRocketHitted += onRocketHitted;
		_leftBallSpike.handRocketDispear += onRocketDispear;
		_rightBallSpike.handRocketDispear += onRocketDispear;
		_mainRunnerController.Runner.handForwardInLine += onHandForwardInLine;
		
		isLeftHandAlive = false;
		isRightHandAlive = false;
		
		moveLeftHand = 0;
		moveRightHand = 0;
		base.MRStart();
	}
	
	public override void MRUpdate ()
	{
		base.MRUpdate ();
		if(MRScene.Instance.State == MRRaceState.InRace)
		{
			// Spikes move and the pig group summons only while a pass remains. After skillFnish
			// the counts are -1, so both checks stop.
			if(_leftFlyCount > 0 || _rightFlyCount > 0)
			{
				_leftBallSpike.MoveInCross();
				_rightBallSpike.MoveInCross();
				_skillPigGroup.summonOneLogic();
			}
			if(!isSkillFinished)
			{
				// Both counts at 0 means all four passes are done. changeCamera's own guard keeps
				// the return sequence from restarting on later frames.
				if(_leftFlyCount == 0 && _rightFlyCount == 0)
				{
					changeCamera();
				}
			}
			BallSpikeCross();
		}
	}
	
	public override void Reset ()
	{
		isLeftHandAlive = false;
		isRightHandAlive = false;
		needBreak = false;
		moveLeftHand = 0f;
		moveRightHand = 0f;
		_leftFlyCount = -1;
		_rightFlyCount = -1;
		_startRocket = false;
		// _canNext is false after Reset; doLogic sets it back to true before any pass can start.
		_canNext = false;
		_nextCross = true;
		_isLeftCross = false;
		_isRightCross = false;
		
		_skillPigGroup.ResetBoarCount();
		
		iTween.Stop(_cameraControl.gameObject);
		_cameraControl.localPosition = cameraOldPos;
		_cameraControl.localEulerAngles = cameraOldRot;
		
		StopAllCoroutines();
		MRScene.Instance.GetMainRunnerController ().DisableMoveLeft = false;
		MRScene.Instance.GetMainRunnerController ().DisableMoveRight = false;
		MRScene.Instance.GetMainRunnerController ().DisableBargeFront = false;
		MRScene.Instance.GetMainRunnerController ().DisableBargeBack = false;
		_isChangeCamera = false;
		
		MRScene.Instance.playerControl = PlayerControlType.jump;
		
		base.Reset ();
	}
	
	public override void excute ()
	{
		base.excute ();
	}
	
	public override void doLogic ()
	{
		_leftFlyCount = FLYCOUNT;
		_rightFlyCount = FLYCOUNT;
		// Example: _skillRate 1 gives a speed of 12, and _skillRate 0.5 gives 18.
		_moveSpeed = NORMALSPEED * (2f - _skillRate);
		
		_leftBallSpike.CrossSpeed = _moveSpeed;
		_rightBallSpike.CrossSpeed = _moveSpeed;
		_canNext = true;
		_nextCross = true;
		_isLeftCross = false;
		_isRightCross = false;
		_skillPigGroup.ResetBoarCount();
		
		isLeftHandAlive = true;
		isRightHandAlive = true;
		moveLeftHand = MoveTime * _skillRate;
		moveRightHand = MoveTime * _skillRate;
		
		// Switches the player to cross control; Reset sets it back to jump.
		MRScene.Instance.playerControl = PlayerControlType.cross;
		// Crossing does not begin until this camera tween ends and StartRocket runs. If the race
		// is not in progress, the tween is skipped and _startRocket stays false.
		CameraMoveUp();
		
		base.doLogic ();
	}
	
	private void StartRocket()
	{
		_startRocket = true;
	}
	
	private void BallSpikeCross()
	{
		// A launch happens only on a frame where _canNext is set, and that frame clears it. Speed
		// ramps up: with _skillRate 1 and _ownRate 0, the four passes run at 12, 12.12, 12.24 and
		// 12.36.
		if(!_startRocket) return;
		if(_canNext)
		{
			_canNext = false;
			if(_nextCross && _leftFlyCount > 0)
			{
				_moveSpeed = NORMALSPEED * (2f - _skillRate  + _ownRate);
				_ownRate += DELTASPEED;
				_leftBallSpike.CrossSpeed = _moveSpeed;
				_isLeftCross = true;
				// The left spike starts in lane 0, level with the runner.
				_leftBallSpike.StartAsSummon(0, _mainRunnerController.Runner.Distance, false);
			}
			else if(!_nextCross && _rightFlyCount > 0)
			{
				_moveSpeed = NORMALSPEED * (2f - _skillRate + _ownRate);
				_ownRate += DELTASPEED;
				_rightBallSpike.CrossSpeed = _moveSpeed;
				_isRightCross = true;
				_rightBallSpike.StartAsSummon(4, _mainRunnerController.Runner.Distance, false);
			}
		}
		Vector3 leftball = _leftBallSpike.transform.localPosition;
		// A full run goes left, right, left, right. Each finished pass flips _nextCross to hand
		// over the turn, and the counts go 2,2 then 1,2, 1,1, 0,1 and 0,0.
		if(leftball.x > RESETDISTANCE && _leftFlyCount > 0 && _isLeftCross)
		{
			_canNext = true;
			_nextCross = false;
			_isLeftCross = false;
			_leftFlyCount--;
		}
		Vector3 rightball = _rightBallSpike.transform.localPosition;
		if(rightball.x < -RESETDISTANCE && _rightFlyCount > 0 && _isRightCross)
		{
			_canNext = true;
			_nextCross = true;
			_isRightCross = false;
			_rightFlyCount--;
		}
	}
	
	/// <summary>
	/// A hit shoves the runner one lane away from the hand and reports the hurt with that spike's
	/// runner.
	/// </summary>
	private void onRocketHitted(bool isLeft)
	{
		MRTrackLine trackLine = null;
		if (isLeft)
		{
			trackLine = MRScene.Instance.GetRightLine (_mainRunnerController.Runner.TrackLine);
			_mainRunnerController.FireToRight (trackLine);
			_mainRunnerController.MainHurtEvent (_leftBallSpike.Runner);
		}
		else
		{
			trackLine = MRScene.Instance.GetLeftLine (_mainRunnerController.Runner.TrackLine);
			_mainRunnerController.FireToLeft (trackLine);
			_mainRunnerController.MainHurtEvent (_rightBallSpike.Runner);
		}

	}
	
	/// <summary>
	/// The skill ends only after both hands have gone.
	/// </summary>
	private void onRocketDispear(bool isLeft)
	{
		if(isLeft)
		{
			isLeftHandAlive = false;
		}
		else
		{
			isRightHandAlive = false;
		}
		if(!needBreak)
		{
			needBreak = true;
		}
		if(!isLeftHandAlive && !isRightHandAlive)
		{
			skillFnish();
		}
	}
	
	private void onHandForwardInLine(float forwardLength)
	{
		_leftBallSpike.ForwardInLine(forwardLength);
		_rightBallSpike.ForwardInLine(forwardLength);
	}
	
	#region camera
	private void HandleMRSceneInstanceRaceEventHandler (object sender,MREventArgs evt)
	{
		MRRaceStateEventArgs args = evt as MRRaceStateEventArgs;
		
		// On race end, if the laser camera is still held by CameraMoveUp, the rig is eased back to
		// its saved pose.
		if (args.currentState == MRRaceState.Ending) {
			
			if(_cameraLaser.StopPlay)
			{
				iTween.RotateTo (_cameraControl.gameObject, iTween.Hash ("rotation", 
					cameraOldRot, "time", cameraMoveupTime, "easetype", 
					iTween.EaseType.easeInOutQuart,"islocal",true));
				iTween.MoveTo (_cameraControl.gameObject, iTween.Hash ("easeType", 
					iTween.EaseType.easeInOutQuart, "time", 
					cameraMoveupTime, "position", cameraOldPos,"islocal",true));
			}
		}
	}
	
	private void CameraMoveUp ()
	{
		if (MRScene.Instance.State != MRRaceState.InRace) {
			return;
		}
		// Each 4-way control particle system is stopped and replayed so that it restarts from the
		// beginning.
		foreach (ParticleSystem ps in _mainRunnerController.RunnerFX.Control_4Way) {
			ps.Stop ();
			ps.Play ();
		}
		_cameraLaser.RotateCameraToMiddle ();
		_cameraLaser.StopPlay = true;
		Vector3 angle = Camerapos_01.transform.localEulerAngles;
		iTween.MoveTo (_cameraControl.gameObject, iTween.Hash ("easeType", 
			iTween.EaseType.easeInOutQuart, "time", cameraMoveupTime, "position", 
			Camerapos_01.transform.localPosition,"islocal",true));
		// When the rotation tween completes, iTween sends StartRocket to this GameObject, and that
		// unlocks BallSpikeCross.
		iTween.RotateTo (_cameraControl.gameObject, iTween.Hash ("rotation", angle, 
			"time", cameraMoveupTime, 
			"easetype", iTween.EaseType.easeInOutQuart,"islocal",true,
			"onComplete","StartRocket","onCompleteTarget",gameObject));
	}
	
	public void changeCamera ()
    {
		// Guard so that the per-frame calls from MRUpdate start the return sequence only once;
		// Cancontrol clears the flag.
		if(_isChangeCamera) return;
		_isChangeCamera = true;
		MRScene.Instance.GetMainRunnerController ().DisableMoveLeft = false;
		MRScene.Instance.GetMainRunnerController ().DisableMoveRight = false;
		// During the return the runner may change lanes but may not barge forward or back.
		MRScene.Instance.GetMainRunnerController ().DisableBargeFront = true;
		MRScene.Instance.GetMainRunnerController ().DisableBargeBack = true;
		
		// Half a second in, the runner is put into CrossFinishLine step mode with a step distance
		// of 5.
		MRTimerEvent.SetTimer (this, 0.5f, delegate(){
			_mainRunnerController.Runner.StepMode = (int)MRStepMode.CrossFinishLine;
			_mainRunnerController.Runner.StepDistance = 5f;
			
		});
		iTween.RotateTo (_cameraControl.gameObject, iTween.Hash ("rotation", 
			cameraOldRot, "time", cameraMoveupTime, "easetype", 
			iTween.EaseType.easeInOutQuart,"islocal",true));
		iTween.MoveTo (_cameraControl.gameObject, iTween.Hash ("easeType", 
			iTween.EaseType.easeInOutQuart, "time", 
			cameraMoveupTime, "position", cameraOldPos,"islocal",true));
		// Once the 1.6 s return tween has had time to end, Cancontrol hands control back.
		MRTimerEvent.SetTimer(this,cameraMoveupTime,delegate(){Cancontrol();});
	}
	
	private void Cancontrol ()
	{
		_isChangeCamera = false;
		_cameraLaser.StopPlay = false;
		// skillFnish here sets the pass counts to -1 and clears _startRocket, which stops both the
		// spike movement in MRUpdate and BallSpikeCross.
		skillFnish();
		MRScene.Instance.GetMainRunnerController ().DisableMoveLeft = false;
		MRScene.Instance.GetMainRunnerController ().DisableMoveRight = false;
		MRScene.Instance.GetMainRunnerController ().DisableBargeFront = false;
		MRScene.Instance.GetMainRunnerController ().DisableBargeBack = false;
	}
	#endregion
	
	/// <summary>
	/// Guarded so that only the first call acts. Surviving spikes are killed and the crossing state
	/// is cleared before the base finishes the skill.
	/// </summary>
	public override void skillFnish ()
	{
		if(isSkillFinished)
		{
			return;
		}
		if(_leftBallSpike.HP > 0)
		{
			_leftBallSpike.deadRightNow();
		}
		
		if(_rightBallSpike.HP > 0)
		{
			_rightBallSpike.deadRightNow();
		}
		_leftFlyCount = -1;
		_rightFlyCount = -1;
		_startRocket = false;
		base.skillFnish ();
	}
}
