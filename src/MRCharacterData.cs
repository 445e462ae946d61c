/*
 * Defines two serializable records: a set of five character stats, and an achievement entry whose
 * type and up to three numeric arguments produce a display string. GetDescription is the only
 * behavior. It picks a sentence by achievement type, fills in arg1, and uses arg2 only for the
 * timed-level case.
 */
using System;




using UnityEngine;



[Serializable]

public class MRCharacterAttribute

{

    public int speed;



    public int agility;



	public int power;



	public int charism;



	public int ap;



	/// <summary>
	/// Leaves all five stats at zero.
	/// </summary>
	public MRCharacterAttribute()

	{

	}

}




[Serializable]
public class MRAchievementData
{
    public MRAchievementType achivementType;



    public int achivementId;



    public MRCurrency reward;



    public float arg1;



    public float arg2;



    public float arg3;



    public MRAchievementData()

    {

    }



    /// <summary>
    /// Returns an uppercase English sentence. Any type without a case falls to the default and
    /// returns an empty string, so a new enum value shows nothing until a case is added here. arg3
    /// is never read. The float arguments format with the current culture, so 5f prints as "5".
    /// </summary>
    public string GetDescription()

	{

        switch (achivementType)
        {
            case MRAchievementType.AttackingOpponents:
                return String.Format("ATTACK OPPONENTS {0} TIMES IN TOTAL", arg1);

            case MRAchievementType.CompleteDailyMissions:
                return String.Format("COMPLETE {0} DAILY MISSION WITH \nTHIS CHARACTER", arg1);

            case MRAchievementType.EarnCoins:
                return String.Format("EARN {0} COINS WITHIN RACES", arg1);

            case MRAchievementType.EarnCoinsInSingleRace:
                return String.Format("EARN {0} COINS IN A SINGLE RACE", arg1);

            case MRAchievementType.FinishRace:
                return String.Format("FINISH {0} RACES", arg1);

            case MRAchievementType.UpgradeToLevel:
                return String.Format("UPGRADE TO LEVEL {0}", arg1);

            case MRAchievementType.WinAllRacesInTour:
                return String.Format("WIN ALL RACE IN TOUR {0}", arg1);

            case MRAchievementType.WinGameAttackingOpponents:
                return String.Format("WIN A RACE BY ATTACKING OPPONENTS \n{0} TIMES", arg1);

            case MRAchievementType.WinGameUltraAccackingOpponnents:
                return String.Format("WIN A RACE BY ULTRA ATTACKING OPPONENTS {0} TIMES", arg1);

            case MRAchievementType.WinLevelInTime:
                // The only case using two arguments: arg1 is the level and arg2 the seconds. For
                // example, 3 and 45 give "WIN LEVEL 3 IN 45 SECONDS".
                return String.Format("WIN LEVEL {0} IN {1} SECONDS", arg1, arg2);

            case MRAchievementType.WinRace:
                return String.Format("WIN {0} RACES", arg1);

            case MRAchievementType.WinRaceInARow:
                return String.Format("WIN {0} RACES IN A ROW", arg1);

            default:
		        return String.Empty;
        }
	}

}
