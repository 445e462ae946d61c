/*
 * Makes the runner a ghost for Duration seconds. doLogic turns IsGhost on and sets the timer, or
 * adds to it if time is still left. MRUpdate counts the time down, then clears IsGhost and
 * finishes the skill, while Reset clears both at once.
 */
using UnityEngine;

public class MRSkillGhost : MRSkillBase
{
    private MRRunner _runner;
    private MRRunnerController _runnerController;

    public override void MRStart()
    {
        skillType = MRSkillType.Ghost;
        _runner = GetComponent<MRRunner>();
        _runnerController = _runner.GetController();
        base.MRStart();
    }

    public override void MRUpdate()
    {
        if (curduration > 0)
        {
            curduration -= Time.deltaTime;
            if (curduration <= 0)
            {
                _runnerController.IsGhost = false;

                skillFnish();
            }
        }
        base.MRUpdate();
    }

    public override void Reset()
    {
        curduration = 0;
        _runnerController.IsGhost = false;
        base.Reset();
    }

    public override void excute()
    {
        // A new cast is refused until the previous one has finished.
        if (!isSkillFinished)
        {
            return;
        }

        base.excute();
    }

    public override void doLogic()
    {
        if (curduration <= 0)
        {
            curduration = Duration;
        }
        else
        {
            // Time still left is extended rather than replaced, so effects stack.
            curduration += Duration;
        }

        _runnerController.IsGhost = true;

        base.doLogic();
    }
}
