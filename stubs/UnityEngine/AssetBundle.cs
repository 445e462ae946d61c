// Stand-in for Unity's AssetBundle, AssetBundleRequest and ResourceRequest: the art is not here, so assets load as Resources' blank placeholders.
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public static AssetBundle LoadFromMemory(byte[] binary) { return binary == null || binary.Length == 0 ? null : new AssetBundle(); }
		// A load without a type is taken as a prefab.
		public Object LoadAsset(string name) { return Resources.Placeholder(typeof(GameObject), name); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest { asset = Resources.Placeholder(typeof(T), name) }; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	// Done at once.
	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset;
		internal override bool isDone { get { return true; } }
		public override float progress { get { return 1f; } }
	}

	public class ResourceRequest : AsyncOperation { }
}
