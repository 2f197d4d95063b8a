using System;
using System.Linq;
using CombatSystem.GamePlay;
using GameServer;
using UnityEngine;
using Xunit;
using static CombatTests;
using static TestHost;
using Button = UnityEngine.UI.Button;
using Object = UnityEngine.Object;

// The events' and leaderboards' screens from the main menu, played by tapping; other players on a
// leaderboard are the server stand-in's state.
public class EventsLeaderboardTests
{
    public EventsLeaderboardTests() => Begin();

    // ---- A race from the race popup; its leaderboard page ranks the players; once the event ends, its reward is claimed once ----

    [Fact]
    public void RaceIsRankedAndItsRewardIsClaimedOnceTheEventEnds()
    {
        // A higher floor ranks above a faster time: floor 3 in 120 ranks above floor 1 in 60.
        Rival("Ann", PlayRoutes.RaceEventId, floor: 3, time: 120);
        Rival("Bob", PlayRoutes.RaceEventId, floor: 1, time: 60);
        // A named account, not a guest: guests cannot race (see the next test).
        var menu = ToMainMenu(miraiId: "racer@petopia.io");
        Tap(Field<Button>(menu, "buttonRacingEvent"));
        var popup = Shown<RacingEventPopup>();
        menu = Race(Field<Button>(Field<RacingEventMainPanel>(popup, "panelMain"), "btnLetGo"));

        // Back in the main menu, the race button opens the leaderboard page: the player is third.
        Tap(Field<Button>(menu, "buttonRacingEvent"));
        var board = Shown<RacingEventLeaderboardPanel>();
        Lists(board, "Ann", "Bob", Me.DisplayName);

        // He races again; meanwhile the event ends. The race button now opens the result page, where he claims once.
        menu = Race(Field<Button>(board, "btnPlay"), () => Server.EventsEnd = ServerState.Now - 1);
        Tap(Field<Button>(menu, "buttonRacingEvent"));
        var result = Shown<RacingEventResultPanel>();
        Lists(result, "Ann", "Bob", Me.DisplayName);
        int gems = Me.gem;
        Tap(Field<Button>(result, "btnClaim"));
        // The claim button hides once the claim is done, which keeps a second claim from being
        // made.
        Assert.True(Until(() => !Field<Button>(result, "btnClaim").gameObject.activeSelf));
        Assert.Equal(gems + 100, Me.gem);
        // The claim is recorded under "event:" plus the event id.
        Assert.Contains("event:" + PlayRoutes.RaceEventId, Me.Claimed);
    }

    [Fact]
    public void GuestCannotStartARace()
    {
        // No account id: a guest login.
        var menu = TestHost.ToMainMenu();
        Tap(Field<Button>(menu, "buttonRacingEvent"));
        Tap(Field<Button>(Field<RacingEventMainPanel>(Shown<RacingEventPopup>(), "panelMain"), "btnLetGo"));
        // Frames are given to a start that should not happen, before checking that nothing
        // started.
        EngineLoop.RunFrames(100);
        Assert.Empty(Server.Games);
        Assert.Null(GameController.Instance);
    }

    // ---- A monster-defeat event of adventure runs is joined on its card; the slimes a tower run fells count; its leaderboard ranks the hunters ----

    [Fact]
    public void MonsterDefeatIsJoinedItsKillsCountedAndItsLeaderboardShown()
    {
        Hunter("Ann", 9);
        Hunter("Bob", 1);
        var menu = ToMainMenu(miraiId: "hunter@petopia.io");
        Server.DungeonProgress[(Me.id, 1)] = (10, 10); // he has cleared the jungle: the tower is open to him
        Tap(Field<Button>(menu, "buttonMonsterDefeat"));
        var card = Shown<ItemUIMonsterDefeat>();
        Assert.Equal("Defeat as many jungle monsters as you can in adventure runs.", Text(card, "txtGuideInfo"));
        Tap(Field<Lean.Gui.LeanButton>(card, "btnJoin"));
        Assert.Equal("Are you sure you want to join the Jungle Defeat mission", Confirm());
        Assert.True(Until(() => Server.MonsterKills[PlayRoutes.MonsterEventId].ContainsKey(Me.id)), "not joined");

        // Back in the main menu, a tower floor: the in-game bar counts the slimes he fells, and the server gets them.
        Back();
        Tap(Shown<MainMenuWindow>().btnAdventure);
        Tap(Field<System.Collections.Generic.List<Button>>(Shown<AdventureWindow>(), "buttonModes")[0]);
        Tap(Shown<AdventureDetailLayout1>().ButtonChallenge);
        Assert.True(Until(() => Visible<BuffSelectingWindow>(), 60), "no starter buff to pick");
        Pick("Swift");
        var bar = Shown<ItemUIBarMonsterKilled>();
        // The bar shows 0 first, so the kills read later are counted from the start of this run.
        Assert.True(Until(() => Text(bar, "txtKilled") == "0"), "the kill bar does not show");
        Assert.True(Fight(() => Visible<AdventureGameResultWindow>()), "the floor was not cleared");
        int kills = int.Parse(Text(bar, "txtKilled"));
        Assert.True(kills > 1);
        // The server's count must equal the bar exactly, not merely be positive.
        Assert.True(Until(() => Server.MonsterKills[PlayRoutes.MonsterEventId][Me.id] == kills), "the kills did not reach the event");

        // Home, and meanwhile the event ends: its card shows his kills; its leaderboard ranks him between the two others,
        // and there he claims the second rank's reward, once.
        Tap(Field<Button>(Shown<AdventureGameResultWindow>(), "buttonHome"));
        Shown<AdventureDetailLayout1>(); // the run leads back to the tower, and on back to the adventures and the main menu
        Back();
        Shown<AdventureWindow>();
        Back();
        // Set after the run so the kills are posted while the event is still open.
        Server.EventsEnd = ServerState.Now - 1;
        Tap(Field<Button>(Shown<MainMenuWindow>(), "buttonMonsterDefeat"));
        card = Shown<ItemUIMonsterDefeat>();
        Assert.True(Until(() => Text(card, "txtKillValue") == "x" + kills), "the card does not show his kills");
        Assert.Equal("The event has ended", Text(card, "txtBtnJoinDisActive"));
        Tap(card.transform.Find("btnLeaderboard").GetComponent<Button>());
        var board = Shown<MonsterLeaderboardPopup>();
        var scroller = Field<EnhancedUI.EnhancedScroller.EnhancedScroller>(board, "scroller");
        Func<string[]> rows = () => scroller.Container.GetComponentsInChildren<ItemUIMonsterLeaderboard>().Select(r => Text(r, "txtUsername") + " " + Text(r, "txtMonsterKilled")).ToArray();
        // Ranked by kills, most first, which puts the player between 9 and 1.
        var expected = new[] { "Ann x9", $"{Me.DisplayName} x{kills}", "Bob x1" };
        // Until waits for the rows to fill. The Assert that follows reports the actual rows if
        // they never match.
        Until(() => rows().SequenceEqual(expected));
        Assert.Equal(expected, rows());
        int gems = Me.gem;
        var claim = Field<Lean.Gui.LeanButton>(board, "btnClaim");
        Tap(claim);
        Shown<RewardCollectedPopup>();
        Assert.Equal(gems + 50, Me.gem);
        // After the claim the button stays visible but is disabled and relabelled.
        Assert.False(claim.interactable);
        Assert.Equal("Claimed", claim.transform.GetChild(1).GetComponent<TMPro.TMP_Text>().text);
    }

    // ---- Once the world boss season has ended, the world boss button shows the player's ranking reward; he claims it ----

    [Fact]
    public void EndedWorldBossSeasonShowsTheRankingRewardAndItIsClaimed()
    {
        // Set before the menu opens, so the world boss button already sees the ended season.
        Server.EventsEnd = ServerState.Now - 1; // the season has ended (it shows a day longer)
        var menu = ToMainMenu(miraiId: "champion@petopia.io");
        int jack = Server.WorldBosses.Single(b => b.name == "Jack").id;
        var ann = Other("Ann");
        // Damage 8000 against 5000 makes the player second.
        Server.WorldBossDamage[jack] = new System.Collections.Generic.Dictionary<int, (int, int)>
            { [ann.id] = (8000, Server.HeroesOf(ann).First().id), [Me.id] = (5000, Server.HeroesOf(Me).First().id) };

        Tap(Field<Button>(Field<WorldBossButton>(menu, "buttonWorldBoss"), "button"));
        var popup = Shown<EventLeaderboardRewardPopup>();
        Assert.Equal(("World Boss/ Jack", "2", Me.DisplayName, "Claim (1)"), (Text(popup, "textTitle"), Text(popup, "textRank"), Text(popup, "textTargetName"), Text(popup, "textClaim")));
        var rows = Field<Transform>(popup, "contentHolder").GetComponentInChildren<WorldBossPersonalLeaderboardScrollView>().Parameters.Content;
        // Rows with alpha 0 are hidden and not counted as listed players.
        Assert.True(Until(() => rows.GetComponentsInChildren<WorldBossPersonalLeaderboardBrowserItem>()
            .Where(r => Field<CanvasGroup>(r, "canvasGroup").alpha > 0).Select(r => Text(r, "textUsername")).SequenceEqual(new[] { "Ann", Me.DisplayName })),
            "the ranking does not show");

        int gems = Me.gem;
        Tap(Field<Button>(popup, "buttonClaim"));
        Shown<RewardCollectedPopup>();
        Assert.Equal((gems + 100, 10), (Me.gem, Me.GuildTrophy)); // the second rank's gems and trophies
        Assert.Contains("wb-personal:" + jack, Me.Claimed);
    }

    // ---- Once a monster-defeat event has ended, the main menu shows its ranking reward; the player claims it ----

    [Fact]
    public void EndedMonsterDefeatShowsItsRankingRewardInTheMainMenu()
    {
        Hunter("Ann", 9);
        Server.EventsEnd = ServerState.Now - 1;
        var menu = ToMainMenu(miraiId: "hunter@petopia.io");
        // Four kills against the other hunter's nine makes him second.
        Server.MonsterKills[PlayRoutes.MonsterEventId][Me.id] = 4; // he had joined and felled four slimes before the end

        // He looks at the event, goes back, and opens and closes the race popup: the main menu, shown again, shows the reward.
        Tap(Field<Button>(menu, "buttonMonsterDefeat"));
        Assert.True(Until(() => Text(Shown<ItemUIMonsterDefeat>(), "txtBtnJoinDisActive") == "The event has ended"));
        Back();
        // With the events ended, the race button opens the result panel, and closing it returns to
        // the main menu.
        Tap(Field<Button>(Shown<MainMenuWindow>(), "buttonRacingEvent"));
        Tap(Field<Button>(Shown<RacingEventResultPanel>(), "btnClose"));
        var popup = Shown<EventLeaderboardRewardPopup>();
        Assert.True(Until(() => Text(popup, "textRank") == "2"), "his rank does not show"); // once the event's ranking is fetched
        Assert.Equal(("Monster Defeat", Me.DisplayName), (Text(popup, "textTitle"), Text(popup, "textTargetName")));
        var rows = Field<Transform>(popup, "contentHolder").GetComponentInChildren<EnhancedUI.EnhancedScroller.EnhancedScroller>().Container;
        Assert.True(Until(() => rows.GetComponentsInChildren<ItemUIMonsterLeaderboard>().Select(r => Text(r, "txtUsername")).SequenceEqual(new[] { "Ann", Me.DisplayName })),
            "the ranking does not show");

        int gems = Me.gem;
        Tap(Field<Button>(popup, "buttonClaim"));
        Shown<RewardCollectedPopup>();
        // This event's second rank pays 50 gems and 5 trophies, against 100 and 10 for the world
        // boss.
        Assert.Equal((gems + 50, 5), (Me.gem, Me.GuildTrophy)); // the second rank's gems and trophies
        Assert.Contains("event:" + PlayRoutes.MonsterEventId, Me.Claimed);
    }

    // ---- The personal leaderboard ranks the players; a row shows that player ----

    [Fact]
    public void PersonalLeaderboardRanksThePlayersAndShowsTheOneTapped()
    {
        // Dungeon 2 floor 3 ranks above dungeon 1 floor 6, which ranks above dungeon 1 floor 2:
        // the dungeon counts before the floor.
        Climber("Ann", dungeon: 2, floor: 3);
        Climber("Bob", dungeon: 1, floor: 2);
        var menu = ToMainMenu(miraiId: "leader@petopia.io");
        Server.DungeonProgress[(Me.id, 1)] = (6, 0); // he has cleared six floors of the jungle
        Tap(Field<Button>(menu, "buttonLeaderboard"));
        var board = Field<CampaignLeaderboard>(Shown<PersonalLeaderboardWindow>(), "leaderboardCampaign");
        var content = Field<LeaderboardCampaignBrowserScrollView>(board, "scrollView").Parameters.Content;
        Func<string[]> rows = () => content.GetComponentsInChildren<PersonalLeaderBoardCampaignItem>().Select(r => Text(r, "textUserName")).ToArray();
        var expected = new[] { "Ann", Me.DisplayName, "Bob" };
        Until(() => rows().SequenceEqual(expected));
        Assert.Equal(expected, rows());

        // His own row shows first in the player panel; tapping Ann's row shows her there, with her rank.
        var panel = Field<UserInfoViewPanel>(board, "userInfoViewPanel");
        Assert.Equal(Me.DisplayName, Text(panel, "textUserName"));
        // Row 0 is the top of the board.
        Tap(Field<Button>(content.GetComponentsInChildren<PersonalLeaderBoardCampaignItem>()[0], "button"));
        Assert.Equal("Ann", Text(panel, "textUserName"));
        Assert.Equal("Hi! I'm Ann.", Field<TMPro.TMP_InputField>(panel, "inputDescription").text);
        Assert.Equal("Cup1", Field<UnityEngine.UI.Image>(Field<RankComponent>(panel, "rankComponent"), "imageRank").sprite.name, ignoreCase: true);
    }

    // ---- The way there ----

    // Another player, renamed so in his game (the profile panel sets the nickname).
    private static GameServer.Player Other(string name)
    {
        var p = Server.NewPlayer(null, null);
        p.extra_data.nickname = name;
        return p;
    }

    // Another player, with his best run in the event.
    internal static void Rival(string name, string eventId, int floor, int time)
    {
        var p = Other(name);
        // The score table for the event is created on first use.
        if (!Server.EventScores.TryGetValue(eventId, out var scores)) Server.EventScores[eventId] = scores = new System.Collections.Generic.Dictionary<int, (int, int, string)>();
        scores[p.id] = (floor, time, "101001");
    }

    // The header bar's back button.
    internal static void Back() => Tap(Field<HeaderBarComponent>(Shown<HeaderBarPanel>(), "headerBarComponent").BtnBack);

    // Another player who has joined the monster-defeat event and felled that many slimes.
    private static void Hunter(string name, int kills)
    {
        var p = Other(name);
        // Like Rival, the kill table for the event is created on first use.
        if (!Server.MonsterKills.TryGetValue(PlayRoutes.MonsterEventId, out var all)) Server.MonsterKills[PlayRoutes.MonsterEventId] = all = new System.Collections.Generic.Dictionary<int, int>();
        all[p.id] = kills;
    }

    // Another player, with his best floor in the campaign.
    private static void Climber(string name, int dungeon, int floor)
    {
        var p = Other(name);
        Server.DungeonProgress[(p.id, dungeon)] = (floor, 0);
    }

    // Taps the button that starts a race; the hero walks into the hole and falls; the result's Home button leads back
    // to the main menu (after the given change of the world, if any).
    private static MainMenuWindow Race(Button start, Action meanwhile = null)
    {
        Tap(start);
        // The race is waited for until its controller reaches WaitForStart, not just until a
        // controller exists.
        Assert.True(Until(() => GameController.Instance is EventRaceGameController c && c.GameControllerStates.CurrentStates == GameStates.WaitForStart, 60), "the race did not start");
        // The walk goes to the hole's trigger, and falling in is what ends the race.
        Assert.True(WalkTo(Object.FindObjectOfType<DeadObstacleTrigger>().transform.position, () => Visible<RacingEventGameResultWindow>()), "the race did not end");
        // Runs after the result window shows and before Home, so the change takes effect before
        // the menu loads again.
        meanwhile?.Invoke();
        Tap(Field<Button>(Shown<RacingEventGameResultWindow>(), "buttonHome"));
        return Shown<MainMenuWindow>();
    }

    // An event page lists these players' rows, top first.
    internal static void Lists(Component page, params string[] names)
    {
        var part = Field<EventLeaderboardPart>(Field<LeaderboardExtraData>(page, "leaderboardExtraData"), "eventLeaderBoardPart");
        Func<string[]> rows = () => Field<EnhancedUI.EnhancedScroller.EnhancedScroller>(part, "scroller").Container.GetComponentsInChildren<RacingEventRank>().Select(r => Text(r, "txtPlayerName")).ToArray();
        // Until waits for the list to fill. The Assert that follows reports the actual rows if
        // they never match.
        Until(() => rows().SequenceEqual(names));
        Assert.Equal(names, rows());
    }
}
