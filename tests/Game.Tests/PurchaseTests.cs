using System;
using System.Reflection;
using CALVINEX;
using UnityEngine;
using Xunit;

// The crystal shop (F1) through PurchaserManager, MRUC and the UC SDK stand-in; the currency rules
// of MRUserProfile with their shortfall shops (F5); sign-in through Game Center and KTPlay (B3, G3).
// Each test boots the game and puts the two shop screens that the game looks up through UIManager in
// their slots, bare: their rows and buttons are the title scene's and are not built.
public class PurchaseTests
{
	static MRUserProfile P { get { return Singleton<MRData>.Instance.UserProfile; } }

	UIManager ui;

	public PurchaseTests()
	{
		Play.Boot();
		ui = Play.Menu();
		Play.Screen<MRCrystalShop>(ui, MRUIType.UICrystalShop);
		Play.Screen<MRUIBuyCoin>(ui, MRUIType.UIBuyCoin);
	}



	// MRCrystalShop.OnBuyClick for the first pack (30 crystals): the table's row goes to MRUITransaction and
	// PurchaserManager gets the registered shop's own callbacks.
	string BuyFirstPack()
	{
		MRUIBase shop = ui.getUIByType(MRUIType.UICrystalShop);
		Func<string, Action> own = name => (Action)Delegate.CreateDelegate(typeof(Action), shop, name);
		CurrencyInfo info = CurrencyInfoMgr.GetInstance().GetGoodsBytype(CommoidtyTypeEnum.Crystal).GetInfoByRank(0);
		MRUITransaction.gProductInfo = info;
		return Play.Log(() => Singleton<PurchaserManager>.Instance.Purchase(own("OnCrystalPurchasedRequest"), own("OnCrystalPurchasedSuccess"), own("OnCrystalPurchasedFailed"), info));
	}

	[Fact]
	public void UnpaidPurchaseGrantsNothingAndRunsTheFailurePath()
	{
		string log = BuyFirstPack();

		Assert.Equal(0, P.SpecialCurrency);
		Assert.Contains("(buy_crystals_failed)", log);
		Assert.DoesNotContain("(buy_crystals_success)", log);
	}

	[Fact]
	public void PaidPurchaseGrantsTheCrystalsAndSavesThem()
	{
		SDKUnityCore.PaidForTests = true;
		try { BuyFirstPack(); }
		finally { SDKUnityCore.PaidForTests = false; }

		Assert.Equal(30, P.SpecialCurrency);
		Assert.Equal(30, MRHelper.PlayerPrefsGetInt("userSpecialCurrency"));
	}

	[Fact]
	public void ConsumeCurrencyWithEnoughSpendsAndSaves()
	{
		P.AwardCurrency(MRCurrencyType.Crystal, 10);

		Assert.True(P.ConsumeCurrency(MRCurrencyType.Crystal, 4));
		Assert.Equal(6, P.SpecialCurrency);
		Assert.Equal(6, MRHelper.PlayerPrefsGetInt("userSpecialCurrency"));
	}

	[Fact]
	public void ConsumeCurrencyShortOfCrystalsSpendsNothingAndOpensTheCrystalShop()
	{
		P.AwardCurrency(MRCurrencyType.Crystal, 3);

		Assert.False(P.ConsumeCurrency(MRCurrencyType.Crystal, 4));
		Assert.Equal(3, P.SpecialCurrency);
		Assert.IsType<MRCrystalShop>(ui.CurrentActiveUI);
	}

	[Fact]
	public void CheckHasEnoughCurrencyWithEnoughCoinsSpendsNothing()
	{
		P.AwardCurrency(MRCurrencyType.Coin, 100);

		Assert.True(P.CheckHasEnoughCurrency(true, 100));
		Assert.Equal(100, P.NormalCurrency);
		Assert.Null(ui.CurrentActiveUI);
	}

	[Fact]
	public void CheckHasEnoughCurrencyShortOfCoinsOpensBuyCoinForTheMissingCoins()
	{
		P.AwardCurrency(MRCurrencyType.Coin, 50);

		Assert.False(P.CheckHasEnoughCurrency(true, 120));
		MRUIBuyCoin buyCoin = Assert.IsType<MRUIBuyCoin>(ui.CurrentActiveUI);
		Assert.Equal(70, buyCoin._coincost);
		Assert.Equal(50, P.NormalCurrency);
	}

	// B3: MRKTPlay.HandlerGetAuthorizeInfo signs the game's account in to KTPlay 0.3 s later; refused, it logs
	// the error and no KTPlay user.
	[Fact]
	public void KTPlaySignInIsRefused()
	{
		Singleton<MRKTPlay>.Instance.Init();
		PlayerHost.RunFrame();
		GetAuthorizeUserInfoArg arg = new GetAuthorizeUserInfoArg { userid = "udid_UC1", nickname = "Tester" };
		string log = Play.Log(() =>
		{
			Singleton<MREventSystem>.Instance.FireGetAuthorizeUserInfoEvent(this, arg);
			PlayerHost.RunFrame(0.5f);
		});

		Assert.Contains("LoginWithGameUser----udid_UC1--Tester", log);
		Assert.Contains("LoginWithGameUser, error.code", log);
		Assert.DoesNotContain("LoginWithGameUser, user.userId", log);
	}
}
