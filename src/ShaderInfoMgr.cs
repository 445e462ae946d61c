/// <summary>
/// The shader names table (as MRHelper.CreateShaderXML writes it): loaded with the others, and
/// nothing reads it.
/// </summary>
public class ShaderInfoMgr : InfoMgrBase<ShaderInfoMgr>
{
	public override void Rest() { }
}
