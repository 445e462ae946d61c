using System.Linq;
using UnityEngine;
using Xunit;

// The pickup (Collect) level: cs.6.3 runs its track backwards, from the end, for the pickups of G_Collect; it is rated by
// score and counts the pickups of its FinishParamType for the missions.
public class CollectTests
{
	// The results popup and the high-score list it shows, bare, in the in-game GUI's slots and started as the GUI starts
	// them. The pickup and endless levels are their chapters' last levels: their win panel is the finish-rally panel.
	internal static MRUIWinLose Results(MRScene scene)
	{
		UIManager ui = scene.SceneGUI.uiManager;
		MRUIHighScoreList scores = Play.Screen<MRUIHighScoreList>(ui, MRUIType.UIHighScoreList);
		MRUIWinLose results = Play.Screen<MRUIWinLose>(ui, MRUIType.UIWinLose);
		scores.name = "HighScoreListPanel";
		scores.transform.SetParent(ui.transform);
		results.transform.SetParent(ui.transform);
		Play.Content(scores.gameObject, ":MRUITweenController", "Scroll View_Ranking:UIScrollView", "Connecting", "User_LeaderBoard_GameUI/Label_Friend:UILabel",
			"User_LeaderBoard_GameUI/Sprite_Profile:UITexture", "User_LeaderBoard_GameUI/Label_ScoreAmount:UILabel", "User_LeaderBoard_GameUI/Label_PlayerLevel:UILabel");
		Play.Content(ui.gameObject, "FinishRallyPanel/Label_StarAmount:UILabel", "FinishRallyPanel/Label_StarTotal:UILabel");
		Play.Content(results.gameObject, "PlayerTip", "CommonPanel/gui_BuyCoin:BoxCollider", "CommonPanel/gui_BuyCrystal:BoxCollider", "CommonPanel/gui_BuyTries:BoxCollider",
			"CommonPanel/Label_Coin:UILabel", "CommonPanel/Label_Gold:UILabel", "CommonPanel/Label_Tries:UILabel", "gui_Exp", "Label_CharacterLevel:UILabel",
			"gui_XpBar:MeshRenderer", "Sprite_PlayerProfile:UITexture", "Winpanel_Time/Gui_Timepoint/gui_TimeCircle:MeshRenderer",
			"Winpanel_Time/Gui_Timepoint/Label_ScoreBonus:UILabel", "Winpanel_Time/Gui_Timepoint/PFX_StarEarned", "LosePanel/ButtonAgain");
		Play.Content(ui.gameObject, new[] { "Label_LevelCleared:UILabel", "Label_Coins:UILabel", "Label_Coins/TransferCoins:Animation", "Label_Crystal:UILabel",
			"Label_Crystal/TransferCrystals:Animation", "ExpMonsterBar:UISlider", "ExpMonsterBar/Label_Exp", "ExpMonsterBar/Label_Upgrade",
			"ExpMonsterBar/Label_ExpAmount:UILabel", "ExpMonsterBar/Label_ExpNextLvl:UILabel", "ButtonNextRace", "ButtonAgain", "ButtonUpgrade" }
			.Select(e => "FinishRallyPanel/" + e).ToArray());
		Play.Content(Play.Prefab("RallyComplete"), "MonPos_01");
		results.coinsParticle = results.crystalsParticle = results.scoreParticle = Play.Content(results.gameObject, "PFX_Count:ParticleSystem").GetComponent<ParticleSystem>();
		scores.MRStart();
		results.MRStart();
		return results;
	}

	[Fact]
	public void APickupLevelIsWonByItsScoreAndItsPickupsCountForTheMissions()
	{
		Play.Boot();
		// The first star's banner on the HUD, its six labels.
		for (int i = 0; i < 6; i++)
			Play.Content(Play.Prefab(MRHelper.getInGameGUI()), "HUD/GUI_Complete/label0" + i + ":TweenScale");
		LevelInfo level = LevelInfo.GetLevelByKey("cs.6.3");
		Assert.Equal(MRMode.Collect, level.Mode);
		// No mission of the table counts the level's pickup kind (its coins, FinishParamType NONE): here mission 0's first star does.
		MissionInfoMgr.GetInstance().GetInfoById(0).GetInfoById(0)._finishtype = level.FinishParamType;
		MRScene scene = RaceTests.LoadTrack("cs.6.3", 1);
		Assert.Equal("", Play.Log(() =>
		{
			RaceTests.StartRace(scene);
			Results(scene);
			for (int i = 0; i < 1000 && scene.State != MRRaceState.Ended; i++)
				RaceTests.Frames(1);
		}, errors: true));
		// The runner ran from the track's end to its start through the six coins in its lane (10 each): one star of
		// 50, 100, 150, the level complete, its score kept under the Collect mode, the six pickups counted.
		Assert.Equal(MRRaceState.Ended, scene.State);
		Assert.True(scene.GetMainRunnerController().transform.position.z <= 0);
		Assert.Equal(60, scene.Counter.Score);
		MRLevelProfile saved = RaceTests.Profile.GetLevelProfile(level);
		Assert.True(RaceTests.Profile.IsLevelComplete(level));
		Assert.Equal(1, saved.starNum);
		Assert.Equal(60, saved.bestScores[(int)MRMode.Collect].score);
		Assert.Equal(6, RaceTests.Profile.GetMissionProfile(0).completeNum);
	}

	[Fact]
	public void APickupLevelsCameraStartsAheadOfTheRunnerAsOnAForwardTrack()
	{
		Play.Boot();
		// The traditional camera starts startDistance (10) ahead of the runner in its running direction: on cs.6.3,
		// run from the track's end, 10 short of the end where the runner stands.
		MRScene scene = RaceTests.StartRace("cs.6.3");
		Assert.Equal(300f, scene.GetMainRunnerController().Runner.MoveUtility.moveLength);
		Assert.Equal(290f, scene.CameraTrad.Utility.moveLength);
	}
}
