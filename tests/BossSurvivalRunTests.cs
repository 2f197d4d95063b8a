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

// E2, E4 in play: a survival run and a world boss fight, each started from its launcher in the main menu and played to
// its result, which reaches the server stand-in (the guild boss fight is GuildTests').
public class BossSurvivalRunTests : IDisposable
{
    private bool featuresOn;

    public BossSurvivalRunTests()
    {
        Begin();
        Start.Scenes.Install();
        // A fresh game process: SdkGuildHelper's caches (guilds, users, configs) start empty.
        foreach (var f in typeof(SdkGuildHelper).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
            (f.GetValue(null) as System.Collections.IDictionary)?.Clear();
    }

    // ---- E2 in play: the survival run from the main menu's survival popup; its time goes to the event ----

    [Fact]
    public void SurvivalRunEndsWhenTheHeroFallsAndSendsItsTimeToTheEvent()
    {
        LoginWithMirai("survivor@petopia.io");
        var menu = ToMainMenu();
        Field<UnityEngine.UI.Button>(menu, "buttonSurvival").onClick.Invoke();
        Assert.True(Until(() => Visible<SurvivalEventWindow>()), "no survival popup");
        var popup = Object.FindObjectOfType<SurvivalEventWindow>();
        var intro = Field<SurvivalEventMainPanel>(popup, "panelMain");
        Field<UnityEngine.UI.Button>(intro, "btnLetGo").onClick.Invoke();
        Assert.True(Until(() => GameController.Instance is SurvivalGameController, 60), "the survival run did not start");
        var game = (SurvivalGameController)GameController.Instance;

        // Three starter buffs first; then the waves go on past the map's two, each scaled by the survival config (+50 % a wave).
        var buffs = PickStarterBuffs(game);
        Assert.Equal(new[] { "Power Up", "Swift", "Vitality" }, buffs.OrderBy(n => n));
        Assert.True(Fight(() => game.DungeonPlayerSession.CurrentWave == 2), "no third wave");
        Func<IAttackableUnit, float> hp = m => m.Stats.GetBaseStat(BaseStatDefinitions.hp).BaseValue;
        Assert.True(Until(() => Monsters().Count > 0 && Monsters().All(m => hp(m) > 100)), "the third wave was not scaled");
        Assert.All(Monsters(), m => Assert.Equal(100 * (1 + 2 * 0.5f), hp(m), 3));

        // The hero walks into the hole, declines the revive: the run's time goes to the event, and the result shows.
        var hole = Object.FindObjectOfType<DeadObstacleTrigger>().transform.position;
        Assert.True(WalkTo(hole, () => Visible<ReviveHeroWindow>()), "the revive offer did not show");
        Field<UnityEngine.UI.Button>(Object.FindObjectOfType<ReviveHeroWindow>(), "buttonCancel").onClick.Invoke();
        Assert.True(Until(() => Visible<RacingEventGameResultWindow>()), "no result window");
        Assert.True(Until(() => Server.EventScores.TryGetValue(GameServer.PlayRoutes.SurvivalEventId, out var s) && s.ContainsKey(Me.id)), "no score reached the event");
        var score = Server.EventScores[GameServer.PlayRoutes.SurvivalEventId][Me.id];
        Assert.Equal((1, (int)game.GameRecordController.TimeFinish, "101001"), (score.floor, score.time, score.hero));
        Assert.True(score.time > 0);
    }

    // ---- E4 in play: a world boss fight from its window; the boss falls, and the damage reaches the boss's ranking ----

    [Fact]
    public void WorldBossFallsToTheHeroAndItsDamageIsRanked()
    {
        // Other players have worn Jack down to 300 hp.
        var vm = APIManager.Data.WorldBossViewModel;
        LoginWithMirai("strong@petopia.io");
        var season = Wait(vm.GetWorldBossSeason()).season.code;
        var jack = Server.WorldBosses.Single(b => b.name == "Jack");
        Wait(vm.EndWorldBossGame(Wait(vm.NewWorldBossGame(season, jack.id)).id, jack.hp - 300, Server.HeroesOf(Me).First().id));

        LoginWithMirai("hunter@petopia.io");
        var menu = WithFeatures(ToMainMenu());
        var worldBoss = Field<WorldBossButton>(menu, "buttonWorldBoss");
        Assert.True(Until(() => worldBoss.gameObject.activeInHierarchy), "no world boss button");
        worldBoss.onClick.Invoke();
        WorldBossViewItem item = null;
        Assert.True(Until(() => (item = Object.FindObjectsOfType<WorldBossViewItem>().FirstOrDefault(i => i.gameObject.activeInHierarchy
            && Text(i, "textWorldBossName") == "Jack" && Field<UltimateButton>(i, "buttonPlay").gameObject.activeInHierarchy)) != null), "Jack is not in the world boss window");
        Field<UltimateButton>(item, "buttonPlay").onClick.Invoke();
        Assert.True(Until(() => GameController.Instance is WorldBossGameController, 60), "the boss fight did not start");
        var game = (WorldBossGameController)GameController.Instance;

        // The boss with the hp the server holds; the hero brings him down.
        PickStarterBuffs(game);
        var golem = Monsters().Single();
        Assert.Equal(300, golem.Stats.CurrentHealthPoint);
        Assert.True(Fight(() => Visible<BossGuildGameResultWindow>()), "the boss did not fall");
        Assert.True(golem.IsDead);
        int damage = (int)game.GameRecordController.CharacterDamageDeal;
        Assert.Equal(damage.ToString(), Text(Object.FindObjectOfType<BossGuildGameResultWindow>(), "txtDamageDealt"));
        Assert.Equal(0, Server.WorldBossHp[jack.id]);
        var board = Wait(vm.FetchPersonalLeaderboard(jack.id));
        Assert.Equal(Me.id, board.userRank.user_id);
        Assert.Equal(damage, board.ranks.Single(r => r.user_id == Me.id).total_damage);
    }

    // ---- the way there ----

    // The remote config turns the guild and world boss features on (the game's defaults keep them off); the main menu,
    // opened again, shows their buttons. The config goes back to the game's defaults when the test ends.
    private MainMenuWindow WithFeatures(MainMenuWindow menu)
    {
        var on = "{\"guildStatus\":true,\"guildSeasonStatus\":true,\"worldBossStatus\":true}";
        featuresOn = true;
        PublishRemoteConfig("core_feature_status", $"{{\"dev\":{on},\"prod\":{on}}}");
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.MainMenuWindow));
        Assert.True(Until(() => Field<ThirdPartyServices.Firebase.RemoteConfigFeatureByEnvModel>(menu, "_feaConfig")?.worldBossStatus == true), "the main menu did not open again");
        // Opened again, the main menu opens the race popup by itself (the first time this session); the player closes it.
        Assert.True(Until(() => Visible<RacingEventPopup>()), "the race popup did not open");
        Field<UnityEngine.UI.Button>(Field<RacingEventMainPanel>(Object.FindObjectOfType<RacingEventPopup>(), "panelMain"), "btnClose").onClick.Invoke();
        Assert.True(Until(() => !Visible<RacingEventPopup>()));
        return menu;
    }

    public void Dispose()
    {
        if (featuresOn) RestoreRemoteConfig();
    }

    // ---- playing ----

    // Taps a card of each of the three starter-buff offers; answers the buffs' names.
    private static List<string> PickStarterBuffs(CampaignGameController game)
    {
        var names = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            BuffSelector card = null;
            Assert.True(Until(() => game.DungeonPlayerSession.CollectedBuffs.Count() == i && Visible<BuffSelectingWindow>()
                && (card = BuffCards().FirstOrDefault(c => !names.Contains(BuffName(c)))) != null), "no buff offer");
            names.Add(BuffName(card));
            card.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }
        Assert.True(Until(() => game.GameControllerStates.CurrentStates == GameStates.WaitForStart && Visible<InGameWindow>()), "the run did not stand ready");
        return names;
    }
}
