/*
 * Keeps two registries in a singleton: asset descriptions keyed by file name, and assetbundle
 * records holding name, version, MD5 and length. Both are persisted as comma-separated text in the
 * platform persistent data path. Init must run before Load: it reads the bundle records, then
 * merges the built-in description list from Resources into the persisted one, rewrites that file
 * when anything changed, and deletes sandbox bundles that nothing references any more. Load then
 * resolves a name either through Resources or through an assetbundle file read into memory. The
 * Change methods edit memory only, so persisting needs a ReWrite call.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace CALVINEX
{
	/// <summary>
	/// One line of AssetbundleInfo.txt; ReWriteAssetInfoFile writes the four string fields in the
	/// order name, version, md5, length.
	/// </summary>
	public class AssetbundleInfo
	{
		public string AssetbundleName;
		public string Version;
		public string Md5;
		public string Length;
		public int AssetSize;
		public AssetbundleInfo()
		{

		}
		/// <summary>
		/// Copies the four string fields only; AssetSize is not copied and stays 0 in the new
		/// object.
		/// </summary>
		public AssetbundleInfo(AssetbundleInfo info)
		{
			this.AssetbundleName = info.AssetbundleName;
			this.Version = info.Version;
			this.Md5 = info.Md5;
			this.Length = info.Length;
		}
	}
	public class MRAssetManager : Singleton<MRAssetManager> {

		/// <summary>
		/// Both file names are resolved under the persistent data path, and the description name is
		/// also looked up there at startup.
		/// </summary>
		public const string GAMEASSETINFONAME = "GameAssetInfo.txt";
		public const string ASSETBUNDLEINFONAME = "AssetbundleInfo.txt";

		private Dictionary<string, GameAssetInfo> _gameAssetInfo = new Dictionary<string, GameAssetInfo>();
		private Dictionary<string, AssetBundle> _dependenciesAsset = new Dictionary<string, AssetBundle>();
		/// <summary>
		/// Keyed by AssetbundleName; DelUnUsedAssetBundle removes entries by the same key it
		/// deletes from disk.
		/// </summary>
		private Dictionary<string, AssetbundleInfo> _assetbundleInfos = new Dictionary<string, AssetbundleInfo>();

		public Dictionary<string, GameAssetInfo> GameAssetInfo{
			get{
				return _gameAssetInfo;
			}
		}
		public Dictionary<string, AssetBundle> DependenciesAsset{
			get{
				return _dependenciesAsset;
			}
		}
		public Dictionary<string, AssetbundleInfo> AssetbundleInfos{
			get{
				return _assetbundleInfos;
			}
		}

		private ResourceRequest _resLoadProgress = null;
		private WWW _wwwLoadProgress = null;

		/// <summary>
		/// Reports the Resources request progress if one is set, otherwise the WWW progress,
		/// otherwise 0.
		/// </summary>
		public float LoadProgress{
			get{
				float progress = 0.0f;
				if (_resLoadProgress != null) {
					progress = _resLoadProgress.progress;
				} else if (_wwwLoadProgress != null) {
					progress = _wwwLoadProgress.progress;
				}
				return progress;
			}
		}

		/// <summary>
		/// The bundle records are read first because the description merge can call
		/// DelUnUsedAssetBundle, which edits and rewrites them.
		/// </summary>
		public void Init(){
			InitAssetbundleInfos ();
			InitGameAssetInfos();
		}

		/// <summary>
		/// 初始化所有的assetbundle的MD5值
		/// </summary>
		public void InitAssetbundleInfos(){
			string filePath = MRGameUtility.PlatformPersistentDataPath(ASSETBUNDLEINFONAME);
			FileInfo fi = new FileInfo(filePath);
			// If the file is missing, the dictionary keeps its current contents, which start out
			// empty.
			if (fi.Exists) {
				using (StreamReader sr = fi.OpenText ()) {
					_assetbundleInfos = MRGameUtility.ReadAssetbundleInfoText (sr.ReadToEnd ());
				}
			}
		}

		/// <summary>
		/// 初始化资源加载信息
		/// 
		/// 1.从预制体里加载进来游戏资源的描述文件
		/// 2.从/PersistentData目录下游戏资源的描述文件
		/// 3.如果1中有，2中也有，并且1中的版本比2中的新，而2中的资源存在于沙盒目录，那么使用1中的信息
		/// 4.如果1中有，2中没有描述信息，那么使用1中的信息
		/// 5.如果被更新之后的描述信息不再引用原有的assetbundle，那么将会自动将文件从/PersistentData中剔除
		/// 
		/// </summary>
		public void InitGameAssetInfos(){
			Dictionary<string, GameAssetInfo> resFileInfo = ReadResFileInfo();
			string filePath = MRGameUtility.PlatformPersistentDataPath(GAMEASSETINFONAME);
			FileInfo fi = new FileInfo(filePath);
			// With no persisted file, _gameAssetInfo stays as it was, so every built-in entry is
			// added below and the file gets written.
			if (fi.Exists) {
				using (StreamReader sr = fi.OpenText ()) {
					_gameAssetInfo = MRGameUtility.ReadGameAssetInfoText (sr.ReadToEnd ());
				}
			}

			bool isSave = false;
            foreach (KeyValuePair<string, GameAssetInfo> kvp in resFileInfo)
            {
                // Each built-in entry is either added when missing, kept when its version matches,
                // or considered for replacement when the versions differ.
                if (_gameAssetInfo.ContainsKey(kvp.Key))
                {
                    if (kvp.Value.FileVersion != _gameAssetInfo[kvp.Key].FileVersion)
                    {
                        // The built-in version is passed first; replacement is considered only
                        // when CompareVersion returns true for that order.
                        bool isUpdate = MRBuildUtility.CompareVersion(kvp.Value.FileVersion, _gameAssetInfo[kvp.Key].FileVersion);
                        if (isUpdate)
                        {
                            // The save flag is set even when the persisted entry is not in the
                            // sandbox and so is left unchanged.
                            isSave = true;
                            /// 如果资源存在于沙盒目录，那么进行内容覆盖
                            if (_gameAssetInfo[kvp.Key].SaveFolder == AssetSaveFolder.Sandbox)
                            {
                                // The old path is saved before the entry is overwritten, so the
                                // usage check runs against the updated dictionary; if the new
                                // entry still names the same bundle, that bundle is kept.
                                string savePath = _gameAssetInfo[kvp.Key].SavePath;
                                _gameAssetInfo[kvp.Key] = kvp.Value;
                                if (!IsAssetBundleUsed(savePath))
                                {
                                    DelUnUsedAssetBundle(savePath);
                                }
                            }
                        }
                    }
                }
                else
                {
                    isSave = true;
                    _gameAssetInfo[kvp.Key] = kvp.Value;
                }
            }
            if (isSave)
            {
                ReWriteResInfoFile();
            }
        }

		/// <summary>
		/// 更改caf信息描述字典
		/// 
		/// 1.从热跟新服务器下载到最新的描述信息之后，调用本函数，使用最新的描述信息替代本地
		/// </summary>
		/// <param name="info">caf信息.</param>
		public void ChangeGameAssetInfo(GameAssetInfo info){
			// Stores a copy keyed by info.FileName, so later edits to the caller's object do not
			// reach the dictionary.
			GameAssetInfo update = new GameAssetInfo(info);
			this._gameAssetInfo[info.FileName] = update;
		}
		/// <summary>
		/// 更改Assetbundle信息
		/// </summary>
		/// <param name="info">Assetbundle信息.</param>
		public void ChangeAssetbundleInfo(AssetbundleInfo info){
			AssetbundleInfo update = new AssetbundleInfo (info);
			_assetbundleInfos [info.AssetbundleName] = update;
		}


		/// <summary>
		/// 通过文件名加载资源，资源可能来自于/PersistentData目录的assetbundle，也可能来自于预制体
		/// </summary>
		/// <param name="fileName">文件名.</param>
		public Object Load(string fileName)
		{
			Object obj = null;
            // A null or empty name, or one with no registered description, yields null.
            if (!string.IsNullOrEmpty(fileName))
            {
               obj = LoadSync(fileName);
            }
			return obj;
		}

		/// <summary>
		/// 写入最新的资源描述文件
		/// 写入到/PersistentData目录
		/// </summary>
		public void ReWriteResInfoFile(){
			string filePath = MRGameUtility.PlatformPersistentDataPath (GAMEASSETINFONAME);
			FileInfo fi = new FileInfo (filePath);
			string result = string.Empty;
			List<string> content = new List<string> ();

			// Each entry becomes one line, for example name a, version 1.0, path p and
			// dependencies x and y give "a,1.0,N,p,x|y", where N is the integer value of
			// SaveFolder.
			foreach (KeyValuePair<string,GameAssetInfo> kvp in _gameAssetInfo) {
				GameAssetInfo info = kvp.Value;
				content.Add (info.FileName);
				content.Add (",");
				content.Add (info.FileVersion);
				content.Add (",");
				content.Add (((int)info.SaveFolder).ToString());
				content.Add (",");
				content.Add (info.SavePath);
				content.Add (",");
				for (int j = 0; j < info.Dependencies.Count; j++) {
					content.Add (info.Dependencies [j]);
					content.Add ("|");
				}
				// Drops the trailing "|" after the last dependency; with no dependencies the line
				// ends in a bare comma instead.
				if (info.Dependencies.Count > 0) {
					content.RemoveAt (content.Count - 1);
				}
				content.Add ("\n");
			}

			// Removes the final "\n" so the file ends with only the terminator added by WriteLine;
			// an empty dictionary writes just that terminator.
			if (_gameAssetInfo.Count > 0) {
				content.RemoveAt (content.Count - 1);
			}
			result = string.Concat(content.ToArray ());

			// The old file is deleted first, so the text is written to a fresh file.
			if (fi.Exists) {
				fi.Delete ();
			}
			using (StreamWriter sw = fi.CreateText ()) {
				sw.WriteLine (result);
			}

		}

		/// <summary>
		/// 获取资源加载信息
		/// </summary>
		private Dictionary<string, GameAssetInfo> ReadResFileInfo(){
			Dictionary<string, GameAssetInfo> resFileInfo = new Dictionary<string, GameAssetInfo> ();
			// Reads the description list shipped in Resources; if it is absent, an error is logged
			// and an empty dictionary is returned, so the merge adds nothing.
			TextAsset ta = Resources.Load ("ResourcesFileInfo", typeof(TextAsset)) as TextAsset;
			if (ta == null) {
				Debug.LogError ("ResourcesFileInfo is null!!");
				return resFileInfo;
			}
			resFileInfo = MRGameUtility.ReadGameAssetInfoText (ta.text);
			ta = null;
			return resFileInfo;
		}

		/// <summary>
		/// 检查assetbundle是否被其他对象引用
		/// 
		/// 只会去检查/PersistentData目录下的资源
		/// </summary>
		/// <returns><c>true</c>, if the asset bundle is used, <c>false</c> otherwise.</returns>
		/// <param name="AssetbundleName">Assetbundle name.</param>
		private bool IsAssetBundleUsed(string AssetbundleName){
			bool isUsed = false;
			// Only sandbox entries count; a bundle counts as used if it is any entry's SavePath or
			// appears in its dependency list.
			foreach (KeyValuePair<string,GameAssetInfo> kvp in _gameAssetInfo) {
				GameAssetInfo info = kvp.Value;
				if (info.SaveFolder == AssetSaveFolder.Sandbox){
					if (info.SavePath == AssetbundleName || info.Dependencies.Contains(AssetbundleName)) {
						isUsed = true;
					}
				}
			}
			return isUsed;
		}
		/// <summary>
		/// 删除更新之后游戏程序不在使用的资源
		/// </summary>
		/// <param name="assetbundleName">Assetbundle name.</param>
		private void DelUnUsedAssetBundle(string assetbundleName){
			// Removes both the file and its record, then rewrites AssetbundleInfo.txt once per
			// deleted bundle.
			string filePath = MRGameUtility.PlatformPersistentDataPath (assetbundleName);
			FileInfo fi = new FileInfo (filePath);
			if (fi.Exists) {
				fi.Delete ();
			}
			_assetbundleInfos.Remove (assetbundleName);
			ReWriteAssetInfoFile ();
		}

		/// <summary>
		/// 写入资源信息
		/// </summary>
		public void ReWriteAssetInfoFile(){
			string filePath = MRGameUtility.PlatformPersistentDataPath (ASSETBUNDLEINFONAME);
			FileInfo fi = new FileInfo (filePath);
			string result = string.Empty;
			List<string> content = new List<string> ();

			// Lines use the same comma and newline layout as ReWriteResInfoFile, without a
			// dependency column.
			foreach (KeyValuePair<string,AssetbundleInfo> kvp in _assetbundleInfos) {
				AssetbundleInfo info = kvp.Value;
				content.Add (info.AssetbundleName);
				content.Add (",");
				content.Add (info.Version);
				content.Add (",");
				content.Add (info.Md5);
				content.Add (",");
				content.Add (info.Length);
				content.Add ("\n");
			}

			if (_assetbundleInfos.Count > 0) {
				content.RemoveAt (content.Count - 1);
			}
			result = string.Concat(content.ToArray ());

			if (fi.Exists) {
				fi.Delete ();
			}
			using (StreamWriter sw = fi.CreateText ()) {
				sw.WriteLine (result);
			}
		}

		/// <summary>
		/// 加载资源实体
		/// 
		/// 1.如果资源存在于预置中，那么从Resources加载
		/// 2.如果资源存在于沙盒目录，那么从/PersistentData目录的assetbundle加载
		/// 3.加载耗时超过0.1秒时会输出日志
		/// 
		/// </summary>
		/// <returns>The sync.</returns>
		/// <param name="fileName">File name.</param>
		private Object LoadSync(string fileName){
			Object obj = null;

			if (_gameAssetInfo.ContainsKey(fileName)) {

				GameAssetInfo info = _gameAssetInfo [fileName];

				// Wall-clock time is measured around each load, and a log line is written when a
				// load takes longer than 0.1 seconds.
				float now = Time.realtimeSinceStartup;
				float used = 0.0f;
				switch(info.SaveFolder){
				case AssetSaveFolder.Resource:
					obj = LoadSyncFromRes (info.SavePath);
					used = Time.realtimeSinceStartup - now;
					if (used > 0.1f) {
						Debug.Log ("---------------end load --" + used.ToString ("F") + "--Resource--" + fileName);
					}
					break;
				case AssetSaveFolder.Sandbox:
					obj = LoadSyncFromBundle (info);
					used = Time.realtimeSinceStartup - now;
					if (used > 0.1f) {
						Debug.Log ("---------------end load --" + used.ToString ("F") + "--SandBox --" + fileName);
					}
					break;
				// Any other SaveFolder value logs an error and returns null.
				default:
					Debug.LogError ("Error to Load File with name " + fileName);
					break;
				}


			}
			return obj;
		}
		/// <summary>
		/// 从预置中加载
		/// </summary>
		/// <returns>The sync from res.</returns>
		/// <param name="path">Path.</param>
		private Object LoadSyncFromRes(string path){
			Object obj = null;
			obj = Resources.Load(path);
			return obj;
		}
		/// <summary>
		/// 从/PersistentData目录的assetbundle资源中加载资源
		/// </summary>
		/// <returns>The sync from bundle.</returns>
		/// <param name="info">Info.</param>
		private Object LoadSyncFromBundle(GameAssetInfo info){
			Object obj = null;


			// Dependency bundles are loaded before the main bundle and cached in
			// _dependenciesAsset, so each one is read from disk at most once while it stays
			// cached; a dependency that fails to load is not cached and is retried on the next
			// call.
			for (int i = 0; i < info.Dependencies.Count; i++) {
				if (!_dependenciesAsset.ContainsKey (info.Dependencies [i])) {
					AssetBundle assetbundle = LoadSynceAssetBundle(info.Dependencies [i]);
					if (assetbundle != null) {
						_dependenciesAsset [info.Dependencies [i]] = assetbundle;
					}
				}
			}

			AssetBundle bundle = LoadSynceAssetBundle (info.SavePath);
			if (bundle != null) {
				// The asset is looked up by FileName inside the bundle at SavePath; Unload(false)
				// frees the bundle but keeps the objects loaded from it.
				obj = bundle.LoadAsset (info.FileName);
				bundle.Unload (false);
			}

			return obj;
		}
		/// <summary>
		/// 加载assetbundle
		/// </summary>
		/// <returns>The synce asset bundle.</returns>
		/// <param name="path">Path.</param>
		private AssetBundle LoadSynceAssetBundle(string path){
			AssetBundle retValue = null;
			string url = MRGameUtility.PlatformPersistentDataPath (path);
			// Returns null when the file is missing; otherwise the whole file is read into memory
			// and loaded with AssetBundle.LoadFromMemory.
			if (File.Exists (url)) {
				byte[] rawFile = File.ReadAllBytes (url);
				AssetBundle bundle = AssetBundle.LoadFromMemory (rawFile);
				if (bundle != null) {
					retValue = bundle;
				}
			}
			return retValue;
		}
	}
}
