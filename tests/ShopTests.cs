using System;
using System.Collections.Generic;
using System.Linq;
using deVoid.UIFramework;
using Game.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static TestHost;

// P1-P4, Q3: the shop window, buying with game currency, an ad or the store, one-off packs, energy and the ad buff,
// opened through the main menu's own window events, against the server, store and ad stand-ins.
public class ShopTests
{
    private MainMenuUiManager ui;

    public ShopTests() => TestHost.Begin();

    // ---- P1 + P2: the shop shows its tabs and sections; a gold pile bought with gems spends them and shows the reward ----

    [Fact]
    public void ShopShowsSectionsAndBuysGoldWithGems()
    {
        var shop = OpenShop();
        Assert.Equal(new[] { "beginer_pack", "gold_ad", "gold_pile" }, Cells(shop).Select(c => c.ShopItemId).OrderBy(i => i));
        Assert.Equal(new[] { "Gold", "Special packs" }, Field<ShopTabSelection>(shop, "tabSelection").GetComponentsInChildren<TabSectionItem>()
            .Select(tab => Text(tab, "textTitle")).Where(s => s != ""));
        int gems = Me.gem, gold = Me.gold;

        Tap(Cell(shop, "gold_pile"), "button");
        var confirm = Popup<IAPConfirmPopup>();
        Assert.Contains("Gold pile", Text(confirm, "TextContent"));
        Assert.Equal("50", Text(confirm, "TextPrice"));
        Field<Doozy.Runtime.UIManager.Components.UIButton>(confirm, "ButtonConfirm").onClickEvent.Invoke();

        Assert.Contains("1,000", TextsIncludingHidden(Shown<RewardCollectedPopup>()));
        Assert.Equal(gems - 50, Me.gem);
        Assert.Equal(gold + 1000, Me.gold);
    }

    // ---- P2: the server refuses a purchase the player cannot pay; nothing is spent or given ----

    [Fact]
    public void PurchaseWithoutEnoughGemsIsRefused()
    {
        var shop = OpenShop();
        Me.gem = 10;
        int gold = Me.gold;
        Tap(Cell(shop, "gold_pile"), "button");
        Field<Doozy.Runtime.UIManager.Components.UIButton>(Popup<IAPConfirmPopup>(), "ButtonConfirm").onClickEvent.Invoke();

        Assert.Contains("Not enough Diamond", Text(Popup<ConfirmPopup>(), "TextContent"));
        Assert.Equal(10, Me.gem);
        Assert.Equal(gold, Me.gold);
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<RewardCollectedPopup>(), p => p.IsVisible);
    }

    // ---- P2: a store purchase stays unpaid; the pack stays on sale ----

    [Fact]
    public void StorePurchaseStaysUnpaid()
    {
        var shop = OpenShop();
        int gems = Me.gem;
        Tap(Cell(shop, "beginer_pack"), "button");

        var error = Popup<ConfirmPopup>();
        Assert.Equal("Purchase Error", Text(error, "TextTitle"));
        Assert.Equal(InAppPurchaseInstance.GetPurchaseFailReason(PurchaseFailureReason.PaymentDeclined), Text(error, "TextContent"));
        Assert.Equal(gems, Me.gem);
        Assert.Empty(TestHost.Server.Purchases);
        Assert.Contains(Cells(shop), c => c.ShopItemId == "beginer_pack");
    }

    // ---- P2 + P3: a paid store purchase is verified by the server, gives the pack, and the one-off pack leaves the shop ----

    [Fact]
    public void PaidStorePurchaseIsVerifiedAndThePackLeavesTheShop()
    {
        var shop = OpenShop();
        int gems = Me.gem;
        StoreStandIn.NextPurchaseSucceeds = true;
        Tap(Cell(shop, "beginer_pack"), "button");

        var reward = Shown<RewardCollectedPopup>();
        Assert.Contains("500", TextsIncludingHidden(reward));
        Assert.Equal(gems + 500, Me.gem);
        Assert.Equal(1, TestHost.Server.Purchases[(Me.id, "beginer_pack")]);
        Assert.True(Until(() => Cells(shop).All(c => c.ShopItemId != "beginer_pack")));
        Tap(reward, "btnClose");
        Assert.Equal(103001, ((RewardHeroWindowProperties)Shown<RewardHeroWindow>().GetProperties()).IdHeroUnlock);
    }

    // ---- P2: an ad pack needs a loaded ad; with one, the ad is watched and the pack given ----

    [Fact]
    public void AdPackNeedsALoadedAd()
    {
        var shop = OpenShop();
        int gold = Me.gold;
        Tap(Cell(shop, "gold_ad"), "button");
        var notice = Popup<ConfirmPopup>();
        Assert.StartsWith("Cannot watch ads for now!", Text(notice, "TextContent"));
        Assert.Equal(gold, Me.gold);
        Field<Doozy.Runtime.UIManager.Components.UIButton>(notice, "ButtonConfirm").onClickEvent.Invoke();

        GoogleAdService.Instance.OnAdLoaded(AdType.Rewarded);
        Tap(Cell(shop, "gold_ad"), "button");
        Assert.Contains("200", TextsIncludingHidden(Shown<RewardCollectedPopup>()));
        Assert.Equal(gold + 200, Me.gold);
    }

    // ---- P3: the one-off gold pack is bought from its panel; the panel closes and its main-menu button hides ----

    [Fact]
    public void OneOffGoldPackIsBoughtOnce()
    {
        OpenMainMenu(UINameType.GoldPackPanel);
        var pack = Shown<GodlPackWindow>();
        Assert.Equal("+5000", Text(pack, "txtReward"));
        Assert.Equal("100", Text(pack, "txtCost").Trim());
        int gems = Me.gem, gold = Me.gold;
        Tap(pack, "btnBuy");

        Assert.Contains("5,000", TextsIncludingHidden(Shown<RewardCollectedPopup>()));
        Assert.False(pack.IsVisible);
        Assert.Equal(gems - 100, Me.gem);
        Assert.Equal(gold + 5000, Me.gold);
        var menu = ui.GetMainmenuWindown();
        Assert.False(Field<UnityEngine.UI.Button>(menu, "buttonGoldPack").gameObject.activeSelf);
        var fetch = APIManager.Data.ShopViewModel.FetchShopList();
        Assert.True(Until(() => fetch.IsCompleted));
        menu.ActiveGoldPackButton();
        Assert.False(Field<UnityEngine.UI.Button>(menu, "buttonGoldPack").gameObject.activeSelf);
    }

    // ---- P4: energy is bought with gems from the energy window ----

    [Fact]
    public void EnergyIsBoughtWithGems()
    {
        OpenMainMenu(UINameType.EnergyPurchaseWindow);
        var window = Shown<EnergyPurchaseWindow>();
        Assert.True(Until(() => Cells(window).Any()));
        EngineLoop.RunFrames(5);
        var item = Cells(window).Single();
        Assert.Equal("energy_package", item.ShopItemId);
        Assert.Equal("20", Text(item, "textItemAmount"));
        int gems = Me.gem, energy = Me.energy;
        Tap(item, "button");

        Assert.Contains("50", TextsIncludingHidden(Shown<RewardCollectedPopup>()));
        Assert.Equal(gems - 20, Me.gem);
        Assert.Equal(energy + 50, Me.energy);
    }

    // ---- Q3: the ad-buff popup lists the buffs; watching needs a loaded ad, which is then used up ----

    [Fact]
    public void AdBuffIsWatchedOnlyWithALoadedAd()
    {
        OpenMainMenu(UINameType.ShopWindow);
        var ads = new List<ShowAdEventData>();
        APIEventManager.Dispatcher.RegisterListener(EventID.EndWatchingAds, o => ads.Add((ShowAdEventData)o));
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.AdBuffPopup, isPopup: true));
        var popup = Shown<AdBuffPopup>();
        AdBuffItem[] items = null;
        Assert.True(Until(() => (items = popup.GetComponentsInChildren<AdBuffItem>().Where(i => i.gameObject.activeInHierarchy && Text(i, "textDescription") != "").ToArray()).Length == 4));
        Assert.Equal(new[] { "100% ATK", "100% Movement Speed", "100% Attack Speed", "100% HP" }, items.OrderBy(i => i.Index).Select(i => Text(i, "textDescription")));
        Assert.All(items, i => Assert.Equal("5/5", Text(i, "textDailyLimit")));

        var atk = items.Single(i => i.Index == 0);
        Field<UltimateButton>(atk, "buttonWatchAds").onClick.Invoke();
        EngineLoop.RunFrames(5);
        Assert.Empty(ads);

        GoogleAdService.Instance.OnAdLoaded(AdType.Rewarded);
        Field<UltimateButton>(atk, "buttonWatchAds").onClick.Invoke();
        Assert.True(Until(() => ads.Count == 1));
        Assert.True(ads[0].isRewarded);
        Assert.False(GoogleAdService.Instance.CanShowAd(AdType.Rewarded, null));
    }

    // ---- helpers ----

    // What InitResource and MainMenu hold for the shop: content, store and ads, the overlay and the main menu's screens.
    private void OpenMainMenu(UINameType start)
    {
        foreach (var service in new[] { typeof(CombatSystem.Content.ContentManager), typeof(CombatSystem.GamePlay.GraphicLoader), typeof(InAppPurchaseInstance), typeof(GoogleAdService), typeof(AirBridgeInstance) })
            new GameObject(service.Name).AddComponent(service);
        Assert.True(Until(() => CombatSystem.Content.ContentManager.Instance.Initialized));
        bool? config = null;
        ThirdPartyServices.Firebase.FirebaseServiceRemoteConfig.Init(ok => config = ok);
        Assert.True(Until(() => config != null));
        Run(InAppPurchaseInstance.Instance.Initialize(null));
        LoginAsGuest();
        Manager<OverlayUI>((UINameType.ApiLoadingScreen, typeof(LoadingScreen)), (UINameType.LoadingScreen, typeof(LoadingScreen)),
            (UINameType.RewardCollectedPopup, typeof(RewardCollectedPopup)), (UINameType.UserFeedbackPopup, typeof(UserFeedbackPopup)), (UINameType.Toast, typeof(Toast)));
        ui = Manager<MainMenuUiManager>((UINameType.MainMenuWindow, typeof(MainMenuWindow)), (UINameType.HeaderBarPanel, typeof(HeaderBarPanel)),
            (UINameType.ShopWindow, typeof(ShopWindow)), (UINameType.EnergyPurchaseWindow, typeof(EnergyPurchaseWindow)), (UINameType.AdBuffPopup, typeof(AdBuffPopup)),
            (UINameType.GoldPackPanel, typeof(GodlPackWindow)), (UINameType.SpecialOfferWindow, typeof(SpeicalOfferWindow)), (UINameType.RewardHero, typeof(RewardHeroWindow)));
        var scene = new GameObject("MainMenuSceneController");
        scene.SetActive(false);
        var controller = scene.AddComponent<MainMenuSceneController>();
        Set(controller, "mainMenuUiManager", ui);
        // The main menu opens straight at the given window, as it does when a game mode returns to one of its windows.
        var data = Field<MainMenuSceneData>(controller, "mainMenuSceneData");
        data.useOverrideStartedWindow = true;
        data.overrideStartedWindowType = start;
        scene.SetActive(true);
        Assert.True(Until(() => ui.Initialized && ui.GetWindow(start.ToString()).IsVisible), start + " did not open");
    }

    private static T Manager<T>(params (UINameType id, Type type)[] screens) where T : BaseUIManager
    {
        var root = new GameObject(typeof(T).Name);
        root.SetActive(false);
        root.AddComponent<UIFrame>();
        var manager = root.AddComponent<T>();
        foreach (var (id, type) in screens)
        {
            // The screen from its shipped prefab (as the start builds it), else a blank object carrying the screen.
            var prefab = Resources.Load<GameObject>("UI/Windows/" + id);
            var child = prefab != null ? UnityEngine.Object.Instantiate(prefab, root.transform, false) : new GameObject(id.ToString());
            child.transform.SetParent(root.transform, false);
            if (child.GetComponent(type) == null) child.AddComponent(type);
            var list = typeof(IPanelController).IsAssignableFrom(type) ? "panelDefinition" : "layoutDefinition";
            Field<List<BaseUIManager.UIDefineData>>(manager, list).Add(new BaseUIManager.UIDefineData { layoutName = id, layoutGameObject = child });
        }
        root.SetActive(true);
        return manager;
    }

    private ShopWindow OpenShop()
    {
        OpenMainMenu(UINameType.ShopWindow);
        var shop = Shown<ShopWindow>();
        Assert.True(Until(() => Cells(shop).Any()));
        EngineLoop.RunFrames(5);
        return shop;
    }

    private static AShopItem Cell(Component window, string id) => Cells(window).Single(c => c.ShopItemId == id);

    private static IEnumerable<AShopItem> Cells(Component window)
        => window.GetComponentsInChildren<AShopItem>().Where(c => c.ShopItemData != null);

    private static T Shown<T>() where T : Component
    {
        T screen = null;
        Assert.True(Until(() => (screen = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(s => ((IUIScreenController)s).IsVisible)) != null), typeof(T).Name + " did not show");
        return screen;
    }

    private static T Popup<T>() where T : Component
    {
        T popup = null;
        Assert.True(Until(() => (popup = UnityEngine.Object.FindObjectOfType<T>()) != null), typeof(T).Name + " did not show");
        return popup;
    }

    private static void Tap(object owner, string button) => Field<UnityEngine.UI.Button>(owner, button).onClick.Invoke();

    // The texts of all the labels under an object, hidden ones too.
    private static List<string> TextsIncludingHidden(Component c) => c.GetComponentsInChildren<TMP_Text>(true).Select(t => t.text).ToList();

    private static void Set(object owner, string name, object value) => FieldOf(owner, name).SetValue(owner, value);
}
