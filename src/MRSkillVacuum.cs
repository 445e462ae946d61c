/*
 * Boss skill for MRBossGruppy that pulls the runner to the boss and then throws it back. doLogic
 * starts doVacuum, which waits attackTime, pulls the runner to the boss over vacuumTime and calls
 * the boss's toAttack. The boss's attacked event then runs doAttack, which flies the runner back
 * over flightTime and hurts it. Boss damage cuts the wait short, while Interruped or a reset
 * during inhale stops the sequence after the wait.
 */
using UnityEngine;
using System.Collections;

public class MRSkillVacuum : MRSkillBase
{
    public float attackTime = 5f;
    public float vacuumTime = 2f;
    public float flightTime = 1f;

    public float attackLeftTime;
    public float vacuumLeftTime;
    public float flightLeftTime;

    private Vector3 LastPosi;
    private MRRunnerController _mainRunnerController;
    private MRRunner _runner;
    private Transform RunnerTrans;

    public bool isReset;

    public override void MRStart()
    {
        skillType = MRSkillType.Vacuum;
        base.MRStart();
        CDTime = 10f;
        interrupt = false;

        _mainRunnerController = MRScene.Instance.GetMainRunnerController();
        _runner = _mainRunnerController.Runner;
        RunnerTrans = _mainRunnerController.transform;

        (skillUser as MRBossGruppy).handGruppyAttacked += onGruppyAttacked;
        (skillUser as MRBossGruppy).handGruppyDamaged += onGruppyDamaged;
        (skillUser as MRBossGruppy).handGruppyDashed += onGruppyDashed;
    }
    public override void MRUpdate()
    {
        base.MRUpdate();
    }

    private void onGruppyAttacked()
    {
        StartCoroutine(doAttack());
        if ((skillUser as MRBossGruppy)._currentState == MRBossGruppy.GruppyState.Gruppy_Attack)
        {
            skillFnish();
        }
    }
    private void onGruppyDamaged()
    {//攻击时引擎受到攻击，不进行攻击
        attackLeftTime = 0;
    }
    private void onGruppyDashed()
    {
        skillFnish();
    }

    //无限的虚空（抓住玩家并且一点点将玩家从虚空吸走）
    IEnumerator doAttack()
    {
        flightLeftTime = flightTime;
        //1/2*g*t^2 = y，求g
        float g = 50;
        float speedy = 0.5f * g * flightTime;
        while (flightLeftTime > 0)
        {
            flightLeftTime -= Time.deltaTime;
            speedy -= g * Time.deltaTime;
            // Horizontal speed is the remaining offset to LastPosi divided by the remaining time,
            // so the runner converges on the spot it was pulled from.
            float speedx = (LastPosi.x - RunnerTrans.position.x) / flightLeftTime;
            float speedz = (LastPosi.z - RunnerTrans.position.z) / flightLeftTime;
            RunnerTrans.Translate(new Vector3(speedx, speedy, speedz) * Time.deltaTime);
            yield return null;
        }
        // The runner is then snapped onto its track at its current forward length before it
        // recovers.
        LastPosi = _runner.GetForWardPosi(_runner.MoveUtility, _runner.TrackLine.TrackSpline, _runner.ForwardLength);
        RunnerTrans.position = LastPosi;
        _mainRunnerController.RunnerRecover();

        if (!interrupt)
            _mainRunnerController.Hurt(MRRunnerState.RS_HurtFromLeft_Huge, null);
    }

    public override void Reset()
    {
        // Records whether the boss was mid-inhale, so doVacuum stops after its wait instead of
        // pulling.
        if ((skillUser as MRBossGruppy)._currentState == MRBossGruppy.GruppyState.Gruppy_Inhale)
        {//技能终止问题
            isReset = true;
        }
        else
        {
            isReset = false;
        }
        base.Reset();
        canCD = true;
    }

    public override void doLogic()
    {
        interrupt = false;
        StartCoroutine(doVacuum());
        base.doLogic();
    }
    public override void Interruped()
    {
        interrupt = true;

        _cdInTime = CDTime;
        isSkillFinished = true;
        canCD = true;
    }

    IEnumerator doVacuum()
    {
        attackLeftTime = attackTime;
        while (attackLeftTime > 0)
        {
            attackLeftTime -= Time.deltaTime;
            yield return null;
        }
        if (interrupt)
        {
            interrupt = false;
            yield break;
        }
        if (isReset)
        {
            isReset = false;
            yield break;
        }
        if (!interrupt)
            (skillUser as MRBossGruppy).toVacuum();
        
        _mainRunnerController.RunnerVacuumed();
        vacuumLeftTime = vacuumTime;
        LastPosi = RunnerTrans.position;
        while (vacuumLeftTime > 0)
        {
            // Speed is the remaining offset to the boss divided by the remaining time, so the
            // runner reaches about the boss's position when vacuumTime runs out; for example, 4
            // units away with 2 s left gives 2 units per second.
            Vector3 speed = (base.transform.position - RunnerTrans.position) / vacuumLeftTime;
            vacuumLeftTime -= Time.deltaTime;
            RunnerTrans.Translate(speed * Time.deltaTime);
            yield return null;
        }

        if (!interrupt)
            (skillUser as MRBossGruppy).toAttack();
        else onGruppyAttacked();
    }
}
