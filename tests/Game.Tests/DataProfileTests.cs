/*
 * Tests here boot the game with Play.Boot, change the current user profile through P, and then
 * assert on its values, on PlayerPrefs or on the catalogue files in persistentDataPath. Restart
 * boots again, so a value asserted after it shows what the profile saved rather than what it held
 * in memory. Time is simulated by moving a stored end time into the past and then running frames,
 * so the profile's per-frame update reacts to it. Tests that change process-wide state (culture,
 * TZ, Global.language) put it back in a finally block, because later tests in the same process
 * depend on it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CALVINEX;
using UnityEngine;
using Xunit;

// Tables and catalogue (A2), the local profile (A3), fatigue and training rest (A5), sign-in,
// missions and challenges (H1-H3), settings and the hidden developer functions (I1, I2).
// The profile's clock is UnbiasedTime, i.e. the device clock: "time passing" moves the end times
// the profile stored back, as when the player comes back later.
public class DataProfileTests
{
	/// <summary>
	/// This is a property, not a cached field: each read asks MRData again, so after
	/// ChangeLocalUserProfile or a reboot it returns whichever profile is current at that moment.
	/// </summary>
	static MRUserProfile P { get { return Singleton<MRData>.Instance.UserProfile; } }

	/// <summary>
	/// Passes firstRun: false, unlike the plain Play.Boot each test starts with.
	/// </summary>
	static void Restart() { Play.Boot(firstRun: false); }

	// ---- A2 tables and catalogue ----

	// The profile methods that read the tables by item type and by level (gear, sync progress, stamina).
	[Fact]
	public void ProfileReadsTheTablesByTypeAndLevel()
	{
		Play.Boot();
		// Equipping item 1201 for monster 1001 is enough for the lookup by ShopEnum.HEAD to find
		// it, while HAND stays empty.
		P.GetMonsterItemShopProfile(1001, 1201).ItemState = ItemState.EQUIP;
		Assert.Equal(1201, P.GetMonsterEquippedItemByType(1001, ShopEnum.HEAD).Id);
		Assert.Null(P.GetMonsterEquippedItemByType(1001, ShopEnum.HAND));

		MRMonsterProfile m = P.CharacterProfile.CurMonster;
		m.Level = 3; m.Experience = 40; m.StaminaLevel = 2;
		P.saveMonsterExperienceProgressProfile();
		// The expected 340 is 100 + 200 + 40: the 40 is the Experience set just above, and the
		// other two terms are the table amounts for the levels below level 3.
		Assert.Equal(100UL + 200 + 40, P.MonsterExperienceProgress);
		P.ResetStamina();
		// ResetStamina sets currentstamina to the value the tables give for StaminaLevel 2.
		Assert.Equal(120f, m.currentstamina);
	}

	[Fact]
	public void PersistentCatalogueGetsTheBuiltInEntriesBackAndDropsTheReplacedPack()
	{
		Play.Boot();
		string info = Application.persistentDataPath + "/" + MRAssetManager.GAMEASSETINFONAME;
		string pack = Application.persistentDataPath + "/old_track.pack";
		// Rewrites the persistent catalogue into an older state: the monster line is dropped and
		// the track line is pointed at a downloaded pack.
		File.WriteAllLines(info, File.ReadAllLines(info)
			.Where(l => !l.StartsWith("monster,"))
			.Select(l => l.StartsWith("track,") ? "track,0.9.0,2,old_track.pack," : l));
		File.WriteAllText(pack, "bundle");
		// The bundle info lists that pack, so the next boot has to reconcile both files.
		File.WriteAllText(Application.persistentDataPath + "/" + MRAssetManager.ASSETBUNDLEINFONAME, "old_track.pack,0.9.0,md5,6");

		// The second boot restores the built-in monster entry, moves track back to the Resource
		// folder, deletes the pack and empties the bundle list.
		Play.Boot();
		Assert.NotNull(MonsterInfoMgr.GetInstance().getInfoById(1001));
		Assert.Contains(File.ReadAllLines(info), l => l.StartsWith("monster,1.0.0,1,"));
		Assert.Equal(AssetSaveFolder.Resource, Singleton<MRAssetManager>.Instance.GameAssetInfo["track"].SaveFolder);
		Assert.False(File.Exists(pack));
		Assert.Empty(Singleton<MRAssetManager>.Instance.AssetbundleInfos);
	}

	[Fact]
	public void TableMissingFromTheCatalogueIsLeftEmptyAndTheParseGoesOn()
	{
		Play.Boot();
		// With the entry gone, Load returns null, and InitXml has to cope with that one table
		// being missing.
		Singleton<MRAssetManager>.Instance.GameAssetInfo.Remove("mission");
		Assert.Null(Singleton<MRAssetManager>.Instance.Load("mission"));
		// The reload after a hot update (MRUILogo.ExecuteAfterUpdate) goes through InitXml.
		Singleton<ConfigManager>.Instance.InitXml();
		Assert.Empty(MissionInfoMgr.GetInstance().Info);
		// A table parsed after the missing one is still filled, so a null load does not stop the
		// parse.
		Assert.NotNull(DailyEventInfoMgr.GetInstance().getInfoById(0));
	}

	// A device whose culture writes decimals with a comma reads the tables' dot decimals as written.
	[Fact]
	public void GameplayDecimalsReadTheSameUnderACommaCulture()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The culture is cloned from invariant so that only the two separators differ; under it,
		// float.Parse("1.2") would give 12, not 1.2.
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
		try
		{
			Play.Boot();
			Assert.Equal(1.2f, GamePlayInfoMgr.GetInstance().getInfoByName("G_Race").HardModeSpeed);
			Assert.Equal(0.05f, TalentLevelInfoMgr.Instance.GetTalentLevelInfo(1, 1).Addition);
			// A group as LinqToXml.CreateTriggerGroup writes it.
			GamePlayInfoMgr.GetInstance().parseXML("<root><node gameplayName=\"G_Interval\"><triggers groupName=\"g\" length=\"30\" triggerType=\"1\" isChaserTrigger=\"0\" intervalTime=\"0.5\"/></node></root>");
			Assert.Equal(0.5f, GamePlayInfoMgr.GetInstance().getInfoByName("G_Interval").groups[0].intervalTime);
		}
		finally
		{
			// Restored in finally so that later tests do not run under the comma culture.
			CultureInfo.CurrentCulture = culture;
		}
	}

	// ---- A3 local profile ----

	[Fact]
	public void ProfileSurvivesARestart()
	{
		Play.Boot();
		P.AwardCurrency(MRCurrencyType.Coin, 500);
		P.AwardCurrency(MRCurrencyType.Relive, 2);
		P.saveOfferGot(3);
		P.ConsumeFatigue();
		// The first level of AllLevels stands in for any level here; IsLevelComplete checks the
		// same one after the restart.
		P.SetLevelComplete(LevelInfo.AllLevels.Values.First(), true);

		Restart();
		Assert.Equal(500, P.NormalCurrency);
		Assert.Equal(2, P.ReliveCurrency);
		Assert.Equal(new List<int> { 3 }, P.OfferGot);
		// Fatigue one below its limit after the reboot shows that the single ConsumeFatigue was
		// saved.
		Assert.Equal(P.CharacterProfile.CurMonster.currentfatigueLimit - 1, P.CharacterProfile.CurMonster.currentfatigue);
		Assert.True(P.IsLevelComplete(LevelInfo.AllLevels.Values.First()));
	}

	[Fact]
	public void EachAccountKeepsItsOwnProfile()
	{
		Play.Boot();
		P.AwardCurrency(MRCurrencyType.Coin, 500);
		// As MRUILogo.CreateUserCallBack, then HandlerGetUserData.
		P.SaveAuthorizeInfo(42);
		Singleton<MRData>.Instance.ChangeLocalUserProfile(42);
		Assert.Equal(42, P.MrID);
		// The new account starts with 0 coins, not the 500 that account 0 holds.
		Assert.Equal(0, P.NormalCurrency);
		P.AwardCurrency(MRCurrencyType.Coin, 30);
		P.saveOfferGot(5);
		// The saved keys are prefixed with the account id and an underscore, which keeps the two
		// accounts' values apart.
		Assert.Equal(30, PlayerPrefs.GetInt("42_userNormalCurrency"));

		// Switching back brings back 500 coins and an empty offer list, so offers are stored per
		// account too.
		Singleton<MRData>.Instance.ChangeLocalUserProfile(0);
		Assert.Equal(500, P.NormalCurrency);
		Assert.Empty(P.OfferGot);
		Singleton<MRData>.Instance.ChangeLocalUserProfile(42);
		Assert.Equal(30, P.NormalCurrency);
		Assert.Equal(new List<int> { 5 }, P.OfferGot);
	}

	// ---- A5 fatigue and training rest ----

	[Fact]
	public void FatigueComesBackOnePointPerRecoveryTimeAndIsSaved()
	{
		Play.Boot();
		MRMonsterProfile m = P.CharacterProfile.CurMonster;
		int full = m.currentfatigueLimit;
		for (int i = 0; i < 3; i++)
			P.ConsumeFatigue();
		// Two frames give no recovery yet, because recoverendtime is still in the future.
		Play.Frames(2);
		Assert.Equal(full - 3, m.currentfatigue);

		// Moves the end time back by three recovery periods, as if three points' worth of time had
		// passed.
		m.recoverendtime -= 3 * m.GetMonsterInfo.Recovertime[0];
		Play.Frames(1);
		// A single frame returns only one of the three points; the rest come back over the
		// following frames.
		Assert.Equal(full - 2, m.currentfatigue);
		Play.Frames(3);
		Assert.Equal(full, m.currentfatigue);
		Restart();
		Assert.Equal(full, P.CharacterProfile.CurMonster.currentfatigue);

		P.ConsumeFatigue();
		// After NeedRecoverFatigue(false, …), moving the end time back an hour returns no point:
		// fatigue stays at full - 1.
		P.NeedRecoverFatigue(false, m.MonsterID);
		P.CharacterProfile.CurMonster.recoverendtime -= 3600;
		Play.Frames(2);
		Assert.Equal(full - 1, P.CharacterProfile.CurMonster.currentfatigue);
	}

	[Fact]
	public void TrainingRestLastsTheLevelsRestTimeInTheLocalZone()
	{
		// The players' zone (the build is the Chinese UC one); the clock reads local time.
		string tz = Environment.GetEnvironmentVariable("TZ");
		// On Unix, .NET reads TZ for the local zone, and ClearCachedData drops the zone it has
		// already cached, so DateTime.Now follows the new setting.
		Environment.SetEnvironmentVariable("TZ", "Asia/Shanghai");
		TimeZoneInfo.ClearCachedData();
		try
		{
			Play.Boot();
			MRMonsterProfile m = P.CharacterProfile.CurMonster;
			m.LevelUp(0);
			// The range of 115 to 120 seconds allows for the time that passes between LevelUp and
			// this check.
			Assert.InRange((m.RestEndTime - DateTime.Now).TotalSeconds, 115, 120);
			Play.Frames(2);
			Assert.True(m.InExercise);

			// An end time one second in the past ends the exercise on the next frame; the Level of
			// 2 asserted after the restart shows that LevelUp's raise was saved.
			m.RestEndTime = DateTime.Now.AddSeconds(-1);
			Play.Frames(1);
			Assert.False(m.InExercise);
			Restart();
			Assert.False(P.CharacterProfile.CurMonster.InExercise);
			Assert.Equal(2, P.CharacterProfile.CurMonster.Level);
		}
		finally
		{
			Environment.SetEnvironmentVariable("TZ", tz);
			TimeZoneInfo.ClearCachedData();
		}
	}

	// ---- H1 sign-in, H2 missions, H3 challenges ----

	// What MRUIDailyEvent.GetTodayReward does before it pays: stamp today and count the day.
	static void SignIn(MRCurrencyType type = MRCurrencyType.Coin, int amount = 0)
	{
		MRDailyEventProfile d = P.DailyEventProfile;
		d.date = DateTime.Now.DayOfYear;
		d.year = DateTime.Now.Year;
		d.rewardDate = d.year.ToString() + d.date.ToString();
		// count is raised before DailyEventReward, which reads it to choose the day of the cycle.
		d.count++;
		P.DailyEventReward(type, amount);
	}

	[Fact]
	public void SignInPaysTodaysRewardOnceAndKeepsIt()
	{
		Play.Boot();
		// The daily-event profile is loaded explicitly before CheckNeedDailyEventReward is
		// asserted.
		P.loadDailyEventProfilesFromStorage();
		Assert.True(P.CheckNeedDailyEventReward());
		SignIn();
		Assert.Equal(100, P.NormalCurrency);
		Assert.False(P.CheckNeedDailyEventReward());

		Restart();
		P.loadDailyEventProfilesFromStorage();
		Assert.False(P.CheckNeedDailyEventReward());
		Assert.Equal(1, P.DailyEventProfile.count);
		// Stamping yesterday makes today's reward due again.
		P.DailyEventProfile.rewardDate = DateTime.Now.AddDays(-1).Year.ToString() + DateTime.Now.AddDays(-1).DayOfYear;
		Assert.True(P.CheckNeedDailyEventReward());
	}

	[Fact]
	public void SignInRewardFollowsTheDayOfTheCycle()
	{
		Play.Boot();
		P.loadDailyEventProfilesFromStorage();
		SignIn();                                   // day 1: 100 coins
		SignIn();                                   // day 2: 200 coins
		SignIn();                                   // day 3: 2 crystals
		SignIn(MRCurrencyType.Crystal, 3);          // day 4: the rolled mystery reward
		// The totals are 100 + 200 coins and 2 + 3 crystals, the 3 being the amount passed for the
		// mystery day.
		Assert.Equal(300, P.NormalCurrency);
		Assert.Equal(5, P.SpecialCurrency);
		SignIn(); SignIn();                         // days 5 and 6: 500 coins, 5 crystals
		SignIn();                                   // day 7: the straw shoes
		Assert.Equal(ItemState.BUY, P.GetMonsterItemShopProfile(1001, 1203).ItemState);
		SignIn(); SignIn();                         // second cycle, days 1 and 2: the new values
		// Day 5's 500 coins raise the total to 800, and the second cycle's days 1 and 2 add 200
		// and 400.
		Assert.Equal(800 + 200 + 400, P.NormalCurrency);
		// After nine sign-ins, past the seven-day cycle, the check reports true.
		Assert.True(P.CheckDailyEventDateNew());
	}

	[Fact] // A day whose row names no loot art drops the plain coin and crystal effects; its texts stay unset.
	public void SignInDayWithoutLootNamesDropsThePlainLootEffects()
	{
		Play.Boot();
		// A row carrying only its count and award fields, so both loot names fall back to their
		// defaults.
		DailyEventInfoMgr.GetInstance().parseXML("<root><node count=\"9\" awardtype=\"1\" awardvalue=\"1\" awardtypenew=\"1\" awardvaluenew=\"1\"/></root>");
		DailyEventInfo day = DailyEventInfoMgr.GetInstance().getInfoById(9);
		Assert.Equal(new[] { "LootDrop_Coin", "LootDrop_Crystal" }, new[] { day.AwardCoinName, day.AwardCrystalName });
		LanguageENUM language = Global.language;
		Global.language = LanguageENUM.ENGLISH;
		try
		{
			Assert.Null(day.AwardUpCrystal);
		}
		finally
		{
			Global.language = language;
		}
	}

	[Fact] // An English calendar claims a fixed reward on opening; the mystery day waits for its tap and roll.
	public void EnglishCalendarLeavesTheMysteryDayToItsTap()
	{
		Play.Boot();
		P.loadDailyEventProfilesFromStorage();
		SignIn(); SignIn(); SignIn();               // days 1 to 3
		// Yesterday's stamp makes day 4 due when the calendar opens.
		P.DailyEventProfile.rewardDate = DateTime.Now.AddDays(-1).Year.ToString() + DateTime.Now.AddDays(-1).DayOfYear;
		UIManager ui = Play.Menu();
		Play.Screen<MRUIStage>(ui, MRUIType.UIStage);
		MRUIDailyEvent calendar = Play.Screen<MRUIDailyEvent>(ui, MRUIType.UIDailyEvent);
		Play.Content(calendar.gameObject, "Scroll:UIScrollView", "Scroll/Grid:UIGrid", "GUI_X");
		for (int day = 1; day <= 7; day++)
			Play.Content(calendar.gameObject, "DAY" + day + "/GUI_Collect", "DAY" + day + "/Select:UISprite", "DAY" + day + "/GUI_Icon:UISprite",
				"DAY" + day + "/Label_BonusAmount:UILabel", "DAY" + day + "/Label_Discription:UILabel");
		LanguageENUM language = Global.language;
		Global.language = LanguageENUM.ENGLISH;
		try
		{
			calendar.MRStart();
			calendar.MREnter();                     // day 4 is the mystery reward
		}
		finally
		{
			Global.language = language;
		}
		// Since the mystery day was not claimed on entering, the reward is still due and count
		// stays at 3.
		Assert.True(P.CheckNeedDailyEventReward());
		Assert.Equal(3, P.DailyEventProfile.count);
	}

	[Fact]
	public void MissionProgressCountsOnlyForOpenMissionsOfTheirTierAndIsSaved()
	{
		Play.Boot();
		P.AddMissionCompleteNum(FinishModeType.NPC_ALL, 4);
		P.SetMissionCompleteNum(FinishModeType.PIG_ALL, 3);
		// Setting 2 after 3 leaves 3: setting never lowers the saved progress.
		P.SetMissionCompleteNum(FinishModeType.PIG_ALL, 2);
		Assert.Equal(4, P.GetMissionProfile(0).completeNum);
		Assert.Equal(3, P.GetMissionProfile(1).completeNum);

		// MRUIDailyMission marks a reached target COMPLETE and saves; it counts no further.
		P.GetMissionProfile(0).state = MissionState.COMPLETE;
		// A mission marked COMPLETE does not count the added 10.
		P.AddMissionCompleteNum(FinishModeType.NPC_ALL, 10);
		Restart();
		Assert.Equal(4, P.GetMissionProfile(0).completeNum);
		Assert.Equal(MissionState.COMPLETE, P.GetMissionProfile(0).state);
		Assert.Equal(3, P.GetMissionProfile(1).completeNum);
	}

	[Fact]
	public void DailyChallengeIsAnnouncedOncePaysOnCollectAndLeavesTheList()
	{
		Play.Boot();
		// As MRUIDailyChallenge.createChallenge: the id is the slot, xmlId a row not in play.
		P.CreateNewChallenge(new MRChallengeProfile { id = 0, xmlId = 0 });
		P.CreateNewChallenge(new MRChallengeProfile { id = 1, xmlId = 1 });
		// Creating challenges stamps today's day of year as the challenge day.
		Assert.Equal(DateTime.Now.DayOfYear, P.LoadChallengeDay());

		P.AddChallengeCompleteNum(FinishModeType.NPC_ALL, 5);
		P.AddChallengeCompleteNum(FinishModeType.NPC_ALL, 1);
		Assert.Equal(new List<string> { "Beat 5 monsters today" }, P.ChallengeDiscription);

		P.ChallengeProfiles[0].finish = true;
		// Pays 100 coins and takes slot 0 off the list; after the restart the remaining challenge,
		// xmlId 1, has id 0.
		P.CompleteChallenge(0);
		Assert.Equal(100, P.NormalCurrency);
		Restart();
		Assert.Single(P.ChallengeProfiles);
		Assert.Equal(0, P.ChallengeProfiles[0].id);
		Assert.Equal(1, P.ChallengeProfiles[0].xmlId);
		Assert.Equal(100, P.NormalCurrency);
	}

	// ---- I1 settings, I2 developer functions ----

	[Fact]
	public void IntroReplayPlaysTheIntroAgainAndTheSoundSwitchStays()
	{
		Play.Boot();
		Restart();
		// A reboot of an existing profile lands in the Loading scene.
		Assert.Equal("Loading", Application.loadedLevelName);
		P.SetSound(true);

		// MRUISetting.buttonIntroPress.
		PlayerPrefs.SetInt("intro", 0);
		Global.IntroCount = PlayerPrefs.GetInt("intro", 0);
		Global.startType = MRUIType.None;
		Application.LoadLevel("MainRouter");
		Play.Frames(2);
		Assert.Equal("intro", Application.loadedLevelName);
		// Loading the intro sets the intro flag back to 1.
		Assert.Equal(1, PlayerPrefs.GetInt("intro"));
		Assert.False(Singleton<GameManager>.Instance.MusicOn);
		Assert.False(Singleton<GameManager>.Instance.SoundOn);
	}

	[Fact]
	public void DeveloperResetWipesEverythingAndTheGrantUnlocksUpToChapterFour()
	{
		Play.Boot();
		// MRUISetting.ButtonDevelopPress.
		P.AwardCurrency(new MRCurrency(99999, 99999, 0), string.Empty);
		P.UnlockAllLevels();
		CampaignInfoMgr campaign = CampaignInfoMgr.GetInstance();
		Assert.All(campaign.GetChapterById(4).Levels.Values, l => Assert.True(P.IsLevelComplete(l)));
		// UnlockAllLevels completes chapter 4's levels only, yet chapter 5 is no longer locked.
		Assert.All(campaign.GetChapterById(5).Levels.Values, l => Assert.False(P.IsLevelComplete(l)));
		Assert.False(P.IsChapterLocked(campaign.GetChapterById(5)));
		Restart();
		Assert.Equal(99999, P.SpecialCurrency);
		Assert.True(P.IsLevelComplete(campaign.GetChapterById(4).Levels.Values.First()));

		// MRUISetting.ButtonRestartPress.
		P.ClearAll();
		Assert.Equal(0, P.SpecialCurrency);
		Assert.False(P.IsLevelComplete(campaign.GetChapterById(4).Levels.Values.First()));
		Restart();
		Assert.Equal("intro", Application.loadedLevelName);
	}
}
