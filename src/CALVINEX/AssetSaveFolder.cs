/*
 * Asset save locations are numbered from 1, so a value of zero names no member.
 */
namespace CALVINEX
{
	public enum AssetSaveFolder
	{
		Resource = 1,
		Sandbox = 2,
	}
}
