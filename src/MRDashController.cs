/*
 * Holds the dash skill level and charge progress for the runner, plus a nested render class that
 * drives the dash button's ring and ball materials from that state. MRStart picks the keyboard or
 * multi-touch runner controller by device type and takes the dash panel from the scene GUI.
 * ApplyDashBar builds up progress and steps the level toward Acc3. Dash exposes the chosen type
 * only while the runner controller's DashInternal runs. The render reads DashType, Progress and
 * ChargeTime into shader values and animates a ball fill up or down.
 */
using UnityEngine;

public class MRDashController : MonoBehaviour
{
	//技能
	private MRDashType _currentType;
	
	/// <summary>
	/// 技能一个阶段所需时间
	/// </summary>
	public float ChargeTime = 3.0f;
	
	/// <summary>
	/// 冲刺技能的加速倍率
	/// </summary>
	public float[] accelerationFactors = { 1.2f, 1.4f, 1.55f };
	
	/// <summary>
	/// 冲刺技能的持续时间
	/// </summary>
	public float[] acclerationLastTimes = { 5.0f, 5.0f, 5.0f };
	
	/// <summary>
	/// 闪避冲刺的加速倍率
	/// </summary>
	public float bargeDashFactor = 1.5f;
	
	/// <summary>
	/// 闪避冲刺的持续时间
	/// </summary>
	public float bargeDashLastTime = 2.0f;
	
	//技能进度
	private float _currentProgress;
	
	//游戏管理脚本
	private MRScene _scene;
	
	//渲染
	private MRDashControllerRender _render;
	
	/// <summary>
	/// Only Desktop and Handheld devices assign this field; any other device type leaves it null.
	/// </summary>
	private MRRunnerController _runnerController;
	
	private GameObject _dashBarPanel;
	
	private float _cameraBlurTime;
	
	#region Const Functions
	/// <summary>
	/// 当前技能
	/// </summary>
	public MRDashType DashType
	{
		get
		{
			return _currentType;
		}
	}
	
	/// <summary>
	/// 进度
	/// </summary>
	public float Progress
	{
		get
		{
			return _currentProgress;
		}
	}
	
	/// <summary>
	/// 管理脚本
	/// </summary>
	public MRScene Scene
	{
		get
		{
			return _scene;
		}
	}
	
	public GameObject DashBarPanel
	{
		get
		{
			return _dashBarPanel;
		}
	}
	
	public MRDashControllerRender DashRender
	{
		get
		{
			return _render;
		}
	}
	#endregion
	
	#region MR Start() && Update()
		
	//MRStart
	public void MRStart()
	{
		_scene = MRScene.Instance;
		
		if(SystemInfo.deviceType == DeviceType.Desktop)
		{
			_runnerController = transform.GetComponent<MRRunnerController_Keyboard>();
		}
		else if(SystemInfo.deviceType == DeviceType.Handheld)
		{
			_runnerController = transform.GetComponent<MRRunnerController_MultiTouch>();
		}
	
		_dashBarPanel = _scene.SceneGUI.DashPanel;
		Reset();
	}
	
	public void Reset()
	{
		_currentType = MRDashType.None;
		_currentProgress = 0;
	}
	
	private void HandleRaceEvent(object obj, MREventArgs arg) 
	{
		MRRaceStateEventArgs _arg = arg as MRRaceStateEventArgs;
		
		if( _arg.currentState == MRRaceState.InRace)
		{
		}
	}
	
	#endregion
	
	#region Logic
	/// <summary>
	/// 升级条
	/// </summary>
	private void ApplyDashBar()
	{
		// Once at Acc3, progress stops accumulating.
		if(_currentType == MRDashType.Acc3)
			return;
		
		_currentProgress += Time.deltaTime;

		// Crossing ChargeTime resets progress to 0 and drops the overshoot. For example, with
		// ChargeTime 3, progress 2.99 plus 0.02 becomes 0 and the level steps up once. The clamp
		// keeps the level from passing Acc3.
		if (_currentProgress > ChargeTime)
		{
			_currentProgress = 0;
			
			MRDashType _newType = (MRDashType)Mathf.Clamp((int)_currentType + 1, 0, (int)MRDashType.Acc3);
			
			if (_newType != _currentType)
			{
				_currentType = _newType;
			}
			
		}
	}
	
	public void Dash(MRDashType dashType)
	{
		if(_runnerController.CanDash())
		{	
			// DashInternal can read DashType as the requested dash. Once it returns, the type is
			// None again, and progress is left as it was.
			_currentType = dashType;
			_runnerController.DashInternal();
			_currentType = MRDashType.None;
			
		}
	}
	#endregion
	
	void Update()
	{
	}
	
	void updateMotion(float blur) 
	{
	}
			
	void onCompleteMotion() 
	{
		// iTween calls updateMotion every step and onCompleteMotionAll at the end, both by name on
		// this object. Renaming those methods stops them from being called.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.6f, "to", 0.0f, 
												"time", _cameraBlurTime, "onUpdate", "updateMotion", 
												"onComplete", "onCompleteMotionAll", 
												"onCompleteTarget", gameObject));
		
	}
	
	public void onCompleteMotionAll()
	{
	}
	
	#region Render Functions
	/// <summary>
	/// Built with its controller. Its MRStart must run after the controller's MRStart, because it
	/// reads DashBarPanel.
	/// </summary>
	public sealed class MRDashControllerRender
	{
		private const int SkillCount = 3;
		
		//MRDashController
		private MRDashController _dashController;	
		
		//高速滑行条
		private GameObject _dashBarPanel;
		
		private UILabel _dashPeriodLabel;
		
		//圆环
		private MeshRenderer _ringRender;
		
		//技能按钮
		private GameObject _dashButton;
		
		private MeshRenderer _ballRender;
		
		//各种技能的效果
		private ParticleSystem[] _ringExplodeFX;
		
		private ParticleSystem[] _ringMasterFX;
		
		//按下技能按钮的效果
		private ParticleSystem[] _pressFX;

		private float _currentBallMoveTime = 0.0f;
		
		private bool _isBallIncrease = false;
		
		private bool _lazyIncrease = false;
		
		//球的移动时间
		private float[] _ballMoveTime = { 0.5f, 0.5f, 0.5f };
		
		#region Constructors
		public MRDashControllerRender(MRDashController controller)
		{
			_dashController = controller;
		}
		#endregion
		
		#region Start(), Update() fun		
		/// <summary>
		/// MR Start
		/// </summary>
		public void MRStart()
		{
			_dashBarPanel = _dashController.DashBarPanel;
			
			if(_dashBarPanel != null)
			{
				// These lookups depend on the child names ButtonDash, Dash_Ring, Dash_Ball and
				// PFX_ButtonPress in the panel hierarchy.
				_dashButton = MRHelper.FindInChildren(_dashBarPanel, "ButtonDash", true).gameObject;
				
				_ringRender = MRHelper.FindInChildren(_dashButton, "Dash_Ring", true).GetComponent<MeshRenderer>();
				
				_ballRender = MRHelper.FindInChildren(_dashButton, "Dash_Ball", true).GetComponent<MeshRenderer>();
				
				_ballRender.enabled = false;
				
				_pressFX = MRHelper.FindInChildren(_dashButton, "PFX_ButtonPress", true).GetComponentsInChildren<ParticleSystem>();
			}
		}
	
		public void Reset()
		{
			// Without a dash panel, Reset does nothing.
			if(_dashBarPanel != null)
			{
				_currentBallMoveTime = 0.0f;
				_lazyIncrease = false;
				_ballRender.enabled = true;
				_ringRender.enabled = true;
				_ballRender.material.SetFloat("_TextureTime", 0.0f);
				_ballRender.material.SetColor("_GlowColour", new Color(0.0f, 0.0f, 0.0f));
			}
		}
		
		public void HandleDash(GameObject obj)
		{
		}
		
		/// <summary>
		/// Resets the ring animation.
		/// </summary>
		public void ResetRingAnimation()
		{
		}
		
		/// <summary>
		/// Starts the dash.
		/// </summary>
		public void StartDash()
		{
			if(!_ringRender.enabled)
			{
				_ringRender.enabled = true;
			}
			
			// Starts a drain of the ball lasting the current level's move time.
			BallMove(_dashController.DashType, false);
			
			foreach(var fx in _pressFX)
			{
				fx.Play();
			}
			
			_ballRender.material.SetColor("_GlowColour", new Color(1.0f, 1.0f, 0.5f));
			
			if(_dashController.DashType == MRDashType.Acc3)
			{
				ResetRingAnimation();
			}
		}
		
		/// <summary>
		/// Applies the dash bar.
		/// </summary>
		public void ApplyDashBar()
		{
			// Sets the ring fill to the charge fraction. For example, Progress 1.5 with ChargeTime
			// 3 gives 0.5.
			_ringRender.material.SetFloat("_TextureTime", _dashController.Progress / _dashController.ChargeTime);
		}
		#endregion
		
		public void ShowRender()
		{
		}

		public void BallMove(MRDashType dashType, bool isIncrease)
		{
			if (isIncrease)
			{
				// An increase requested while a move is still running is deferred through
				// _lazyIncrease. Update starts it once the current move reaches zero.
				if(_currentBallMoveTime != 0.0f)
				{
					_lazyIncrease = true;
					
					return;
				}
				else
				{
					_currentBallMoveTime = _ballMoveTime[0];
				}
			}
			else
			{
				// The array has three entries, so the integer value of dashType must be 1 to 3
				// here.
				_currentBallMoveTime = _ballMoveTime[(int)dashType - 1];
			}

			_isBallIncrease = isIncrease;				
		}

		public void Update()
		{
			if(_lazyIncrease && _currentBallMoveTime == 0.0f)
			{
				_lazyIncrease = false;
				
				_currentBallMoveTime = _ballMoveTime[0];
				
				_isBallIncrease = true;
			}
			
			if(_currentBallMoveTime > 0.0f && _isBallIncrease == true)
			{
				_currentBallMoveTime -= Time.deltaTime;
				
				float _temp = _ballRender.material.GetFloat("_TextureTime");
				
				// The fill rises by deltaTime / 1.5 per frame, so one 0.5 s move adds about a
				// third. At the end it snaps to the level over 3; for example, level 2 gives
				// 0.667.
				_temp += Time.deltaTime / (_ballMoveTime[0] * 3);
				
				_ballRender.material.SetFloat("_TextureTime", _temp);
				
				if(_currentBallMoveTime <= 0.0f)
				{
					_currentBallMoveTime = 0.0f;
					
					_ballRender.material.SetFloat("_TextureTime", (int)_dashController.DashType / 3.0f);
					
					if(_dashController.DashType == MRDashType.Acc3)
					{	
						// At Acc3 the ring is hidden because the ball is full.
						_ringRender.enabled = false;
					}
				}
			}
			else if(_currentBallMoveTime > 0.0f && _isBallIncrease == false)
			{
				_currentBallMoveTime -= Time.deltaTime;
				
				float _temp = _ballRender.material.GetFloat("_TextureTime");
				
				// The fill drops by deltaTime / 0.5 per frame and is clamped to 0–1, so a full
				// ball empties within the 0.5 s drain. At the end it is forced to 0 and the glow
				// turns black.
				_temp = Mathf.Clamp(_temp - Time.deltaTime / (_ballMoveTime[0]), 0, 1);
				
				_ballRender.material.SetFloat("_TextureTime", _temp);
				
				if(_currentBallMoveTime <= 0.0f)
				{
					_currentBallMoveTime = 0.0f;
					
					_ballRender.material.SetFloat("_TextureTime", 0.0f);
					
					_ballRender.material.SetColor("_GlowColour", new Color(0.0f, 0.0f, 0.0f));
				}
			}
		}
	}		
	#endregion
}
