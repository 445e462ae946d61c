using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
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
}
