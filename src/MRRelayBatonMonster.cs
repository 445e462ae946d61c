/// <summary>
/// Plain holder of a monster profile, a Monster string and a CanRelay flag.
/// </summary>
public class MRRelayBatonMonster
{
	public MRMonsterProfile MonsterProfile;
	public string Monster;
	public bool CanRelay;
}
