/*
 * Cycles an Animator through random variations on a timer, with rest and exercise modes that
 * suspend the cycle. Random play is on when the inspector flag is set, or when Start finds that
 * the loaded scene is one of two named scenes. While pending, Update counts _changeTime down. Once
 * it drops below zero, Update picks a factor from 1 to 3 other than the previous pick, casts it to
 * a RandomState and sets that state's bool. The next layer-0 transition then resets to pending
 * with a fresh timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class MRRandomAnimation : MonoBehaviour {

	public bool        _playRandom = false;
	public float 	   ChangeTime  = 12.0f;
	public bool        _isRest = false;
	public bool        _isExercise = false;
	private Animator   _animator;
	private RandomState _state = RandomState.RS_Pending;
	private float       _changeTime = 12.0f;
	/// <summary>
	/// 0 means no pick is waiting. _pre keeps the last pick so the same factor is never chosen
	/// twice in a row.
	/// </summary>
	private int 	   _factor = 0;
	private int        _pre =  0;
	private List<int>  _factorList = new List<int>();
	private MRMikaPPController _ppController = null;
	
	// Use this for initialization
	public void Start () {
	
		if(Application.loadedLevelName == "TitleScreen_00" ||
		   Application.loadedLevelName == "MonsterSelection2") {
			_playRandom = true;
			_ppController = this.gameObject.GetComponentInChildren<MRMikaPPController>();
		}
		
	    if(_playRandom) {
			_animator = this.gameObject.GetComponentInChildren<Animator>();
			_animator.SetBool(_state.ToString(), false);
			_changeTime = ChangeTime;
		}

	}
	
	void Update () {
		
		if(_ppController != null) {
			_ppController.SetHideAnimation(null);
		}
				    
	    if(!_playRandom || _isRest || _isExercise)
			return;
		
		if(_state == RandomState.RS_Pending && _changeTime >= 0.0f){
			_changeTime -= Time.deltaTime;
			if(_changeTime < 0.0f) {
				_factorList.Clear();
				
				// With _pre at 0 all of 1, 2 and 3 qualify. With _pre = 2 the list is {1, 3}, and
				// Random.Range(0, 2) returns index 0 or 1.
				for(int i=1; i<4; i++){
					if(i != _pre){
						_factorList.Add(i);
					}
				}
				
				_factor = _factorList[UnityEngine.Random.Range(0, _factorList.Count)];
			}
		}else if(_state == RandomState.RS_Random_01 || _state == RandomState.RS_Random_02 || _state == RandomState.RS_Show){
			// Once layer 0 starts a transition, the random clip is treated as finished and Reset
			// returns to pending.
			if(_animator.IsInTransition(0)){
				Reset();
			}
		}
		
		if(_state == RandomState.RS_Pending) {
			
			if(_animator.GetBool(_state.ToString())){
				_animator.SetBool(_state.ToString(), false);
			}	
			
			if(_factor >= 1 && _factor < 4 ) {	
			    _pre = _factor;
				
				_state = (RandomState)_factor;
				
				_animator.SetBool(_state.ToString(), true);
				
				_factor = 0;
			}			
		}
		
		if(!_isRest) {
			// Whenever the Animator sits in the Rest state while not resting, the pending bool is
			// raised to pull it back out.
			if(_animator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.RS_Rest")){
				_animator.SetBool(RandomState.RS_Pending.ToString(), true);
			}
		}
		
		CheckReleaseState();
	}
	
	public void Reset() {
		
		if(_state == RandomState.RS_Random_01 || _state == RandomState.RS_Random_02 || _state == RandomState.RS_Show) {
			_animator.SetBool(_state.ToString(), false);
			
			_state = RandomState.RS_Pending;		
			_changeTime = ChangeTime;
		}
	}
	
	public void SetRest(bool isState, RandomState state = RandomState.RS_Rest) {
		
		// Fetched here so SetRest works even if it runs before Start has assigned _animator.
		if(_animator == null){
			_animator = this.gameObject.GetComponentInChildren<Animator>();	
		}
	    
		if(state == RandomState.RS_Rest) {
			if(_isRest != isState) 
			{
				_isRest = isState;
				Reset();
				if(isState){
					_animator.SetBool(RandomState.RS_Pending.ToString(), false);
					_animator.SetBool(RandomState.RS_Rest.ToString(), true);
				}else{
					_animator.SetBool(RandomState.RS_Rest.ToString(), false);
					_animator.SetBool(RandomState.RS_Pending.ToString(), true);
				}
			}	
		}else if(state == RandomState.RS_Exercise) {
			if(_isExercise != isState) 
			{
				_isExercise = isState;
				Reset();
				if(isState){
					_animator.SetBool(RandomState.RS_Pending.ToString(), false);
					_animator.SetBool(RandomState.RS_Exercise.ToString(), true);
					// When already in Rest, a 0.1 second CrossFade jumps straight to Exercise
					// instead of waiting on a bool-driven transition.
					if(_animator.GetCurrentAnimatorStateInfo(0).IsName(RandomState.RS_Rest.ToString()))
					{
						_animator.CrossFade(RandomState.RS_Exercise.ToString(), 0.1f);
					}
				}else{
					_animator.SetBool(RandomState.RS_Exercise.ToString(), false);
					_animator.SetBool(RandomState.RS_Pending.ToString(), true);
				}
			}
		}
	}
	
	/// <summary>
	/// Zeroing the timer makes the next pending Update drop it below zero and pick a factor at
	/// once.
	/// </summary>
	public void PlayRandomAnimation() {
		
		_changeTime = 0.0f;
		
	}
	
	private void CheckReleaseState() {
		
		if(!_isExercise && !_animator.IsInTransition(0)) {
			if(_animator.GetCurrentAnimatorStateInfo(0).IsName(RandomState.RS_Exercise.ToString()))
			{
				_animator.SetBool(RandomState.RS_Exercise.ToString(), false);
				_animator.SetBool(RandomState.RS_Pending.ToString(), true);	
			}
		}
	}
}
