using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The race (track scenes). A track scene holds art only: MRData builds the level's race from the tables on
// loading, and the race's prefabs (the race scene with its MRScene and camera rig, the runner and its effects,
// the monster's model, the in-game GUI) are content the repository does not hold. The tests give those
// prefabs the bare objects that the race's code looks up, and stand in for the player's touches by calling
// the handlers that the touches call.
public class RaceTests
{
	internal static MRUserProfile Profile { get { return Singleton<MRData>.Instance.UserProfile; } }

	// As the level screen does: the level first, then the track scene (index >= Global.LevelSceneStart).
	internal static MRScene LoadTrack(string levelKey, int frames = 2)
	{
		RaceContent(LevelInfo.GetLevelByKey(levelKey));
		Global.selectedLevel = LevelInfo.GetLevelByKey(levelKey);
		Application.LoadLevel("Track_01");
		Play.Frames(frames);
		Assert.Equal("Track_01", Application.loadedLevelName);
		return MRScene.Instance;
	}

	internal static MRScene StartRace(string levelKey) { return StartRace(LoadTrack(levelKey, 1)); }

	// The loaded race started (MRScene.Start), then under way: the runner's fade-out ends (Restart), the perk
	// popup is closed (the cover lifted), and the start is held, then released.
	internal static MRScene StartRace(MRScene scene)
	{
		Frames(1);
		scene.GetMainRunnerController().Restart();
		Frames(20);
		scene.PrepareGame.SetCover(false);
		scene.PrepareGame.ApplyPrepareStageBar(0.1f, true);
		Frames(5);
		scene.PrepareGame.ApplyPrepareStageBar(0.1f, false);
		Frames(3);
		Assert.Equal(MRRaceState.InRace, scene.State);
		return scene;
	}

	// Race time passes a tenth of a second a frame.
	internal static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
			PlayerHost.RunFrame(0.1f);
	}

	// The prefab content that the race's start looks up, bare: no art, no layout.
	internal static void RaceContent(LevelInfo level, string raceScene = "MRRaceScene_new")
	{
		// The track: a straight 300-unit spline (mesh x is the route's -z).
		GamePlayInfo info = GamePlayInfoMgr.GetInstance().getInfoByName(level.Gameplay, false);
		GameObject track = Play.Content(Play.Prefab(info.trackMeshName), ":MeshFilter MRTrackSpline");
		track.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = Enumerable.Range(0, 31).Select(i => new Vector3(-10f * i, 0, 0)).ToArray() };
		// The race scene: the scene, its counter, runner infos, end stage, and the camera rig with the HUD panels.
		GameObject race = Play.Prefab(raceScene);
		Play.Content(race, ":MRScene MRPrepareGame MRCounter MRCharacterMaterial MRRunnerInfos MREndStage",
			"Podium/Blue", "Podium/Gold", "Rig:MRSceneGUI MRCameraManager", "Rig/TutorialRelease", "Rig/ScoreGold/Trk_Com_Coin:Animation", "Rig/ScoreGold/Score:Animation",
			"Rig/CrossFade:MRCrossFadePro", "Rig/CrossFade/Camera1:Camera", "Rig/CrossFade/Camera3:Camera Animation", "Rig/CameraTrad/Camerapos_01", "Rig/CameraTrad/Camerapos_02");
		foreach (string camera in new[] { "CameraTrad:MRCameraTradittional", "CameraHigh:MRCameraHigh", "CameraLaser:MRCameraLaser" })
		{
			string rig = "Rig/" + camera.Split(':')[0];
			Play.Content(race, rig + "/Camera:Camera Animation", rig + "/CameraMoveUtility/CameraRotateUtility", rig + "/CameraParent", "Rig/" + camera);
		}
		for (int i = 0; i < 5; i++)
			Play.Content(race, "Rig/CameraTrad/Line" + i + ":MRTrackLine").GetComponent<MRTrackLine>().trackId = i;
		MRCameraTradittional cameraTrad = race.GetComponentInChildren<MRCameraTradittional>(true);
		cameraTrad.CameraPos.AddRange(new Vector3[3]);
		cameraTrad.CameraRot.AddRange(new Vector3[3]);
		Material hold = new Material();
		hold.SetColor("_OutlineColour", Color.white);
		race.GetComponent<MRCharacterMaterial>()._holdAttackMaterial = hold;
		race.GetComponent<MRRunnerInfos>().info_runner0._isMainRunner = true;
		race.GetComponent<MRRunnerInfos>().info_runner0._trackId = 2;
		race.GetComponent<MREndStage>().FireworkTransforms = new[] { race.transform.Find("Podium/Blue"), race.transform.Find("Podium/Gold") };
		MRSceneGUI gui = race.GetComponentInChildren<MRSceneGUI>(true);
		gui.TutorialRelease = race.transform.Find("Rig/TutorialRelease").gameObject;
		gui.ScoreGoldPanel = race.transform.Find("Rig/ScoreGold").gameObject;
		MRCrossFadePro crossFade = race.GetComponentInChildren<MRCrossFadePro>(true);
		crossFade.camera1 = race.transform.Find("Rig/CrossFade/Camera1").GetComponent<Camera>();
		crossFade.camera3 = race.transform.Find("Rig/CrossFade/Camera3").GetComponent<Camera>();

		// The main runner and its effects.
		GameObject runner = Play.Prefab("MRRunnerMain");
		Play.Content(runner, ":MRRunner MRRunnerController SkillManager MRPowerController MRSkillCoinAddition MRSkillSpeedUp MRSkillCoinCatcher", "Camera:Camera", "Dash:MRDashController",
			"PFX_CoinPickup", "PFX_CoinPickupBird", "FX:MRRunnerFX", "FX/MainRunnerFX(Clone)/GO_VFX_Dash3_CameraBlur:MeshRenderer",
			"FX/MainRunnerFX(Clone)/GO_VFX_SkillReady_CameraBlur/FX_SkillReady_CameraBlur:MeshRenderer", "FX/UI_SkillRing/SkillRing_MESH:MeshRenderer", "FX/UI_SkillRing/UI_SkillRing_Casting:MeshRenderer");
		foreach (string effect in new[] { "Control_4Way", "GO_VFX_DashSmoke_01", "GO_VFX_DashSmoke_02", "GO_VFX_DashSmoke_03", "GO_VFX_AttackTarget", "GO_VFX_UltraAttack_BG",
			"MainRunnerFX(Clone)/GO_VFX_DashCharge00", "MainRunnerFX(Clone)/GO_VFX_DashCharge01", "MainRunnerFX(Clone)/GO_VFX_DashCharge02", "MainRunnerFX(Clone)/GO_VFX_DashCharge03",
			"MainRunnerFX(Clone)/GO_VFX_DashChargeRelease01", "MainRunnerFX(Clone)/GO_VFX_DashChargeRelease02", "MainRunnerFX(Clone)/GO_VFX_DashChargeRelease03",
			"MainRunnerFX(Clone)/GO_VFX_DashChargeRelease04", "MainRunnerFX(Clone)/GO_FinishFireWorks/GO_Finish_FW_Right", "MainRunnerFX(Clone)/GO_FinishFireWorks/GO_Finish_FW_Left",
			"MainRunnerFX(Clone)/GO_FireWork_Blue", "MainRunnerFX(Clone)/GO_FireWork_Gold", "MainRunnerFX(Clone)/GO_Swipe/GO_SwipeRight", "MainRunnerFX(Clone)/GO_Swipe/GO_SwipeLeft",
			"MainRunnerFX(Clone)/GO_Swipe/GO_SwipeUp", "GO_VFX_DashChargeSmoke01", "GO_VFX_AttackSparks_01_Forward", "GO_VFX_AttackSparks_01_Backward", "Powerup00_ReverseShot",
			"Powerup02_AutoDash", "PFX_BladeStorm_Large", "PFX_BladeStorm_Pro", "Ability00_CoinCatcher_CrankHead", "GO_VFX_SkillCast", "GO_VFX_SkillReady/BodyGlow",
			"PFX_DashNotifier/PFX_DashRings", "PFX_DashNotifier/PFX_DashRings/PFX_LaneGuide", "PFX_JumpNotifier/PFX_JumpRings", "UI_SkillRing/PFX_SkillRingFull", "UI_SkillRing/PFX_SkillRingUse",
			"GO_VFX_ChrCollision_01_Sml", "GO_VFX_ChrCollision_02_Med", "GO_VFX_ChrCollision_03_Lrg", "GO_VFX_ChrCollision_04_Utr", "GO_VFX_ChrCollision_05_AttackBehind",
			"GO_VFX_AttackSparks_01_Sml", "GO_VFX_AttackSparks_02_Med", "GO_VFX_AttackSparks_03_Lrg", "GO_VFX_AttackSparks_04_Ult", "GO_VFX_JumpAttack", "GO_VFX_ChangeLaneDust",
			"GO_VFX_SlowZone_Mud", "GO_VFX_SlowZone_Vines", "GO_VFX_Damage_Med_SmokeSplash", "GO_VFX_Damage_Lrg_SmokeSplash", "GO_VFX_Damage_Lrg_SmokeTrail", "GO_VFX_Fireball_Explosion_Big" })
			Play.Content(runner, "FX/" + effect + ":ParticleSystem");
		// The player's talent skills and the coin catcher (its catch lasting 12 s), as the runner's SkillManager lists them.
		runner.GetComponent<SkillManager>().skillDatas = Array.ConvertAll(new[] { MRSkillType.CoinAddition, MRSkillType.SpeedUp, MRSkillType.CoinCatcher }, t => new MRBossSkillData { skillType = t });
		runner.GetComponent<MRSkillCoinCatcher>().Duration = 12f;
		// The current and the relay monsters' models; the level's objects; the fade; the movers' lanes, two units apart.
		foreach (MRMonsterProfile monster in Profile.CharacterProfile.RelayBatonMonsters.Select(m => m.MonsterProfile).Append(Profile.CharacterProfile.CurMonster))
		{
			string model = monster.GetCurMonsterModel();
			Play.Content(Play.Prefab(model), ":MRRunnerModelInfo", "WarningTip:MRWarningTip", model + ":Animator", model + "/hips/head", model + "/all_crl",
				"Skill_MagicMask:SkinnedMeshRenderer", "Skill_Charge:SkinnedMeshRenderer", "Pickup:SkinnedMeshRenderer");
		}
		Play.Content(Play.Prefab("A_Npc_Boar_Blue"), "Model:Animator");
		Play.Content(Play.Prefab("A_SPEED_PAD"), "Affector:MRSpeedAffector");
		Play.Content(Play.Prefab("A_ObstacleBarrel"), "Affector:MRSpeedAffector");
		Play.Content(Play.Prefab("GO_FadeInOut"), ":MRFadeInOut");
		GameObject moveLogic = Play.Prefab("MoveLogicObj");
		for (int i = 0; i < 5; i++)
			Play.Content(moveLogic, "MoveInTrack_" + i).transform.localPosition = new Vector3(i * 2 - 4, 0, 0);

		// The in-game GUI: the HUD (score, coins, energy, runner and NPC bars) and the pause popup.
		GameObject ui = Play.Prefab(MRHelper.getInGameGUI());
		Play.Content(ui, ":UIRoot UIManager", "Camera:Camera UICamera", "tutorialPanel",
			"starScorePanel/StarRequirements", "starScorePanel/Achievement/Label_Discription:UILabel", "starScorePanel/Tween:TweenPosition", "starScorePanel/NPC00:UISprite",
			"starScorePanel/NPC01:UISprite", "starScorePanel/NPC02:UISprite", "challengeCompletePanel/Tween:TweenPosition",
			"HUD:MRUICommonInGame", "HUD/scoreLabel:UILabel", "HUD/Gui_EnergyBar:TweenPosition MRButtonTween", "HUD/Gui_EnergyBar/ButtonEffect_Static", "HUD/Gui_EnergyBar/ButtonEffect",
			"HUD/Gui_EnergyBar/gui_EnergyBarTop:MeshRenderer", "HUD/Gui_EnergyBar/gui_EnergyBarBottom:MeshRenderer", "HUD/Gui_EnergyBar/PFX_EnergyBar_Lightning:MeshRenderer",
			"HUD/Gui_EnergyBar/PFX_EnergyBar_Glow:ParticleSystem", "HUD/Gui_Timepoint/Label_ScoreBonus:UILabel", "HUD/Gui_Timepoint/gui_TimeCircle:MeshRenderer",
			"HUD/Gui_Bosscount/gui_Heart00", "HUD/Gui_Bosscount/gui_Heart01", "HUD/Gui_Bosscount/gui_Heart02", "HUD/Gui_Bosscount/PFX_HeartBreak00:ParticleSystem",
			"HUD/Gui_Bosscount/PFX_HeartBreak01:ParticleSystem", "HUD/Gui_Bosscount/PFX_HeartBreak02:ParticleSystem", "HUD/Gui_Bosscount/Label_Lose:UILabel",
			"HUD/Score_BarEndless/Label_Score:UILabel", "HUD/Score_BarEndless/Label_Level:UILabel", "HUD/Score_Bar:TweenScale UISlider", "HUD/Score_Bar/Label_Score:UILabel",
			"HUD/Score_Bar/Label_StarRequirement03:UILabel", "HUD/Score_Bar/Label_Score_Test:UILabel", "HUD/Score_Bar/Star1:UISprite", "HUD/Score_Bar/Star2:UISprite",
			"HUD/Score_Bar/Star3:UISprite", "HUD/StarLevel", "HUD/GUI_CoinCounter/ScaleLabel:TweenScale", "HUD/GUI_CoinCounter/ScaleLabel/label_CoinCounter:UILabel",
			"HUD/Label_condition:UILabel", "HUD/GUI_ButtonPause/Icon:UISprite", "HUD/Skill_DoubleTap:TweenPosition", "HUD/GUI_Complete", "HUD/GUI_Failed",
			"HUD/unlockskillLabel:UILabel TweenPosition", "HUD/showGetCoin:TweenPosition", "HUD/showGetCoin/GetCoin:UILabel",
			"onScreenDisplay/Info/npc00/HP_Bar:UISlider TweenScale", "onScreenDisplay/Info/npc00/HP_Bar/Health:UILabel", "onScreenDisplay/Info/npc00/HP_Bar/HP_Foreground:TweenColor",
			"onScreenDisplay/Info/npc00/labelDamage:UILabel TweenAlpha TweenPosition", "onScreenDisplay/Info/npc00/labelCombo", "onScreenDisplay/Info/Tap/label_Tap:TweenAlpha",
			"onScreenDisplay/Info/Tap/Control_4Way", "onScreenDisplay/Info/Player/HP_Bar:UISlider TweenScale", "onScreenDisplay/Info/Player/HP_Bar/Health:UILabel",
			"onScreenDisplay/Info/Player/HP_Bar/HP_Foreground:TweenColor", "onScreenDisplay/Info/Player/labelDamage:UILabel TweenAlpha TweenPosition",
			"onScreenDisplay/Info/Player/labelHeal:UILabel TweenAlpha TweenPosition", "onScreenDisplay/Info/Player/labelPoints:UILabel TweenAlpha TweenPosition",
			"Pause:MRUIGameStop", "Pause/Menu", "Pause/Mute", "Pause/Continue", "Pause/Again");
		ui.GetComponent<UIManager>().UIDatas = new[] { MRUIType.UICommonInGame, MRUIType.UIPause };
		ui.GetComponent<UIManager>().startUI = MRUIType.None;
		MRUIGameStop pause = ui.GetComponentInChildren<MRUIGameStop>(true);
		pause.ButtonMenu = ui.transform.Find("Pause/Menu").gameObject;
		pause.ButtonMute = ui.transform.Find("Pause/Mute").gameObject;
		pause.ButtonContinue = ui.transform.Find("Pause/Continue").gameObject;
		pause.ButtonAgain = ui.transform.Find("Pause/Again").gameObject;
	}

	[Fact]
	public void LoadingATrackBuildsTheLevelsGameplayFromTheTables()
	{
		Play.Boot();
		// The frame that loads the track builds the race; the race starts in the next.
		LoadTrack("cs.1.3", 1);

		// G_Race: five lanes two units apart, each trigger group at its table length, its objects in their lanes.
		Assert.Equal(new[] { -4f, -2f, 0f, 2f, 4f }, Array.ConvertAll(Global.TrackLines, l => l.GetComponent<MRTrackLine>().StartTrack.x));
		Assert.Equal(300f, Global.TrackLines[2].GetComponent<MRTrackLine>().Length);
		GameObject gameplay = GameObject.Find("G_Race");
		Transform triggers = gameplay.transform.Find("Triggers");
		Assert.Equal(new[] { "coins", "boar", "pad", "barrel", "crystal", "rival" }, Enumerable.Range(0, triggers.childCount).Select(i => triggers.GetChild(i).name));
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
		// The blue boar is not a rival a Challenge counts; the plain boar in the outer lane is.
		Assert.False(npc.CanDirectAttack);
		Assert.True(triggers.Find("rival/rival0").GetComponent<MRNPCControllerBase>().CanDirectAttack);

		// Leaving for the menu destroys the race after its scene; the pickups still reach the scene's lists.
		Assert.DoesNotContain("MRPickup.OnDestroy", Play.Log(() => { Application.LoadLevel("TitleScreen_00"); Play.Frames(1); }, errors: true));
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
		MRSkillBalloon skill = boss.AddComponent<MRSkillBalloon>();
		skill.CDTime = 1f;
		SkillManager skills = boss.AddComponent<SkillManager>();
		skills.userType = MRSkillUserType.Npc;
		skills.skillDatas = new[] { new MRBossSkillData { skillType = MRSkillType.Balloon } };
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
	public void KurusCoinAdditionTalentIsOnInTheRaceAtItsLevelsRate()
	{
		Play.Boot();
		// Kuru (1001), the starting monster, at level 1: its talent row's Addition 0.05 is a 5% chance of a doubled coin.
		Assert.Equal(1001, Profile.CharacterProfile.CurMonster.MonsterID);
		MRRunnerController runner = StartRace("cs.1.3").GetMainRunnerController();
		Assert.True(runner.IsCoinAttack);
		Assert.Equal(5, typeof(MRRunnerController).GetField("_coinAdditionRate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(runner));
	}

	[Fact]
	public void TumosSpeedUpTalentLetsALaneChangeEnd()
	{
		Play.Boot();
		// Tumo (1004) unlocked and chosen, as the monster menu does; the loading scene makes it the race's monster.
		Profile.UnLockMonster(3);
		Profile.SetCurMonster(3);
		Global.InGameSelectMonster = 1004;
		MRScene scene = StartRace("cs.1.3");
		MRRunnerController runner = scene.GetMainRunnerController();
		Assert.Equal(1004, Profile.CharacterProfile.CurMonster.MonsterID);
		// Once running, a swipe left: the runner crosses to lane 1 and runs on there.
		for (int i = 0; i < 50 && runner.State != MRRunnerState.RS_Running; i++)
			Frames(1);
		runner.MoveLeft();
		Frames(10);
		Assert.Equal(1, runner.Runner.TrackLine.trackId);
		Assert.Equal(-2f, runner.transform.position.x, 3);
		Assert.Equal(MRRunnerState.RS_Running, runner.State);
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
	public void ARaceStartsFromTheTablesAndItsPickupsScoreAndPay()
	{
		Play.Boot();
		MRScene scene = LoadTrack("cs.1.3", 1);
		int coinScore = 0, coinGold = 0;
		// The whole race runs without an error: the runners, NPCs, pickups and fly pickups are all started.
		Assert.Equal("", Play.Log(() =>
		{
			StartRace(scene);
			// Four coins in the runner's lane at 30 to 39: their score and gold reach the counter.
			for (int i = 0; i < 400 && scene.GetMainRunnerController().transform.position.z < 40; i++)
				Frames(1);
			coinScore = scene.Counter.Score;
			coinGold = scene.Counter.Gold;
			for (int i = 0; i < 1000 && scene.State != MRRaceState.Ended; i++)
				Frames(1);
		}, errors: true));
		Assert.Equal(40, coinScore);
		Assert.Equal(4, coinGold);
		// The crystal in the runner's lane at 200 pays a crystal.
		Assert.Equal(1, scene.Counter.Crystals);
		Assert.Equal(MRRaceState.Ended, scene.State);
		// The current monster's model ran under the main runner, recorded for the relay.
		MRRunnerController runner = scene.GetMainRunnerController();
		string model = Profile.CharacterProfile.CurMonster.GetCurMonsterModel();
		Assert.Equal(model, scene.MainRunnerCharacter);
		Assert.Same(scene.RelayBatonRunnerGroup[model], runner.transform.Find(model).gameObject);
	}

	[Fact]
	public void AKnockedOutRunnerInANormalRaceIsRevivedOnlyForTheChaptersCoinPrice()
	{
		Play.Boot();
		MRScene scene = StartRace("cs.1.3");
		MRRunnerController runner = scene.GetMainRunnerController();
		// The revive popup, bare, in the in-game GUI's slot and started there; its start borrows the perk popup's coin atlas.
		UIManager ui = scene.SceneGUI.uiManager;
		MRUIBuyCoin coinOffer = Play.Screen<MRUIBuyCoin>(ui, MRUIType.UIBuyCoin);
		Play.Content(Play.Screen<MRUIBuyPowerUp>(ui, MRUIType.UIBuyPowerItem).gameObject, "gui_Coin:UISprite");
		MRUIContinueEndless popup = Play.Screen<MRUIContinueEndless>(ui, MRUIType.UIContinueEndless);
		GameObject ok = Play.Content(popup.gameObject, "Button_No", "Icon_Coin", "Icon:UISprite", "Crystal_Price:UILabel", "Label_CountDownTimer:UILabel",
			"Coin_Price:UILabel", "Button_Continue");
		popup.MRStart();

		// On its last point the runner runs into the barrel in its lane: the popup opens instead of the ending, priced
		// from the chapter's first revive (10 coins).
		runner.HP = 1;
		for (int i = 0; i < 600 && !scene.GamePause; i++)
			Frames(1);
		Assert.Equal(0, runner.HP);
		Assert.Equal(MRRaceState.InRace, scene.State);
		Assert.Equal("10", popup.transform.Find("Coin_Price").GetComponent<UILabel>().text);

		// Continue with 9 coins charges nothing, offers the missing coin and leaves the runner down; with 10 it charges
		// them and revives.
		Profile.ConsumeCurrency(MRCurrencyType.Coin, Profile.NormalCurrency - 9);
		Play.Tap(ok);
		Assert.Equal(9, Profile.NormalCurrency);
		Assert.Equal(1, coinOffer._coincost);
		Assert.Equal(0, runner.HP);
		Assert.True(scene.GamePause);
		Profile.AwardCurrency(new MRCurrency { gold = 1 });
		Play.Tap(ok);
		Assert.Equal(0, Profile.NormalCurrency);
		Assert.Equal(runner.HPMax, runner.HP);
		Assert.False(scene.GamePause);
		Assert.Equal(MRRaceState.InRace, scene.State);
	}

	[Fact]
	public void AFightLevelIsWonWithTheStarsItsRaceCanScore()
	{
		Play.Boot();
		MRScene scene = StartRace("cs.1.2");
		// G_Fight: the runner's coin (10), the boar beside it felled by a full hit as the runner's barge deals it (50), the
		// stamina (20).
		MRNPCControllerBase boar = GameObject.Find("boar0").GetComponent<MRNPCControllerBase>();
		for (int i = 0; i < 400 && boar.transform.position.z < 1; i++)
			Frames(1);
		boar.Hurt(0.1f, true, boar.HP);
		for (int i = 0; i < 1000 && scene.State != MRRaceState.Ended; i++)
			Frames(1);
		scene.Counter.CheckStars();
		Assert.Equal(1, scene.Counter.StarsEarned);
		Assert.True(scene.Counter.CheckBreakInRace());
	}

	[Fact]
	public void MagnetoCatchesTheNextLanesCoinsWhileItLasts()
	{
		Play.Boot();
		// One Magneto bought and equipped before the race.
		Profile.EquippedItemProfile.GetEquippedItem("Magneto").Count = 1;
		Assert.True(Profile.SetEquippedItem("Magneto", true));
		MRScene scene = StartRace("cs.2.2");
		Transform runner = scene.GetMainRunnerController().transform;
		// G_Fight's coins at 30, one in each of lanes 1 to 3; the runner keeps to lane 2. The race's start used the perk up.
		Assert.Equal(0, Profile.EquippedItemProfile.GetEquippedItem("Magneto").Count);
		for (int i = 0; i < 400 && runner.position.z < 32; i++)
			Frames(1);
		Assert.Equal(3, scene.Counter.Gold);

		// Once the catch has ended, a restart (the pause popup's Again) takes only the runner's own coin.
		Frames(50);
		UIManager ui = scene.SceneGUI.uiManager;
		Play.Tap(ui.transform.Find("HUD/GUI_ButtonPause").gameObject);
		Play.Tap(((MRUIGameStop)ui.getUIByType(MRUIType.UIPause)).ButtonAgain);
		StartRace(scene);
		for (int i = 0; i < 400 && runner.position.z < 32; i++)
			Frames(1);
		Assert.Equal(1, scene.Counter.Gold);
	}

	[Fact]
	public void PausingStopsTheRaceUntilContinueAgainRestartsItForAnEnergyPointAndMenuQuits()
	{
		Play.Boot();
		MRScene scene = StartRace("cs.1.3");
		UIManager ui = scene.SceneGUI.uiManager;
		MRUIGameStop pause = (MRUIGameStop)ui.getUIByType(MRUIType.UIPause);
		GameObject pauseButton = ui.transform.Find("HUD/GUI_ButtonPause").gameObject;
		Transform runner = scene.GetMainRunnerController().transform;
		Frames(30);

		Play.Tap(pauseButton);
		Assert.True(scene.Paused);
		float z = runner.position.z;
		Frames(10);
		Assert.Equal(z, runner.position.z);
		Play.Tap(pause.ButtonContinue);
		Assert.False(scene.Paused);
		Frames(10);
		Assert.True(runner.position.z > z);

		int energy = Profile.CharacterProfile.CurMonster.currentfatigue;
		Play.Tap(pauseButton);
		Play.Tap(pause.ButtonAgain);
		Assert.Equal(energy - 1, Profile.CharacterProfile.CurMonster.currentfatigue);
		Assert.Equal(MRRaceState.Starting, scene.State);
		Assert.False(scene.Paused);

		// Quitting before the restarted race is under way gives the point back and fades out to the title.
		Play.Tap(pauseButton);
		Play.Tap(pause.ButtonMenu);
		for (int i = 0; i < 50 && Application.loadedLevelName != "TitleScreen_00"; i++)
			Frames(1);
		Assert.Equal("TitleScreen_00", Application.loadedLevelName);
		Assert.Equal(energy, Profile.CharacterProfile.CurMonster.currentfatigue);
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
