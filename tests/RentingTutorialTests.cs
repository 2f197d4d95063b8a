using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using Game.UI;
using GameServer;
using UnityEngine;
using Xunit;
using static TestHost;
using Button = UnityEngine.UI.Button;

// R1-R3, T1-T3: hero renting and the tutorial, reached as the start reaches them (TestHost.ToMainMenu: BeforeSplash,
// the start's own player tapping guest login, accept and tap to play; the tutorial plays unless switched off). A new
// player owns Ryan (101001, the starter hero) and Jack (101002). Another player's heroes are leased by the server's
// state, as that player's device left it.
public class RentingTutorialTests
{
    private const string OtherDevice = "device-of-the-lessor";

    public RentingTutorialTests() => TestHost.Begin();

    private static Hero Jack(Player owner) => TestHost.Server.HeroesOf(owner).Single(h => h.ingame_id == 101002);

    // Another player's Jack on the market (or, with a renter, offered to that player).
    private static RentContract Leased(int days = 7, int profit = 70, int renter = 0)
    {
        lock (TestHost.Server)
        {
            var lessor = TestHost.Server.NewPlayer(OtherDevice, null);
            var contract = new RentContract { id = TestHost.Server.NewId(), hero_id = Jack(lessor).id, owner_id = lessor.id, renter_id = renter,
                state = renter == 0 ? "Listing" : "Offer", period_time = days, profit_owner = profit, expired_at = ServerState.Now + RentingRoutes.OfferLifetime };
            RentingRoutes.Contracts[contract.id] = contract;
            return contract;
        }
    }

    // ---- the renting window ----

    // The MainMenu scene's renting view: a Doozy view, hidden at start, that Doozy's flow shows on the renting signal.
    // The main menu's renting button opens it on the market tab.
    private static RentingWindow OpenRenting(MainMenuWindow menu)
    {
        Tap(Field<Button>(menu, "buttonRenting"));
        var window = Shown<RentingWindow>();
        Loaded(window, 0);
        return window;
    }

    private static RentingScroller Tab(RentingWindow window, int index) => Field<List<RentingScroller>>(window, "scrollers")[index];

    private static GameObject Overlay(RentingScroller tab, string part) => Field<GameObject>(Field<RentingScrollerOverlay>(tab, "Overlay"), part);

    private static RentingScroller Loaded(RentingWindow window, int index)
    {
        var tab = Tab(window, index);
        Assert.True(Until(() => !Overlay(tab, "ObjectLoading").activeSelf), "the tab did not load");
        return tab;
    }

    private static RentingScroller SelectTab(RentingWindow window, int index)
    {
        Tap(Field<UIToggleGroup>(window, "toggleTabs").toggles[index]);
        return Loaded(window, index);
    }

    private static List<RentingCardGeneric> Cards(RentingScroller tab) => tab.GetComponentsInChildren<RentingCardGeneric>(false).ToList();
    private static List<string> Headers(RentingScroller tab) => tab.GetComponentsInChildren<RentingCardHeader>(false).Select(h => Text(h, "textTitle")).ToList();
    private static RentingCardOverlay Action(RentingCardGeneric card) => card.GetComponentsInChildren<RentingCardOverlay>(false).Single();
    private static RentingCardInfo Info(RentingCardGeneric card) => Field<RentingCardInfo>(card, "rentingInfo");
    private static string HeroName(RentingCardGeneric card) => Text(Field<RentingCardHero>(Info(card), "heroCard"), "textName");

    private static void Press(object owner, string button) => Tap(Field<UIButton>(owner, button));

    // The filter popup: the rarity boxes ticked (by their place: 1 MEGA ... 5 S), then its confirm.
    private static void Filter(RentingWindow window, params int[] rarities)
    {
        Press(window, "buttonFilter");
        var popup = Shown<RentingPopupFilter>();
        var boxes = Field<List<RentingFilterCheckbox>>(Field<RentingFilterRarity>(popup, "filterRarity"), "checkboxes");
        for (int i = 1; i < boxes.Count; i++)
            if (boxes[i].Toggle.isOn != rarities.Contains(i)) Tap(boxes[i].Toggle);
        Press(popup, "buttonComfirm");
        Loaded(window, 0);
    }

    // ---- R1: the market lists other players' heroes for rent; filters narrow it down, to nothing too ----

    [Fact]
    public void MarketListsOtherPlayersHeroesAndFiltersThem()
    {
        var listing = Leased();
        var lessor = TestHost.Server.Players[listing.owner_id];
        var window = OpenRenting(ToMainMenu());
        var market = Tab(window, 0);
        var card = Assert.Single(Cards(market));
        Assert.IsType<RentingCardOverlayRent>(Action(card));
        Assert.Equal("Jack#" + listing.hero_id, HeroName(card));
        Assert.Equal(lessor.DisplayName, Text(Info(card), "textName"));
        Assert.Equal("7 days", Text(Info(card), "textTime"));
        Assert.StartsWith("30% ", Text(Info(card), "textProfit")); // the renter's share
        Assert.False(Overlay(market, "ObjectWarning").activeSelf);

        Filter(window, 1); // MEGA only
        Assert.Empty(Cards(market));
        Assert.True(Overlay(market, "ObjectWarning").activeSelf);

        Filter(window, 5); // S, Jack's rarity
        Assert.Equal("Jack#" + listing.hero_id, HeroName(Assert.Single(Cards(market))));
        Assert.False(Overlay(market, "ObjectWarning").activeSelf);
    }

    // ---- R2: a hero on the market is rented; the player's own hero is leased, rented by another player and recalled ----

    [Fact]
    public void MarketHeroIsRentedAndTheOwnHeroLeasedThenRecalled()
    {
        var listing = Leased();
        var window = OpenRenting(ToMainMenu());
        var market = Tab(window, 0);
        Press(Action(Assert.Single(Cards(market))), "buttonRent");
        Confirm();
        Assert.True(Until(() => Cards(market).Count == 0), "the rented hero stayed on the market");
        Assert.Equal(("Rented", Me.id), (listing.state, listing.renter_id));
        Assert.InRange(listing.end_at - ServerState.Now, 7 * 24 * 3600 - 60, 7 * 24 * 3600);

        var rent = SelectTab(window, 1);
        Assert.Equal(new[] { "RENTING/RENTED_HEROES" }, Headers(rent));
        var rented = Assert.Single(Cards(rent));
        Assert.IsType<RentingCardRented>(Action(rented));
        Assert.Equal("Jack#" + listing.hero_id, HeroName(rented));

        // The player's own Jack, leased on the market through the lease popup.
        var lease = SelectTab(window, 2);
        Assert.Equal(new[] { "RENTING/AVAILABLE_HEROES" }, Headers(lease));
        Press(Action(Assert.Single(Cards(lease))), "buttonLease");
        Press(Shown<RentingPopupLease>(), "buttonLease");
        Confirm();
        var mine = Jack(Me);
        RentContract own = null;
        Assert.True(Until(() => (own = RentingRoutes.Contracts.Values.FirstOrDefault(c => c.hero_id == mine.id)) != null), "the hero was not leased");
        Assert.Equal(("Listing", 60, 1), (own.state, own.profit_owner, own.period_time));

        // Another player rents it; the owner sees it rented out and recalls it.
        lock (TestHost.Server) (own.state, own.renter_id, own.end_at) = ("Rented", listing.owner_id, ServerState.Now + 24 * 3600);
        SelectTab(window, 0);
        SelectTab(window, 2);
        Assert.Equal(new[] { "Rented Heroes" }, Headers(lease));
        var leased = Action(Assert.Single(Cards(lease)));
        Assert.IsType<RentingCardOverlayLeased>(leased);
        Assert.Equal(TestHost.Server.Players[listing.owner_id].DisplayName, Text(leased, "textName"));
        Press(leased, "buttonRecall");
        Confirm();
        Assert.True(Until(() => !RentingRoutes.Contracts.ContainsKey(own.id)), "the hero was not recalled");
        Assert.True(Until(() => Headers(lease).SequenceEqual(new[] { "RENTING/AVAILABLE_HEROES" })));
        Assert.IsType<RentingCardOverlayLease>(Action(Assert.Single(Cards(lease))));
    }

    // An offer reaches only the player it names, who may decline it.
    [Fact]
    public void OfferShowsToTheNamedPlayerWhoDeclinesIt()
    {
        var menu = ToMainMenu();
        Leased(14, 50, Me.id);
        var rent = SelectTab(OpenRenting(menu), 1);
        Assert.Equal(new[] { "RENTING/LISTING_HEROES" }, Headers(rent));
        Press(Action(Assert.Single(Cards(rent))), "bttonDecline");
        Confirm();
        Assert.True(Until(() => Cards(rent).Count == 0), "the declined offer stayed");
        Assert.Empty(RentingRoutes.Contracts);
    }

    // A listing cancelled while the market shows it: renting it shows the server's refusal.
    [Fact]
    public void RentingAWithdrawnListingShowsTheServersRefusal()
    {
        var listing = Leased(1);
        var card = Assert.Single(Cards(Tab(OpenRenting(ToMainMenu()), 0)));
        lock (TestHost.Server) RentingRoutes.Contracts.Remove(listing.id); // cancelled on the lessor's device
        Press(Action(card), "buttonRent");
        Confirm();
        Assert.True(Until(() => UnityEngine.Object.FindObjectsOfType<ConfirmPopup>().Length == 1), "no error shown");
        Assert.Equal("This contract no longer exists", Confirm());
        Assert.Empty(RentingRoutes.Contracts);
    }

    // ---- T1: the campaign guide runs step by step to its saved end, and is not shown again ----

    // The tutorial progress this device saved (a returning player's input).
    private static void Saved(params E_Tutorial[] done)
    {
        var saved = new UserTutorialSavedData();
        saved.tutIds.AddRange(done.Select(t => (int)t));
        LocalSaveManager.GetInstance().Save(saved);
    }

    [Fact]
    public void CampaignGuideRunsToItsSavedEndAndIsNotShownAgain()
    {
        Saved(E_Tutorial.Tutorial1, E_Tutorial.Tutorial2);
        var menu = ToMainMenu(ignoreTutorial: false);
        var tut = TutorialSystem.Instance;
        var ui = tut.UITutorial;
        var mask = ui.dicTuts[E_TutMask.Rect_top_left];
        Assert.True(Until(() => ui.campaignFeatureTut.activeSelf), "the campaign guide did not show");

        Tap(ui.bgr); // the feature intro, tapped away
        Assert.False(ui.campaignFeatureTut.activeSelf);
        Assert.True(mask.gameObject.activeSelf);
        Assert.Equal("Tap to join the Campaign", mask.txtDesc.text);
        Assert.True(ui.hand.activeSelf);

        Tap(menu.btnCampaign); // the campaign opens its chapters, where the guide goes on
        Assert.False(mask.gameObject.activeSelf);
        var chapterMask = ui.dicTuts[E_TutMask.Rect_top_right];
        Assert.True(Until(() => chapterMask.gameObject.activeSelf), "the chapter step did not show");
        Assert.Equal("Select the Campaign", chapterMask.txtDesc.text);

        Input.SetMouseButton(0, true); // a tap anywhere
        EngineLoop.RunFrames(2);
        Input.SetMouseButton(0, false);
        Assert.Equal("Tap to play", chapterMask.txtDesc.text);
        Assert.False(tut.IsCompleteTut(E_Tutorial.Tutorial3));

        Tap(Shown<ChapterSelectionWindow>().FirstItem.BtnPlay);
        Assert.False(chapterMask.gameObject.activeSelf);
        Assert.True(tut.IsCompleteTut(E_Tutorial.Tutorial3));
        Assert.Equal(new[] { 1, 2, 3 }, LocalSaveManager.GetInstance().LoadData<UserTutorialSavedData>("user_tutorial_key").tutIds);
        // The run it asked for starts and waits for the player's first input: nothing is left in flight.
        Assert.True(Until(() => CombatSystem.GamePlay.GameController.Instance?.GameControllerStates.CurrentStates == GameStates.WaitForStart, 60));

        // The game starts again on this device (its saved login and progress kept): the finished guide does not come back.
        EngineLoop.Reset();
        ToMainMenu(ignoreTutorial: false);
        EngineLoop.RunFrames(10);
        Assert.NotSame(tut, TutorialSystem.Instance);
        Assert.False(TutorialSystem.Instance.UITutorial.campaignFeatureTut.activeSelf);
        Assert.IsNotType<Tutorial3>(TutorialSystem.Instance.CurTutActive);
    }

    // ---- T2: a new player's first run plays the intro, then the first battle, whose skip opens the main menu ----

    [Fact]
    public void FirstRunPlaysTheIntroAndTheFirstBattleWhoseSkipOpensTheMainMenu()
    {
        var loads = new List<(SceneNameType scene, int? dungeon)>();
        var tracked = new List<string>();
        Action<object> onLoad = o => loads.Add((((ISceneLoadParameters)o).SceneType, APIManager.Data.GameViewModel.SelectedDungeon?.ID));
        Action<object> onTrack = o => tracked.Add(((BaseAirBridgeEventData)o).eventName);
        APIEventManager.Dispatcher.RegisterListener(EventID.SceneStartLoading, onLoad);
        APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.AirBridgeEvent, onTrack);
        ToMainMenu(ignoreTutorial: false); // the start's player skips the intro and the battle
        APIEventManager.Dispatcher.RemoveListener(EventID.SceneStartLoading, onLoad);
        APIEventManager.TrackingDispatcher.RemoveListener(TrackingEventID.AirBridgeEvent, onTrack);

        Assert.Equal(new[] { SceneNameType.GamePlay_Campaign, SceneNameType.MainMenu }, loads.Select(l => l.scene).SkipWhile(s => s != SceneNameType.GamePlay_Campaign));
        Assert.Equal(999, loads.First(l => l.scene == SceneNameType.GamePlay_Campaign).dungeon); // the tutorial dungeon
        Assert.Contains("start_tutorial", tracked);
        Assert.Contains("complete_tutorial", tracked);
        var tut = TutorialSystem.Instance;
        Assert.False(tut.VideoIntro.gameObject.activeSelf);
        Assert.Equal(new[] { 1, 2, 3, 4 }, LocalSaveManager.GetInstance().LoadData<UserTutorialSavedData>("user_tutorial_key").tutIds);
        Assert.False(Field<Button>(tut, "btnSkip").gameObject.activeSelf);
        Assert.IsNotType<Tutorial2>(tut.CurTutActive);
    }

    // ---- T3: a main-menu guide (heroes) is shown and advanced by the player's taps ----

    [Fact]
    public void HeroGuideIsShownAndAdvanced()
    {
        TestHost.Server.NewPlayer(PetopiaExtentions.DeviceID, null).game_feature_unlocked.Add(5); // heroes unlocked
        Saved(E_Tutorial.Tutorial1, E_Tutorial.Tutorial2, E_Tutorial.Tutorial3);
        var menu = ToMainMenu(ignoreTutorial: false);
        var ui = TutorialSystem.Instance.UITutorial;
        Assert.True(Until(() => ui.heroIconFeatureTut.activeSelf), "the hero guide did not show");
        Assert.IsType<Tutorial4>(TutorialSystem.Instance.CurTutActive);

        Tap(ui.bgr);
        var mask = ui.dicTuts[E_TutMask.Rect_top_right];
        Assert.False(ui.heroIconFeatureTut.activeSelf);
        Assert.True(mask.gameObject.activeSelf);
        Assert.Equal("Unlock the Hero feature", mask.txtDesc.text);
        Assert.True(mask.txtOption.activeSelf);
        Assert.Equal(2, TutorialSystem.Instance.CurStep());

        Tap(menu.btnHeroes);
        Assert.False(mask.gameObject.activeSelf);
        Assert.False(ui.hand.activeSelf);
        Assert.False(TutorialSystem.Instance.IsCompleteTut(E_Tutorial.Tutorial4));
    }
}
