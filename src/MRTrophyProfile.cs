/// <summary>
/// Trophy unlock state, starting unlocked by default; Achieved clears locked and stores a
/// PlayerPrefs flag keyed by prefix plus id, while Reset relocks only in memory.
/// </summary>
public class MRTrophyProfile
{
    public static readonly string TROPHYPREFIX = "trophyPrefix";

    public bool locked;
    public TrophiesInfo info;

    public MRTrophyProfile(TrophiesInfo infomation)
    {
        info = infomation;
    }

	public void Achieved()
	{
		this.locked = false;
		MRHelper.PlayerPrefsSetInt(TROPHYPREFIX + this.info.Id.ToString(), 1);
	}
	
	public void Reset()
	{
		this.locked = true;
	}
}
