using System.Collections.Generic;
using System.Linq;
using CombatSystem.GamePlay;
using UnityEngine;
using Xunit;
using static CombatTests;
using static TestHost;
using Object = UnityEngine.Object;

// Adventure runs from the main menu's Adventure button to their result: a tower floor (layout 1) and a timed
// challenge (layout 2), played as the player does, through the server stand-in.
public class AdventureRunTests
{
    /// <summary>
    /// Key of the tower dungeon in the server's floor progress, paired with the player's id.
    /// </summary>
    private const int Tower = GameServer.PlayRoutes.TowerDungeon;

    public AdventureRunTests()
    {
        Begin();
        Start.Scenes.Install();
    }

    // ---- A tower floor: challenge, starter buff, waves, victory; the server keeps the floor and pays its first clear ----

    [Fact]
    public void TowerFloorIsClearedAfterAStarterBuffAndPaysItsFirstClearReward()
    {
        var layout = OpenAdventure<AdventureDetailLayout1>(JungleClearedMainMenu(), 0);
        // Taken before the tap, so the challenge's cost and the first clear's pay are checked as
        // differences: energy −5, gems +20, gold +10.
        int energy = Me.energy, gold = Me.gold, gems = Me.gem;
        Tap(layout.ButtonChallenge);
        AdventureGameController game = null;
        // The game scene loads first, so this wait gets the larger limit. The assignment inside
        // the condition keeps the controller for the checks that follow.
        Assert.True(Until(() => (game = GameController.Instance as AdventureGameController) != null && Visible<BuffSelectingWindow>(), 60), "no starter buff to pick");
        Assert.Equal(energy - 5, Me.energy);
        Assert.Equal(1, game.DungeonPlayerSession.CurrentDungeonFloor);

        Pick("Swift");
        Assert.True(Until(() => game.GameControllerStates.CurrentStates == GameStates.WaitForStart && Visible<InGameWindow>()), "the run did not start");
        // Picking Swift leaves exactly one collected buff, with id 3.
        Assert.Equal(new[] { 3 }, game.DungeonPlayerSession.CollectedBuffs.Select(b => b.BuffID));

        Assert.True(Fight(() => Visible<AdventureGameResultWindow>()), "the floor was not cleared");
        var result = Object.FindObjectOfType<AdventureGameResultWindow>();
        Assert.Equal("Victory", Text(result, "textGameResult"));
        // The retry button stays active after the victory.
        Assert.True(Field<UnityEngine.UI.Button>(result, "buttonRetry").gameObject.activeSelf, "no retry while plays remain");
        // The claim reaches the server after the result shows, so the progress is read only once
        // rewardClaimed reads 1.
        Assert.True(Until(() => Server.DungeonProgress.TryGetValue((Me.id, Tower), out var p) && p.rewardClaimed == 1), "the first clear was not claimed");
        // The pair is (floors cleared, reward claimed). One floor cleared and its reward claimed
        // gives (1, 1).
        Assert.Equal((1, 1), Server.DungeonProgress[(Me.id, Tower)]);
        Assert.Equal(gems + 20, Me.gem);
        Assert.Equal(gold + 10, Me.gold);
    }

    // ---- A timed trial: skills locked, cleared within the limit; the server ranks the time it took (and counts the
    // slimes it fells for the monster-defeat event he has joined) ----

    [Fact]
    public void TrialIsClearedWithinItsTimeLimitAndTheServerRanksItsTime()
    {
        // Mode 1 is the second mode button, which opens the layout-2 detail. The event entry lets
        // the run's kills be counted.
        var layout = OpenAdventure<AdventureDetailLayout2>(JungleClearedMainMenu(joinedMonsterDefeat: true), 1);
        var info = Field<AdventureFloorInfo2>(layout, "info");
        Assert.True(Until(() => Text(info, "txtTitle") == "Trial 1"), "the trial is not shown");
        int energy = Me.energy;
        Tap(Field<UnityEngine.UI.Button>(info, "btnChallenge"));
        AdventureMode2GameplayController game = null;
        Assert.True(Until(() => (game = GameController.Instance as AdventureMode2GameplayController) != null
            && game.GameControllerStates.CurrentStates == GameStates.WaitForStart && Visible<InGameWindow>(), 60), "the trial did not start");
        Assert.Equal(energy - 5, Me.energy);

        Assert.True(Fight(() => Visible<AdventureV2GameResultWindow>()), "the trial was not cleared");
        var result = Object.FindObjectOfType<AdventureV2GameResultWindow>();
        Assert.Equal("Victory", Text(result, "textGameResult"));
        var record = Server.AdventureRanks[GameServer.PlayRoutes.TrialId][Me.id];
        // The ranked time is at least 1 and no more than the trial's limit.
        Assert.InRange(record.time, 1, GameServer.PlayRoutes.TrialTimeLimit);
        Assert.Equal(1, game.Rank);
        Assert.Equal("1", Text(result, "txtChallenge"));
        // The event entry starts at 0, so more than one means several kills were counted.
        Assert.True(Server.MonsterKills[GameServer.PlayRoutes.MonsterEventId][Me.id] > 1, "the trial's kills did not reach the event");
    }

    // ---- The way there ----

    // A returning player who has cleared the jungle (dungeon 1's ten floors), which unlocks the adventures; he may have
    // joined the monster-defeat event.
    private static MainMenuWindow JungleClearedMainMenu(bool joinedMonsterDefeat = false)
    {
        LoginAsGuest();
        // (10, 10): all ten floors of dungeon 1 cleared and their reward claimed. This is what
        // unlocks the adventures.
        lock (Server) Server.DungeonProgress[(Me.id, 1)] = (10, 10);
        // An entry at 0 marks him as joined, with kills counted from zero.
        if (joinedMonsterDefeat) lock (Server) Server.MonsterKills[GameServer.PlayRoutes.MonsterEventId] = new Dictionary<int, int> { [Me.id] = 0 };
        return ToMainMenu();
    }

    // The Adventure button, then the adventure's mode button: its detail layout, open.
    private static T OpenAdventure<T>(MainMenuWindow menu, int mode) where T : Component
    {
        Tap(menu.btnAdventure);
        // Index 0 opens the tower (layout 1), index 1 the timed trial (layout 2).
        Tap(Field<List<UnityEngine.UI.Button>>(Shown<AdventureWindow>(), "buttonModes")[mode]);
        return Shown<T>();
    }
}
