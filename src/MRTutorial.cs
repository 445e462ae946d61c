/*
 * Runs the scripted tutorial inside a race. MRReset subscribes to the scene's race events, builds
 * a list of tutorial steps from the current level's mode and rank, and locks selected runner
 * controls. MRUpdate then ticks every step each frame while the scene is InRace. Each step derives
 * from MRTutorialEvent, whose Update calls the step's DoUpdate and logs an analytics event on the
 * frame the step first starts. Started steps usually slow Time.timeScale, show swipe hints and
 * watch touch, mouse and arrow-key input; their Close restores time, plays the shared completion
 * UI and sets the runner's Disable flags that the next step relies on. When the race reaches
 * Ended, MREndRace updates tutorial progress and, for some levels, fades out and loads the stage
 * scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class MRTutorial : IMRGamePlay, IMRGamePlayGUI
{
	private MRScene _scene;
	/// <summary>
	/// Starts empty, so MRUpdate has nothing to tick before MRReset runs. MRReset only replaces it
	/// for the mode and rank combinations it recognises; any other level keeps the previous list.
	/// </summary>
	private MRTutorialEvent[] _tutorialEvents = new MRTutorialEvent[0];
	
	public MRTutorial(){
	}
	
	/// <summary>
	/// SetScene and the Scene property write the same field. MRReset and every step read the scene
	/// through it, so it must be set before MRReset or MRStart is called.
	/// </summary>
	public void SetScene(MRScene scene){
		_scene = scene;
	}
	
	public MRScene Scene{
		get{return _scene;}
		set{_scene = value;}
	}
	
	/// <summary>
	/// Rebuilds the tutorial for the scene's current level. Step constructors run here and already
	/// read scene GUI objects, the common in-game UI and the main runner controller, so all of
	/// these must exist when this is called.
	/// </summary>
	public void MRReset(){
		// Removing the handler before adding it keeps exactly one subscription when MRReset runs
		// more than once, so one race end calls MREndRace once.
		_scene.RaceEventHandler -= HandleMRSceneInstanceRaceEventHandler;
		_scene.RaceEventHandler += HandleMRSceneInstanceRaceEventHandler;
		// The barge-tip counter is static and shared by every step instance. Zeroing it lets the
		// barge hint show again in a new run; MRTutorialBargeHelper stops once it reaches its
		// limit of 1, and MRTutorialPickupHelper's Close also adds to it.
		MRTutorialEvent._bargeTipNum = 0;
		LevelInfo level = _scene.CurrentLevel;
		// Fight has step lists only for ranks 1 and 2, Collect always gets one panel, and
		// TutorialCutscene gets the movement lesson; any other mode or rank leaves _tutorialEvents
		// unchanged.
		switch(level.Mode){
			case MRMode.Fight:
				if(level.Rank == 1){
					// Rank-1 fight steps: barge hint, left attack past move length 80, front jump
					// attack, a skill release that freezes time, then pickup hints. All are ticked
					// every frame in this order and coordinate only through the runner's Disable
					// flags and the shared counter.
					_tutorialEvents = new MRTutorialEvent[]{
						new MRTutorialBargeHelper(this, true),
						new MRTutorialAttackEvent(this, 80f, true),
						new MRTutorialJumpAttackEvent(this, true),
						new MRTutorialReleaseSkill(this, true),
						new MRTutorialPickupHelper(this)
					};
				}else if(level.Rank == 2){
					_tutorialEvents = new MRTutorialEvent[]{
						new MRTutorialReleaseSkill(this, false)
					};
				}
				break;
			case MRMode.Collect:
				// Arguments: the collecting panel, trigger past move length 10, control true so
				// the constructor leaves the locks alone, and delay false so Open runs as soon as
				// the step triggers.
				_tutorialEvents = new MRTutorialEvent[]{
					new MRTutorialPanel(this, _scene.SceneGUI.TutorialCollecting, 10f, true, false)
				};
				break;
			case MRMode.TutorialCutscene:
				// Cutscene sequence by move length: move to track 3 past 22, move to track 2 past
				// 42, jump past 110, dash past 185 with every lock released on completion, plus
				// pickup hints that do not depend on distance.
				_tutorialEvents = new MRTutorialEvent[]{
					new MRTutorialMoveEvent(this, 3, 22f),
					new MRTutorialMoveEvent(this, 2, 42f),
					new MRTutorialJumpEvent(this, 110f),
					new MRTutorialDashHelper(this, 185f, true, false),
					new MRTutorialPickupHelper(this)
				};
				// Fatigue is consumed ten times through the profile, then NeedRecoverFatigue is
				// called with false and 1001.
				for(int i = 0; i < 10; i++){
					Singleton<MRData>.Instance.UserProfile.ConsumeFatigue();
				}
				Singleton<MRData>.Instance.UserProfile.NeedRecoverFatigue(false, 1001);
				// Takes 8 from the main runner's HP directly through the controller property.
				_scene.GetMainRunnerController().HP -= 8;
				break;
		}
		
		// Assigns this instance as each step's controller; the constructors already received the
		// same value.
		foreach(MRTutorialEvent tutorialEvent in _tutorialEvents){
			tutorialEvent.SetTutorialManager(this);
		}
		
		// Cutscene start: lane changes, front and back barge and charge attack are locked, and the
		// minimap and score point are hidden. Left and right barge are not set here, so they keep
		// the controller's current values. Later steps release controls as the player completes
		// them.
		if(level.Mode == MRMode.TutorialCutscene){
			_scene.GetMainRunnerController().DisableMoveLeft = true;
			_scene.GetMainRunnerController().DisableMoveRight = true;
			_scene.GetMainRunnerController().DisableBargeFront = true;
			_scene.GetMainRunnerController().DisableBargeBack = true;
			_scene.GetMainRunnerController().DisableCharegeAttack = true;
			UIManager uiManager = _scene.SceneGUI.uiManager;
			MRSceneGUI sceneGUI = _scene.SceneGUI;
			MRUICommonInGame uiCommonInGame = uiManager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			MRHelper.MRHideController(sceneGUI.MinimapPanel);
			MRHelper.MRHideController(uiCommonInGame.ScorePoint);
			sceneGUI.enableMinimap = false;
		}else if(level.Mode == MRMode.Fight && level.Rank == 1){
			// Rank-1 fight locks lane changes, every barge direction and charge attack; the barge
			// and attack steps each release one side barge in their Trigger.
			_scene.GetMainRunnerController().DisableMoveLeft = true;
			_scene.GetMainRunnerController().DisableMoveRight = true;
			_scene.GetMainRunnerController().DisableBargeFront = true;
			_scene.GetMainRunnerController().DisableBargeLeft = true;
			_scene.GetMainRunnerController().DisableBargeRight = true;
			_scene.GetMainRunnerController().DisableCharegeAttack = true;
			_scene.GetMainRunnerController().DisableBargeBack = true;
		}else if(level.Mode == MRMode.Fight && level.Rank == 2 && Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.UsePerk){
			// Only while the profile's tutorial progress is UsePerk: sets the equipped Magneto
			// item's count to 1 and flags the buy-power-up UI as a perk tutorial.
			Singleton<MRData>.Instance.UserProfile.EquippedItemProfile.GetEquippedItem("Magneto").Count = 1;
			MRUIBuyPowerUp buyPowerUp = UIManager.Instance.getUIByType(MRUIType.UIBuyPowerItem) as MRUIBuyPowerUp;
			buyPowerUp.IsPerkTutorial = true;
		}
	}
	
	/// <summary>
	/// Starting is the same as resetting, so each start rebuilds the step list and re-subscribes to
	/// race events.
	/// </summary>
	public void MRStart(){
		MRReset();
	}
	
	/// <summary>
	/// Race state changes arrive here; only a change to Ended acts, ending the tutorial with rank
	/// 0. The argument is cast with as to MRRaceStateEventArgs before its state is read.
	/// </summary>
	private void HandleMRSceneInstanceRaceEventHandler(object sender, MREventArgs evt){
		MRRaceStateEventArgs args = evt as MRRaceStateEventArgs;
		if(args.currentState == MRRaceState.Ended){
			MREndRace(0);
		}
	}
	
	public void MRPrepare(){
	}
	
	/// <summary>
	/// Steps advance only while the scene is InRace; each step reads Unity's Time values itself for
	/// countdowns and slowdowns.
	/// </summary>
	public void MRUpdate(float time){
		if(_scene.State == MRRaceState.InRace){
			foreach(MRTutorialEvent tutorialEvent in _tutorialEvents){
				tutorialEvent.Update();
			}
		}
	}
	
	/// <summary>
	/// Picks the post-race action from the level: a rank-1 tutorial fight returns to stage
	/// selection, a rank-2 tutorial fight marks the skill tutorial complete, and the cutscene
	/// advances progress and opens the stage screen for chapter 1. Other modes do nothing here.
	/// </summary>
	public void MREndRace(int rank){
		LevelInfo level = _scene.CurrentLevel;
		MRFadeInOut fadeInOut = MRScene.Instance.FadeInOut;
		switch(level.Mode){
			case MRMode.Fight:
				if(level.RaceType == MRGamePlayType.Tutorial && level.Rank == 1){
					// The fade starts first and the scene change is put in the onFadeIn callback
					// rather than run immediately.
					fadeInOut.FadeIn();
					fadeInOut.ShowLabel(false);
					fadeInOut.onFadeIn = ()=>{
						Global.loadName = MRHelper.getStageScene();
						Global.startType = MRUIType.UIStageSlection;
						// The shadow manager's GameObject is destroyed before the asynchronous
						// level load starts.
						GameObject shadowManager = FS_ShadowManager.Manager().gameObject;
						GameObject.DestroyObject(shadowManager);
						Application.LoadLevelAsync(Global.loadName);
					};
				}else if(level.RaceType == MRGamePlayType.Tutorial && level.Rank == 2){
					Singleton<MRData>.Instance.UserProfile.TutorialProfile.completeSkillTutorial = true;
				}
				break;
			case MRMode.TutorialCutscene:
				// Progress is moved to BoughtMonster, saved and sent to the server only when it is
				// not already Finished, so replaying the cutscene leaves a finished profile as it
				// is.
				if(Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress != MRTutorialProgress.Finished){
					Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress = MRTutorialProgress.BoughtMonster;
					Singleton<MRData>.Instance.UserProfile.saveTutorialProfileToStorage();
					Singleton<CALVINEX.NetRequestManager>.Instance.UpdateUserData();
				}
				// Selects chapter 1 and clears the selected level before the stage scene loads
				// with UIStage as the start screen.
				Global.selectedChapter = CampaignInfoMgr.GetInstance().GetChapterById(1);
				Global.selectedLevel = null;
				fadeInOut.FadeIn();
				fadeInOut.ShowLabel(false);
				fadeInOut.onFadeIn = ()=>{
					Global.startType = MRUIType.UIStage;
					Global.loadName = MRHelper.getStageScene();
					GameObject shadowManager = FS_ShadowManager.Manager().gameObject;
					GameObject.DestroyObject(shadowManager);
					Application.LoadLevelAsync(Global.loadName);
				};
				break;
		}
	}
	
	/// <summary>
	/// The GUI hooks have empty bodies; all tutorial UI is driven from the steps' own updates.
	/// </summary>
	public void MRStartGUI(){
	}
	
	public void MRUpdateGUI(float time){
	}
	
	public void MRResetGUI(){
	}
	
	/// <summary>
	/// Base for one tutorial step. A step counts as started once _alreadyStarted is set; some
	/// subclasses clear it again in Close so the step can restart.
	/// </summary>
	protected abstract class MRTutorialEvent{
		protected MRTutorial _tutorialController;
		protected bool _alreadyStarted;
        /// <summary>
        /// Static, so every step of every MRTutorial shares one count; MRReset zeroes it.
        /// </summary>
        public static int _bargeTipNum;
        /// <summary>
        /// Per-instance limit compared with the shared counter; MRTutorialBargeHelper is the only
        /// step that reads it.
        /// </summary>
        public int _bargeTipTatalNum = 1;
		public MRTutorialEvent(MRTutorial controller){
			_tutorialController = controller;
			_alreadyStarted = false;
		}
		
		public void SetTutorialManager(MRTutorial controller){
			_tutorialController = controller;
		}
		
		public bool AlreadyStarted{
			get{return _alreadyStarted;}
		}
		
		//common update logic for different inherited event.
		public void Update(){
			//remember whether the event had already started before this update
			bool shouldBeTriggered = AlreadyStarted;
			
			// The analytics event is logged only on the call where _alreadyStarted goes from false
			// to true inside DoUpdate. A step whose Close clears the flag, such as the barge or
			// pickup hint, logs again each time it restarts; a step that never sets it never logs.
			DoUpdate();
			
			// the effect really takes place(skip if a trigger condition already exists when the event is created)
			// when this update is made
			if(!shouldBeTriggered && shouldBeTriggered != AlreadyStarted){
				//log event
				Singleton<MRAnalytics>.Instance.LogEvent(GetEventName(),GetEventParameters());
			}
		}
		
		/// <summary>
		/// Subclasses poll their start conditions and input here once per frame.
		/// </summary>
		protected abstract void DoUpdate();
		
		/// <summary>
		/// The default is the runtime type's full name, which .NET formats as MRTutorial+ClassName
		/// for these nested classes; every step below overrides it.
		/// </summary>
		protected virtual string GetEventName(){
			return this.GetType().ToString();
		}
		
		protected virtual Dictionary<string,string> GetEventParameters(){
			return new Dictionary<string, string>();
		}
	}
	
	/// <summary>
	/// Step that starts once the main runner's MoveUtility.moveLength exceeds a threshold;
	/// subclasses put their start-up work in Trigger.
	/// </summary>
	protected abstract class MRTutorialDistanceEvent : MRTutorialEvent{
		/// <summary>
		/// 0.4 is only a field initializer; the constructor always overwrites it with the caller's
		/// distance.
		/// </summary>
		protected float _triggerDistance = 0.4f;
		public float TriggerDistance{get{return _triggerDistance;}}
		
		public MRTutorialDistanceEvent(MRTutorial controller, float triggerDistance):
			base(controller){
			_triggerDistance = triggerDistance;
		}
		
		protected override void DoUpdate(){
			if(!_alreadyStarted){
				float mainRunDis = 0.0f;
				//find the main runner has use up the distance to trigger
				mainRunDis = _tutorialController.Scene.GetMainRunnerController().Runner.MoveUtility.moveLength;
				// Strictly greater: with a trigger distance of 22, a move length of exactly 22
				// does not start the step and 22.01 does. Trigger runs before the flag is set, so
				// code in Trigger still sees AlreadyStarted as false.
				if(mainRunDis > TriggerDistance){
					Trigger();
					_alreadyStarted = true;
				}			
			}			
		}
		
		public abstract void Trigger();
		
		protected override string GetEventName()
		{
			// float.ToString drops a zero fraction, so 22f gives tutorial_distance_22.
			return "tutorial_distance_"+_triggerDistance;
		}
		
		protected override Dictionary<string, string> GetEventParameters()
		{
			Dictionary<string,string> parameters = new Dictionary<string, string>();
			parameters.Add("trigger_distance",_triggerDistance.ToString());
			return parameters;
		}
	}
	
	/// <summary>
	/// Step that starts when a subclass has set any of the three _canPickup flags before calling
	/// base.DoUpdate; the same flags are reported in the analytics payload.
	/// </summary>
	protected abstract class MRTutorialPickBargeEvent : MRTutorialEvent{
	
		protected bool _canPickupLeft;
		protected bool _canPickupRight;
		protected bool _canPickupFront;
	
		public MRTutorialPickBargeEvent(MRTutorial controller):
			base(controller){
		}
		
		
		protected override void DoUpdate(){
			if(!_alreadyStarted){
			
				// Only the flags' values at this moment count, so a subclass must refresh them
				// before calling base.DoUpdate for the current frame's state to decide the start.
				if(_canPickupLeft || _canPickupRight || _canPickupFront){
					Trigger();
					_alreadyStarted = true;
				}			
			}
		}
		
		public abstract void Trigger();
		
		protected override string GetEventName()
		{
			return "tutorial_pick_barge";
		}
		
		protected override Dictionary<string, string> GetEventParameters()
		{
			Dictionary<string,string> parameters = new Dictionary<string, string>();
			parameters.Add("can_pickup_left", _canPickupLeft.ToString());
			parameters.Add("can_pickup_right", _canPickupRight.ToString());
			parameters.Add("can_pickup_front", _canPickupFront.ToString());
			return parameters;
		}
	}
	

	/// <summary>
	/// Lane-change lesson: once the move length passes the trigger distance, compares the runner's
	/// track with the target track, shows a swipe hint and lane glow, slows time after a short
	/// delay, and completes on a matching swipe or arrow key.
	/// </summary>
	protected class MRTutorialMoveEvent : MRTutorialDistanceEvent{
		/// <summary>
		/// Seconds of scaled game time after Trigger before the per-frame slowdown begins.
		/// </summary>
		float slowDownTime = 0.33f;
		
		private GameObject _helper = null;
		
		private MRTrackDirection _direction;
		private MRMultiTouchManager _multiTouchManager;
		/// <summary>
		/// Set by Close; from then on input polling and slowdown stop for good, since
		/// _alreadyStarted is never cleared for this step.
		/// </summary>
		private bool _alreadyEnded = false;
		
		private ParticleSystem[] _tutorialSwipe;
		private float _slowDownTimeLeft;
		private bool _needSlowDown = false;
		
		private GameObject _ArrowsLaneGlow = null;
		private GameObject _ArrowsLane = null;
		
		private int _trackid;
		
		private MRParticleAnimator goswipeL;
		private MRParticleAnimator goswipeR;
		
		private ParticleSystem[] compelteParticle;
		private GameObject complete;
		private GameObject completeLabel; 
		
			
		/// <summary>
		/// Subscribes to its own touch manager, instantiates a fresh lane-glow object from the
		/// asset manager, and caches the runner's swipe FX and the shared completion UI.
		/// </summary>
		public MRTutorialMoveEvent(MRTutorial controller, int trackid, float triggerDistance):
			base(controller, triggerDistance){			
				_trackid = trackid;
				
				_helper = null;
			
				//initial swipe
				_multiTouchManager = new MRMultiTouchManager();
		        _multiTouchManager.swiped -= Swiped;
		        _multiTouchManager.swiped += Swiped;	
		        
		        // Each move step gets its own lane-glow instance; Trigger later moves it to the
		        // runner's z and lights the child for the target track.
		        GameObject tutorialResource = (GameObject)Singleton<CALVINEX.MRAssetManager>.Instance.Load("GO_Tut01_ArrowsLaneGlow") as GameObject;
				GameObject TutorialArrowsLaneGlowMove = (GameObject)GameObject.Instantiate(tutorialResource);
		        _ArrowsLaneGlow = TutorialArrowsLaneGlowMove;
		        
		        MRHelper.MRHideController(_helper);	       		       
		        
		        goswipeL = _tutorialController.Scene.GetMainRunnerController().RunnerFX.goSwipeL.GetComponent<MRParticleAnimator>();
		        goswipeR = _tutorialController.Scene.GetMainRunnerController().RunnerFX.goSwipeR.GetComponent<MRParticleAnimator>();
		        
		        UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
				MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
				compelteParticle = uiCommonInGame.CompleteParticle;
				complete = uiCommonInGame.Complete;
		}
		
		public override void Trigger(){			
			// Direction is the sign of current track id minus target: runner on track 4 with
			// target 3 gives 1, TD_RIGHT; on track 2 with target 3 gives -1, TD_LEFT; equal ids
			// give TD_FRONT.
			if(_tutorialController.Scene.GetMainRunnerController().Runner.TrackLine.trackId - _trackid > 0)
			{
				_direction = MRTrackDirection.TD_RIGHT; 
			}
			else if(_tutorialController.Scene.GetMainRunnerController().Runner.TrackLine.trackId - _trackid < 0)
			{
				_direction = MRTrackDirection.TD_LEFT; 
			}
			else
			{
				_direction = MRTrackDirection.TD_FRONT; 
			}

			// Already on the target lane: no hint is shown, and DoUpdate returns early on every
			// later frame.
			if(_direction == MRTrackDirection.TD_FRONT)
			return;
			// start Cross tutorial gui
			switch(_direction){
				// TD_LEFT shows the left-swipe hint and FX, sets DisableMoveLeft and clears
				// DisableMoveRight; TD_RIGHT mirrors this, so one lane change stays available at a
				// time.
				case MRTrackDirection.TD_LEFT:
					_helper = _tutorialController.Scene.SceneGUI.TutorialSwipeLeft;
					goswipeL.Play();
					_tutorialController.Scene.GetMainRunnerController().DisableMoveLeft = true;
					_tutorialController.Scene.GetMainRunnerController().DisableMoveRight = false;
					break;
				case MRTrackDirection.TD_RIGHT:
					_helper = _tutorialController.Scene.SceneGUI.TutorialSwipeRight;
					goswipeR.Play();
					_tutorialController.Scene.GetMainRunnerController().DisableMoveLeft = false;
					_tutorialController.Scene.GetMainRunnerController().DisableMoveRight = true;
					break;
				default:
					_direction = MRTrackDirection.TD_LEFT; 
		        	_helper = _tutorialController.Scene.SceneGUI.TutorialSwipeRight;
					break;
			}
			
			// Collected after _helper is chosen so Close can stop and clear exactly these
			// particles.
			_tutorialSwipe = _helper.GetComponentsInChildren<ParticleSystem>();
			
			MRHelper.MRShowController(_helper);
			MRHelper.MRShowController(_ArrowsLaneGlow);
			// The lane to light is found by name, LaneGlow_ followed by the target track id, e.g.
			// LaneGlow_3.
			_ArrowsLane = MRHelper.FindInChildren(_ArrowsLaneGlow,"LaneGlow_"+_trackid,false);
			// The glow is placed at the runner's local z with x and y at 0, so it lines up with
			// the runner's current position along the track.
			_ArrowsLaneGlow.transform.localPosition = new Vector3(0,0,_tutorialController.Scene.GetMainRunnerController().transform.localPosition.z);
		    ParticleSystem[] runnerParticleSystem = _ArrowsLane.GetComponentsInChildren<ParticleSystem>();
		    foreach(ParticleSystem particleChild in runnerParticleSystem){
                 particleChild.Play();
                 particleChild.enableEmission = true;
            }
		    //free gui
			foreach(ParticleSystem particleChild in _tutorialSwipe){
				particleChild.Play();
			}
			// Starts the 0.33-second delay that DoUpdate counts down before slowing time.
			_slowDownTimeLeft = slowDownTime;
		}
		
		protected override void DoUpdate()
		{
			// The distance check runs first so Trigger and the start flag are settled before this
			// frame's input is read.
			base.DoUpdate();
			
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
			// A front-direction step returns here, which also skips delayDisableMove for that
			// step.
			if(_direction == MRTrackDirection.TD_FRONT)
				return;
				// Touch input for this step is polled only here, while it is started and not
				// ended.
				_multiTouchManager.CheckInput();
				
				if(Input.GetKeyDown(KeyCode.LeftArrow) && _direction == MRTrackDirection.TD_LEFT)
		        {
		            Close(); 
		        }
		        if(Input.GetKeyDown(KeyCode.RightArrow) && _direction == MRTrackDirection.TD_RIGHT)
		        {
		            Close(); 
		        }
				
				// Time.deltaTime is scaled by timeScale, so this countdown runs in game time. Once
				// it drops below zero the flag turns on and stays on until Close.
				if(_slowDownTimeLeft > 0)
				{
					_slowDownTimeLeft -= Time.deltaTime;
					
					if(_slowDownTimeLeft < 0.0f)
					{
						_needSlowDown = true;
					}
				}
				
				// Compounds 0.95 per frame: after 20 frames time runs at about 0.36 of normal, and
				// it keeps shrinking until the player completes the step.
				if(_needSlowDown)
				{
					Time.timeScale *= 0.95f;
				}				
			}
			// Runs every frame, before the step starts and after it ends, so in the cutscene it
			// can lock both lane changes again after Close released them.
			delayDisableMove();
		}
		
		/// <summary>
		/// Picks the cardinal direction with the largest positive dot product with the swipe
		/// vector. Comparisons are strict, so a zero-length swipe gives None and an exact tie keeps
		/// the earlier direction in the order Up, Down, Left, Right. Example: (3, -4, 0) scores Up
		/// -4, Down 4, Left -3, Right 3, so Down.
		/// </summary>
		public static SwipeDir AnalyzeSwipe(Swipe swipe)
	    {
	        Vector3 swipeDir = swipe.end - swipe.start;

	        SwipeDir dir = SwipeDir.None;
	        float maxParallel = 0;

	        float parallel = Vector3.Dot(swipeDir, Vector3.up);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Up;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.down);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Down;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.left);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Left;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.right);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Right;
	        }

	        return dir;
	    }
	    
		/// <summary>
		/// Only a swipe in the chosen direction completes the step; others are ignored, as is any
		/// swipe before the start or after the end.
		/// </summary>
		private void Swiped(object sender, MRMultiTouchEventArg arg)
	    {
	        if (true == AlreadyStarted && _alreadyEnded == false)
	        {
	            Swipe s = new Swipe();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;
	            s.startTime = arg.touchInfo.startTime;

	            var dir = AnalyzeSwipe(s);
	            switch (dir)
	            {
	                case SwipeDir.Right:
		                if(_direction == MRTrackDirection.TD_RIGHT)
		                {
		                	Close();
		                }
	                    break;
	                case SwipeDir.Left:
		                if(_direction == MRTrackDirection.TD_LEFT)
		                Close();
	                    break;
	            }
	        }
	    }
	    
	    /// <summary>
	    /// Completes the step: shows the completion label with a 2.5-second tween and particles,
	    /// stops swipe FX and lane glow, restores time scale and releases both lane changes.
	    /// _alreadyEnded stops further input and slowdown.
	    /// </summary>
	    public void Close(){
	    	MRHelper.MRShowController(complete);
			UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			completeLabel = uiCommonInGame.CompleteLabel;
			UITweener mytweener = completeLabel.GetComponent<UITweener>();
			mytweener.ResetToBeginning();
			mytweener.duration = 2.5f;
			mytweener.Play(true);
			foreach(ParticleSystem particleChild in compelteParticle){
					 particleChild.Play();
			 }
			goswipeR.Stop();
			goswipeL.Stop();
			// Emission is switched off rather than the systems stopped, so particles already
			// emitted can finish while no new ones appear.
			ParticleSystem[] runnerParticleSystem = _ArrowsLaneGlow.GetComponentsInChildren<ParticleSystem>();
 			foreach(ParticleSystem particleChild in runnerParticleSystem)
 			{
 				particleChild.enableEmission = false;
  			}
	    	
	    	foreach(ParticleSystem partic in _tutorialSwipe)
	    	{
	    		partic.Stop();
	    		partic.Clear();
	    	}
	    	MRHelper.MRHideController(_helper);
	    	_needSlowDown = false;
	    	// Writes the global time scale directly, whatever other steps may have set.
	    	Time.timeScale = 1.0f;
	    	_alreadyEnded = true;
	    	_slowDownTimeLeft = 0;
			_tutorialController.Scene.GetMainRunnerController().DisableMoveLeft  = false;
			_tutorialController.Scene.GetMainRunnerController().DisableMoveRight = false;
	    }
	    /// <summary>
	    /// Cutscene only: while the runner's world x is at least 1 and its z is below 40, both lane
	    /// changes are locked every frame. Example: at x 1.2, z 35 movement is locked; at z 41 the
	    /// flags are left alone.
	    /// </summary>
	    private void delayDisableMove()
	    {
	    	if(_tutorialController._scene.CurrentLevel.Mode == MRMode.TutorialCutscene)
			{
				Vector3 mainpos = _tutorialController._scene.GetMainRunnerController().gameObject.transform.position;
				if(mainpos.x >= 1.0f)
				{
					if(_tutorialController._scene.GetMainRunnerController().gameObject.transform.position.z < 40.0f)
					{
						_tutorialController.Scene.GetMainRunnerController().DisableMoveLeft = true;
						_tutorialController.Scene.GetMainRunnerController().DisableMoveRight = true;
					}
				}
			}
	   }
	    /// <summary>
	    /// For example, track 3 at distance 22 gives tutorial_move_3_22.
	    /// </summary>
	    protected override string GetEventName()
		{
			return "tutorial_move_"+_trackid+"_"+_triggerDistance;
		}
		
		/// <summary>
		/// Starts from the distance parameters, so the payload carries trigger_distance and
		/// track_id.
		/// </summary>
		protected override Dictionary<string, string> GetEventParameters()
		{
			Dictionary<string,string> parameters =  base.GetEventParameters();
			parameters["track_id"] = _trackid.ToString();
			return parameters;
		}
	}
	
	/// <summary>
	/// Short lane warning: once the move length passes the threshold, lights the glow on a lane
	/// beside the runner for one second of game time; a swipe or arrow in the configured direction
	/// closes it early, otherwise the timer does.
	/// </summary>
	protected class MRTutorialMoveWarningEvent : MRTutorialDistanceEvent{
		float _showTime = 1.0f;
		
		private MRTrackDirection _direction;
		private MRMultiTouchManager _multiTouchManager;
		private bool _alreadyEnded = false;
		
		private float _showTimeLeft;
		
		private GameObject _ArrowsLaneGlow = null;
		private GameObject _ArrowsLane = null;

			
		/// <summary>
		/// Direction comes from the caller rather than from track ids, and the glow is the scene
		/// GUI's shared warning object, not a new instance.
		/// </summary>
		public MRTutorialMoveWarningEvent(MRTutorial controller, MRTrackDirection direction, float triggerDistance):
			base(controller, triggerDistance){
			_direction = direction;

			//initial swipe
			_multiTouchManager = new MRMultiTouchManager();
            _multiTouchManager.swiped -= Swiped;
            _multiTouchManager.swiped += Swiped;
            
            _ArrowsLaneGlow = _tutorialController.Scene.SceneGUI.tutorialArrowsLaneGlowWarning;
		}
		
		public override void Trigger(){
			MRHelper.MRShowController(_ArrowsLaneGlow);
			switch(_direction){
				case MRTrackDirection.TD_LEFT:
					// TD_LEFT lights track id + 1 and TD_RIGHT lights track id - 1, read at
					// trigger time; any other direction also uses + 1. Example: runner on track 2
					// with TD_RIGHT lights LaneGlow_1.
					_ArrowsLane = MRHelper.FindInChildren(_ArrowsLaneGlow, "LaneGlow_"+(_tutorialController.Scene.GetMainRunnerController().Runner.TrackLine.trackId + 1), false);
					break;
				case MRTrackDirection.TD_RIGHT:
					_ArrowsLane = MRHelper.FindInChildren(_ArrowsLaneGlow, "LaneGlow_"+(_tutorialController.Scene.GetMainRunnerController().Runner.TrackLine.trackId - 1), false);
					break;
				default:
					_ArrowsLane = MRHelper.FindInChildren(_ArrowsLaneGlow, "LaneGlow_"+(_tutorialController.Scene.GetMainRunnerController().Runner.TrackLine.trackId +1 ), false);
					break;
			}
			
			_ArrowsLaneGlow.transform.localPosition = new Vector3(0,0,_tutorialController.Scene.GetMainRunnerController().transform.localPosition.z);
		    ParticleSystem[] runnerParticleSystem = _ArrowsLane.GetComponentsInChildren<ParticleSystem>();
		    
		    foreach(ParticleSystem particleChild in runnerParticleSystem){
                 particleChild.Play();
            }
		    
			_showTimeLeft = _showTime;
		}
		
		protected override void DoUpdate()
		{
			base.DoUpdate();
			
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
				_multiTouchManager.CheckInput();
				
				if(Input.GetKeyDown(KeyCode.LeftArrow) && _direction == MRTrackDirection.TD_LEFT)
		        {
		            Close(); 
		        }
		        if(Input.GetKeyDown(KeyCode.RightArrow) && _direction == MRTrackDirection.TD_RIGHT)
		        {
		            Close(); 
		        }
			}
			
			// Checked outside the started block; the timer stays 0 until Trigger sets it. After
			// one second it calls Close, which zeroes it, so this path closes the step once.
			if(_showTimeLeft > 0)
			{
				_showTimeLeft -= Time.deltaTime;
				
				if(_showTimeLeft < 0.0f)
				{
					Close();
				}
			}
			
		}
		
		private void Swiped(object sender, MRMultiTouchEventArg arg)
	    {
	        if (true == AlreadyStarted && _alreadyEnded == false)
	        {
	            Swipe s = new Swipe();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;
	            s.startTime = arg.touchInfo.startTime;

	            var dir = MRTutorialMoveEvent.AnalyzeSwipe(s);
	            switch (dir)
	            {
	                case SwipeDir.Right:
		                if(_direction == MRTrackDirection.TD_RIGHT)
		                Close();
	                    break;
	                case SwipeDir.Left:
		                if(_direction == MRTrackDirection.TD_LEFT)
		                Close();
	                    break;
	            }
	        }
	    }
	    
	    /// <summary>
	    /// Stops and clears every particle under the warning object and marks the step ended;
	    /// locks, time scale and completion UI are not touched.
	    /// </summary>
	    public void Close(){
	    	ParticleSystem[] runnerParticleSystem = _ArrowsLaneGlow.GetComponentsInChildren<ParticleSystem>();
 			foreach(ParticleSystem particleChild in runnerParticleSystem)
 			{
 				particleChild.Stop();
	    		particleChild.Clear();
  			}
	    	
	    	_showTimeLeft = 0;
	    	_alreadyEnded = true;
	    }
	    
	    protected override string GetEventName()
		{
			return "tutorial_move_warning_"+_triggerDistance;
		}
		
		protected override Dictionary<string, string> GetEventParameters()
		{
			Dictionary<string,string> parameters =  base.GetEventParameters();
			parameters["track_direction"] = _direction.ToString();
			return parameters;
		}
	}
	
	
	/// <summary>
	/// Barge hint: each frame looks for an NPC the runner can barge in the left and right tracks,
	/// shows the matching hints, slows time while one is in reach, and closes on a matching swipe
	/// or key or when no NPC is in reach. Once the shared counter reaches 1 it does nothing more.
	/// </summary>
	protected class MRTutorialBargeHelper : MRTutorialPickBargeEvent{
		private MRScene _scene;
		/// <summary>
		/// Lazily caches MRScene.Instance. The constructor reads this property, which fills _scene,
		/// and Trigger and Close then use the field directly.
		/// </summary>
		public MRScene scene{
			get{if(_scene == null)
				{
					_scene = MRScene.Instance;
				}
				return _scene;
			}
		}
		private bool _isLeft = true;
	
		private GameObject _helperLeft;
		private GameObject _helperRight;
		
		private MRMultiTouchManager _multiTouchManager;
		
		private bool _canSwipeLeft;
		private bool _canSwipeRight;
		
		private MRParticleAnimator goswipeL;
		private MRParticleAnimator goswipeR;
		
		private ParticleSystem[] compelteParticle;
		private GameObject complete;
		private GameObject completeLabel;
		
		/// <summary>
		/// Hides both attack hints up front and caches swipe FX and the completion UI; isLeft
		/// decides which barge direction Trigger releases.
		/// </summary>
		public MRTutorialBargeHelper(MRTutorial controller, bool isLeft=true):
			base(controller){
			_isLeft = isLeft;
			_helperLeft = _tutorialController.Scene.SceneGUI.TutorialAttackLeft;
			_helperRight = _tutorialController.Scene.SceneGUI.TutorialAttackRight;
			MRHelper.MRHideController(_helperLeft);
			MRHelper.MRHideController(_helperRight);
			
			_multiTouchManager = new MRMultiTouchManager();
            _multiTouchManager.swiped -= Swiped;
            _multiTouchManager.swiped += Swiped;
            
            goswipeL = _tutorialController.Scene.GetMainRunnerController().RunnerFX.goSwipeL.GetComponent<MRParticleAnimator>();
		    goswipeR = _tutorialController.Scene.GetMainRunnerController().RunnerFX.goSwipeR.GetComponent<MRParticleAnimator>();
		    
		    UIManager _Uimanager = scene.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			compelteParticle = uiCommonInGame.CompleteParticle;
			complete = uiCommonInGame.Complete;
		}
		
		/// <summary>
		/// isLeft true clears DisableBargeLeft, false clears DisableBargeRight; the other side
		/// keeps whatever MRReset set. Hint visibility uses the swipe flags computed earlier in
		/// this frame's DoUpdate.
		/// </summary>
		public override void Trigger(){
			if(_isLeft) {
				_scene.GetMainRunnerController().DisableBargeLeft = false;
			}
			else 
			{			
				_scene.GetMainRunnerController().DisableBargeRight = false;
			}
			
	    	if(this._canSwipeLeft)
	    	 {
	    	 	goswipeL.Play();
	    	 	MRHelper.MRShowController(_helperLeft);
	    	 }
	    	else
	    	 {
	    	 	goswipeL.Stop();
	    	 	MRHelper.MRHideController(_helperLeft);
	    	 }
	    	if(this._canSwipeRight)
	    	 {
	    	 	MRHelper.MRShowController(_helperRight);
	    	 	goswipeR.Play();
	    	 }
	    	else 
	    	 {
	    	 	MRHelper.MRHideController(_helperRight);
	    	 	goswipeR.Stop();
	    	 }
		}
		protected override void DoUpdate ()
		{			
			//stop updating once the barge tips have been shown the total number of times
			if(MRTutorialEvent._bargeTipNum >= _bargeTipTatalNum)
			{
				return;
			}
			// Reached only while fewer than one barge tip has completed; after that the return
			// above skips everything, including the slowdown.
			MRRunnerController runner = _tutorialController.Scene.GetMainRunnerController();
			MRTrackLine currentTrack = runner.Runner.TrackLine;
			// Neighbouring tracks are requested each frame, so the check follows the runner's
			// current lane.
			MRTrackLine leftTrack = _tutorialController.Scene.GetLeftLine(currentTrack);
			MRTrackLine rightTrack = _tutorialController.Scene.GetRightLine(currentTrack);

			MRNPCControllerBase canPickupLeft = runner.CanBargeNPC(leftTrack,MRTrackDirection.TD_LEFT);
			MRNPCControllerBase canPickupRight = runner.CanBargeNPC(rightTrack,MRTrackDirection.TD_RIGHT);
			
			// The swipe flags are crossed with the tracks: an NPC bargeable on the right track
			// sets _canSwipeLeft, one on the left track sets _canSwipeRight.
			_canSwipeLeft = canPickupRight != null;
			_canSwipeRight = canPickupLeft != null;
			
			// The _canPickup flags copy the swipe flags so the base class sees them in
			// base.DoUpdate and the analytics payload reports them.
			if(_canSwipeLeft)
				_canPickupLeft = true;
			else
				_canPickupLeft = false;
			if(_canSwipeRight)
				_canPickupRight = true;
			else 
				_canPickupRight = false;
			// If either flag is set and the step has not started, the base calls Trigger and sets
			// the started flag in this call, so the slowdown branch below already runs this frame.
			base.DoUpdate ();
            if (canPickupLeft != null || canPickupRight != null)
			{
				if(scene != null)
				{
				}
				if(false == AlreadyStarted)
				{
					_alreadyStarted = true;
				}
				else
				{
					// While an NPC stays in reach, time shrinks by 2% per frame: after 50 frames
					// it is about 0.36 of normal.
					Time.timeScale *= 0.98f;
					
					_multiTouchManager.CheckInput();
					
					if(Input.GetKeyDown(KeyCode.LeftArrow) && _canSwipeLeft)
			        {
			            Close(); 
			        }
			        if(Input.GetKeyDown(KeyCode.RightArrow) && _canSwipeRight)
			        {
			            Close(); 
			        }
				}
			}
			else if(AlreadyStarted)
			{
				// The NPC left reach before the player acted; Close still runs, so this counts as
				// the one barge tip and time is restored.
				Close();
			}
		}
		
		/// <summary>
		/// There is no ended flag here; the started check alone gates input, and Close clears it.
		/// </summary>
		private void Swiped(object sender, MRMultiTouchEventArg arg)
	    {
	        if (true == AlreadyStarted)
	        {
	            Swipe s = new Swipe();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;
	            s.startTime = arg.touchInfo.startTime;

	            var dir = MRTutorialMoveEvent.AnalyzeSwipe(s);
	            if(dir == SwipeDir.Right && _canSwipeRight)
	            {
	                Close();
	            }
	            
	            if(dir == SwipeDir.Left && _canSwipeLeft)
	            {
	                Close();
	            }
	        }
	    }
	    
	    /// <summary>
	    /// Shows the completion label with a 2.5-second tween and particles, stops FX, increments
	    /// the shared counter, hides hints, restores time, clears the started and swipe flags and
	    /// locks both lane changes. With a limit of 1, this first Close ends the step for the run.
	    /// </summary>
	    public void Close(){
	    	MRHelper.MRShowController(complete);
			UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			completeLabel = uiCommonInGame.CompleteLabel;
			UITweener mytweener = completeLabel.GetComponent<UITweener>();
			mytweener.ResetToBeginning();
			mytweener.duration = 2.5f;
			mytweener.Play(true);
			foreach(ParticleSystem particleChild in compelteParticle){
					 particleChild.Play();
			 }
			goswipeR.Stop();
			goswipeL.Stop();
		    ++MRTutorialEvent._bargeTipNum;
  			MRHelper.MRHideController(_helperLeft);
  			MRHelper.MRHideController(_helperRight);
  			Time.timeScale = 1.0f;
			_alreadyStarted = false;
			_canSwipeLeft = false;
			_canSwipeRight = false;
	    	// Lane changes are locked here; barge directions keep the state Trigger gave them.
	    	_scene.GetMainRunnerController().DisableMoveLeft = true;
	    	_scene.GetMainRunnerController().DisableMoveRight = true;
	    }
		
		protected override string GetEventName()
		{
			// bool.ToString gives True or False, so the name is tutorial_bargeTrue or
			// tutorial_bargeFalse.
			return "tutorial_barge"+_isLeft.ToString();
		}
		
		protected override Dictionary<string, string> GetEventParameters()
		{
			Dictionary<string,string> parameters =  base.GetEventParameters();
			parameters["direction"] = _isLeft ? "left" : "right";
			return parameters;
		}
	}
	
	/// <summary>
	/// Pickup hint: when an active pickup is reachable on a neighbouring track, shows swipe hints,
	/// locks movement by the swipe flags and collapses time; a matching swipe or arrow closes it
	/// and collects the pickup directly. It has no limit and can start again after each Close.
	/// </summary>
	protected class MRTutorialPickupHelper : MRTutorialEvent{
		private GameObject _helperLeft;
		private GameObject _helperRight;
		
		private MRMultiTouchManager _multiTouchManager;
		
		private bool _canSwipeLeft;
		private bool _canSwipeRight;
		
		private float slowDownTime = 0f;
		private float _slowDownTimeLeft;
		/// <summary>
		/// Multiplier applied to time scale once per frame after the delay, until Close sets it
		/// back to 1.
		/// </summary>
		private float _timeScaleRate = 0.1f;
		
		private MRParticleAnimator goswipeL;
		private MRParticleAnimator goswipeR;
		
		private ParticleSystem[] compelteParticle;
		private GameObject complete;
		private GameObject completeLabel;
		
		public MRTutorialPickupHelper(MRTutorial controller):
			base(controller){
			_helperLeft = _tutorialController.Scene.SceneGUI.TutorialSwipeLeft;
			_helperRight = _tutorialController.Scene.SceneGUI.TutorialSwipeRight;
			MRHelper.MRHideController(_helperLeft);
			MRHelper.MRHideController(_helperRight);
			
			_multiTouchManager = new MRMultiTouchManager();
            _multiTouchManager.swiped -= Swiped;
            _multiTouchManager.swiped += Swiped;
            
            goswipeL = _tutorialController.Scene.GetMainRunnerController().RunnerFX.goSwipeL.GetComponent<MRParticleAnimator>();
		    goswipeR = _tutorialController.Scene.GetMainRunnerController().RunnerFX.goSwipeR.GetComponent<MRParticleAnimator>();
		    
		    UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			compelteParticle = uiCommonInGame.CompleteParticle;
			complete = uiCommonInGame.Complete;
		}
		
		protected override void DoUpdate ()
		{
			MRRunnerController runner = _tutorialController.Scene.GetMainRunnerController();
			MRTrackLine currentTrack = runner.Runner.TrackLine;
			MRTrackLine leftTrack = _tutorialController.Scene.GetLeftLine(currentTrack);
			MRTrackLine rightTrack = _tutorialController.Scene.GetRightLine(currentTrack);

			MRPickup canPickupLeft = runner.CanPickup(leftTrack,MRTrackDirection.TD_LEFT);
			MRPickup canPickupRight = runner.CanPickup(rightTrack,MRTrackDirection.TD_RIGHT);
			// As in the barge hint, the flags are crossed: a pickup on the right track enables the
			// left swipe and vice versa.
			_canSwipeLeft = canPickupRight != null;
			_canSwipeRight = canPickupLeft != null;
			// && binds tighter than ||, so this reads (left exists and is active) or (right exists
			// and is active); inactive pickups neither start nor keep the step.
			if(canPickupLeft != null && canPickupLeft.gameObject.activeSelf || canPickupRight != null && canPickupRight.gameObject.activeSelf)
			{
				if(false == AlreadyStarted)
				{
					// slow down the time
					_slowDownTimeLeft = slowDownTime;
					
					_alreadyStarted = true;
					
					//show tutorial gui
					if(this._canSwipeLeft)
					 {
					 	goswipeL.Play();
					 	MRHelper.MRShowController(_helperLeft);
					 }
					else
					 {
					 	goswipeL.Stop();
					 	MRHelper.MRHideController(_helperLeft);
					 }
					if(this._canSwipeRight)
					 {
					 	MRHelper.MRShowController(_helperRight);
					 	goswipeR.Play();
					 }
					else 
					 {
					 	MRHelper.MRHideController(_helperRight);
					 	goswipeR.Stop();
					 }
					
					if(this._tutorialController.Scene != null)
					{
						// Locks lane movement in each direction whose swipe flag is set: a pickup
						// on the right track sets both _canSwipeLeft and DisableMoveLeft.
						_tutorialController.Scene.GetMainRunnerController().DisableMoveLeft  = _canSwipeLeft;
						_tutorialController.Scene.GetMainRunnerController().DisableMoveRight  = _canSwipeRight;
					}
				}
				else
				{
					_slowDownTimeLeft -= Time.deltaTime;
					
					if(_slowDownTimeLeft > 0)
					{
						_slowDownTimeLeft -= Time.deltaTime;
					}
					else
					{
						// With slowDownTime 0 the countdown is negative on the first frame after
						// the start, so from then on time is multiplied by 0.1 each frame: 1, then
						// 0.1, then 0.01.
						Time.timeScale *= _timeScaleRate;
					}
					
					_multiTouchManager.CheckInput();
					
					// The Left arrow closes and collects the right-track pickup, matching the
					// crossed flags; the pickup reference is a local from this frame, so it stays
					// usable after Close resets the flags.
					if(Input.GetKeyDown(KeyCode.LeftArrow) && _canSwipeLeft)
			        {
			            Close(); 
			            
			            if(canPickupRight != null)
			            {
			                runner.OnPickup(canPickupRight);
			            	canPickupRight.Picked(runner);
			            }
			        }
			        if(Input.GetKeyDown(KeyCode.RightArrow) && _canSwipeRight)
			        {
			            Close(); 
			            
			            if(canPickupLeft != null)
			            {
			                runner.OnPickup(canPickupLeft);
			            	canPickupLeft.Picked(runner);
			            }
			        }
				}
			}
			else if(AlreadyStarted)
			{
				Close();
			}
		}
		
		/// <summary>
		/// Pickups are looked up again at swipe time because DoUpdate keeps its results in locals;
		/// the collected pickup is on the track opposite the swipe's direction, as with the arrows.
		/// </summary>
		private void Swiped(object sender, MRMultiTouchEventArg arg)
	    {
	        if (true == AlreadyStarted)
	        {
	            Swipe s = new Swipe();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;
	            s.startTime = arg.touchInfo.startTime;

	            var dir = MRTutorialMoveEvent.AnalyzeSwipe(s);
	            
	            MRRunnerController runner = _tutorialController.Scene.GetMainRunnerController();
				MRTrackLine currentTrack = runner.Runner.TrackLine;
				MRTrackLine leftTrack = _tutorialController.Scene.GetLeftLine(currentTrack);
				MRTrackLine rightTrack = _tutorialController.Scene.GetRightLine(currentTrack);
				MRPickup canPickupLeft = runner.CanPickup(leftTrack,MRTrackDirection.TD_LEFT);
				MRPickup canPickupRight = runner.CanPickup(rightTrack,MRTrackDirection.TD_RIGHT);
				
	            if(dir == SwipeDir.Right && _canSwipeRight)
	            {
	                Close();
	                
	                if(canPickupLeft != null)
	                {
	                    runner.OnPickup(canPickupLeft);
	            		canPickupLeft.Picked(runner);
	                }
	            }
	            
	            if(dir == SwipeDir.Left && _canSwipeLeft)
	            {
	                Close(); 
	                
	                if(canPickupRight != null)
	                {
	                    runner.OnPickup(canPickupRight);
	            		canPickupRight.Picked(runner);
	                }
	            }
	        }
	    }
	    
	    /// <summary>
	    /// Completion with a 2-second tween; also activates Complete directly and increments the
	    /// shared barge counter, so a pickup completion counts toward MRTutorialBargeHelper's
	    /// limit.
	    /// </summary>
	    public void Close(){
	    	goswipeL.Stop();	    	
	    	goswipeR.Stop();
	    	
	    	MRHelper.MRShowController(complete);
			UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			uiCommonInGame.Complete.SetActive(true);
			completeLabel = uiCommonInGame.CompleteLabel;
			UITweener mytweener = completeLabel.GetComponent<UITweener>();
			mytweener.ResetToBeginning();
			mytweener.duration = 2f;
			mytweener.Play(true);
			foreach(ParticleSystem particleChild in compelteParticle){
					 particleChild.Play();
			 }
		    ++MRTutorialEvent._bargeTipNum;
  			MRHelper.MRHideController(_helperLeft);
  			MRHelper.MRHideController(_helperRight);
	    	Time.timeScale = 1.0f;
			_alreadyStarted = false;
			_canSwipeLeft = false;
			_canSwipeRight = false;
	    	
	    	// The swipe flags were cleared just above, so both lane changes are released here;
	    	// doing this before the reset would keep the locks.
	    	if(this._tutorialController.Scene != null)
	    	{
	    		_tutorialController.Scene.GetMainRunnerController().DisableMoveLeft  = _canSwipeLeft;
				_tutorialController.Scene.GetMainRunnerController().DisableMoveRight  = _canSwipeRight;
	    	}
	    }
		
		protected override string GetEventName()
		{
			return "tutorial_pickup";
		}
	}
	
	/// <summary>
	/// Magic-bean skill lesson: after the trigger distance it locks lane changes, shrinks time
	/// toward 0 while showing an up-swipe hint and skill panel, and closes once the runner's
	/// MRSkillMagicBean reports its skill working. Touch or mouse contact while the skill is
	/// releasing restores normal time.
	/// </summary>
	protected class MRTutorialSkillHelper : MRTutorialDistanceEvent{
		private MRMultiTouchManager _multiTouchManager;
		private MRMouseTouchManager _mouseTouchmanager;
		private GameObject swipeLUp;
		private GameObject skillPanel;
		private MRParticleAnimator swipeLupParticle;
		private bool _alreadyEnded = false;
		
		private ParticleSystem[] compelteParticle;
		private GameObject complete;
		private GameObject completeLabel;
		
		private MRSkillMagicBean _skill;
		
		public MRTutorialSkillHelper(MRTutorial controller, float triggerDistance):
			base(controller, triggerDistance){
			swipeLUp = _tutorialController.Scene.SceneGUI.TutorialSwipeLup;
			skillPanel = _tutorialController.Scene.SceneGUI.tutorialSkill;
			_multiTouchManager = new MRMultiTouchManager();
			// Both handlers listen to the same manager's touchEnded: Swiped checks direction and
			// skill state, SwipeDown restores time while the skill releases.
			_multiTouchManager.touchEnded -= Swiped;
			_multiTouchManager.touchEnded += Swiped;
			_multiTouchManager.touchEnded -= SwipeDown;
			_multiTouchManager.touchEnded += SwipeDown;
			
			// Mouse input has a separate manager: touchEnded drives the direction check and
			// touchMoved the time reset.
			_mouseTouchmanager = new MRMouseTouchManager();
			_mouseTouchmanager.touchEnded-=SwipedMouse;
			_mouseTouchmanager.touchEnded+=SwipedMouse;
			_mouseTouchmanager.touchMoved-=SwipeMouseDown;
			_mouseTouchmanager.touchMoved+=SwipeMouseDown;
	        swipeLupParticle = swipeLUp.GetComponentInChildren<MRParticleAnimator>();
	        
	        // Adds an animator when the hint has none, so the Play and Stop calls always have a
	        // target.
	        if(swipeLupParticle == null)
	        	swipeLupParticle = swipeLUp.AddComponent<MRParticleAnimator>();
	        
	        MRHelper.MRHideController(swipeLUp);
	        MRHelper.MRHideController(skillPanel);
		    
		    UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			compelteParticle = uiCommonInGame.CompleteParticle;
			complete = uiCommonInGame.Complete;
		}
		
		/// <summary>
		/// Fetches the skill component at trigger time; the handlers read _skill only after the
		/// step has started, which happens after this runs.
		/// </summary>
		public override void Trigger(){
			_skill = MRScene.Instance.GetMainRunnerController().gameObject.GetComponent<MRSkillMagicBean>();
			MRScene.Instance.GetMainRunnerController().DisableMoveLeft  = true;
			MRScene.Instance.GetMainRunnerController().DisableMoveRight = true;
		}
		
		protected override void DoUpdate ()
		{
			base.DoUpdate();
				
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
			// Multiplies by 0.95 each frame but not below 0.1, and once at 0.1 the next frame sets
			// 0. From 1.0, 45 frames reach the floor (0.95^45 is about 0.099), then time stops.
			if(Time.timeScale <= 0.1f)
				Time.timeScale = 0;
			else
				Time.timeScale = Mathf.Clamp(Time.timeScale * 0.95f, 0.1f, 1.0f);

		    	// Hint, panel and particle playback are issued again every frame while the step is
		    	// active.
		    	MRHelper.MRShowController(swipeLUp);
		    	MRHelper.MRShowController(skillPanel);
            	swipeLupParticle.Play();
				_mouseTouchmanager.CheckInput();
				_multiTouchManager.CheckInput();
			}

			// Completion is checked every frame, independent of input, so the step closes however
			// the skill was activated.
			if(_skill != null && true == AlreadyStarted && _alreadyEnded == false && _skill.skillType == MRSkillType.MagicBean && _skill.IsSkillWork)
			{
				Close();
			}			
		}
		
		/// <summary>
		/// Right or up swipes close only when the skill is already working; this handler checks
		/// only the started flag.
		/// </summary>
		private void Swiped(object sender, MRMultiTouchEventArg arg)
	    {
	        if (true == AlreadyStarted)
	        {
	            Swipe s = new Swipe();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;
	            s.startTime = arg.touchInfo.startTime;

	            var dir = MRTutorialMoveEvent.AnalyzeSwipe(s);
	            
				if(dir == SwipeDir.Right&&_skill.skillType == MRSkillType.MagicBean && _skill.IsSkillWork)
				Close();
				if(dir == SwipeDir.Up&&_skill.skillType == MRSkillType.MagicBean && _skill.IsSkillWork)
				Close();

	        }
	    }
		private void SwipedMouse(object sender, MRMouseTouchEventArg arg)
		{
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
	            SwipeMouse s = new SwipeMouse();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;
	            s.startTime = arg.touchInfo.startTime;

	            var dir = AnalyzeSwipe(s);
	            switch (dir)
	            {
					case SwipeMouseDir.Up:if(_skill.skillType == MRSkillType.MagicBean && _skill.IsSkillWork)
					 Close();
					 break;
					case SwipeMouseDir.Right:if(_skill.skillType == MRSkillType.MagicBean && _skill.IsSkillWork)
					 Close();
					 break;
				}
			}
		}
		/// <summary>
		/// While active and the magic-bean skill is releasing, a mouse drag restores normal time,
		/// undoing the freeze from DoUpdate.
		/// </summary>
		private void SwipeMouseDown(object sender, MRMouseTouchEventArg arg)
		{
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
				if(_skill.skillType == MRSkillType.MagicBean && _skill.IsReleasing == true)
					Time.timeScale = 1.0f;
			}
		}
		/// <summary>
		/// Same time restore as the mouse drag, driven by touch ends.
		/// </summary>
		private void SwipeDown(object sender, MRMultiTouchEventArg arg)
		{
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
				if(_skill.skillType == MRSkillType.MagicBean && _skill.IsReleasing == true)
					Time.timeScale = 1.0f;
			}
		}
		/// <summary>
		/// Same dominant-direction rule as MRTutorialMoveEvent.AnalyzeSwipe, returning
		/// SwipeMouseDir for mouse swipes.
		/// </summary>
		private SwipeMouseDir AnalyzeSwipe(SwipeMouse swipe)
	    {
	        Vector3 swipeDir = swipe.end - swipe.start;

	        SwipeMouseDir dir = SwipeMouseDir.None;
	        float maxParallel = 0;

	        float parallel = Vector3.Dot(swipeDir, Vector3.up);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Up;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.down);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Down;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.left);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Left;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.right);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Right;
	        }

	        return dir;
	    }
	    
	    /// <summary>
	    /// Releases every lane, barge and charge lock, shows the completion UI with a 2-second
	    /// tween, hides the hint and panel, and restores time scale.
	    /// </summary>
	    public void Close(){
		    MRScene.Instance.GetMainRunnerController().DisableMoveLeft  = false;
			MRScene.Instance.GetMainRunnerController().DisableMoveRight = false;
			MRScene.Instance.GetMainRunnerController().DisableBargeFront = false;
			MRScene.Instance.GetMainRunnerController().DisableBargeLeft = false;
			MRScene.Instance.GetMainRunnerController().DisableBargeRight = false;
			MRScene.Instance.GetMainRunnerController().DisableCharegeAttack = false;
			MRScene.Instance.GetMainRunnerController().DisableBargeBack = false;
			MRHelper.MRShowController(complete);
			UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			completeLabel = uiCommonInGame.CompleteLabel;
			UITweener mytweener = completeLabel.GetComponent<UITweener>();
			mytweener.ResetToBeginning();
			mytweener.duration = 2f;
			mytweener.Play(true);
			foreach(ParticleSystem particleChild in compelteParticle){
					 particleChild.Play();
			 }
	    	MRHelper.MRHideController(swipeLUp);
	    	MRHelper.MRHideController(skillPanel);

	    	swipeLupParticle.Stop();
	    	
	    	Time.timeScale = 1.0f;
			_alreadyEnded = true;
	    }
		
		protected override string GetEventName()
		{
			return "tutorial_skill"+_triggerDistance;
		}
	}
	
	/// <summary>
	/// Down-swipe lesson: at the trigger distance it locks everything except back barge, slows time
	/// by 10% per frame and shows the hint; a touch or mouse swipe down or the Down arrow completes
	/// it, and Close sets every lock to the configured value.
	/// </summary>
	protected class MRTutorialDashHelper: MRTutorialDistanceEvent{
		private MRMultiTouchManager _multiTouchManager;
		private MRMouseTouchManager _mouseTouchmanager;
		
		private GameObject swipeUp;
		private GameObject dashPanel;
		private MRParticleAnimator swipeLupParticle;
		
		private UILabel labelDash;
		private UILabel labelSwipe;
		
		private bool _alreadyEnded = false;
		private bool disableControl = true;
		
		private ParticleSystem[] compelteParticle;
		private GameObject complete;
		private GameObject completeLabel;
		
		
		/// <summary>
		/// _disableControl is the value Close writes to every lock; the cutscene passes false,
		/// releasing all controls on completion.
		/// </summary>
		public MRTutorialDashHelper(MRTutorial controller, float triggerDistance, bool isSwipe=true,bool _disableControl = true):
			base(controller, triggerDistance){
			swipeUp = _tutorialController.Scene.SceneGUI.TutorialSwipeUp;
			disableControl = _disableControl;
			MRHelper.MRHideController(swipeUp);
			
			_multiTouchManager = new MRMultiTouchManager();
	        _multiTouchManager.swiped -= Swiped;
	        _multiTouchManager.swiped += Swiped;
			
			_mouseTouchmanager = new MRMouseTouchManager();
			_mouseTouchmanager.swiped-=SwipedMouse;
			_mouseTouchmanager.swiped+=SwipedMouse;
	        swipeLupParticle = swipeUp.GetComponent<MRParticleAnimator>();
	        
	        if(swipeLupParticle == null)
	        	swipeLupParticle = swipeUp.AddComponent<MRParticleAnimator>();
	        
        UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
		MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
		compelteParticle = uiCommonInGame.CompleteParticle;
		complete = uiCommonInGame.Complete;
		}
		
		/// <summary>
		/// Locks lanes, front, left and right barge and charge attack, and explicitly releases back
		/// barge.
		/// </summary>
		public override void Trigger(){
			MRScene.Instance.GetMainRunnerController().DisableMoveLeft  = true;
			MRScene.Instance.GetMainRunnerController().DisableMoveRight = true;
			MRScene.Instance.GetMainRunnerController().DisableBargeFront = true;
			MRScene.Instance.GetMainRunnerController().DisableBargeRight = true;
			MRScene.Instance.GetMainRunnerController().DisableBargeLeft = true;
			MRScene.Instance.GetMainRunnerController().DisableCharegeAttack = true;
			MRScene.Instance.GetMainRunnerController().DisableBargeBack = false;
		}
		
		protected override void DoUpdate ()
		{
			// Close clears _alreadyStarted, so without this guard the next frame would find the
			// move length still past the threshold and trigger the step again.
			if(!_alreadyEnded)
				base.DoUpdate();
				
			if(true == AlreadyStarted && _alreadyEnded == false)
			{		
				// 0.9 per frame: after 10 frames time runs at about 0.35 of normal, with no lower
				// bound until Close.
				Time.timeScale *= 0.9f;
		    	MRHelper.MRShowController(swipeUp);
            	swipeLupParticle.Play();
				_mouseTouchmanager.CheckInput();
				_multiTouchManager.CheckInput();
				if(Input.GetKeyDown(KeyCode.DownArrow))
				Close();
			}
		}
		
		private void Swiped(object sender, MRMultiTouchEventArg arg)
	    {
	        if (true == AlreadyStarted)
	        {
	            Swipe s = new Swipe();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;
	            s.startTime = arg.touchInfo.startTime;

	            var dir = MRTutorialMoveEvent.AnalyzeSwipe(s);
	            			
				if(dir == SwipeDir.Down)
				Close();

	        }
	    }
		private void SwipedMouse(object sender, MRMouseTouchEventArg arg)
		{
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
	            SwipeMouse s = new SwipeMouse();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;
	            s.startTime = arg.touchInfo.startTime;

	            var dir = AnalyzeSwipe(s);
	            switch (dir)
	            {
					case SwipeMouseDir.Down:
						Close();
						break;

				}
			}
		}

		private SwipeMouseDir AnalyzeSwipe(SwipeMouse swipe)
	    {
	        Vector3 swipeDir = swipe.end - swipe.start;

	        SwipeMouseDir dir = SwipeMouseDir.None;
	        float maxParallel = 0;

	        float parallel = Vector3.Dot(swipeDir, Vector3.up);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Up;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.down);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Down;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.left);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Left;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.right);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Right;
	        }

	        return dir;
	    }
	    
	    public void Close(){
			MRHelper.MRShowController(complete);
			UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			completeLabel = uiCommonInGame.CompleteLabel;
			UITweener mytweener = completeLabel.GetComponent<UITweener>();
			mytweener.ResetToBeginning();
			mytweener.duration = 2f;
			mytweener.Play(true);
			foreach(ParticleSystem particleChild in compelteParticle){
					 particleChild.Play();
			 }
	    	MRHelper.MRHideController(swipeUp);
	    	swipeLupParticle.Stop();
	    	
	    	Time.timeScale = 1.0f;
	    	_alreadyStarted = false;
			_alreadyEnded = true;
			MRScene.Instance.GetMainRunnerController().DisableMoveLeft  = disableControl;
			MRScene.Instance.GetMainRunnerController().DisableMoveRight = disableControl;
			MRScene.Instance.GetMainRunnerController().DisableBargeFront = disableControl;
			// Back barge gets its value 0.1 seconds later through a timer on the scene, while the
			// other flags change at once.
			MRTimerEvent.SetTimer(MRScene.Instance,0.1f,()=>{
				MRScene.Instance.GetMainRunnerController().DisableBargeBack = disableControl;
			});
			MRScene.Instance.GetMainRunnerController().DisableBargeRight = disableControl;
			MRScene.Instance.GetMainRunnerController().DisableBargeLeft = disableControl;
			MRScene.Instance.GetMainRunnerController().DisableCharegeAttack = disableControl;
	    }
		
		protected override string GetEventName()
		{
			return "tutorial_dash_";
		}
		protected override Dictionary<string, string> GetEventParameters()
		{
			Dictionary<string,string> parameters =  base.GetEventParameters();
			parameters["type"] = "dash";
			return parameters;
		}
	}
	
	/// <summary>
	/// Pause-screen message: once the trigger distance is passed, shows a panel immediately or
	/// after 3 seconds, plays its tweens forward and pauses the game; releasing the panel's
	/// buttonContinue button inside its collider reverses the tweens, hides the panel and resumes.
	/// </summary>
	protected class MRTutorialPanel:MRTutorialDistanceEvent{
		private GameObject _panel;
		private GameObject _closeButton;
		
		private bool _delayShow;
		
		private DeviceType _deviceType;
		private Camera _camera;
		public MRTutorialPanel(MRTutorial controller, GameObject panel, float triggerDistance, bool control = true, bool delay=false)
		: base(controller, triggerDistance)
		{
			_deviceType = SystemInfo.deviceType;
			// The camera used to convert pointer positions is taken from the panel or its parents.
			_camera = panel.GetComponentInParent<Camera>();
			
			_panel= panel;
			_delayShow = delay;
			// Only the child named buttonContinue gets the press handler, registered through
			// UIEventListener.
			_closeButton = MRHelper.FindInChildren(_panel,"buttonContinue",true);
			UIEventListener.Get(_closeButton).onPress = ButtonHandler;
			MRHelper.MRHideController(_panel);
			
			// control false releases lane, front, left and right barge and charge locks at
			// construction, during MRReset, not when the panel shows; back barge is left alone.
			if(!control){
				MRScene.Instance.GetMainRunnerController().DisableMoveLeft  = false;
				MRScene.Instance.GetMainRunnerController().DisableMoveRight = false;
				MRScene.Instance.GetMainRunnerController().DisableBargeFront = false;
				MRScene.Instance.GetMainRunnerController().DisableBargeRight = false;
				MRScene.Instance.GetMainRunnerController().DisableBargeLeft = false;
				MRScene.Instance.GetMainRunnerController().DisableCharegeAttack = false;
			}
			
		}
		
		public override void Trigger()
		{
			// With a delay, Open runs from a 3-second timer on the scene instance.
			if(_delayShow){
				MRTimerEvent.SetTimer(MRScene.Instance,3.0f,()=>{
					Open();
				});
			}else{
				Open();				
			}
		}
		
		public void ButtonHandler(GameObject button,bool pressed)
		{
			// Acts on release only. The pointer is converted to world space and its z replaced by
			// the collider's centre z, so Contains effectively tests x and y; a release that slid
			// off the button does not close the panel.
			if(!pressed)
			{
				Vector3 _worldpoint = Vector3.zero;
				// Handheld devices use the first touch, desktops use the mouse, and other device
				// types keep Vector3.zero.
				if(_deviceType == DeviceType.Handheld){
					_worldpoint = _camera.ScreenToWorldPoint(Input.touches[0].position);
				}else if(_deviceType == DeviceType.Desktop){
					_worldpoint = _camera.ScreenToWorldPoint(Input.mousePosition);
				}
				_worldpoint = new Vector3(_worldpoint.x,_worldpoint.y,button.GetComponent<Collider>().bounds.center.z);
				
				if(button.GetComponent<Collider>().bounds.Contains(_worldpoint)){
					if(button == _closeButton)
					{
						Close();
					}
				}
				// The UI sound plays on every release, inside or outside the button.
				MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, MRScene.Instance.MainCamera.gameObject);
			}
		}
		
		public void Open()
		{
			MRHelper.MRShowController(_panel);
			
			UITweener[] tweeners = _panel.GetComponentsInChildren<UITweener>();
			if(tweeners != null){
				foreach(UITweener tweener in tweeners){
					tweener.PlayForward();
				}
			}
			// Pauses the scene; Close is the matching ContinueGame call.
			_tutorialController.Scene.PauseGame();
		   
            UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
            MRUICommonInGame uiCommongInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
            uiCommongInGame.Complete.SetActive(false);
			
            // For the moving-cake panel only, onScreenDisplay is hidden while the panel shows and
            // shown again in Close.
            if(_panel == MRScene.Instance.SceneGUI.tutorialMovingCake){
				GameObject onScreenDisplay = MRHelper.FindInChildren(_Uimanager.gameObject,"onScreenDisplay",false);
				if(onScreenDisplay != null){
					onScreenDisplay.SetActive(false);
				}
			} 
		}
		
		public void Close()
		{
			UITweener[] tweeners = _panel.GetComponentsInChildren<UITweener>();
			if(tweeners != null && tweeners.Length > 0){
				float maxDuration = 0f;
				foreach(UITweener tweener in tweeners){
					tweener.PlayReverse();
					maxDuration = Mathf.Max(maxDuration, tweener.duration);
				}
				// The panel hides after the longest tween, e.g. tweens of 0.3 and 0.5 seconds hide
				// it after 0.5; the timer is set on the first tweener.
				MRTimerEvent.SetTimer(tweeners[0],maxDuration,()=>{
					MRHelper.MRHideController(_panel);
				});
			}else{
				MRHelper.MRHideController(_panel);
			}
			// The game resumes immediately, while the reverse tweens are still playing.
			_tutorialController.Scene.ContinueGame();
			if(_panel == MRScene.Instance.SceneGUI.tutorialMovingCake){
				GameObject onScreenDisplay = MRHelper.FindInChildren(MRScene.Instance.SceneGUI.uiManager.gameObject,"onScreenDisplay",true);
				if(onScreenDisplay != null){
					onScreenDisplay.SetActive(true);
				}
			} 
		}
		
		protected override string GetEventName()
		{
			return "tutorial_panel_"+_panel.name;
		}
		
		protected override Dictionary<string, string> GetEventParameters()
		{
			Dictionary<string,string> parameters =  base.GetEventParameters();
			parameters["message"] = _panel.name;
			return parameters;
		}
	}
	
	/// <summary>
	/// Jump lesson: at the trigger distance locks lane changes, releases front barge and plays the
	/// up-swipe FX; after 0.33 seconds of game time it shrinks time by 15% per frame until an up
	/// swipe or the Up arrow.
	/// </summary>
	protected class MRTutorialJumpEvent : MRTutorialDistanceEvent{
		float slowDownTime = 0.33f;
		
		private MRTrackDirection _direction;
		private MRMultiTouchManager _multiTouchManager;
		private bool _alreadyEnded = false;
		
		private ParticleSystem[] _goSwipe;
		private ParticleSystem[] _tutorialSwipe;
		
		private float _slowDownTimeLeft;
		private bool _needSlowDown = false;
		
		private MRParticleAnimator goswipeUp;
		
		private ParticleSystem[] compelteParticle;
		private GameObject complete;
		private GameObject completeLabel;
		
		/// <summary>
		/// Static and not reset by MRReset, so it counts triggers of every jump step since the
		/// program started; Close uses it to decide whether back barge is released.
		/// </summary>
		private static int triggerNum = 0;

			
		public MRTutorialJumpEvent(MRTutorial controller, float triggerDistance):
			base(controller, triggerDistance){				
			//initial swipe
			_multiTouchManager = new MRMultiTouchManager();
	        _multiTouchManager.swiped -= Swiped;
	        _multiTouchManager.swiped += Swiped;	    
	        
	        goswipeUp = _tutorialController.Scene.GetMainRunnerController().RunnerFX.goSwipeUp.GetComponent<MRParticleAnimator>();
	        UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			compelteParticle = uiCommonInGame.CompleteParticle;
			complete = uiCommonInGame.Complete;
		}
		
		public override void Trigger(){
			triggerNum++;
			MRScene.Instance.GetMainRunnerController().DisableMoveLeft  = true;
			MRScene.Instance.GetMainRunnerController().DisableMoveRight = true;
			MRScene.Instance.GetMainRunnerController().DisableBargeFront = false;
			goswipeUp.Play();
			_slowDownTimeLeft = slowDownTime;
		}
		
		protected override void DoUpdate()
		{
			base.DoUpdate();
			
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
				_multiTouchManager.CheckInput();
				
				if(Input.GetKeyDown(KeyCode.UpArrow))
		        {
		            Close(); 
		        }
				if(_slowDownTimeLeft > 0)
				{
					_slowDownTimeLeft -= Time.deltaTime;
					
					if(_slowDownTimeLeft < 0.0f)
					{
						_needSlowDown = true;
					}
				}
				
				if(_needSlowDown)
				{
					// 0.85 per frame: after 10 frames time runs at about 0.2 of normal.
					Time.timeScale *= 0.85f;
				}				
			}
		}
		
		/// <summary>
		/// Identical dominant-direction rule to MRTutorialMoveEvent.AnalyzeSwipe; Swiped in this
		/// class calls this copy.
		/// </summary>
		public static SwipeDir AnalyzeSwipe(Swipe swipe)
	    {
	        Vector3 swipeDir = swipe.end - swipe.start;

	        SwipeDir dir = SwipeDir.None;
	        float maxParallel = 0;

	        float parallel = Vector3.Dot(swipeDir, Vector3.up);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Up;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.down);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Down;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.left);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Left;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.right);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Right;
	        }

	        return dir;
	    }
	    
		private void Swiped(object sender, MRMultiTouchEventArg arg)
	    {
	        if (true == AlreadyStarted && _alreadyEnded == false)
	        {
	            Swipe s = new Swipe();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;
	            s.startTime = arg.touchInfo.startTime;

	            var dir = AnalyzeSwipe(s);
	            switch (dir)
	            {
	                case SwipeDir.Up:
	                    Close(); 
	                    break;	                
	            }
	        }
	    }
	    
	    public void Close(){
	    	goswipeUp.Stop();
	    	
	    	MRHelper.MRShowController(complete);
			UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			completeLabel = uiCommonInGame.CompleteLabel;
			UITweener mytweener = completeLabel.GetComponent<UITweener>();
			mytweener.ResetToBeginning();
			mytweener.duration = 2f;
			mytweener.Play(true);
			foreach(ParticleSystem particleChild in compelteParticle){
					 particleChild.Play();
			 }
	    	_needSlowDown = false;
	    	Time.timeScale = 1.0f;
	    	_alreadyEnded = true;
	    	_slowDownTimeLeft = 0;
			MRScene.Instance.GetMainRunnerController().DisableMoveLeft  = false;
			MRScene.Instance.GetMainRunnerController().DisableMoveRight = false;
			MRScene.Instance.GetMainRunnerController().DisableBargeFront = false;
	    	// Back barge is released only from the second trigger on: the first time, triggerNum
	    	// is 1 and the flag keeps its earlier value.
	    	if(triggerNum>1)
				MRScene.Instance.GetMainRunnerController().DisableBargeBack = false;
	    }
	    
	    protected override string GetEventName()
		{
			return "tutorial_jump_"+_triggerDistance;
		}
	}
	
	/// <summary>
	/// Front attack lesson: starts once an NPC can be attacked in the runner's own lane, releases
	/// front barge, slows time by 15% per frame, and completes on an up swipe (touch or mouse) or
	/// the Up arrow; Close then sets all locks to the disable value.
	/// </summary>
	protected class MRTutorialJumpAttackEvent : MRTutorialPickBargeEvent{
		/// <summary>
		/// Left at its default of 0, so slowdown begins on the first started frame: the &gt;= 0
		/// check subtracts deltaTime, the value goes negative and _needSlowDown turns on.
		/// </summary>
		float slowDownTime;
		
		private MRTrackDirection _direction;
		private MRMouseTouchManager _mouseTouchmanager;
		private MRMultiTouchManager _multiTouchManager;
		private bool _alreadyEnded = false;
		private bool _disable=true;
		
		private ParticleSystem[] _goSwipe;
		private ParticleSystem[] _tutorialSwipe;
		
		private float _slowDownTimeLeft;
		private bool _needSlowDown = false;
		private float _timescaleRate = 0.85f;
		private MRParticleAnimator goswipeUp;
		
		private ParticleSystem[] compelteParticle;
		private GameObject complete;
		private GameObject completeLabel;
		
		public MRTutorialJumpAttackEvent(MRTutorial controller, bool disable1=true):
			base(controller){
			_mouseTouchmanager = new MRMouseTouchManager();
			_mouseTouchmanager.swiped-=SwipedMouse;
			_mouseTouchmanager.swiped+=SwipedMouse;
			_multiTouchManager = new MRMultiTouchManager();
	        _multiTouchManager.swiped -= Swiped;
	        _multiTouchManager.swiped += Swiped;
	        _disable = disable1;		
	        goswipeUp = _tutorialController.Scene.GetMainRunnerController().RunnerFX.goSwipeUp.GetComponent<MRParticleAnimator>();
		    
		    UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			compelteParticle = uiCommonInGame.CompleteParticle;
			complete = uiCommonInGame.Complete;
		}
		
		public override void Trigger(){
			MRScene.Instance.GetMainRunnerController().DisableMoveLeft  = true;
			MRScene.Instance.GetMainRunnerController().DisableMoveRight = true;
			MRScene.Instance.GetMainRunnerController().DisableBargeFront = false;
			MRScene.Instance.GetMainRunnerController().DisableBargeRight = true;
			MRScene.Instance.GetMainRunnerController().DisableBargeLeft = true;
			goswipeUp.Play();
			_slowDownTimeLeft = slowDownTime;
		}
		
		protected override void DoUpdate()
		{
			// base.DoUpdate runs before _canPickupFront is refreshed below, so the start decision
			// uses the value computed on the previous frame.
			base.DoUpdate();
			
			MRRunnerController runner = _tutorialController.Scene.GetMainRunnerController();
			MRTrackLine currentTrack = runner.Runner.TrackLine;
			MRNPCControllerBase canPickupFront = runner.CanAttackFrontNPC(currentTrack, MRTrackDirection.TD_FRONT);
			
			_canPickupFront = canPickupFront != null;
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
				if(_slowDownTimeLeft >=  0)
				{
					_slowDownTimeLeft -= Time.deltaTime;
					
					if(_slowDownTimeLeft < 0.0f)
					{
						_needSlowDown = true;
					}
				}
				
				if(_needSlowDown)
				{
					Time.timeScale *= _timescaleRate;
				}				
				
				_mouseTouchmanager.CheckInput();
				_multiTouchManager.CheckInput();
				
				if(Input.GetKeyDown(KeyCode.UpArrow))
		        {
		            Close(); 
		        }
			}
		}
		
		/// <summary>
		/// Static copy of the dominant-direction rule for touch swipes; the call in Swiped picks it
		/// by its Swipe argument.
		/// </summary>
		public static SwipeDir AnalyzeSwipe(Swipe swipe)
	    {
	        Vector3 swipeDir = swipe.end - swipe.start;

	        SwipeDir dir = SwipeDir.None;
	        float maxParallel = 0;

	        float parallel = Vector3.Dot(swipeDir, Vector3.up);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Up;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.down);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Down;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.left);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Left;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.right);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Right;
	        }

	        return dir;
	    }
	    
		private void Swiped(object sender, MRMultiTouchEventArg arg)
	    {
	        if (true == AlreadyStarted && _alreadyEnded == false)
	        {
	            Swipe s = new Swipe();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;
	            s.startTime = arg.touchInfo.startTime;

	            var dir = AnalyzeSwipe(s);
	            switch (dir)
	            {
	                case SwipeDir.Up:
	                    Close(); 
	                    break;
	            }
	        }
	    }
		private void SwipedMouse(object sender, MRMouseTouchEventArg arg)
		{
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
	            SwipeMouse s = new SwipeMouse();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;
	            s.startTime = arg.touchInfo.startTime;

	            var dir = AnalyzeSwipe(s);
	            switch (dir)
	            {
					case SwipeMouseDir.Up:
						Close();
						break;
				}
			}
		}

		/// <summary>
		/// Overload for SwipeMouse; the call in SwipedMouse resolves here by argument type.
		/// </summary>
		private SwipeMouseDir AnalyzeSwipe(SwipeMouse swipe)
	    {
	        Vector3 swipeDir = swipe.end - swipe.start;

	        SwipeMouseDir dir = SwipeMouseDir.None;
	        float maxParallel = 0;

	        float parallel = Vector3.Dot(swipeDir, Vector3.up);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Up;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.down);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Down;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.left);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Left;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.right);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Right;
	        }

	        return dir;
	    }
	    
	    public void Close(){
	    	goswipeUp.Stop();

			MRHelper.MRShowController(complete);
			UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			completeLabel = uiCommonInGame.CompleteLabel;
			UITweener mytweener = completeLabel.GetComponent<UITweener>();
			mytweener.ResetToBeginning();
			mytweener.duration = 2f;
			mytweener.Play(true);
			foreach(ParticleSystem particleChild in compelteParticle){
					 particleChild.Play();
			 }
	    	_needSlowDown = false;
	    	Time.timeScale = 1.0f;
	    	_alreadyEnded = true;
	    	_slowDownTimeLeft = 0;
			// With disable true, as in the rank-1 fight, every lane, barge and charge lock is set
			// again; front barge follows 0.1 seconds later by timer.
			MRScene.Instance.GetMainRunnerController().DisableMoveLeft  = _disable;
			MRScene.Instance.GetMainRunnerController().DisableMoveRight = _disable;
			MRTimerEvent.SetTimer(MRScene.Instance,0.1f,()=>{
				MRScene.Instance.GetMainRunnerController().DisableBargeFront = _disable;
			});
			MRScene.Instance.GetMainRunnerController().DisableBargeRight = _disable;
			MRScene.Instance.GetMainRunnerController().DisableBargeLeft = _disable;
			MRScene.Instance.GetMainRunnerController().DisableCharegeAttack = _disable;
			MRScene.Instance.GetMainRunnerController().DisableBargeBack = _disable;
	    }
	    
	    protected override string GetEventName()
		{
			return "tutorial_jump_attack";
		}
		
		protected override Dictionary<string, string> GetEventParameters()
		{
			Dictionary<string,string> parameters =  base.GetEventParameters();
			parameters["disable"] = _disable.ToString();
			return parameters;
		}
	}
	/// <summary>
	/// Hold-then-swipe lesson: at the trigger distance locks lanes and front barge, releases left
	/// barge and charge attack and plays a hold hint. Holding Space, a touch or the mouse for one
	/// second of real time releases right barge, after which a left swipe or the Left arrow
	/// completes it; letting go resets the hold.
	/// </summary>
	protected class MRTutorialChargeAttackEvent : MRTutorialDistanceEvent{
		float slowDownTime = 1f;
		float _holdTime = 1f;
		float _timeScaleRate = 0.55f;
		
		private MRMultiTouchManager _multiTouchManager;
		private MRMouseTouchManager _mouseTouchmanager;
		private GameObject _runner;
		private bool _alreadyEnded = false;
		
		private float _slowDownTimeLeft;
		private bool _needSlowDown = false;
		private float _holdTimeLeft;
		private float _lastTime;
		
		private MRParticleAnimator goswipeL;
		private MRParticleAnimator goswipeR;
		private MRParticleAnimator goHoldOn;
		
		private ParticleSystem[] compelteParticle;
		private GameObject complete;
		private GameObject completeLabel;
		
			
		public MRTutorialChargeAttackEvent(MRTutorial controller, float triggerDistance):
			base(controller, triggerDistance){				
			//initial swipe
			_multiTouchManager = new MRMultiTouchManager();
	        _multiTouchManager.swiped -= Swiped;
	        _multiTouchManager.swiped += Swiped;
	        _mouseTouchmanager = new MRMouseTouchManager();
	        _mouseTouchmanager.swiped -= SwipedMouse;
	        _mouseTouchmanager.swiped += SwipedMouse;
	        _mouseTouchmanager.touchMoved -= MouseDown;
	        _mouseTouchmanager.touchMoved += MouseDown;
	        // Cast to GameObject; DoUpdate and MouseDown read its world z.
	        _runner = (GameObject)MRScene.Instance.mainRunner;
	        goswipeL = _tutorialController.Scene.GetMainRunnerController().RunnerFX.goSwipeL.GetComponent<MRParticleAnimator>();
	        // The hold hint is found by name under the main camera and given an added animator;
	        // goHoldOn stays null when no such object exists.
	        GameObject holdon = MRHelper.FindInChildren(_tutorialController.Scene.MainCamera.gameObject,"GO_Hold_Off(Clone)",true);
	        if(goHoldOn == null&&holdon!=null)
	        	goHoldOn = holdon.AddComponent<MRParticleAnimator>();
		    UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			compelteParticle = uiCommonInGame.CompleteParticle;
			complete = uiCommonInGame.Complete;
		}
		
		public override void Trigger(){
			MRScene.Instance.GetMainRunnerController().DisableMoveLeft  = true;
			MRScene.Instance.GetMainRunnerController().DisableMoveRight = true;
			MRScene.Instance.GetMainRunnerController().DisableBargeFront = true;
			MRScene.Instance.GetMainRunnerController().DisableBargeLeft = false;
			MRScene.Instance.GetMainRunnerController().DisableCharegeAttack = false;
			goHoldOn.Play();
			_slowDownTimeLeft = slowDownTime;
			_holdTimeLeft = _holdTime;
		}
		
		protected override void DoUpdate()
		{
			base.DoUpdate();
			
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
				// After the 1-second delay, time shrinks 45% per frame only while the runner's
				// world z is more than 8 past the trigger distance, e.g. beyond 58 for a distance
				// of 50.
				if(_needSlowDown && _runner.transform.position.z>_triggerDistance+8)
				{
					Time.timeScale *= _timeScaleRate;
				}
				
				// While held, hold time drops by real elapsed time, which timeScale does not
				// affect, so a slowed game does not lengthen the hold. Example: from 1, after 60
				// frames 1/60 s apart the value is about 0 and the next frame makes it negative.
				if(Input.GetKey(KeyCode.Space)||Input.touchCount>0)
				{	          
					// _lastTime is 0 only before the first DoUpdate finishes, which skips a
					// subtraction spanning the whole time since startup.
					if(_lastTime!=0)
					_holdTimeLeft = _holdTimeLeft - (Time.realtimeSinceStartup-_lastTime);
					// Near the trigger point, holding keeps time in a band: below 0.3 it jumps to
					// 0.3, between 0.3 and 0.5 it grows 10% (0.4 becomes 0.44), and at 0.5 or more
					// it is set to 0.5.
					if(_runner.transform.position.z < _triggerDistance+8)
					{
						if(Time.timeScale<0.3)
						{
							Time.timeScale = 0.3f;
						}
						else if(Time.timeScale < 0.5)
						{
							Time.timeScale *= 1.1f;
						}
						else 
						{
							Time.timeScale = 0.5f;
						}
					}
				}
				else if (Input.GetMouseButton(0) == false && Input.GetKey(KeyCode.Space) == false && Input.touchCount == 0)
				{
					// Letting go restores the full second, replays the hold hint, locks right
					// barge again and shrinks time by 30% per frame.
					_holdTimeLeft = _holdTime;
						goswipeL.Stop();
						if(goHoldOn.IsPlaying==false)
						goHoldOn.Play();
						MRScene.Instance.GetMainRunnerController().DisableBargeRight = true;
						Time.timeScale *= 0.7f;
				}
				
				// A completed hold releases right barge and swaps the hold hint for the left-swipe
				// hint; only then do the Left arrow and left swipes close the step.
				if(_holdTimeLeft < 0)
				{
					MRScene.Instance.GetMainRunnerController().DisableBargeRight = false;
					goHoldOn.Stop();
					if(goswipeL.IsPlaying==false)
						goswipeL.Play();
					if(Input.GetKeyDown(KeyCode.LeftArrow))
			        {
			            Close(); 
			        }
				}
				
				if(_slowDownTimeLeft > 0)
				{
					_slowDownTimeLeft -= Time.deltaTime;
					
					if(_slowDownTimeLeft < 0.0f)
					{
						_needSlowDown = true;
					}
				}				
			}
			
			// The input managers are polled even before the step starts, while the handlers ignore
			// events until it has started.
			if(_alreadyEnded == false)
			{
				_mouseTouchmanager.CheckInput();
				_multiTouchManager.CheckInput();
			}
			// Recorded at the end of every DoUpdate so the next frame's hold decrement covers one
			// frame of real time.
			_lastTime = Time.realtimeSinceStartup;
		}
		
		private void Swiped(object sender, MRMultiTouchEventArg arg)
	    {
	        if (true == AlreadyStarted && _alreadyEnded == false)
	        {
	            Swipe s = new Swipe();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;


	            s.startTime = arg.touchInfo.startTime;

	            var dir = AnalyzeSwipe(s);
	            switch (dir)
	            {
	                case SwipeDir.Left:
		                if(_holdTimeLeft < 0)
		                Close(); 
	                    break;
	            }
	        }
	    }
	    private void SwipedMouse(object sender, MRMouseTouchEventArg arg)
		{
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
	            SwipeMouse s = new SwipeMouse();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;
	            s.startTime = arg.touchInfo.startTime;

	            var dir = AnalyzeSwipe(s);
	            switch (dir)
	            {
					case SwipeMouseDir.Left:
						if(_holdTimeLeft < 0)
						Close();
						break;
				}
			}
		}
		/// <summary>
		/// Mouse drags apply the same hold decrement and time band as holding Space or a touch in
		/// DoUpdate.
		/// </summary>
		private void MouseDown(object sender, MRMouseTouchEventArg arg)
		{
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
	            
				if(_lastTime!=0)
				_holdTimeLeft = _holdTimeLeft - (Time.realtimeSinceStartup-_lastTime);
				if(_runner.transform.position.z < _triggerDistance+8)
				{
					if(Time.timeScale<0.3)
					{
						Time.timeScale = 0.3f;
					}
					else if(Time.timeScale < 0.5)
					{
						Time.timeScale *= 1.1f;
					}
					else 
					{
						Time.timeScale = 0.5f;
					}
				}
				
			}
		}

		/// <summary>
		/// Touch-swipe copy of the dominant-direction rule; the SwipeMouse overload follows.
		/// </summary>
		public static SwipeDir AnalyzeSwipe(Swipe swipe)
	    {
	        Vector3 swipeDir = swipe.end - swipe.start;

	        SwipeDir dir = SwipeDir.None;
	        float maxParallel = 0;

	        float parallel = Vector3.Dot(swipeDir, Vector3.up);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Up;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.down);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Down;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.left);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Left;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.right);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Right;
	        }

	        return dir;
	    }
		private SwipeMouseDir AnalyzeSwipe(SwipeMouse swipe)
	    {
	        Vector3 swipeDir = swipe.end - swipe.start;

	        SwipeMouseDir dir = SwipeMouseDir.None;
	        float maxParallel = 0;

	        float parallel = Vector3.Dot(swipeDir, Vector3.up);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Up;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.down);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Down;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.left);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Left;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.right);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Right;
	        }

	        return dir;
	    }
	    
	    /// <summary>
	    /// Stops the timers and both hints, shows the completion label without changing its tween
	    /// duration, and 0.1 seconds later locks lanes, front barge and charge attack.
	    /// </summary>
	    public void Close(){
	    	_needSlowDown = false;
	    	Time.timeScale = 1.0f;
	    	_alreadyEnded = true;
	    	_slowDownTimeLeft = 0;
	    	_holdTimeLeft=0;
	    	goHoldOn.Stop();
	    	goswipeL.Stop();
	    	MRHelper.MRShowController(complete);
			UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			completeLabel = uiCommonInGame.CompleteLabel;
			UITweener mytweener = completeLabel.GetComponent<UITweener>();
			mytweener.ResetToBeginning();
			mytweener.Play(true);
		
			foreach(ParticleSystem particleChild in compelteParticle){
					 particleChild.Play();
			 }
			MRTimerEvent.SetTimer(MRScene.Instance,0.1f,()=>{
				MRScene.Instance.GetMainRunnerController().DisableMoveLeft  = true;
				MRScene.Instance.GetMainRunnerController().DisableMoveRight = true;
				MRScene.Instance.GetMainRunnerController().DisableBargeFront = true;
				MRScene.Instance.GetMainRunnerController().DisableCharegeAttack = true;
				} );
	    }
	    
	    protected override string GetEventName()
		{
			return "tutorial_charge_attack_"+_triggerDistance;
		}
	}
	/// <summary>
	/// Side attack lesson: at the trigger distance locks lanes and front barge and releases one
	/// side barge; with no input held it replays the swipe hint and shrinks time, holding near the
	/// trigger point keeps time between 0.3 and 0.5, and a swipe or arrow on the configured side
	/// completes it.
	/// </summary>
	protected class MRTutorialAttackEvent : MRTutorialDistanceEvent{
		float slowDownTime = 1.0f;
		float _timeScaleRate = 0.55f;

		private MRMultiTouchManager _multiTouchManager;
		private MRMouseTouchManager _mouseTouchmanager;
		private GameObject _runner;
		private bool _alreadyEnded = false;
		
		private float _slowDownTimeLeft;
		private bool _needSlowDown = false;
		
		private MRParticleAnimator goswipeL, goswipeR;
		private bool _isLeft = true;
		
		
		
		private ParticleSystem[] compelteParticle;
		private GameObject complete;
		private GameObject completeLabel;
		
			
		public MRTutorialAttackEvent(MRTutorial controller, float triggerDistance, bool isLeft=true):
			base(controller, triggerDistance){		
				_isLeft = isLeft;
				_multiTouchManager = new MRMultiTouchManager();
		        _multiTouchManager.swiped -= Swiped;
		        _multiTouchManager.swiped += Swiped;
		        _mouseTouchmanager = new MRMouseTouchManager();
	        	_mouseTouchmanager.swiped -= SwipedMouse;
	        	_mouseTouchmanager.swiped += SwipedMouse;
	        	_mouseTouchmanager.touchMoved -= MouseDown;
	       	 	_mouseTouchmanager.touchMoved += MouseDown;
		        _runner = (GameObject)MRScene.Instance.mainRunner;
		    
	        goswipeL = _tutorialController.Scene.GetMainRunnerController().RunnerFX.goSwipeL.GetComponent<MRParticleAnimator>();
	        goswipeR = _tutorialController.Scene.GetMainRunnerController().RunnerFX.goSwipeR.GetComponent<MRParticleAnimator>();
	        
		    UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			compelteParticle = uiCommonInGame.CompleteParticle;
			complete = uiCommonInGame.Complete;
		}
		
		public override void Trigger(){
			MRScene.Instance.GetMainRunnerController().DisableMoveLeft  = true;
			MRScene.Instance.GetMainRunnerController().DisableMoveRight = true;
			MRScene.Instance.GetMainRunnerController().DisableBargeFront = true;
			// isLeft true clears DisableBargeRight and plays the left FX; false clears
			// DisableBargeLeft and plays the right FX.
			if(!_isLeft)
			{
				MRScene.Instance.GetMainRunnerController().DisableBargeLeft = false;
			}
			else 
			{
				MRScene.Instance.GetMainRunnerController().DisableBargeRight = false;
			}
			if(_isLeft) {
				goswipeL.Play();
			}
			else
			{			
				goswipeR.Play();		
			} 
			_slowDownTimeLeft = slowDownTime;
		}
		
		protected override void DoUpdate()
		{
			base.DoUpdate();
			
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
				// With the rank-1 fight's distance of 80, this extra slowdown applies only once
				// the runner's world z exceeds 88.
				if(_needSlowDown && _runner.transform.position.z > _triggerDistance + 8)
				{
					Time.timeScale *= _timeScaleRate;
				}
				
				// No mouse button, Space or touch: the swipe hint keeps playing and time shrinks
				// 30% per frame, so after 5 such frames it is about 0.17 of what it was.
				if(Input.GetMouseButton(0) == false && Input.GetKey(KeyCode.Space) == false && Input.touchCount == 0)
				{
					if(_isLeft)
					{
						if(goswipeL.IsPlaying==false)
						goswipeL.Play();
					}
					else
					{					  
						if(goswipeR.IsPlaying==false)
						goswipeR.Play();						  
					}
						
   	    			Time.timeScale *= 0.7f;
				}
				
				// The Left arrow completes only a left step and the Right arrow only a right step.
				if(Input.GetKeyDown(KeyCode.LeftArrow) && _isLeft)
		        {
		            Close(); 
		        }
		        if(Input.GetKeyDown(KeyCode.RightArrow) && !_isLeft)
		        {
		            Close(); 
		        }
				
				if(_slowDownTimeLeft > 0)
				{
					_slowDownTimeLeft -= Time.deltaTime;
					
					if(_slowDownTimeLeft < 0.0f)
					{
						_needSlowDown = true;
					}
				}
			}
			
			// Polled until the step ends, including before it starts; the handlers ignore events
			// until then.
			if(_alreadyEnded == false)
			{
				_mouseTouchmanager.CheckInput();
				_multiTouchManager.CheckInput();
			}
		}
		
		private void Swiped(object sender, MRMultiTouchEventArg arg)
	    {
	        if (true == AlreadyStarted && _alreadyEnded == false)
	        {
	            Swipe s = new Swipe();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;
	            s.startTime = arg.touchInfo.startTime;

	            var dir = AnalyzeSwipe(s);
	            switch (dir)
	            {
	                case SwipeDir.Left:
		               if(_isLeft == true)
		               Close(); 
	                    break;
	                case SwipeDir.Right:
		               if(_isLeft == false)
		               Close(); 
	                    break;
	            }
	        }
	    }
	    private void SwipedMouse(object sender, MRMouseTouchEventArg arg)
		{
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
	            SwipeMouse s = new SwipeMouse();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;
	            s.startTime = arg.touchInfo.startTime;

	            var dir = AnalyzeSwipe(s);
	            switch (dir)
	            {
					case SwipeMouseDir.Left:
						if(_isLeft == true)
						Close();
						break;
					case SwipeMouseDir.Right:
						if(_isLeft == false)
						Close();
						break;
						
				}
			}
		}
		/// <summary>
		/// Mouse drags near the trigger point pull time into the 0.3 to 0.5 band, the same as
		/// holding in the charge attack step.
		/// </summary>
		private void MouseDown(object sender, MRMouseTouchEventArg arg)
		{
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
				if(_runner.transform.position.z < _triggerDistance+8)
				{
					if(Time.timeScale<0.3)
					{
						Time.timeScale = 0.3f;
					}
					else if(Time.timeScale < 0.5)
					{
						Time.timeScale *= 1.1f;
					}
					else 
					{
						Time.timeScale = 0.5f;
					}
				}
				
			}
		}
		
		/// <summary>
		/// Touch-swipe copy of the dominant-direction rule used by Swiped in this class.
		/// </summary>
		public static SwipeDir AnalyzeSwipe(Swipe swipe)
	    {
	        Vector3 swipeDir = swipe.end - swipe.start;

	        SwipeDir dir = SwipeDir.None;
	        float maxParallel = 0;

	        float parallel = Vector3.Dot(swipeDir, Vector3.up);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Up;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.down);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Down;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.left);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Left;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.right);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Right;
	        }

	        return dir;
	    }
	    private SwipeMouseDir AnalyzeSwipe(SwipeMouse swipe)
	    {
	        Vector3 swipeDir = swipe.end - swipe.start;

	        SwipeMouseDir dir = SwipeMouseDir.None;
	        float maxParallel = 0;

	        float parallel = Vector3.Dot(swipeDir, Vector3.up);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Up;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.down);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Down;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.left);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Left;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.right);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Right;
	        }

	        return dir;
	    }
	    
	    /// <summary>
	    /// Restores time, stops both swipe FX and shows completion; 0.1 seconds later lanes, front
	    /// barge and charge are locked again, while the side barge released in Trigger keeps its
	    /// state.
	    /// </summary>
	    public void Close(){
	    	_needSlowDown = false;
	    	Time.timeScale = 1.0f;
	    	_alreadyEnded = true;
	    	_slowDownTimeLeft = 0;
	    	goswipeL.Stop();
	    	goswipeR.Stop();

	    	MRHelper.MRShowController(complete);
			UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			completeLabel = uiCommonInGame.CompleteLabel;
			UITweener mytweener = completeLabel.GetComponent<UITweener>();
			mytweener.ResetToBeginning();
			mytweener.Play(true);
		
			foreach(ParticleSystem particleChild in compelteParticle){
					 particleChild.Play();
			 }
			MRTimerEvent.SetTimer(MRScene.Instance,0.1f,()=>{
				MRScene.Instance.GetMainRunnerController().DisableMoveLeft  = true;
				MRScene.Instance.GetMainRunnerController().DisableMoveRight = true;
				MRScene.Instance.GetMainRunnerController().DisableBargeFront = true;
				MRScene.Instance.GetMainRunnerController().DisableCharegeAttack = true;
				});
	    }
	    
	    protected override string GetEventName()
		{
			// For example, tutorial_attack_left_80 for the rank-1 fight step.
			return "tutorial_attack_"+(!_isLeft?"right_":"left_")+_triggerDistance;
		}
		
		protected override Dictionary<string, string> GetEventParameters()
		{
			Dictionary<string,string> parameters =  base.GetEventParameters();
			parameters["direction"] = _isLeft ? "left" : "right";
			return parameters;
		}
	}
	
	/// <summary>
	/// Up-swipe lesson that also completes on any key press: at the trigger distance it releases
	/// back and front barge, shrinks time while no input is held, and on completion releases every
	/// lock after 0.1 seconds.
	/// </summary>
	protected class MRTutorialJumpBirdEvent : MRTutorialDistanceEvent{
		float slowDownTime = 1.0f;
		float _timeScaleRate = 0.55f;

		private MRMultiTouchManager _multiTouchManager;
		private MRMouseTouchManager _mouseTouchmanager;
		
		private GameObject _runner;
		private bool _alreadyEnded = false;
		
		private float _slowDownTimeLeft;
		private bool _needSlowDown = false;
		
		private MRParticleAnimator goswipeUp;
		
		private ParticleSystem[] compelteParticle;
		private GameObject complete;
		private GameObject completeLabel;
		
			
		public MRTutorialJumpBirdEvent(MRTutorial controller, float triggerDistance):
			base(controller, triggerDistance){		
				_multiTouchManager = new MRMultiTouchManager();
		        _multiTouchManager.swiped -= Swiped;
		        _multiTouchManager.swiped += Swiped;
		        _mouseTouchmanager = new MRMouseTouchManager();
	        	_mouseTouchmanager.swiped -= SwipedMouse;
	        	_mouseTouchmanager.swiped += SwipedMouse;
	        	_mouseTouchmanager.touchMoved -= MouseDown;
	       	 	_mouseTouchmanager.touchMoved += MouseDown;
		        _runner = (GameObject)MRScene.Instance.mainRunner;
	        	   	        
	        goswipeUp = _tutorialController.Scene.GetMainRunnerController().RunnerFX.goSwipeUp.GetComponent<MRParticleAnimator>();
	        
		    UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			compelteParticle = uiCommonInGame.CompleteParticle;
			complete = uiCommonInGame.Complete;
		}
		
		public override void Trigger(){
			MRScene.Instance.GetMainRunnerController().DisableBargeBack = false;
			MRScene.Instance.GetMainRunnerController().DisableBargeFront = false;
		
			goswipeUp.Play();

			_slowDownTimeLeft = slowDownTime;
		}
		
		protected override void DoUpdate()
		{
			base.DoUpdate();
			
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
				if(_needSlowDown && _runner.transform.position.z > _triggerDistance + 8)
				{
					Time.timeScale *= _timeScaleRate;
				}
				
				if(Input.GetMouseButton(0) == false && Input.GetKey(KeyCode.Space) == false && Input.touchCount == 0)
				{
						if(goswipeUp.IsPlaying==false)
						goswipeUp.Play();
    	    			Time.timeScale *= 0.7f;
				}
				
				// Unity's anyKeyDown also counts mouse button presses, so any key or click in this
				// frame completes the step.
				if(Input.anyKeyDown)
				{
					Close();
				}
				
				if(Input.GetKeyDown(KeyCode.UpArrow))
		        {
		            Close(); 
		        }
				
				if(_slowDownTimeLeft > 0)
				{
					_slowDownTimeLeft -= Time.deltaTime;
					
					if(_slowDownTimeLeft < 0.0f)
					{
						_needSlowDown = true;
					}
				}
			}
			
			if(_alreadyEnded == false)
			{
				_mouseTouchmanager.CheckInput();
				_multiTouchManager.CheckInput();
			}
		}
		
		private void Swiped(object sender, MRMultiTouchEventArg arg)
	    {
	        if (true == AlreadyStarted && _alreadyEnded == false)
	        {
	            Swipe s = new Swipe();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;

	            s.startTime = arg.touchInfo.startTime;

	            var dir = AnalyzeSwipe(s);
	            switch (dir)
	            {
	                case SwipeDir.Up:
		               Close();
	                    break;
	            }
	        }
	    }
	    private void SwipedMouse(object sender, MRMouseTouchEventArg arg)
		{
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
	            SwipeMouse s = new SwipeMouse();
	            s.end = arg.touchInfo.endPosition;
	            s.start = arg.touchInfo.startPosition;
	            s.startTime = arg.touchInfo.startTime;

	            var dir = AnalyzeSwipe(s);
	            switch (dir)
	            {
					case SwipeMouseDir.Up:
						Close();
						break;
				}
			}
		}
		private void MouseDown(object sender, MRMouseTouchEventArg arg)
		{
			if(true == AlreadyStarted && _alreadyEnded == false)
			{
				if(_runner.transform.position.z < _triggerDistance+8)
				{
					if(Time.timeScale<0.3)
					{
						Time.timeScale = 0.3f;
					}
					else if(Time.timeScale < 0.5)
					{
						Time.timeScale *= 1.1f;
					}
					else 
					{
						Time.timeScale = 0.5f;
					}
				}
				
			}
		}
		
		/// <summary>
		/// Touch-swipe copy of the dominant-direction rule; only Up completes this step.
		/// </summary>
		public static SwipeDir AnalyzeSwipe(Swipe swipe)
	    {
	        Vector3 swipeDir = swipe.end - swipe.start;

	        SwipeDir dir = SwipeDir.None;
	        float maxParallel = 0;

	        float parallel = Vector3.Dot(swipeDir, Vector3.up);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Up;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.down);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Down;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.left);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Left;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.right);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeDir.Right;
	        }

	        return dir;
	    }
	    private SwipeMouseDir AnalyzeSwipe(SwipeMouse swipe)
	    {
	        Vector3 swipeDir = swipe.end - swipe.start;

	        SwipeMouseDir dir = SwipeMouseDir.None;
	        float maxParallel = 0;

	        float parallel = Vector3.Dot(swipeDir, Vector3.up);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Up;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.down);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Down;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.left);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Left;
	        }
	        parallel = Vector3.Dot(swipeDir, Vector3.right);
	        if (parallel > maxParallel)
	        {
	            maxParallel = parallel;
	            dir = SwipeMouseDir.Right;
	        }

	        return dir;
	    }
	    
	    public void Close(){
	    	_needSlowDown = false;
	    	Time.timeScale = 1.0f;
	    	_alreadyEnded = true;
	    	_slowDownTimeLeft = 0;
  	    	goswipeUp.Stop();
	    	MRHelper.MRShowController(complete);
			UIManager _Uimanager = MRScene.Instance.SceneGUI.uiManager;
			MRUICommonInGame uiCommonInGame = _Uimanager.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			completeLabel = uiCommonInGame.CompleteLabel;
			UITweener mytweener = completeLabel.GetComponent<UITweener>();
			mytweener.ResetToBeginning();
			mytweener.Play(true);
		
			foreach(ParticleSystem particleChild in compelteParticle){
					 particleChild.Play();
			 }
			// All seven lock flags are cleared after 0.1 seconds.
			MRTimerEvent.SetTimer(MRScene.Instance,0.1f,()=>{
				MRScene.Instance.GetMainRunnerController().DisableMoveLeft = false;
				MRScene.Instance.GetMainRunnerController().DisableMoveRight = false;
				MRScene.Instance.GetMainRunnerController().DisableBargeFront = false;
				MRScene.Instance.GetMainRunnerController().DisableBargeBack = false;
				MRScene.Instance.GetMainRunnerController().DisableBargeRight = false;
				MRScene.Instance.GetMainRunnerController().DisableBargeLeft = false;
				MRScene.Instance.GetMainRunnerController().DisableCharegeAttack = false;
				});
	    }
	    
	    protected override string GetEventName()
		{
			return "tutorial_jump_bird_"+_triggerDistance;
		}
	}

	/// <summary>
	/// Charge-skill lesson: waits for the runner's charge skill to reach Full, then shows the
	/// double-tap hint and, if isStop is set and the step has not ended, freezes time; it closes
	/// when the skill is cast or drops back to None.
	/// </summary>
	protected class MRTutorialReleaseSkill : MRTutorialEvent
	{
		private MRRunnerController _runnerController;
		private bool _alreadyEnded = false;
		
		private bool _isStop = true;
		private bool _isTrigger = false;
		
		/// <summary>
		/// isStop true, as in the rank-1 fight, freezes time at the hint; rank 2 passes false and
		/// only shows the hint.
		/// </summary>
		public MRTutorialReleaseSkill(MRTutorial controller, bool isStop = true)
		:base(controller)
		{
			_runnerController = MRScene.Instance.GetMainRunnerController();
			_isStop = isStop;
		}
		
		/// <summary>
		/// This step never sets _alreadyStarted, so the base Update logs no analytics for it.
		/// </summary>
		protected override void DoUpdate()
		{
			// _isTrigger makes the hint and freeze happen once per Full state. Close clears it, so
			// a later Full shows the hint again, but _alreadyEnded then prevents the freeze.
			if(!_isTrigger && _runnerController.MChargeSkillState == MRRunnerController.ChargeSkillState.Full){
				_isTrigger = true;
				MRUICommonInGame uicom = UIManager.Instance.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
				uicom.ShowDoubleTap(true);
				
				if(_isStop && !_alreadyEnded)
					Time.timeScale = 0.0f;
			}
			
			// Cast or None ends the hint; checking every frame closes the step on the first frame
			// the state changes.
			if(_isTrigger){
				if( _runnerController.MChargeSkillState == MRRunnerController.ChargeSkillState.Cast ||
					_runnerController.MChargeSkillState == MRRunnerController.ChargeSkillState.None)
				{
					Close();
				}
			}
			
			// Close above clears _isTrigger, so ChargeSkillEffect is no longer called from the
			// frame the step closes.
			if(_isTrigger)
			{
                _runnerController.ChargeSkillEffect();
			}
		}
		
		/// <summary>
		/// Restores time, hides the double-tap hint and, 0.1 seconds later, clears all seven lock
		/// flags.
		/// </summary>
		public void Close(){
			_alreadyEnded = true;
			Time.timeScale = 1.0f;
			_isTrigger = false;
			
			MRUICommonInGame uicom = UIManager.Instance.getUIByType(MRUIType.UICommonInGame) as MRUICommonInGame;
			uicom.ShowDoubleTap(false);
			
			MRTimerEvent.SetTimer(MRScene.Instance,0.1f,()=>{
				MRScene.Instance.GetMainRunnerController().DisableMoveLeft = false;
				MRScene.Instance.GetMainRunnerController().DisableMoveRight = false;
				MRScene.Instance.GetMainRunnerController().DisableBargeFront = false;
				MRScene.Instance.GetMainRunnerController().DisableBargeBack = false;
				MRScene.Instance.GetMainRunnerController().DisableBargeRight = false;
				MRScene.Instance.GetMainRunnerController().DisableBargeLeft = false;
				MRScene.Instance.GetMainRunnerController().DisableCharegeAttack = false;
				});
		}
		
		protected override string GetEventName()
		{
			return "tutorial_skill_release_";
		}
	}
}
