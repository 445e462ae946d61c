/// <summary>
/// Unlock state for one objective; Achieved unlocks it and stores a PlayerPrefs flag keyed by
/// prefix plus id, while Reset relocks only in memory.
/// </summary>
public class MRObjectiveProfile
{
    public static readonly string OBJECTIVEPREFIX = "objectivePrefix";

    public ObjectiveInfo info;
    public bool locked = true;

    public MRObjectiveProfile(ObjectiveInfo information)
    {
        info = information;
    }

	public void Achieved()
	{
		this.locked = false;
		MRHelper.PlayerPrefsSetInt(OBJECTIVEPREFIX + this.info.Id.ToString(), 1);
	}
	
	public void Reset()
	{
        locked = true;
	}
}
