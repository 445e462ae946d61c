/*
 * Sends a firewall down a fixed track for a set time and then ends the skill. doLogic positions
 * the wall relative to the skill user and starts its controller, MRUpdate counts the time down,
 * and when it runs out Reset clears the wall before skillFnish hands off.
 */
using UnityEngine;

public class MRSkillFireWall : MRSkillBase
{
    private GameObject _firewall;
    private MRFireWallController _controller;

    private float _moveLeftTime;
	public float _moveTime = 1;

    public float beforeBossDistance = 10;
    /// <summary>
    /// Every wall cast uses track 2.
    /// </summary>
    private int skillTrackId = 2;
    public override void MRStart()
    {
        // The wall is found among the siblings under this object's parent, not under this object
        // itself.
        _firewall = MRHelper.FindInChildren(transform.parent.gameObject, "firewall");
        _controller = _firewall.GetComponent<MRFireWallController>();

        skillType = MRSkillType.FireWall;
        base.MRStart();
    }

    public override void MRUpdate()
    {
        if (_moveLeftTime > 0)
        {
            _moveLeftTime -= Time.deltaTime;

            if (_moveLeftTime <= 0)
            {
                Reset();
                skillFnish();
            }
        }

        base.MRUpdate();
    }

    public override void Reset()
    {
        _moveLeftTime = 0;
        _controller.Reset();

        base.Reset();
    }

    public override void excute()
    {
        base.excute();
    }

    public override void doLogic()
    {
        float distance = skillUser.Distance() + beforeBossDistance;
        // A negative distance is clamped to 0 so the wall never starts behind the boss.
        distance = distance > 0 ? distance : 0;

        _controller.Reset();
        _controller.ForwardLength = distance;
        _controller.trackId = skillTrackId;
        _controller.StartNow(_skillRate);
        // A higher skill rate gives a shorter run: a rate of 1 gives 1 s and a rate of 0.5 gives
        // 1.5 s when _moveTime is 1.
        _moveLeftTime = _moveTime*(2.0f-_skillRate);
        base.doLogic();
    }
}
