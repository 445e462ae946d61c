/// <summary>
/// The plain NPC controller: a chaser with MRNPCControllerBase's behaviour, and the base of the
/// NPCs that change it.
/// </summary>
public class MRNPCController : MRNPCControllerBase
{
}
