using System.Collections.Generic;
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

	// B4: the common menu (MRUICommonMenu.MRStart) moves under the menu's Anchor, then takes its place there beside
	// the screen the game started from: two logo widths along for a start from the stage selection.
	[Fact]
	public void TheCommonMenuTakesItsPlaceUnderTheAnchorForTheScreenTheGameStartedFrom()
	{
		GameObject anchor = Play.Content(ui.gameObject, "Anchor");
		anchor.transform.position = new Vector3(0, 300, 0);
		MRUICommonMenu menu = Play.Screen<MRUICommonMenu>(ui, MRUIType.UICommonMenu);
		Play.Content(menu.gameObject, "Label_AddCoin:UILabel TweenPosition TweenColor", "Label_AddCrystal:UILabel TweenPosition TweenColor",
			"Label_CharacterLevel:UILabel", "gui_XpBar:MeshRenderer", "Sprite_PlayerProfile:UITexture", "gui_BuyCoin", "gui_BuyCrystal", "Label_StarTotal:UILabel");
		foreach (string label in new[] { "Label_Coin", "Label_Gold" })
			Play.Content(menu.gameObject, label + ":UILabel").GetComponent<UILabel>().text = "0";
		MRUIType startType = Global.startType;
		Global.startType = MRUIType.UIStageSlection;
		try { menu.MRStart(); }
		finally { Global.startType = startType; }
		Assert.Same(anchor.transform, menu.transform.parent);
		Assert.Equal(new Vector3(MRUILogo._width * 2, 0, 0), menu.transform.localPosition);
	}

	// C1: MRUIStage.MREnter / MRChapterSelectButton.InitContents.
	[Fact]
	public void ChapterMapOpensTheNextChapterOnceTheLevelItRequiresIsComplete()
	{
		Assert.False(profile.IsChapterLocked(Chapter(1)));
		Assert.True(profile.IsChapterLocked(Chapter(2)));
		// The tile offers the currency unlock because the previous chapter is open.
		Assert.False(profile.IsChapterLocked(profile.GetPreviousChapter(Chapter(2))));
		// The tutorial's first level counts no stars; every other level nine (three modes of three).
		Assert.Equal(new Vector2(0, 18), profile.GetStars(Chapter(1)));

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

	// NGUI's click on a button that listens for it, then the 0.25 s that the screens wait before the next tap.
	static void Click(GameObject button)
	{
		UIEventListener.Get(button).onClick(button);
		PlayerHost.RunFrame(0.25f);
	}

	// A tap of a finger, for handlers that read the touch (the device is handheld).
	static void Touch(GameObject button)
	{
		Input.touches = new Touch[1];
		try { Play.Tap(button); }
		finally { Input.touches = new Touch[0]; }
	}

	// MRUIStage started as its scene holds it: the map's buttons and, in its grid, one tile per visible chapter
	// with the widgets that MRChapterSelectButton's start and InitContents look up. The menu camera looks at
	// the map, where the logo screen slides it.
	MRUIStage ChapterMap()
	{
		new GameObject("Scene").AddComponent<MRSceneObj>();
		MRUIStage stage = Play.Screen<MRUIStage>(ui, MRUIType.UIStage);
		Play.Content(stage.gameObject, "buttonBackToLogo", "buttonNext", "Gui_DailyEvent", "Gui_Mission/GUI_Add/Label_Add:UILabel",
			"Gui_SpecialMode/Label_Add:UILabel");
		foreach (ChapterInfo chapter in CampaignInfoMgr.GetInstance().Chapters.Values)
			foreach (string widget in new[] { "LevelWindow:UISprite", "LevelSelectEffect", "LevelUnlockEffect/Label_unlocked:TweenColor TweenScale TweenPosition",
				"Label_Title:UILabel", "Label_Difficulty:UILabel", "Label_ModeNumber:UILabel", "Label_ModeNumber1:UILabel", "gui_XpBar:UISprite",
				"gui_lock/gui_Buy:BoxCollider", "gui_lock/gui_Coin/Label_Number:UILabel" })
				Play.Content(stage.gameObject, "Levels/UIGrid/LevelWindow_new" + chapter.Id + "/" + widget);
		GameObject camera = Play.Content(ui.gameObject, "Camera:Camera");
		stage.MRStart();
		camera.transform.position = stage.transform.position;
		return stage;
	}

	// C2: a chapter tile's buy button (MRChapterSelectButton.UnlockChapterPress) opens MRUIConfirmDialog with the
	// chapter's crystal price; its OK (okConfirmClick) charges the chapter's coins and crystals, and UnlockChapter
	// flags the chapter's first level as bought and saves it. The next chapter's OK then charges that chapter only.
	// A restart reads the levels' Requirement again, so the chapters stay open through the saved flags.
	[Fact]
	public void UnlockingTwoChaptersInTurnChargesEachItsOwnPriceAndKeepsThemOpenAfterARestart()
	{
		MRUIStage stage = ChapterMap();
		MRUIConfirmDialog confirm = Play.Screen<MRUIConfirmDialog>(ui, MRUIType.UIConfirm);
		Play.Content(confirm.gameObject, "okButton", "CancelButton", "gui_coin", "gui_crystal", "dialogText:UILabel", "Label_UpgradeCost:UILabel",
			"dialogAttackText", "dialogEnergyText", "dialogHealthText");
		confirm.MRStart();
		profile.AwardCurrency(MRCurrencyType.Coin, Chapter(2).UnlockCoin + Chapter(3).UnlockCoin);
		profile.AwardCurrency(MRCurrencyType.Crystal, Chapter(2).UnlockCrystal + Chapter(3).UnlockCrystal);

		foreach (int id in new[] { 2, 3 })
		{
			Touch(stage.transform.Find("Levels/UIGrid/LevelWindow_new" + id + "/gui_lock/gui_Buy").gameObject);
			Assert.Equal(Chapter(id).UnlockCrystal.ToString(), confirm._upgradeText.text);
			Click(confirm._okButton);
		}

		profile = Restart();
		Assert.False(profile.IsChapterLocked(Chapter(3)));
		// Only the chapter's first level opens; the next still needs it completed.
		Assert.True(profile.IsLevelLocked(Chapter(3).Levels[2]));
		Assert.True(profile.IsChapterLocked(Chapter(4)));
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

	// D1: the sale offer's special-offer tab (MRUISaleOffer.SwitchTabClick) lists the offers; buying the first,
	// gear for a monster the player has not got (HandlerClick), shows the tip that asks for the monster first.
	[Fact]
	public void BuyingAnOfferForAMonsterNotYetGotShowsTheTipToGetTheMonsterFirst()
	{
		MRUITipPanel tip = Play.Screen<MRUITipPanel>(ui, MRUIType.UITip);
		tip._okButton = Play.Content(tip.gameObject, "okButton");
		tip._content = Play.Content(tip.gameObject, "Label_Content:UILabel").GetComponent<UILabel>();
		tip.MRStart();
		MRUISaleOffer offer = Play.Screen<MRUISaleOffer>(ui, MRUIType.UISaleOffer);
		GameObject tab = Play.Content(offer.gameObject, "Scroll View:UIScrollView", "Scroll View/Grid:UIGrid", "GUI_X", "Scroll View_SpecialOffer:UIScrollView",
			"Scroll View_SpecialOffer/Grid:UIGrid", "ButtonTab_LimitedTimeOffer/Label:UILabel", "ButtonTab_LimitedTimeOffer:UISprite",
			"ButtonTab_SpecialOffer/Label:UILabel", "ButtonTab_SpecialOffer:UISprite");
		foreach (NormalSaleInfo info in NormalSaleMgr.GetInstance().Infos)
		{
			GameObject item = Play.Content(Play.Prefab(info.Icons.Count + "Item_Special"), "Button_Buy:BoxCollider", "Button_Buy/Label_NotAvailible");
			foreach (string label in new[] { "Label_CoinCost_OLD", "Label_CrystalCost_OLD", "Label_FriendPointCost_OLD", "Label_RMBCost_OLD",
				"Button_Buy/Label_CoinCost", "Button_Buy/Label_CrystalCost", "Button_Buy/Label_FriendPointCost", "Button_Buy/Label_RMBCost" })
				Play.Content(item, label + ":UILabel");
			for (int i = 0; i < info.Icons.Count; i++)
				Play.Content(item, "Item0" + i + "/Label_ItemName:UILabel");
		}
		offer.MRStart();
		Click(tab);

		Click(MRHelper.FindInChildren(offer.gameObject, "Button_Buy"));

		Assert.Equal("请先获得这只怪物再购买此礼包。", tip._content.text);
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

	// MonsterSelection2's currency bar (MRUICommon) started with the widgets its start looks up, its labels at the
	// prefab's "0", and the scene objects it finds: the background camera with the monster selection (which
	// would start the whole scene, so it does not run here), the character bar and the energy slots' effects.
	void CurrencyBar()
	{
		MRUICommon bar = Play.Screen<MRUICommon>(ui, MRUIType.UICommon);
		Play.Content(bar.gameObject, "Label_AddCoin:UILabel TweenPosition TweenColor", "Label_AddCrystal:UILabel TweenPosition TweenColor",
			"Label_AddTries:UILabel TweenPosition TweenColor", "gui_Exp", "Label_CharacterLevel:UILabel", "gui_XpBar:MeshRenderer",
			"Sprite_PlayerProfile:UITexture", "gui_BuyCoin", "gui_BuyCrystal", "gui_BuyTries", "XP_Bar:TweenScale", "XP_Bar/Label_MonsterXP:UILabel",
			"XP_Bar/Label_MonsterXP_NextLevel:UILabel", "gui_EnergyRegenCountDown:TweenScale", "gui_EnergyRegenCountDown/Label_Time:UILabel");
		foreach (string label in new[] { "Label_Coin", "Label_Gold", "Label_Tries" })
			Play.Content(bar.gameObject, label + ":UILabel").GetComponent<UILabel>().text = "0";
		GameObject scene = new GameObject("Scene");
		scene.AddComponent<MRSceneObj>();
		Play.Content(scene, "GO_PFX_MonsterSelect", "CharacterXP_Bar:TweenScale", "CharacterXP_Bar/CharacterXP", "CharacterXP_Bar/CharacterXP_Start",
			"CharacterXP_Bar/CharacterXP_End");
		for (int i = 0; i < 10; i++)
			foreach (string effect in new[] { "EnergyOn_0" + i + "/EnergySpawnOn", "EnergyOn_0" + i + "/EnergyLoopOn", "EnergyOn_0" + i + "/EnergyUse",
				"EnergyOff_0" + i + "/EnergySpawnOff", "EnergyOff_0" + i + "/EnergyLoopOff", "EnergyOff_0" + i + "/EnergyGain" })
				Play.Content(scene, "EnergyBar_PFX/" + effect);
		ui.bgCamera = Play.Content(scene, "backgroundCamera:MRMonsterSelection");
		ui.bgCamera.GetComponent<MRMonsterSelection>().enabled = false;
		bar.MRStart();
	}

	// MRUIPowerUpList started as its prefab holds it: the tile template with the widgets that
	// PowerUpItemInit looks up by name, the tiles' row, the description and the close button; beside it the
	// currency bar and MRUILevelUpSkill, the dialog that its buy and upgrade buttons open.
	MRUIPowerUpList PowerUpList()
	{
		CurrencyBar();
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
		MRUILevelUpSkill dialog = Play.Screen<MRUILevelUpSkill>(ui, MRUIType.UILevelUpSkill);
		Play.Content(dialog.gameObject, "okButton", "CancelButton", "gui_coin", "dialogText:UILabel", "Label_UpgradeCost:UILabel");
		dialog._crystalIcon = Play.Content(dialog.gameObject, "gui_crystal");
		dialog.MRStart();
		return list;
	}

	// D3: a skill tile's buy button (MRUIPowerUpList.OnBuyBtnPress) and upgrade button (OnLevelUpBtnPress) open
	// MRUILevelUpSkill with the price that BuySkill and LevelUpSkill charge; short of coins, its OK charges nothing
	// and changes nothing. With the coins in hand, OK buys and upgrades the skill and the currency bar shows the
	// coins spent.
	[Fact]
	public void BuyingASkillUnlocksItAndAnUpgradeRaisesItsSavedLevel()
	{
		MRUIPowerUpList list = PowerUpList();
		MRUILevelUpSkill dialog = (MRUILevelUpSkill)ui.UIs[(int)MRUIType.UILevelUpSkill];
		MRShopAbilityProfile skill = profile.GetAbilityProfileByID(2);
		SkillBaseInfo next = SkillLevelInfoMgr.Instance.GetSkillLevelInfo(skill.info, skill.level + 1);
		GameObject buy = MRHelper.FindInChildren(list.gameObject, "BuyButton2"), upgrade = MRHelper.FindInChildren(list.gameObject, "UpgradeButton2");

		Play.Tap(buy);
		Assert.Equal(SkillLevelInfoMgr.Instance.GetSkillLevelInfo(skill.info, skill.level).Description, dialog._dialogText.text);
		Play.Tap(dialog._okButton);
		Play.Tap(upgrade);
		Assert.Equal(next.Description, dialog._dialogText.text);
		Play.Tap(dialog._okButton);
		Assert.Equal(AbilityState.locked, profile.GetAbilityProfileByID(2).state);
		Assert.Equal(1, profile.GetAbilityProfileByID(2).level);

		profile.AwardCurrency(MRCurrencyType.Coin, skill.Info.Price + next.Price);
		Play.Tap(buy);
		Assert.Equal(skill.Info.Price.ToString(), dialog._upgradeText.text);
		Play.Tap(dialog._okButton);
		Play.Tap(upgrade);
		Assert.Equal(next.Price.ToString(), dialog._upgradeText.text);
		Play.Tap(dialog._okButton);

		Assert.Equal("0", MRHelper.FindInChildren(ui.UIs[(int)MRUIType.UICommon].gameObject, "Label_Coin").GetComponent<UILabel>().text);
		Assert.Equal("-" + next.Price, MRHelper.FindInChildren(ui.UIs[(int)MRUIType.UICommon].gameObject, "Label_AddCoin").GetComponent<UILabel>().text);
		profile = Restart();
		Assert.Equal(AbilityState.buyed, profile.GetAbilityProfileByID(2).state);
		Assert.Equal(2, profile.GetAbilityProfileByID(2).level);
		Assert.Equal(0, profile.NormalCurrency);
	}

	// D3: a skill paid in crystals (Bomb Throw, from the monster's level 3) shows its crystal price with the
	// crystal icon, and OK charges that.
	[Fact]
	public void ACrystalSkillsBuyDialogShowsTheCrystalsThatBuyingItCharges()
	{
		MRUIPowerUpList list = PowerUpList();
		MRUILevelUpSkill dialog = (MRUILevelUpSkill)ui.UIs[(int)MRUIType.UILevelUpSkill];
		profile.CharacterProfile.CurMonster.Level = 3;
		profile.AwardCurrency(MRCurrencyType.Crystal, 10);

		Play.Tap(MRHelper.FindInChildren(list.gameObject, "BuyButton4"));

		Assert.Equal("10", dialog._upgradeText.text);
		Assert.True(dialog._crystalIcon.activeSelf);
		Assert.False(dialog._coinIcon.activeSelf);
		Play.Tap(dialog._okButton);
		Assert.Equal(AbilityState.buyed, profile.GetAbilityProfileByID(4).state);
		Assert.Equal(0, profile.SpecialCurrency);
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

	// UIManager.hidePopUI / openPopUI: a popup hidden with a delay goes when its delay ends, also when another
	// popup opens in the meantime.
	[Fact]
	public void APopupHiddenWithADelayGoesAlsoWhenAnotherOpensMeanwhile()
	{
		MRCrystalShop crystals = Play.Screen<MRCrystalShop>(ui, MRUIType.UICrystalShop);
		MRCoinShop coins = Play.Screen<MRCoinShop>(ui, MRUIType.UICoinShop);
		ui.openPopUI(MRUIType.UICrystalShop);
		ui.hidePopUI(MRUIType.UICrystalShop, 0.5f);
		ui.openPopUI(MRUIType.UICoinShop);
		Seconds(1);
		Assert.False(crystals.gameObject.activeSelf);
		Assert.True(coins.gameObject.activeSelf);
	}

	// A popup closed twice with a delay and opened again before the delay ends stays open.
	[Fact]
	public void APopupReopenedBeforeItsDelayedHidesEndStaysOpen()
	{
		MRCrystalShop crystals = Play.Screen<MRCrystalShop>(ui, MRUIType.UICrystalShop);
		ui.openPopUI(MRUIType.UICrystalShop);
		ui.hidePopUI(MRUIType.UICrystalShop, 0.5f);
		ui.hidePopUI(MRUIType.UICrystalShop, 0.5f);
		ui.openPopUI(MRUIType.UICrystalShop);
		Seconds(1);
		Assert.True(crystals.gameObject.activeSelf);
	}
}
