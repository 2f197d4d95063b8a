using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Mirai;
using UnityEngine;
using Xunit;
using static CombatTests;
using static TestHost;
using Object = UnityEngine.Object;

// A survival run and a world boss fight, each started from its launcher in the main menu and played to
// its result, which reaches the server stand-in (the guild boss fight is GuildTests').
public class BossSurvivalRunTests
{
    public BossSurvivalRunTests()
    {
        Begin();
        Start.Scenes.Install();
        // A fresh game process: SdkGuildHelper's caches (guilds, users, configs) start empty.
        foreach (var f in typeof(SdkGuildHelper).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
            (f.GetValue(null) as System.Collections.IDictionary)?.Clear();
    }

    // ---- The survival run from the main menu's survival popup; its time goes to the event, whose leaderboard page ranks it ----

    [Fact]
    public void SurvivalRunEndsWhenTheHeroFallsAndIsRankedByFloorsSurvived()
    {
        // The two rivals sit on either side of the hero's one floor: 3 > 1 > 0. The run should
        // rank between them.
        EventsLeaderboardTests.Rival("Ann", GameServer.PlayRoutes.SurvivalEventId, floor: 3, time: 400);
        EventsLeaderboardTests.Rival("Bob", GameServer.PlayRoutes.SurvivalEventId, floor: 0, time: 30);
        var menu = TestHost.ToMainMenu(miraiId: "survivor@petopia.io");
        Tap(Field<UnityEngine.UI.Button>(menu, "buttonSurvival"));
        var intro = Field<SurvivalEventMainPanel>(Shown<SurvivalEventWindow>(), "panelMain");
        Tap(Field<UnityEngine.UI.Button>(intro, "btnLetGo"));
        Assert.True(Until(() => GameController.Instance is SurvivalGameController, 60), "the survival run did not start");
        var game = (SurvivalGameController)GameController.Instance;

        // Three starter buffs first; then the waves go on past the map's two, each scaled by the survival config (+50 % a wave).
        var buffs = PickStarterBuffs(game);
        Assert.Equal(new[] { "Power Up", "Swift", "Vitality" }, buffs.OrderBy(n => n));
        // CurrentWave counts from 0, so 2 is the third wave, the first one past the map's two.
        Assert.True(Fight(() => game.DungeonPlayerSession.CurrentWave == 2), "no third wave");
        Func<IAttackableUnit, float> hp = m => m.Stats.GetBaseStat(BaseStatDefinitions.hp).BaseValue;
        // The scaling may land after the spawn. This waits until every monster is above the base
        // 100, so a wave isn't read before it is scaled.
        Assert.True(Until(() => Monsters().Count > 0 && Monsters().All(m => hp(m) > 100)), "the third wave was not scaled");
        // Third wave, index 2: 100 × (1 + 2 × 0.5) = 200 hp, compared to 3 decimal places.
        Assert.All(Monsters(), m => Assert.Equal(100 * (1 + 2 * 0.5f), hp(m), 3));

        // The hero walks into the hole, declines the revive: the run's time goes to the event, and the result shows.
        var hole = Object.FindObjectOfType<DeadObstacleTrigger>().transform.position;
        Assert.True(WalkTo(hole, () => Visible<ReviveHeroWindow>()), "the revive offer did not show");
        Tap(Field<UnityEngine.UI.Button>(Object.FindObjectOfType<ReviveHeroWindow>(), "buttonCancel"));
        var result = Shown<RacingEventGameResultWindow>();
        Assert.True(Until(() => Server.EventScores.TryGetValue(GameServer.PlayRoutes.SurvivalEventId, out var s) && s.ContainsKey(Me.id)), "no score reached the event");
        var score = Server.EventScores[GameServer.PlayRoutes.SurvivalEventId][Me.id];
        // The server keeps the run's TimeFinish cut to a whole number, so it must equal the game's
        // own record cast the same way.
        Assert.Equal((1, (int)game.GameRecordController.TimeFinish, "101001"), (score.floor, score.time, score.hero));
        // The cast truncates, so a run shorter than a second would be sent as 0.
        Assert.True(score.time > 0);

        // Home; the survival button now opens the leaderboard page, which ranks the run between the two others.
        Tap(Field<UnityEngine.UI.Button>(result, "buttonHome"));
        Tap(Field<UnityEngine.UI.Button>(Shown<MainMenuWindow>(), "buttonSurvival"));
        // Listed from most floors to fewest: the one with 3, then the hero with 1, then the one
        // with 0.
        EventsLeaderboardTests.Lists(Shown<SurvivalEventLeaderboardPanel>(), "Ann", Me.DisplayName, "Bob");
    }

    // ---- A world boss fight from its window; the boss falls, and the damage reaches the boss's ranking ----

    [Fact]
    public void WorldBossFallsToTheHeroAndItsDamageIsRanked()
    {
        // Another player has worn Jack down to 300 hp.
        var jack = Server.WorldBosses.Single(b => b.name == "Jack");
        var strong = Server.NewPlayer(null, null);
        // The entry maps a player to (damage, hero id). The other player's damage is the boss's
        // full hp minus 300, which leaves exactly 300. For example, 1000 hp means 700 dealt.
        Server.WorldBossDamage[jack.id] = new Dictionary<int, (int, int)> { [strong.id] = (jack.hp - 300, Server.HeroesOf(strong).First().id) };
        Server.WorldBossHp[jack.id] = 300;

        var menu = TestHost.ToMainMenu(miraiId: "hunter@petopia.io");
        Tap(Field<UnityEngine.UI.Button>(Field<WorldBossButton>(menu, "buttonWorldBoss"), "button"));
        var item = Shown<WorldBossViewItem>(i => Text(i, "textWorldBossName") == "Jack");
        Tap(Field<UnityEngine.UI.Button>(Field<UltimateButton>(item, "buttonPlay"), "button"));
        Assert.True(Until(() => GameController.Instance is WorldBossGameController, 60), "the boss fight did not start");
        var game = (WorldBossGameController)GameController.Instance;

        // The boss with the hp the server holds; the hero brings him down.
        PickStarterBuffs(game);
        var boss = Monsters().Single();
        // The fight starts from the hp the server holds, not the boss's full hp.
        Assert.Equal(300, boss.Stats.CurrentHealthPoint);
        Assert.True(Fight(() => Visible<BossGuildGameResultWindow>()), "the boss did not fall");
        Assert.True(boss.IsDead);
        int damage = (int)game.GameRecordController.CharacterDamageDeal;
        Assert.Equal(damage.ToString(), Text(Object.FindObjectOfType<BossGuildGameResultWindow>(), "txtDamageDealt"));
        Assert.Equal(0, Server.WorldBossHp[jack.id]);
        // The other player's entry comes first, and the hero's damage is added after it.
        Assert.Equal(new[] { (strong.id, jack.hp - 300), (Me.id, damage) }, Server.WorldBossDamage[jack.id].Select(d => (d.Key, d.Value.damage)));
    }

    // ---- Playing ----

    // Taps a card of each of the three starter-buff offers; answers the buffs' names.
    internal static List<string> PickStarterBuffs(CampaignGameController game)
    {
        var names = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            BuffSelector card = null;
            // Waiting for Count == i means the previous pick was collected before the next card is
            // sought. Excluding names already taken keeps a card left over from the last offer
            // from being tapped twice.
            Assert.True(Until(() => game.DungeonPlayerSession.CollectedBuffs.Count() == i && Visible<BuffSelectingWindow>()
                && (card = BuffCards().FirstOrDefault(c => !names.Contains(BuffName(c)))) != null), "no buff offer");
            names.Add(BuffName(card));
            Tap(card.GetComponent<UnityEngine.UI.Button>());
        }
        Assert.True(Until(() => game.GameControllerStates.CurrentStates == GameStates.WaitForStart && Visible<InGameWindow>()), "the run did not stand ready");
        return names;
    }
}
