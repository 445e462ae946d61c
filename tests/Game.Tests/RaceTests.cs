using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The race (track scenes). MRScene.Start stops at MRCameraManager.Instance (the camera rig is scene content), after
// it has taken the selected level and its profile: the tests go through the rules beneath it.
public class RaceTests
{
	// As the level screen does: the level first, then the track scene (index >= Global.LevelSceneStart).
	static MRScene LoadTrack(string levelKey)
	{
		Global.selectedLevel = LevelInfo.GetLevelByKey(levelKey);
		Application.LoadLevel("Track_01");
		Play.Frames(2);
		Assert.Equal("Track_01", Application.loadedLevelName);
		return MRScene.Instance;
	}

	static MRUserProfile Profile { get { return Singleton<MRData>.Instance.UserProfile; } }

	[Fact]
	public void LoadingATrackBuildsTheLevelsGameplayFromTheTables()
	{
		Play.Boot();
		Global.selectedLevel = LevelInfo.GetLevelByKey("cs.1.3");
		// The track's spline is scene content: a straight 300-unit one (mesh x is the route's -z).
		GameObject track = new GameObject("TrackMesh");
		Vector3[] points = new Vector3[31];
		for (int i = 0; i < points.Length; i++)
			points[i] = new Vector3(-10f * i, 0, 0);
		track.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = points };
		track.AddComponent<MRTrackSpline>();
		UnityEngine.Object.DontDestroyOnLoad(track);

		LoadTrack("cs.1.3");

		// G_Race: five lanes two units apart, each trigger group at its table length, its objects in their lanes.
		Assert.Equal(new[] { -4f, -2f, 0f, 2f, 4f }, Array.ConvertAll(Global.TrackLines, l => l.GetComponent<MRTrackLine>().StartTrack.x));
		Assert.Equal(300f, Global.TrackLines[2].GetComponent<MRTrackLine>().Length);
		GameObject gameplay = GameObject.Find("G_Race");
		Transform triggers = gameplay.transform.Find("Triggers");
		Assert.Equal(new[] { "coins", "boar", "pad", "barrel", "crystal" }, Enumerable.Range(0, triggers.childCount).Select(i => triggers.GetChild(i).name));
		Transform boars = triggers.Find("boar");
		Assert.Equal("ChaserTrigger", boars.tag);
		Assert.Equal(80f, boars.GetComponent<MRTrigger>().triggerLength);
		Transform boar = boars.Find("boar0");
		MRNPCController npc = boar.GetComponent<MRNPCController>();
		Assert.Equal("NpcController", boar.tag);
		Assert.Equal(new Vector3(-2, 0, 80), boar.position);
		Assert.Equal(20, npc.HPMax);                       // npcinfo: type 141, level 1
		Assert.Equal(MRRunnerType.Chaser, boar.GetComponent<MRRunner>().runnerType);
		Transform coin = triggers.Find("coins/coin3");
		Assert.Equal("Pickup", coin.tag);
		Assert.Equal(new Vector3(0, 0, 39), coin.position);
		Assert.Equal(StageObjectType.PICKUP_Coin_01, coin.GetComponent<MRPickup>().pickupType);
		Assert.Equal("SpeedPad", triggers.Find("pad/pad0").tag);
		Assert.Equal("Obstacle", triggers.Find("barrel/barrel0").tag);

		// Leaving for the menu destroys the race after its scene; the pickups still reach the scene's lists.
		TextWriter console = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try { Application.LoadLevel("TitleScreen_00"); Play.Frames(1); }
		finally { Console.SetError(console); }
		Assert.DoesNotContain("MRPickup.OnDestroy", log.ToString());
	}

	[Fact]
	public void APerkBoughtBeforeTheRaceIsKeptAndUsedUpInTheRace()
	{
		Play.Boot();
		// MRUIBuyPowerUp.OnSelectBtnClick on an item not owned: charged (ConsumeCurrency), then counted, equipped, saved.
		MREquippedItem item = Profile.EquippedItemProfile.GetEquippedItem("Magneto");
		Assert.Equal(0, item.Count);
		Assert.False(Profile.SetEquippedItem("Magneto", true));
		item.Count++;
		item.IsEquipped = true;
		Profile.saveEquippedItemProfileToStorage(Profile.EquippedItemProfile);

		Play.Boot(firstRun: false);
		Assert.Equal(1, Profile.EquippedItemProfile.GetEquippedItem("Magneto").Count);
		Assert.True(Profile.SetEquippedItem("Magneto", true));
		Assert.Equal(2, Profile.UseEquippedItem("Magneto"));
		Assert.False(Profile.CheckEquippedItem("Magneto"));
		Assert.Equal(1, Profile.UseEquippedItem("Magneto"));
		Play.Boot(firstRun: false);
		Assert.Equal(0, Profile.EquippedItemProfile.GetEquippedItem("Magneto").Count);
	}

	[Fact]
	public void ASkillCastsOnceThenCoolsDownInRaceTimeBeforeItCastsAgain()
	{
		Play.Boot();
		MRScene scene = LoadTrack("cs.1.3");
		GameObject boss = new GameObject("Boss");
		MRNPCController user = boss.AddComponent<MRNPCController>();
		MRSkillFireBall skill = boss.AddComponent<MRSkillFireBall>();
		skill.CDTime = 1f;
		SkillManager skills = boss.AddComponent<SkillManager>();
		skills.userType = MRSkillUserType.Npc;
		skills.skillDatas = new[] { new MRBossSkillData { skillType = MRSkillType.FireBall } };
		skills.TotalSkillCount = 1;
		skills.MRStart();
		Assert.Same(user, skills.SkillUser);

		skills.startSkillSequence();
		Assert.True(skill.IsSkillEffectOn());
		skill.skillFnish();
		skills.startSkillSequence();
		Assert.False(skill.IsSkillEffectOn());
		scene.GamePause = true;
		PlayerHost.RunFrame(2f);
		skills.startSkillSequence();
		Assert.False(skill.IsSkillEffectOn());
		scene.GamePause = false;
		PlayerHost.RunFrame(0.5f);
		skills.startSkillSequence();
		Assert.False(skill.IsSkillEffectOn());
		PlayerHost.RunFrame(0.6f);
		skills.startSkillSequence();
		Assert.True(skill.IsSkillEffectOn());
	}

	[Fact]
	public void ThePlayersTalentSetsItsFlagOnTheRunnerAndAnotherTalentTakesItOff()
	{
		Play.Boot();
		LoadTrack("cs.1.3");
		// The player's runner with its talent components, started as MRRunnerController.MRStart starts them.
		GameObject runner = new GameObject("Runner");
		MRRunnerController controller = runner.AddComponent<MRRunnerController>();
		runner.AddComponent<MRSkillAutoSmash>();
		runner.AddComponent<MRSkillAutoJump>();
		runner.AddComponent<MRSkillAutoPick>();
		runner.AddComponent<MRSkillDropItem>();
		runner.AddComponent<MRSkillCoinAddition>();
		SkillManager skills = runner.AddComponent<SkillManager>();
		skills.userType = MRSkillUserType.Player;
		skills.skillDatas = Array.ConvertAll(new[] { MRSkillType.AutoSmash, MRSkillType.AutoJump, MRSkillType.AutoPick, MRSkillType.DropItem, MRSkillType.CoinAddition },
			t => new MRBossSkillData { skillType = t });
		// The current monster's talent (Kuru's CoinAddition) becomes the kind under test.
		TalentBaseInfo talent = Profile.GetCurTakentInfo();
		talent.Info.SType = MRSkillType.AutoPick;
		talent.Count = 3;
		talent.Rate = 0.25f;
		skills.MRStart();
		Assert.True(controller.AutoPick);
		Assert.Equal(3, controller.AutoPickCount);
		Assert.False(controller.AutoSmash || controller.AutoJump || controller.IsCoinAttack);

		// A restart sets them again from the talent now chosen (the runner's Reset calls InitSkillData).
		int DropRate() => (int)typeof(MRRunnerController).GetField("_dropRandomItemRate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(controller);
		foreach (MRSkillType kind in new[] { MRSkillType.AutoSmash, MRSkillType.AutoJump, MRSkillType.DropItem, MRSkillType.CoinAddition })
		{
			talent.Info.SType = kind;
			skills.InitSkillData();
			Assert.Equal(new[] { kind == MRSkillType.AutoSmash, kind == MRSkillType.AutoJump, false, kind == MRSkillType.CoinAddition },
				new[] { controller.AutoSmash, controller.AutoJump, controller.AutoPick, controller.IsCoinAttack });
			Assert.Equal(0, controller.AutoPickCount);
			Assert.Equal(kind == MRSkillType.DropItem ? 25 : 0, DropRate());
		}
	}

	[Fact]
	public void FinishersRankByReachTimeAheadOfRunnersStillRunning()
	{
		Play.Boot();
		MRRunnerController[] runners = Array.ConvertAll(new[] { 0f, 31.5f, 0f, 30.25f }, t =>
		{
			MRRunnerController c = new GameObject("Runner " + t).AddComponent<MRRunnerController>();
			c.ReachTime = t;
			return c;
		});
		// MRScene.CheckEnding sorts the runners by this rule and ranks the main runner among them.
		Array.Sort(runners);
		Assert.Equal(new[] { 30.25f, 31.5f, 0f, 0f }, Array.ConvertAll(runners, r => r.ReachTime));
	}

	[Fact]
	public void RunnerBoxesCollideInTheirLaneButNotAcrossLanesUnlessWideEnough()
	{
		Play.Boot();
		// Box sizes as MRHelper.buildGamePlay gives them: the main runner, a boar, a big whirlwind; lanes 2 apart.
		Bounds runner = new Bounds(Vector3.zero, new Vector3(0.7f, 2, 1.5f));
		Bounds boar = new Bounds(new Vector3(0, 1, 0), new Vector3(1.5f, 2, 6));
		Bounds whirlwind = new Bounds(new Vector3(0, 1, 0), new Vector3(4.5f, 2, 6));
		Transform me = new GameObject("Runner").transform;
		Transform other = new GameObject("Npc").transform;

		other.position = new Vector3(0, 0, 3);
		Assert.True(runner.IntersectsOBB(me, other, boar));
		other.position = new Vector3(2, 0, 3);
		Assert.False(runner.IntersectsOBB(me, other, boar));
		Assert.True(runner.IntersectsOBB(me, other, whirlwind));
		other.position = new Vector3(0, 3, 3);
		Assert.False(runner.IntersectsOBB(me, other, boar));

		// Turned boxes: their corners' axis-aligned extents overlap, the boxes themselves do not.
		Bounds square = new Bounds(Vector3.zero, new Vector3(2, 2, 2));
		me.rotation = other.rotation = Quaternion.Euler(0, 45, 0);
		other.position = new Vector3(1.8f, 0, 1.8f);
		Assert.False(square.IntersectsOBB(me, other, square));
		other.position = new Vector3(1.2f, 0, 1.2f);
		Assert.True(square.IntersectsOBB(me, other, square));
	}

	[Fact]
	public void AReviveCostsTheChaptersPriceForTheModeRisingWithEachRevive()
	{
		Play.Boot();
		MRScene scene = LoadTrack("cs.0.2");
		// MRUIContinueEndless.MREnter prices the revive; OKButtonClick charges it in crystals in Special mode.
		ChapterInfo.ReviveInfo prices = scene.CurrentLevel.ParentChapter.GetReviveInfoByMode(scene.CurrentLevel.Mode);
		Assert.Equal(MRMode.Special, scene.CurrentLevel.Mode);
		Assert.Equal(new[] { 10, 20, 40, 40 }, Array.ConvertAll(new[] { scene.ReviveCount, 1, 2, 5 }, prices.ReviveValue));
	}

	[Fact]
	public void RaceResultsKeepTheBestScoreAndStarsAndAreSavedWithTheCompletedLevel()
	{
		Play.Boot();
		MRScene scene = LoadTrack("cs.1.3");
		LevelInfo level = scene.CurrentLevel;
		LevelReward reward = CampaignInfoMgr.GetInstance().GetLevelsByChapter(level.ParentChapter.Id)[level.Rank].Reward;
		int coins = Profile.NormalCurrency;

		// What MRUIWinLose.CheckWinOrLose writes for a two-star win, then for a worse replay.
		MRLevelProfile result = scene.LevelProfile;
		result.EarnScore(900);
		result.EarnStars(2);
		Profile.AwardCurrency(new MRCurrency { gold = (int)(reward.coins[2 - 1] * reward.modeCoinRate[(int)level.Mode]) });
		Profile.SetLevelComplete(level, true);
		result.EarnScore(500);
		result.EarnStars(1);
		Profile.saveSingleLevelProfilesToStorage(result);

		Play.Boot(firstRun: false);
		MRLevelProfile saved = Profile.GetLevelProfile(level);
		Assert.Equal(900, saved.bestScores[(int)MRMode.Normal].score);
		Assert.Equal(2, saved.starNum);
		Assert.True(Profile.IsLevelComplete(level));
		Assert.Equal(coins + 100, Profile.NormalCurrency);
	}

	[Fact]
	public void EndingTheTutorialRaceAdvancesTheTutorialOnceAndGoesBackToTheMenu()
	{
		Play.Boot();
		MRScene scene = LoadTrack("cs.0.1");
		// MRScene.Start makes the tutorial's game play for a Tutorial race; its Ended handler calls MREndRace.
		MRTutorial tutorial = new MRTutorial();
		tutorial.SetScene(scene);
		Profile.TutorialProfile.progress = MRTutorialProgress.Finished;
		tutorial.MREndRace(0);
		Assert.Equal(MRTutorialProgress.Finished, Profile.TutorialProfile.progress);

		Profile.TutorialProfile.progress = MRTutorialProgress.NotStarted;
		tutorial.MREndRace(0);
		Assert.Equal(MRTutorialProgress.BoughtMonster, Profile.TutorialProfile.progress);
		Assert.Null(Global.selectedLevel);
		Assert.Equal(1, Global.selectedChapter.Id);
		for (int i = 0; i < 10 && Application.loadedLevelName != "TitleScreen_00"; i++)
			PlayerHost.RunFrame(0.5f);
		Assert.Equal("TitleScreen_00", Application.loadedLevelName);
		Assert.Equal(MRUIType.UIStage, Global.startType);

		Play.Boot(firstRun: false);
		Assert.Equal(MRTutorialProgress.BoughtMonster, Profile.TutorialProfile.progress);
	}
}
