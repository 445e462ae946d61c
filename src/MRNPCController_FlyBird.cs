/*
 * Drives a bird NPC that follows the main runner, first shown by a running model and then by a
 * flying model that climbs before handing over to the scene's sky mode. ChangeMotionState starts
 * following and records the offset to the main runner. MRUpdate then places the bird at the
 * runner's position minus that offset each frame, raising its height while _isFlyUp is set. An
 * animation event on the run model calls RunAnimatorEvent, which starts the climb and a fade; the
 * fade's callback starts sky mode. StartFly arms a countdown after which the runner jumps off,
 * Hurt ends the ride early, and FinishSkyMode resets the bird and ends sky mode.
 */
using UnityEngine;
using CALVINEX;

public class MRNPCController_FlyBird : MRNPCControllerBase {

    /// <summary>
    /// The order matters because ChangeState compares with &lt;=: NPC_Running and NPC_Switch use
    /// the run model and later values the fly model, while None means no state has been set yet.
    /// </summary>
    enum NPCState{
        NPC_Running,
        NPC_Switch,
        NPC_Flying,
        NPC_Damage,
        None
    }

    enum BlendState{
        vertical,
        horizontal
    }

    /// <summary>
    /// Seconds left before the runner is made to jump off, set from duration by StartFly and
    /// counted down in MRUpdate only while following; zero or less means no countdown is running.
    /// </summary>
    private float currentDuration;
    private NPCState _state = NPCState.None;
    
    private GameObject _runObj;
    private GameObject _flyObj;
    private Animator _runAnimator;
    private Animator _flyAnimator;
    private MRPlayEvent _runAnimatorEvent;
    private MRPlayEvent _flyAnimatorEvent;

    /// <summary>
    /// ChangeState ignores every call until this is set, since it needs the models and animators
    /// found in MRStart.
    /// </summary>
    private bool _finishStart;

    public GameObject _monsterPosObj;
    private bool _isMoving = false;
    private bool _isFlyUp;
    private float _birdFlyheight;

    private bool _start = false;
    private float _blendValueX;
    private float _blendValueY;

    public float duration = 30;
    private Vector3 _adjustVec = new Vector3(0f, -1.2f, 1.5f);
    /// <summary>
    /// Offset from the bird to the main runner, captured when following starts, so the bird keeps
    /// the same position relative to the runner.
    /// </summary>
    private Vector3 _offsetBirdMode = Vector3.zero;
    public float _birdFlyUpSpeed = 5f;

    public override void MRStart()
    {
        base.MRStart();
    
        _runObj = MRHelper.FindInChildren(gameObject, "BirdRun"); 
        _runAnimator =  _runObj.GetComponentInChildren<Animator>();
        _flyObj = MRHelper.FindInChildren(gameObject, "Bird");
        _flyAnimator = _flyObj.GetComponentInChildren<Animator>();
        _runAnimatorEvent = _runObj.GetComponentInChildren<MRPlayEvent>();
        // Only the run model's animation event is hooked up, and it is what starts the take-off.
        _runAnimatorEvent.AniEvents = RunAnimatorEvent;
        _flyAnimatorEvent = _flyObj.GetComponentInChildren<MRPlayEvent>();

        _finishStart = true;

        GameObject bird = MRHelper.FindInChildren(gameObject, "Bird");
        if(bird){
            _monsterPosObj = MRHelper.FindInChildren(bird, "spine");
        }
        
        _offsetBirdMode = _mainRunnerController.transform.position - transform.position;
            
        // _finishStart is already true here, so ChangeState acts, and since _state starts at None
        // this shows the run model and sets the NPC_Running trigger.
        ChangeState(null, NPCState.NPC_Running);
    }
    
    protected override void MRUpdate()
    {
        base.MRUpdate();

        if (_isFollowState)
        {            
            if (currentDuration > 0)
            {
                currentDuration -= Time.deltaTime;
                // Fires once per StartFly because the value then stays at or below zero; the
                // return skips positioning for this frame.
                if (currentDuration <= 0)
                {
                    _mainRunnerController.StartJumpFromBird();
                    return;
                }
            }

            if (_isFlyUp)
            {
                // X and Z follow the runner, but Y is replaced by _birdFlyheight, a world height
                // that starts at 0 and grows by _birdFlyUpSpeed per second, e.g. 5 per second
                // gives 2.5 after half a second.
                transform.position = _mainRunnerController.transform.position - _offsetBirdMode;
                _birdFlyheight += _birdFlyUpSpeed * Time.deltaTime;
                transform.position = new Vector3(transform.position.x, _birdFlyheight, transform.position.z);
            }
            else
            {
                transform.position = _mainRunnerController.transform.position - _offsetBirdMode;
            }

            // Eases the fly blend values back toward zero when no steering input is active.
            ChangeBackInDirection();
        }
    }

    public override void Reset()
    {
        base.Reset();

        _birdFlyheight = 0;

        _isFollowState = false;
        _isFollowTransform = false;
        _isFinishFollow = false;
        _start = false;   

        _isFlyUp = false;
        // Restarts the Fly state on animator layer 2 from its beginning.
        if(_flyAnimator)
            _flyAnimator.Play("Fly", 2, 0);   
        if (_trigger != null)
        {
            // Puts the bird back under its trigger, undoing the move under FlyTrggiersObj made in
            // RunAnimatorEvent.
            transform.SetParent(_trigger.transform);
        }
        ChangeState(null, NPCState.NPC_Running);
    }

    public override void ChangeMotionState()
    {
        base.ChangeMotionState();

        // Guards so a repeated call during a ride does not recapture the offset or reset the climb
        // height.
        if(!_isFollowState && !_isFinishFollow)
        {
            _start = true;

            _isFollowState = true;
            _isFollowTransform = true;
            _birdFlyheight = 0;
            _offsetBirdMode = _mainRunnerController.transform.position - transform.position;
        }
    }

    public override void OnTriggered()
    {
        // In TimeAttack and Challenge modes the trigger is ignored entirely and the base handler
        // never runs.
        if (_scene.CurrentLevel.Mode == MRMode.TimeAttack || _scene.CurrentLevel.Mode == MRMode.Challenge){
            return;
        }

        base.OnTriggered();
    }

    protected override void OnNPCSelfTrigger()
    {
        base.OnNPCSelfTrigger();

        // Only in chapter 1, rank 1 does the NPC take over the main runner's track id.
        if (_scene.CurrentLevel.ParentChapter.Id == 1)
        {
            if (_scene.CurrentLevel.Rank == 1)
            {
                trackId = _mainRunner.TrackLine.trackId;
            }
        }
    }

    public void StartFly()
    {
        ChangeState(null, NPCState.NPC_Switch);
        // The countdown starts at duration seconds, 30 unless changed in the inspector.
        currentDuration = duration;
    }
    
    /// <summary>
    /// Only the enum argument is read; a call that leaves state at None, such as the one from
    /// ChangeFollowState, changes nothing.
    /// </summary>
    void ChangeState(string sState = null, NPCState state = NPCState.None)
    {
        if (_finishStart == false)
            return;
        
        if (_state != state && state != NPCState.None) {
            if (state <= NPCState.NPC_Switch) {
                if (_runObj.activeSelf == false) {
                    _runObj.SetActive(true);
                }
                if (_flyObj.activeSelf == true) {
                    _flyObj.SetActive(false);
                }
            }  
            else {
                if (_runObj.activeSelf == true) {
                    _runObj.SetActive(false);
                }
                if (_flyObj.activeSelf == false) {
                    _flyObj.SetActive(true);
                }
            }      
                       
            // Only the run animator gets triggers for the first two states; NPC_Flying sets no
            // trigger and NPC_Damage fires one on the fly animator.
            if (state <= NPCState.NPC_Switch) {
                if (_state != NPCState.None) {
                    // Clears the previous state's trigger so it cannot fire later, e.g. going from
                    // Running to Switch clears "NPC_Running" before setting "NPC_Switch".
                    _runAnimator.ResetTrigger(_state.ToString());
                } 		
                _runAnimator.SetTrigger(state.ToString());
            }
            else if (state == NPCState.NPC_Damage) {
                _flyAnimator.SetTrigger(state.ToString());
            }           
            _state = state;
        }
    }
  
    public void Hurt()
    {
        // _start is set only by ChangeMotionState and cleared here or in Reset, so Hurt acts at
        // most once per ride.
        if (!_start)
            return;
        _start = false;

        ChangeState(null, NPCState.NPC_Damage);      

        _mainRunnerController.StartJumpFromBird();

        _scene._skyModeStart = false;
    }

    public override void ChangeFollowState(string state)
    {
        base.ChangeFollowState(state);

        ChangeState(state);
    }
    
    public override void ChangeFollowInDirection(Vector3 direction)
    {
        base.ChangeFollowInDirection(direction);
        // Normalising keeps both blend targets within -1 to 1.
        direction.Normalize();
        _isMoving = true;

        // Each call moves the blend 10% toward the target, e.g. from 0 toward 1 it gives 0.1, then
        // 0.19, then 0.271.
        _blendValueY = Mathf.Lerp(_flyAnimator.GetFloat(BlendState.vertical.ToString()), direction.y, 0.1f);

        _flyAnimator.SetFloat(BlendState.vertical.ToString(), _blendValueY);

        _blendValueX = Mathf.Lerp(_flyAnimator.GetFloat(BlendState.horizontal.ToString()), direction.x, 0.1f);
        _flyAnimator.SetFloat(BlendState.horizontal.ToString(),_blendValueX);
        
    }

    void ChangeBackInDirection()
    {
        // _isMoving is set by ChangeFollowInDirection and cleared by ChangeBackFollow, so easing
        // back runs only between steering inputs and only while the fly model is active.
        if (!_isMoving && _flyAnimator.gameObject.activeSelf)
        {
            _blendValueY = Mathf.Lerp(_flyAnimator.GetFloat(BlendState.vertical.ToString()), 0, 0.1f);

            _flyAnimator.SetFloat(BlendState.vertical.ToString(), _blendValueY);

            _blendValueX = Mathf.Lerp(_flyAnimator.GetFloat(BlendState.horizontal.ToString()), 0, 0.1f);
            _flyAnimator.SetFloat(BlendState.horizontal.ToString(), _blendValueX);
        }
    }
    
    public override void ChangeBackFollow()
    {
        base.ChangeBackFollow();
        _isMoving = false;
    }

    void RunAnimatorEvent()
    {
        // Ignores the event when the run animation plays outside a ride.
        if (!_isFollowState)
            return;

        if (_scene.FlyTrggiersObj != null)
        {
            transform.SetParent(_scene.FlyTrggiersObj.transform);
            transform.rotation = Quaternion.identity;
        }
        // Stops transform following and lets MRUpdate raise the bird's height each frame.
        _isFollowTransform = false;
        _isFlyUp = true;
        ChangeState(null, NPCState.NPC_Flying);       

        _scene.FadeInOut.ShowLabel(false);
        _scene.FadeInOut.FadeIn();
        // BirdFlyUpOver ends the climb and starts sky mode when FadeInOut invokes onFadeIn.
        _scene.FadeInOut.onFadeIn = BirdFlyUpOver;       
    }

    private void BirdFlyUpOver()
    {
        _isFlyUp = false;
        _scene.StartSkyMode();
    }

    public void FinishSkyMode()
    {
        // The bird is reset before the scene leaves sky mode.
        Reset();
        _scene.FinishSkyMode();
    }    
}
