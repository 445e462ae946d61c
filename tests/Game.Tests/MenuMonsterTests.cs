using System;
using System.Collections.Generic;
using System.Reflection;
using CALVINEX;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu and monster jobs: chapter map, chapter unlock, starting a level, training skip, modes,
/// monsters, gear, skills, helpers and the player level-up reward. Their screens find their widgets
/// in scenes that are not in the repository, so most tests make the profile calls a handler makes,
/// in its order; handlers that run without scene content are called themselves.
/// </summary>
public class MenuMonsterTests
{
	MRUserProfile profile;
	UIManager ui;

	public MenuMonsterTests()
	{
		Play.Boot();
		Global.inSelectionMonster = 0;
		profile = Singleton<MRData>.Instance.UserProfile;
		// The menu's manager with the coin-shortfall dialog that ConsumeCurrency opens.
		ui = Play.Menu();
		Play.Screen<MRUIBuyCoin>(ui, MRUIType.UIBuyCoin);
	}

	static ChapterInfo Chapter(int id) { return CampaignInfoMgr.GetInstance().GetChapterById(id); }

	static LevelInfo Level(string key) { return LevelInfo.GetLevelByKey(key); }

	static MRUserProfile Restart()
	{
		Play.Boot(firstRun: false);
		return Singleton<MRData>.Instance.UserProfile;
	}


	static void Seconds(float seconds)
	{
		for (float t = 0; t < seconds; t += 0.25f)
			PlayerHost.RunFrame(0.25f);
	}

	// MRUIStageSelection.UseEnergy's calls, in its order, without its energy pips (the scene's EnergyBar,
	// which it reads right after spending): one energy, then the fade into LoadingMachine with the track
	// of Global.selectedLevel.
	static void UseEnergy()
	{
		Singleton<MRData>.Instance.UserProfile.ConsumeFatigue();
		MRFadeInOut.Instance.FadeIn();
		MRFadeInOut.Instance.onFadeIn = delegate
		{
			Global.Track = TrackInfoMgr.GetInstance().GetTrackById(Global.selectedLevel.Track);
			Global.loadName = Global.Track.Scene;
			Application.LoadLevel("LoadingMachine");
		};
	}

	// C1: MRUIStage.MREnter / MRChapterSelectButton.InitContents.
	[Fact]
	public void ChapterMapOpensTheNextChapterOnceTheLevelItRequiresIsComplete()
	{
		Assert.False(profile.IsChapterLocked(Chapter(1)));
		Assert.True(profile.IsChapterLocked(Chapter(2)));
		// The tile offers the currency unlock because the previous chapter is open.
		Assert.False(profile.IsChapterLocked(profile.GetPreviousChapter(Chapter(2))));
		// The tutorial's first level counts no stars; every other level three.
		Assert.Equal(new Vector2(0, 6), profile.GetStars(Chapter(1)));

		profile.SetLevelComplete(Level("cs.1.3"), true);

		Assert.False(profile.IsChapterLocked(Chapter(2)));
		Assert.False(Restart().IsChapterLocked(Chapter(2)));
	}

	// C1: MRUIStage.UnlockChapterByStar walks the tiles in order, carrying the stars.
	[Fact]
	public void StarUnlockCarriesEarlierStarsAndLeavesUnmetOrOpenChaptersAsTheyAre()
	{
		Transform grid = new GameObject("UIGrid").transform;
		MRChapterSelectButton first = new MRChapterSelectButton(Chapter(1), grid);
		MRChapterSelectButton second = new MRChapterSelectButton(Chapter(2), grid);
		profile.GetLevelProfile(Level("cs.1.3")).EarnStars(1);

		Assert.Equal(0, first.UnlockChapterByStar(null, 0));
		Assert.Equal(1, second.UnlockChapterByStar(Chapter(1), 0));
		Assert.True(profile.IsChapterLocked(Chapter(2)));

		// Enough stars for a chapter already open: nothing to unlock (the tile is not redrawn).
		profile.GetLevelProfile(Level("cs.1.3")).EarnStars(2);
		profile.SetLevelComplete(Level("cs.1.3"), true);
		Assert.Equal(2, second.UnlockChapterByStar(Chapter(1), 0));
	}

	// C2: MRChapterSelectButton.UnlockChapterPress (from the world origin: the device is neither handheld
	// nor desktop) opens the crystal shop while crystals are short, then, with the price at hand, the
	// MRUIConfirmDialog, whose OK (released, then clicked) runs okConfirmClick once: it charges the tile's
	// price (the chapter's), then UnlockChapter stops at the tile's scene widgets before it flags the
	// chapter's first level as bought and saves it: here that flag and its profile calls. A restart reads
	// the level's Requirement again, so the chapter then opens only through the saved flag.
	[Fact]
	public void UnlockingAChapterWithCurrencySpendsItsPriceAndKeepsItOpenAfterARestart()
	{
		ChapterInfo chapter = Chapter(2);
		MRChapterSelectButton tile = new MRChapterSelectButton(chapter, new GameObject("UIGrid").transform);
		tile.SetUIManager(ui);
		typeof(MRChapterSelectButton).GetField("_curreny", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(tile, new MRCurrency(chapter.UnlockCoin, chapter.UnlockCrystal, 0));
		MethodInfo unlockPress = typeof(MRChapterSelectButton).GetMethod("UnlockChapterPress", BindingFlags.NonPublic | BindingFlags.Instance);
		GameObject buy = new GameObject("gui_Buy");
		buy.AddComponent<BoxCollider>();
		((MRUIBuyCoin)ui.UIs[(int)MRUIType.UIBuyCoin]).CancleBtn = new GameObject("CancelBtn");
		MRUIConfirmDialog confirm = Play.Screen<MRUIConfirmDialog>(ui, MRUIType.UIConfirm);
		confirm._okButton = Play.Content(confirm.gameObject, "okButton");
		confirm._cancelButton = Play.Content(confirm.gameObject, "CancelButton");
		confirm._coinIcon = Play.Content(confirm.gameObject, "gui_coin");
		confirm._crystalIcon = Play.Content(confirm.gameObject, "gui_crystal");
		confirm._upgradeText = Play.Content(confirm.gameObject, "Label_UpgradeCost").AddComponent<UILabel>();

		unlockPress.Invoke(tile, new object[] { buy, false });
		profile.AwardCurrency(MRCurrencyType.Coin, chapter.UnlockCoin);
		profile.AwardCurrency(MRCurrencyType.Crystal, chapter.UnlockCrystal);
		unlockPress.Invoke(tile, new object[] { buy, false });
		UIEventListener ok = UIEventListener.Get(confirm._okButton);
		ok.onPress?.Invoke(ok.gameObject, false);
		Assert.Throws<NullReferenceException>(() => ok.onClick(ok.gameObject));
		MRLevelProfile levelProfile = profile.GetLevelProfile(chapter.Levels[1]);
		levelProfile.isCurrencyUnlock = true;
		profile.saveSingleLevelProfilesToStorage(levelProfile);
		Assert.False(profile.IsChapterLocked(chapter));

		profile = Restart();
		Assert.False(profile.IsChapterLocked(Chapter(2)));
		// Only the chapter's first level opens; the next still needs it completed.
		Assert.True(profile.IsLevelLocked(Chapter(2).Levels[2]));
		Assert.True(profile.IsChapterLocked(Chapter(3)));
		Assert.Equal(0, profile.NormalCurrency);
		Assert.Equal(0, profile.SpecialCurrency);
	}

	// C3: MRUIStageSelection.onLevelItemClick (second tap) -> StartSelectLevel -> UseEnergy.
	[Fact]
	public void StartingALevelSpendsOneEnergyAndLoadsItsTrackThroughLoadingMachine()
	{
		Global.selectedLevel = Level("cs.1.3");
		int energy = profile.CharacterProfile.CurMonster.currentfatigue;

		UseEnergy();
		Seconds(3);

		Assert.Equal("LoadingMachine", Application.loadedLevelName);
		Assert.Equal("Track_01", Global.loadName);
		Assert.Equal(energy - 1, Restart().CharacterProfile.CurMonster.currentfatigue);
	}

	// C3: no energy means no charge (the tap opens the tires shop instead); during the tutorial a
	// monster other than the first keeps its last point.
	[Fact]
	public void EnergyIsNeverSpentBelowZeroAndTheTutorialSparesASecondMonstersLastPoint()
	{
		profile.CharacterProfile.CurMonster.currentfatigue = 0;
		profile.ConsumeFatigue();
		Assert.Equal(0, profile.CharacterProfile.CurMonster.currentfatigue);

		profile.UnLockMonster(1);
		profile.SetCurMonster(1);
		profile.CharacterProfile.CurMonster.currentfatigue = 1;
		Assert.True(profile.ConsumeFatigue());
		Assert.Equal(1, profile.CharacterProfile.CurMonster.currentfatigue);
	}

	// C3: a tap on a locked level or mode, or on one the monster cannot take, shows the level list's tip
	// for it (MRUIStageSelection.SetTipsInfo: the tip table's rows 10-16, by _tipIndex).
	[Fact]
	public void EveryTipOfTheLevelListIsInTheTipTable()
	{
		for (int id = 10; id <= 16; id++)
			Assert.NotEmpty(TipInfoMgr.GetInstance().GetInfoByID(id).Info);
	}

	// C4: MRUIStageSelection.SkipExerciseTimeConfirmPress.
	[Fact]
	public void SkippingTrainingChargesTheCrystalsForTheTimeLeftAndEndsIt()
	{
		profile.TutorialProfile.progress = MRTutorialProgress.Finished;
		MRMonsterProfile monster = profile.CharacterProfile.CurMonster;
		monster.LevelUp(1);
		profile.saveCharacterProfilesToStorage();
		Seconds(1);
		Assert.True(monster.InExercise);

		int secondsLeft = -(int)(UnbiasedTime.Instance.Now() - monster.RestEndTime).TotalSeconds;
		int cost = UpgradeTimeCrystalMgr.Instance.GetCrystalByTime(secondsLeft);
		Assert.Equal(3, cost);
		profile.AwardCurrency(MRCurrencyType.Crystal, cost);
		Assert.True(profile.ConsumeCurrency(MRCurrencyType.Crystal, cost, "skip exercise"));
		monster.RecoverAllRest();
		Seconds(1);

		Assert.False(monster.InExercise);
		profile = Restart();
		Assert.False(profile.CharacterProfile.CurMonster.InExercise);
		Assert.Equal(0, profile.SpecialCurrency);
	}

	// C5: MRUIStage.EnterSpecialMode (it has no caller in the present code).
	[Fact]
	public void SpecialModeFadesIntoLoadingMachineWithTheSpecialLevelsTrack()
	{
		int energy = profile.CharacterProfile.CurMonster.currentfatigue;
		MRUIStage stage = new GameObject("Stage").AddComponent<MRUIStage>();
		stage.enabled = false;

		stage.EnterSpecialMode();
		Seconds(2);

		Assert.Equal("LoadingMachine", Application.loadedLevelName);
		Assert.Same(Chapter(0).Levels[2], Global.selectedLevel);
		Assert.Equal("Track_02", Global.loadName);
		Assert.Equal(energy, profile.CharacterProfile.CurMonster.currentfatigue);
	}

	// C5: MRUIModeSelection.ChallengeModeClick and MRUIEndlessSelection.EnterintoEndlessMode open a
	// chapter's endless race only once its last level is unlocked, not once the chapter is open
	// (a completed level unlocking the next is C1's); its window (MREndlessSelectionButton) then shows
	// the level's best score.
	[Fact]
	public void ChallengeModeStaysClosedInAnOpenChapterUntilItsLastLevelIsUnlockedThenShowsItsBestScore()
	{
		Dictionary<int, LevelInfo> levels = CampaignInfoMgr.GetInstance().GetLevelsByChapter(1);
		Assert.False(profile.IsChapterLocked(Chapter(1)));
		Assert.True(profile.IsLevelLocked(levels[levels.Count]));

		GameObject window = new GameObject("LevelWindow_new1");
		UILabel highScore = Play.Content(Play.Content(window, "HighScore"), "Label_HighScore").AddComponent<UILabel>();
		Play.Content(window, "gui_lock");
		Play.Content(window, "LevelWindow").AddComponent<UISprite>();
		Play.Content(window, "Label_Title").AddComponent<UILabel>();
		MREndlessSelectionButton endless = new MREndlessSelectionButton(window, levels[levels.Count]);
		endless.MRStart();
		profile.SetLevelComplete(levels[levels.Count - 1], true);
		profile.GetLevelProfile(levels[levels.Count]).EarnScore(1200);

		endless.RefreshUI();

		Assert.Equal("1200", highScore.text);
	}

	// D1: MonsterSelection2's UIManager starts its screens in slot order, and MRUIMonsterBuy.MRStart
	// refreshes MRUICommon's bar (changeBoardInfo), so the bar starts first. Here the two screens only
	// note that they started (their own MRStart looks up the scene's widgets).
	[Fact]
	public void TheMonsterMenuStartsTheCurrencyBarBeforeTheMonsterBoard()
	{
		GameObject root = new GameObject("UI Root");
		Play.Content(root, "Camera");
		Play.Content(root, "MonsterBuy").AddComponent<MonsterBuyStart>();
		Play.Content(root, "Common").AddComponent<CommonStart>();
		UIManager menu = root.AddComponent<UIManager>();
		menu.UIDatas = new[] { MRUIType.UIMonsterBuy, MRUIType.UICommon };
		Started.Clear();

		menu.MRStart();

		Assert.Equal(new[] { MRUIType.UICommon, MRUIType.UIMonsterBuy }, Started);
	}

	static readonly List<MRUIType> Started = new List<MRUIType>();

	class CommonStart : MRUICommon { public override void MRStart() { Started.Add(UIType); } }

	class MonsterBuyStart : MRUIMonsterBuy { public override void MRStart() { Started.Add(UIType); } }

	// D1: a monster won by a level has no price; unlocking one already owned adds no copy.
	[Fact]
	public void ALevelWonMonsterHasNoPriceAndAnOwnedMonsterIsNotAddedTwice()
	{
		Global.inSelectionMonster = 3;
		MRMonsterSelection.MonsterUnlock price = MRMonsterSelection.GetPrice();
		Assert.Equal(2, price.unlockType);
		Assert.Equal(0, price.price);
		Assert.Equal(Level("cs.1.3").StageName, price.text);

		int owned = profile.CharacterProfile.Monsters.Count;
		profile.UnLockMonster(0);
		Assert.Equal(owned, profile.CharacterProfile.Monsters.Count);
	}

	// D1: MRUIMonsterBuy.onBoardClick opens MRUIMonsterInfo for a priced monster; its buy button is
	// offered for a locked monster with a price only; Buy charges MRMonsterSelection's price (30
	// crystals), then PurchaseMonsterEffect (MonsterSelection2's models and boards) unlocks and selects
	// it, here by its profile calls.
	[Fact]
	public void BuyingAMonsterChargesItsPriceUnlocksItAndMakesItTheCurrentMonster()
	{
		MRUIMonsterInfo info = Play.Screen<MRUIMonsterInfo>(ui, MRUIType.UIMonsterInfo);
		Assert.False(info.CanBuy());
		Global.inSelectionMonster = 3;
		Assert.False(info.CanBuy());
		Global.inSelectionMonster = 2;
		Assert.True(info.CanBuy());
		profile.AwardCurrency(MRCurrencyType.Crystal, 30);

		Assert.True(info.Buy());
		profile.UnLockMonster(2);
		profile.SetCurMonster(2);

		Assert.False(info.CanBuy());
		profile = Restart();
		Assert.Equal(2, profile.SelectedCharacterId);
		Assert.Equal(1003, profile.CharacterProfile.CurMonster.MonsterID);
		Assert.Equal(0, profile.SpecialCurrency);
	}

	// D2: MRUIShopMgr.OnBuyBtnPress -> BuyItem.
	[Fact]
	public void BuyingGearSpendsItsPriceAndKeepsItEquippedAfterARestart()
	{
		ShopInfo hat = ShopInfoMgr.GetInstance().getInfoById(1201);
		int monster = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
		profile.AwardCurrency(MRCurrencyType.Coin, hat.Price);

		Assert.True(profile.ConsumeCurrency(MRCurrencyType.Coin, hat.Price, hat.Name));
		MRMonsterItemShopCollect collect = profile.GetMonsterItemShopCollect(monster);
		MRItemShopProfile item = profile.GetItemShopProfile(collect, hat.Id);
		item.ItemState = ItemState.EQUIP;
		profile.SaveMonsterItemShopToStorage(item, collect.id);
		profile.saveMonsterEquipmentProgressProfile();

		profile = Restart();
		Assert.Same(ShopInfoMgr.GetInstance().getInfoById(1201), profile.GetMonsterEquippedItemByType(monster, ShopEnum.HEAD));
		Assert.Equal(0, profile.NormalCurrency);
	}

	// D2: a free item granted to the player is used once; the shop then stores an empty grant.
	[Fact]
	public void AFreeGearGrantIsUsedOnlyOnce()
	{
		int monster = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
		profile.FreeItemProfile.MonsterID = monster;
		profile.FreeItemProfile.ItemID = 1201;
		profile.FreeItemProfile.Count = 1;
		Assert.True(profile.FreeItemProfile.CheckFreeItem(monster, 1201));

		profile.saveFreeItemProfileToStorage(new MRFreeItemProfile());

		Assert.False(profile.FreeItemProfile.CheckFreeItem(monster, 1201));
		Assert.False(Restart().FreeItemProfile.CheckFreeItem(monster, 1201));
	}

	// MRUIPowerUpList started as its prefab holds it: the tile template with the widgets that
	// PowerUpItemInit looks up by name, the tiles' row, the description and the close button.
	MRUIPowerUpList PowerUpList()
	{
		MRUIPowerUpList list = Play.Screen<MRUIPowerUpList>(ui, MRUIType.UIPowerUpList);
		Play.Content(list.gameObject, "ItemTemp");
		Play.Content(list.gameObject, "Label_Decription").AddComponent<UILabel>();
		list.CloseBtn = Play.Content(list.gameObject, "CloseBtn");
		list.CloseBtn.AddComponent<BoxCollider>();
		MRPowerUpItem tile = Play.Content(list.gameObject, "PowerUpItem").AddComponent<MRPowerUpItem>();
		tile.gameObject.AddComponent<BoxCollider>();
		tile.Self = tile.gameObject;
		tile.SelfTrans = tile.transform;
		tile.Name = Play.Content(tile.gameObject, "Label_Name").AddComponent<UILabel>();
		tile.Icon = Play.Content(tile.gameObject, "Icon").AddComponent<UISprite>();
		tile.IsLocked = Play.Content(tile.gameObject, "Lock").AddComponent<UISprite>();
		tile.IsSelected = Play.Content(tile.gameObject, "Selected");
		foreach (string name in new[] { "BuyButton", "UpgradeButton" })
		{
			GameObject button = Play.Content(tile.gameObject, name);
			button.AddComponent<BoxCollider>();
			Play.Content(button, "CostType").AddComponent<UISprite>();
			Play.Content(button, "Label_Cost").AddComponent<UILabel>();
		}
		Play.Content(tile.gameObject, "Level_Requirement").AddComponent<UILabel>();
		Play.Content(tile.gameObject, "SkillLevel").AddComponent<UILabel>();
		list.PowerUpItem = tile;
		list.MRStart();
		return list;
	}

	// D3: a skill tile's buy button (MRUIPowerUpList.OnBuyBtnPress) and upgrade button
	// (OnLevelUpBtnPress) open MRUILevelUpSkill for BuySkill and LevelUpSkill; short of coins, its OK
	// charges nothing and changes nothing. Paid, both refresh MRUICommon's bar (scene widgets): here
	// their profile calls, in their order.
	[Fact]
	public void BuyingASkillUnlocksItAndAnUpgradeRaisesItsSavedLevel()
	{
		MRUIPowerUpList list = PowerUpList();
		MRUILevelUpSkill dialog = Play.Screen<MRUILevelUpSkill>(ui, MRUIType.UILevelUpSkill);
		dialog._okButton = Play.Content(dialog.gameObject, "okButton");
		dialog._coinIcon = Play.Content(dialog.gameObject, "gui_coin");
		dialog._crystalIcon = Play.Content(dialog.gameObject, "gui_crystal");
		dialog._dialogText = Play.Content(dialog.gameObject, "dialogText").AddComponent<UILabel>();
		dialog._upgradeText = Play.Content(dialog.gameObject, "Label_UpgradeCost").AddComponent<UILabel>();
		MRShopAbilityProfile skill = profile.GetAbilityProfileByID(2);
		SkillBaseInfo next = SkillLevelInfoMgr.Instance.GetSkillLevelInfo(skill.info, skill.level + 1);

		Play.Tap(MRHelper.FindInChildren(list.gameObject, "BuyButton2"));
		Assert.Equal(SkillLevelInfoMgr.Instance.GetSkillLevelInfo(skill.info, skill.level).Description, dialog._dialogText.text);
		Play.Tap(dialog._okButton);
		Play.Tap(MRHelper.FindInChildren(list.gameObject, "UpgradeButton2"));
		Assert.Equal(next.Description, dialog._dialogText.text);
		Play.Tap(dialog._okButton);
		Assert.Equal(AbilityState.locked, profile.GetAbilityProfileByID(2).state);
		Assert.Equal(1, profile.GetAbilityProfileByID(2).level);

		profile.AwardCurrency(MRCurrencyType.Coin, skill.Info.Price + next.Price);
		Assert.True(profile.ConsumeCurrency(MRCurrencyType.Coin, skill.Info.Price, skill.Info.Name));
		profile.UnLockAbility(skill.info - 1);
		Assert.True(profile.ConsumeCurrency(MRCurrencyType.Coin, next.Price, next.Info.Name));
		skill.level++;
		profile.saveAbilityToStorage(skill);

		profile = Restart();
		Assert.Equal(AbilityState.buyed, profile.GetAbilityProfileByID(2).state);
		Assert.Equal(2, profile.GetAbilityProfileByID(2).level);
		Assert.Equal(0, profile.NormalCurrency);
	}

	// D3: the skills page equips only unlocked skills (MRUIPowerUpList -> SetCurAbility); a skill
	// unlocked again (a race pickup unlocks the skill it gives) stays equipped.
	[Fact]
	public void OnlyAnUnlockedSkillCanBeEquippedAndUnlockingItAgainKeepsItEquipped()
	{
		profile.SetCurAbility(2);
		profile.UnLockAbility(0);
		profile.SetCurAbility(1);
		profile.UnLockAbility(0);

		profile = Restart();
		Assert.Equal(AbilityState.locked, profile.GetAbilityProfileByID(2).state);
		Assert.Equal(AbilityState.assign, profile.GetAbilityProfileByID(1).state);
	}

	// D4: MRUIExtraSupport.CheckExtraSupport with a mercenary charges the price of its level in its
	// currency; then it sets the helper and calls StartSelectLevel, the level start of C3.
	[Fact]
	public void BorrowingAMercenaryChargesThePriceOfItsLevelInItsCurrency()
	{
		MRHelpMonsterProfile robot = profile.RobotHelpMonsterProfile[1];
		HelpMonsterInfo info = HelpMonsterInfoMgr.GetInstance().GetHelpMonsterInfoByLevel(robot.level);
		profile.AwardCurrency(MRCurrencyType.Crystal, 5);

		Assert.True(profile.ConsumeCurrency((MRCurrencyType)info.CurrencyType, info.Cost, EventName.extrasupport));
		Assert.Equal(0, profile.SpecialCurrency);
	}

	// E7: a race left the monster at its level's experience with CanLevelUp
	// (MRUIWinLose.CheckMonsterLevelUp) and sent the player to MRUIMonsterInfo, whose upgrade button
	// raises the level and starts the new level's training.
	[Fact]
	public void UpgradingAMonsterThatCanLevelUpRaisesItsLevelAndStartsItsTraining()
	{
		MRUIMonsterInfo info = Play.Screen<MRUIMonsterInfo>(ui, MRUIType.UIMonsterInfo);
		MRMonsterProfile monster = profile.CharacterProfile.CurMonster;
		Assert.False(info.CanUpgrade());
		monster.CanLevelUp = true;
		monster.Experience = 100;
		Assert.True(info.CanUpgrade());

		info.Upgrade();

		monster = Restart().CharacterProfile.CurMonster;
		Assert.Equal(2, monster.Level);
		Assert.Equal(1, monster.LevelUpPoint);
		Assert.False(monster.CanLevelUp);
		Assert.True(monster.InExercise);
		Assert.InRange((monster.RestEndTime - UnbiasedTime.Instance.Now()).TotalSeconds, 100, 120);
	}

	// E8: MRUIWinLose.CheckLevelUp -> MRUserProfile.LootReward.
	[Fact]
	public void PlayerLevelUpsAwardTheRewardTablesCoinsThenCrystals()
	{
		profile.LootReward();
		profile.LootReward();

		profile = Restart();
		Assert.Equal(3, profile.CharacterProfile.characterLevel);
		Assert.Equal(500, profile.NormalCurrency);
		Assert.Equal(5, profile.SpecialCurrency);
	}
}
