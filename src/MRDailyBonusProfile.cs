/*
 * Daily bonus record; CheckRewardDay is true unless rewardDay equals today's unbiased year
 * followed by day of year.
 */
using System;

[Serializable]
public class MRDailyBonusProfile
{
    public int date;
    public int year;
    public int day;
    public string rewardDay;

    public bool CheckRewardDay()
    {
        if (rewardDay != UnbiasedTime.Instance.Now().Year.ToString() + UnbiasedTime.Instance.Now().DayOfYear.ToString())
        {
			return true;
		}
		return false;
	}
}
