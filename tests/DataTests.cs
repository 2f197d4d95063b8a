using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BestHTTP;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.Data;
using CombatSystem.GamePlay;
using Game.UI;
using LevelEditor.Content.CSV;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestHost;

// The content tables InitResource loads (CSV and JSON), the graphic loader, the server client and its
// view models, the local saves across a restart, the game-rule services, and the dungeon / floor / map configuration.
public class DataTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so Begin runs once per test and no state carries
    /// over from an earlier one.
    /// </summary>
    public DataTests() => TestHost.Begin();

    // ---- InitResource opens the login window only once the content tables are in; they answer by id ----

    [Fact]
    public void InitResourceOpensTheLoginOnceTheContentTablesAreLoaded()
    {
        bool? loadedWhenLoginShown = null;
        // Registered before Boot so the very first frame is watched. Initialized is sampled on the
        // first frame the login window is active and never again, so content that loads later
        // cannot hide a login shown too early.
        EngineLoop.Register(() =>
        {
            // activeInHierarchy rather than mere existence, since the window can exist while still
            // hidden.
            if (UnityEngine.Object.FindObjectsOfType<LoginWindow>().Any(w => w.gameObject.activeInHierarchy)) loadedWhenLoginShown = ContentManager.Instance.Initialized;
            return loadedWhenLoginShown == null;
        });
        Boot();
        Assert.True(Until(() => loadedWhenLoginShown != null));
        // The flag is a bool?, so this passes only for a captured true, not for null.
        Assert.True(loadedWhenLoginShown);

        var content = ContentManager.Instance;
        // Rows of the CSV tables ...
        Assert.Equal("Ryan", content.GetCharacterData(101001).CharacterName);
        Assert.Equal(201001, content.GetCharacterData(101001).DefaultWeaponId);
        Assert.Equal("Forest Golem", content.GetMonsterData(3).MonsterName);
        // ... and the JSON assets, read through the same getters.
        Assert.Equal("Green Forest", content.GetDungeonConfig(1).Name);
        Assert.Equal("Gold", content.GetGameItem(ScriptableUserInventory.coinId).Name);
        // The values are ordered by ID because a dictionary's enumeration order is not pinned.
        Assert.Equal(new[] { "Common", "Rare" }, content.Storage.RarityData.Values.OrderBy(r => r.ID).Select(r => r.Name));
    }

    // ---- InitResource's graphic loader loads once, hands the same asset back, and lets go when a scene loads ----

    [Fact]
    public void GraphicsAreLoadedOnceAndReleasedWhenTheNextSceneStartsLoading()
    {
        Boot();
        var loader = GraphicLoader.Instance;
        var icon = Wait(loader.LoadSpriteAsync("Icons/Items/401002"));
        Assert.NotNull(icon);
        // Same is a reference check: a second load has to return the cached object, not an equal
        // copy.
        Assert.Same(icon, Wait(loader.LoadSpriteAsync("Icons/Items/401002")));
        var animator = Wait(loader.LoadAnimatorAsync("Hero_Ryan")); // through Addressables
        Assert.Same(animator, Wait(loader.LoadAnimatorAsync("Hero_Ryan")));
        // ThrowsAny also accepts derived exceptions, and Contains lets the message carry extra
        // text around the path.
        var missing = Assert.ThrowsAny<Exception>(() => Wait(loader.LoadCharacterModelAsync("Hero_Nobody")));
        Assert.Contains("Asset not found, path: Hero_Nobody", missing.Message);

        // The start's player goes on to the main menu, whose scene load lets the loaded assets go.
        var player = new Start.Player();
        // Each tap moves the start's player on by a step, so tapping repeats until the main menu
        // is open.
        Assert.True(Until(() => { player.Tap(); return Start.Program.MainMenuOpen(); }, 60), "the main menu did not open");
        // NotSame proves the cache was emptied by the scene load. A cache that kept its entry
        // would return the earlier object.
        Assert.NotSame(icon, Wait(loader.LoadSpriteAsync("Icons/Items/401002")));
    }

    // ---- The saved login and the tutorial progress survive a restart of the app ----

    [Fact]
    public void SavedLoginAndTutorialProgressSurviveARestart()
    {
        ToMainMenu(ignoreTutorial: false); // a new player: guest login, the intro and the first battle skipped
        // The id is read before the restart so the one after it can be compared.
        var player = APIManager.Data.VmMyInfo.MyInfo.id;

        Restart();
        Boot();
        var window = Shown<LoginWindow>();
        Assert.True(Until(() => Shows(window, "tapToPlayPanel") && !Shows(window, "loginPanel"))); // no login asked
        Assert.Equal(player, APIManager.Data.VmMyInfo.MyInfo.id);
        // A second guest login on the same device would add a second player with this guest_id.
        Assert.Single(TestHost.Server.Players.Values, p => p.guest_id == PetopiaExtentions.DeviceID); // no second guest account
        // One tutorial done and the next not done shows that progress is saved per step, not as a
        // single flag.
        Assert.True(TutorialSystem.Instance.IsCompleteTut(E_Tutorial.Tutorial4));
        Assert.False(TutorialSystem.Instance.IsCompleteTut(E_Tutorial.Tutorial5));
    }

    // ---- The services price level-ups and rarity-ups and drop loot from the tables ----

    [Fact]
    public void ServicesPriceUpgradesAndDropLootFromTheTables()
    {
        Boot();
        var services = ServiceManager.Instance;
        var levelUp = services.GetService<ILevelupService>().GetLevelUp(3, 101001);
        Assert.Equal(new[] { (ScriptableUserInventory.coinId, 200) }, levelUp.upgradeItemDic.Select(kv => (kv.Key.ID, kv.Value)));
        var rarityUp = services.GetService<IRarityService>().GetRarityUp(101001, 2);
        // Sequence equality compares order, so the cost dictionary's enumeration order is pinned:
        // upgrade items first, then coins.
        Assert.Equal(new[] { (ScriptableUserInventory.heroUpgradeId, 10), (ScriptableUserInventory.coinId, 500) },
            rarityUp.upgradeItemDic.Select(kv => (kv.Key.ID, kv.Value)));
        Assert.True(services.GetService<IRarityService>().GetRarity(1).IsMaxlevel(10));
        Assert.False(services.GetService<IRarityService>().GetRarity(2).IsMaxlevel(10));

        var loot = services.GetService<ILootSystemService>();
        var hearts = 0;
        var heart = loot.GetHeartDropable(1);
        // n is added rather than counted, so a drop of several hearts counts fully.
        heart.OnDrop = (n, _) => hearts += n;
        for (var mob = 0; mob < 200; mob++) heart.Drop();
        Assert.Equal(2, hearts); // a quarter of the mobs would, but a floor drops at most two

        var dealer = loot.GetForestDealer(1);
        // 2000 picks against weights 50 / 30 / 20 give about 1000 / 600 / 400, so the ordering
        // check below is very unlikely to fail by chance.
        var picks = Enumerable.Range(0, 2000).Select(_ => dealer.GetDealer()).GroupBy(d => d.Amount).ToDictionary(g => g.Key, g => g.Count());
        Assert.Equal(new[] { 50, 100, 200 }, picks.Keys.OrderBy(k => k)); // coins, the prize the loot system takes
        Assert.True(picks[50] > picks[100] && picks[100] > picks[200]); // weights 50 / 30 / 20

        var chest = services.GetService<IItemPackService>().GetItemPack(ContentManager.Instance.GetGameItem(701001));
        Assert.Equal(new[] { (ScriptableUserInventory.coinId, 200) }, chest.GameItemElements.Select(e => (e.Id, e.Amount)));
        Assert.Equal(new[] { 231001 }, chest.EquipElements.Select(e => e.Id));
    }

    // ---- A campaign floor leads through its map to the spawning areas, monsters, theme and rewards ----

    [Fact]
    public void CampaignFloorLeadsToItsMapSpawnAreasMonstersAndRewards()
    {
        Boot();
        var content = ContentManager.Instance;
        foreach (var (id, floors) in new[] { (1, 10), (2, 15) }) // the two campaign dungeons the server lists
        {
            Assert.Equal(floors, content.GetDungeonConfig(id).FloorNum);
            // Sequence equality: the floor configs must come back sorted, with DungeonID running
            // 1..N.
            Assert.Equal(Enumerable.Range(1, floors), content.GetAllDungeonFloorConfigs(id).Select(f => f.DungeonID));
            // The last floor of each dungeon is the boss fight.
            Assert.Equal("SingleBossFightGameScript", content.GetDungeonFloorConfig(id, floors).GameScript);
            // The strength getter takes a uint, hence the cast.
            Assert.NotNull(content.GetMonsterStrengthConfig((uint)content.GetDungeonFloorConfig(id, floors).MonsterLevel));
        }

        var dungeon = content.GetDungeonConfig(1);

        var lastFloor = content.GetDungeonFloorConfig(dungeon.DungeonID, dungeon.FloorNum);
        // Single() fails if the boss floor lists more than one map or the area group holds more
        // than one area.
        var map = content.GetLevelMapConfig(lastFloor.MapIDs.Single());
        var bossArea = content.GetAreaConfigs(map.SpawningGroupID).Single();
        Assert.Equal("Forest Golem", content.GetMonsterData(bossArea.MonsterIDs.Single()).MonsterName);
        Assert.Equal("Forest", content.GetDungeonThemeConfig(lastFloor.ThemeID).Name);
        Assert.NotNull(content.GetCameraSettings(map.CameraID));
        Assert.NotNull(content.GetEnvironmentLightConfig(map.LightConfigID));

        var firstFloorMap = content.GetLevelMapConfig(content.GetDungeonFloorConfig(dungeon.DungeonID, 1).MapIDs.Single());
        Assert.Equal(new[] { 1, 2 }, content.GetAreaConfigs(firstFloorMap.SpawningGroupID).Select(a => a.SpawningAreaID));
        // Index 1 is the second area, the one that names two monsters.
        Assert.Equal(new[] { 1, 2 }, content.GetAreaConfigs(firstFloorMap.SpawningGroupID)[1].MonsterIDs);

        Assert.Equal(new[] { 1, 5, 10 }, content.GetDungeonRewards(dungeon.ID).Select(r => r.ModeLevel).OrderBy(l => l));
        // One experience entry per floor: 10 entries for a dungeon of 10 floors.
        Assert.Equal(10, content.GetDungeonExperienceConfigs(dungeon.DungeonID).Single().Experiences.Length);
        Assert.NotNull(content.GetDungeonReviveConfig(dungeon.DungeonReviveConfigID));
    }

    // ---- Rules the jobs rest on ----

    // The CSV reader the tables go through.
    [Fact]
    public void CsvReaderSkipsBlankLinesLeavesEmptyCellsUnsetAndRejectsABadNumber()
    {
        var reader = new CSVReader<LevelSpawningAreaConfig>();
        var rows = reader.ReadCSV<LevelSpawningAreaConfig>(
            "SpawningGroupID,SpawningAreaID,Note,SpawningNum,MonsterIDs,NpcTypes\r\n7,1,bats,4,1;2,\r\n\r\n7,2,,1,3,0\r\n").ToList();
        // Blank lines come back as null rows, so they are dropped before the fields are read.
        var areas = rows.Where(r => r != null).ToList();
        Assert.Equal(new[] { 1, 2 }, areas.Select(a => a.SpawningAreaID));
        Assert.Equal(new[] { 1, 2 }, areas[0].MonsterIDs);
        Assert.Null(areas[0].NpcTypes);
        Assert.Null(areas[1].Note);

        var storage = new ContentDataStorage();
        // Deliberately the unfiltered rows: the initializer itself has to skip the nulls.
        storage.InitializeSpawningAreaConfig(rows); // the blank lines' empty slots are passed over
        // Both areas share SpawningGroupID 7, so they land in one list.
        Assert.Equal(2, storage.SpawningAreaConfigs[7].Count);

        Assert.Throws<FormatException>(() => reader.ReadCSV<LevelSpawningAreaConfig>(
            "SpawningGroupID,SpawningAreaID,SpawningNum\r\n7,1,four\r\n").ToList());
        // xUnit's Throws requires exactly Exception, not a subclass.
        Assert.Throws<Exception>(() => reader.ReadCSV<LevelSpawningAreaConfig>(" "));
    }

    // An id the tables do not hold.
    [Fact]
    public void MissingIdsAreAnsweredWithNothingOrRefused()
    {
        Boot();
        var content = ContentManager.Instance;
        Assert.Null(content.GetCharacterData(999999));
        Assert.Null(content.GetDungeonConfig(3));
        // Dungeon 1 has 10 floors, so floor 11 is one past the end.
        Assert.Null(content.GetDungeonFloorConfig(1, 11));
        Assert.Empty(content.GetDungeonRewards(2)); // Ice Cave's rewards come from the server only

        var services = ServiceManager.Instance;
        Assert.Null(services.GetService<ILevelupService>().GetLevelUp(1, 101001)); // a hero starts at level 1: nothing to pay
        Assert.Null(services.GetService<ILevelupService>().GetLevelUp(22, 101001)); // past the end of the table
        Assert.Null(services.GetService<IRarityService>().GetRarityUp(999999, 2));
        Assert.Null(services.GetService<IItemPackService>().GetItemPack(999999));
        // A missing heart drop answers null, but a missing forest dealer throws: the two lookups
        // differ.
        Assert.Null(services.GetService<ILootSystemService>().GetHeartDropable(2));
        Assert.Throws<KeyNotFoundException>(() => services.GetService<ILootSystemService>().GetForestDealer(2));
        Assert.Throws<KeyNotFoundException>(() => services.GetService<IUnknownService>());
    }

    /// <summary>
    /// Declared only so that no service is registered for it.
    /// </summary>
    private interface IUnknownService : IService { }

    // Monsters picked by NPC type among those of the floor's theme and of every theme.
    [Fact]
    public void MonsterServicePicksByNpcTypeWithinTheTheme()
    {
        Boot();
        EngineLoop.RunFrames(1); // the service sorts the monsters by theme once the content is in
        var monsters = ServiceManager.Instance.GetService<IMonsterService>();
        var any = new LevelSpawningAreaConfig { SpawningGroupID = 9, SpawningAreaID = 1, NpcTypes = new[] { 0 } };
        // 60 random picks are enough to see every monster the theme allows.
        var picked = Enumerable.Range(0, 60).Select(_ => monsters.GetMonsterIdByNpcTypes(any, 1)).Distinct().OrderBy(i => i);
        Assert.Equal(new[] { 1, 2, 3 }, picked);
        // -1 is the service's answer for "no match".
        Assert.Equal(-1, monsters.GetMonsterIdByNpcTypes(any, 2)); // no monster of theme 2
        Assert.Equal(-1, monsters.GetMonsterIdByNpcTypes(new LevelSpawningAreaConfig { NpcTypes = new[] { 5 } }, 1));
    }

    // A login while the server cannot be reached shows the player to check the connection; once it is back, the
    // same button logs in.
    [Fact]
    public void ALoginWithoutConnectionAsksToCheckItAndWorksOnceItIsBack()
    {
        Boot();
        var window = Shown<LoginWindow>();
        var game = APIManager.Config.game;
        // Only devUrl is kept for restoring.
        var url = game.devUrl;
        // All three URLs are replaced so the login fails whichever environment the config selects.
        game.devUrl = game.alphaTestUrl = game.productionUrl = "http://127.0.0.1:9/"; // the connection is lost
        // The panel is looked up once and reused, showing that the same panel and button work
        // after the failure.
        var login = Field<LoginPanel>(window, "loginPanel");
        Tap(Field<Button>(login, "btnLoginAsGuest"));
        Tap(Field<Button>(Field<GuestNoticePanel>(window, "guestNoticePanel"), "btnAccept"));
        Assert.Equal("Internet connection lost. Please check the connection and try again.", Confirm());
        Assert.True(Shows(window, "loginPanel"));

        game.devUrl = game.alphaTestUrl = game.productionUrl = url; // and back
        Tap(Field<Button>(login, "btnLoginAsGuest"));
        Tap(Field<Button>(Field<GuestNoticePanel>(window, "guestNoticePanel"), "btnAccept"));
        Assert.True(Until(() => Shows(window, "tapToPlayPanel")), "tap to play did not show");
    }

    // A new device.
    [Fact]
    public void ANewDeviceStartsFromDefaultSaves()
    {
        Boot();
        var login = LoginSavedDataHerlper.GetSavedData();
        Assert.True(login.isShowPolicy);
        Assert.True(login.isFirstLogin);
        Assert.Equal("", login.accessToken);
        // Reading the saves on a new device writes the defaults, so the key exists after the first
        // read.
        Assert.True(PlayerPrefs.HasKey("Login")); // written on first read
        Assert.False(LoginSavedDataHerlper.GetSpecialInfo());
        // Written before the restart so the Boot after it proves the flag was persisted.
        LoginSavedDataHerlper.SavedSpecialInfoData(true);

        Restart();
        Boot();
        Assert.True(LoginSavedDataHerlper.GetSpecialInfo());
    }

    // ---- Helpers ----

    // Unity loads the first scene; BeforeSplash goes on to InitResource, whose objects load the content and the saves.
    private static void Boot()
    {
        // The scenes are installed before any scene is loaded by name.
        Start.Scenes.Install();
        SceneManager.LoadScene(nameof(SceneNameType.BeforeSplash));
        // && short-circuits, so Initialized is read only once the instance exists.
        Assert.True(Until(() => SceneManager.GetActiveScene().name == nameof(SceneNameType.InitResource)
                                && ContentManager.Instance != null && ContentManager.Instance.Initialized && ServiceManager.Instance != null));
    }

    // The app is closed and opened again: every object and what memory held are gone; PlayerPrefs are read from disk again.
    private static void Restart()
    {
        EngineLoop.Reset();
        // Reflection on the static "values" field drops the in-memory prefs so the next read goes
        // back to disk. This breaks if the field is renamed.
        typeof(PlayerPrefs).GetField("values", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // Clears the login state APIManager keeps in memory.
        APIManager.ClearLogout();
    }

    /// <summary>
    /// activeSelf checks the panel's own flag, independent of whether its parent window is active.
    /// </summary>
    private static bool Shows(LoginWindow window, string panel) => Field<Component>(window, panel).gameObject.activeSelf;
}
