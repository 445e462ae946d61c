using System.Collections.Generic;

namespace CALVINEX
{
	/// <summary>
	/// One line of the asset catalogue (name,version,folder,path,dep1|dep2): where an asset is
	/// loaded from, a Resources path or a pack in the sandbox, and the packs it needs first.
	/// </summary>
	public class GameAssetInfo
	{
		public string FileName;
		public string FileVersion;
		public AssetSaveFolder SaveFolder;
		public string SavePath;
		public List<string> Dependencies = new List<string>();

		public GameAssetInfo()
		{
		}

		public GameAssetInfo(GameAssetInfo info)
		{
			FileName = info.FileName;
			FileVersion = info.FileVersion;
			SaveFolder = info.SaveFolder;
			SavePath = info.SavePath;
			Dependencies = new List<string>(info.Dependencies);
		}
	}
}
