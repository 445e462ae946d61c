using System.Linq;
using UnityEngine;
using Xunit;

// The endless level (cs.0.2, Mode Special, G_Special): the stage screen's button loads it, its track joins pieces
// that the Track_02 scene holds, and it runs on without a finish line until the runner is knocked out.
public class EndlessTests
{
	static MRUserProfile Profile { get { return RaceTests.Profile; } }

	// Track_02's content, bare: the scene directory, the holders of the joined pieces, and the track with one start
	// piece and one loop piece, each a straight 100 units. Kept across the load, as the scene would hold it.
	static void TrackContent()
	{
		GameObject scene = new GameObject("Track_02");
		Object.DontDestroyOnLoad(scene);
		scene.AddComponent<MRSceneObj>();
		GameObject track = Play.Content(scene, "Combine_Track", "Loop_Connect_Track", "TrackMesh_02");
		track.SetActive(false);
		MRTrackSpline spline = track.AddComponent<MRTrackSpline>();
		Mesh mesh = new Mesh { vertices = Enumerable.Range(0, 11).Select(i => new Vector3(-10f * i, 0, 0)).ToArray() };
		MRTrackPiece[] pieces = Enumerable.Range(0, 2).Select(i => new MRTrackPiece { prefab = Play.Content(scene, "Piece" + i + "/Mesh:MeshFilter").transform.parent.gameObject, trackPiece = Play.Content(scene, "Art" + i) }).ToArray();
		foreach (MRTrackPiece piece in pieces)
			piece.prefab.GetComponentInChildren<MeshFilter>().sharedMesh = mesh;
		spline.RandomTrackArray.Add(pieces[0]);
		spline.TrackPieceRes.Add(pieces[1]);
		spline.TrackResource.Add(new MRTrackResource { prefab = pieces[0].prefab, SkyBox = Play.Content(scene, "SkyBox") });
		track.SetActive(true);
	}

	// Level 1's two segments hold G_Race and G_Fight, in random order; G_Race's barrel stands where its group's
	// trigger stands, its group's distance into the segment. Returns whether this segment holds it.
	static bool BarrelAtItsGroup()
	{
		GameObject barrel = GameObject.Find("barrel0");
		if (barrel != null)
			Assert.Equal(GameObject.Find("barrel").transform.position.z, barrel.transform.position.z, 1);
		return barrel != null;
	}

	[Fact]
	public void TheEndlessLevelLevelsUpTwiceThenEndsOnAKnockOutWithItsScoreSaved()
	{
		Play.Boot();
		LevelInfo level = LevelInfo.GetLevelByKey("cs.0.2");
		RaceTests.RaceContent(level);
		// The main runner's prefab carries the tag by which the runner counts its laps.
		Play.Prefab("MRRunnerMain").tag = "MainRunner";
		// The stage screen's button: the fade, then LoadingMachine with the level's track.
		MRUIStage stage = new GameObject("Stage").AddComponent<MRUIStage>();
		stage.enabled = false;
		stage.EnterSpecialMode();
		TrackContent();
		for (int i = 0; i < 100 && Application.loadedLevelName != "LoadingMachine"; i++)
			RaceTests.Frames(1);
		MRScene scene = null;
		MRUIWinLose results = null;
		Assert.Equal("", Play.Log(() =>
		{
			// LoadingMachine's content, bare: the monster's stand, the teleport and gate effects, the door, the fade.
			Play.Content(new GameObject("LoadingMachine"), "MonsterPosition", "PFX_Teleport", "FX_LoadingGate_Blue", "Loading_Main", "GO_FadeInOut:MRFadeInOut", "backgroundCamera");
			for (int i = 0; i < 100 && Application.loadedLevelName != "Track_02"; i++)
				RaceTests.Frames(1);
			// The race restarts itself after the loading fade (MRScene.FadeReset), then is started as any race.
			RaceTests.Frames(6);
			scene = RaceTests.StartRace(MRScene.Instance);
			UIManager ui = scene.SceneGUI.uiManager;
			MRUIContinueEndless popup = BossTests.RevivePopup(scene);
			GameObject no = popup.transform.Find("Button_No").gameObject;
			MRCrystalShop shop = Play.Screen<MRCrystalShop>(ui, MRUIType.UICrystalShop);
			shop.CloseBtn = new GameObject("Btn_Close");
			shop.MRStart();
			results = CollectTests.Results(scene);

			// No finish line: at the segment's end the NPC level rises and the next segment is built.
			// Each level-up makes the boars stronger.
			GameObject boar = GameObject.Find("boar0");
			int hp = boar.GetComponent<MRNPCControllerBase>().HP;
			bool barrels = BarrelAtItsGroup();
			for (int i = 0; i < 1000 && scene.SpecialData.RoundLevel < 2; i++)
				RaceTests.Frames(1);
			Assert.Equal(5, scene.SpecialNpcLevel);
			Assert.NotSame(boar, GameObject.Find("boar0"));
			Assert.True(GameObject.Find("boar0").GetComponent<MRNPCControllerBase>().HP > hp);
			Assert.NotEqual(barrels, BarrelAtItsGroup());
			for (int i = 0; i < 1000 && scene.SpecialData.RoundLevel < 3; i++)
				RaceTests.Frames(1);
			Assert.Equal(6, scene.SpecialNpcLevel);

			// On its last point the runner is knocked out: the revive is offered for crystals. Short of them, Continue
			// opens the crystal shop, whose close brings the revive back; refused, the race ends.
			MRRunnerController runner = scene.GetMainRunnerController();
			runner.HP = 1;
			for (int i = 0; i < 600 && !scene.GamePause; i++)
				RaceTests.Frames(1);
			Assert.Equal(MRRaceState.InRace, scene.State);
			Assert.Equal("10", popup.transform.Find("Crystal_Price").GetComponent<UILabel>().text);
			Play.Tap(popup.transform.Find("Button_Continue").gameObject);
			Assert.True(shop.gameObject.activeSelf && !popup.gameObject.activeSelf);
			UIEventListener.Get(shop.CloseBtn).onClick(shop.CloseBtn);
			Assert.True(popup.gameObject.activeSelf && !shop.gameObject.activeSelf);
			Play.Tap(no);
			for (int i = 0; i < 600 && scene.State != MRRaceState.Ended; i++)
				RaceTests.Frames(1);
			// Once the popup is back, the shop's close only hides the shop: opened after the race, it leaves the revive.
			ui.openPopUI(MRUIType.UICrystalShop, 0f);
			UIEventListener.Get(shop.CloseBtn).onClick(shop.CloseBtn);
			RaceTests.Frames(30);
			Assert.False(shop.gameObject.activeSelf || popup.gameObject.activeSelf);
			Assert.Equal(MRRaceState.Ended, scene.State);
		}, errors: true));

		// The results' endless panel shows the level reached; the score is kept with the level.
		Assert.Equal("6级", results.transform.parent.Find("FinishRallyPanel/Label_LevelCleared").GetComponent<UILabel>().text);
		int score = scene.Counter.Score;
		Play.Boot(firstRun: false);
		MRLevelProfile saved = Profile.GetLevelProfile(level);
		Assert.Equal(1, saved.playCount);
		Assert.Equal(score, saved.bestScores[(int)MRMode.Special].score);
	}
}
