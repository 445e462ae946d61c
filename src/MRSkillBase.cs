using UnityEngine;

/// <summary>
/// Base of every skill component. A cast goes excute (only when the cooldown is over, a boss's cast
/// otherwise waiting for it; a skill that must not be cast again while it runs says so in its own
/// excute) then doLogic; skillFnish ends it, tells the user (the ISkillUser beside the SkillManager,
/// handed to it at MRStart) and starts the cooldown: _cdInTime counts up to CDTime. A boss's skill
/// (its SkillManager's user type Normal) then hands the sequence on to the next, as FireRain,
/// FireStorm and Thorn do in their own skillFnish. The component updates itself once started,
/// except while the scene is paused.
/// </summary>
public abstract class MRSkillBase : MonoBehaviour
{
	public MRSkillType skillType;
	public float Duration = 5f;
	public float CDTime;
	public float curduration;
	public float _cdInTime;
	public bool canCD;
	public bool isSkillFinished = true;
	public bool canNextSkill;
	public bool interrupt;
	public bool isStrengthen;
	public bool IsExtraSkill;
	public int extraSkillCount;
	public int SkillValue;
	public int EffectValue;
	public float EffectDuration;
	protected float _skillRate = 1f;
	protected float _ownRate;
	protected bool _useEndConditon;
	private SkillManager _skillMgr;
	private bool _started;
	private bool _castWhenCooled;

	protected SkillManager skillMgr { get { return _skillMgr != null ? _skillMgr : (_skillMgr = GetComponent<SkillManager>()); } }
	protected ISkillUser skillUser { get { return skillMgr != null ? skillMgr.SkillUser : null; } }
	public float SkillRate { get { return _skillRate; } set { _skillRate = value; } }
	public float OwnRate { get { return _ownRate; } set { _ownRate = value; } }
	public virtual int UsageCount { get { return 0; } }

	public virtual void MRStart()
	{
		_started = true;
		_cdInTime = CDTime;
		if (skillMgr != null && skillMgr.SkillUser == null)
		{
			skillMgr.SkillUser = GetComponent<ISkillUser>();
		}
	}

	public virtual void MRUpdate()
	{
		if (canCD)
		{
			_cdInTime += Time.deltaTime;
			if (_cdInTime >= CDTime)
			{
				_cdInTime = CDTime;
				canCD = false;
				if (_castWhenCooled && skillMgr.currentSkill == this && MRScene.Instance.State == MRRaceState.InRace)
				{
					excute();
				}
			}
		}
	}

	public virtual void Reset()
	{
		isSkillFinished = true;
		canCD = false;
		interrupt = false;
		curduration = 0f;
		_cdInTime = CDTime;
	}

	public virtual void ResetData()
	{
		_skillRate = 1f;
		_ownRate = 0f;
	}

	public virtual void InitSkillData()
	{
	}

	public virtual void excute()
	{
		// A boss's sequence that reaches the skill while it cools down casts it when the cooldown is over.
		_castWhenCooled = canCD && skillMgr != null && skillMgr.userType == MRSkillUserType.Normal;
		if (!canCD)
		{
			doLogic();
		}
	}

	public virtual void doLogic()
	{
		isSkillFinished = false;
		interrupt = false;
	}

	public virtual void skillFnish()
	{
		isSkillFinished = true;
		canCD = CDTime > 0f;
		_cdInTime = 0f;
		if (skillUser != null)
		{
			skillUser.doSkillFinish(skillType);
		}
		if (skillMgr != null && skillMgr.userType == MRSkillUserType.Normal)
		{
			canNextSkill = true;
			skillMgr.nextSkill();
		}
	}

	public virtual void Interruped()
	{
		interrupt = true;
	}

	public virtual bool IsSkillEffectOn()
	{
		return !isSkillFinished;
	}

	public virtual bool CheckStrengthenSkill()
	{
		return isStrengthen;
	}

	/// <summary>
	/// A shop ability upgraded to the highest level in the skill level table is strengthened.
	/// </summary>
	protected void InitSkillByLevel()
	{
		MRShopAbilityProfile profile = MRData.Instance.UserProfile.GetCurAbilityProfile();
		isStrengthen = profile != null && SkillLevelInfoMgr.SkillMaxLevel > 0 && profile.level >= SkillLevelInfoMgr.SkillMaxLevel;
	}

	/// <summary>
	/// The player's talent (the current monster's) when it is of this skill, else null.
	/// </summary>
	protected TalentBaseInfo GetSkillTalent()
	{
		TalentBaseInfo talent = MRData.Instance.UserProfile.GetCurTakentInfo();
		return talent != null && talent.Info.SType == skillType ? talent : null;
	}

	void Update()
	{
		if (!_started || (MRScene.Instance != null && (MRScene.Instance.GamePause || MRScene.Instance.Paused)))
		{
			return;
		}
		MRUpdate();
	}
}
