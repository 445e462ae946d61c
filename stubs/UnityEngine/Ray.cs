// Stand-in for Unity's UnityEngine.Ray: only handed to Physics' casts, which hit nothing, so it holds nothing.
namespace UnityEngine
{
	public struct Ray { }
}
