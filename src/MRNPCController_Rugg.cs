/*
 * Drives the Rugg enemy, either as a lane runner chasing the player or as a boss that reports its
 * boss object's distance. MRStart wires animation event callbacks to rock-throw handlers, spawns
 * two hidden rock objects and picks attack or roll animations from the skill mode. Each MRUpdate
 * counts down the rock flight timers and runs the current skill's logic when a rock lands. It then
 * calls animationStateCheck to step through the attack sequence before the base update.
 * changeMaxSpeed switches between MaxSpeed, closeSpeed and the player's speed, based on the gap in
 * moveLength between the two runners.
 */
using UnityEngine;
using CALVINEX;
using System;

public class MRNPCController_Rugg : MRNPCControllerBase
{
    /// <summary>
    /// Selects the boss path throughout. A boss defers Distance to _boss, is not moved by
    /// hand-forward events, and starts its skill sequence straight from MRStart and Reset.
    /// </summary>
    public bool isBoss = false;
    private MRBossBase _boss;

    /// <summary>
    /// Seconds the high rock flies. It is used both as the tween time and as the countdown after
    /// which MRUpdate runs the skill logic.
    /// </summary>
    public float rockFlyHighTime = 2f;

    /// <summary>
    /// Seconds the front rock flies, used the same way as rockFlyHighTime for the thrown rock.
    /// </summary>
    public float rockFlyFrontTime = 0.33f;

    /// <summary>
    /// Speed set by OnTriggered. It holds until changeMaxSpeed sees the gap shrink below
    /// _skillCloseDistance and restores MaxSpeed.
    /// </summary>
    private float _runCloseSpeed = 25f;



    /// <summary>
    /// Countdowns in seconds. A positive value means a rock is airborne, and zero means idle.
    /// </summary>
    private float rockFlyHighLeft = 0;

    private float rockFlyFrontLeft = 0;

    private GameObject rockPosition;

    private GameObject rockGOFront;

    private GameObject rockGOHigh;

    private GameObject rockFlyFrontRes;


    private GameObject rockFlyHighRes;

    /// <summary>
    /// _attackCount counts attacks entered in animationStateCheck. _executeCount trails it and
    /// catches up when an attack's effect fires, so each attack triggers its effect once.
    /// </summary>
    private int _attackCount = 0;
    private int _executeCount = 0;
    /// <summary>
    /// Name of the current run animation and of its repeat-trigger bool. Both are switched together
    /// with _startRuggState whenever the mode changes between 1 (attack) and 2 (roll).
    /// </summary>
    private string _attackAnimation;
    private string _attackAgainState;


    /// <summary>
    /// Distance accumulated from hand-forward events while running. Distance adds _forwardLength to
    /// it.
    /// </summary>
    private float _distance = 0f;

    private RuggState _startRuggState;
    public MRBossBase boss
    {
        get
        {
            return _boss;
        }
        set
        {
            _boss = value;
        }
    }
    /// <summary>
    /// For a boss the value comes entirely from _boss, which has to be assigned first. Otherwise it
    /// is the accumulated distance plus the base forward length.
    /// </summary>
    public override float Distance()
    {
        if (isBoss)
        {
            return _boss.Distance();
        }
        return _distance + _forwardLength;
    }

    public override void MRStart()
    {
        base.MRStart();
        skillMgr = GetComponent<SkillManager>();
        skillMgr.MRStart();
        _distance = 0f;
        _needAutoApplySpeed = true;
        // After this subscription, onHandForwardInLine runs for every forward step the main runner
        // reports.
        _mainRunner.handForwardInLine += onHandForwardInLine;

        _animationEventManager = this.GetComponentInChildren<AnimationEventManager>();
        // Event slots 0 and 2 launch the front rock (summon), and slots 1, 3 and 4 launch the high
        // rock (hammer). These indexes depend on the order of animationDatas on the child
        // component.
        _animationEventManager.animationDatas[0].onHandleEventTime += onSummonPrepared;
        _animationEventManager.animationDatas[1].onHandleEventTime += onHammerPrepared;
        _animationEventManager.animationDatas[2].onHandleEventTime += onSummonPrepared;
        _animationEventManager.animationDatas[3].onHandleEventTime += onHammerPrepared;
        _animationEventManager.animationDatas[4].onHandleEventTime += onHammerPrepared;

        _animator.SetBool(RuggState.Rugg_Run.ToString(), !isBoss);
        _animator.SetBool(RuggState.Rugg_Run.ToString(), true);
        rockPosition = MRHelper.FindInChildren(this.gameObject, "GO_RockPos", false);
        rockFlyFrontRes = Singleton<MRAssetManager>.Instance.Load("GO_Rock_Fly_Front") as GameObject;
        if (rockFlyFrontRes == null)
        {
            rockFlyFrontRes = Singleton<MRAssetManager>.Instance.Load("GO_Rock_Fly_Front") as GameObject;
        }
        rockFlyHighRes = Singleton<MRAssetManager>.Instance.Load("GO_Rock_Fly_High") as GameObject;
        if (rockFlyHighRes == null)
        {
            rockFlyHighRes = Singleton<MRAssetManager>.Instance.Load("GO_Rock_Fly_High") as GameObject;
        }
        // Both rocks are created once, parented at GO_RockPos with an identity local transform,
        // and kept hidden until a throw event shows them.
        rockGOFront = GameObject.Instantiate(rockFlyFrontRes) as GameObject;
        rockGOFront.transform.parent = rockPosition.transform;
        rockGOFront.transform.localPosition = new Vector3(0f, 0f, 0f);
        rockGOFront.transform.localScale = new Vector3(1f, 1f, 1f);
        rockGOFront.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        rockGOFront.SetActive(false);
        rockGOHigh = GameObject.Instantiate(rockFlyHighRes) as GameObject;
        rockGOHigh.transform.parent = rockPosition.transform;
        rockGOHigh.transform.localPosition = new Vector3(0f, 0f, 0f);
        rockGOHigh.transform.localScale = new Vector3(1f, 1f, 1f);
        rockGOHigh.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        rockGOHigh.SetActive(false);
        // A boss clears its timers and starts its skill sequence at once. A lane Rugg instead
        // starts its sequence in OnTriggered.
        if (isBoss)
        {
            this.transform.localPosition = new Vector3(0f, 0f, 0f);
            _delayTime = 0f;
            rockFlyHighLeft = 0f;
            rockFlyFrontLeft = 0f;
            skillMgr.startSkillSequence();
        }
        else
        {
            skillMgr.UseSkillCondition = true;
            _curMode = _skillMode;
            // Modes 1 and 3 start with the hammer attack, and modes 2 and 4 with the roll. Mode 0
            // leaves these unset here and picks them at random in doSkillAnimation.
            if (_curMode == 1 || _curMode == 3)
            {
                _attackAnimation = "Rugg_Run_Attack";
                _startRuggState = RuggState.Rugg_Attack;
                _attackAgainState = RuggState.Rugg_Attack_Again.ToString();
            }
            else if (_curMode == 2 || _curMode == 4)
            {
                _attackAnimation = "Rugg_Run_Roll";
                _startRuggState = RuggState.Rugg_Roll;
                _attackAgainState = RuggState.Rugg_Roll_Again.ToString();
            }
        }

        // A value of -1 marks the speed-back timer as inactive, which keeps the restore branch in
        // changeMaxSpeed from firing.
        if (skillMgr != null && skillMgr.UseSkillCondition)
        {
            SpeedBackTime = -1f;
        }
    }
    /// <summary>
    /// Sets the throw or attack state, then calls startEventCheck so AnimationEventManager watches
    /// the named state and its callbacks reach onSummonPrepared or onHammerPrepared.
    /// </summary>
    public override void doSkillAnimation(MRSkillType skillType)
    {
        if (skillType == MRSkillType.Summon_Rugg)
        {
            ChangeAnimatorState(RuggState.Rugg_Throw);
            if (isBoss)
            {
                _animationEventManager.startEventCheck("Base Layer.Rugg_Throw");
            }
            else
            {
                _animationEventManager.startEventCheck("Base Layer.Rugg_Run_Throw");
            }
        }
        else if (skillType == MRSkillType.Hammer)
        {
            // Mode 0 fills the sequence randomly. Random.Range(1, 10) yields 1 to 9, so 1–5 give
            // roll (2) and 6–9 give attack (1), about 5 rolls in 9.
            if (_skillMode == 0)
            {
                for (int i = 0; i < _allMode.Length; i++)
                {
                    _allMode[i] = UnityEngine.Random.Range(1, 10) <= 5 ? 2 : 1;
                }
                // The first entry chooses the current mode. Mode 0 also enters the repeat state
                // immediately, and an attack shows the player's warning.
                _curMode = _allMode[0];
                if (_curMode == 1)
                {
                    _attackAnimation = "Rugg_Run_Attack";
                    _startRuggState = RuggState.Rugg_Attack;
                    _attackAgainState = RuggState.Rugg_Attack_Again.ToString();
                    ChangeAnimatorState(RuggState.Rugg_Attack_Again);
                    _mainRunnerController.showWarning();
                }
                else if (_curMode == 2)
                {
                    _attackAnimation = "Rugg_Run_Roll";
                    _startRuggState = RuggState.Rugg_Roll;
                    _attackAgainState = RuggState.Rugg_Roll_Again.ToString();
                    ChangeAnimatorState(RuggState.Rugg_Roll_Again);
                }
            }
            else if (_skillMode == 3)
            {
                // Mode 3 alternates starting with attack: with four slots the sequence is 1, 2, 1,
                // 2.
                for (int i = 0; i < _allMode.Length; i++)
                {
                    _allMode[i] = (i % 2) + 1;
                }
                _curMode = _allMode[0];
                if (_curMode == 1)
                {
                    _attackAnimation = "Rugg_Run_Attack";
                    _startRuggState = RuggState.Rugg_Attack;
                    _attackAgainState = RuggState.Rugg_Attack_Again.ToString();
                    _mainRunnerController.showWarning();
                }
                else if (_curMode == 2)
                {
                    _attackAnimation = "Rugg_Run_Roll";
                    _startRuggState = RuggState.Rugg_Roll;
                    _attackAgainState = RuggState.Rugg_Roll_Again.ToString();
                }
            }
            else if (_skillMode == 4)
            {
                // Mode 4 is the opposite alternation: i = 0 gives ((0 + 1) % 2) + 1 = 2, then 1,
                // 2, 1.
                for (int i = 0; i < _allMode.Length; i++)
                {
                    _allMode[i] = ((i + 1) % 2) + 1;
                }
                _curMode = _allMode[0];
                if (_curMode == 1)
                {
                    _attackAnimation = "Rugg_Run_Attack";
                    _startRuggState = RuggState.Rugg_Attack;
                    _attackAgainState = RuggState.Rugg_Attack_Again.ToString();
                    _mainRunnerController.showWarning();
                }
                else if (_curMode == 2)
                {
                    _attackAnimation = "Rugg_Run_Roll";
                    _startRuggState = RuggState.Rugg_Roll;
                    _attackAgainState = RuggState.Rugg_Roll_Again.ToString();
                }

            }
            // A boss always watches the Rugg_Attack state, while a lane Rugg watches whichever run
            // animation the chosen mode selected.
            if (isBoss)
            {
                _animationEventManager.startEventCheck("Base Layer.Rugg_Attack");
            }
            else
            {
                _animationEventManager.startEventCheck("Base Layer." + _attackAnimation);
            }
        }
    }
    public override void OnJump()
    {
        jumpStartEffect();
    }
    /// <summary>
    /// Lifts the animator object 1.5 units over 0.4 s. iTween then calls jumpEndEffect by name on
    /// this object, which lowers it back over another 0.4 s, so a jump lasts 0.8 s.
    /// </summary>
    void jumpStartEffect()
    {
        iTween.MoveTo(_animator.gameObject, iTween.Hash("easeType", iTween.EaseType.linear, "time", 0.4f, "position", new Vector3(0f, 1.5f, 0f),
            "islocal", true, "onComplete", "jumpEndEffect", "onCompleteTarget", this.gameObject));
    }
    void jumpEndEffect()
    {
        iTween.MoveTo(_animator.gameObject, iTween.Hash("easeType", iTween.EaseType.linear, "time", 0.4f, "position", new Vector3(0f, 0f, 0f),
            "islocal", true));
    }
    void onJumpOver()
    {
    }

    /// <summary>
    /// Counters, rock timers and the skill manager are cleared, and every RuggState bool is turned
    /// off. A boss restarts its skill sequence immediately.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        _distance = 0f;
        _attackCount = 0;
        _executeCount = 0;
        _needAutoApplySpeed = true;
        if (skillMgr != null && skillMgr.UseSkillCondition)
        {
            SpeedBackTime = -1f;
        }
        rockFlyHighLeft = 0f;
        rockFlyFrontLeft = 0f;
        if (isBoss)
        {
            this.transform.localPosition = new Vector3(0f, 0f, 0f);
            _delayTime = 0f;
        }
        if (skillMgr != null)
        {
            skillMgr.Reset();
            if (isBoss)
            {
                skillMgr.startSkillSequence();
            }
        }
        // Clears every animator bool named after a RuggState value, so no state from the previous
        // run stays set.
        foreach (var value in Enum.GetValues(typeof(RuggState)))
        {
            _animator.SetBool(value.ToString(), false);
        }
        // Mode 0 has no case, so _startRuggState keeps its last value until doSkillAnimation picks
        // again.
        switch (_skillMode)
        {
            case 1:
            case 3:
                _startRuggState = RuggState.Rugg_Attack;
                break;
            case 2:
            case 4:
                _startRuggState = RuggState.Rugg_Roll;
                break;
        }
    }
    /// <summary>
    /// While _needAutoApplySpeed is set, the runner moves itself and this handler does nothing.
    /// Otherwise each forward step of the main runner is mirrored on the track, and for a boss it
    /// is only added to _distance.
    /// </summary>
    void onHandForwardInLine(float forwardLength)
    {
        if (_needAutoApplySpeed)
        {
            return;
        }
        if (_running)
        {
            if (!isBoss)
            {
                //单轨道直接底层移动量控制移动
                _runner.ForwardInTrackLine(_runner.MoveUtility, _runner.TrackLine, forwardLength, true);
                _runner.applyMove();
            }
            _distance += forwardLength;
        }
    }

    /// <summary>
    /// Called by the animation event. It shows the front rock, tweens it 5 units forward over
    /// rockFlyFrontTime, and sets the matching countdown so MRUpdate runs the skill logic when the
    /// rock arrives.
    /// </summary>
    void onSummonPrepared()
    {
        _animator.SetBool(RuggState.Rugg_Throw.ToString(), false);
        rockGOFront.transform.localPosition = new Vector3(0f, 0f, 0f);
        rockGOFront.SetActive(true);
        rockFlyFrontLeft = this.rockFlyFrontTime;
        iTween.MoveTo(rockGOFront, iTween.Hash("easeType", iTween.EaseType.linear, "time", this.rockFlyFrontTime, "delay", 0,
            "position", new Vector3(this.rockGOFront.transform.localPosition.x, this.rockGOFront.transform.localPosition.y, this.rockGOFront.transform.localPosition.z + 5f),
            "islocal", true));
    }
    /// <summary>
    /// Same as the front rock but for the high rock, which moves 50 units up and 5 forward over
    /// rockFlyHighTime. Its countdown only advances in MRUpdate once _executeEffect is set.
    /// </summary>
    void onHammerPrepared()
    {
        _animator.SetBool(_startRuggState.ToString(), false);
        rockGOHigh.transform.localPosition = new Vector3(0f, 0f, 0f);
        rockGOHigh.SetActive(true);
        rockFlyHighLeft = this.rockFlyHighTime;
        iTween.MoveTo(rockGOHigh, iTween.Hash("easeType", iTween.EaseType.linear, "time", this.rockFlyHighTime, "delay", 0,
            "position", new Vector3(this.rockGOHigh.transform.localPosition.x, this.rockGOHigh.transform.localPosition.y + 50f, this.rockGOHigh.transform.localPosition.z + 5f),
            "islocal", true));
    }



    /// <summary>
    /// A hit from the left plays the right-side big-damage state, and a hit from the right plays
    /// the left-side one, before the base death handling.
    /// </summary>
    protected override void handleDead()
    {
        if (_hurtFromLeft)
        {
            ChangeAnimatorState(RuggState.Rugg_Big_Damage_R);
        }
        else
        {
            ChangeAnimatorState(RuggState.Rugg_Big_Damage_L);
        }
        base.handleDead();
    }

    /// <summary>
    /// Snaps the model back to its local origin, starts the run animation, and sets both speeds to
    /// _runCloseSpeed with _isSkillClose on. changeMaxSpeed can then switch to MaxSpeed and arm the
    /// skill once the Rugg is close enough.
    /// </summary>
    public override void OnTriggered()
    {
        base.OnTriggered();
        _animator.gameObject.transform.localPosition = Vector3.zero;
        ChangeAnimatorState(RuggState.Rugg_Run);
        _animator.Play("Rugg_Run");
        _runner.Speed = _runner.MaxSpeed = _runCloseSpeed;
        _isSkillClose = true;
        skillMgr.startSkillSequence();
    }

    /// <summary>
    /// Empty override, so the base hit warning is not shown for Rugg.
    /// </summary>
    protected override void checkNeedShowHitWaring()
    {

    }

    /// <summary>
    /// Sets exactly one bool true by clearing every RuggState with integer value 0 to 9 except the
    /// target. This depends on the enum's values lying in 0–9. For example, Rugg_Dash leaves only
    /// the Rugg_Dash bool set.
    /// </summary>
    private void ChangeAnimatorState(RuggState state)
    {
        for (int i = 0; i <= 9; i++)
        {
            if ((int)state != i)
            {
                _animator.SetBool(((RuggState)i).ToString(), false);
            }
            else
            {
                _animator.SetBool(state.ToString(), true);
            }
        }

    }
    protected override void changeMaxSpeed()
    {
        float distanceDifference;
        if (_mainRunner != null || _runner != null)
        {
            if (!_isClose)
            {
                // Leaves skill-close mode once the moveLength gap falls below _skillCloseDistance,
                // and a distance of 0 disables this check. Speed returns to MaxSpeed, and a living
                // Rugg that uses skills arms the skill and enters its first attack or roll state.
                if (_skillCloseDistance != 0f && _isSkillClose && Mathf.Abs(_mainRunner.MoveUtility.moveLength - _runner.MoveUtility.moveLength) < _skillCloseDistance)
                {
                    _isSkillClose = false;
                    _runner.Speed = _runner.MaxSpeed = MaxSpeed;
                    if (!_isdead && skillMgr != null && skillMgr.UseSkillCondition)
                    {
                        _needDelay = true;
                        skillMgr.IsSkillCondition = skillMgr.UseSkillCondition;
                        ChangeAnimatorState(_startRuggState);
                    }
                }
                // At a gap under 6 units the runner switches to closeSpeed, if one is set, and
                // counts as close. For example, a gap of 4 with closeSpeed 10 sets both speeds to
                // 10.
                if (Mathf.Abs(_mainRunner.MoveUtility.moveLength - _runner.MoveUtility.moveLength) < 6f && _runner.MaxSpeed != closeSpeed && closeSpeed != 0f)
                {
                    _runner.Speed = _runner.MaxSpeed = closeSpeed;
                    _isClose = true;
                }
            }
            else if (!_isHurted && _isClose && _runner.Speed != MaxSpeed && _speedBackTime <= 0f && _speedBackTime != -1f)
            {
                // Reached when the Rugg is close, unhurt, and its speed-back timer has run out. A
                // timer of -1 is excluded, so the value set in MRStart blocks this restore.
                if (_runner.Speed != MaxSpeed && MaxSpeed != 0f)
                {
                    _runner.Speed = _runner.MaxSpeed = MaxSpeed;
                }
            }
            else if (!_isHurted && _isClose && _runner.Speed == MaxSpeed && _mainRunner.TrackLine.trackId != _runner.TrackLine.trackId)
            {
                // Close but on another track, so the Rugg slows to closeSpeed instead of keeping
                // MaxSpeed.
                _runner.Speed = _runner.MaxSpeed = closeSpeed;
            }
        }

        if (_mainRunner != null || _runner != null)
        {
            // While the player jumps on the same track, the Rugg adjusts its speed once it is past
            // RUNNERJUMPTIME of the jump animation. _isChangeSpeed stops this from repeating while
            // it stays set.
            if (!_isHurted && _isClose && !_isChangeSpeed && _mainRunner.TrackLine.trackId == _runner.TrackLine.trackId)
            {
                if (_mainRunnerController.State == MRRunnerState.RS_Jump || _mainRunnerController.State == MRRunnerState.RS_Jump_High)
                {
                    if (_mainRunnerController.RunnerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > RUNNERJUMPTIME)
                    {
                        // The gap is positive when the player is ahead. A gap of 3 restores
                        // MaxSpeed. A gap of 0.5 instead matches the player's speed and increments
                        // _speedBackTime, which turns -1 into 0 and so lets the restore branch
                        // above run on a later call.
                        distanceDifference = _mainRunner.MoveUtility.moveLength - _runner.MoveUtility.moveLength;
                        if (distanceDifference > 1f && distanceDifference < 6f && _runner.Speed != MaxSpeed)
                        {
                            _runner.Speed = MaxSpeed;
                        }
                        else if (distanceDifference >= 0f && distanceDifference <= 1f)
                        {
                            _speedBackTime++;
                            _runner.Speed = _mainRunner.Speed;
                            _isChangeSpeed = true;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Steps the lane Rugg through its attack sequence by polling the animator's layer 0 each frame
    /// while running.
    /// </summary>
    void animationStateCheck()
    {
        if (IsRunning)
        {
            // After the last attack, once the dash animation is playing, movement is handed back
            // to the runner and a 2-second speed-back timer starts.
            if (skillMgr.UseSkillCondition && _attackCount >= skillMgr.TotalSkillCount)
            {
                if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Rugg_Dash") && !_needAutoApplySpeed)
                {
                    SpeedBackTime = 2f;
                    _needAutoApplySpeed = true;
                }
            }
            // Each time the Run bool is off during an attack or roll clip, the state switches back
            // to run and the attack is counted. When the count reaches TotalSkillCount, the next
            // state is the dash.
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Rugg_Run_Attack") || _animator.GetCurrentAnimatorStateInfo(0).IsName("Rugg_Run_Roll"))
            {
                if (_attackCount < skillMgr.TotalSkillCount && !_animator.GetBool(RuggState.Rugg_Run.ToString()))
                {
                    ChangeAnimatorState(RuggState.Rugg_Run);
                    _attackCount++;
                }
                if (_attackCount >= skillMgr.TotalSkillCount)
                {
                    ChangeAnimatorState(RuggState.Rugg_Dash);
                }
            }
            // The effect fires 10% into the attack clip or 40% into the roll clip. Requiring
            // _executeCount to be behind _attackCount keeps one attack from firing twice. For
            // example, with _attackCount 2 and _executeCount 1, both _executeCount and _skillIndex
            // become 2.
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Rugg_Run_Attack") && _animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.1f ||
                _animator.GetCurrentAnimatorStateInfo(0).IsName("Rugg_Run_Roll") && _animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.4f)
            {
                if (!_executeEffect && _executeCount < _attackCount)
                {
                    _skillIndex = _executeCount = _attackCount;
                    _executeEffect = true;
                }
            }
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Rugg_Run"))
            {
                if (!_effectSkill)
                {
                    // Flags _effectSkill when the animator is mid-transition from run into an
                    // attack or roll with any repeat bool set.
                    if (_animator.GetNextAnimatorStateInfo(0).IsName("Rugg_Run_Attack") ||
                        _animator.GetNextAnimatorStateInfo(0).IsName("Rugg_Run_Roll"))
                    {
                        if (_animator.IsInTransition(0))
                        {
                            if (_animator.GetBool(_attackAgainState) || _animator.GetBool(RuggState.Rugg_Attack_Again.ToString()) ||
                                _animator.GetBool(RuggState.Rugg_Roll_Again.ToString()))
                            {
                                _effectSkill = true;
                            }
                        }
                    }
                }
                // Once a full run loop has finished (normalizedTime above 1) after at least one
                // attack, and no repeat is pending, modes 0, 3 and 4 take the next mode from
                // _allMode. That entry is indexed by the attack count, and the animation is
                // switched if it differs.
                if (_animator.GetBool(RuggState.Rugg_Run.ToString()) && _attackCount > 0 && !_animator.GetBool(_attackAgainState) && !_animator.GetBool(RuggState.Rugg_Attack_Again.ToString())
                    && !_animator.GetBool(RuggState.Rugg_Roll_Again.ToString()))
                {
                    if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f)
                    {
                        if (_skillMode == 0 || _skillMode == 3 || _skillMode == 4)
                        {
                            if (_curMode != _allMode[_attackCount])
                            {
                                _curMode = _allMode[_attackCount];
                                if (_curMode == 1)
                                {
                                    _attackAnimation = "Rugg_Run_Attack";
                                    _startRuggState = RuggState.Rugg_Attack;
                                    _attackAgainState = RuggState.Rugg_Attack_Again.ToString();
                                    ChangeAnimatorState(RuggState.Rugg_Attack_Again);
                                }
                                else if (_curMode == 2)
                                {
                                    _attackAnimation = "Rugg_Run_Roll";
                                    _startRuggState = RuggState.Rugg_Roll;
                                    _attackAgainState = RuggState.Rugg_Roll_Again.ToString();
                                    ChangeAnimatorState(RuggState.Rugg_Roll_Again);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// The timers run before animationStateCheck and the base update, so a landing rock's skill
    /// logic executes in the same frame its countdown passes zero.
    /// </summary>
    protected override void MRUpdate()
    {
        if (rockFlyHighLeft > 0)
        {
            // The high rock only counts down after the attack's effect frame has set
            // _executeEffect, in mode 1 or 2.
            if (_curMode == 1)
            {
                if (_executeEffect)
                {
                    rockFlyHighLeft -= Time.deltaTime;
                    if (rockFlyHighLeft < 0)
                    {
                        // The rock's hit is the current skill's doLogic. Afterwards the rock is
                        // returned to its mount and hidden for the next throw.
                        skillMgr.currentSkill.doLogic();
                        rockFlyHighLeft = 0;
                        if (rockGOHigh != null && rockGOHigh.activeSelf)
                        {
                            rockGOHigh.transform.localPosition = Vector3.zero;
                            rockGOHigh.SetActive(false);
                        }
                    }
                }
            }
            else if (_curMode == 2)
            {
                if (_executeEffect)
                {
                    rockFlyHighLeft -= Time.deltaTime;
                    if (rockFlyHighLeft < 0)
                    {
                        skillMgr.currentSkill.doLogic();
                        rockFlyHighLeft = 0;
                        if (rockGOHigh != null && rockGOHigh.activeSelf)
                        {
                            rockGOHigh.transform.localPosition = Vector3.zero;
                            rockGOHigh.SetActive(false);
                        }
                    }
                }
            }
        }
        // The front rock's countdown advances as soon as onSummonPrepared sets it, with no
        // _executeEffect check.
        if (rockFlyFrontLeft > 0)
        {
            rockFlyFrontLeft -= Time.deltaTime;
            if (rockFlyFrontLeft < 0)
            {
                skillMgr.currentSkill.doLogic();
                rockFlyFrontLeft = 0;
                if (rockGOFront != null && rockGOFront.activeSelf)
                {
                    rockGOFront.transform.localPosition = Vector3.zero;
                    rockGOFront.SetActive(false);
                }
            }
        }

        animationStateCheck();

        base.MRUpdate();
        // A dead boss is set active again on every update.
        if (isBoss)
        {
            if (IsDead)
            {
                this.gameObject.SetActive(true);
            }

        }
    }
    /// <summary>
    /// Entering sky mode while running resets the Rugg and hides it.
    /// </summary>
    protected override void ChangeStateBySceneMode(MRRaceState raceState)
    {
        base.ChangeStateBySceneMode(raceState);
        if (IsRunning && raceState == MRRaceState.SkyMode)
        {
            this.Reset();
            this.gameObject.SetActive(false);
        }
    }
}
