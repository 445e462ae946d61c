/*
 * Saved state of one owned monster: level and stat levels, a fatigue pool that refills one point
 * per recovery interval, a rest timer after levelling up, and a stamina bar drained and refilled
 * each frame during play. Tuning values come from the monster, level and stamina info managers
 * through the three Get properties. Fatigue timing is held in recoverendtime as a long from
 * MRGameUtility.GetUTCTime and compared with UnbiasedTime, as is the rest timer, while stamina
 * timing uses DateTime.Now. Level-ups and use counts also update the user profile and analytics
 * singletons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MRMonsterProfile
{
    public int MonsterID;
    public int MonsterModel;
    /// <summary>
    /// One ownership flag per model slot, with only the first model owned at start; MonsterModel
    /// indexes the info's ModelList.
    /// </summary>
    public bool[] buyMonsterModel = new bool[3] { true, false, false };
    public bool CanLevelUp;
    /// <summary>
    /// True while resting after a level-up; LevelUp sets it from its rest argument and RecoverRest
    /// clears it.
    /// </summary>
    public bool InExercise;
    public int Level;
    public int Experience;
    public int PreLevel;
    public int PreExperience;
    public MonsterState State;
	/// <summary>
	/// Fatigue points available; ConsumeFatigue spends one, while RecoverFatigue, AddFatigue and
	/// RecoverFatigueByGold each add one.
	/// </summary>
	public int currentfatigue;
	public int currentfatigueLimit = 5;
    public float currentstamina; //current stamina;
    /// <summary>
    /// Drained alongside currentstamina during a dash; once it is zero or below, further Dash calls
    /// fail.
    /// </summary>
    public float targetStamina;
    /// <summary>
    /// Floor for dash drain that RecoverEnergy and RecoverStamina only raise to the highest whole
    /// stamina reached; RecoverAllStamina resets it to the unscaled maximum.
    /// </summary>
    public int staminaCount;

    public int StrengthLevel = 1;
    public int StaminaLevel = 1;
    public int HealthLevel = 1;
    public int RecordLevel = 1;
    public bool needRecoverStamina = true;

	public bool canRecover;
    public int LevelUpPoint;
	public int EquipSkill;
	/// <summary>
	/// Deadline for the next fatigue point as a GetUTCTime long; GetFatigueFullTime treats zero as
	/// no timer set.
	/// </summary>
	public long recoverendtime;
    /// <summary>
    /// Earliest DateTime.Now at which RecoverEnergy may start refilling stamina.
    /// </summary>
    public DateTime staminarecover;
    public int UseCount;

    /// <summary>
    /// Private but included in Unity serialisation; all reads and writes go through RestEndTime.
    /// </summary>
    [SerializeField]
    private long restEndTime;

    public MRMonsterProfile()
    {
    }
    /// <summary>
    /// The fatigue limit must be set before RecoverAllFatigue copies it into currentfatigue, and
    /// StaminaLevel must be 1 before RecoverAllStamina looks up its stamina info.
    /// </summary>
    public MRMonsterProfile(int id)
    {
        MonsterID = id;
        MonsterModel = 0;
        CanLevelUp = false;
        InExercise = false;
        Level = 1;
        PreLevel = 1;
        Experience = 0;
        PreExperience = 0;
        StrengthLevel = 1;
        StaminaLevel = 1;
        HealthLevel = 1;
        LevelUpPoint = 0;
		currentfatigueLimit = MonsterInfoMgr.GetInstance().getInfoById (id).StartFatigue;
		RecoverAllFatigue ();
		RecoverAllStamina ();
        RecoverAllRest();
    }

    /// <summary>
    /// Stored as a file-time long so that it serialises; the value is read back as local time,
    /// comparable with UnbiasedTime.Instance.Now().
    /// </summary>
    public DateTime RestEndTime
    {
        get { return DateTime.FromFileTime(this.restEndTime); }
        set { this.restEndTime = value.ToFileTimeUtc(); }
    }

    /// <summary>
    /// Raises the level and all three stat levels by one, refills fatigue at the new limit and adds
    /// the given points. InExercise takes the value of rest either way, but only with rest true is
    /// a rest timer started. The logged old level is Level-1, which holds because Level was
    /// incremented exactly once above.
    /// </summary>
    public void LevelUp(int point, bool rest = true)
    {
        CanLevelUp = false;
        InExercise = rest;
        Level++;
        StrengthLevel++;
        StaminaLevel++;
        HealthLevel++;
		// Must follow Level++ so the threshold scan sees the new level, and precede
		// RecoverAllFatigue so the refill uses the raised limit.
		AddFatigueLimit ();
		RecoverAllFatigue ();
        LevelUpPoint += point;
        if (rest)
        {
            // The rest length comes from GetMonsterLevelInfo, which reads the already incremented
            // Level.
            this.RestForLevelUp();
        }
		Singleton<MRData>.Instance.UserProfile.SetFavoriteMonsterInfo();

        Dictionary<string, string> parms = new Dictionary<string, string>()
        {
            { "old_level", (Level-1).ToString() },
            { "new_level", Level.ToString() },
            { "monster_id", MonsterID.ToString() },
        };
        Singleton<MRAnalytics>.Instance.LogEvent("monster_level_up", parms);
        Singleton<MRAnalytics>.Instance.LogEvent(EventName.monster + EventName.levelup + Level);
	}

    public void RestForLevelUp()
    {
        MonsterLevelInfo info = GetMonsterLevelInfo;
        // For example, a timeCost of 600 puts the end ten minutes after the unbiased now.
        this.RestEndTime = UnbiasedTime.Instance.Now().AddSeconds((double)info.timeCost);
    }

    public bool RecoverRestSign()
    {
        // True strictly after the end time, whatever InExercise is; ReadyToRecoverRest instead
        // also accepts the exact end instant but requires InExercise.
        return DateTime.Compare(UnbiasedTime.Instance.Now(), this.RestEndTime) > 0;
    }

    public bool RecoverRest()
    {
        // Needs exercise, an expired timer and a connection; otherwise InExercise stays set and
        // the call returns false.
        if (this.InExercise && DateTime.Compare(UnbiasedTime.Instance.Now(), this.RestEndTime) > 0 && CALVINEX.NetworkUtility.HasInternet())
        {
            this.InExercise = false;
            return true;
        }
        return false;
    }

    public bool RecoverRestByCrystal()
    {
        return true;
    }
    public int GetFatigueFullTime()
    {
		// Seconds until fatigue is full: what is left on the running point plus one whole interval
		// per further missing point. For example, fatigue 2 of 5, 30 seconds left and an interval
		// of 100: the loop runs for 3 and 4, giving 30 + 200 = 230.
		if (IsFatigueFull || this.recoverendtime == 0)
		{
			return 0;
		}
		DateTime rendtime = CALVINEX.MRGameUtility.GetFromUTCTime(recoverendtime);
		double time = (rendtime - UnbiasedTime.Instance.Now()).TotalSeconds;
		int fatigue = this.currentfatigue + 1;
		MonsterInfo mninfo1 = GetMonsterInfo;
		for (; fatigue < this.currentfatigueLimit; fatigue++)
		{
			time += mninfo1.Recovertime[0];
		}
		
		return (int)time;
    }

	/// <summary>
	/// Recomputes the limit as StartFatigue plus the 1-based index of the highest FatigueLevel
	/// threshold reached, capped at Fatiguelimit; thresholds {5, 10, 20} and Level 12 give index 2.
	/// The scan stops at the first threshold met from the top.
	/// </summary>
	public void CheckFatigueLimit(){
		MonsterInfo mninfo = GetMonsterInfo;
		int level = 0;
		for (int i = mninfo.FatigueLevel.Length - 1; i >= 0; i--)
		{
			if (this.Level >= mninfo.FatigueLevel[i])
			{
				level = i + 1;
				break;
			}
		}
		// Rewrites and saves whenever the stored limit is over the cap or differs from
		// StartFatigue plus level; otherwise nothing is written.
		if (currentfatigueLimit > mninfo.Fatiguelimit || currentfatigueLimit != (mninfo.StartFatigue + level))
		{
			currentfatigueLimit = mninfo.StartFatigue + level;
			if (currentfatigueLimit > mninfo.Fatiguelimit)
			{
				currentfatigueLimit = mninfo.Fatiguelimit;
			}
			Singleton<MRData>.Instance.UserProfile.saveCharacterProfilesToStorage();
		}
	}

	// cost a fatigue
	public bool ConsumeFatigue()
	{
		if (this.currentfatigue <= 0)
		{
			return false;
		}
		MonsterInfo mninfo = GetMonsterInfo;
		// The timer starts only when spending from a full pool; below full the running timer is
		// kept, so points keep returning on the original schedule.
		if (this.currentfatigue == this.currentfatigueLimit)
		{
			recoverendtime = CALVINEX.MRGameUtility.GetUTCTime(UnbiasedTime.Instance.Now().AddSeconds(mninfo.Recovertime[0]));
		}
		this.currentfatigue--;
		return true;
	}
	
	public bool RecoverFatigueSign()
	{
		// Unlike RecoverFatigue, this ignores the pool level and needRecoverStamina.
		if (DateTime.Compare(UnbiasedTime.Instance.Now(), CALVINEX.MRGameUtility.GetFromUTCTime(recoverendtime)) > 0)
            return true;
		return false;
	}
	
	// recover a fatigue
	public bool RecoverFatigue()
	{
		// An expired timer includes the exact deadline; the call returns false with no change when
		// the timer is pending, needRecoverStamina is false or the pool is full.
		if (DateTime.Compare(UnbiasedTime.Instance.Now(), CALVINEX.MRGameUtility.GetFromUTCTime(recoverendtime)) < 0)
		{
			return false;
		}
		MonsterInfo mninfo = GetMonsterInfo;

        if (needRecoverStamina == false)
        {
            return false;
        }

		if (this.currentfatigue >= this.currentfatigueLimit)
		{
			return false;
		}
		double time = 0;
		// Adds one point per call and, while still short of the limit, moves the deadline to the
		// old deadline plus one interval rather than now plus one, so repeated calls catch up on
		// time spent away. With an interval of 100 and a deadline 250 seconds past, three calls
		// succeed before the deadline lands in the future; at the limit the timer is left as is.
		this.currentfatigue++;
		if (this.currentfatigue < this.currentfatigueLimit)
		{
			time = mninfo.Recovertime[0];
			recoverendtime = CALVINEX.MRGameUtility.GetUTCTime(CALVINEX.MRGameUtility.GetFromUTCTime(recoverendtime).AddSeconds(time));
		}
		return true;
	}

	/// <summary>
	/// Adds a point without touching the timer, stopping at the limit.
	/// </summary>
	public void AddFatigue()
	{
		if (currentfatigue < currentfatigueLimit)
		{
			this.currentfatigue++;
		}
	}
	
	public void ConsumeAllFatigue()
	{
		this.currentfatigue = 0;
	}
	
	/// <summary>
	/// Same threshold scan as CheckFatigueLimit, but changes nothing when no threshold is met or
	/// the limit already equals or exceeds the cap, and never saves.
	/// </summary>
	public void AddFatigueLimit()
	{
		MonsterInfo mninfo = GetMonsterInfo;
		bool flag = false;
		int level = 0;
		for (int i = mninfo.FatigueLevel.Length - 1; i >= 0; i--)
		{
			if (this.Level >= mninfo.FatigueLevel[i])
			{
				flag = true;
				level = i + 1;
				break;
			}
		}
		if (flag && this.currentfatigueLimit < mninfo.Fatiguelimit)
		{
			this.currentfatigueLimit = mninfo.StartFatigue + level;
            if (this.currentfatigueLimit > mninfo.Fatiguelimit)
            {
                this.currentfatigueLimit = mninfo.Fatiguelimit;
            }
		}
	}
	
	/// <summary>
	/// Unlike AddFatigue it reports whether a point was added, refusing only when fatigue equals
	/// the limit; the timer is not touched.
	/// </summary>
	public bool RecoverFatigueByGold()
	{
		if (currentfatigue == currentfatigueLimit)
		{
			return false;
		}
		this.currentfatigue++;
		return true;
	}
	
	/// <summary>
	/// Points missing from a full pool, for example limit 5 and fatigue 2 give 3.
	/// </summary>
	public int GetNeedFatigue()
	{
		return this.currentfatigueLimit - this.currentfatigue;
	}
	
	public void RecoverAllFatigue()
	{
		currentfatigue = currentfatigueLimit;
		recoverendtime = CALVINEX.MRGameUtility.GetUTCTime();
	}
	
	/// <summary>
	/// Ends the rest timer at once but leaves InExercise set; a later RecoverRest call clears it.
	/// </summary>
	public void RecoverAllRest()
	{
		RestEndTime = UnbiasedTime.Instance.Now();
	}

	public bool ReadyToRecoverRest()
	{
		return DateTime.Compare(UnbiasedTime.Instance.Now(), RestEndTime) >= 0 && InExercise;
	}

    #region new VI for stamina

    public bool ConsumeStamina(StaminaCostType Type, float multiplier = 1f, float maxRate = 1f, float speedRate = 1f)
        {
            // Dash drains continuously: each frame subtracts deltaTime times the dash cost times
            // speedRate from both current and target, and fails once either runs out or current is
            // at the staminaCount floor. Other types are one-off costs that fail if the unrounded
            // cost would go below zero, except BeAttacked, which always applies and clamps at
            // zero.
            MonsterInfo mninfo = GetMonsterInfo;
            StaminaBaseInfo staInfo = GetStaminaLevelInfo;
            if (Type == StaminaCostType.Dash)
            {
                if (currentstamina <= 0.1f || targetStamina <= 0f || currentstamina <= staminaCount)
                {
                    // Zeroing the target makes every later Dash call fail at this same check.
                    targetStamina = 0f;
                    return false;
                }
                targetStamina -= Time.deltaTime * mninfo._coststamina[StaminaCostType.Dash] * speedRate;
                currentstamina -= Time.deltaTime * mninfo._coststamina[StaminaCostType.Dash] * speedRate;
                currentstamina = Mathf.Clamp(currentstamina, staminaCount, staInfo.Stamina * maxRate);
                return true;
            }

            if ((currentstamina - mninfo._coststamina[Type] * multiplier) < 0 && Type != StaminaCostType.BeAttacked)
            {
                return false;
            }
            // Spending from an exactly full bar starts the refill delay of _recoverstamina
            // seconds; a partly drained bar keeps its existing delay.
            if (currentstamina == staInfo.Stamina * maxRate)
            {
                staminarecover = DateTime.Now.AddSeconds(mninfo._recoverstamina);
            }

            // The cost is rounded to a whole number with the default to-even rule, so cost 3 with
            // multiplier 1.5 checks 4.5 above but subtracts 4.
            currentstamina -= (int)System.Math.Round((double)(multiplier * mninfo._coststamina[Type]));
            currentstamina = Mathf.Clamp(currentstamina, 0, staInfo.Stamina * maxRate);
            return true;
        }

        public bool IsStaminaEnough(StaminaCostType Type, float multiplier = 1f)
        {
            MonsterInfo mninfo = GetMonsterInfo;
            // Uses the same unrounded cost as ConsumeStamina's check but has no BeAttacked
            // exception.
            if (currentstamina < mninfo._coststamina[Type] * multiplier)
            {
                return false;
            }
            return true;

        }

        public bool RecoverEnergy(float maxRate = 1f , float speedRate = 1f)
        {
			// Per-frame refill once staminarecover has passed: each frame adds deltaTime divided
			// by _recoverstamina of the scaled maximum, so an empty bar fills in _recoverstamina
			// seconds at speedRate 1; a maximum of 100 and 20 seconds give 5 per second. Returns
			// false while waiting or when already exactly full.
			if (DateTime.Compare(DateTime.Now, staminarecover) < 0)
			{
                return false;
			}
			MonsterInfo mninfo = GetMonsterInfo;
            StaminaBaseInfo staInfo = GetStaminaLevelInfo;

            if (currentstamina == staInfo.Stamina * maxRate)
            {
                if(staminaCount < (int)currentstamina)
                    staminaCount = (int)currentstamina;

                return false;
            }
            currentstamina += Time.deltaTime * staInfo.Stamina * maxRate * speedRate / mninfo._recoverstamina;
            if (currentstamina < (staInfo.Stamina * maxRate))
            {
                staminarecover = DateTime.Now.AddSeconds(Time.deltaTime);
            }
            if (currentstamina > (staInfo.Stamina * maxRate))
            {
                currentstamina = staInfo.Stamina * maxRate;
            }
            if (staminaCount < (int)currentstamina)
            {
                staminaCount = (int)currentstamina;
            }
            return true;

        }
        public void RecoverStamina(float progress, float maxRate)
        {
            StaminaBaseInfo staInfo = GetStaminaLevelInfo;
            // Adds a fraction of the scaled maximum truncated to a whole number, capped at the
            // maximum; a maximum of 100 with progress 0.25 adds 25, while progress 0.005 adds
            // nothing.
            if (currentstamina + (int)(staInfo.Stamina * maxRate * progress) > (staInfo.Stamina * maxRate))
            {
                currentstamina = staInfo.Stamina * maxRate;
            }
            else
            {
                currentstamina += (int)(staInfo.Stamina * maxRate * progress);
            }
            if (staminaCount < (int)currentstamina)
            {
                staminaCount = (int)currentstamina;
            }
            // Setting the delay to now lets RecoverEnergy resume refilling at once.
            staminarecover = DateTime.Now;
        }
    public void RecoverAllStamina(float maxRate = 1f)
    {
        StaminaBaseInfo staInfo = GetStaminaLevelInfo;
        // With the target zeroed here, Dash calls fail until targetStamina is raised.
        currentstamina = staInfo.Stamina * maxRate;
        staminaCount = staInfo.Stamina;
        targetStamina = 0;
        staminarecover = DateTime.Now;
    }
    #endregion
    public string GetCurMonsterModel()
    {
        // MonsterModel must be a valid index into ModelList.
        return this.GetMonsterInfo.ModelList[this.MonsterModel];
    }

    public void SetUseCount()
	{
		this.UseCount++;
		// Each use makes the user profile refresh its favourite monster.
		Singleton<MRData>.Instance.UserProfile.SetFavoriteMonsterInfo();
	}

    /// <summary>
    /// Each access queries its manager anew, so the three Get properties always reflect the current
    /// MonsterID, Level and StaminaLevel.
    /// </summary>
    public MonsterInfo GetMonsterInfo
    {
        get
        {
            return MonsterInfoMgr.GetInstance().getInfoById(MonsterID);
        }
    }

    public MonsterLevelInfo GetMonsterLevelInfo
    {
        get
        {
            return MonsterLevelInfoMgr.Instance.GetMonsterLevelInfo(MonsterID, Level);
        }
    }

    public StaminaBaseInfo GetStaminaLevelInfo
    {
        get
        {
            return StaminaLevelInfoMgr.Instance.GetStaminaLevelInfo(MonsterID, StaminaLevel);
        }
    }
    public bool IsFatigueFull
    {
        // Uses >= so a pool above the limit also counts as full.
        get { return currentfatigue >= currentfatigueLimit; }
    }
}
