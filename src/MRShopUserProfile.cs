/*
 * Serializable shop records keyed by integer id. The ability and powerup records store only the id
 * and look up the full info object from their manager on every Info read.
 */
using System;
using UnityEngine;

#region  ability


[Serializable]
public class MRShopAbilityProfile
{

    public int info;

    public AbilityState state;
    public int count;
    public int level;
    public MRShopAbilityProfile()
    {
    }

    /// <summary>
    /// New ability records start locked, with count and level left at zero.
    /// </summary>
    public MRShopAbilityProfile(AbilityInfo infomation)
    {

        info = infomation.ID;
        state = AbilityState.locked;
    }

    public AbilityInfo Info
    {
        get { return AbilityInfoMgr.Instance.GetByInfoById(info); }
    }
}

[Serializable]
public class MRShopPowerupProfile
{
    public int info;

    public PowerupState state;

    /// <summary>
    /// State keeps its enum default.
    /// </summary>
    public MRShopPowerupProfile(PowerupInfo infomation)
    {
        info = infomation.ID;
    }

    public PowerupInfo Info
    {
        get { return PowerupManager.Instance.GetInfoById(info); }
    }
}

#endregion

[Serializable]
public class MRItemShopProfile
{

    public int id;

    public ItemState ItemState;
}
