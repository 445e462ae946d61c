using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	// The game's requests go through http_proxy to this free loopback port, where NetworkTests' game
	// server or ShopTests' listener answers. HttpClient reads the variable once per process: it is set
	// when the test assembly loads, before any request.
	public static readonly int ServerPort = FreePort();

	[ModuleInitializer]
	internal static void UseProxy()
	{
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ServerPort);
		Environment.SetEnvironmentVariable("no_proxy", null);
		Environment.SetEnvironmentVariable("NO_PROXY", null);
	}

	static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	// A fresh player with the game's scene table; scene 0 ("MainRouter") boots the game.
	public static void Boot(bool firstRun = true)
	{
		PlayerHost.Reset();
		if (firstRun)
			PlayerPrefs.DeleteAll();
		Scenes.Register();
		PlayerHost.LoadFirstScene();
		PlayerHost.RunFrame();
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
			PlayerHost.RunFrame();
	}

	// The menu's UIManager, started with the camera its MRStart looks up and no screen of its own.
	public static UIManager Menu()
	{
		GameObject root = new GameObject("UI Root");
		Content(root, "Camera:Camera UICamera");
		UIManager ui = root.AddComponent<UIManager>();
		ui.startUI = MRUIType.None;
		ui.MRStart();
		return ui;
	}

	// A screen component on its own object in its manager's slot, without widgets (they are the scene's).
	public static T Screen<T>(UIManager ui, MRUIType type) where T : MRUIBase
	{
		T screen = new GameObject(type.ToString()).AddComponent<T>();
		screen.SetUIManager(ui);
		screen.UIType = type;
		ui.UIs[(int)type] = screen;
		return screen;
	}

	// Scene or prefab content that the repository does not hold, built bare under root: each entry is a path of
	// names, then after ':' the components of its last object (game or engine types). What is there is kept;
	// returns the last entry's object.
	public static GameObject Content(GameObject root, params string[] entries)
	{
		GameObject go = root;
		foreach (string entry in entries)
		{
			string[] parts = entry.Split(':');
			go = root;
			foreach (string name in parts[0].Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				Transform child = go.transform.Find(name);
				if (child == null)
				{
					child = new GameObject(name).transform;
					child.SetParent(go.transform);
				}
				go = child.gameObject;
			}
			foreach (string typeName in parts.Length > 1 ? parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0])
			{
				Type type = typeof(MRScene).Assembly.GetType(typeName) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + typeName);
				if (go.GetComponent(type) == null)
					typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
			}
		}
		return go;
	}

	// A tap as NGUI sends it (press, release), then the 0.25 s that the screens wait before the next one.
	public static void Tap(GameObject button)
	{
		UIEventListener.Get(button).onPress(button, true);
		UIEventListener.Get(button).onPress(button, false);
		PlayerHost.RunFrame(0.25f);
	}

	// A prefab as the asset manager loads it (a blank placeholder until a test gives it content).
	public static GameObject Prefab(string name) { return (GameObject)CALVINEX.MRAssetManager.Instance.Load(name); }

	// What the action writes to the log: Debug.Log goes to standard output, warnings, errors and exceptions to
	// standard error.
	public static string Log(Action action, bool errors = false)
	{
		TextWriter console = errors ? Console.Error : Console.Out;
		StringWriter log = new StringWriter();
		if (errors) Console.SetError(log); else Console.SetOut(log);
		try { action(); }
		finally { if (errors) Console.SetError(console); else Console.SetOut(console); }
		return log.ToString();
	}
}
