/*
 * Boss arm-sweep skill that hurts the main runner while the boss plays its rotating attack.
 * doLogic sets _canRotate. While the boss animator is in the "Scorpy_Attack_04" state, each
 * MRUpdate tests 2x2x25 boxes centred on the hand_L and hand_R transforms against the runner's
 * body bounds. It ends the skill once the animator leaves that state. A camera section tweens the
 * camera rig up to the Camerapos_01 pose and later back to its saved pose, locking and then
 * restoring the runner's barge controls. Reset undoes all of this and restores jump control.
 */
using UnityEngine;

public class MRSkillRotateRocket : MRSkillBase
{
	private const float ROTATETIME = 0.5f;
	/// <summary>
	/// Size of the hit box placed around each arm: 2 by 2 across and 25 along z.
	/// </summary>
	Vector3 _boundSize = new Vector3(2f,2f,25f);
	private bool _canRotate;
	private float _rotateTime;
	private GameObject _leftArm;
	private GameObject _rightArm;
	
	#region camera
	private Transform _camera;
	private Transform _cameraControl;
	private bool _isChangeCamera;
	private Vector3 cameraOldPos = new Vector3(0, 2, 0);
	private Vector3 cameraOldRot = Vector3.zero;
	private float cameraMoveupTime = 1.6f;
	private GameObject Camerapos_01;
	private MRCameraLaser _cameraLaser;
	#endregion
	
	/// <summary>
	/// Reused Bounds values. The arm getters overwrite centre and size on every read and hand back
	/// a copy, since Bounds is a struct.
	/// </summary>
	private Bounds _tempLeftArmBound = new Bounds();
	private Bounds _tempRightArmBound = new Bounds();
	
	private MRBossBase _boss;
	
	private MRNPCController_BallSpike _leftBallSpike;
	private MRNPCController_BallSpike _rightBallSpike;

	private MRRunnerController _mainRunnerController;
	private MRSkillPigGroup _skillPigGroup;
	
	public Bounds LeftArmBound
	{
		get
		{
			_tempLeftArmBound.center = _leftArm.transform.position;
			_tempLeftArmBound.size = _boundSize;
			return _tempLeftArmBound;
		}
	}
    
	public Bounds RightArmBound
	{
		get
		{
			_tempRightArmBound.center = _rightArm.transform.position;
			_tempRightArmBound.size = _boundSize;
			return _tempRightArmBound;
		}
	}
	
	public override void MRStart ()
	{
		skillType = MRSkillType.RocketRotate;
		// The tweened rig sits two levels above the main camera: _camera is the camera's parent,
		// and _cameraControl is its parent. The rig's local pose at start is saved as the pose
		// that Reset and every return tween go back to.
		_camera = MRScene.Instance.MainCamera.transform.parent;
		_cameraLaser = MRCameraManager.Instance.transform.GetComponentInChildren<MRCameraLaser>();
		_cameraControl = _camera.parent;
		cameraOldPos = _cameraControl.localPosition;
		cameraOldRot = _cameraControl.localEulerAngles;
		Camerapos_01 = MRHelper.FindInChildren(_cameraLaser.gameObject, "Camerapos_01");
		
		// The arm transforms are searched under this skill's own GameObject.
		_leftArm = MRHelper.FindInChildren(gameObject, "hand_L", true);
        _rightArm = MRHelper.FindInChildren(gameObject, "hand_R", true);
		
		GameObject leftHand = MRHelper.FindInChildren(MRData.Instance.gameObject, "scorpy_left_hand");
		GameObject rightHand = MRHelper.FindInChildren(MRData.Instance.gameObject, "scorpy_right_hand");
		_leftBallSpike = leftHand.GetComponent<MRNPCController_BallSpike>();
		_rightBallSpike = rightHand.GetComponent<MRNPCController_BallSpike>();
		_mainRunnerController = MRScene.Instance.GetMainRunnerController();
		
		base.MRStart();
		
		// skillUser must be an MRBossBase, or this cast throws.
		_boss = (MRBossBase)skillUser;
	}
	
	public override void MRUpdate ()
	{
		base.MRUpdate ();
		
		// While rotating, hits are checked on every frame of the attack animation. The first frame
		// outside it clears _canRotate before finishing, so the finish runs once.
		if(_canRotate)
		{			
			if(_boss.GetCurStateInfo().IsName("Scorpy_Attack_04"))
			{
				CheckSkillHit();
			}
			else if(!isSkillFinished)
			{
				_canRotate = false;
				skillFnish ();
			}
		}
	}
	
	public override void Reset ()
	{
		_canRotate = false;
		_rotateTime = 0;
		// Running tweens are stopped before the pose is snapped back, so none keeps moving the rig
		// afterwards.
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
		
		base.Reset();
	}
	
	public override void excute ()
	{
		base.excute ();
	}
	
	public override void doLogic ()
	{	
		_canRotate = true;
		_rotateTime = 0;
		base.doLogic ();
	}

	private void onRocketHitted (bool isLeft)
	{
	}

	private void CheckSkillHit()
	{
		Bounds leftBounds = LeftArmBound;
			
		// MainHurtEvent is called on every frame that either arm box overlaps the runner's body.
		if(leftBounds.Intersects(_mainRunnerController.Runner.bodyBounds) || RightArmBound.Intersects(_mainRunnerController.Runner.bodyBounds))
		{
			_mainRunnerController.MainHurtEvent(null);
		}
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
		// When the rotation tween completes, iTween sends StartRocket to this GameObject.
		iTween.RotateTo (_cameraControl.gameObject, iTween.Hash ("rotation", angle, 
			"time", cameraMoveupTime, 
			"easetype", iTween.EaseType.easeInOutQuart,"islocal",true,
			"onComplete","StartRocket","onCompleteTarget",gameObject));
	}
	
	public void changeCamera ()
    {
		// Guard so that overlapping calls start only one return sequence; Cancontrol clears the
		// flag.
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
		// The skill is finished before the barge locks are lifted.
		skillFnish();
		MRScene.Instance.GetMainRunnerController ().DisableMoveLeft = false;
		MRScene.Instance.GetMainRunnerController ().DisableMoveRight = false;
		MRScene.Instance.GetMainRunnerController ().DisableBargeFront = false;
		MRScene.Instance.GetMainRunnerController ().DisableBargeBack = false;
	}
	#endregion
	
	/// <summary>
	/// Guarded so that repeated finish calls from MRUpdate or Cancontrol reach the base only once.
	/// </summary>
	public override void skillFnish ()
	{
		if(isSkillFinished)
		{
			return;
		}
		base.skillFnish ();
	}
}
