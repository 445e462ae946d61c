// Stand-in for Unity's UnityEngine.Application (the Android player), RuntimePlatform, SendMessageOptions.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		static string Folder(string name) { string path = dataPath + "/" + name; Directory.CreateDirectory(path); return path; }

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>
		/// Reachability is always local network here, while Unity reports the device's current
		/// connection.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static string loadedLevelName { get { return PlayerHost.SceneName(PlayerHost.loadedLevel); } }
		public static bool isLoadingLevel { get { return PlayerHost.IsLoading; } }

		// The level is loaded at the end of the frame.
		public static void LoadLevel(string name) { int index = PlayerHost.SceneIndex(name); if (PlayerHost.CheckScene(index, name)) PlayerHost.RequestLoad(index); }
		public static AsyncOperation LoadLevelAsync(string name) { int index = PlayerHost.SceneIndex(name); return PlayerHost.CheckScene(index, name) ? PlayerHost.RequestLoadAsync(index) : null; }

		public static void Quit() { PlayerHost.QuitRequested = true; }
		/// <summary>
		/// No screenshot file is written in this stub, unlike Unity, which saves one.
		/// </summary>
		public static void CaptureScreenshot(string filename) { }
	}

	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
