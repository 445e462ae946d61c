/*
 * Turns runner state changes into slow motion and camera shake. MRStart subscribes to every runner
 * controller's StateChanged event. A huge barge by the main runner sets the time scale to 0.3 at
 * once. A big barge starts a 0.429 s timer that Update counts down, switching to half speed for
 * the last 0.132 s and back to normal at zero. A stagger by the main runner, or a hurt state on
 * another runner caused by the main runner, plays Camera_shake.
 */
using UnityEngine;

public class MRSpecialCamera : MonoBehaviour
{
	private const float _levelThreeAttackTime = 0.429f;
	private const float _slowMotionTime = 0.132f;
	
	private Animation _animation;

	private float _timeFlag;
	
	private MRScene _scene;
	
	public void MRStart()
	{
		_scene = MRScene.Instance;
		MRRunnerController[] _runnerControllerArray = _scene.GetRunnerControllers();
		foreach( MRRunnerController _runnerController in _runnerControllerArray)
		{
			// Removing the handler before adding it keeps a repeated MRStart from subscribing
			// twice.
			_runnerController.StateChanged -= RunnerStateChanged;
			_runnerController.StateChanged += RunnerStateChanged;
		}
		
		_animation = GetComponent<Animation>();
	}
	
	void Update()
	{
		if(MRScene.Instance != null && MRScene.Instance.GamePause)
			return;
		
		// When _timeFlag reaches zero or below, the first branch matches and restores normal
		// speed.
		if(_timeFlag > 0)
		{
			// Time.deltaTime is scaled, so the countdown runs slower once slowed. For example,
			// from 0.429 the first 0.297 s runs at normal speed, and the last 0.132 s at half
			// speed takes 0.264 s of real time.
			_timeFlag -= Time.deltaTime;
			
			if(_timeFlag <= 0)
			{
				Time.timeScale = 1f;
			}
			else if(_timeFlag <= _slowMotionTime)
			{
				Time.timeScale = 0.5f;
			}	
		}
	}
	
	//-----------------------------------------------------------
    // description :
	// Handles the event we get when a runner state changes
    // arguments : 
    // object sender - The sender of the event
	// MRRunnerStateChangedEventArgs arg - All the args for the event
    // return : 
    //-----------------------------------------------------------
	void RunnerStateChanged(object sender, MRRunnerStateChangedEventArgs arg)
	{
		if(arg.controller.isMainRunner)
		{
			if(arg.currentState == MRRunnerState.RS_BargeLeft_Huge || arg.currentState == MRRunnerState.RS_BargeRight_Huge)
			{
				Time.timeScale = 0.3f;
			}
			else if(arg.currentState == MRRunnerState.RS_BargeLeft_Big || arg.currentState == MRRunnerState.RS_BargeRight_Big)
			{
				_timeFlag = _levelThreeAttackTime;
			}
			else if(arg.currentState == MRRunnerState.RS_Stagger)
			{
				_animation.Play("Camera_shake");
			}
			else if(arg.oldState == MRRunnerState.RS_BargeLeft_Huge || arg.oldState == MRRunnerState.RS_BargeRight_Huge || arg.oldState == MRRunnerState.RS_BargeLeft_Big || arg.oldState == MRRunnerState.RS_BargeRight_Big)
			{
				Time.timeScale = 1;
			}
		}
		else
		{
			if(arg.currentState == MRRunnerState.RS_HurtFromLeft_Big || arg.currentState == MRRunnerState.RS_HurtFromRight_Big 
				|| arg.currentState == MRRunnerState.RS_HurtFromLeft_Middle || arg.currentState == MRRunnerState.RS_HurtFromRight_Middle
				|| arg.currentState == MRRunnerState.RS_HurtFromLeft_Normal || arg.currentState == MRRunnerState.RS_HurtFromRight_Normal
				|| arg.currentState == MRRunnerState.RS_HurtFromLeft_Huge || arg.currentState == MRRunnerState.RS_HurtFromRight_Huge)
			{
				// The shake plays only when the hurt runner's HurtFrom is set and is the main
				// runner's Runner.
				if(arg.controller.HurtFrom && arg.controller.HurtFrom == _scene.GetMainRunnerController().Runner)
				{
					_animation.Play("Camera_shake");
				}
			}
		}
	}
}
