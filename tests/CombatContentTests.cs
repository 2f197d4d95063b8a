using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static CombatTests;
using static TestHost;
using Object = UnityEngine.Object;

// What a run meets from the start: the Forest Dealer and its wheel, the skill library the content
// names (heroes', monsters', bosses', weapons' and passive skills), their effects and sounds, a paid revive, the sweep count.
public class CombatContentTests
{
    public CombatContentTests() => Begin();

    // ---- A floor that brings no level-up brings the Forest Dealer; its wheel gives the coins it lands on ----

    [Fact]
    public void ForestDealerStandsOnAFloorWithoutLevelUpAndItsWheelGivesCoins()
    {
        var game = PlayFirstChapter(ToMainMenu());
        Assert.True(Fight(() => Visible<BuffSelectingWindow>()), "no buff to pick");
        Tap(BuffCards().First().GetComponent<Button>());
        Assert.True(Until(() => game.GameControllerStates.CurrentStates == GameStates.LevelCleared));
        Assert.Null(Object.FindObjectOfType<ForesetDealerView>());

        // Floor 2 gives no experience: cleared, it levels nobody up, and the dealer stands beside the open gate.
        Assert.True(WalkTo(((Component)MapController.Instance.ExitGate).transform.position, () => game.DungeonPlayerSession.CurrentDungeonFloor == 2), "the gate did not lead on");
        Assert.True(Until(() => game.GameControllerStates.CurrentStates == GameStates.WaitForStart && Monsters().Count == 3));
        Assert.True(Fight(() => game.GameControllerStates.CurrentStates == GameStates.LevelCleared), "floor 2 was not cleared");
        Assert.Equal(2, game.DungeonPlayerSession.CurrentLevel);
        var dealer = Shown<ForesetDealerView>();
        Assert.Equal(new Vector3(10, 0, 15), dealer.transform.position);
        int coins = game.LootSystem.GetTotalCoinClaim();

        // The hero walks up to him: the wheel shows the dealer's prizes; a spin lands on one and gives it.
        Assert.True(WalkTo(dealer.transform.position, () => Visible<ForestDealerSpinWheelWindow>()), "the wheel did not open");
        var wheel = Shown<ForestDealerSpinWheelWindow>();
        var picker = Field<EasyUI.PickerWheelUI.PickerWheel>(wheel, "pickerWheel");
        Assert.True(Until(() => picker.wheelPieces.Length == 3), "the wheel has no prizes");
        var pieces = picker.wheelPieces;
        Assert.Equal(new[] { ("Gold", 50), ("Gold", 100), ("Gold", 200) }, pieces.Select(p => (p.Label, p.Amount)));
        Tap(Field<Button>(wheel, "buttonSpin"));
        Assert.True(Until(() => !dealer.gameObject.activeSelf && !Visible<ForestDealerSpinWheelWindow>()), "the spin did not end");
        Assert.Contains(game.LootSystem.GetTotalCoinClaim() - coins, pieces.Select(p => p.Amount));
    }

    // ---- A revive paid with diamonds: the hero comes back and the server spends the diamonds ----

    [Fact]
    public void ReviveWithDiamondsBringsTheHeroBackAndSpendsThemOnTheServer()
    {
        PlayFirstChapter(ToMainMenu());
        int gems = Me.gem;
        var fallen = Hero;
        var hole = Object.FindObjectOfType<DeadObstacleTrigger>().transform.position;
        Assert.True(WalkTo(hole, () => Visible<ReviveHeroWindow>()), "the revive offer did not show");
        var revive = Shown<ReviveHeroWindow>();
        Assert.Equal("x10", Text(revive, "textItemAmount"));
        Tap(Field<Button>(revive, "buttonUseItem"));
        Assert.True(Until(() => Hero != null && Hero != fallen && Visible<InGameWindow>()), "the hero did not come back");
        Assert.Equal(gems - 10, Me.gem);
        Assert.Equal((uint)(gems - 10), UserInventoryManager.Instance.UserInventory.DicItemByItem[ScriptableUserInventory.gemId].count); // spent here too
    }

    // ---- A sweep of the tower floor uses the turns it sweeps: the floor detail counts them down ----

    [Fact]
    public void SweepUsesItsTurnsAndTheFloorDetailCountsThemDown()
    {
        var detail = Field<AdventureLayout1FloorDetail>(OpenTower(1), "floorDetail");
        var notice = Field<TMPro.TMP_Text>(detail, "textPopupNotify");
        System.Func<string> turns = () => System.Text.RegularExpressions.Regex.Match(notice.text, @"^Remaining Sweep Count: <color=#\w+>(\d+)</color>").Groups[1].Value;
        Assert.True(Until(() => turns() == "3"), "no three turns: " + notice.text);
        Tap(Field<Button>(detail, "buttonSweep"));
        Assert.True(Until(() => turns() == "0"), "the turns were not counted down: " + notice.text);
        for (int i = 0; i < 600; i++) EngineLoop.RunFrame(); // the reset timer redraws the notice every second
        Assert.Equal("0", turns());
    }

    // ---- A hero casts his own skills: Jack's pumpkin head circles him, bites a monster and rains fire ----

    [Fact]
    public void JackSendsHisPumpkinHeadAroundHimAndAtHisEnemies()
    {
        PlayWith(101002);
        var skills = Field<SpellJoyStick[]>(Hud, "activeSpellJoysticks").Select(b => b.Spell).ToList();
        Assert.Equal(new[] { "JackSkill01", "JackSkill02", "JackSkill03" }, skills.Select(s => s.GetType().Name));
        Assert.Contains(Hero.Spells.Values, s => s is CombatSystem.Scripts.Headshot);

        // Near the slimes (the first touch starts the run): the head bites one of them and hangs on.
        Assert.True(WalkTo(new Vector3(6, 0, 7)), "Jack did not get near");
        Cast(skills[1]);
        Assert.True(Until(() => Projectiles(skills[1]).Any(p => p.ProjectileScript is CombatSystem.Scripts.AttachTargetProjectile && Monsters().Contains(p.Target))), "the head bit no monster");

        // Fire rains around him for two seconds, a drop each quarter of a second.
        Cast(skills[2]);
        var drops = new HashSet<uint>(); // by game id: the pool hands the same objects back
        Assert.True(Until(() => { drops.UnionWith(Projectiles(skills[2]).Select(p => p.GameID)); return skills[2].State == SpellState.Cooldown; }), "the fire rain did not end");
        Assert.InRange(drops.Count, 6, 7);

        // Two heads circle Jack at the orbit's first radius; his own head is gone meanwhile.
        Cast(skills[0]);
        Assert.True(Until(() => Projectiles(skills[0]).Count(p => p.ProjectileScript is CombatSystem.Scripts.OrbitProjectile) == 2), "no heads circle Jack");
        Assert.True(Until(() => Projectiles(skills[0]).All(p => Mathf.Abs(Flat(p.Position - Hero.Position) - 1.5f) < 0.1f)), "the heads do not circle at 1.5");
        Assert.False(Hero.BodyPartManager.GetBodyPart("Head").activeSelf);
    }

    // ---- Jack's fire rain hurts the monsters its drops land on ----

    [Fact]
    public void JacksFireRainHurtsTheMonstersItLandsOn()
    {
        PlayWith(101002);
        var rain = Field<SpellJoyStick[]>(Hud, "activeSpellJoysticks")[2].Spell;
        Assert.True(WalkTo(new Vector3(6, 0, 7)), "Jack did not get near");
        var hp = Monsters().ToDictionary(m => m, m => m.Stats.CurrentHealthPoint);
        Cast(rain);
        Assert.True(Until(() => rain.State == SpellState.Cooldown), "the fire rain did not end");
        Assert.Contains(hp.Keys, m => m.Stats.CurrentHealthPoint < hp[m]);
    }

    // ---- Every other hero plays his own skills: his skill buttons hold them, a touch casts each, his passive stands ----

    [Theory]
    [InlineData(101003, "BlockShield", new[] { "BuckSkill2", "BuckSkill3" })]
    [InlineData(101004, "BodyShield", new[] { "BufenoSkill01", "BufenoSkill02", "BufenoSkill03" })]
    [InlineData(101005, "BaseStackBuffPassiveSpell", new[] { "CackingSpikeSpell", "CackingSkill04" })]
    [InlineData(101006, "FireBall", new[] { "FireFoxDash", "FirefoxSkill2", "FirefoxSkill2_New" })]
    [InlineData(103001, "ShockBall", new[] { "LySkill1", "LySkill2", "LySkill3" })]
    [InlineData(101008, "IceBall", new[] { "LunaSkill1", "LunaSkill2", "LunaSkill3" })]
    [InlineData(101009, "PoisonBall", new[] { "BomeGranadeSkill2", "BomeGranadeSkill3" })]
    public void EveryHeroCastsHisOwnSkills(int hero, string passive, string[] classes)
    {
        PlayWith(hero);
        Assert.Contains(Hero.Spells.Values, s => s.GetType().Name == passive);
        var skills = SpellButtons().Where(b => b != Hud.ShootJoystick).Select(b => b.Spell).ToList();
        Assert.Equal(classes, skills.Select(s => s.GetType().Name));
        Assert.True(WalkTo(new Vector3(6, 0, 7)), "the hero did not get near");
        foreach (var skill in skills)
        {
            Cast(skill);
            Assert.True(Until(() => skill.State != SpellState.Ready), skill.SpellData.Name + " was not cast");
        }
    }

    // ---- A weapon's skill comes with the weapon: Ryan with the NFT uzi fires its three-bullet burst ----

    [Fact]
    public void RyanWithTheUziFiresItsBurst()
    {
        LoginAsGuest();
        lock (Server)
        {
            var ryan = Server.HeroesOf(Me).First();
            ryan.Equipped.Clear();
            ryan.Equipped.Add(Server.AddEquip(Me, 201005, 1).id);
        }
        PlayFirstChapter(ToMainMenu());
        var burst = Assert.IsType<CombatSystem.Scripts.NFTUziSpell>(Hero.NormalAttackSpell);
        Assert.Same(burst, Hud.ShootJoystick.Spell);
        var bullets = new HashSet<uint>();
        Assert.True(Fight(() => { bullets.UnionWith(Projectiles(burst).Select(p => p.GameID)); return burst.CurrentAmmo == 17; }), "the uzi did not fire");
        Assert.True(Until(() => { bullets.UnionWith(Projectiles(burst).Select(p => p.GameID)); return bullets.Count == 3; }), "no burst of three");
    }

    // ---- Monsters cast their own skills: Ice Cave's first floor, where the pumpkin hops, the potato's roots lash, the
    // pine nut hides and bursts, and the big slime splits in two when it falls ----

    [Fact]
    public void IceCaveMonstersHopLashBurstAndSplit()
    {
        LoginAsGuest();
        lock (Server) Server.DungeonProgress[(Me.id, 1)] = (10, 10);
        Tap(ToMainMenu().btnCampaign);
        var cave = Shown<ChapterSelectionWindow>().GetComponentsInChildren<ChapterSelectionItem>().Single(c => c.DungeonConfig?.Name == "Ice Cave");
        Assert.True(Until(() => cave.BtnPlay.gameObject.activeInHierarchy), "Ice Cave shows no Play");
        Tap(cave.BtnPlay);
        Assert.True(Until(() => GameController.Instance is CampaignGameController c && c.GameControllerStates.CurrentStates == GameStates.WaitForStart && Visible<InGameWindow>(), 60), "the run did not start");
        var game = (CampaignGameController)GameController.Instance;
        Assert.Equal(new[] { "Pine Nut", "Potato", "Pumme" }, Monsters().Select(m => m.Name).OrderBy(n => n));
        var pumme = Monsters().Single(m => m.Name == "Pumme");
        var hide = Monsters().Single(m => m.Name == "Pine Nut").Spells.Values.OfType<CombatSystem.Scripts.PineNutsSkill2>().Single();
        var roots = Monsters().Single(m => m.Name == "Potato").NormalAttackSpell;
        var start = pumme.Position;
        bool lashed = false, hid = false;
        Assert.True(Fight(() =>
        {
            lashed |= Projectiles(roots).Any(p => p.Data.Name == "Roots");
            hid |= hide.State == SpellState.Casting;
            return game.DungeonPlayerSession.CurrentWave == 1;
        }), "the first wave did not fall");
        Assert.True(lashed, "the potato's roots did not lash");
        Assert.True(hid, "the pine nut did not hide and burst");
        Assert.NotEqual(start, pumme.Position); // it cannot walk: it hops

        IAttackableUnit big = null;
        Assert.True(Until(() => (big = Monsters().SingleOrDefault(m => m.Name == "Big Slime")) != null), "no big slime");
        Assert.True(Fight(() => big.IsDead), "the big slime did not fall");
        Assert.True(Until(() => Monsters().Count(m => m.Name == "Green Slime") == 2), "the big slime did not split");
    }

    // ---- A boss casts its own skills: the Mad Pine Tree on the tower's last floor swipes and sows pine nuts ----

    [Fact]
    public void MadPineTreeSwipesAndSowsPineNuts()
    {
        Tap(OpenTower(3).ButtonChallenge);
        AdventureGameController game = null;
        Assert.True(Until(() => (game = GameController.Instance as AdventureGameController) != null && Visible<BuffSelectingWindow>(), 60), "no starter buff to pick");
        Assert.Equal(3, game.DungeonPlayerSession.CurrentDungeonFloor);
        Tap(BuffCards().First().GetComponent<Button>());
        Assert.True(Until(() => game.GameControllerStates.CurrentStates == GameStates.WaitForStart && Visible<InGameWindow>()), "the run did not start");

        var tree = Monsters().Single();
        Assert.Equal("Mad Pine Tree", tree.Name);
        Assert.Equal(new[] { "MadPineTreeSkill3", "MadPineTreeSkill1", "MadPineTreeSkill2", "MadPineTreeSkill4" }, tree.Spells.Values.Select(s => s.GetType().Name));
        Move(Vector3.forward);
        Assert.True(Until(() => tree.NormalAttackSpell.State == SpellState.Cooldown), "the tree did not swipe");
        Stop();
        Assert.True(Until(() => Monsters().Count(m => m.Name == "Pine Nut") == 2), "the tree sowed no pine nuts");
    }

    // ---- The data names every skill class where the game uses it, and each name is played by its class ----

    [Fact]
    public void EverySkillClassIsNamedByASkillThatARunMeets()
    {
        PlayFirstChapter(ToMainMenu());
        var content = ContentManager.Instance.Storage;
        var named = content.SpellDatas.Values.Where(d => !string.IsNullOrEmpty(d.OverrideLogicScript)).ToList();

        // Each name makes its own class, and every skill class is named (the bases Spell, PassiveSpell and the elemental
        // balls' BaseElementalSkill aside).
        Assert.All(named, d => Assert.Equal(d.OverrideLogicScript, SpellCreator.CreateSpell(Hero, d).GetType().Name));
        var classes = typeof(Spell).Assembly.GetTypes().Where(t => typeof(Spell).IsAssignableFrom(t) && t != typeof(Spell)
            && t != typeof(PassiveSpell) && t != typeof(CombatSystem.Scripts.BaseElementalSkill)).Select(t => t.Name);
        Assert.Equal(classes.OrderBy(n => n), named.Select(d => d.OverrideLogicScript).Distinct().OrderBy(n => n));

        // Each named skill is a hero's, a monster's or a boss's, a weapon's, or the sub-skill another names.
        var used = content.CharacterDatas.Values.Where(c => c.CharacterType == CharacterType.Champion)
            .SelectMany(c => (c.ActiveSpellsID ?? new int[0]).Concat(c.PassiveSpellsID ?? new int[0]).Append(c.NormalAttackSpellID))
            .Concat(content.MonsterDatas.Values.SelectMany(m => (m.OverrideActiveSkillIDs ?? new int[0]).Concat(m.OverridePassiveSkillIDs ?? new int[0])
                .Append(content.CharacterDatas[m.CharacterID].NormalAttackSpellID)))
            .Concat(content.EquipmentDataDatas.Values.SelectMany(e => new[] { e.PrimarySpellID, e.OptionalSpellID }))
            .Concat(content.SpellDatas.Values.SelectMany(d => d.AdditionalDatas).Where(a => a.label == "subSpellId" || a.label == "id_spell1").Select(a => int.Parse(a.value)))
            .ToHashSet();
        Assert.All(named, d => Assert.Contains(d.SpellID, used));

        // Each monster stands on a floor's map, or a skill brings it.
        var onFloors = content.DungeonFloorConfigs.Values.SelectMany(f => f).SelectMany(f => f.MapIDs)
            .SelectMany(map => content.SpawningAreaConfigs[content.LevelMapConfigs[map].SpawningGroupID]).SelectMany(a => a.MonsterIDs)
            .Concat(content.SpellDatas.Values.SelectMany(d => d.AdditionalDatas).Where(a => a.label == "monster_id").Select(a => int.Parse(a.value)));
        Assert.Equal(content.MonsterDatas.Keys.OrderBy(id => id), onFloors.Distinct().OrderBy(id => id));
    }

    // ---- The main menu plays its theme, and its buttons click ----

    [Fact]
    public void MainMenuPlaysItsThemeAndItsButtonsClick()
    {
        var menu = ToMainMenu();
        var music = Field<AudioSource>(BGMManager.Instance, "audioSource");
        Assert.True(Until(() => music.isPlaying && string.Equals(music.clip?.name, "MainMenu", System.StringComparison.OrdinalIgnoreCase)), "the main menu's theme does not play");
        var (_, sounds) = Record();
        Tap(menu.btnCampaign);
        Assert.True(Until(() => sounds.Contains("click")), "the button did not click");
    }

    // ---- A run shows the effects and plays the sounds its data names: the monsters' appearance, the shots and
    // their hits, the deaths and the collected coin ----

    [Fact]
    public void RunShowsTheEffectsAndPlaysTheSoundsItsDataNames()
    {
        var game = PlayFirstChapter(ToMainMenu());
        var (effects, sounds) = Record();
        Assert.True(Fight(() => game.GameControllerStates.CurrentStates == GameStates.LevelCleared || Visible<BuffSelectingWindow>()), "the floor was not cleared");
        Assert.Superset(new HashSet<string> { "Monster Appear Portal", "Monster Appear", "Hit", "Drop Collected" }, effects);
        Assert.Superset(new HashSet<string> { "shot", "death" }, sounds);
    }

    // ---- The way there ----

    // The player owns only the given hero, who plays the first chapter.
    private static void PlayWith(int hero)
    {
        LoginAsGuest();
        lock (Server)
        {
            foreach (var h in Server.HeroesOf(Me).ToList()) Server.Heroes.Remove(h.id);
            Server.AddHero(Me, hero);
        }
        PlayFirstChapter(ToMainMenu());
        Assert.Equal(hero, Hero.CharData.CharID);
    }

    // A player who has cleared the jungle (which opens the adventures) and the tower's first floors: the Adventure button,
    // then the tower's, which shows its last cleared floor.
    private static AdventureDetailLayout1 OpenTower(int clearedFloors)
    {
        LoginAsGuest();
        lock (Server)
        {
            Server.DungeonProgress[(Me.id, 1)] = (10, 10);
            Server.DungeonProgress[(Me.id, GameServer.PlayRoutes.TowerDungeon)] = (clearedFloors, clearedFloors);
        }
        Tap(ToMainMenu().btnAdventure);
        Tap(Field<List<Button>>(Shown<AdventureWindow>(), "buttonModes")[0]);
        return Shown<AdventureDetailLayout1>();
    }

    // A tap on the spell's button once it takes one, aimed at the nearest monster.
    private static void Cast(ISpell spell)
    {
        Assert.True(Until(spell.CanBeInteracted), spell.SpellData.Name + " takes no touch"); // a skill may hold the others back
        var button = SpellButtons().Single(b => b.Spell == spell);
        var finger = Finger(button, Aim(spell));
        ((UnityEngine.EventSystems.IPointerDownHandler)button).OnPointerDown(finger);
        ((UnityEngine.EventSystems.IPointerUpHandler)button).OnPointerUp(finger);
    }

    private static List<ISpellProjectile> Projectiles(ISpell spell) =>
        GameSpawnManager.Instance.FindAllGameObjects().OfType<ISpellProjectile>().Where(p => p.OriginSpell == spell && p.IsAlive()).ToList();

    // What shows and plays from now on: the visual effects' names, and the clips the sound effects' handlers were given
    // (named as Resources keys them: in lower case).
    private static (HashSet<string> effects, HashSet<string> sounds) Record()
    {
        var effects = new HashSet<string>();
        var sounds = new HashSet<string>();
        EngineLoop.Register(() =>
        {
            effects.UnionWith(Object.FindObjectsOfType<VfxHandler>().Where(v => v.CurrentModel != null).Select(v => v.Name));
            sounds.UnionWith(Object.FindObjectsOfType<CombatSystem.GamePlay.SfxHandler>(true).Select(h => Field<AudioSource>(h, "audioSource").clip)
                .Where(clip => clip != null).Select(clip => clip.name));
            return true;
        });
        return (effects, sounds);
    }

    private static float Flat(Vector3 v) => new Vector2(v.x, v.z).magnitude;
}
