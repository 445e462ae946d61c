using UnityEngine;

/// <summary>
/// Holds one character's skill components, indexed by MRSkillType, and drives either a repeating
/// boss sequence built from skillDatas or player skills started on demand.
/// </summary>
public class SkillManager : MonoBehaviour {


    public MRBossSkillData[] skillDatas;

    /// <summary>
    /// ability return reference to AttributeManger
    /// normal is "MRBossBase"
    /// player is "MRPlayer"
    /// </summary>
    private ISkillUser _skillUser;
    public ISkillUser SkillUser { get { return _skillUser; } set { _skillUser = value; } }

    /// <summary>
    /// Gets the skill bytype.
    /// </summary>
    /// <returns>The skill bytype.</returns>
    public MRSkillBase GetSkillBytype( MRSkillType skillType )
    {
        // The skill type's integer value is the array index; a type with no entry in skillDatas,
        // or whose component is missing, returns null.
        return skills[System.Convert.ToInt32( skillType )];
    }
    /// <summary>
    /// The user type. player or boss.
    /// </summary>
    public MRSkillUserType userType;

    /// <summary>
    /// Owner private Skill
    /// </summary>
    private MRSkillBase[] skills;
    
	

    /// <summary>
    /// Gets the current skill.
    /// </summary>
    /// <value>The current skill.</value>
    public MRSkillBase currentSkill { get { return _currentSkill; } }
    /// <summary>
    /// The current executing skill.
    /// </summary>
    private MRSkillBase _currentSkill;
    /// <summary>
    /// The current skill index.
    /// </summary>
    private int currentSkillIndex;

	/// <summary>
	/// The total skill count. this might be 
	/// out of boss xml file. 
	/// so we can control the number of total play time.
	/// </summary>
	private int _totalSkillCount = -1;
	/// <summary>
	/// Gets or sets the total skill count.
	/// </summary>
	/// <value>
	/// The total skill count.
	/// </value>
	public int TotalSkillCount
	{
		// -1 is the initial value; 0 makes startSkillSequence return without starting anything.
		get { return _totalSkillCount;}
		set { _totalSkillCount = value; }
	}

	/// <summary>
	/// The skill count.
	/// if this is zero, skill fin,
	/// skill continues until this is zero.
	/// </summary>
	private int _skillCount = -1;
	/// <summary>
	/// Gets the skill count.
	/// </summary>
	/// <value>The skill count.</value>
	public int SkillCount{ get { return _skillCount; } }
	
    /// <summary>
    /// The use skill with a special condition. 
	/// setted by master.
    /// </summary>
	private bool _useSkillCondition;
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="SkillManager"/> use skill condition.
	/// </summary>
	/// <value><c>true</c> if use skill condition; otherwise, <c>false</c>.</value>
	public bool UseSkillCondition{ get { return _useSkillCondition;} set{ _useSkillCondition = value;}}
	
    /// <summary>
    /// The check skill ready condition. is Certain condition has been norfilled. 
	/// setted by xml.
    /// </summary>
	private bool _isSkillCondition;
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="SkillManager"/> is skill condition.
	/// </summary>
	/// <value><c>true</c> if is skill condition; otherwise, <c>false</c>.</value>
	public bool IsSkillCondition{ get { return _isSkillCondition; } set { _isSkillCondition = value; } }

    /// <summary>
    /// The skill rate. 
    /// this is influence on all Skills.
    /// </summary>
	public float SkillRate = 0.98f;
	/// <summary>
	/// The current rate.
	/// </summary>
	private float _curRate = 1.0f;
	/// <summary>
	/// Gets or sets the current rate.
	/// </summary>
	/// <value>The current rate.</value>
	public float CurRate{ get{ return _curRate; } set { _curRate = value; } }

    /// <summary>
    /// each Skill has it's own durationRate.
    /// so it must be cleared after finish the whole Skills
    /// because of the next Skill,
    /// we seperate between "_durationRate" and "DurationRate"
    /// "_durationRate" is all time durationRate
    /// "DurationRate" is Next skill durationRate.
    /// </summary>
	private float _durationRate = 1.0f;
	/// <summary>
	/// Gets or sets the duration rate.
	/// </summary>
	/// <value>The duration rate.</value>
	public float DurationRate
	{ 
		get{ 
			return _durationRate; 
		} 
		set {
				_durationRate = value;  
            }
	}

    /// <summary>
    ///  Canceling Skill by advention.
    /// </summary>
	private float _talentSkillTimeRate = 1.0f;
	public float TalentSkillTimeRate{ get{return _talentSkillTimeRate; } set{_talentSkillTimeRate = value;}}

    /// <summary>
    /// Inits the skills. 
    /// In this method, Instantiate Certaion Skill Class. and Added to List.
    /// </summary>
    public void MRStart()
    {
        // Sized by MRSkillType.Total so every skill type has a slot; slots for types not listed in
        // skillDatas stay null, and a duplicate type in skillDatas only writes the same slot
        // again.
        skills = new MRSkillBase[System.Convert.ToInt32(MRSkillType.Total)];
        MRSkillBase skill = null;
        for( int i = 0; i < skillDatas.Length; i++ )
        {
            MRBossSkillData data = skillDatas[i];
            switch( data.skillType )
            {
            case MRSkillType.Summon:
                // GetComponent returns null when the component is not on this object, so a listed
                // type can still leave a null slot that later lookups in the sequence will
                // dereference.
                skill = transform.GetComponent<MRSkillPigGroup>();
                skills[System.Convert.ToInt32(data.skillType)] = skill;
                skill = null;
                break;
            case MRSkillType.FireBall:
                skill = transform.GetComponent<MRSkillFireBall>();
                skills[System.Convert.ToInt32(data.skillType)] = skill;
                skill = null;
                break;
            case MRSkillType.Hammer:
                skill = transform.GetComponent<MRSkillHammer>();
                skills[System.Convert.ToInt32(data.skillType)] = skill;
                skill = null;
                break;
            case MRSkillType.Rocket:
                skill = transform.GetComponent<MRSkillSideRocket>();
                skills[System.Convert.ToInt32(data.skillType)] = skill;
                skill = null;
                break;
            case MRSkillType.RocketRotate:
                skill = transform.GetComponent<MRSkillRotateRocket>();
                skills[System.Convert.ToInt32(data.skillType)] = skill;
                skill = null;
                break;
            case MRSkillType.Balloon:
                skill = transform.GetComponent<MRSkillBalloon>();
                skills[System.Convert.ToInt32(data.skillType)] = skill;
                skill = null;
                break;
            case MRSkillType.Summon_Rugg:
                skill = transform.GetComponent<MRSkillPigGroup_Rugg>();
                skills[System.Convert.ToInt32(data.skillType)] = skill;
                skill = null;
                break;
            case MRSkillType.Vacuum:
                skill = transform.GetComponent<MRSkillVacuum>();
                skills[System.Convert.ToInt32(data.skillType)] = skill;
                skill = null;
                break;
                // initial player Skill below.
            case MRSkillType.CoinCatcher:
                skill = transform.GetComponent<MRSkillCoinCatcher>();
                skills[System.Convert.ToInt32(data.skillType)] = skill;
                skill = null;
                break;
            case MRSkillType.CoinAddition:
                skill = transform.GetComponent<MRSkillCoinAddition>();
                skills[System.Convert.ToInt32(data.skillType)] = skill;
                skill = null;
                break;
            case MRSkillType.HitDefence:
                skill = transform.GetComponent<MRSkillHitDefence>();
                skills[System.Convert.ToInt32(data.skillType)] = skill;
                skill = null;
                break;
            case MRSkillType.MagicBean:
                skill = transform.GetComponent<MRSkillMagicBean>();
                skills[System.Convert.ToInt32(data.skillType)] = skill;
                skill = null;
                break;
            case MRSkillType.BladeStorm:
                skill = transform.GetComponent<MRSkillBladeStorm>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.FireStrom:
                skill = transform.GetComponent<MRSkillFireStorm>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.Dash:
                skill = transform.GetComponent<MRSkillDash>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.FireWall:
                skill = transform.GetComponent<MRSkillFireWall>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.Tsunami:
                skill = transform.GetComponent<MRSkillTsunami>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.Giant:
                skill = transform.GetComponent<MRSkillGiant>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.FireShot:
                skill = transform.GetComponent<MRSkillFireShot>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.Thorn:
                skill = transform.GetComponent<MRSkillThorn>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.FireRain:
                skill = transform.GetComponent<MRSkillFireRain>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.MultipleFire:
                skill = transform.GetComponent<MRSkillMultipleFire>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.TimeAddition:
                skill = transform.GetComponent<MRSkillTimeAddition>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.ChargeImprove:
                skill = transform.GetComponent<MRSkillChargeImprove>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.Undead:
                skill = transform.GetComponent<MRSkillUnDead>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.DropItem:
                skill = transform.GetComponent<MRSkillDropItem>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.ComboAddition:
                skill = transform.GetComponent<MRSkillComboAddition>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.ExtraReward:
                skill = transform.GetComponent<MRSkillExtraReward>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.HitShield:
                skill = transform.GetComponent<MRSkillHitShield>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.DoubleScore:
                skill = transform.GetComponent<MRSkillDoubleScore>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.DoubleCoin:
                skill = transform.GetComponent<MRSkillDoubleCoin>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.Gloves:
                skill = transform.GetComponent<MRSkillAddStrength>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.Ghost:
                skill = transform.GetComponent<MRSkillGhost>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.SupplyPackage:
                skill = transform.GetComponent<MRSkillSupplyPackage>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.BreakDash:
                skill = transform.GetComponent<MRSkillBreakDash>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.Volcano:
                skill = transform.GetComponent<MRSkillVolcano>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.AutoSmash:
                skill = transform.GetComponent<MRSkillAutoSmash>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.AutoJump:
                skill = transform.GetComponent<MRSkillAutoJump>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.SpeedUp:
                skill = transform.GetComponent<MRSkillSpeedUp>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.AutoPick:
                skill = transform.GetComponent<MRSkillAutoPick>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.SkillTime:
                skill = transform.GetComponent<MRSkillSkillTime>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.ActionTime:
                skill = transform.GetComponent<MRSkillActionTime>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
            case MRSkillType.StateRecover:
                skill = transform.GetComponent<MRSkillStateRecover>();
                skills[System.Convert.ToInt32( data.skillType )] = skill;
                skill = null;
                break;
                
            }
        }
        
        // Only filled slots get MRStart, after the whole table is built.
        foreach( MRSkillBase value in skills )
        {
            if( value != null )
                value.MRStart();
        }

		// Subscribes on every MRStart call and never unsubscribes here, so a second call delivers
		// the race event twice.
		MRScene.Instance.RaceEventHandler += HandleMRSceneInstanceRaceEventHandler;
    }

	/// <summary>
	/// Handles the MR scene instance race event handler.
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="evt">Evt.</param>
	void HandleMRSceneInstanceRaceEventHandler (object sender, MREventArgs evt)
	{
		// The "as" cast yields null for any other event args type, and the next line would then
		// throw, so this handler expects only MRRaceStateEventArgs.
		MRRaceStateEventArgs state = evt as MRRaceStateEventArgs;
		if( state.currentState == MRRaceState.Ended )
		{
			// When the race ends, cooldowns stop for every skill, both player and boss.
			foreach( MRSkillBase skill in skills )
			{
				if( skill != null)
					skill.canCD = false;
			}
		}
	}

    /// <summary>
    /// Starts the skill sequence.
    /// </summary>
    public void startSkillSequence()
    {
		if( _totalSkillCount == 0)
			return;

		// The remaining count starts from the total on every sequence start; with the initial -1
		// it starts at -1 as well.
		_skillCount = _totalSkillCount;
        currentSkillIndex = 0;
        // All skills are reset before the first one runs, so none carries data over from an
        // earlier sequence.
        foreach( MRSkillBase value in skills )
        {
            if( value != null )
                value.ResetData();
        }
        if( skillDatas.Length > 0 )
        {
            // An empty skillDatas leaves _currentSkill unchanged and starts nothing.
            MRSkillBase value = skills[System.Convert.ToInt32( skillDatas[currentSkillIndex].skillType )];
            _currentSkill = value;
            value.excute();
        }
    }
    /// <summary>
    /// Reset this instance. At the end of the game.
    /// </summary>
    public void Reset()
    {
        
        _curRate = 1.0f;

        // selectedAbility is zero-based while the ability info ids look one-based, hence the +1:
        // ability 0 is looked up as id 1. A negative selectedAbility means none is chosen, and
        // then no player skill is reset.
        if( userType == MRSkillUserType.Player && Global.selectedAbility >= 0 )
        {
            foreach( MRSkillBase skill in skills )
            {
                if( skill != null )
                {
                    if( skill.skillType == AbilityInfoMgr.Instance.GetByInfoById( Global.selectedAbility + 1 ).AbilityType )
                    {
                        skill.Reset();
                        skill.SkillRate = 1.0f;
                        skill.OwnRate = 0.0f;
                    }
                        
                }
            }
        }
        else
        {
            // For a player with no selected ability this branch does nothing; the non-player user
            // types reset every skill.
            if( userType != MRSkillUserType.Player )
            {
                foreach( MRSkillBase skill in skills )
                {
                    if( skill != null )
                    {
                        skill.Reset();
                        skill.SkillRate = 1.0f;
                        skill.OwnRate = 0.0f;
                    }
                }
            }
        }
        
        // The index returns to the first entry, but _currentSkill keeps the last skill until the
        // next start.
        currentSkillIndex = 0;

    }

    /// <summary>
    /// Inits the skill data. at the beginning of the game.
    /// xml data parsing.
    /// </summary>
    public void InitSkillData()
    {
        foreach( MRSkillBase skill in skills )
        {
            if( skill != null )
                skill.InitSkillData();
        }
    }

    // calcul bogus from each skill Class. extract extra Skills.
    // this does not include a Talent skill.
    /// <summary>
    /// Assigns taget skill on certain skill class. How many extra skill ..
    /// </summary>
    /// <returns>The extra skill.</returns>
    /// <param name="skill">Skill.</param>
    /// <param name="count">Count.</param>
    public MRSkillBase[] setExtraSkill( MRSkillBase skill, int count )
    {
        // Returns the count skills that follow the given one in skillDatas, wrapping around the
        // list. Example: with 3 entries, skill at index 2 and count 2, the result is the skills at
        // indices 0 and 1.
        MRSkillBase[] extraSkill = new MRSkillBase[count];
        for( int i=0; i<skillDatas.Length; i++ )
        {
            // Only the first matching entry is used; null is returned when skill is not in the
            // sequence.
            if( skills[System.Convert.ToInt32( skillDatas[i].skillType)] == skill )
            {
                int j = i;
                for( int k=0; k<count; k++ )
                {
                    j++;
                    // Wrapping lets count be larger than the list, so the same skill can appear
                    // more than once.
                    j %= skillDatas.Length;
                    extraSkill[k] = skills[System.Convert.ToInt32( skillDatas[j].skillType )];
                }
                return extraSkill;
            }
        }
        return null;
    }


    /// <summary>
    /// Execute next skill. listening from animation system event system.
    /// </summary>
    public void nextSkill()
    {
        // Called from animation events; outside a race, or while a special condition holds, the
        // sequence does not advance.
        if (MRScene.Instance.State != MRRaceState.InRace)
            return;
		if( _useSkillCondition )
			return;
		
        int prevSkillIndex = currentSkillIndex;
        MRSkillBase prevSkill = _currentSkill;
        // Skips past the entries the current skill already ran as extra skills. The index is only
        // wrapped after the extra +1 below.
        int count = _currentSkill.extraSkillCount;
        if( _currentSkill.extraSkillCount > 0 )
        {
            while( count > 0 )
            {
                currentSkillIndex++;
                count--;
            }
        }
        // Read from the skill that just ran, before _currentSkill is replaced.
        bool nextCondition = _currentSkill.canNextSkill;
        currentSkillIndex++;
        currentSkillIndex %= skillDatas.Length;
        _currentSkill = skills[System.Convert.ToInt32( skillDatas[currentSkillIndex].skillType )];


        if( _currentSkill.IsExtraSkill )
        {
            if( userType == MRSkillUserType.Normal )
            {
                    // Each advance shrinks the shared rate by SkillRate. Example: with 0.98, three
                    // advances give 1.0 × 0.98³ ≈ 0.941.
                    _curRate *= SkillRate;
                    _currentSkill.SkillRate = _curRate;
                    // This cast assumes a Normal user is always an MRBossBase.
                    MRBossBase boss = (MRBossBase)_skillUser;
                    
                    // Index 0 means the sequence has wrapped around to its first entry.
                    if( currentSkillIndex == 0 )
                        boss.SetMainFactor(0.0f);
            }
            // An extra skill runs regardless of canNextSkill.
            _currentSkill.excute();
            
        }
        else if( nextCondition )
        {
            if( userType == MRSkillUserType.Normal )
            {
                    _curRate *= SkillRate;
                    _currentSkill.SkillRate = _curRate;
                    MRBossBase boss = (MRBossBase)_skillUser;

                    if (currentSkillIndex == 0)
                        boss.SetMainFactor(0.0f);
            }
            
            _currentSkill.excute();
            
            
        }
        else
        {
            // Stay on the current skill.
            currentSkillIndex = prevSkillIndex;
            _currentSkill = prevSkill;
        }
    }

    /// <summary>
    /// Assignment for Comming Skill
    /// this Skill will be Executed right after arrange certain animtion.
    /// </summary>
    /// <returns>The next skill.</returns>
    public MRSkillBase GetNextSkill()
    {
        // Looks ahead without changing currentSkillIndex, and ignores any extraSkillCount skip.
        int loopIndex = currentSkillIndex;
        loopIndex++;
        loopIndex %= skillDatas.Length;
        MRSkillBase skill = skills[System.Convert.ToInt32( skillDatas[loopIndex].skillType )];
        return skill;
    }

	/// <summary>
	/// Starts the player skill. Forcely.
	/// </summary>
	/// <param name="skillType">Skill type.</param>
	public void startPlayerSkill( MRSkillType skillType )
	{
		// Bypasses the sequence and the race-state check; the slot must be filled or this throws.
		_currentSkill = skills[System.Convert.ToInt32( skillType )];
		_currentSkill.excute();
	}
}
