/// <summary>
/// The CoinAddition skill component; SkillManager files it under MRSkillType.CoinAddition.
/// </summary>
public class MRSkillCoinAddition : MRSkillBase
{
	public override void MRStart()
	{
		skillType = MRSkillType.CoinAddition;
		base.MRStart();
		MRScene.Instance.RaceEventHandler += HandleSceneStateEvent;
	}

	/// <summary>
	/// Set when the race is under way: the runner's Reset, run at every race start, clears the coin-attack flag.
	/// </summary>
	public void HandleSceneStateEvent(object sender, MREventArgs evt)
	{
		if ((evt as MRRaceStateEventArgs).currentState == MRRaceState.InRace)
		{
			TalentBaseInfo talent = GetSkillTalent();
			(skillUser as MRRunnerController).SetExtraCoinsAttackCheck(talent != null);
			// Addition is a fraction turned into a whole percent, e.g. 0.05 gives 5; any other talent gives 0.
			(skillUser as MRRunnerController).CoinAdditionRate = talent != null ? (int)(talent.Addition * 100) : 0;
		}
	}

	private void OnDestroy()
	{
		MRScene.Instance.RaceEventHandler -= HandleSceneStateEvent;
	}
}
