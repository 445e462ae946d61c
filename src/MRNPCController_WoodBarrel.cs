/*
 * Controls a barrel obstacle that crosses the track. It plays all its animations on start and
 * cannot be attacked. Each frame while running it applies speed, checks whether to disappear and
 * counts down to handleDispear.
 */
using UnityEngine;

public class MRNPCController_WoodBarrel : MRNPCControllerCross
{
    public override void StartSprint()
    {
        waitTime -= Time.deltaTime;
    }

    public override void StartAnimation()
    {
        _canBeAttacked = false;
        foreach (var item in _animation)
        {
            item.Play();
        }
    }

    protected override void MRUpdate()
    {
        if (_runner == null)
        {
            return;
        }
        if (_running)
        {
            if (_needAutoApplySpeed)
            {
                _runner.ApplySpeed();
            }
            checkDisappearCross();
            // The disappear countdown fires handleDispear once and is then held at zero.
            if (_dispearTime > 0f)
            {
                _dispearTime -= Time.deltaTime;
                if (_dispearTime <= 0f)
                {
                    _dispearTime = 0f;
                    handleDispear();
                }
            }
        }
        checkDelayShow();
    }
}
