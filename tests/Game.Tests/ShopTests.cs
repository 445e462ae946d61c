using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using CALVINEX;
using UnityEngine;
using Xunit;

// Sale offers (F2), the energy refill (F3), ads (F4) and the title's update check (B1). The offer screen
// builds its tiles from prefabs that are not in the repository: the tests make the calls a tile's buy
// press makes on the screen, with an item that has no tile. The tires shop finds its widgets in the
// scene: its tests make the profile calls its buy handler makes.
public class ShopTests
{
	static MRUserProfile P { get { return Singleton<MRData>.Instance.UserProfile; } }

	UIManager ui;
	MRUISaleOffer offer;

	// The menu's manager with the offer screen and the two currency shops that a shortfall opens in their
	// slots, bare (their widgets are the scene's).
	public ShopTests()
	{
		Play.Boot();
		ui = Play.Menu();
		Play.Screen<MRCrystalShop>(ui, MRUIType.UICrystalShop);
		Play.Screen<MRCoinShop>(ui, MRUIType.UICoinShop);
		offer = Play.Screen<MRUISaleOffer>(ui, MRUIType.UISaleOffer);
	}

	// A tile's item without the tile (its constructor looks up the prefab's widgets): only the offer it sells.
	static MRUISaleOffer.MRUILimitItem Limited(int index)
	{
		MRUISaleOffer.MRUILimitItem item = (MRUISaleOffer.MRUILimitItem)RuntimeHelpers.GetUninitializedObject(typeof(MRUISaleOffer.MRUILimitItem));
		item.Info = LimitSaleInfoMgr.GetInstance().Infos[index];
		return item;
	}

	static MRUISaleOffer.MRUINormalItem Normal(int index)
	{
		object item = RuntimeHelpers.GetUninitializedObject(typeof(MRUISaleOffer.MRUINormalItem));
		item.GetType().GetField("m_info", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(item, NormalSaleMgr.GetInstance().Infos[index]);
		return (MRUISaleOffer.MRUINormalItem)item;
	}

	// MRUISaleOffer.Buy with enough of the offer's currency, in its order: the screen's own GetReward per
	// item, the price, the offer kept as bought (its last call, item.DisableBuy, greys the tile's button).
	void BuyNormal(int index)
	{
		NormalSaleInfo info = NormalSaleMgr.GetInstance().Infos[index];
		Assert.True(P.GetCurrency()[info.CostType] >= info.Now);
		foreach (SaleIcon icon in info.Icons)
			typeof(MRUISaleOffer).GetMethod("GetReward", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(offer, new object[] { icon });
		P.ConsumeCurrency(info.CostType, info.Now);
		P.saveOfferGot(info.ID);
	}


	// The request lines the game sends to the game server while frames run, until one names the route. They
	// reach a listener on Play.ServerPort (the http_proxy port), which answers nothing.
	static List<string> Sent(Action action, string route)
	{
		TcpListener proxy = new TcpListener(IPAddress.Loopback, Play.ServerPort);
		List<TcpClient> clients = new List<TcpClient>();
		List<string> lines = new List<string>();
		proxy.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
		proxy.Start();
		try
		{
			action();
			for (Stopwatch w = Stopwatch.StartNew(); !lines.Exists(l => l.Contains(route)) && w.Elapsed.TotalSeconds < 5; Play.Frames(1))
				while (proxy.Pending())
				{
					clients.Add(proxy.AcceptTcpClient());
					lines.Add(new StreamReader(clients[clients.Count - 1].GetStream()).ReadLine());
				}
		}
		finally
		{
			proxy.Stop();
			clients.ForEach(c => c.Dispose());
		}
		return lines;
	}

	// F2: the first limited offer (6 RMB: 30 crystals and monster 1003): its tile's buy press calls
	// MRUISaleOffer.HandlerClick, which pays through PurchaserManager and MRUC with the screen's callbacks.
	[Fact]
	public void AnUnpaidLimitedOfferGrantsNothingAndRunsTheFailurePath()
	{
		string log = Play.Log(() => offer.HandlerClick(Limited(0)));

		Assert.Contains("(buy_crystals_failed)", log);
		Assert.Equal(0, P.SpecialCurrency);
		Assert.False(P.CharacterProfile.MonsterUnlock[1003 - Global.MONSTER_INDEX_START]);
		Assert.Empty(P.OfferGot);
	}

	// F2: paid (the test's own switch) with a server id: granted, kept as bought, and order/post goes out.
	// (The success callback ends with the tile's DisableBuy, which has no tile here.)
	[Fact]
	public void APaidLimitedOfferGrantsItsItemsStaysBoughtAndPostsTheOrder()
	{
		P.SaveAuthorizeInfo(4242);
		List<string> sent = Sent(() =>
		{
			SDKUnityCore.PaidForTests = true;
			try { offer.HandlerClick(Limited(0)); }
			finally { SDKUnityCore.PaidForTests = false; }
		}, "order/post");

		Assert.Contains("POST http://game-server.example/order/post HTTP/1.1", sent);
		Assert.Equal(30, P.SpecialCurrency);
		Assert.True(P.CharacterProfile.MonsterUnlock[1003 - Global.MONSTER_INDEX_START]);
		Assert.Equal(new List<int> { 1 }, MRGameUtility.FromJson<int>(MRHelper.PlayerPrefsGetString("offergot")));
	}

	// F2: normal offer 102: 500 coins for 3 Magneto perks and 5 crystals, all kept after a restart.
	[Fact]
	public void ANormalOfferBoughtWithCoinsGrantsItsItemsAndSpendsItsPrice()
	{
		P.AwardCurrency(MRCurrencyType.Coin, 600);
		BuyNormal(1);

		Play.Boot(firstRun: false);
		Assert.Equal(new[] { 100, 5, 3 }, new[] { P.NormalCurrency, P.SpecialCurrency, P.EquippedItemProfile.GetEquippedItem("Magneto").Count });
		Assert.Equal(new List<int> { 102 }, P.OfferGot);
	}

	// F2: short of the offer's currency (MRUISaleOffer.HandlerClick -> Buy) nothing is granted and that
	// currency's shop replaces the offers.
	[Fact]
	public void ANormalOfferShortOfItsCurrencyGrantsNothingAndOpensThatCurrencysShop()
	{
		P.AwardCurrency(MRCurrencyType.Coin, 499);
		offer.HandlerClick(Normal(1));
		Assert.IsType<MRCoinShop>(ui.CurrentActiveUI);
		Assert.Equal(new[] { 499, 0, 0 }, new[] { P.NormalCurrency, P.SpecialCurrency, P.EquippedItemProfile.GetEquippedItem("Magneto").Count });

		P.UnLockMonster(1002 - Global.MONSTER_INDEX_START);
		offer.HandlerClick(Normal(0));
		Assert.IsType<MRCrystalShop>(ui.CurrentActiveUI);
		Assert.Empty(P.OfferGot);
	}

	// F2: offer 101 sells the Leaf Hat (1101) of monster 1002, which must be owned, for 10 crystals: it is on
	// offer while the hat is not owned (MRUISaleOffer.CheckGot, as its tile asks) and the hat bought is kept.
	[Fact]
	public void AGearOfferIsOnOfferUntilTheGearIsOwnedAndTheGearIsKept()
	{
		SaleIcon hat = NormalSaleMgr.GetInstance().Infos[0].Icons[0];
		P.UnLockMonster(1002 - Global.MONSTER_INDEX_START);
		P.AwardCurrency(MRCurrencyType.Crystal, 10);
		Assert.False(offer.CheckGot(hat));
		BuyNormal(0);
		Assert.True(offer.CheckGot(hat));

		Play.Boot(firstRun: false);
		Assert.Equal(ItemState.BUY, P.GetMonsterItemShopProfile(1002, 1101).ItemState);
		Assert.Equal(0, P.SpecialCurrency);
	}

	// F2: a limited offer comes up not available once one of its items (monster 1003) is owned.
	[Fact]
	public void ALimitedOfferWhoseMonsterIsOwnedIsNotOnOffer()
	{
		List<SaleIcon> items = LimitSaleInfoMgr.GetInstance().Infos[0].Icons;
		Assert.False(items.Exists(offer.CheckGot));
		P.UnLockMonster(1003 - Global.MONSTER_INDEX_START);
		Assert.True(items.Exists(offer.CheckGot));
	}

	// F3: MRUITiresShop.OnBuyFatigueBtnClick: one point for the table's price (currency goods type 3: 5
	// crystals), or the whole need for need × price; then the character profile is saved.
	[Fact]
	public void RefillingEnergyCostsTheTablesCrystalsPerPointAndIsKept()
	{
		int price = CurrencyInfoMgr.GetInstance().GetGoodsBytype(3).GetInfoByRank(0).FatigueCrystals;
		P.AwardCurrency(MRCurrencyType.Crystal, 100);
		for (int i = 0; i < 3; i++)
			P.ConsumeFatigue();

		Assert.True(P.RecoverFatigueByGold(price));
		Assert.Equal(new[] { 95, 2 }, new[] { P.SpecialCurrency, P.GetNeedFatigue() });
		Assert.True(P.RecoverAllFatigueByGold(P.GetNeedFatigue() * price));
		P.saveCharacterProfilesToStorage();

		Play.Boot(firstRun: false);
		Assert.Equal(new[] { 85, 0 }, new[] { P.SpecialCurrency, P.GetNeedFatigue() });
	}

	// F3: with a full bar nothing is charged; short of crystals nothing is refilled or charged and the
	// crystal shop opens.
	[Fact]
	public void ARefillAtAFullBarOrShortOfCrystalsChargesNothing()
	{
		P.AwardCurrency(MRCurrencyType.Crystal, 5);
		Assert.False(P.RecoverFatigueByGold(5));
		Assert.Equal(new[] { 5, 0 }, new[] { P.SpecialCurrency, P.GetNeedFatigue() });
		Assert.Null(ui.CurrentActiveUI);

		P.ConsumeFatigue();
		P.ConsumeCurrency(MRCurrencyType.Crystal, 1);
		Assert.False(P.RecoverFatigueByGold(5));
		Assert.Equal(new[] { 4, 1 }, new[] { P.SpecialCurrency, P.GetNeedFatigue() });
		Assert.IsType<MRCrystalShop>(ui.CurrentActiveUI);
	}

	// F4: no ad service is built: MRAdFyber shows no video, so its callers show their "no video" tip and wait
	// for no reward. The reward a finished video would pay (MRUILevelUP.OnAdFinish) is the table's.
	[Fact]
	public void NoVideoIsShownAndOnlyAFinishedVideoWouldPayTheTablesCrystals()
	{
		Singleton<MRAdFyber>.Instance.MRStart();
		Assert.False(Singleton<MRAdFyber>.Instance.ShowVideo());
		Assert.Equal(5, MRAdFyber.adRewardCrystal);

		MRUILevelUP levelUp = Play.Content(ui.gameObject, "LevelUp").AddComponent<MRUILevelUP>();
		levelUp.SetUIManager(ui);
		levelUp.OnAdFinish(MRAdFormat.VIDEO, false, MRAdFyber.adRewardCrystal);
		Assert.Equal(0, P.SpecialCurrency);
		levelUp.OnAdFinish(MRAdFormat.VIDEO, true, MRAdFyber.adRewardCrystal);
		Assert.Equal(5, P.SpecialCurrency);
	}

	// B1: MRUILogo.MREnter → CheckUpdate: no update server is named, so the check answers "no update" on the
	// next frame and the title goes on without marking base resources: the run's first notice comes up and
	// login (CheckShowLogin) waits for it to close.
	[Fact]
	public void TheUpdateCheckAnswersNoUpdateAndTheTitleGoesOn()
	{
		MRUILogo logo = Play.Content(ui.gameObject, "Logo").AddComponent<MRUILogo>();
		logo.enabled = false;
		logo.SetUIManager(ui);
		MRUINotification notice = Play.Screen<MRUINotification>(ui, MRUIType.UINotification);
		try
		{
			logo.MREnter();
			Play.Frames(1);
		}
		finally { Global.IsFirstNotification = true; }

		Assert.False(Singleton<GameManager>.Instance.IsDownLoadBaseResources);
		Assert.Equal("CheckShowLogin", notice.CloseNotificationEvent.Method.Name);
	}

	// MRUITiresShop: a buy runs its opener's ok callback and a close its cancel callback, once; neither is kept
	// for the shop's next opening by another screen.
	[Fact]
	public void TheTiresShopKeepsNoCallbackForItsNextOpening()
	{
		Play.Screen<MRUITipPanel>(ui, MRUIType.UITip);
		MRUITiresShop shop = Play.Screen<MRUITiresShop>(ui, MRUIType.UITiresShop);
		GameObject go = shop.gameObject;
		shop.Shop1Tab = Play.Content(go, "Shop1Tab");
		shop.Shop2Tab = Play.Content(go, "Shop2Tab");
		shop.ChangeRacerBtn = Play.Content(go, "ChangeRacerBtn");
		shop.ClosePanelBtn = Play.Content(go, "ClosePanelBtn");
		shop.CloseBtn = Play.Content(go, "CloseBtn");
		GameObject tile = Play.Content(go, "Button_fatigue/Label_amount:UILabel", "Button_fatigue/count:UILabel", "Button_fatigue/button_buy").transform.parent.gameObject;
		shop.MRStart();
		P.AwardCurrency(MRCurrencyType.Crystal, 100);
		int oks = 0, cancels = 0;

		// Opened with both callbacks and bought from; later opened without and closed.
		P.ConsumeFatigue();
		shop.SuccessAction(() => oks++, () => cancels++);
		ui.openPopUI(MRUIType.UITiresShop);
		UIEventListener.Get(tile).onClick(tile);
		ui.openPopUI(MRUIType.UITiresShop);
		UIEventListener.Get(shop.CloseBtn).onClick(shop.CloseBtn);
		Assert.Equal(new[] { 1, 0 }, new[] { oks, cancels });

		// Opened with both callbacks and closed; later opened without and bought from.
		shop.SuccessAction(() => oks++, () => cancels++);
		ui.openPopUI(MRUIType.UITiresShop);
		UIEventListener.Get(shop.CloseBtn).onClick(shop.CloseBtn);
		P.ConsumeFatigue();
		ui.openPopUI(MRUIType.UITiresShop);
		UIEventListener.Get(tile).onClick(tile);
		Assert.Equal(new[] { 1, 1 }, new[] { oks, cancels });
	}
}
