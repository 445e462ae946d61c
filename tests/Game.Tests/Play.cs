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
		new GameObject("Camera").transform.SetParent(root.transform);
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

	// What the action writes to the log (Debug.Log goes to standard output).
	public static string Log(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(console); }
		return log.ToString();
	}
}
