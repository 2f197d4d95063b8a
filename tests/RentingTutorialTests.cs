using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using Game.UI;
using GameServer;
using Lean.Gui;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static TestHost;
using Button = UnityEngine.UI.Button;

// Hero renting and the tutorial, reached as the start reaches them (TestHost.ToMainMenu: BeforeSplash,
// the start's own player tapping guest login, accept and tap to play; the tutorial plays unless switched off). A new
// player owns Ryan (101001, the starter hero) and Jack (101002). Another player's heroes are leased by the server's
// state, as that player's device left it.
public class RentingTutorialTests
{
    private const string OtherDevice = "device-of-the-lessor";

    public RentingTutorialTests() => TestHost.Begin();

    /// <summary>
    /// Single throws unless the owner has exactly one Jack (101002).
    /// </summary>
    private static Hero Jack(Player owner) => TestHost.Server.HeroesOf(owner).Single(h => h.ingame_id == 101002);

    // Another player's Jack on the market (or, with a renter, offered to that player).
    private static RentContract Leased(int days = 7, int profit = 70, int renter = 0)
    {
        // Server state is changed under the server object's lock, so requests served meanwhile do
        // not see a half-made player or contract.
        lock (TestHost.Server)
        {
            var lessor = TestHost.Server.NewPlayer(OtherDevice, null);
            // No renter makes a market listing, a renter makes an offer to that player. profit is
            // the owner's share: 70 leaves the renter 30%.
            var contract = new RentContract { id = TestHost.Server.NewId(), hero_id = Jack(lessor).id, owner_id = lessor.id, renter_id = renter,
                state = renter == 0 ? "Listing" : "Offer", period_time = days, profit_owner = profit, expired_at = ServerState.Now + RentingRoutes.OfferLifetime };
            RentingRoutes.Contracts[contract.id] = contract;
            return contract;
        }
    }

    // ---- The renting window ----

    // The MainMenu scene's renting view: a Doozy view, hidden at start, that Doozy's flow shows on the renting signal.
    // The main menu's renting button opens it on the market tab.
    private static RentingWindow OpenRenting(MainMenuWindow menu)
    {
        Tap(Field<Button>(menu, "buttonRenting"));
        var window = Shown<RentingWindow>();
        // The market tab loads as the window opens; this waits until its loading overlay hides.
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

    /// <summary>
    /// includeInactive is false, so only active cards count, not hidden ones.
    /// </summary>
    private static List<RentingCardGeneric> Cards(RentingScroller tab) => tab.GetComponentsInChildren<RentingCardGeneric>(false).ToList();
    private static List<string> Headers(RentingScroller tab) => tab.GetComponentsInChildren<RentingCardHeader>(false).Select(h => Text(h, "textTitle")).ToList();
    /// <summary>
    /// A card shows one active action overlay, and its type tells the card's state: rent, rented,
    /// lease or leased.
    /// </summary>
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
        // Box 0 is left alone; boxes 1 to Count-1 are brought to the wanted state, and since a tap
        // flips a box, only those that differ are tapped.
        for (int i = 1; i < boxes.Count; i++)
            if (boxes[i].Toggle.isOn != rarities.Contains(i)) Tap(boxes[i].Toggle);
        Press(popup, "buttonComfirm");
        // Confirm reloads the market with the new filter.
        Loaded(window, 0);
    }

    // ---- The market lists other players' heroes for rent; filters narrow it down, to nothing too ----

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

        // No MEGA hero is listed, so the list is empty and the warning shows in its place.
        Filter(window, 1); // MEGA only
        Assert.Empty(Cards(market));
        Assert.True(Overlay(market, "ObjectWarning").activeSelf);

        Filter(window, 5); // S, Jack's rarity
        Assert.Equal("Jack#" + listing.hero_id, HeroName(Assert.Single(Cards(market))));
        Assert.False(Overlay(market, "ObjectWarning").activeSelf);
    }

    // ---- A hero on the market is rented; the player's own hero is leased, rented by another player and recalled ----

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
        // 7 * 24 * 3600 = 604800 seconds; a minute of slack covers the time between the rent and
        // this check.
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
        // The popup was confirmed untouched, so these are the values it sends as they come:
        // owner's share 60, one day.
        Assert.Equal(("Listing", 60, 1), (own.state, own.profit_owner, own.period_time));

        // Another player rents it; the owner sees it rented out and recalls it.
        lock (TestHost.Server) (own.state, own.renter_id, own.end_at) = ("Rented", listing.owner_id, ServerState.Now + 24 * 3600);
        // Leaving the tab and coming back reloads it, so it shows the contract as now changed.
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
        // Me.id is read once ToMainMenu has logged in; the offer names this player, for 14 days,
        // owner's share 50.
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
        // The card was loaded before this, so the tap below acts on a listing that is gone.
        lock (TestHost.Server) RentingRoutes.Contracts.Remove(listing.id); // cancelled on the lessor's device
        Press(Action(card), "buttonRent");
        Confirm();
        // The confirm popup answered above closes; the one left open is the server's error.
        Assert.True(Until(() => UnityEngine.Object.FindObjectsOfType<ConfirmPopup>().Length == 1), "no error shown");
        Assert.Equal("This contract no longer exists", Confirm());
        Assert.Empty(RentingRoutes.Contracts);
    }

    // ---- The campaign guide runs step by step to its saved end, and is not shown again ----

    // The tutorial progress this device saved (a returning player's input).
    private static void Saved(params E_Tutorial[] done)
    {
        // Written before ToMainMenu, where the tutorial reads it as this device's progress.
        var saved = new UserTutorialSavedData();
        saved.tutIds.AddRange(done.Select(t => (int)t));
        LocalSaveManager.GetInstance().Save(saved);
    }

    [Fact]
    public void CampaignGuideRunsToItsSavedEndAndIsNotShownAgain()
    {
        // Tutorials 1 and 2 are saved as done, so the guide takes up at the campaign step,
        // Tutorial3.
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

        // Held over two frames, then released: one tap, which moves the hint to its next text.
        Input.SetMouseButton(0, true); // a tap anywhere
        EngineLoop.RunFrames(2);
        Input.SetMouseButton(0, false);
        Assert.Equal("Tap to play", chapterMask.txtDesc.text);
        // The step is saved only once play is tapped below.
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
        // A new TutorialSystem after Reset, so the checks below read the saved progress and not
        // leftover state.
        Assert.NotSame(tut, TutorialSystem.Instance);
        Assert.False(TutorialSystem.Instance.UITutorial.campaignFeatureTut.activeSelf);
        Assert.IsNotType<Tutorial3>(TutorialSystem.Instance.CurTutActive);
    }

    // ---- A new player's first run plays the intro, then the first battle, whose skip opens the main menu ----

    [Fact]
    public void FirstRunPlaysTheIntroAndTheFirstBattleWhoseSkipOpensTheMainMenu()
    {
        var loads = new List<(SceneNameType scene, int? dungeon)>();
        var tracked = new List<string>();
        // The dungeon is read as each load starts, since it is selected again later.
        Action<object> onLoad = o => loads.Add((((ISceneLoadParameters)o).SceneType, APIManager.Data.GameViewModel.SelectedDungeon?.ID));
        Action<object> onTrack = o => tracked.Add(((BaseAirBridgeEventData)o).eventName);
        APIEventManager.Dispatcher.RegisterListener(EventID.SceneStartLoading, onLoad);
        APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.AirBridgeEvent, onTrack);
        ToMainMenu(ignoreTutorial: false); // the start's player skips the intro and the battle
        // Removed before the asserts so no later load or event adds to these lists.
        APIEventManager.Dispatcher.RemoveListener(EventID.SceneStartLoading, onLoad);
        APIEventManager.TrackingDispatcher.RemoveListener(TrackingEventID.AirBridgeEvent, onTrack);

        // Loads before the campaign are skipped; from there come the campaign and then the main
        // menu, nothing else.
        Assert.Equal(new[] { SceneNameType.GamePlay_Campaign, SceneNameType.MainMenu }, loads.Select(l => l.scene).SkipWhile(s => s != SceneNameType.GamePlay_Campaign));
        Assert.Equal(999, loads.First(l => l.scene == SceneNameType.GamePlay_Campaign).dungeon); // the tutorial dungeon
        Assert.Contains("start_tutorial", tracked);
        Assert.Contains("complete_tutorial", tracked);
        var tut = TutorialSystem.Instance;
        Assert.False(tut.VideoIntro.gameObject.activeSelf);
        // Skipping saves all four steps as done.
        Assert.Equal(new[] { 1, 2, 3, 4 }, LocalSaveManager.GetInstance().LoadData<UserTutorialSavedData>("user_tutorial_key").tutIds);
        Assert.False(Field<Button>(tut, "btnSkip").gameObject.activeSelf);
        Assert.IsNotType<Tutorial2>(tut.CurTutActive);
    }

    // ---- Played as its steps ask, the skip never tapped: each hint moves on when the player does what it says, the
    // gate lets the hero through once the floor is cleared, the next floor is won, the reward shows and the main menu opens ----

    // The hint of the step that shows now: its mask, with that text.
    private static bool Hint(E_TutMask mask, string text)
    {
        var tut = TutorialSystem.Instance.UITutorial.dicTuts[mask];
        return tut.gameObject.activeSelf && tut.txtDesc.text == text;
    }

    // A finger pressed on a control and lifted, each in a frame of its own, while the screen takes input.
    private static void Press(Component control)
    {
        // There is no EventSystem while the screen is stilled, so a press waits for one first.
        Assert.True(Until(() => EventSystem.current != null), "the screen takes no input");
        var finger = new PointerEventData(EventSystem.current) { position = control.transform.position };
        // Press and release fall in separate frames, so the control sees a press before the
        // release.
        EventSystem.current.Press(control.gameObject, finger);
        EngineLoop.RunFrame();
        EventSystem.current.Release(finger);
        EngineLoop.RunFrame();
    }

    // A tap anywhere, once the screen takes input.
    private static void TapScreen()
    {
        Assert.True(Until(() => EventSystem.current != null), "the screen takes no input");
        Input.SetMouseButton(0, true);
        EngineLoop.RunFrame();
        Input.SetMouseButton(0, false);
        EngineLoop.RunFrame();
    }

    [Fact]
    public void FirstBattlePlayedAsItsStepsAskEndsThroughTheGateAndOpensTheMainMenu()
    {
        // As the start goes but for its skips: guest login, accept and tap to play; the intro video plays to its end.
        Start.Scenes.Install();
        UnityEngine.SceneManagement.SceneManager.LoadScene(nameof(SceneNameType.BeforeSplash));
        var login = Shown<LoginPanel>();
        Tap(Field<Button>(login, "btnLoginAsGuest"));
        Tap(Field<Button>(Field<GuestNoticePanel>(login, "panelGuestNotice"), "btnAccept"));
        Tap(Field<Button>(Shown<TapToPlayPanel>(), "btnTapToPlay"));
        var tut = TutorialSystem.Instance;

        // Up to 60, while the intro video plays to its end.
        Assert.True(Until(() => Hint(E_TutMask.Cirle_right, "Hold a direction button to move your hero"), 60), "no move step");
        var hud = CombatTests.Hud;
        Press(hud.MoveJoystick.transform.GetChild(0)); // the stick's background
        Assert.False(Hint(E_TutMask.Cirle_right, "Hold a direction button to move your hero"));
        // No monsters yet: they come once the hero walks to the tutorial's TriggerPos.
        Assert.Empty(CombatTests.Monsters());
        Assert.True(CombatTests.WalkTo(tut.TriggerPos.position, () => Hint(E_TutMask.Cirle_left, "Tap to shoot enemies")), "the monsters did not come");
        Press(hud.ShootJoystick);

        // Each skill step comes with the next wave and stills the screen until its hint shows.
        foreach (var (button, skill, text) in new[] {
            (hud.WeaponJoystick, "Grenade", "When activated, it throws a bomb that deals 200% damage to enemies caught in the explosion"),
            (hud.Skill1Joystick, "Fury Dash", "Fury Dash: Dash moves in the target direction and creates a streak of fire"),
            (hud.UltimateSkillJoystic, "Super Hero Landing", "Super Hero Landing: Creates an explosion that knocks out nearby enemies and increase in movement speed") })
        {
            // A wave is known by the EventSystem going away; the fight runs until then.
            Assert.True(CombatTests.Fight(() => EventSystem.current == null), "no wave for " + skill);
            Assert.True(Until(() => Hint(E_TutMask.Cirle_left, text)), "no step for " + skill);
            // Each button must carry the skill its hint names.
            Assert.Equal(skill, button.Spell.SpellData.Name);
            Press(button);
        }

        Assert.True(CombatTests.Fight(() => Hint(E_TutMask.Rect_bottom, "Move to gate to go next level")), "the floor was not cleared");
        TapScreen();
        var gate = MapController.Instance.ExitGate.ExitPoint.position;
        Assert.True(CombatTests.WalkTo(gate, () => Hint(E_TutMask.Rect_bottom, "Defeat  all enemies to clear the campaign")), "no second floor");
        TapScreen();
        Assert.True(tut.IsCompleteTut(E_Tutorial.Tutorial2));
        Assert.True(CombatTests.Fight(() => MapController.Instance.ExitGate.IsOpen), "the second floor was not cleared");
        Assert.True(CombatTests.WalkTo(gate, () => Visible<RewardHeroWindow>()), "the gate gave no reward");

        var reward = Shown<RewardHeroWindow>();
        Assert.Equal("Ryan", Text(reward, "txtName"));
        Assert.True(Until(() => reward.CanClose));
        Tap(Field<Button>(reward, "btnClose"));
        Assert.True(Until(Start.Program.MainMenuOpen, 60), "the main menu did not open");
        Assert.True(Until(() => tut.UITutorial.campaignFeatureTut.activeSelf), "the campaign guide did not show");
        // Only 1 and 2: the campaign guide, Tutorial3, shows but is not yet done.
        Assert.Equal(new[] { 1, 2 }, LocalSaveManager.GetInstance().LoadData<UserTutorialSavedData>("user_tutorial_key").tutIds);
    }

    // ---- The hero guide runs by the player's taps to its saved end; then the adventure guide leads to Adventure ----

    [Fact]
    public void HeroGuideRunsToItsSavedEndAndTheAdventureGuideOpensAdventure()
    {
        Saved(E_Tutorial.Tutorial1, E_Tutorial.Tutorial2, E_Tutorial.Tutorial3);
        LoginAsGuest();
        // (10, 0) for dungeon 1, against the last test's (9, 0) that leaves Adventure locked.
        // LoginAsGuest comes first so Me.id is known.
        lock (TestHost.Server) TestHost.Server.DungeonProgress[(Me.id, 1)] = (10, 0); // the jungle cleared: heroes and adventures unlocked
        var menu = ToMainMenu(ignoreTutorial: false);
        var tut = TutorialSystem.Instance;
        var ui = tut.UITutorial;
        Assert.True(Until(() => ui.heroIconFeatureTut.activeSelf), "the hero guide did not show");
        Assert.IsType<Tutorial4>(tut.CurTutActive);

        Tap(ui.bgr);
        Assert.False(ui.heroIconFeatureTut.activeSelf);
        Assert.True(Hint(E_TutMask.Rect_top_right, "Unlock the Hero feature"));
        Assert.True(ui.dicTuts[E_TutMask.Rect_top_right].txtOption.activeSelf);

        Tap(menu.btnHeroes);
        Assert.False(Hint(E_TutMask.Rect_top_right, "Unlock the Hero feature"));
        var roster = Shown<ListHeroWindow>();
        var details = HeroesInventoryTests.Details(roster, "Ryan");
        Assert.True(Until(() => Hint(E_TutMask.Rect_top_left, "Upgrade Hero to increase Power")), "no upgrade step");
        Tap(details.PosToggleUpgradeHero.GetComponent<Button>());
        Assert.True(Until(() => Hint(E_TutMask.Rect_top_left, "Tap to level up Hero")), "no level-up step");
        Tap(Field<LeanButton>(Shown<HeroUpgradeSheet>(), "btnLevelUp"));
        // Checked on the server, so the level-up reached it and not just the screen.
        Assert.True(Until(() => TestHost.Server.HeroesOf(Me).Single(h => h.ingame_id == 101001).level == 2), "the hero did not level up");
        Assert.True(Until(() => Hint(E_TutMask.Rect_top_left, "Hero Inventory")), "no inventory step");
        Tap(details.PosToggleInventory.GetComponent<Button>());
        Assert.True(Until(() => Hint(E_TutMask.Rect_top_left, "Equip new item to increase Power")), "no equip step");
        Tap(Shown<HeroInventorySheet>().SecondEquip);
        Assert.True(Until(() => tut.IsCompleteTut(E_Tutorial.Tutorial4)), "the hero guide did not end");
        Assert.Equal(new[] { 1, 2, 3, 4 }, LocalSaveManager.GetInstance().LoadData<UserTutorialSavedData>("user_tutorial_key").tutIds);

        // Back on the main menu, the adventure guide points at Adventure, which opens.
        Tap(Field<Button>(details, "buttonClose"));
        Tap(Field<Button>(roster, "buttonClose"));
        Assert.True(Until(() => ui.adventureFeatureTut.activeSelf), "the adventure guide did not show");
        Tap(ui.bgr);
        Assert.True(Hint(E_TutMask.Rect_top_left, "Adventure"));
        Tap(menu.btnAdventure);
        Assert.False(Hint(E_TutMask.Rect_top_left, "Adventure"));
        // There it points at the first mode, then at the tower's Challenge, and is saved as complete.
        var adventure = Shown<AdventureWindow>();
        Assert.True(Until(() => Hint(E_TutMask.Rect_top_right, "Select adventure mode")), "no mode step");
        Tap(adventure.GetFirstButtonMode());
        Assert.True(Until(() => Hint(E_TutMask.Rect_top_left, "Click to play adventure mode")), "no challenge step");
        // Tutorial5 is saved once the challenge step shows, before anything is tapped there.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, LocalSaveManager.GetInstance().LoadData<UserTutorialSavedData>("user_tutorial_key").tutIds);
    }

    // Before the jungle is cleared Adventure stays locked, and its guide does not point at it.
    [Fact]
    public void AdventureGuideWaitsUntilAdventureOpens()
    {
        Saved(E_Tutorial.Tutorial1, E_Tutorial.Tutorial2, E_Tutorial.Tutorial3, E_Tutorial.Tutorial4);
        LoginAsGuest();
        lock (TestHost.Server) TestHost.Server.DungeonProgress[(Me.id, 1)] = (9, 0);
        var menu = ToMainMenu(ignoreTutorial: false);
        // An absence cannot be waited for, so a fixed ten frames pass before each check.
        EngineLoop.RunFrames(10);
        Assert.False(TutorialSystem.Instance.UITutorial.adventureFeatureTut.activeSelf);
        Tap(menu.btnAdventure);
        EngineLoop.RunFrames(10);
        Assert.False(Visible<AdventureWindow>());
    }
}
