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

// E2, G9, E4 in play: a survival run, a guild boss fight and a world boss fight, each started from its launcher in the
// main menu and played to its result, which reaches the server stand-in.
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

    // ---- E2: the survival run from the main menu's survival popup; its time goes to the event, whose leaderboard page ranks it ----

    [Fact]
    public void SurvivalRunEndsWhenTheHeroFallsAndIsRankedByFloorsSurvived()
    {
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
        Assert.True(Fight(() => game.DungeonPlayerSession.CurrentWave == 2), "no third wave");
        Func<IAttackableUnit, float> hp = m => m.Stats.GetBaseStat(BaseStatDefinitions.hp).BaseValue;
        Assert.True(Until(() => Monsters().Count > 0 && Monsters().All(m => hp(m) > 100)), "the third wave was not scaled");
        Assert.All(Monsters(), m => Assert.Equal(100 * (1 + 2 * 0.5f), hp(m), 3));

        // The hero walks into the hole, declines the revive: the run's time goes to the event, and the result shows.
        var hole = Object.FindObjectOfType<DeadObstacleTrigger>().transform.position;
        Assert.True(WalkTo(hole, () => Visible<ReviveHeroWindow>()), "the revive offer did not show");
        Tap(Field<UnityEngine.UI.Button>(Object.FindObjectOfType<ReviveHeroWindow>(), "buttonCancel"));
        var result = Shown<RacingEventGameResultWindow>();
        Assert.True(Until(() => Server.EventScores.TryGetValue(GameServer.PlayRoutes.SurvivalEventId, out var s) && s.ContainsKey(Me.id)), "no score reached the event");
        var score = Server.EventScores[GameServer.PlayRoutes.SurvivalEventId][Me.id];
        Assert.Equal((1, (int)game.GameRecordController.TimeFinish, "101001"), (score.floor, score.time, score.hero));
        Assert.True(score.time > 0);

        // Home; the survival button now opens the leaderboard page, which ranks the run between the two others.
        Tap(Field<UnityEngine.UI.Button>(result, "buttonHome"));
        Tap(Field<UnityEngine.UI.Button>(Shown<MainMenuWindow>(), "buttonSurvival"));
        EventsLeaderboardTests.Lists(Shown<SurvivalEventLeaderboardPanel>(), "Ann", Me.DisplayName, "Bob");
    }

    // ---- G9 in play: the guild boss fight from the office's boss window; the damage dealt goes to the guild's ranking ----

    [Fact]
    public void GuildBossFightEndsWhenTheHeroFallsAndRanksItsDamage()
    {
        string guildId = GuildMadeBy("ann@guild.test");
        Assert.Equal("3/3", Text(OpenGuildBossWindow(), "textTicket"));
        var boss = Object.FindObjectsOfType<GuildBossViewItem>().Single(i => i.gameObject.activeInHierarchy);
        Field<UltimateButton>(boss, "buttonPlay").onClick.Invoke();
        Assert.True(Until(() => GameController.Instance is GuildBossGameController, 60), "the boss fight did not start");
        var game = (GuildBossGameController)GameController.Instance;

        // The boss alone, with the guild's boss hp from the server; three starter buffs.
        PickStarterBuffs(game);
        var golem = Monsters().Single();
        Assert.Equal("Forest Golem", golem.Name);
        Assert.Equal(GameServer.GuildRoutes.GuildBossHp, golem.Stats.CurrentHealthPoint);

        // The hero fights on until the golem fells him, then declines the revive: his damage goes to the guild's ranking.
        Assert.True(Fight(() => Visible<ReviveHeroWindow>()), "the hero did not fall");
        Field<UnityEngine.UI.Button>(Object.FindObjectOfType<ReviveHeroWindow>(), "buttonCancel").onClick.Invoke();
        Assert.True(Until(() => Visible<BossGuildGameResultWindow>()), "no result window");
        int damage = (int)game.GameRecordController.CharacterDamageDeal;
        Assert.True(damage > 0);
        Assert.Equal(damage.ToString(), Text(Object.FindObjectOfType<BossGuildGameResultWindow>(), "txtDamageDealt"));
        Assert.Equal(GameServer.GuildRoutes.GuildBossHp - damage, Server.Guilds[guildId].BossHp[1]);
        var ranking = Wait(APIManager.Data.GuildViewModel.GetGuildBossLeaderboard(guildId, GameServer.GuildRoutes.GuildBossDungeon)).leaderboard.Single();
        Assert.Equal((Me.id, damage), (ranking.user.id, ranking.total_damage));
    }

    // ---- G9: a member who has used his three fights of the day finds the boss locked, and the server refuses a fourth ----

    [Fact]
    public void GuildBossIsLockedWhenTheDaysTicketsAreUsed()
    {
        Wait(APIManager.Data.GuildViewModel.GetGuildBosses(GuildMadeBy("ann@guild.test"))); // what the office's boss button fetches
        for (int i = 0; i < GameServer.GuildRoutes.GuildBossPlaysPerDay; i++)
            Wait(APIManager.Data.GuildViewModel.PostNewGuildBossGame(GameServer.GuildRoutes.GuildBossDungeon)); // what each Play sends
        int games = Server.Games.Count;

        var window = OpenGuildBossWindow(playable: false);
        Assert.Equal("0/3", Text(window, "textTicket"));
        var boss = Object.FindObjectsOfType<GuildBossViewItem>().Single(i => i.gameObject.activeInHierarchy);
        Assert.False(Field<UltimateButton>(boss, "buttonPlay").gameObject.activeInHierarchy);
        Assert.True(Field<UltimateButton>(boss, "buttonLock").gameObject.activeInHierarchy);
        Refused(() => Wait(APIManager.Data.GuildViewModel.PostNewGuildBossGame(GameServer.GuildRoutes.GuildBossDungeon)));
        Assert.Equal(games, Server.Games.Count);
    }

    // ---- E4: a world boss fight from the main menu's world boss window; the boss falls, and the damage reaches its ranking ----

    [Fact]
    public void WorldBossFallsToTheHeroAndItsDamageIsRanked()
    {
        // Another player has worn Jack down to 300 hp.
        var jack = Server.WorldBosses.Single(b => b.name == "Jack");
        var strong = Server.NewPlayer(null, null);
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
        Assert.Equal(300, boss.Stats.CurrentHealthPoint);
        Assert.True(Fight(() => Visible<BossGuildGameResultWindow>()), "the boss did not fall");
        Assert.True(boss.IsDead);
        int damage = (int)game.GameRecordController.CharacterDamageDeal;
        Assert.Equal(damage.ToString(), Text(Object.FindObjectOfType<BossGuildGameResultWindow>(), "txtDamageDealt"));
        Assert.Equal(0, Server.WorldBossHp[jack.id]);
        Assert.Equal(new[] { (strong.id, jack.hp - 300), (Me.id, damage) }, Server.WorldBossDamage[jack.id].Select(d => (d.Key, d.Value.damage)));
    }

    // ---- the way there ----

    // The player, logged in with his Mirai ID, has made a guild (as the hub's create window does); answers its id.
    private static string GuildMadeBy(string email)
    {
        LoginWithMirai(email);
        Wait(SdkGuildHelper.CreateGuild("Dragon Riders", 10, new GuildInfoMetadata { description = "We fly.", level = 1 }, 0.1f, 0.1f));
        return GuildTech.MyGuild.Data._id;
    }

    // The main menu's guild button, the hub's office tab, its boss button: the boss window with the boss's cell (its Play
    // button shown when the player may fight).
    private GuildBossWindow OpenGuildBossWindow(bool playable = true)
    {
        var menu = WithFeatures(ToMainMenu());
        var guild = Field<UnityEngine.UI.Button>(menu, "buttonOpenGuild");
        Assert.True(Until(() => guild.gameObject.activeInHierarchy), "no guild button");
        guild.onClick.Invoke();
        GuildWindow hub = null;
        Assert.True(Until(() => (hub = Object.FindObjectsOfType<GuildWindow>().FirstOrDefault(w => w.IsVisible)) != null), "no guild hub");
        Field<TabBar>(hub, "tabBar").SelectTab(2, true);
        var office = Field<GuildOfficeDetail>(Field<GuildOffice>(hub, "guildOffice"), "guildOfficeDetail");
        Assert.True(Until(() => office.gameObject.activeInHierarchy));
        Field<UnityEngine.UI.Button>(office, "buttonGuildBoss").onClick.Invoke();
        Assert.True(Until(() => Object.FindObjectsOfType<GuildBossViewItem>().Any(i => i.gameObject.activeInHierarchy
            && Field<UltimateButton>(i, playable ? "buttonPlay" : "buttonLock").gameObject.activeInHierarchy)), "no boss cell");
        return Object.FindObjectsOfType<GuildBossWindow>().Single(w => w.IsVisible);
    }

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
