/*
 * Boss skill that sends two ball-spike hands down the outer lanes and steps them inward toward the
 * main runner. doLogic spawns the left spike in lane 0 and the right in lane 4, 15 ahead of the
 * skill user, and starts a countdown for each hand. MRUpdate ticks each countdown and calls
 * ballMove when it drops below zero. Events raised by the spikes feed back in: a hit shoves the
 * runner sideways, damage restarts or stops a countdown, and once both hands have gone the skill
 * finishes. MRStart must run first, since it looks up the spikes and wires every handler.
 */
using UnityEngine;

public class MRSkillRocket : MRSkillBase
{
	private GameObject leftHand;
	private GameObject rightHand;
	/// <summary>
	/// Seconds left before the left hand's next step. At 0 or less the hand is idle and MRUpdate
	/// skips it. moveRightHand works the same way for the right hand.
	/// </summary>
	public float moveLeftHand;
	public float moveRightHand;
	public float MoveTime = 3f;
	
	private MRNPCController_BallSpike _leftBallSpike;
	private MRNPCController_BallSpike _rightBallSpike;
	
	private MRRunnerController _mainRunnerController;
	private MRSkillPigGroup _skillPigGroup;
	
	/// <summary>
	/// Both are set together by doLogic and cleared one at a time by onRocketDispear. The skill
	/// finishes once both are false.
	/// </summary>
	private bool isLeftHandAlive;
	private bool isRightHandAlive;
	private bool needBreak;
	
	public MRSkillRocket ()
	{
	
	}
	
	public override void MRStart ()
	{
		skillType = MRSkillType.Rocket;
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
		
		// Handlers are added on each MRStart call and not removed here, so a second MRStart would
		// add every handler twice.
		_leftBallSpike.handRocketHitted += onRocketHitted;
		_rightBallSpike.handRocketHitted += onRocketHitted;
		_leftBallSpike.handRocketDispear += onRocketDispear;
		_rightBallSpike.handRocketDispear += onRocketDispear;
		_leftBallSpike.handRocketDamaged += onRocketDamaged;
		_rightBallSpike.handRocketDamaged += onRocketDamaged;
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
		// Example with MoveTime 3 and _skillRate 1: the countdown runs from 3, and Warning fires
		// every frame once it is under 1. On the frame it goes negative, ballMove steps the hand
		// and the countdown reloads to 3.
		if(moveLeftHand > 0)
		{
			moveLeftHand -= Time.deltaTime;
			_leftBallSpike.TransBall();
			if(moveLeftHand < 1)
			{
				_leftBallSpike.Warning();	
			}
			if(moveLeftHand < 0)
			{
				ballMove(true);
				moveLeftHand = MoveTime * _skillRate;
			}
		}
		if(moveRightHand > 0)
		{
			moveRightHand -= Time.deltaTime;
			_rightBallSpike.TransBall();
			if(moveRightHand < 1)
			{
				_rightBallSpike.Warning();	
			}
			if(moveRightHand < 0)
			{
				ballMove(false);
				moveRightHand = MoveTime * _skillRate;
			}
		}
		// The pig group's summon logic only runs while at least one hand is still counting down.
		if(moveRightHand > 0 || moveLeftHand > 0)
		{
			_skillPigGroup.summonOneLogic();
		}
	}
	
	public override void Reset ()
	{
		isLeftHandAlive = false;
		isRightHandAlive = false;
		needBreak = false;
		moveLeftHand = 0f;
		moveRightHand = 0f;
		_leftBallSpike.ResetDead();
		_rightBallSpike.ResetDead();
		base.Reset ();
	}
	
	public override void excute ()
	{
		base.excute ();
	}
	
	public override void doLogic ()
	{
		// The left hand starts in lane 0 and the right in lane 4, both 15 units ahead of the skill
		// user.
		_leftBallSpike.StartAsSummon(0, skillUser.Distance() + 15, false);
		_rightBallSpike.StartAsSummon(4, skillUser.Distance() + 15, false);
		isLeftHandAlive = true;
		isRightHandAlive = true;
		moveLeftHand = MoveTime * _skillRate;
		moveRightHand = MoveTime * _skillRate;
		base.doLogic ();
	}
	
	/// <summary>
	/// Handler for a spike reaching the runner: the runner is fired into the lane away from that
	/// hand and put in the huge-hurt state.
	/// </summary>
	private void onRocketHitted(bool isLeft)
	{
		MRTrackLine trackLine = null;
		if (isLeft)
		{
			// A left hand knocks the runner one lane to the right; at the edge it stays in its lane.
			trackLine = MRScene.Instance.GetRightLine (_mainRunnerController.Runner.TrackLine);
			_mainRunnerController.FireToRight (trackLine);
			_mainRunnerController.Hurt (MRRunnerState.RS_HurtFromLeft_Huge, null);
		}
		else
		{
			// A right hand knocks the runner one lane to the left.
			trackLine = MRScene.Instance.GetLeftLine (_mainRunnerController.Runner.TrackLine);
			_mainRunnerController.FireToLeft (trackLine);
			_mainRunnerController.Hurt (MRRunnerState.RS_HurtFromLeft_Huge, null);
		}

	}
	
	/// <summary>
	/// Damage to a living hand restarts its countdown at MoveTime, which delays its next step. A
	/// hand with no HP left gets a countdown of 0, so MRUpdate stops moving it.
	/// </summary>
	private void onRocketDamaged(bool isLeft)
	{
		if(isLeft)
		{
			if(_leftBallSpike.HP <= 0)
			{
				moveLeftHand = 0;
				return;
			}
			moveLeftHand = MoveTime;		
		}
		else
		{
			if(_rightBallSpike.HP <= 0)
			{
				moveRightHand = 0;
				return;
			}
			moveRightHand = MoveTime;	
		}
	}
	
	/// <summary>
	/// Raised when a spike goes away; the skill ends only after both hands have gone.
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
		
	/// <summary>
	/// Steps one hand toward the runner, or ends the skill when the runner is pinned. With both
	/// hands alive, runner in lane 2, left spike in lane 1 and right spike in lane 3 give dis 1 and
	/// dis2 1, so the runner is hurt and the skill finishes. Any other spacing just moves the hand.
	/// </summary>
	private void ballMove(bool isLeft)
	{
		if(isSkillFinished || MRScene.Instance.State != MRRaceState.InRace)
		{
			return;	
		}
		MRTrackLine trackLine = null;
		if(isLeft)
		{
			if(_rightBallSpike.HP > 0)
			{
				int dis = _mainRunnerController.Runner.TrackLine.trackId - _leftBallSpike.Runner.TrackLine.trackId;
				int dis2 = _rightBallSpike.Runner.TrackLine.trackId - _mainRunnerController.Runner.TrackLine.trackId;
				if(dis == 1 && dis2 == 1)
				{
					_mainRunnerController.Hurt (MRRunnerState.RS_HurtFromLeft_Huge, null);
					skillFnish();
				}
				else
				{
					_leftBallSpike.moveBall();
				}
			}
			else
			{
				trackLine = MRScene.Instance.GetRightLine (_mainRunnerController.Runner.TrackLine);
				int dis = _mainRunnerController.Runner.TrackLine.trackId - _leftBallSpike.Runner.TrackLine.trackId;
				if(trackLine == null && dis == 1)
				{
					_mainRunnerController.Hurt (MRRunnerState.RS_HurtFromLeft_Huge, null);
					skillFnish();
				}
				else
				{
					_leftBallSpike.moveBall();
				}
			}
		}
		else
		{
			if(_leftBallSpike.HP > 0)
			{
				int dis = _mainRunnerController.Runner.TrackLine.trackId - _leftBallSpike.Runner.TrackLine.trackId;
				int dis2 = _rightBallSpike.Runner.TrackLine.trackId - _mainRunnerController.Runner.TrackLine.trackId;
				if(dis == 1 && dis2 == 1)
				{
					_mainRunnerController.Hurt (MRRunnerState.RS_HurtFromLeft_Huge, null);
					skillFnish();
				}
				else
				{
					_rightBallSpike.moveBall();
				}
			}
			else
			{
				trackLine = MRScene.Instance.GetLeftLine (_mainRunnerController.Runner.TrackLine);
				int dis2 = _rightBallSpike.Runner.TrackLine.trackId - _mainRunnerController.Runner.TrackLine.trackId;
				if(trackLine == null && dis2 == 1)
				{
					_mainRunnerController.Hurt (MRRunnerState.RS_HurtFromLeft_Huge, null);
					skillFnish();
				}
				else
				{
					_rightBallSpike.moveBall();
				}
				
			}
		}
	}
	
	/// <summary>
	/// Guarded so a second call does nothing. Surviving spikes are killed before the base finishes
	/// the skill.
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
		base.skillFnish ();
	}
}
