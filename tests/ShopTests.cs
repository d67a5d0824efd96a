/*
 * Checks the shop popup, characters, power-up items, upgrades and coin packs by pressing named
 * buttons and reading the live popup components and GameDatas. Coin prices come from the game,
 * while the Android store is set up through its test hooks: whether payments succeed, which
 * products are already owned and which prices connecting reports. A purchase takes coins, opens
 * the coin shop when coins are short, or at the stock cap does neither. OpenShop loads the scene
 * first, while OpenShopOver opens the shop in a scene that is already loaded.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
	static AndroidInAppPurchaseManager Store { get { return AndroidInAppPurchaseManager.Instance; } }
	/// <summary>
	/// Same order as Stock(), so item presses line up with stock counts.
	/// </summary>
	static readonly string[] Kinds = { "super", "invisible", "double", "magnet" };

	/// <summary>
	/// Returns the live component, or null once its popup has closed.
	/// </summary>
	static T Live<T>() where T : Component { return GameScene.Live<T>(); }

	ShopMenuPopup OpenShop(string tab = null)
	{
		Load();
		Press("shop");
		if (tab != null) Press(tab);
		return Live<ShopMenuPopup>();
	}

	/// <summary>
	/// Stock counts in the order super, invisible, double credit, magnet.
	/// </summary>
	static int[] Stock() { return new[] { GameDatas.shopSuperModeNum, GameDatas.shopInvisibleModeNum, GameDatas.shopDoubleCreditModeNum, GameDatas.shopMagnetModeNum }; }

	[Fact]
	public void J13_ShopPopup_OpensSwitchesBetweenItsTabsAndCloses()
	{
		var shop = OpenShop();
		// Canvas groups in tab order; only the shown one has alpha 1 and takes input.
		var panels = new[] { shop.characterPanel, shop.itemsPanel, shop.upgradePanel, shop.crystalsPanel };
		Assert.Contains("ShopPopup", ShownScreen());
		Assert.Equal(new[] { 1f, 0f, 0f, 0f }, panels.Select(p => p.alpha));
		string[] tabs = { "tab-characters", "tab-items", "tab-upgrades", "tab-coins" };
		// Visits items, upgrades and coins, then returns to characters, waiting 0.6 after each
		// switch for the fade.
		foreach (int shown in new[] { 1, 2, 3, 0 })
		{
			Press(tabs[shown]);
			Wait(0.6f);
			Assert.Equal(panels.Select(p => p == panels[shown] ? 1f : 0f), panels.Select(p => p.alpha));
			Assert.Equal(panels.Select(p => p == panels[shown]), panels.Select(p => p.interactable && p.blocksRaycasts));
			// Character models are visible only on the characters tab.
			Assert.Equal(shown == 0, shop.characterModels.activeSelf);
		}
		Press("close");
		Wait(1);
		Assert.Null(Live<ShopMenuPopup>());
		Assert.DoesNotContain("ShopPopup", ShownScreen());
	}

	[Fact]
	public void J14_Characters_BrowseTheFive_SelectAnOwnedOne_BuyOneWithCoins_ForItsLives()
	{
		OpenShop();
		var chars = Live<CharacterScrollController>();
		string[] names = { "Tasha", "Santa", "Jack", "John", "New Hero" };
		for (int i = 0; i < 5; i++)
		{
			Press("character-" + i);
			Assert.Equal(names[i], chars.nameText.text);
			Assert.NotEqual("", chars.infoText.text);
			Assert.Equal(new[] { i }, Enumerable.Range(0, 5).Where(c => chars.characterObjs[c].activeSelf));
			// Only the fifth character, New Hero, has no buy button.
			Assert.Equal(i != 4, chars.buyButton.activeSelf);
		}
		Press("character-1");
		Press("character-buy");
		Assert.Equal(1, GameDatas.activePlayerID);
		Assert.True(chars.selectedStatusObj.activeSelf);
		Press("character-0");
		Assert.Equal("Starts each run with 4 lives.", chars.infoText.text);
		Assert.Equal("20000", chars.priceInfoText.text);
		Assert.True(chars.priceInfoObj.activeSelf);
		// Exactly the price is enough: 20000 coins buy character 0, leaving 0 and making it owned
		// and active.
		GameDatas.totalCoinNum = 20000;
		Press("character-buy");
		Assert.Equal(0, GameDatas.totalCoinNum);
		Assert.Equal((1, 0), (GameDatas.player0PurchasedStatus, GameDatas.activePlayerID));
		Assert.True(chars.selectedStatusObj.activeSelf && chars.player0PurchasedStatusObj.activeSelf && chars.player0SelectStatusObj.activeSelf);
		Press("close");
		Wait(1);
		Press("start");
		Wait(4.5f);
		Assert.Equal("Character0(Clone)", Player.playerShell.GetChild(0).name);
		// The run uses the bought character and its four lives.
		Assert.Equal(4, Lives);
	}

	[Fact]
	public void ACharacterIsBoughtOnlyWithEnoughCoins_ElseTheCoinShopOpensAndTheCoinsStay()
	{
		OpenShop();
		// One coin below 30000 for character 3: the coin shop opens, no coins go, and the active
		// character stays 2.
		GameDatas.totalCoinNum = 29999;
		Press("character-3");
		Press("character-buy");
		Assert.NotNull(Live<CreditShopPopup>());
		Assert.Equal(29999, GameDatas.totalCoinNum);
		Assert.Equal((0, 2), (GameDatas.player3PurchasedStatus, GameDatas.activePlayerID));
	}

	[Fact]
	public void J15_Items_BuyPowerUpStockWithCoins_TooFewCoinsOpenTheCoinShop()
	{
		OpenShop("tab-items");
		var items = Live<ItemsPanelController>();
		// Item prices add up to 3000, so buying one of each with 3000 coins leaves 0.
		Assert.Equal(new[] { "1000", "800", "600", "600" }, new[] { items.superModePriceText, items.invisibleModePriceText, items.doubleCreditModePriceText, items.magnetModePriceText }.Select(t => t.text));
		GameDatas.totalCoinNum = 3000;
		foreach (var kind in Kinds) Press("item-" + kind);
		Assert.Equal(0, GameDatas.totalCoinNum);
		Assert.Equal(new[] { 1, 1, 1, 1 }, Stock());
		Assert.Equal("1", items.magnetModeNumText.text);
		Assert.Null(Live<CreditShopPopup>());
		// With no coins left, another double-credit item opens the coin shop and its stock stays
		// 1.
		Press("item-double");
		Assert.NotNull(Live<CreditShopPopup>());
		Assert.Equal(1, GameDatas.shopDoubleCreditModeNum);
	}

	[Fact]
	public void ItemStockStopsAt99_WithoutTakingCoinsOrOpeningTheCoinShop()
	{
		GameDatas.shopSuperModeNum = GameDatas.shopInvisibleModeNum = GameDatas.shopDoubleCreditModeNum = GameDatas.shopMagnetModeNum = 98;
		OpenShop("tab-items");
		GameDatas.totalCoinNum = 10000;
		// The first press buys the last unit up to 99; the second neither charges nor opens the
		// coin shop, leaving 10000 - 3000 = 7000.
		foreach (var kind in Kinds) { Press("item-" + kind); Press("item-" + kind); }
		Assert.Equal(new[] { 99, 99, 99, 99 }, Stock());
		Assert.Equal(10000 - 1000 - 800 - 600 - 600, GameDatas.totalCoinNum);
		Assert.Null(Live<CreditShopPopup>());
	}

	[Fact]
	public void J16_Upgrades_RaiseLevelsForCoins_FillTheBars_AndThreeLevelsEarnTheAchievement()
	{
		OpenShop("tab-upgrades");
		var up = Live<UpgradeController>();
		// The super bar sits at x = -100 at level 0 and at -75 at level 1.
		Assert.Equal(-100f, up.superModeProgress.rectTransform.anchoredPosition.x);
		// Pays for super 1 (1000), magnet 1 (500, half price) and super 2 (3000), leaving exactly
		// 0.
		GameDatas.totalCoinNum = 1000 + 500 + 3000;
		Press("upgrade-super");
		Press("upgrade-magnet");
		Assert.Equal((1, 1), (GameDatas.shopSuperModeLevel, GameDatas.shopMagnetModeLevel));
		Assert.Equal(("1", -75f), (up.superModeLevelText.text, up.superModeProgress.rectTransform.anchoredPosition.x));
		Assert.Equal(("1", -75f), (up.magnetLevelText.text, up.magnentProgress.rectTransform.anchoredPosition.x));
		Assert.Equal(0, GameDatas.achievement6);
		// The third level in all, two super and one magnet, unlocks achievement6 and shows its
		// banner.
		Press("upgrade-super");
		Assert.Equal((2, 0), (GameDatas.shopSuperModeLevel, GameDatas.totalCoinNum));
		Assert.Equal(1, GameDatas.achievement6);
		Assert.Contains(GameDatas.achievement6Str, GooglePlayManager.Instance.UnlockedAchievements);
		Assert.Equal("Beginner Skill achieved", Scene.Manager.infoText.text);
		// With no coins, the invisible upgrade opens the coin shop and stays at level 0.
		Press("upgrade-invisible");
		Assert.NotNull(Live<CreditShopPopup>());
		Assert.Equal(0, GameDatas.shopInvisibleModeLevel);
	}

	[Fact]
	public void UpgradePrices_HalfForMagnetAndDoubleCredit_AndLevel4IsTheTop()
	{
		OpenShop("tab-upgrades");
		var up = Live<UpgradeController>();
		// Four levels cost 20000 for super or invisible and 10000 for double credit or magnet,
		// 60000 in all.
		int[] full = { 1000, 3000, 6000, 10000 }, half = { 500, 1500, 3000, 5000 };
		var kinds = new (string name, Text price, GameObject button, int[] prices)[] { ("super", up.superModeLevelNumText, up.superModeButton, full),
			("invisible", up.invisibleLevelNumText, up.invisibleModeButton, full), ("double", up.doubleCreditLevelNumText, up.doubleCreditButton, half),
			("magnet", up.magnetLevelNumText, up.magnetButton, half) };
		GameDatas.totalCoinNum = 100000;
		foreach (var kind in kinds)
		{
			foreach (int price in kind.prices)
			{
				int coins = GameDatas.totalCoinNum;
				// The price text shows the next level's cost, and each press takes exactly that.
				Assert.Equal(price.ToString(), kind.price.text);
				Assert.True(kind.button.activeSelf);
				Press("upgrade-" + kind.name);
				Assert.Equal(coins - price, GameDatas.totalCoinNum);
			}
			// At level 4 the button is hidden.
			Assert.False(kind.button.activeSelf);
		}
		Assert.Equal(new[] { 4, 4, 4, 4 }, new[] { GameDatas.shopSuperModeLevel, GameDatas.shopInvisibleModeLevel, GameDatas.shopDoubleCreditModeLevel, GameDatas.shopMagnetModeLevel });
	}

	[Fact]
	public void J17_CoinPacks_AskTheStoreWithTheShopLocked_PaidPacksFlyIn_StorePricesShow_AndAnswersWithNoShopOpenShowAPopup()
	{
		Load();
		Store.TestPaymentsSucceed = true;
		Store.TestOwnProduct(AndroidIAP.sackCoinsID);
		Store.TestConnect((AndroidIAP.stackCoinsID, "USD", 0.99f), (AndroidIAP.sackCoinsID, "USD", 4.99f), (AndroidIAP.boxCoinsID, "USD", 8.99f));
		// Connecting credits the already owned sack, 30000 coins, and shows the deferred-success
		// popup.
		Assert.Equal(30000, GameDatas.totalCoinNum);
		Assert.NotNull(GameObject.Find("PurchaseDeferredSuccessPopup(Clone)"));
		Press("close");
		Wait(1);
		var shop = OpenShopOver("tab-coins");
		bool lockedWhileAsking = false;
		// Delegates run in subscription order, so removing and re-adding the game's handler puts
		// the probe first, seeing the shop's state as the result arrives.
		Store.OnPurchased -= GameManager.OnAndroidProductPurchased;
		Store.OnPurchased += r => lockedWhileAsking = !shop.shopPopup.interactable && shop.alphaBackGround.alpha == 1;
		Store.OnPurchased += GameManager.OnAndroidProductPurchased;
		Press("shop-box");
		Assert.True(lockedWhileAsking);
		// The box adds 60000; afterwards the shop is usable again and its background is clear.
		Assert.Equal(90000, GameDatas.totalCoinNum);
		Assert.True(shop.shopPopup.interactable && shop.alphaBackGround.alpha == 0);
		Assert.True(shop.boxCrystalsImage.gameObject.activeSelf);
		// After 1.2 the fly-in image is hidden and back at unit scale.
		Wait(1.2f);
		Assert.False(shop.boxCrystalsImage.gameObject.activeSelf);
		Assert.Equal(Vector3.one, shop.boxCrystalsImage.localScale);
		Assert.Equal("90000", shop.totalCrystalNumText.text);
		Press("close");
		Wait(1);
		Press("coins");
		var prices = Live<CreditShopPriceHandler>();
		// Each pack price is the store's currency code, a space and the reported price.
		Assert.Equal(new[] { "USD 0.99", "USD 4.99", "USD 8.99" }, new[] { prices.stackPriceText.text, prices.sackPriceText.text, prices.boxPriceText.text });
		Press("close");
		Wait(1);
		// An iOS result with no shop open still credits the stack's 5000; a failed one shows the
		// failed popup.
		GameManager.OnTransactionComplete(new IOSStoreKitResult { State = InAppPurchaseState.Purchased, ProductIdentifier = AndroidIAP.stackCoinsID });
		Assert.Equal(95000, GameDatas.totalCoinNum);
		GameManager.OnTransactionComplete(new IOSStoreKitResult { State = InAppPurchaseState.Failed, ProductIdentifier = AndroidIAP.stackCoinsID });
		Assert.NotNull(GameObject.Find("PurchaseDeferredFailedPopup(Clone)"));
	}

	/// <summary>
	/// Opens the shop without loading again, keeping the scene and store set up so far.
	/// </summary>
	ShopMenuPopup OpenShopOver(string tab)
	{
		Press("shop");
		Press(tab);
		return Live<ShopMenuPopup>();
	}

	[Fact]
	public void TheUnpaidStoreLeavesTheCoins_APaidOneAddsThePack()
	{
		Load();
		Press("coins");
		var popup = Live<CreditShopPopup>();
		// Before the store connects, pressing the packs adds no coins and leaves the popup usable.
		foreach (var pack in new[] { "stack", "sack", "box" }) Press("coins-" + pack);
		Assert.Equal(0, GameDatas.totalCoinNum);
		Assert.True(popup.shopPopup.interactable);
		Store.TestPaymentsSucceed = true;
		Store.TestConnect((AndroidIAP.stackCoinsID, "EUR", 1), (AndroidIAP.sackCoinsID, "EUR", 5), (AndroidIAP.boxCoinsID, "EUR", 9));
		int coins = 0;
		// Running totals after each pack: 5000, 35000, 95000.
		foreach (var (pack, amount) in new[] { ("stack", 5000), ("sack", 30000), ("box", 60000) })
		{
			Press("coins-" + pack);
			Assert.Equal(coins += amount, GameDatas.totalCoinNum);
		}
		Wait(1.2f);
		Assert.Equal(Vector3.one, popup.boxCrystalsImage.localScale);
	}

	[Fact]
	public void J21_CreditMultiplier_MakesEachCoinWorthMoreForTheRun()
	{
		StartRun();
		Coin(new Vector3(0, 0, 3));
		Wait(0.1f);
		Assert.Equal(1, GameManager.CurrentCreditCounter);
		// After the multiplier, the next coin raises the counter from 1 to 3.
		Press("multiplier");
		Coin(new Vector3(0, 0, 3));
		Wait(0.1f);
		Assert.Equal(3, GameManager.CurrentCreditCounter);
		Press("pause");
		Press("quit");
		// A new run starts without the multiplier, so one coin counts 1 again.
		Press("start");
		Wait(4.5f);
		Coin(new Vector3(0, 0, 3));
		Wait(0.1f);
		Assert.Equal(1, GameManager.CurrentCreditCounter);
	}
}
