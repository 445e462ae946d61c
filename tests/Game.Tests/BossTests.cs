using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The boss battles, each its chapter's last level: cs.3.3 Lacy, cs.4.3 Scorpy, cs.5.3 Gruppy. MRHelper builds the
// boss from the level's Boss trigger and loads the boss's race scene; the bosses' prefabs (their model, SkillManager
// and skills) and race scenes are content the repository does not hold. The tests make them bare: the race scene as
// RaceTests makes it, with the laser camera's lanes that a boss battle looks through.
public class BossTests
{
	static MRScene StartBoss(string levelKey, string raceScene, string boss, string components, params MRSkillType[] skills)
	{
		LevelInfo level = LevelInfo.GetLevelByKey(levelKey);
		RaceTests.RaceContent(level, raceScene);
		GameObject race = Play.Prefab(raceScene);
		Play.Content(race, "Camera_Laser/MainCamera:Camera", "Rig/CameraLaser/Camerapos_01");
		for (int i = 0; i < 5; i++)
			Play.Content(race, "Rig/CameraLaser/Line" + i + ":MRTrackLine").GetComponent<MRTrackLine>().trackId = i;
		race.GetComponentInChildren<MRCameraLaser>(true).rotations = new Vector3[5];
		Play.Content(Play.Prefab(MRHelper.getInGameGUI()), "HUD/Gui_Bosscount/gui_Heart00:ParticleSystem", "HUD/Gui_Bosscount/gui_Heart01:ParticleSystem",
			"HUD/Gui_Bosscount/gui_Heart02:ParticleSystem");
		Play.Prefab("MRRunnerMain").tag = "MainRunner";
		foreach (string art in new[] { "GO_VFX_FireWall", "GO_VFX_SandWall", "Boss01_FireBall_Big" })
			Play.Content(Play.Prefab(art), ":BoxCollider");
		Play.Content(Play.Prefab("A_Npc_Ball_Spike"), "Model:Animator TweenPosition", "GO_Boss02_SpikeBallFlames", "Trans_Ball", "Npc_Warning", "POS_DestroyFX");
		GameObject prefab = Play.Prefab(boss);
		Play.Content(prefab, ":MRRunner SkillManager " + components, "Model:Animator", "hand_L", "hand_R");
		prefab.tag = "NpcController";
		prefab.GetComponent<SkillManager>().userType = MRSkillUserType.Normal;
		prefab.GetComponent<SkillManager>().skillDatas = Array.ConvertAll(skills, t => new MRBossSkillData { skillType = t });

		Global.selectedLevel = level;
		Application.LoadLevel("Track_01");
		Play.Frames(1);
		return RaceTests.StartRace(MRScene.Instance);
	}

	// The revive popup that a knock-out opens, bare, beside the power-up screen whose coin sprite it reads.
	internal static MRUIContinueEndless RevivePopup(MRScene scene)
	{
		UIManager ui = scene.SceneGUI.uiManager;
		Play.Content(Play.Screen<MRUIBuyPowerUp>(ui, MRUIType.UIBuyPowerItem).gameObject, "gui_Coin:UISprite");
		MRUIContinueEndless popup = Play.Screen<MRUIContinueEndless>(ui, MRUIType.UIContinueEndless);
		Play.Content(popup.gameObject, "Button_Continue", "Icon:UISprite", "Crystal_Price:UILabel", "Label_CountDownTimer:UILabel", "Button_No");
		popup.MRStart();
		return popup;
	}

	// Race frames until the condition holds; the boss's skill in each frame is recorded.
	static List<MRSkillType> RunUntil(MRScene scene, Func<bool> done, int frames = 600)
	{
		SkillManager skills = GameObject.FindObjectOfType<MRBossBase>().GetComponent<SkillManager>();
		List<MRSkillType> cast = new List<MRSkillType>();
		for (int i = 0; i < frames && !done(); i++)
		{
			RaceTests.Frames(1);
			cast.Add(skills.currentSkill.skillType);
		}
		return cast;
	}

	[Fact]
	public void LacysFireBallsAndFireWallHitTheRunnerAndTheThirdHitOffersARevivePricedInCrystals()
	{
		Play.Boot();
		MRScene scene = StartBoss("cs.3.3", "MRRaceScene_Lacy", "Boss01_Lacy", "MRBossBase MRSkillFireBall MRSkillFireWall", MRSkillType.FireBall, MRSkillType.FireWall);
		// createBossLacy: the boss under its trigger with its 15 fire balls and fire wall; Lacy's race scene.
		Transform trigger = GameObject.Find("BOSS_LACY").transform;
		Assert.NotNull(trigger.GetComponentInChildren<MRBossBase>());
		Assert.Equal(15, trigger.GetComponentsInChildren<MRFireBallController>().Length);
		Assert.NotNull(trigger.GetComponentInChildren<MRFireWallController>());
		Assert.Equal("MRRaceScene_Lacy(Clone)", scene.name);
		MRUIContinueEndless popup = RevivePopup(scene);
		GameObject no = popup.transform.Find("Button_No").gameObject;

		// The boss throws a fire ball down the runner's lane, then the wall comes up from behind it, in turn; each hit
		// is one of the three the level allows. The third opens the revive, priced from the chapter's crystals.
		MRRunnerController runner = scene.GetMainRunnerController();
		List<MRSkillType> hitBy = new List<MRSkillType>();
		string log = Play.Log(() =>
		{
			for (int hits = 0; hits < 3; hits++)
				hitBy.Add(RunUntil(scene, () => runner.hurtedTime > hits).Last());
			RunUntil(scene, () => scene.GamePause, 10);
		}, errors: true);
		Assert.True(log == "", log);
		Assert.Contains(MRSkillType.FireBall, hitBy);
		Assert.Contains(MRSkillType.FireWall, hitBy);
		Assert.True(scene.GamePause);
		Assert.Equal("10", popup.transform.Find("Crystal_Price").GetComponent<UILabel>().text);
		Assert.Equal("Crystal_01_Game", popup.transform.Find("Icon").GetComponent<UISprite>().spriteName);

		// Declined, the race ends lost: no star.
		Play.Tap(no);
		RunUntil(scene, () => scene.State == MRRaceState.Ended);
		Assert.Equal(MRRaceState.Ended, scene.State);
		scene.Counter.CheckStars();
		Assert.Equal(0, scene.Counter.StarsEarned);
		Assert.False(scene.Counter.CheckBreakInRace());
	}

	[Fact]
	public void ScorpysHandsCrossTheLanesAndItsSequenceGoesOnThroughItsArmsSummonsAndSandWall()
	{
		Play.Boot();
		MRScene scene = StartBoss("cs.4.3", "MRRaceScene_Scropy", "Boss02_Scorpy", "MRBossBase MRSkillSideRocket MRSkillRotateRocket MRSkillPigGroup MRSkillFireWall",
			MRSkillType.Rocket, MRSkillType.RocketRotate, MRSkillType.Summon, MRSkillType.FireWall);
		// createBossScorpy: the quick sand and the sand wall beside the boss; the hands and summons are the level's NPCs.
		Transform trigger = GameObject.Find("BOSS_SCORPY").transform;
		Assert.NotNull(trigger.Find("FX_QuickSand"));
		Assert.Equal(StageObjectType.SandWall, trigger.GetComponentInChildren<MRFireWallController>().type);
		Assert.NotNull(GameObject.Find("GO_VFX_SandWall(Clone)"));

		// The hands fly across in turn and knock the runner; then the arms sweep, the boars are summoned and the sand
		// wall comes; and round again.
		MRRunnerController runner = scene.GetMainRunnerController();
		SkillManager skills = GameObject.FindObjectOfType<MRBossBase>().GetComponent<SkillManager>();
		string log = Play.Log(() =>
		{
			Assert.All(RunUntil(scene, () => runner.hurtedTime > 0), t => Assert.Equal(MRSkillType.Rocket, t));
			Assert.Contains(MRSkillType.RocketRotate, RunUntil(scene, () => skills.currentSkill.skillType == MRSkillType.FireWall));
			Assert.True(GameObject.Find("MRNPC_Summon_1").transform.position.y > -100);
			RunUntil(scene, () => skills.currentSkill.skillType != MRSkillType.FireWall);
			RunUntil(scene, () => skills.currentSkill.skillType == MRSkillType.FireWall);
		}, errors: true);
		Assert.True(log == "", log);
		Assert.Equal(MRSkillType.FireWall, skills.currentSkill.skillType);
	}

	[Fact] // A wall whose own effect does not load (here one taken out of the catalogue) shows the default fire wall.
	public void AWallWhoseEffectDoesNotLoadShowsTheDefaultFireWall()
	{
		Play.Boot();
		StartBoss("cs.3.3", "MRRaceScene_Lacy", "Boss01_Lacy", "MRBossBase MRSkillFireBall MRSkillFireWall", MRSkillType.FireBall, MRSkillType.FireWall);
		Singleton<CALVINEX.MRAssetManager>.Instance.GameAssetInfo.Remove("GO_VFX_SandWall");
		// As createBossScorpy builds its sand wall and MRScene starts it.
		GameObject wall = new GameObject("firewall");
		wall.AddComponent<MRRunner>();
		MRFireWallController controller = wall.AddComponent<MRFireWallController>();
		controller.objectRes = "GO_VFX_SandWall";
		controller.MRStart();
		Assert.NotNull(wall.transform.Find("GO_VFX_FireWall(Clone)"));
	}

	[Fact]
	public void AHandsPushOffTheEdgeLaneOnlyHurtsTheRunnerAndTheHandsThatTheRocketsEndKillsDoNotHit()
	{
		Play.Boot();
		MRScene scene = StartBoss("cs.4.3", "MRRaceScene_Scropy", "Boss02_Scorpy", "MRBossBase MRSkillSideRocket MRSkillRotateRocket MRSkillPigGroup MRSkillFireWall",
			MRSkillType.Rocket, MRSkillType.FireWall, MRSkillType.Summon, MRSkillType.RocketRotate);
		GameObject no = RevivePopup(scene).transform.Find("Button_No").gameObject;
		MRRunnerController runner = scene.GetMainRunnerController();
		SkillManager skills = GameObject.FindObjectOfType<MRBossBase>().GetComponent<SkillManager>();
		MRNPCController_BallSpike[] hands = GameObject.FindObjectsOfType<MRNPCController_BallSpike>();
		// Each hand's hit, with the lane the runner is in and whether the hand is alive.
		List<string> hits = new List<string>();
		foreach (MRNPCController_BallSpike hand in hands)
			hand.handRocketHitted += left => hits.Add((left ? "left " : "right ") + runner.Runner.TrackLine.trackId + (hand.HP > 0 ? "" : " dead"));
		// The runner keeps to the outer lane 0.
		Action keepToLane0 = () =>
		{
			if (runner.State == MRRunnerState.RS_Running && runner.Runner.TrackLine.trackId > 0)
				runner.MoveLeft();
		};
		string log = Play.Log(() =>
		{
			// It steps out of each hand's way, so that both are still armed when the Rocket ends and kills them; the left
			// hand falls in lane 0.
			RunUntil(scene, () =>
			{
				keepToLane0();
				if (runner.Runner.StepMode == 0 && hands.Any(h => h.HP > 0 && Mathf.Abs(h.transform.position.x - runner.transform.position.x) < 8 &&
					Mathf.Abs(h.transform.position.z - runner.transform.position.z) < 1.5f))
				{
					if (runner.Runner.StepCount < 2) runner.AttackBehind(); else runner.AttackFront();
				}
				return skills.currentSkill.skillType == MRSkillType.FireWall;
			});
			// At the next Rocket it takes the hands' hits: the right hand pushes to the left, where there is no lane, so
			// its hit there only hurts.
			RunUntil(scene, () => { keepToLane0(); return hits.Contains("right 0"); });
			RaceTests.Frames(20);
			Assert.Contains("right 0", hits);
			Assert.Equal(0, runner.Runner.TrackLine.trackId);
			// The third hurt knocks the runner out; declined, the race ends.
			RunUntil(scene, () => scene.GamePause);
			Play.Tap(no);
			RunUntil(scene, () => scene.State == MRRaceState.Ended);
		}, errors: true);
		Assert.True(log == "", log);
		Assert.DoesNotContain(hits, h => h.EndsWith(" dead"));
		Assert.Equal(MRRaceState.Ended, scene.State);
	}

	[Fact]
	public void GruppyInhalesTheRunnerAndThrowsItBackAndAHitOrADashIntoItCutsItShortAndOneHitWinsTwoStars()
	{
		Play.Boot();
		MRScene scene = StartBoss("cs.5.3", "MRRaceScene_Gruppy", "Boss03_Gruppy", "MRBossGruppy MRSkillVacuum MRSkillPigGroup_Rugg MRSkillFireWall",
			MRSkillType.Vacuum, MRSkillType.Summon_Rugg, MRSkillType.FireWall);
		MRBossGruppy gruppy = GameObject.Find("Boss03_Gruppy").GetComponent<MRBossGruppy>();
		MRRunnerController runner = scene.GetMainRunnerController();
		SkillManager skills = gruppy.GetComponent<SkillManager>();
		Assert.Equal(MRSkillType.Vacuum, skills.currentSkill.skillType);

		// A dash into Gruppy while it winds up ends the inhale skill: the sequence goes on and Rugg's boar is summoned
		// into the runner's lane.
		RaceTests.Frames(10);
		runner.ChangeState(MRRunnerState.RS_Dash3);
		gruppy.Hurt(0.1f, true, 1);
		Assert.NotEqual(MRSkillType.Vacuum, skills.currentSkill.skillType);
		Assert.True(GameObject.Find("MRNPC_Summon_Rugg").transform.position.y > -100);

		// A plain hit cuts the wind-up short: the inhale pulls the runner back at once, then Gruppy attacks and throws
		// it back onto the track, hurt.
		runner.ChangeState(MRRunnerState.RS_Running);
		gruppy.Hurt(0.1f, true, 1);
		RaceTests.Frames(2);
		Assert.Equal(MRRunnerState.RS_Vacuumed, runner.State);
		Assert.Equal(MRBossGruppy.GruppyState.Gruppy_Inhale, gruppy._currentState);
		float pulledFrom = runner.transform.position.z;
		RaceTests.Frames(10);
		Assert.True(runner.transform.position.z < pulledFrom);
		RunUntil(scene, () => runner.hurtedTime > 0, 50);
		Assert.Equal(1, runner.hurtedTime);
		Assert.Equal(MRBossGruppy.GruppyState.Gruppy_Attack, gruppy._currentState);

		// One hit of three (Gruppy goes on attacking): a win, with two stars.
		scene.Counter.CheckStars();
		Assert.Equal(2, scene.Counter.StarsEarned);
		Assert.True(scene.Counter.CheckBreakInRace());
	}

	[Fact]
	public void ASequenceThatStartsWithASummonGoesOnAndASkillReachedInItsCooldownIsCastWhenItEnds()
	{
		Play.Boot();
		// Rugg's summon ends inside its own cast; Vacuum is reached again before its 10 s cooldown is over.
		MRScene scene = StartBoss("cs.5.3", "MRRaceScene_Gruppy", "Boss03_Gruppy", "MRBossGruppy MRSkillVacuum MRSkillPigGroup_Rugg MRSkillFireWall",
			MRSkillType.Summon_Rugg, MRSkillType.FireWall, MRSkillType.Vacuum);
		Assert.True(GameObject.Find("MRNPC_Summon_Rugg").transform.position.y > -100);
		// The runner is inhaled once a cast of Vacuum.
		MRRunnerController runner = scene.GetMainRunnerController();
		int inhaled = 0;
		bool held = false;
		string log = Play.Log(() => RunUntil(scene, () =>
		{
			inhaled += !held && runner.State == MRRunnerState.RS_Vacuumed ? 1 : 0;
			held = runner.State == MRRunnerState.RS_Vacuumed;
			return inhaled == 2 || scene.State == MRRaceState.Ended;
		}, 2000), errors: true);
		Assert.True(log == "", log);
		Assert.Equal(2, inhaled);
	}

	[Fact]
	public void AnInhaleCutShortAgainWhileTheNextSkillRunsLeavesTheSequenceOnIt()
	{
		Play.Boot();
		MRScene scene = StartBoss("cs.5.3", "MRRaceScene_Gruppy", "Boss03_Gruppy", "MRBossGruppy MRSkillVacuum MRSkillPigGroup_Rugg MRSkillFireWall",
			MRSkillType.Vacuum, MRSkillType.FireWall, MRSkillType.Summon_Rugg);
		MRBossGruppy gruppy = GameObject.Find("Boss03_Gruppy").GetComponent<MRBossGruppy>();
		SkillManager skills = gruppy.GetComponent<SkillManager>();
		RaceTests.Frames(10);
		// A dash into Gruppy ends the inhale and the fire wall is cast; a second dash while the wall burns hands nothing on.
		scene.GetMainRunnerController().ChangeState(MRRunnerState.RS_Dash3);
		gruppy.Hurt(0.1f, true, 1);
		Assert.Equal(MRSkillType.FireWall, skills.currentSkill.skillType);
		gruppy.Hurt(0.1f, true, 1);
		Assert.Equal(MRSkillType.FireWall, skills.currentSkill.skillType);
		// When the wall is over, Rugg's boar is summoned and the sequence comes round to the inhale.
		RunUntil(scene, () => skills.currentSkill.skillType == MRSkillType.Vacuum, 200);
		Assert.Equal(MRSkillType.Vacuum, skills.currentSkill.skillType);
		Assert.True(GameObject.Find("MRNPC_Summon_Rugg").transform.position.y > -100);
	}

	[Fact]
	public void AChaptersLastLevelKeepsItsRunnerAtTheFinishAndTheOthersPutItBackOnItsLane()
	{
		foreach ((string level, bool last) in new[] { ("cs.1.3", true), ("cs.2.1", false) })
		{
			Play.Boot();
			MRScene scene = RaceTests.StartRace(level);
			MRRunner runner = scene.GetMainRunnerController().Runner;
			RaceTests.Frames(1);
			for (int i = 0; i < 1000 && scene.State != MRRaceState.Ended; i++)
				RaceTests.Frames(1);
			RaceTests.Frames(50);
			Assert.Equal(last, runner.MoveUtility.moveLength >= runner.TrackLine.Length);
		}
	}
}
