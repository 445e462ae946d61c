/// <summary>
/// The normal race's game play: the scene's own race loop does it all, so nothing is added.
/// </summary>
public class MRNormalRace : IMRGamePlay
{
	public void SetScene(MRScene scene) { }
	public void MRStart() { }
	public void MRReset() { }
	public void MRUpdate(float time) { }
}
