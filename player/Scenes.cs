// The scene table of the player's build settings: each scene's root objects and components, as far as the
// code shows what the scene holds (its art and layout are not here). Build index = order of registration.
using CALVINEX;
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		PlayerHost.AddScene("MainRouter", MainRouter);
		PlayerHost.AddScene("intro", () => new GameObject("LoadingIntro").AddComponent<LoadingIntro>());
		PlayerHost.AddScene("Loading", () => new GameObject("MRLoading").AddComponent<MRLoading>());
		PlayerHost.AddScene("TitleScreen_00", () =>
		{
			new GameObject("UIManager").AddComponent<UIManager>();
			new GameObject("MRUIManager").AddComponent<MRUIManager>();
		});
		PlayerHost.AddScene("MonsterSelection2", () => new GameObject("backgroundCamera").AddComponent<MRMonsterSelection>());
		PlayerHost.AddScene("LoadingMachine", () => new GameObject("LoadingScene3D").AddComponent<LoadingScene3D>());
		// Track scenes from Global.LevelSceneStart (the names of the track table): art only; the race,
		// its MRScene among it, is built from the tables by MRData on loading.
		PlayerHost.AddScene("Track_01", () => { });
		PlayerHost.AddScene("Track_02", () => { });
		PlayerHost.AddScene("LoadingScene", () => new GameObject("LoaddingScene").AddComponent<LoaddingScene>());
	}

	// The boot objects, as MRTrigger2.PlayGame builds them.
	static void MainRouter()
	{
		GameObject go = new GameObject("GameManager");
		GameManager gameManager = go.AddComponent<GameManager>();
		go.AddComponent<MRData>();
		gameManager.router = new GameObject("MRRouter").AddComponent<MRRouter>();
	}
}
