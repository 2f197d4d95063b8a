/*
 * These tests drive PvP matchmaking from the main menu against the test server. The local player
 * goes through the menu, the arena window and the matchmaking panel. A second guest,
 * `OtherDevice`, queues directly over its own `MatchMakingSocketController`. One test checks that
 * two queued players produce one betting match whose room reaches both clients and that the PvP
 * arena scene is requested. The other checks that leaving the panel empties the queue, so a later
 * player waits alone.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using Game.UI;
using UnityEngine;
using Xunit;
using static TestHost;
using Button = UnityEngine.UI.Button;

// PvP matchmaking from the main menu's PvP button. This player queues through the game's matchmaking panel; a second
// player (another device, logged in as its own guest) queues through the same socket controller its game uses.
public class MatchMakingTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so `Begin` and the scene install run before every
    /// test.
    /// </summary>
    public MatchMakingTests()
    {
        Begin();
        Start.Scenes.Install();
    }

    [Fact]
    public void FightQueuesThePlayerAndASecondPlayerMakesTheMatchThatLoadsThePvpArena()
    {
        var menu = ToMainMenu();
        // The rival queues with betting on and waits alone, shown as "1/2", before the local
        // player joins.
        var other = new OtherDevice("101002", "231001", true);
        Assert.True(Until(() => other.Found == "1/2"), "the other player is not queued");
        SceneNameType? requested = null;
        // The listener keeps the last requested scene type, so the final check sees the most
        // recent scene load.
        APIEventManager.Dispatcher.RegisterListener(EventID.SceneStartLoading, e => requested = ((SceneLoadParameters)e).SceneType);

        Tap(Field<Button>(menu, "buttonPvp"));
        var arena = Shown<ArenaWindow>();
        // Without this toggle the player queues with betting off, as the second test's queue check
        // shows, and would not meet the betting rival.
        Tap(Field<Doozy.Runtime.UIManager.Components.UIToggle>(arena, "toggleCompetitor"));
        Tap(Field<Doozy.Runtime.UIManager.Components.UIButton>(arena, "buttonFight"));
        var matchMaking = Shown<MatchMakingPanel>();

        Assert.True(Until(() => APIManager.Data.ArenaViewModel.roomConnectData != null), "no match was made");
        Assert.True(Until(() => Text(matchMaking, "textPlayerFound") == "Player found 2/2"));
        var match = Server.Matches.Values.Single();
        Assert.True(match.has_betting);
        // The rival queued first and is expected first. Each entry pairs a user id with the hero
        // and weapon that player sent.
        Assert.Equal(new[] { (other.Id, "101002", "231001"), (Me.id, "101001", "201001") }, match.players.Select(p => (p.user_id, p.hero, p.weapon)));
        var room = APIManager.Data.ArenaViewModel.roomConnectData;
        // The room is expected on loopback, on the port of the configured matchmaking dev URL.
        Assert.Equal((match.id, "127.0.0.1", new System.Uri(APIManager.Config.matchMaking.devUrl).Port), (room.gameId, room.host, room.port));
        Assert.True(Until(() => other.Match != null), "the other player was not told");
        Assert.Equal((room.gameId, room.host, room.port), (other.Match.match_id, other.Match.host, other.Match.port));

        Assert.True(Until(() => requested == SceneNameType.Gameplay_PvpArena), "the PvP arena was not asked for");
        Assert.False(matchMaking.gameObject.activeInHierarchy);
        other.Leave();
    }

    [Fact]
    public void APlayerWhoLeavesTheQueueIsNotMatched()
    {
        var menu = ToMainMenu();
        Tap(Field<Button>(menu, "buttonPvp"));
        Tap(Field<Doozy.Runtime.UIManager.Components.UIButton>(Shown<ArenaWindow>(), "buttonFight"));
        var matchMaking = Shown<MatchMakingPanel>();
        Assert.True(Until(() => Text(matchMaking, "textPlayerFound") == "Player found 1/2"), "the player is not queued");

        // The exit button backs out of the matchmaking view: the game leaves the queue, and the next player waits alone.
        Tap(Field<Doozy.Runtime.UIManager.Components.UIButton>(matchMaking, "buttonExit"));
        Assert.False(matchMaking.gameObject.activeInHierarchy);
        // The queues are keyed by the betting flag. This player never ticked the competitor
        // toggle, so it sat in the non-betting queue.
        Assert.True(Until(() => Server.ArenaQueues[false].Count == 0), "the player is still queued");
        // The rival uses the same hero pair and betting flag the player had. Seeing only "1/2"
        // proves the player who left is no longer counted.
        var other = new OtherDevice("101001", "201001", false);
        Assert.True(Until(() => other.Found == "1/2"), "the other player is not queued");
        Assert.Empty(Server.Matches);
        Assert.Null(APIManager.Data.ArenaViewModel.roomConnectData);
        other.Leave();
    }


    // A second player's game on another device: its own guest login, queued through the game's socket controller.
    private class OtherDevice
    {
        public readonly int Id;
        /// <summary>
        /// Both fields are written by socket event handlers and polled by `Until` in the tests.
        /// `volatile` keeps each read current.
        /// </summary>
        public volatile string Found;
        public volatile MatchCreateData Match;
        private readonly MatchMakingSocketController socket = new MatchMakingSocketController();

        public OtherDevice(string hero, string weapon, bool betting)
        {
            var login = Run(APIGame.LoginAsGuest("device-of-the-rival"));
            Id = Server.PlayerByToken(login.access_token).id;
            // The betting flag travels as "True" or "False" from `bool.ToString`.
            socket.Open(APIManager.Config.matchMaking.GetFinalSocketUrl(APIManager.Config.Environment), login.access_token,
                new Dictionary<string, string> { { "hero", hero }, { "weapon", weapon }, { "has_betting", betting.ToString() } });
            // The handlers are attached before `Connect`, so no early queue or match event is
            // missed.
            socket.Socket.On("queue:player_changes", r => { var d = r.GetValue<QueuePlayerChangeData>(); Found = d.current + "/" + d.max; });
            socket.Socket.On("match:created", r => Match = r.GetValue<MatchCreateData>());
            socket.Connect();
        }

        /// <summary>
        /// Each test calls this at its end to close the rival's socket.
        /// </summary>
        public void Leave() => socket.Close();
    }
}
