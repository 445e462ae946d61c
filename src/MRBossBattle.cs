/// <summary>
/// The boss battle's game play: the bosses keep their distance ahead of the main runner, moving
/// along their lane as far as it runs.
/// </summary>
public class MRBossBattle : IMRGamePlay
{
	private MRScene _scene;

	public void SetScene(MRScene scene)
	{
		_scene = scene;
	}

	public void MRStart() { }
	public void MRReset() { }
	public void MRUpdate(float time) { }

	public void ForwardInLine(float forwardLength)
	{
		foreach (MRNPCControllerBase npc in _scene.GetNPCControllers())
		{
			MRBossBase boss = npc as MRBossBase;
			if (boss != null && boss.Runner != null)
			{
				MRHelper.ForwardInTrackLine(boss.Runner.MoveUtility, boss.Runner.TrackLine, forwardLength);
			}
		}
	}
}
