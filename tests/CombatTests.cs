using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Game.Core;
using Helper;
using deVoid.UIFramework;
using LevelEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static TestHost;
using Object = UnityEngine.Object;

// Campaign runs and a race run, played through the real controllers on the stand-in engine: the start's
// scene table loads the gameplay scene from the main menu, and the test plays as the player does (the in-game window's
// joysticks dragged, its spell buttons tapped or held, buff and button taps).
public class CombatTests
{
    private const int Coin = 401002;

    public CombatTests()
    {
        // Every test starts from a fresh host, and the scene table is installed before any menu
        // opens, so loading the gameplay scene goes through it.
        Begin();
        Start.Scenes.Install();
    }

    // ---- A run from the chapter's Play button to its result ----

    [Fact]
    public void CampaignRunClearsItsWavesLevelsUpAndEndsInDefeatWhenTheHeroFalls()
    {
        var menu = ToMainMenu();
        int energy = Me.energy, gold = Me.gold;
        var game = PlayFirstChapter(menu);
        // Entering the chapter costs 5 energy, taken once when Play is tapped.
        Assert.Equal(energy - 5, Me.energy);

        // Floor 1 is map 1001: the hero at its entrance, the exit gate closed, wave 0's three slimes.
        var map = Object.FindObjectOfType<LevelSceneData>();
        Assert.Equal(1001, map.ID);
        Assert.Equal(new Vector3(6, 0, 2), Hero.Position);
        Assert.False(MapController.Instance.ExitGate.IsOpen);
        Assert.Equal(new[] { "Green Slime", "Green Slime", "Green Slime" }, Monsters().Select(m => m.Name));
        var camera = CameraController.Instance;
        // The camera's private target must be the hero's own transform. Following some other
        // object would also move the camera.
        Assert.Same(((Component)Hero).transform, Field<Transform>(camera, "target"));
        float cameraZ = camera.transform.position.z;
        var music = Field<AudioSource>(BGMManager.Instance, "audioSource");
        Assert.True(Until(() => music.isPlaying && Named(music.clip, "Forest")), "the forest theme does not play");

        Assert.True(Fight(() => game.DungeonPlayerSession.CurrentWave == 1), "wave 1 did not come");
        // The hero moves forward while fighting, so the camera's z must have moved more than 2
        // units to count as following.
        Assert.True(camera.transform.position.z > cameraZ + 2, "the camera did not follow the hero");
        Assert.True(Until(() => Monsters().Count == 2), "wave 1 is not two monsters");

        // The floor cleared: the hero levels up and picks one of the dungeon's buffs; the coin the monsters dropped is his.
        Assert.True(Fight(() => Visible<BuffSelectingWindow>()), "no buff to pick");
        Assert.Equal(2, game.DungeonPlayerSession.CurrentLevel);
        Assert.Equal(new[] { "Power Up", "Swift", "Vitality" }, BuffCards().Select(BuffName).OrderBy(n => n));
        float attack = Hero.Stats.GetBaseStat(BaseStatDefinitions.atk).Total;
        Pick("Power Up");
        // Power Up raises attack by 20%. For example, an attack of 10 becomes 12.
        Assert.Equal(attack * 1.2f, Hero.Stats.GetBaseStat(BaseStatDefinitions.atk).Total, 3);
        Assert.Equal(new[] { 1 }, game.DungeonPlayerSession.CollectedBuffs.Select(b => b.BuffID));
        Assert.True(Until(() => Text(Object.FindObjectOfType<InGameWindow>(), "textCurrentLevel") == "Level: 2"), "the HUD does not show level 2");
        Assert.True(Until(() => game.GameControllerStates.CurrentStates == GameStates.LevelCleared));
        // The dropped Coin item must appear in the loot as a stack of exactly 10.
        Assert.True(Until(() => game.LootSystem.CollectedGameItemDatas.Any(kv => kv.Key.ID == Coin && kv.Value == 10)), "the dropped coin was not collected");

        // The open exit gate leads to floor 2.
        Assert.True(MapController.Instance.ExitGate.IsOpen);
        Assert.True(WalkTo(((Component)MapController.Instance.ExitGate).transform.position, () => game.DungeonPlayerSession.CurrentDungeonFloor == 2), "the gate did not lead on");
        // Floor 2 again waits for the first input, with a live hero and three monsters.
        Assert.True(Until(() => game.GameControllerStates.CurrentStates == GameStates.WaitForStart && Hero != null && Monsters().Count == 3));

        // The hero walks into the hole: he falls, declines the revive, and the run ends in defeat with floor 1 kept.
        var hole = Object.FindObjectOfType<DeadObstacleTrigger>().transform.position;
        Assert.True(WalkTo(hole, () => Visible<ReviveHeroWindow>()), "the revive offer did not show");
        Tap(Field<UnityEngine.UI.Button>(Shown<ReviveHeroWindow>(), "buttonCancel"));
        Assert.True(Until(() => Visible<GameResultWindow>()), "no result window");
        Assert.Equal("Defeat", Text(Object.FindObjectOfType<GameResultWindow>(), "textGameResult"));
        Assert.True(Named(music.lastOneShot, "Defeat"), "the defeat theme did not play");
        // The 10 coins collected on floor 1 are paid out even though the run ends in defeat.
        Assert.Equal(gold + 10, Me.gold);
    }

    // ---- The damage rules: crit on normal attacks, defense, the shield first, the minimum of 1 ----

    [Fact]
    public void DamageTakesCritAndDefenseIntoAccountAndHitsTheShieldFirst()
    {
        var game = PlayFirstChapter(ToMainMenu());
        var slime = Monsters().First();
        Move(Vector3.forward);
        Assert.True(Until(() => game.GameControllerStates.CurrentStates == GameStates.Running));
        Stop();
        float def = slime.Stats.GetBaseStat(BaseStatDefinitions.def).Total, hp = slime.Stats.CurrentHealthPoint;

        Hit(Hero, slime, 20, crit: true);
        // A crit multiplies the 20 damage by 1.5 before defense is subtracted. With a defense of
        // 5, the slime loses 30 - 5 = 25.
        Assert.Equal(hp - (20 * 1.5f - def), slime.Stats.CurrentHealthPoint, 3);
        Hit(Hero, slime, 1, crit: false);
        // Damage of 1 is below the slime's defense, yet it still costs exactly 1 point, the
        // minimum.
        Assert.Equal(hp - (20 * 1.5f - def) - 1, slime.Stats.CurrentHealthPoint, 3);

        float heroHp = Hero.Stats.CurrentHealthPoint;
        Hero.Stats.AddHpVirtualByValue(30);
        // Defense is added to the damage so that exactly 20 lands after defense. The 30-point
        // shield absorbs it and 10 of the shield is left.
        Hit(slime, Hero, 20 + Hero.Stats.GetBaseStat(BaseStatDefinitions.def).Total, crit: false);
        Assert.Equal(10, Hero.Stats.CurrentHpVirtual, 3);
        Assert.Equal(heroHp, Hero.Stats.CurrentHealthPoint);
        // This time 30 lands: the remaining 10 of shield absorbs 10, and the other 20 comes off
        // health.
        Hit(slime, Hero, 30 + Hero.Stats.GetBaseStat(BaseStatDefinitions.def).Total, crit: false);
        Assert.Equal(0, Hero.Stats.CurrentHpVirtual);
        Assert.Equal(heroHp - 20, Hero.Stats.CurrentHealthPoint, 3);
    }

    // ---- The skill's cooldown and the buff it leaves, which wears off; the weapon's ammo and reload ----

    [Fact]
    public void GrenadeSlowsForTwoSecondsAndCoolsDown()
    {
        var game = PlayFirstChapter(ToMainMenu());
        var grenade = Hero.Spells.Values.Single(s => s.SpellData.Name == "Grenade");
        Assert.True(WalkTo(new Vector3(6, 0, 8)), "the hero did not get in range");
        Assert.Equal(GameStates.Running, game.GameControllerStates.CurrentStates);

        float speed = Monsters().First().Stats.GetBaseStat(BaseStatDefinitions.move_spd).Total;
        Cast(grenade);
        IAttackableUnit slime = null;
        // The assignment inside the condition keeps the first slowed slime, so the later checks
        // follow that same unit.
        Assert.True(Until(() => (slime = Monsters().FirstOrDefault(Slowed)) != null), "the blast left no slow");
        float slowedAt = Time.time;
        // The slow leaves 70% of the speed. For example, 5 becomes 3.5.
        Assert.Equal(speed * 0.7f, slime.Stats.GetBaseStat(BaseStatDefinitions.move_spd).Total, 3);
        Assert.True(Until(() => grenade.State == SpellState.Cooldown));
        Cast(grenade);
        // A cast during cooldown changes nothing; the state stays Cooldown.
        Assert.Equal(SpellState.Cooldown, grenade.State);
        Assert.True(Until(() => !Slowed(slime)));
        // The slow lasts about 2 seconds. The window allows for the frame steps on either side.
        Assert.InRange(Time.time - slowedAt, 1.9f, 2.2f);
        Assert.Equal(speed, slime.Stats.GetBaseStat(BaseStatDefinitions.move_spd).Total, 3);
        Assert.True(Until(() => grenade.State == SpellState.Ready), "the cooldown did not end");
        // Cooldown is timed from when the slow appeared, not from the tap, so it ends about 8
        // seconds later.
        Assert.InRange(Time.time - slowedAt, 7.5f, 8.5f);
    }

    // Held down, the shoot button fires shot after shot. On a fresh floor, as six shots cannot clear both of its waves
    // (the floor stays in play through the reload).
    [Fact]
    public void PistolFiresWhileItsButtonIsHeldUsesItsAmmoAndReloads()
    {
        PlayFirstChapter(ToMainMenu());
        var pistol = Hero.NormalAttackSpell;
        Assert.Equal(6, pistol.CurrentAmmo);
        Assert.True(WalkTo(new Vector3(6, 0, 6)), "the hero did not get in range");
        var shoot = Hud.ShootJoystick;
        // Aim is clamped to one radius, so the finger always stays on the stick.
        var finger = Finger(shoot, Aim(pistol));
        ((IPointerDownHandler)shoot).OnPointerDown(finger);
        // The press is held with no release until the sixth shot empties the magazine and the
        // weapon switches to Reload.
        Assert.True(Until(() => pistol.State == SpellState.Reload), "the magazine did not run dry");
        ((IPointerUpHandler)shoot).OnPointerUp(finger);
        // Ammo is read right after the release, while the reload is still under way.
        Assert.Equal(0, pistol.CurrentAmmo);
        Assert.True(Until(() => pistol.CurrentAmmo == 6 && pistol.State != SpellState.Reload), "no reload");
        // One more second after the reload shows that no shots were fired once the finger was up.
        float at = Time.time;
        Assert.True(Until(() => Time.time > at + 1));
        Assert.Equal(6, pistol.CurrentAmmo);
    }

    // ---- The movement joystick moves the hero while it is held and stops him when let go; the spell buttons show their icons ----

    [Fact]
    public void JoystickMovesTheHeroWhileHeldAndTheSpellButtonsShowTheirIcons()
    {
        var game = PlayFirstChapter(ToMainMenu());
        Assert.Equal(4, SpellButtons().Count); // Ryan's three skills and the shoot button
        Assert.True(Until(() => SpellButtons().All(b => Field<UnityEngine.UI.Image>(b, "imageSpellIcon").sprite != null)), "a spell button shows no icon");

        var from = Hero.Position;
        Move(Vector3.forward);
        Assert.True(Until(() => game.GameControllerStates.CurrentStates == GameStates.Running), "the first touch did not start the run");
        float at = Time.time;
        Assert.True(Until(() => Time.time > at + 0.5f));
        Stop();
        var to = Hero.Position;
        // Half a second of a straight forward push should move the hero 1 to 4 units along z, with
        // x unchanged.
        Assert.InRange(to.z - from.z, 1, 4);
        Assert.Equal(from.x, to.x, 2);
        at = Time.time;
        Assert.True(Until(() => Time.time > at + 0.5f));
        // After release the hero must stay exactly where he stopped.
        Assert.Equal(to, Hero.Position);

        // Pressed, then dragged to the right: the stick's arrow shows and points there, until the finger lets go.
        Move(Vector3.forward);
        // The stick is already held, so this Move drags rather than pressing a second time.
        Move(Vector3.right);
        var arrow = Field<UnityEngine.UI.Image>(Hud.MoveJoystick.GetComponent<JoyStickHighlightDirectFeedback>(), "directImage");
        Assert.True(arrow.gameObject.activeSelf);
        // Right reads as 270 degrees about z on the arrow.
        Assert.Equal(270, arrow.rectTransform.eulerAngles.z, 1);
        Assert.True(Until(() => Hero.Position.x > to.x + 1), "the hero did not turn right");
        Stop();
        Assert.False(arrow.gameObject.activeSelf);
    }

    // ---- A spell played by the class its data names: Jack, given a shotgun, fires its pellets in a cone ----

    [Fact]
    public void JacksShotgunBlastFiresItsPelletsInACone()
    {
        // A returning player who picked Jack on this device and gave him a shotgun, which the server keeps on him.
        LoginAsGuest();
        var jack = Server.HeroesOf(Me).Single(h => h.ingame_id == 101002);
        // The equip is attached under the server's lock, so it cannot interleave with other access
        // that takes the same lock.
        lock (Server) jack.Equipped.Add(Server.AddEquip(Me, 201002, 1).id);
        // The selected hero is saved on the device before the menu loads, so the run spawns that
        // hero.
        var device = Factory<StorageType, IStorage>.Get<StorageUserInfo>();
        device.Get().SelectedHeroId = jack.id;
        device.Save();
        PlayFirstChapter(ToMainMenu());
        Assert.Equal(101002, Hero.CharData.CharID);
        var blast = Assert.IsType<CombatSystem.Scripts.ShotgunSpell>(Hero.NormalAttackSpell);
        Assert.True(WalkTo(new Vector3(6, 0, 8)), "the hero did not get in range");
        Cast(blast);
        List<ISpellProjectile> pellets = null;
        Assert.True(Until(() => (pellets = GameSpawnManager.Instance.FindAllGameObjects().OfType<ISpellProjectile>().Where(p => p.OriginSpell == blast).ToList()).Count == 3),
            "no three pellets");
        // The three pellets share one round of ammo, taking it from 6 to 5.
        Assert.Equal(5, blast.CurrentAmmo);
        Assert.All(pellets, p => Assert.Equal(Hero.Position.x, p.StartPosition.x, 3));
        // Angles are taken between every pair of pellets, and the zero of a pellet with itself is
        // dropped. Pellets spread at -10, 0 and +10 degrees give only 10 and 20.
        var angles = pellets.SelectMany(p => pellets.Select(q => Math.Round(Vector3.Angle(p.StartDirection, q.StartDirection)))).Where(a => a > 0).Distinct().OrderBy(a => a);
        Assert.Equal(new[] { 10.0, 20.0 }, angles);
    }

    // ---- A visual effect is pooled at its place with its model and goes back to the pool when its lifetime ends ----

    [Fact]
    public void VisualEffectShowsItsModelAtItsPlaceForItsLifetime()
    {
        PlayFirstChapter(ToMainMenu());
        VfxManager.Instance.VisualizeVfx(2, new Vector3(3, 0, 4), Quaternion.identity);
        VfxHandler vfx = null;
        // Pooled handlers may already exist, so only the one that holds a model and the name is
        // taken.
        Assert.True(Until(() => (vfx = Object.FindObjectsOfType<VfxHandler>().FirstOrDefault(v => v.CurrentModel != null && v.Name == "Explosion")) != null), "no effect");
        Assert.Equal("Explosion", vfx.Name);
        Assert.Equal(new Vector3(3, 0, 4), vfx.Position);
        Assert.StartsWith("Explosion", vfx.CurrentModel.name);
        float shownAt = Time.time;
        Assert.True(Until(() => !vfx.gameObject.activeInHierarchy), "the effect stayed");
        // The effect's lifetime is about one second before it goes back to the pool.
        Assert.InRange(Time.time - shownAt, 0.9f, 1.2f);
    }

    // ---- The monsters' behavior trees chase the hero and attack him ----

    [Fact]
    public void MonstersChaseTheHeroAndHitHim()
    {
        var game = PlayFirstChapter(ToMainMenu());
        float hp = Hero.Stats.CurrentHealthPoint;
        var slime = Monsters().First();
        float distance = (slime.Position - Hero.Position).magnitude;
        Move(Vector3.back);
        Assert.True(Until(() => game.GameControllerStates.CurrentStates == GameStates.Running));
        Stop();
        // The hero backs away first, so the slime must close at least 3 units of the starting gap
        // by itself.
        Assert.True(Until(() => (slime.Position - Hero.Position).magnitude < distance - 3), "the slime did not come");
        Assert.True(Until(() => Hero.Stats.CurrentHealthPoint < hp), "the hero was not hit");
    }

    // ---- A race run ends when the hero falls; its floor and time go to the event ----

    [Fact]
    public void RaceRunEndsWhenTheHeroFallsAndSendsItsScoreToTheEvent()
    {
        var menu = ToMainMenu(miraiId: "racer@petopia.io");
        Tap(Field<UnityEngine.UI.Button>(menu, "buttonRacingEvent"));
        Tap(Field<UnityEngine.UI.Button>(Field<RacingEventMainPanel>(Shown<RacingEventPopup>(), "panelMain"), "btnLetGo"));
        Assert.True(Until(() => GameController.Instance is EventRaceGameController c && c.GameControllerStates.CurrentStates == GameStates.WaitForStart, 60),
            "the race did not start");

        var hole = Object.FindObjectOfType<DeadObstacleTrigger>().transform.position;
        Assert.True(WalkTo(hole, () => Visible<RacingEventGameResultWindow>()), "the race did not end");
        Assert.Equal("Defeat", Text(Object.FindObjectOfType<RacingEventGameResultWindow>(), "textGameResult"));
        // Scores are keyed by the event, then by the player's id.
        var score = Server.EventScores[GameServer.PlayRoutes.RaceEventId][Me.id];
        // The hero fell on the first floor, so no floor counts.
        Assert.Equal(0, score.floor);
        Assert.Equal("101001", score.hero);
    }

    // ---- Playing ----

    // The buff cards the buff selection offers, and their names.
    internal static List<BuffSelector> BuffCards() =>
        Field<List<BuffSelector>>(Object.FindObjectOfType<BuffSelectingWindow>(), "cards").Where(c => c.gameObject.activeSelf).ToList();

    internal static string BuffName(BuffSelector card) => Field<TMPro.TMP_Text>(card, "textName").text;

    // Taps the buff card of that name.
    internal static void Pick(string buff) => Tap(BuffCards().First(c => BuffName(c) == buff).GetComponent<UnityEngine.UI.Button>());

    internal static IAttackableUnit Hero => GameController.Instance.GameControllerStates.LocalPlayer;

    /// <summary>
    /// Ordering by GameID keeps First() the same unit from frame to frame.
    /// </summary>
    internal static List<IAttackableUnit> Monsters() =>
        GameSpawnManager.Instance.FindAllGameObjects(TeamId.TeamMonster).OfType<IAttackableUnit>().OrderBy(m => m.GameID).ToList();

    private static bool Named(Object asset, string name) => asset != null && string.Equals(asset.name, name, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// An ended buff can stay in the list, so IsEnded is checked as well.
    /// </summary>
    private static bool Slowed(IAttackableUnit unit) => unit.CharacterBuff.Buffs.Any(b => b.BuffData.ID == 4 && !b.IsEnded);

    // ---- The controls: the in-game window's joysticks, touched as the EventSystem hands them a finger's press, drag and release ----

    internal static InGameWindow Hud => Object.FindObjectsOfType<InGameWindow>().FirstOrDefault(w => w.IsVisible);

    // The spell buttons that show: the skill buttons and the shoot button.
    internal static List<SpellJoyStick> SpellButtons() => Hud == null ? new List<SpellJoyStick>()
        : Field<SpellJoyStick[]>(Hud, "activeSpellJoysticks").Append(Hud.ShootJoystick).Where(b => b.gameObject.activeInHierarchy).ToList();

    // A finger on the stick, off its centre by the offset, in stick radii (the stick's radius is 50 points).
    internal static PointerEventData Finger(Joystick stick, Vector2 offset) =>
        new PointerEventData(EventSystem.current) { position = (Vector2)stick.transform.position + offset * 50 };

    // The movement joystick pushed toward the direction: pressed, or dragged while the finger is on it. Nothing to touch
    // while a window hides the in-game window.
    internal static void Move(Vector3 direction)
    {
        var stick = Hud?.MoveJoystick;
        if (stick == null || !stick.gameObject.activeInHierarchy) return;
        // The direction is normalized and pushed to 0.8 of the radius, so every direction moves
        // the hero at the same strength.
        var finger = Finger(stick, new Vector2(direction.x, direction.z).normalized * 0.8f);
        // A second press is never sent while the stick is held; a drag is sent instead.
        if (stick.isHolding) ((IDragHandler)stick).OnDrag(finger);
        else ((IPointerDownHandler)stick).OnPointerDown(finger);
    }

    // The finger lets go of the movement joystick.
    internal static void Stop()
    {
        var stick = Hud?.MoveJoystick;
        // This does nothing when no finger is down, so callers may call it unconditionally.
        if (stick != null && stick.isHolding) ((IPointerUpHandler)stick).OnPointerUp(Finger(stick, Vector2.zero));
    }

    // Where a finger on the spell's button aims: at the nearest monster, pulled as far as it stands within the spell's
    // range (the screen's up is the map's forward).
    internal static Vector2 Aim(ISpell spell)
    {
        var target = Monsters().OrderBy(m => (m.Position - Hero.Position).sqrMagnitude).FirstOrDefault();
        var d = target == null ? Vector3.forward : target.Position - Hero.Position;
        // The offset is the distance as a share of the cast range. A monster 3 units away with a
        // range of 6 gives half a radius; anything farther is clamped to 1.
        return Vector2.ClampMagnitude(new Vector2(d.x, d.z) / spell.SpellData.CastRange, 1);
    }

    // A tap on the spell's button, aimed (off its centre, out of its dead zone).
    private static void Cast(ISpell spell)
    {
        var button = SpellButtons().Single(b => b.Spell == spell);
        var finger = Finger(button, Aim(spell));
        ((IPointerDownHandler)button).OnPointerDown(finger);
        ((IPointerUpHandler)button).OnPointerUp(finger);
    }

    // Walks toward the point until the condition holds (by default: until the hero stands there).
    internal static bool WalkTo(Vector3 point, Func<bool> done = null)
    {
        bool result = Until(() =>
        {
            if (done != null && done()) return true;
            // With no live hero, keep waiting, because the condition (for example, the revive
            // window) may still come.
            if (Hero == null || Hero.IsDead) return false;
            var d = point - Hero.Position;
            // Height is ignored so that a y difference cannot keep the walk going forever.
            d.y = 0;
            // Within 0.3 units there is no push, so the hero does not overshoot the point.
            if (d.magnitude > 0.3f) Move(d);
            // When a condition is given, arriving does not end the walk; only the condition does.
            return done == null && d.magnitude <= 0.3f;
        });
        Stop();
        return result;
    }

    // Goes for the nearest monster and shoots it when in range, until the condition holds.
    internal static bool Fight(Func<bool> done)
    {
        bool moving = false;
        int frame = 0;
        bool result = Until(() =>
        {
            if (done()) return true;
            var hero = Hero;
            // The hero can be missing between floors, and then there is nothing to fight.
            var target = hero == null ? null : Monsters().OrderBy(m => (m.Position - hero.Position).sqrMagnitude).FirstOrDefault();
            if (target == null) return false;
            var d = target.Position - hero.Position;
            d.y = 0;
            // Beyond 5 units the hero closes in; within 5 he stands and shoots.
            if (d.magnitude > 5f) { Move(d); moving = true; }
            else
            {
                // The movement stick is released before shooting, so the hero is not moving while
                // he fires.
                if (moving) { Stop(); moving = false; }
                // Tapping only every fifth frame, and only when Ready, keeps taps from landing
                // during cooldown or reload.
                if (frame++ % 5 == 0 && hero.NormalAttackSpell.State == SpellState.Ready) Cast(hero.NormalAttackSpell);
            }
            return false;
        }, 120);
        Stop();
        return result;
    }

    // Damage through the game's damage event, as a spell's damage action posts it (no evasion: true hit).
    private static void Hit(IAttackableUnit from, IAttackableUnit target, float damage, bool crit)
    {
        // A crit rate of 1 or 0 makes the crit certain or absent, and a true-hit rate of 1 rules
        // out evasion.
        GameplayHelper.TriggerTakeDamageAction(new DamageEventParameters
        {
            From = from, Targets = new List<IAttackableUnit> { target }, Damage = damage, UseNormalAttackDamage = true,
            CritRate = crit ? 1 : 0, CritDamageRate = 1.5f, TrueHitRate = 1,
        });
    }

    // ---- The way there ----

    // The Campaign button, then Play on the first chapter: the run stands ready for the first input.
    internal static CampaignGameController PlayFirstChapter(MainMenuWindow menu)
    {
        Tap(menu.btnCampaign);
        // The first chapter item is read at once, but its Play button may not be active yet, so
        // the next line waits for it.
        var play = Shown<ChapterSelectionWindow>().FirstItem.BtnPlay;
        Assert.True(Until(() => play.gameObject.activeInHierarchy), "the first chapter shows no Play");
        Tap(play);
        // This waits longer than the default because the gameplay scene has to load first.
        Assert.True(Until(() => GameController.Instance is CampaignGameController c && c.GameControllerStates.CurrentStates == GameStates.WaitForStart
            && Visible<InGameWindow>(), 60), "the run did not start");
        return (CampaignGameController)GameController.Instance;
    }
}
