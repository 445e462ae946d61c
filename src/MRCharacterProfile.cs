/*
 * Holds one player's serializable progress: level, experience, attribute levels, three powerup
 * slots and several monster lists. Monster ids are a list index plus Global.MONSTER_INDEX_START.
 * CurMonster picks the active monster: the selected character outside a race, and the race
 * selection or the help monster during one. The fatigue, stamina and energy methods all pass
 * through to that monster. init, UnLockMonster and AddlockedMonsters keep Monsters, LockedMonsters
 * and the MonsterUnlock flags in step, and each monster added to Monsters here is also registered
 * in RelayBatonMonsters for relay races.
 */
using System;
using System.Collections.Generic;
using CALVINEX;

[Serializable]
public class MRCharacterProfile
{
    /// <summary>
    /// LevelUp increments this and copies it to the user's userlevel.
    /// </summary>
    public int characterLevel = 1;
    public int currentExperience;
    public MRAttribute attribute = new MRAttribute();
    public int[] attributeLevels = new int[5];
    public int currentModelLevel = 1;
    /// <summary>
    /// A slot holding MRPowerupType.None counts as free.
    /// </summary>
    public MRPowerupType[] powerups = new MRPowerupType[3];
    public List<MRMonsterProfile> Monsters = new List<MRMonsterProfile>();
    /// <summary>
    /// Placeholder profiles for ids not yet unlocked; GetMRMonsterProfile searches these after
    /// Monsters.
    /// </summary>
    public List<MRMonsterProfile> LockedMonsters = new List<MRMonsterProfile> ();
    public List<MRMonsterProfile> AIMonsters = new List<MRMonsterProfile> ();
	public List<MRRelayBatonMonster> RelayBatonMonsters = new List<MRRelayBatonMonster>(); //接力赛怪物
	public MRMonsterProfile HelpMonsterProfile; //帮助赛怪物
	/// <summary>
	/// One flag per monster info entry, indexed by monster index (id minus MONSTER_INDEX_START).
	/// </summary>
	public List<bool> MonsterUnlock = new List<bool>();
    public int[] MonsterTry = new int[8];
    /// <summary>
    /// Per monster index, the position in Monsters of a trial monster, or -1 for none;
    /// UnLockMonster removes that entry and shifts later positions.
    /// </summary>
    public int[] MonsterTrySavePos = new int[] {-1,-1,-1,-1,-1,-1,-1,-1};
    private static readonly DateTime START_TIME = new DateTime(2012, 1, 1);

    public MRMonsterProfile CurMonster
    {
        get
        {
			// With SelectedCharacterId 2, the id is 2 + MONSTER_INDEX_START.
			int id = Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START;

			if(Singleton<GameManager>.Instance.CurrentStage == GameStage.InGame)
			{
				
				id = Global.InGameSelectMonster;
				
				//使用好友怪物
				if(Global.UseHelpMonster)
				{
					// The help monster is returned directly and is never looked up in Monsters.
					id = HelpMonsterProfile.MonsterID;
					return HelpMonsterProfile;
				}
			}


            for (int i = 0; i < Monsters.Count; i++)
            {
                if (Monsters[i].MonsterID == id)
                {
                    return Monsters[i];
                }
            }

            // An unmatched id falls back to the first owned monster; an empty Monsters list makes
            // the indexer throw.
            return Monsters[0];
        }
    }

    public static double GetCheckTimeStamp() 
    {
        // Milliseconds elapsed in UTC since START_TIME.
        return (DateTime.UtcNow - START_TIME).TotalMilliseconds;
    }

    public void init()
    {
        int index = 0 + Global.MONSTER_INDEX_START;

        this.characterLevel = 1;
        this.currentModelLevel = 1;


        // Flags are appended, one false per info entry, rather than replacing existing ones.
        for (int i = 0; i < MonsterInfoMgr.GetInstance().Infos.Count; i++)
        {
            MonsterUnlock.Add(false);
        }
        // On a fresh profile this flag was just added as false, so the first monster is created
        // and registered for relay races.
        if (!MonsterUnlock[0])
        {
            var p = new MRMonsterProfile(index);
            this.Monsters.Add(p);
			this.SetRelayBatonMonsters(p);	//保存接力赛里的怪物
		}

        Singleton<MRData>.Instance.UserProfile.SelectedCharacterId = 0;
        // Forces selection to character 0 and marks that index unlocked.
        MonsterUnlock[Singleton<MRData>.Instance.UserProfile.SelectedCharacterId] = true;
    }

	//接力赛中怪物存储
	public void InitRelayBatonMonsters()
	{
		foreach(MRMonsterProfile monsterProfile in Monsters)
		{
			// SetRelayBatonMonsters updates entries by id, so repeated calls do not duplicate
			// entries.
			this.SetRelayBatonMonsters(monsterProfile);
		}
	}

    public void AddlockedMonsters() 
    {

        for (int i = 0; i < MonsterUnlock.Count; i++)
        {
            if (MonsterUnlock[i])
                continue;
            // Each still-locked index gets a placeholder profile unless LockedMonsters already
            // holds that id.
            var p = new MRMonsterProfile(i + Global.MONSTER_INDEX_START);
            bool check = false;

            foreach (var item in LockedMonsters)
            {
                if (item.MonsterID == i + Global.MONSTER_INDEX_START)
                {
                    check = true;
                    break;
                }
            }

            if (!check)
                this.LockedMonsters.Add(p);
        }
    }

	//怪物信息
	public void SetRelayBatonMonsters(MRMonsterProfile monsterProfile)
	{
		//存储怪物信息
		foreach(MRRelayBatonMonster monster in this.RelayBatonMonsters)
		{
			// Matching by id replaces the stored profile reference and stops, so this method keeps
			// at most one entry per id.
			if(monster.MonsterProfile.MonsterID == monsterProfile.MonsterID)
			{
				monster.MonsterProfile = monsterProfile;
				return;
			}
		}
		
		MRRelayBatonMonster relayBatonMonster = new MRRelayBatonMonster();
		relayBatonMonster.MonsterProfile = monsterProfile;
		RelayBatonMonsters.Add(relayBatonMonster);
	}

	//接力赛中怪物
	public void SetRelayBatonMonstersInGame(string monster)
	{
		// The entry whose name matches becomes the in-game monster and cannot relay again; every
		// other entry becomes available. With no match, all become available and
		// InGameSelectMonster is unchanged.
		foreach(MRRelayBatonMonster p in this.RelayBatonMonsters)
		{
			if(p.Monster == monster)
			{
				p.CanRelay = false;
				Global.InGameSelectMonster = p.MonsterProfile.MonsterID;
			}
			else
			{
				p.CanRelay = true;
			}
		}
	}

	//检查怪物能否接力
	public bool CheckRelayBatonMonsters()
	{
		foreach(MRRelayBatonMonster relayBatonMonster in this.RelayBatonMonsters)
		{
			// True while any entry may still relay.
			if(relayBatonMonster.CanRelay)
			{
				return true;
			}
		}
		return false;
	}
	
	//怪物instance
	public void SetRelayBatonMonsterObj(MRMonsterProfile monsterProfile,string monster)
	{
		//存储怪物信息
		foreach(MRRelayBatonMonster raceMonster in this.RelayBatonMonsters)
		{
			// Attaches the scene monster name to the entry with this id; no entry is created if
			// none matches.
			if(raceMonster.MonsterProfile.MonsterID == monsterProfile.MonsterID)
			{
				raceMonster.MonsterProfile = monsterProfile;
				raceMonster.Monster = monster;
			}
		}
	}

	//怪物
	public MRRelayBatonMonster GetRelayBatonMonsterByName(string monster)
	{
		foreach(MRRelayBatonMonster p in this.RelayBatonMonsters)
		{
			// First entry whose Monster string matches, or null.
			if(p.Monster == monster)
			{
				return p;
			}
		}
		return null;
	}

    public void SetAIMonster(MRMonsterProfile monster)
    {
        // Contains prevents the same profile from being listed twice.
        if (!AIMonsters.Contains(monster))
            AIMonsters.Add(monster);
    }

    public void RemoveAIMonster(MRMonsterProfile monster = null)
    {
        // Passing null, the default, clears every AI monster.
        if (monster == null)
            AIMonsters.Clear();
        else
        {
            if (AIMonsters.Contains(monster))
                AIMonsters.Remove(monster);
        }
    }

    public void UnLockMonster(int curSelectIndex)
    {
        int id = curSelectIndex + Global.MONSTER_INDEX_START;
        //重新解锁会失去金币宝箱换的怪物

        for (int i = 0; i < MonsterTrySavePos.Length; i++)
        {
            // If this index holds a trial monster, that entry is removed and the stored positions
            // of later indices shift down. For example, with positions {3,-1,5}, unlocking index 0
            // removes Monsters[3] and 5 becomes 4.
            if(MonsterTrySavePos[i] >= 0 && curSelectIndex == i)
            {
                Monsters.RemoveAt(MonsterTrySavePos[i]);
                for (int j = i + 1; j < MonsterTrySavePos.Length; j++ )
                {
                    if(MonsterTrySavePos[j] > 0)
                    {
                        MonsterTrySavePos[j] --;
                    }
                }
            }           
        }

        // Only a locked index creates a profile, registers it for relay races and logs the named
        // unlock event; the generic unlock_monster event is logged either way.
        if (!MonsterUnlock[curSelectIndex])
        {
            MRMonsterProfile p = new MRMonsterProfile(id);
            if(!Monsters.Contains(p))
            {
                Monsters.Add(p);
            }
			this.SetRelayBatonMonsters(p);	//保存接力赛里的怪物
            Singleton<MRAnalytics>.Instance.LogEvent(EventName.unlock + EventName.monster + MonsterInfoMgr.GetInstance().getInfoById(id).Name);
        }
        MonsterUnlock[curSelectIndex] = true;
        Singleton<MRAnalytics>.Instance.LogEvent("unlock_monster", new System.Collections.Generic.Dictionary<string, string>{{"monster_id", id.ToString()}});
    }

    public void LevelUp()
    {
        this.characterLevel++;
        Singleton<MRData>.Instance.UserProfile.BasicGameData.userlevel = characterLevel;
        Singleton<MRAnalytics>.Instance.LogAccountLevel(characterLevel);
    }

    public void Reset()
    {
        // Resets level, experience, model level, owned monsters and attribute levels; powerups,
        // unlock flags and the other lists stay as they are.
        characterLevel = 1;
        currentExperience = 0;
        currentModelLevel = 1;
        Monsters.Clear();
        for(int n = 0; n < attributeLevels.Length; n++)
        {
            attributeLevels[n] = 0;
        }
    }

    // powerups
    public bool CheckPowerupAssign(MRPowerupType type)
    {
        for (int i = 0; i < powerups.Length; i++)
        {
            // Fills the first free slot and returns false when all three are taken; the same type
            // may occupy several slots.
            if (powerups[i] == MRPowerupType.None)
            {
                powerups[i] = type;
                return true;
            }
        }

        return false;
    }

    public bool CheckPowupRemove(MRPowerupType type)
    {
        for (int i = 0; i < powerups.Length; i++)
        {
            // Clears only the first slot holding the type.
            if (powerups[i] == type)
            {
                powerups[i] = MRPowerupType.None;
                return true;
            }
        }

        return false;
    }

    // end powerups
    public MRMonsterProfile GetMRMonsterProfile(int id)
    {
        // Owned monsters are searched before locked placeholders; returns null if neither has the
        // id.
        foreach (var item in Monsters)
        {
            if (item.MonsterID == id)
                return item;
        }

        foreach (var item in LockedMonsters)
        {
            if (item.MonsterID == id)
                return item;
        }

        return null;
    }

    public bool ConsumeFatigue()
    {
        // Each wrapper below returns false or does nothing without a current monster, otherwise it
        // forwards to CurMonster.
        if (CurMonster == null)
            return false;

        return CurMonster.ConsumeFatigue();
    }

    public bool RecoverFatigue()
    {
        if (CurMonster == null)
            return false;

        return CurMonster.RecoverFatigue();
    }

    public void RecoverAllAtigue()
    {
        if (CurMonster == null)
            return;
        
        // Sets fatigue straight to its limit without any cost.
        CurMonster.currentfatigue = CurMonster.currentfatigueLimit;
    }

    public bool RecoverRest()
    {
        if (CurMonster == null)
            return false;

        return CurMonster.RecoverRest();
    }

    public bool RecoverRestByCrystal()
    {
        if (CurMonster == null)
            return false;

        return CurMonster.RecoverRestByCrystal();
    }

    public bool ConsumeStamina(StaminaCostType Type, float multiplier = 1.0f, float maxRate = 1.0f, float speedRate = 1.0f)
    {
        if (CurMonster == null)
            return false;

        return CurMonster.ConsumeStamina(Type, multiplier, maxRate, speedRate);
    }

    public bool IsStaminaEnough(StaminaCostType Type, float multiplier = 1.0f)
    {
        if (CurMonster == null)
            return false;

        return CurMonster.IsStaminaEnough(Type, multiplier);
    }

    public bool RecoverEnergy(float maxRate = 1.0f, float speedRate = 1.0f)
    {
        if (CurMonster == null)
            return false;

        return CurMonster.RecoverEnergy(maxRate, speedRate);
    }

    public void ResetStamina(float maxRate = 1.0f)
    {
        if (CurMonster == null)
            return;

        CurMonster.RecoverAllStamina(maxRate);
    }

    public void RecoverStamina(float progress, float maxRate)
    {
        if (CurMonster == null)
            return;

        CurMonster.RecoverStamina(progress, maxRate);
    }

    public bool RecoverFatigueByGold()
    {
        if (CurMonster == null)
            return false;

        return CurMonster.RecoverFatigueByGold();
    }

    public bool RecoverAllFatigueByGold()
    {
        if (CurMonster == null)
            return false;

        // Returns true regardless of the outcome of RecoverAllFatigue.
        CurMonster.RecoverAllFatigue();
        return true;
    }
}
