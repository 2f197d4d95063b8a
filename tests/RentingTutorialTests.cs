using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CombatSystem.Content;
using CombatSystem.Core;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using Game.Core;
using Game.Model;
using Game.Runtime;
using Game.UI;
using GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Button = UnityEngine.UI.Button;

// R1-R3, T1-T3: hero renting and the tutorial, played from the game's start (BeforeSplash, guest login, tap to play)
// into the main menu. This device's guest is the renter; a second guest (OtherDevice), logged in the same way through
// APIGame.LoginAsGuest, is the lessor. A new player owns Ryan (101001, the starter hero) and Jack (101002).
public class RentingTutorialTests
{
    private const string OtherDevice = "device-of-the-lessor";
    private static readonly E_Tutorial[] AllTutorials = (E_Tutorial[])Enum.GetValues(typeof(E_Tutorial));

    public RentingTutorialTests() => TestHost.Begin();

    // ---- the start, as a player taps through it ----

    // The saved tutorial state is set first (null: a returning player, whose saved state and login are kept, so the
    // game signs in by itself and only the tap to play is left).
    private static void StartGame(params E_Tutorial[] done)
    {
        if (done != null)
        {
            var saved = new UserTutorialSavedData();
            saved.tutIds.AddRange(done.Select(t => (int)t));
            LocalSaveManager.GetInstance().Save(saved);
        }
        Start.Scenes.Install();
        SceneManager.LoadScene(nameof(SceneNameType.BeforeSplash));
        if (done != null)
        {
            Tap("LoginPanel", "btnLoginAsGuest");
            Tap("GuestNoticePanel", "btnAccept");
        }
        Tap("TapToPlayPanel", "btnTapToPlay");
    }

    private static MainMenuWindow ToMainMenu(params E_Tutorial[] done)
    {
        StartGame(done);
        Assert.True(TestHost.Until(Start.Program.MainMenuOpen), "the main menu did not open");
        return UnityEngine.Object.FindObjectOfType<MainMenuWindow>();
    }

    // Taps a button of a screen once it shows and no loading screen covers it.
    private static void Tap(string screen, string button)
    {
        Button shown = null;
        Assert.True(TestHost.Until(() => !Start.Player.Covered() && (shown = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(c => c.GetType().Name == screen)
            .Select(c => Field<Button>(c, button)).FirstOrDefault(b => b != null && b.gameObject.activeInHierarchy)) != null), screen + "." + button + " did not show");
        shown.onClick.Invoke();
    }

    // A guest's session as LoginWindowController makes it: the tokens, then the player's info.
    private static Player Session(string deviceId)
    {
        var login = TestHost.Run(APIGame.LoginAsGuest(deviceId));
        APIManager.Data.tokenData.access_token = login.access_token;
        APIManager.Data.tokenData.refresh_token = login.refresh_token;
        TestHost.Run(APIManager.Data.VmMyInfo.FetchMyInfo());
        return TestHost.Server.Players[APIManager.Data.VmMyInfo.MyInfo.id];
    }

    private static Player Me => TestHost.Server.Players.Values.Single(p => p.guest_id == PetopiaExtentions.DeviceID);
    private static Hero Jack(Player owner) => TestHost.Server.HeroesOf(owner).Single(h => h.ingame_id == 101002);
    private static ApiRenting Api => Factory<ApiType, IApi>.Get<ApiRenting>();

    private static T Field<T>(object owner, string name) where T : class
    {
        for (var t = owner.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(owner) as T;
        }
        return null;
    }

    private static string Text(object owner, string field) => Field<TMP_Text>(owner, field).text;

    // ---- the renting window ----

    // The MainMenu scene's renting view: a Doozy view, hidden at start, that Doozy's flow shows on the renting signal.
    // Presses the main menu's renting button; the window opens on the market tab.
    private static RentingWindow OpenRenting(MainMenuWindow menu)
    {
        Field<Button>(menu, "buttonRenting").onClick.Invoke();
        var window = UnityEngine.Object.FindObjectOfType<RentingWindow>();
        Assert.True(window != null && window.gameObject.activeInHierarchy);
        Loaded(window, 0);
        return window;
    }

    private static RentingScroller Tab(RentingWindow window, int index) => Field<List<RentingScroller>>(window, "scrollers")[index];

    private static GameObject Overlay(RentingScroller tab, string part) => Field<GameObject>(Field<RentingScrollerOverlay>(tab, "Overlay"), part);

    private static RentingScroller Loaded(RentingWindow window, int index)
    {
        var tab = Tab(window, index);
        Assert.True(TestHost.Until(() => !Overlay(tab, "ObjectLoading").activeSelf), "the tab did not load");
        return tab;
    }

    private static RentingScroller SelectTab(RentingWindow window, int index)
    {
        Field<UIToggleGroup>(window, "toggleTabs").toggles[index].isOn = true;
        return Loaded(window, index);
    }

    private static List<RentingCardGeneric> Cards(RentingScroller tab) => tab.GetComponentsInChildren<RentingCardGeneric>(false).ToList();
    private static List<string> Headers(RentingScroller tab) => tab.GetComponentsInChildren<RentingCardHeader>(false).Select(h => Text(h, "textTitle")).ToList();
    private static RentingCardOverlay Action(RentingCardGeneric card) => card.GetComponentsInChildren<RentingCardOverlay>(false).Single();
    private static RentingCardInfo Info(RentingCardGeneric card) => Field<RentingCardInfo>(card, "rentingInfo");
    private static string HeroName(RentingCardGeneric card) => Text(Field<RentingCardHero>(Info(card), "heroCard"), "textName");

    private static void Press(object owner, string button) => Field<UIButton>(owner, button).onClickEvent.Invoke();

    // The confirm popup that shows now: its message, then pressed.
    private static string Confirm()
    {
        var popup = UnityEngine.Object.FindObjectsOfType<ConfirmPopup>().Single();
        var message = Text(popup, "TextContent");
        Press(popup, "ButtonConfirm");
        return message;
    }

    // ---- R1: the market lists other players' heroes for rent; filters narrow it down, to nothing too ----

    [Fact]
    public void MarketListsOtherPlayersHeroesAndFiltersThem()
    {
        var lessor = Session(OtherDevice);
        var jack = Jack(lessor);
        TestHost.Run(Api.LeaseMarket(jack.id, 70, 7)); // what the lease popup's confirm sends

        var market = Tab(OpenRenting(ToMainMenu(AllTutorials)), 0);
        var card = Assert.Single(Cards(market));
        Assert.IsType<RentingCardOverlayRent>(Action(card));
        Assert.Equal("Jack#" + jack.id, HeroName(card));
        Assert.Equal(lessor.DisplayName, Text(Info(card), "textName"));
        Assert.Equal("7 days", Text(Info(card), "textTime"));
        Assert.StartsWith("30% ", Text(Info(card), "textProfit")); // the renter's share
        Assert.False(Overlay(market, "ObjectWarning").activeSelf);

        // The filter popup's confirm hands its choice to the window, which reloads the tab.
        var window = market.GetComponentInParent<RentingWindow>();
        RentingPopupFilter.OnChanged(new ModelRentingFilter { Heroes = new List<int>(), Rarities = new List<int> { 5 } });
        Loaded(window, 0);
        Assert.Empty(Cards(market));
        Assert.True(Overlay(market, "ObjectWarning").activeSelf);

        RentingPopupFilter.OnChanged(new ModelRentingFilter { Heroes = new List<int> { 101002 }, Rarities = new List<int> { 1 },
            Profit = new ModelRentingFilterMinMax { Min = 20, Max = 40 }, PeriodTime = new ModelRentingFilterMinMax { Min = 7, Max = 14 } });
        Loaded(window, 0);
        Assert.Equal("Jack#" + jack.id, HeroName(Assert.Single(Cards(market))));
        Assert.False(Overlay(market, "ObjectWarning").activeSelf);
    }

    // ---- R2: a hero leased on the market is rented by another player, then recalled by its owner ----

    [Fact]
    public void LeasedHeroIsRentedByAnotherPlayerAndRecalled()
    {
        var lessor = Session(OtherDevice);
        var jack = Jack(lessor);
        TestHost.Run(Api.LeaseMarket(jack.id, 70, 7));
        var window = OpenRenting(ToMainMenu(AllTutorials));

        var market = Tab(window, 0);
        Press(Action(Assert.Single(Cards(market))), "buttonRent");
        Confirm();
        Assert.True(TestHost.Until(() => Cards(market).Count == 0), "the rented hero stayed on the market");
        var contract = Assert.Single(RentingRoutes.Contracts.Values);
        Assert.Equal(("Rented", Me.id, jack.id), (contract.state, contract.renter_id, contract.hero_id));
        Assert.InRange(contract.end_at - ServerState.Now, 7 * 24 * 3600 - 60, 7 * 24 * 3600);

        var rent = SelectTab(window, 1);
        Assert.Equal(new[] { "RENTING/RENTED_HEROES" }, Headers(rent));
        var rented = Assert.Single(Cards(rent));
        Assert.IsType<RentingCardRented>(Action(rented));
        Assert.Equal("Jack#" + jack.id, HeroName(rented));

        // The owner, on their device, sees the hero rented out to this player and recalls it.
        Session(OtherDevice);
        var lease = SelectTab(window, 2);
        Assert.Equal(new[] { "Rented Heroes" }, Headers(lease));
        var leased = Action(Assert.Single(Cards(lease)));
        Assert.IsType<RentingCardOverlayLeased>(leased);
        Assert.Equal(Me.DisplayName, Text(leased, "textName"));
        Press(leased, "buttonRecall");
        Confirm();
        Assert.True(TestHost.Until(() => RentingRoutes.Contracts.Count == 0), "the hero was not recalled");
        Assert.True(TestHost.Until(() => Headers(lease).SequenceEqual(new[] { "RENTING/AVAILABLE_HEROES" })));
        Assert.IsType<RentingCardOverlayLease>(Action(Assert.Single(Cards(lease))));
    }

    // An offer reaches only the player it names, who may decline it.
    [Fact]
    public void OfferShowsToTheNamedPlayerWhoDeclinesIt()
    {
        var menu = ToMainMenu(AllTutorials);
        Me.mirai_id = "mirai-renter"; // this player linked a Mirai ID
        var jack = Jack(Session(OtherDevice));
        TestHost.Run(Api.LeaseIndividual(jack.id, 50, 14, "mirai-renter"));
        Session(PetopiaExtentions.DeviceID);

        var rent = SelectTab(OpenRenting(menu), 1);
        Assert.Equal(new[] { "RENTING/LISTING_HEROES" }, Headers(rent));
        Press(Action(Assert.Single(Cards(rent))), "bttonDecline");
        Confirm();
        Assert.True(TestHost.Until(() => Cards(rent).Count == 0), "the declined offer stayed");
        Assert.Empty(RentingRoutes.Contracts);
    }

    // A listing cancelled while the market shows it: renting it shows the server's refusal.
    [Fact]
    public void RentingAWithdrawnListingShowsTheServersRefusal()
    {
        var lessor = Session(OtherDevice);
        var listing = TestHost.Run(Api.LeaseMarket(Jack(lessor).id, 70, 1));
        var window = OpenRenting(ToMainMenu(AllTutorials));
        var card = Assert.Single(Cards(Tab(window, 0)));

        Session(OtherDevice);
        TestHost.Run(Api.CancelListing(listing.id));
        Session(PetopiaExtentions.DeviceID);
        Press(Action(card), "buttonRent");
        Confirm();
        Assert.True(TestHost.Until(() => UnityEngine.Object.FindObjectsOfType<ConfirmPopup>().Length == 1), "no error shown");
        Assert.Equal("This contract no longer exists", Confirm());
        Assert.Empty(RentingRoutes.Contracts);
    }

    // ---- R3: the guild's rent-NFT window shows its placeholder heroes ----

    [Fact]
    public void GuildRentNftWindowShowsItsHeroes()
    {
        ToMainMenu(AllTutorials);
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
            new OpenWindowEventData(UINameType.GuildRentNftWindow, new GuildRentNftWindowProperties { guildId = "1" }));
        GuildRentNftViewItem[] items = null;
        Assert.True(TestHost.Until(() => (items = UnityEngine.Object.FindObjectsOfType<GuildRentNftViewItem>()).Length > 0), "no heroes shown");
        Assert.Contains("Hero 1", items.Select(i => Text(i, "textHeroName")));
        Assert.Equal("99/Day", Text(items[0], "textRentPrice"));
    }

    // ---- T1: the campaign guide runs step by step to its saved end, and is not shown again ----

    [Fact]
    public void CampaignGuideRunsToItsSavedEndAndIsNotShownAgain()
    {
        var menu = ToMainMenu(E_Tutorial.Tutorial1, E_Tutorial.Tutorial2);
        var tut = TutorialSystem.Instance;
        var ui = tut.UITutorial;
        var mask = ui.dicTuts[E_TutMask.Rect_top_left];
        Assert.True(TestHost.Until(() => ui.campaignFeatureTut.activeSelf), "the campaign guide did not show");

        ui.bgr.onClick.Invoke(); // the feature intro, tapped away
        Assert.False(ui.campaignFeatureTut.activeSelf);
        Assert.True(mask.gameObject.activeSelf);
        Assert.Equal("Tap to join the Campaign", mask.txtDesc.text);
        Assert.True(ui.hand.activeSelf);

        menu.btnCampaign.onClick.Invoke(); // the campaign opens its chapters, where the guide goes on
        Assert.False(mask.gameObject.activeSelf);
        var chapterMask = ui.dicTuts[E_TutMask.Rect_top_right];
        Assert.True(TestHost.Until(() => chapterMask.gameObject.activeSelf), "the chapter step did not show");
        Assert.Equal("Select the Campaign", chapterMask.txtDesc.text);

        Input.SetMouseButton(0, true); // a tap anywhere
        EngineLoop.RunFrames(2);
        Input.SetMouseButton(0, false);
        Assert.Equal("Tap to play", chapterMask.txtDesc.text);
        Assert.False(tut.IsCompleteTut(E_Tutorial.Tutorial3));

        UnityEngine.Object.FindObjectOfType<ChapterSelectionWindow>().FirstItem.BtnPlay.onClick.Invoke();
        Assert.False(chapterMask.gameObject.activeSelf);
        Assert.True(tut.IsCompleteTut(E_Tutorial.Tutorial3));
        Assert.Equal(new[] { 1, 2, 3 }, LocalSaveManager.GetInstance().LoadData<UserTutorialSavedData>("user_tutorial_key").tutIds);
        // The run it asked for starts and waits for the player's first input: nothing is left in flight.
        Assert.True(TestHost.Until(() => CombatSystem.GamePlay.GameController.Instance?.GameControllerStates.CurrentStates == GameStates.WaitForStart, 60));

        // The game starts again on this device: the finished guide does not come back.
        EngineLoop.Reset();
        ToMainMenu(null);
        EngineLoop.RunFrames(10);
        Assert.NotSame(tut, TutorialSystem.Instance);
        Assert.False(TutorialSystem.Instance.UITutorial.campaignFeatureTut.activeSelf);
        Assert.IsNotType<Tutorial3>(TutorialSystem.Instance.CurTutActive);
    }

    // ---- T2: the first run plays the intro video, then asks for the first battle ----

    [Fact]
    public void FirstRunPlaysTheIntroThenLoadsTheFirstBattle()
    {
        var loads = new List<SceneNameType>();
        var tracked = new List<string>();
        Action<object> onLoad = o => loads.Add(((ISceneLoadParameters)o).SceneType);
        Action<object> onTrack = o => tracked.Add(((BaseAirBridgeEventData)o).eventName);
        APIEventManager.Dispatcher.RegisterListener(EventID.SceneStartLoading, onLoad);
        APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.AirBridgeEvent, onTrack);
        StartGame(); // a new player: no tutorial done
        var asked = TestHost.Until(() => loads.Contains(SceneNameType.GamePlay_Campaign));
        APIEventManager.Dispatcher.RemoveListener(EventID.SceneStartLoading, onLoad);
        APIEventManager.TrackingDispatcher.RemoveListener(TrackingEventID.AirBridgeEvent, onTrack);

        var tut = TutorialSystem.Instance;
        Assert.True(asked, "the first battle was not loaded");
        Assert.Contains("start_tutorial", tracked);
        Assert.True(tut.IsCompleteTut(E_Tutorial.Tutorial1));
        Assert.False(tut.VideoIntro.gameObject.activeSelf);
        Assert.False(tut.IsCompleteTut(E_Tutorial.Tutorial2));
        Assert.IsType<Tutorial2>(tut.CurTutActive);
        Assert.Equal(1, tut.CurStep());
        Assert.DoesNotContain(SceneNameType.MainMenu, loads);
        Assert.Equal(999, APIManager.Data.GameViewModel.SelectedDungeon?.ID); // the tutorial dungeon
    }

    // Skipping the first battle goes to the main menu and saves the guides it stands for as done.
    [Fact]
    public void SkippingTheFirstBattleGoesToTheMainMenu()
    {
        StartGame();
        Assert.True(TestHost.Until(() => TutorialSystem.Instance.CurTutActive is Tutorial2), "the first battle did not start");
        Tap("TutorialSystem", "btnSkip");
        Assert.True(TestHost.Until(Start.Program.MainMenuOpen), "the main menu did not open");
        Assert.Equal(new[] { 1, 2, 3, 4 }, LocalSaveManager.GetInstance().LoadData<UserTutorialSavedData>("user_tutorial_key").tutIds);
        Assert.False(Field<Button>(TutorialSystem.Instance, "btnSkip").gameObject.activeSelf);
        Assert.IsNotType<Tutorial2>(TutorialSystem.Instance.CurTutActive);
    }

    // ---- T3: a main-menu guide (heroes) is shown and advanced by the player's taps ----

    [Fact]
    public void HeroGuideIsShownAndAdvanced()
    {
        TestHost.Server.NewPlayer(PetopiaExtentions.DeviceID, null).game_feature_unlocked.Add(5); // heroes unlocked
        var menu = ToMainMenu(E_Tutorial.Tutorial1, E_Tutorial.Tutorial2, E_Tutorial.Tutorial3);
        var ui = TutorialSystem.Instance.UITutorial;
        Assert.True(TestHost.Until(() => ui.heroIconFeatureTut.activeSelf), "the hero guide did not show");
        Assert.IsType<Tutorial4>(TutorialSystem.Instance.CurTutActive);

        ui.bgr.onClick.Invoke();
        var mask = ui.dicTuts[E_TutMask.Rect_top_right];
        Assert.False(ui.heroIconFeatureTut.activeSelf);
        Assert.True(mask.gameObject.activeSelf);
        Assert.Equal("Unlock the Hero feature", mask.txtDesc.text);
        Assert.True(mask.txtOption.activeSelf);
        Assert.Equal(2, TutorialSystem.Instance.CurStep());

        menu.btnHeroes.onClick.Invoke();
        Assert.False(mask.gameObject.activeSelf);
        Assert.False(ui.hand.activeSelf);
        Assert.False(TutorialSystem.Instance.IsCompleteTut(E_Tutorial.Tutorial4));
    }
}
