/*
 * Saved progress for one level: completion, stars, per-mode best scores and mode unlock flags. The
 * seven-slot arrays are indexed by the mode of CurLevelInfo cast to int; that property looks the
 * level up by key and calls SetLevelMode with CurMode unless CurMode is MRMode.Count. A new best
 * score also makes the user profile recompute its score totals. Time mode unlocks off
 * isRallyFinish and challenge mode off isTimeFinish.
 */
using System;

[Serializable]
public class MRLevelProfile
{
    public string key = string.Empty;
    public bool complete = false;
    public bool needPurchase = false;
    public int starNum = 0;
    public int[] starNums = new int[7];
    public bool[] starsEarned = new bool[3];
    public int[] starsCounter = new int[3];
    public LevelRankInfo[] bestScores;
    public float bestTime = float.MaxValue;
    public int playCount = 0;
    public bool isFirstUnlcok = true;
    
	public MRMode CurMode = MRMode.Count;
    public bool isCurrencyUnlock = false;

    public bool isRallyFinish = false;
    public bool isTimeFinish = false;
    public bool isChallengeFinish = false;
    

	public MRLevelProfile()
	{
		// Every slot gets its own entry whose id equals its index, so no slot is ever null.
		bestScores = new LevelRankInfo[7];
		for (int i = 0;i < 7;i++)
		{
			bestScores[i] = new LevelRankInfo();
			bestScores[i].id = i;
		}
	}

    public LevelInfo CurLevelInfo
    {
        get
        {
            LevelInfo info = LevelInfo.GetLevelByKey(key);
            if (CurMode != MRMode.Count)
            {
                info.SetLevelMode(CurMode);
            }
            return info;
        }
    }

    /// <summary>
    /// Leaves key, starNums, CurMode, the three finish flags and isFirstUnlcok unchanged.
    /// </summary>
    public void Reset()
	{
		this.complete = false;
		this.needPurchase = false;
        this.starNum = 0;
		for (int i = 0;i < starsEarned.Length;i++)
			starsEarned[i] = false;
		for (int i = 0;i < starsCounter.Length;i++)
			this.starsCounter[i] = 0;
		for (int i = 0;i < 7;i++)
		{
			this.bestScores[i] = new LevelRankInfo();
			this.bestScores[i].id = i;
		}
		this.bestTime = float.MaxValue;
        this.playCount = 0;
        this.isCurrencyUnlock = false;
	}

	public void EarnStars(int level)
	{
		// Keeps the highest star level both overall and for the current mode; for example, a
		// stored 2 and an earned 1 stay at 2.
		starNum = starNum<= level?level:starNum;
        starNums[(int)this.CurLevelInfo.Mode] = starNums[(int)this.CurLevelInfo.Mode] <= level ? level : starNums[(int)this.CurLevelInfo.Mode];
		
		// Level 0 records nothing; levels 1 to 3 map to slots 0 to 2 of the earned and counter
		// arrays, and the counter counts every such earning, not only new bests.
		if (level > 0)
		{
			starsEarned[level - 1] = true;
			starsCounter[level - 1]++;            
        }
	}
	
	
	
	public void EarnScore(int score)
	{
		// Only a strictly higher score replaces the best, so a tie keeps the older timestamp and
		// skips the total refresh.
		if(bestScores[(int)CurLevelInfo.Mode].score < score)
		{
			bestScores[(int)CurLevelInfo.Mode].score = score;
            bestScores[(int)CurLevelInfo.Mode].time = CALVINEX.MRGameUtility.GetUTCTime();
			Singleton<MRData>.Instance.UserProfile.SetTotalLevelsScore();
        }
        
	}

    public bool UnlockTimeMode()
    {
        return isRallyFinish;
    }
    public bool UnlockChallengeMode()
    {
        return isTimeFinish;
    }
}
