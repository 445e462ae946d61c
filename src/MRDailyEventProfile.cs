/*
 * Daily event counters whose Reset zeroes the numeric fields but keeps rewardDate.
 */
using System;

[Serializable]
public class MRDailyEventProfile
{
	public int date;
	public int count;
	public int isReward;
    public int year;
    public string rewardDate;

    public void Reset()
    {
        date = 0;
        count = 0;
        isReward = 0;
        year = 0;
    }
    public bool CheckReward()
    {
        // Key is the year then the unpadded day of year; any other stored value, null included,
        // reads as not yet rewarded.
        string time = UnbiasedTime.Instance.Now().Year.ToString() + UnbiasedTime.Instance.Now().DayOfYear.ToString();
        if (rewardDate != time)
        {
            return true;
        }
        return false;
    }
}
