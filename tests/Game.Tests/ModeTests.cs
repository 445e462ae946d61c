using UnityEngine;
using Xunit;

/// <summary>
/// A level's modes (Rally, Time Attack, Challenge), chosen with the mode buttons of its tile on the level
/// screen, then raced.
/// </summary>
public class ModeTests
{
	static MRUserProfile Profile { get { return RaceTests.Profile; } }

	// MRUIStageSelection started as the title scene holds it when a race sends the player back to it, and entered
	// in the next frame: the scene's island, XP bar and energy pips, the screen's widgets, and in Rally0<chapter> the
	// tile of the chapter's first level with the widgets that MRLevelSelectButton looks up.
	static MRUIStageSelection LevelScreen(int chapter)
	{
		GameObject scene = new GameObject("Scene");
		scene.AddComponent<MRSceneObj>();
		Play.Content(scene, "backgroundCamera:Camera", "CamPos_01", "CamPos_02", "IslandMonster/SelectedMonster_Pos",
			"IslandMonster/PFX_Tired:ParticleSystem", "CharacterXP_Bar/CharacterXP/PFX_BarLoop", "CharacterXP_Bar/CharacterXP/PFX_BarGrow",
			"CharacterXP_Bar/PFX_LevelUp", "CharacterXP_Bar/CharacterXP_Start", "CharacterXP_Bar/CharacterXP_End");
		for (int i = 0; i < 10; i++)
			foreach (string effect in new[] { "EnergyOn_0" + i + "/EnergySpawnOn", "EnergyOn_0" + i + "/EnergyLoopOn", "EnergyOn_0" + i + "/EnergyUse",
				"EnergyOff_0" + i + "/EnergySpawnOff", "EnergyOff_0" + i + "/EnergyLoopOff", "EnergyOff_0" + i + "/EnergyGain" })
				Play.Content(scene, "EnergyBar/EnergyBar_PFX/" + effect);
		UIManager ui = Play.Menu();
		MRUIStageSelection screen = Play.Screen<MRUIStageSelection>(ui, MRUIType.UIStageSlection);
		GameObject go = screen.gameObject;
		Play.Content(go, "Gui_Info.", "Gui_Info./NPCRequirements", "Gui_Info./BonusRequirements", "Gui_Info./BossRequirements", "Gui_Info./ScoreRequirements",
			"PlayerTip/Tut_Peep", "PlayerTip/Label_Tip01:UILabel", "Label_MonsterLevel:UILabel", "Label_MonsterName:UILabel", "Label_MonsterXP:UILabel",
			"Label_MonsterXP_NextLevel:UILabel", "Label_MonsterXP_Slash", "MonsterInfo/gui_UpgradeTime/Label_TimeRemaining:UILabel",
			"MonsterInfo/gui_UpgradeTime/Button:BoxCollider", "MonsterInfo/PlayAnimation:BoxCollider", "buttonNext/Upgrade", "buttonBack", "Gui_Invite friend",
			"Label_LevelUp:TweenScale TweenColor", "gui_EnergyRegenCountDown/Label:UILabel", "DailyBonus");
		for (int i = 1; i <= 3; i++)
			Play.Content(go, "Gui_Info./NPCRequirements/StarScore_" + i + ":UILabel", "Gui_Info./BonusRequirements/StarScore_" + i + ":UILabel",
				"Gui_Info./ScoreRequirements/Label_StarLevel0" + i + ":UILabel", "MonsterTag/Monster0" + (i - 1) + ":UISprite TweenPosition");
		// The screen's mode buttons come first, where its start finds them; then a tile for each of the chapter's levels.
		foreach (string mode in new[] { "buttonRally", "buttonTime", "buttonChallenge" })
			Play.Content(go, mode + "/Label:UILabel", mode + "/Sprite:UISprite");
		Play.Content(go, "Rally0" + chapter + ":UIScrollView");
		for (int i = 0; i < CampaignInfoMgr.GetInstance().GetLevelsByChapter(chapter).Count; i++)
		{
			string tile = "Rally0" + chapter + "/StageWindow_0" + i;
			foreach (string mode in new[] { "buttonRally", "buttonTime", "buttonChallenge" })
				Play.Content(go, tile + "/" + mode + "/Label:UILabel", tile + "/" + mode + "/Sprite:UISprite");
			Play.Content(go, tile + "/LevelWindow:UISprite", tile + "/CurrentLevel/Play");
		}
		Global.startType = MRUIType.UIStageSlection;
		// Started, then entered, as the menu shows it: both build the tiles.
		screen.MRStart();
		screen.MREnter();
		Play.Frames(1);
		return screen;
	}

	// The level's chapter opened by the level before it, the level three-starred in its normal race as MRUIWinLose
	// records it (isRallyFinish) and, for the Challenge button, in its time race (isTimeFinish), and the level after it
	// open and current; then, on the level screen, the level's tile tapped and its mode button.
	static LevelInfo TapModeButton(string levelKey, string opener, string button)
	{
		Play.Boot();
		LevelInfo level = LevelInfo.GetLevelByKey(levelKey);
		Profile.TutorialProfile.progress = MRTutorialProgress.Finished;
		Profile.SetLevelComplete(LevelInfo.GetLevelByKey(opener), true);
		MRLevelProfile won = Profile.GetLevelProfile(level);
		won.isFirstUnlcok = false;
		won.EarnStars(3);
		won.isRallyFinish = true;
		won.isTimeFinish = button == "buttonChallenge";
		Profile.SetLevelComplete(level, true);
		Profile.GetLevelProfile(CampaignInfoMgr.GetInstance().GetLevelsByChapter(level.ParentChapter.Id)[level.Rank + 1]).isFirstUnlcok = false;
		Global.selectedChapter = level.ParentChapter;
		MRUIStageSelection screen = LevelScreen(level.ParentChapter.Id);
		// Tiles take taps once the energy pips are up, at the end of the screen's move in (a tween of the scene's).
		screen._acceptLevel = true;
		GameObject tile = MRHelper.FindInChildren(screen.gameObject, "StageWindow_0" + (level.Rank - 1));
		UIEventListener.Get(tile).onClick(tile);
		Play.Tap(tile.transform.Find(button).gameObject);
		return level;
	}

	[Fact]
	public void TheTimeButtonOfAThreeStarredLevelMakesItsRaceATimeAttackRatedByTheTimeLeft()
	{
		LevelInfo level = TapModeButton("cs.2.1", "cs.1.3", "buttonTime");
		Assert.Equal(MRMode.TimeAttack, level.Mode);
		// The level's 100 s count down while the race is on; at the line the share left earns the stars of its
		// time goals (10, 30, 50 %). The run takes about 42 s, or 5 s less when the runner meets the time pickup.
		MRScene scene = RaceTests.StartRace(level.Key);
		for (int i = 0; i < 2000 && scene.State != MRRaceState.Ended; i++)
			RaceTests.Frames(1);
		scene.Counter.CheckStars();
		Assert.InRange(scene.Counter.LeftTimeAttack, 50f, 70f);
		Assert.Equal(3, scene.Counter.StarsEarned);
	}

	// The Challenge button makes 4-1 a challenge, raced with G_Race_Npcs' rivals a level up and rated by the share of
	// the four that count (the Ginos, the Rugg, the boar king) felled; and 2-1 one with its two.
	[Fact]
	public void TheChallengeButtonOfATimedLevelMakesItsRaceAChallengeRatedByTheRivalsFelled()
	{
		LevelInfo level = TapModeButton("cs.4.1", "cs.3.3", "buttonChallenge");
		Assert.Equal(MRMode.Challenge, level.Mode);
		MRScene scene = RaceContentTests.Race(level);
		MRNPCControllerBase shoes = GameObject.Find("shoes0").GetComponent<MRNPCControllerBase>();
		Assert.Equal(30, shoes.HPMax);
		Assert.Equal(4, scene.Counter.TotalNpcCount);
		// Two of the four felled by a full hit: half, which meets 0.6 of four rounded (two), not all four.
		foreach (string name in new[] { "shoes0", "king0" })
		{
			MRNPCControllerBase npc = GameObject.Find(name).GetComponent<MRNPCControllerBase>();
			npc.Hurt(0.1f, true, npc.HP);
		}
		for (int i = 0; i < 1500 && scene.State != MRRaceState.Ended; i++)
			RaceTests.Frames(1);
		scene.Counter.CheckStars();
		Assert.Equal(2, scene.Counter.NpcCount);
		Assert.Equal(2, scene.Counter.StarsEarned);

		// 2-1's challenge counts the two boars of G_Race's "rival" group; with neither felled it is lost.
		scene = RaceContentTests.Race(TapModeButton("cs.2.1", "cs.1.3", "buttonChallenge"));
		Assert.Equal(2, scene.Counter.TotalNpcCount);
		for (int i = 0; i < 1500 && scene.State != MRRaceState.Ended; i++)
			RaceTests.Frames(1);
		scene.Counter.CheckStars();
		Assert.Equal(0, scene.Counter.StarsEarned);
		Assert.False(scene.Counter.CheckBreakInRace());
	}

	// A locked tile's tap leaves the screen with no current level; a mode button pressed then changes nothing.
	[Fact]
	public void AModeButtonPressedAfterALockedTilesTapChangesNothing()
	{
		Play.Boot();
		Profile.TutorialProfile.progress = MRTutorialProgress.Finished;
		Profile.SetLevelComplete(LevelInfo.GetLevelByKey("cs.1.3"), true);
		LevelInfo level = LevelInfo.GetLevelByKey("cs.2.2");
		Global.selectedChapter = level.ParentChapter;
		MRUIStageSelection screen = LevelScreen(2);
		screen._acceptLevel = true;
		GameObject tile = MRHelper.FindInChildren(screen.gameObject, "StageWindow_01");
		UIEventListener.Get(tile).onClick(tile);
		Play.Tap(tile.transform.Find("buttonChallenge").gameObject);
		Assert.Equal(MRMode.Fight, level.Mode);
	}
}
