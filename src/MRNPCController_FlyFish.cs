/*
 * Runs a flying-fish NPC on the cross controller that cannot be attacked. Its update replaces the
 * base one: while running it applies speed if needed, checks cross disappearance and counts
 * _dispearTime down to handleDispear, and it always checks delayed showing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MRNPCController_FlyFish : MRNPCControllerCross {

    private Animation _animationFlyFish;
    public override void MRStart()
    {
        base.MRStart();

        _canBeAttacked = false;
        _animationFlyFish = MRHelper.FindInChildren(gameObject, "Trk05_Com_flyfish_attack").GetComponent<Animation>();

    }

    public override void StartSprint()
    {
        // Sprinting only wears down waitTime by the frame time.
        waitTime -= Time.deltaTime;
    }

    protected override void MRUpdate()
    {
        if (_runner == null)
            return;

        if (_running)
        {
            if (_needAutoApplySpeed)
            {
                _runner.ApplySpeed();
            }

            checkDisappearCross();

            if (_dispearTime > 0)
            {
                _dispearTime -= Time.deltaTime;
                if (_dispearTime <= 0)
                {
                    // Clamping to zero stops the countdown, so handleDispear runs once per
                    // countdown.
                    _dispearTime = 0;
                    handleDispear();
                }
            }
        }
        checkDelayShow();
    }

    public override void Reset()
    {
        base.Reset();
    }

    IEnumerator ThrowBomb()
    {
        // Waits 1.2 seconds, then spawns a pickup chaser through its own coroutine with count 1
        // and id 138.
        yield return new WaitForSeconds(1.2f);
        StartCoroutine(GeneratePickupChaser(1, 138));
    }
}
