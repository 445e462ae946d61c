using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The race levels whose gameplays place what the other levels do not: the NPC kinds with a builder branch of
// their own and a lane trigger (cs.4.1), the fly bird and its sky mode (cs.5.1), the pickups with an effect of
// their own (cs.6.1). Their prefabs are given the bare objects that the code looks up, beside those of
// RaceTests.RaceContent.
public class RaceContentTests
{
	// The level loaded and started as RaceTests.StartRace does. The runner is the handheld's touch controller with
	// its dash on its root, and has the skills that the blade storm pickups and the end of sky mode cast; the track
	// scene holds sky mode art with its camera.
	static MRScene Race(string levelKey)
	{
		Play.Boot();
		return Race(LevelInfo.GetLevelByKey(levelKey));
	}

	internal static MRScene Race(LevelInfo level)
	{
		GameObject runner = Play.Content(Play.Prefab("MRRunnerMain"), ":MRRunnerController_MultiTouch MRDashController MRSkillBladeStorm MRSkillGhost");
		RaceTests.RaceContent(level);
		SkillManager skills = runner.GetComponent<SkillManager>();
		skills.skillDatas = skills.skillDatas.Concat(new[] { MRSkillType.BladeStorm, MRSkillType.Ghost }.Select(t => new MRBossSkillData { skillType = t })).ToArray();
		Play.Content(Play.Prefab("PFX_RandomSkill"), "FX_RandomPickup:ParticleSystem ParticleSystemRenderer");
		Play.Content(Play.Prefab("A_ChangeLine"), "Line:MeshRenderer");
		foreach (string npc in new[] { "A_Npc_Wood_Barrel", "A_Npc_Boar_King", "A_Npc_Sand_Monster" })
			Play.Content(Play.Prefab(npc), "Model:Animator");
		Play.Content(Play.Prefab("A_Npc_Ball_Spike"), "Model:Animator TweenPosition", "GO_Boss02_SpikeBallFlames", "Trans_Ball", "Npc_Warning", "POS_DestroyFX");
		Play.Content(Play.Prefab("A_Npc_Gino_Shoes"), "Model:Animator", "TrkHaz_Gino_body", "TrkHaz_Gino_shoes", "PFX_DestroyShoe");
		Play.Content(Play.Prefab("A_Npc_Gino_Armor"), "Model:Animator", "TrkHaz_Gino_body", "TrkHaz_Gino_armor", "PFX_DestroyArmor");
		// The Rugg's five animation events and its hammer's rock, whose tentacle has one.
		Play.Content(Play.Prefab("A_Npc_Rugg"), "Model:Animator AnimationEventManager", "GO_RockPos");
		Play.Prefab("A_Npc_Rugg").GetComponentInChildren<AnimationEventManager>().animationDatas = Enumerable.Range(0, 5).Select(i => new AnimationEventData()).ToArray();
		Play.Content(Play.Prefab("GO_SKill_Hammer_Rock"), ":MRSkillTentacle BoxCollider", "GO_PFX_CharacterFall", "Rock_Break", "Boss03_GroundSlam:ParticleSystem",
			"A_Skill_Tentacle:Animator Animation AnimationEventManager MRAnimationEffect").GetComponent<AnimationEventManager>().animationDatas = new[] { new AnimationEventData() };
		Play.Content(Play.Prefab("A_Npc_AirBalloon"), ":TweenScale");
		Play.Content(Play.Prefab("A_Npc_FlyBird"), "BirdRun:Animator MRPlayEvent", "Bird:Animator MRPlayEvent", "Bird/spine");
		Global.selectedLevel = level;
		Application.LoadLevel("Track_01");
		Play.Frames(1);
		MRModeAssets modeAssets = new GameObject("ModeAssets").AddComponent<MRModeAssets>();
		modeAssets.SkyModeAssets.Add(Play.Content(modeAssets.gameObject, "SkyMode", "SkyMode/Camera_SM:Camera Animator").transform.parent.gameObject);
		return RaceTests.StartRace(MRScene.Instance);
	}

	static void RunTo(Transform runner, float z)
	{
		for (int i = 0; i < 600 && runner.position.z < z; i++)
			RaceTests.Frames(1);
	}

	[Fact]
	public void TheFlyBirdCarriesTheRunnerIntoSkyModeWithItsPickupsAndBackToTheRace()
	{
		MRScene scene = Race("cs.5.1");
		MRRunnerController runner = scene.GetMainRunnerController();
		MRNPCController_FlyBird bird = GameObject.Find("bird0").GetComponent<MRNPCController_FlyBird>();
		GameObject birdRun = MRHelper.FindInChildren(bird.gameObject, "BirdRun");
		GameObject sky = MRModeAssets.Instance.SkyModeAssets[0];
		GameObject hud = scene.InGameGUI;
		Assert.Equal("", Play.Log(() =>
		{
			// The bird comes up in the runner's lane; the runner jumps onto its back and, seated, the bird switches to flying.
			for (int i = 0; i < 300 && !birdRun.GetComponent<Animator>().GetBool("NPC_Switch"); i++)
				RaceTests.Frames(1);
			Assert.Equal(MRRunnerState.RS_BirdStay, runner.State);
			Assert.True(birdRun.GetComponent<Animator>().GetBool("NPC_Switch"));
			// The switch animation's event lifts it off (the engine plays no clip: the test raises the event); sky mode
			// starts once the fade has covered the climb.
			birdRun.SendMessage("playAnimatorEvents", null, SendMessageOptions.RequireReceiver);
			for (int i = 0; i < 50 && scene.State != MRRaceState.SkyMode; i++)
				RaceTests.Frames(1);
			Assert.Equal(MRRaceState.SkyMode, scene.State);
			Assert.True(sky.activeSelf);
			Assert.True(scene.SkyModeCamera.enabled);
			Assert.False(hud.activeSelf);
			// The fly pickups come in three groups of skymode.xml's patterns (5 or 6 pickups each).
			RaceTests.Frames(3);
			MRPickupFly pickups = scene.FlyTrggiersObj.GetComponentInChildren<MRPickupFly>();
			Assert.InRange(pickups.PickupInfos.Count(p => p.Enabled), 15, 18);
			// The first group's pickups fly 3 apart. The runner catches (a catch resets) its second pickup and all of the
			// later groups': the next group takes the caught pickups again while the first group still flies, and each
			// flies with that group alone, at its speed (20 a second, 2 a frame).
			MRPickupFly.PickupInfo[] infos = pickups.PickupInfos.ToArray();
			int first = 1;
			while (Mathf.Abs(infos[first].PickupPrefab.transform.localPosition.z - infos[first - 1].PickupPrefab.transform.localPosition.z - 3f) < 0.01f)
				first++;
			foreach (MRPickupFly.PickupInfo p in infos.Skip(first).Append(infos[1]))
				p.Reset();
			RaceTests.Frames(1);
			Assert.True(infos[1].Enabled);
			float z = infos[1].PickupPrefab.transform.localPosition.z;
			RaceTests.Frames(1);
			Assert.Equal(z - 2f, infos[1].PickupPrefab.transform.localPosition.z, 3);
			// The balloons scroll past, six at a time.
			Assert.Equal(6, scene.FlyTrggiersObj.GetComponentInChildren<MRNPCController_AirBalloon>()._allAir.Count(b => b.activeSelf));

			// The ride lasts the bird's 30 s; the runner jumps off and, under the fade, the race goes on with the runner
			// a ghost and the bird parked again.
			for (int i = 0; i < 400 && scene.State == MRRaceState.SkyMode; i++)
				RaceTests.Frames(1);
			Assert.Equal(MRRaceState.InRace, scene.State);
			Assert.False(sky.activeSelf);
			Assert.True(hud.activeSelf);
			Assert.True(runner.IsGhost);
			Assert.Equal(-100f, bird.transform.position.y);
			// The bird has let the runner go: it runs, changes lane when told to, and runs on to the line, which it crosses
			// in its finish state.
			Assert.Equal(MRRunnerState.RS_Running, runner.State);
			int lane = runner.Runner.TrackLine.trackId;
			runner.MoveLeft();
			RaceTests.Frames(10);
			Assert.Equal(lane - 1, runner.Runner.TrackLine.trackId);
			for (int i = 0; i < 2000 && scene.State == MRRaceState.InRace; i++)
				RaceTests.Frames(1);
			Assert.Contains(runner.State, new[] { MRRunnerState.RS_Finish_Win, MRRunnerState.RS_Finish_Lose });
		}, errors: true));
	}

	[Fact]
	public void TheNpcKindsOfTheirOwnBuilderBranchesActInTheRace()
	{
		MRScene scene = Race("cs.4.1");
		MRRunnerController runner = scene.GetMainRunnerController();
		Func<string, MRNPCControllerBase> npc = name => GameObject.Find(name).GetComponent<MRNPCControllerBase>();
		MRNPCControllerBase barrel = npc("barrel0"), shoes = npc("shoes0"), armor = npc("armor0"), king = npc("king0");
		Assert.Equal("", Play.Log(() =>
		{
			// The wood barrel drops from the side into the runner's lane and rolls across it, knocking the runner down.
			for (int i = 0; i < 300 && runner.HP == runner.HPMax; i++)
				RaceTests.Frames(1);
			Assert.Equal(MRRunnerState.RS_HurtFromLeft_Huge, runner.State);
			Assert.InRange(barrel.transform.position.x, -1f, 1f);

			// Gino in the runner's lane runs on ahead, and the lane trigger at 100 sends it over to lane 1.
			RunTo(shoes.transform, 110);
			Assert.InRange(shoes.transform.position.x, -2f, -1.5f);
			// Hit to half its health, armoured Gino loses its armour and shows its body.
			armor.Hurt(0.1f, true, armor.HPMax / 2);
			RaceTests.Frames(3);
			Assert.False(MRHelper.FindInChildren(armor.gameObject, "TrkHaz_Gino_armor").activeSelf);
			Assert.True(MRHelper.FindInChildren(armor.gameObject, "TrkHaz_Gino_body").activeSelf);

			// The Rugg comes up in lane 1 and throws its hammer's rock, which follows the runner in its lane.
			RunTo(runner.transform, 145);
			MRSkillTentacle rock = UnityEngine.Object.FindObjectOfType<MRSkillTentacle>();
			Assert.True(rock.gameObject.activeInHierarchy);
			Assert.Equal(runner.transform.position.x, rock.transform.position.x, 3);
			Assert.Equal(runner.transform.position.z, rock.transform.position.z, 0);

			// The boar king runs in lane 3 and across lane 4.
			RunTo(runner.transform, 185);
			Assert.True(king.CheckAttackTrack(3) && king.CheckAttackTrack(4) && !king.CheckAttackTrack(2));
			for (int i = 0; i < 600 && scene.State != MRRaceState.Ended; i++)
				RaceTests.Frames(1);
		}, errors: true));
		Assert.Equal(MRRaceState.Ended, scene.State);
	}

	[Fact]
	public void ThePickupsOfTheirOwnEffectsActOnTheRunner()
	{
		MRScene scene = Race("cs.6.1");
		MRRunnerController runner = scene.GetMainRunnerController();
		Transform pickups = GameObject.Find("pickups").transform;
		Assert.Equal("", Play.Log(() =>
		{
			// The bomb knocks the runner down for 20; the rotten apple is left while the runner recovers.
			RunTo(runner.transform, 40);
			Assert.Equal(runner.HPMax - 20, runner.HP);
			Assert.True(runner.IsHurtedRecover);
			Assert.True(pickups.Find("apple0").gameObject.activeSelf);
			// Double stamina cost heals 2 in a Normal race, fill stamina to full.
			RunTo(runner.transform, 50);
			Assert.Equal(runner.HPMax - 18, runner.HP);
			RunTo(runner.transform, 60);
			Assert.Equal(runner.HPMax, runner.HP);
			// Speed dashes.
			RunTo(runner.transform, 80);
			Assert.Equal(MRRunnerState.RS_Dash2, runner.State);
			// The jackpot throws its coins behind the runner, the first three in its lane; they chase it and pay when
			// they reach it (below).
			// The blade storm pickup spins the runner through its lane.
			RunTo(runner.transform, 120);
			Assert.Equal(MRRunnerState.RS_BladeStorm, runner.State);
			Assert.False(pickups.Find("storm0").gameObject.activeSelf);
			// The random skill's pick, a blade storm on a chapter's first level, comes a second after the pickup.
			RunTo(runner.transform, 232);
			Assert.False(pickups.Find("skill0").gameObject.activeSelf);
			Assert.Equal(MRRunnerState.RS_Running, runner.State);
			RaceTests.Frames(10);
			Assert.Equal(MRRunnerState.RS_BladeStorm, runner.State);
			Assert.True(scene.Counter.Gold >= 3, scene.Counter.Gold.ToString());
		}, errors: true));
	}
}
