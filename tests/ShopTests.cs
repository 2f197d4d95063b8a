using System.Collections.Generic;
using System.Linq;
using Doozy.Runtime.UIManager.Components;
using Game.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static TestHost;

// The shop window, buying with game currency, an ad or the store, the special offers and one-off packs, energy
// and the ad buff, reached from the start's main menu by tapping, against the server, store and ad stand-ins.
public class ShopTests
{
    public ShopTests() => TestHost.Begin();

    // ---- The main menu's shop button opens the shop's tabs and sections; a gold pile bought with gems ----

    [Fact]
    public void ShopShowsSectionsAndBuysGoldWithGems()
    {
        var shop = OpenShop(ToMainMenu());
        Assert.Equal(new[] { "beginer_pack", "gold_ad", "gold_pile" }, Cells(shop).Select(c => c.ShopItemId).OrderBy(i => i));
        Assert.Equal(new[] { "Gold", "Special packs" }, Field<ShopTabSelection>(shop, "tabSelection").GetComponentsInChildren<TabSectionItem>()
            .Select(tab => Text(tab, "textTitle")).Where(s => s != ""));
        Assert.Equal("0.99 USD", Text(Cell(shop, "beginer_pack"), "textPrice"));
        int gems = Me.gem, gold = Me.gold;

        Tap(Field<Button>(Cell(shop, "gold_pile"), "button"));
        var confirm = Shown<IAPConfirmPopup>();
        Assert.Contains("Gold pile", Text(confirm, "TextContent"));
        Assert.Equal("50", Text(confirm, "TextPrice"));
        Tap(Field<UIButton>(confirm, "ButtonConfirm"));

        Assert.Contains("1,000", Texts(Shown<RewardCollectedPopup>()));
        Assert.Equal(gems - 50, Me.gem);
        Assert.Equal(gold + 1000, Me.gold);
    }

    // ---- The server refuses a purchase the player cannot pay; nothing is spent or given ----

    [Fact]
    public void PurchaseWithoutEnoughGemsIsRefused()
    {
        var shop = OpenShop(ToMainMenu());
        Me.gem = 10;
        int gold = Me.gold;
        Tap(Field<Button>(Cell(shop, "gold_pile"), "button"));
        Tap(Field<UIButton>(Shown<IAPConfirmPopup>(), "ButtonConfirm"));

        Assert.Contains("Not enough Diamond", ConfirmText());
        Assert.Equal(10, Me.gem);
        Assert.Equal(gold, Me.gold);
        Assert.DoesNotContain(Object.FindObjectsOfType<RewardCollectedPopup>(), p => p.IsVisible);
    }

    // ---- A store purchase stays unpaid; the pack stays on sale ----

    [Fact]
    public void StorePurchaseStaysUnpaid()
    {
        var shop = OpenShop(ToMainMenu());
        int gems = Me.gem;
        Tap(Field<Button>(Cell(shop, "beginer_pack"), "button"));

        Assert.Equal(InAppPurchaseInstance.GetPurchaseFailReason(PurchaseFailureReason.PaymentDeclined), ConfirmText());
        Assert.Equal("Purchase Error", Text(Shown<ConfirmPopup>(), "TextTitle"));
        Assert.Equal(gems, Me.gem);
        Assert.Empty(TestHost.Server.Purchases);
        Assert.Contains(Cells(shop), c => c.ShopItemId == "beginer_pack");
    }

    // ---- A paid store purchase is verified by the server, gives the pack, and the one-off pack leaves the shop ----

    [Fact]
    public void PaidStorePurchaseIsVerifiedAndThePackLeavesTheShop()
    {
        var shop = OpenShop(ToMainMenu());
        int gems = Me.gem;
        StoreStandIn.NextPurchaseSucceeds = true;
        Tap(Field<Button>(Cell(shop, "beginer_pack"), "button"));

        var reward = Shown<RewardCollectedPopup>();
        Assert.Contains("500", Texts(reward));
        Assert.Contains("Ly", Texts(reward)); // hero 103001, as the content tables hold her
        Assert.Equal(gems + 500, Me.gem);
        Assert.Equal(1, TestHost.Server.Purchases[(Me.id, "beginer_pack")]);
        Assert.True(Until(() => Cells(shop).All(c => c.ShopItemId != "beginer_pack")));
        Tap(Field<Button>(reward, "btnClose"));
        Assert.Equal(103001, ((RewardHeroWindowProperties)Shown<RewardHeroWindow>().GetProperties()).IdHeroUnlock);
    }

    // ---- The header bar's gem button opens the shop; an ad pack needs a loaded ad, then the ad is watched and the pack given ----

    [Fact]
    public void AdPackNeedsALoadedAd()
    {
        ToMainMenu();
        Tap(Field<Button>(Field<CurrencyButton>(Shown<HeaderBarComponent>(), "buttonDiamond"), "buttonAdd"));
        var shop = OpenedShop();
        int gold = Me.gold;
        Tap(Field<Button>(Cell(shop, "gold_ad"), "button"));
        Assert.StartsWith("Cannot watch ads for now!", Confirm());
        Assert.Equal(gold, Me.gold);

        GoogleAdService.Instance.OnAdLoaded(AdType.Rewarded);
        Tap(Field<Button>(Cell(shop, "gold_ad"), "button"));
        Assert.Contains("200", Texts(Shown<RewardCollectedPopup>()));
        Assert.Equal(gold + 200, Me.gold);
    }

    // ---- A pack bought in the Mirai web shop is shown as its token's link names it ----

    [Fact]
    public void MiraiWebShopPackIsShownAsItsLinkNamesIt()
    {
        var shop = OpenShop(ToMainMenu(miraiId: "buyer@petopia.io"));
        Mirai.MiraiSDK.NextAppResult = new Dictionary<string, string> { ["tokenUri"] = "https%3A%2F%2Fhub.mirai.test%2Fpacks%2Fgold_pile" };
        int gold = Me.gold;
        Tap(Field<Button>(shop.GetComponentsInChildren<ShopSection>().First(s => s.SectionId == 1), "buttonBonus"));

        Assert.Contains("1,000", Texts(Shown<RewardCollectedPopup>()));
        Assert.Equal(gold, Me.gold);
    }

    // ---- The special offer's daily pack is bought with gems; it is then sold out until the next day ----

    [Fact]
    public void SpecialOfferDailyPackIsBoughtOnceADay()
    {
        Tap(Field<Button>(ToMainMenu(), "buttonSpecialOffer"));
        var offers = Shown<SpeicalOfferWindow>();
        var first = Field<FirstPruchasePanel>(offers, "firstPurchase");
        Assert.True(Field<Button>(first, "btnGotoShop").gameObject.activeInHierarchy);
        Assert.True(Until(() => Texts(first).Contains("3,000")));
        TapTab(offers, "DailyPack");
        var pack = PackItem(offers, "daily_pack_gems");
        Assert.Equal(" 30", Text(pack, "txtCost"));
        int gems = Me.gem, energy = Me.energy;
        Tap(Field<Button>(pack, "btnBuy"));

        Assert.Contains("30", Texts(Shown<RewardCollectedPopup>()));
        Assert.Equal(gems - 30, Me.gem);
        Assert.Equal(energy + 30, Me.energy);
        Assert.True(Until(() => Field<GameObject>(pack, "contentSoldOut").activeSelf));
        Assert.False(Field<Button>(pack, "btnBuy").gameObject.activeInHierarchy);
        Assert.True(Until(() => System.Text.RegularExpressions.Regex.IsMatch(Text(pack, "txtRefreshAt"), @"^(2[0-3]|[01]\d):[0-5]\d:[0-5]\d$")));
    }

    // ---- After a paid store purchase (the weekly gem pack) the first-purchase reward is claimed, once ----

    [Fact]
    public void FirstPurchaseRewardIsClaimedAfterAStorePurchase()
    {
        Tap(Field<Button>(ToMainMenu(), "buttonSpecialOffer"));
        var offers = Shown<SpeicalOfferWindow>();
        var first = Field<FirstPruchasePanel>(offers, "firstPurchase");
        Refused(() => Run(APIGame.PurchaseNonIap(FirstPruchasePanel.firstPurchaseId, default)));
        TapTab(offers, "WeeklyPack");
        StoreStandIn.NextPurchaseSucceeds = true;
        Tap(Field<Button>(PackItem(offers, "weekly_pack_store"), "btnBuy"));
        Assert.True(Until(() => Me.gem == 1200));
        Tap(Field<Button>(Shown<RewardCollectedPopup>(), "btnClose"));

        TapTab(offers, "FirstPurchase");
        Tap(Field<Button>(first, "btnClaim"));
        Assert.True(Until(() => Field<Button>(first, "btnClaimed").gameObject.activeInHierarchy));
        Assert.Equal(1500, Me.gem);
        Refused(() => Run(APIGame.PurchaseNonIap(FirstPruchasePanel.firstPurchaseId, default)));
    }

    // ---- The one-off gold pack is bought from its panel; the panel closes and its main-menu button hides ----

    [Fact]
    public void OneOffGoldPackIsBoughtOnce()
    {
        var menu = ToMainMenu();
        Tap(Field<Button>(menu, "buttonGoldPack"));
        var pack = Shown<GodlPackWindow>();
        Assert.Equal("+5000", Text(pack, "txtReward"));
        Assert.Equal("100", Text(pack, "txtCost").Trim());
        int gems = Me.gem, gold = Me.gold;
        Tap(Field<Button>(pack, "btnBuy"));

        Assert.Contains("5,000", Texts(Shown<RewardCollectedPopup>()));
        Assert.False(pack.IsVisible);
        Assert.Equal(gems - 100, Me.gem);
        Assert.Equal(gold + 5000, Me.gold);
        Assert.False(Field<Button>(menu, "buttonGoldPack").gameObject.activeSelf);
    }

    // ---- The header bar's energy button opens the energy packs; one is bought with gems ----

    [Fact]
    public void EnergyIsBoughtWithGems()
    {
        ToMainMenu();
        Tap(Field<Button>(Field<CurrencyButton>(Shown<HeaderBarComponent>(), "buttonEnergy"), "buttonAdd"));
        var window = Shown<EnergyPurchaseWindow>();
        EnergyPurchaseItem item = null;
        Assert.True(Until(() => (item = window.GetComponentsInChildren<EnergyPurchaseItem>().SingleOrDefault(i => i.ShopItemData != null)) != null));
        EngineLoop.RunFrames(2);
        Assert.Equal("energy_package", item.ShopItemId);
        Assert.Equal("x50", Text(item, "textEnergyAmount"));
        Assert.Equal("20", Text(item, "textItemAmount"));
        int gems = Me.gem, energy = Me.energy;
        Tap(Field<Button>(item, "button"));

        Assert.Contains("50", Texts(Shown<RewardCollectedPopup>()));
        Assert.Equal(gems - 20, Me.gem);
        Assert.Equal(energy + 50, Me.energy);
    }

    // ---- The daily quest "Watch an ad" goes to the ad-buff popup; watching needs a loaded ad, which is then used up ----

    [Fact]
    public void AdBuffIsWatchedOnlyWithALoadedAd()
    {
        Tap(Field<Button>(ToMainMenu(), "buttonMissions"));
        var watch = Shown<QuestRecordItem>(q => Text(q, "textTitle") == "Watch an ad");
        Tap(Field<UltimateButton>(watch, "button").GetComponent<Button>());
        var popup = Shown<AdBuffPopup>();
        AdBuffItem[] items = null;
        Assert.True(Until(() => (items = popup.GetComponentsInChildren<AdBuffItem>().Where(i => Text(i, "textDescription") != "").ToArray()).Length == 4));
        Assert.Equal(new[] { "100% ATK", "100% Movement Speed", "100% Attack Speed", "100% HP" }, items.OrderBy(i => i.Index).Select(i => Text(i, "textDescription")));
        Assert.All(items, i => Assert.Equal("5/5", Text(i, "textDailyLimit")));
        var ads = new List<ShowAdEventData>();
        APIEventManager.Dispatcher.RegisterListener(EventID.EndWatchingAds, o => ads.Add((ShowAdEventData)o));

        var atk = Field<UltimateButton>(items.Single(i => i.Index == 0), "buttonWatchAds").GetComponent<Button>();
        Tap(atk);
        EngineLoop.RunFrames(5);
        Assert.Empty(ads);
        GoogleAdService.Instance.OnAdLoaded(AdType.Rewarded);
        Tap(atk);
        Assert.True(Until(() => ads.Count == 1));
        Assert.True(ads[0].isRewarded);
        Assert.False(GoogleAdService.Instance.CanShowAd(AdType.Rewarded, null));
    }

    // ---- Helpers ----

    private static ShopWindow OpenShop(MainMenuWindow menu)
    {
        Tap(Field<Button>(menu, "buttonShop"));
        return OpenedShop();
    }

    private static ShopWindow OpenedShop()
    {
        var shop = Shown<ShopWindow>();
        Assert.True(Until(() => Cells(shop).Any()));
        EngineLoop.RunFrames(5);
        return shop;
    }

    private static AShopItem Cell(Component window, string id) => Cells(window).Single(c => c.ShopItemId == id);

    private static IEnumerable<AShopItem> Cells(Component window)
        => window.GetComponentsInChildren<AShopItem>().Where(c => c.ShopItemData != null);

    private static void TapTab(SpeicalOfferWindow offers, string tab) => Tap(offers.transform.Find("Tabs/" + tab + "/button").GetComponent<Button>());

    private static DailyPackItem PackItem(SpeicalOfferWindow offers, string id) => Shown<DailyPackItem>(p => p.itemData?.Id == id);
}
