/*
 * Sends a wave along track 2 from behind the runner. MRStart builds one main wave and
 * ControllerCount extra waves, all parked at y -200, and excute spends a charge of the shop
 * ability. doLogic launches either the single main wave or, when CheckStrengthenSkill holds, the
 * extra waves staggered along the track. It then starts the duration, which MRUpdate counts down
 * to skillFnish.
 */
using System.Collections.Generic;
using UnityEngine;

public class MRSkillTsunami : MRSkillBase
{
    private GameObject _wall;
    private GameObject _tsunamiRes;
    private MRTsunamiController _controller;
    private List<MRTsunamiController> _controllers = new List<MRTsunamiController>();

    public float behindPlayerDistance = 40f;
    private int skillTrackId = 2;

    private float _distance;
    private MRShopAbilityProfile CurAbility;

    /// <summary>
    /// Number of staggered waves used by the strengthened form.
    /// </summary>
    private const int ControllerCount = 2;

    public override void MRStart()
    {
        skillType = MRSkillType.Tsunami;
        CDTime = 5f;
        _wall = new GameObject("Tsunami");
        _wall.transform.parent = gameObject.transform.parent;
        _wall.transform.localPosition = new Vector3(0, -200, 0);
        _wall.transform.localRotation = new Quaternion(0, 0, 0, 0);
        _wall.transform.localScale = Vector3.one;
		_wall.tag = "Tsunami";

        _controller = _wall.AddComponent<MRTsunamiController>();
		_controller.MRStart ();
        _controller.trackId = skillTrackId;

        for (int i = 0; i < ControllerCount; i++)
        {
            GameObject go = new GameObject("Tsunami" + i);
            go.transform.parent = gameObject.transform.parent;
            go.transform.localPosition = new Vector3(0, -200, 0);
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            go.tag = "Tsunami";
            MRTsunamiController controller = go.AddComponent<MRTsunamiController>();
            controller.MRStart();
            controller.trackId = skillTrackId;

            _controllers.Add(controller);
        }

        CurAbility = Singleton<MRData>.Instance.UserProfile.GetCurAbilityProfile();
        if (CurAbility == null)
        {
            CurAbility = new MRShopAbilityProfile();
        }
        base.MRStart();
        InitSkillByLevel();
    }

    public override void MRUpdate ()
    {
		if (curduration > 0)
		{
			curduration -= Time.deltaTime;
			
			if (curduration <= 0)
			{
				//对效果进行处理
				//恢复效果
				skillFnish();
			}
		}
		
		base.MRUpdate ();
	}

    public override void Reset()
    {
        _controller.Reset();
        for (int i = 0; i < _controllers.Count; i++)
        {
            _controllers[i].Reset();
        }

        base.Reset();
    }

    /// <summary>
    /// Level data sets each wave's HurtCount from SkillValue and the gap between strengthened waves
    /// from EffectValue.
    /// </summary>
    public override void InitSkillData()
    {
        _controller.HurtCount = SkillValue;
        for (int i = 0; i < _controllers.Count; i++)
        {
            _controllers[i].HurtCount = SkillValue;
        }
        _distance = EffectValue;
    }

    public override void excute()
    {
        // A charge is spent only when the previous use has finished and a charge remains.
        if (!isSkillFinished || CurAbility.count <= 0)
        {
            return;
        }
        CurAbility.count--;
        base.excute();
    }
	
	public override void doLogic ()
	{
        if (CheckStrengthenSkill())
        {
            for (int i = 0; i < _controllers.Count; i++)
            {
				// Wave i starts behindPlayerDistance plus i gaps behind the user, clamped at zero.
				// At distance 100 with a gap of 15, wave 0 starts at 60 and wave 1 at 45; at
				// distance 30 both start at 0.
				float forwardLength =skillUser.Distance() - behindPlayerDistance - _distance*i;
				forwardLength = (forwardLength > 0 ? forwardLength : 0);
                // Each wave is reset before its start length and track are set, so a wave still
                // running from an earlier use starts over.
                _controllers[i].Reset();
                _controllers[i].ForwardLength = forwardLength;
                _controllers[i].trackId = skillTrackId;
                _controllers[i].StartNow();
            }
        }
        else
        {
			float forwardLength =skillUser.Distance() - behindPlayerDistance;
			forwardLength = (forwardLength > 0 ? forwardLength : 0);
			_controller.Reset();
			_controller.ForwardLength = forwardLength;
            _controller.trackId = skillTrackId;
            _controller.StartNow();
        }
		
		curduration = Duration;
		
		base.doLogic ();
	}
}
