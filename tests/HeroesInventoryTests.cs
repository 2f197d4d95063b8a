using System;
using System.Collections.Generic;
using System.Linq;
using Lean.Gui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestHost;

// Heroes, equipment and inventory, from the start's main menu by the player's taps. A new player owns
// Ryan (101001, wearing the pistol) and Jack (101002), armor 231001 and 231002, boots 241001, 2000 gold, 200 gems,
// 5 of each upgrade material and one Normal Chest; the tests change that on the server before the player signs in.
public class HeroesInventoryTests
{
    /// <summary>
    /// xUnit builds a new instance for every fact, so Begin runs before each test.
    /// </summary>
    public HeroesInventoryTests() => TestHost.Begin();

    // ---- The way in ----

    // The guest of this device, with the heroes and equipment features unlocked and whatever the test sets, reaches the main menu.
    private static MainMenuWindow MainMenu(Action<GameServer.Player> setup = null)
    {
        var player = Server.NewPlayer(PetopiaExtentions.DeviceID, null);
        player.game_feature_unlocked.AddRange(new[] { 5, 3 });
        // Setup runs after the player exists and before ToMainMenu, so its changes are what the
        // client loads at sign-in.
        setup?.Invoke(player);
        return ToMainMenu();
    }

    private static ListHeroWindow Roster(Action<GameServer.Player> setup = null)
    {
        Tap(Field<Button>(MainMenu(setup), "buttonHeroes"));
        return Shown<ListHeroWindow>();
    }

    private static GameServer.Hero Hero(GameServer.Player p, int ingameId) => Server.HeroesOf(p).First(h => h.ingame_id == ingameId);

    /// <summary>
    /// Only active children count, in hierarchy order; the order asserts rely on that being the
    /// display order.
    /// </summary>
    private static List<ItemUISlotHero> Slots(ListHeroWindow roster, string container)
        => Field<Transform>(roster, container).Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<ItemUISlotHero>()).ToList();

    private static string NameAndLevel(ItemUISlotHero slot) => Text(slot, "txtName") + " " + Text(slot, "txtLevel");

    // A hero's details, opened by tapping its slot in the roster.
    internal static HeroSelectionWindow Details(ListHeroWindow roster, string name)
    {
        // First throws if the name is not among unlocked slots; locked heroes sit in
        // posContainHeroLock.
        Tap(Slots(roster, "posContainHeroUnlock").First(s => Text(s, "txtName") == name).GetComponent<Button>());
        return Shown<HeroSelectionWindow>(w => w.IsVisible);
    }

    // A tab of the details: 0 info, 1 inventory, 2 upgrade, 3 skills.
    private static T Tab<T>(HeroSelectionWindow details, int index) where T : BasePanel
    {
        Tap(Field<List<LeanToggle>>(details, "listToggleTab")[index].GetComponent<Button>());
        return Shown<T>();
    }

    private static string Toast() => Text(Shown<Toast>(), "txtContentPrefab");

    // ---- The roster lists the server's heroes; choosing another hero shows its details and makes it active ----

    [Fact]
    public void RosterListsTheServersHeroesAndAnotherHeroIsChosen()
    {
        var errors = new List<string>();
        // The message and its stack trace are joined, so a class named only in the trace still
        // counts; warnings and plain logs are ignored.
        Application.LogCallback onLog = (message, trace, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(message + trace); };
        Application.logMessageReceived += onLog;
        var roster = Roster(p => Hero(p, 101002).level = 3);
        // The handler is removed before the asserts, so only errors from sign-in and opening the
        // roster are counted.
        Application.logMessageReceived -= onLog;
        // The start's screens are built without errors and the lobby's hero wears his pistol.
        Assert.DoesNotContain(errors, e => e.Contains("HeroEquipmentItem") || e.Contains("UnlockHeroWindow") || e.Contains("Character3dRenderer"));
        var lobby = Field<GameObject>(UnityEngine.Object.FindObjectOfType<Character3dRenderer>(), "currentCharacter");
        // Exactly one child under the right-hand bone: none means the pistol was not attached, and
        // two means it was attached twice.
        Assert.Equal(1, lobby.transform.Find("Bone_Weapon_R").childCount);

        Assert.Equal(new[] { "Ryan Lv.1", "Jack Lv.3" }, Slots(roster, "posContainHeroUnlock").Select(NameAndLevel));
        Assert.False(Field<GameObject>(roster, "objPartLockedHero").activeSelf);
        var sort = Field<TMPro.TMP_Dropdown>(roster, "dropDownSort");
        Assert.Equal(new[] { "Rarity", "Level" }, sort.options.Select(o => o.text));
        // Index 1 is "Level" in the options asserted above; the new order is checked only after
        // btnSort is tapped.
        sort.value = 1; // the player picks "Level"
        Tap(Field<Button>(roster, "btnSort"));
        // Sorting by level puts the higher level first: Jack at 3 before Ryan at 1.
        Assert.Equal(new[] { "Jack Lv.3", "Ryan Lv.1" }, Slots(roster, "posContainHeroUnlock").Select(NameAndLevel));

        var details = Details(roster, "Jack");
        var info = Shown<HeroInfoSheet>();
        Assert.Equal("Jack", Text(info, "txtName"));
        // The cap of 10 belongs to rarity 1; after a rarity-up the upgrade sheet shows "Max Level
        // 20".
        Assert.Equal("Level 3/<color=#B5ACA1>10", Text(info, "txtLevel"));
        // HP, attack and defense: base stats plus what level 3 adds (LevelUpData: 130 HP and 8 attack).
        Assert.Equal(new[] { "780", "43", "15" }, Field<List<ItemUIStatRow>>(info, "heroStatItems").Select(r => Text(r, "textStatValue")));

        var change = Field<LeanButton>(details, "btnChangeHero");
        Assert.Equal("Change Hero", change.GetComponent<TMPro.TMP_Text>().text);
        Tap(change);
        // The server answers later, so the label is polled rather than read at once.
        Assert.True(Until(() => change.GetComponent<TMPro.TMP_Text>().text == "Selected"), "Jack did not become the active hero");
        // Exactly one hero is shown: choosing Jack clears Ryan's flag on the server.
        Assert.True(Hero(Me, 101002).shown);
        Assert.False(Hero(Me, 101001).shown);
        Assert.False(change.interactable);

        // The hero's name and a stat's button tell what they are, until a tap closes it; the stats button lists every stat.
        Tap(info.transform.Find("btnSeeHeroName").GetComponent<Button>());
        var about = Shown<HeroStatDetailPanel>();
        Assert.Equal(("Jack", "A street brawler with a shotgun."), (Text(about, "txtTitle"), Text(about, "txtDes")));
        Tap(about.transform.Find("btnTapToClose").GetComponent<Button>());
        Assert.False(about.gameObject.activeSelf);
        Tap(Field<GameObject>(Field<List<ItemUIStatRow>>(info, "heroStatItems")[2], "btnStatDesc").GetComponent<Button>());
        Assert.Equal(("Defense", "Damage taken is reduced"), (Text(about, "txtTitle"), Text(about, "txtDes")));
        Tap(info.transform.Find("btnSeeHeroStat").GetComponent<Button>());
        var all = Field<ItemUIStatRow[]>(Shown<HeroStatOverviewPanel>(), "heroStatItems");
        // Only the first six rows are checked; evade and crit show as percents with one decimal.
        Assert.Equal(new[] { "780", "43", "15", "5.0%", "5.0%", "4.5" }, all.Take(6).Select(r => Text(r, "textStatValue"))); // evade, crit, speed too
    }

    // ---- The hero chosen in the roster plays the next run, with his own skills ----

    [Fact]
    public void ChosenHeroPlaysTheNextRun()
    {
        var menu = MainMenu();
        Tap(Field<Button>(menu, "buttonHeroes"));
        var details = Details(Shown<ListHeroWindow>(), "Jack");
        var change = Field<LeanButton>(details, "btnChangeHero");
        Tap(change);
        Assert.True(Until(() => !change.interactable), "Jack did not become the active hero");
        // Both the details and the roster are closed so the main menu is on top when the chapter
        // starts.
        Tap(Field<Button>(details, "buttonClose"));
        Tap(Field<Button>(Shown<ListHeroWindow>(w => w.IsVisible), "buttonClose"));

        CombatTests.PlayFirstChapter(menu);
        Assert.Equal(101002, CombatTests.Hero.CharData.CharID);
        Assert.Equal(new[] { "JackSkill01", "JackSkill02", "JackSkill03" },
            Field<SpellJoyStick[]>(CombatTests.Hud, "activeSpellJoysticks").Select(b => b.Spell.GetType().Name));
    }

    // ---- A level-up and a rarity-up spend what the upgrade data says; one is refused for want of materials ----

    [Fact]
    public void LevelUpAndRarityUpSpendWhatTheUpgradeDataSays()
    {
        // Ryan at 9 is one level below his rarity's cap of 10, and Jack at 10 is at it. With 15
        // materials one rarity-up of 10 is paid, leaving 5, too few for Jack's.
        var roster = Roster(p => { Hero(p, 101001).level = 9; Hero(p, 101002).level = 10; p.upgrade_material.hero = 15; });
        var details = Details(roster, "Ryan");
        var upgrade = Tab<HeroUpgradeSheet>(details, 2);
        var level = Field<HeroUpgradeStatItem>(upgrade, "levelItem");
        var coin = Field<CurrencyButton>(Field<PartItemConsumeHero>(upgrade, "partItemUpgrade"), "btnCoin");
        Assert.Equal(("Level 9", "Level 10"), (Text(level, "txtCurStat"), Text(level, "txtNextStat")));
        Assert.Equal("900", Text(coin, "textAmount")); // LevelUpData: 401002 x900 to reach level 10

        Tap(upgrade.BtnLevelUp);
        Assert.True(Until(() => Text(level, "txtCurStat") == "Max Level 10"), "the level-up did not land");
        // Gold: 2000 - 900 = 1100.
        Assert.Equal((10, 2000 - 900), (Hero(Me, 101001).level, Me.gold));
        Assert.Equal("Max Level 20", Text(level, "txtNextStat"));
        // At the level cap the coin shows the rarity-up price instead of a level-up price.
        Assert.Equal("500", Text(coin, "textAmount")); // RarityUpData: 301001 x10 and 401002 x500 for rarity 2
        var material = Field<Transform>(Field<PartItemConsumeHero>(upgrade, "partItemUpgrade"), "itemMaterailContain").GetChild(0);
        // Owned over needed: 15 held, 10 asked.
        Assert.True(Until(() => Text(material.GetComponent<PartItemUpgradeMat>(), "txtAmount") == "15/<color=#71FF3F>10"));

        Tap(Field<LeanButton>(upgrade, "btnUpgrade"));
        Assert.True(Until(() => Hero(Me, 101001).rarity == 2), "the rarity-up did not land");
        // Gold 1100 - 500 = 600; materials 15 - 10 = 5.
        Assert.Equal((1100 - 500, 15 - 10), (Me.gold, Me.upgrade_material.hero));

        // Jack, at his rarity's highest level too, wants 10 materials and 5 are left: the screen refuses, the server keeps all.
        Tap(Field<Button>(details, "buttonClose"));
        upgrade = Tab<HeroUpgradeSheet>(Details(Shown<ListHeroWindow>(w => w.IsVisible), "Jack"), 2);
        Tap(Field<LeanButton>(upgrade, "btnUpgrade"));
        Assert.Equal("Insufficient Item", Toast());
        // Jack stays at rarity 1, and gold and materials stay where the rarity-up left them.
        Assert.Equal((1, 600, 5), (Hero(Me, 101002).rarity, Me.gold, Me.upgrade_material.hero));
    }
    // ---- A locked hero is bought with the gems its unlock asks, revealed and listed ----

    [Fact]
    public void LockedHeroIsBoughtRevealedAndListed()
    {
        // Removing Jack's server record is what makes him locked; 500 gems covers his 300 price.
        var roster = Roster(p => { Server.Heroes.Remove(Hero(p, 101002).id); p.gem = 500; });
        Assert.True(Field<GameObject>(roster, "objPartLockedHero").activeSelf);
        var locked = Assert.Single(Slots(roster, "posContainHeroLock"));
        Assert.Equal(("Jack", "Unlock with 300 gems"), (Text(locked, "txtName"), Text(locked, "txtUnlockCondition")));

        Tap(locked.GetComponent<Button>());
        var unlock = Shown<UnlockHeroWindow>();
        Assert.Equal("Jack", Text(Shown<HeroInfoSheet>(), "txtName"));
        var view = Field<CharVisualComponent>(unlock, "charVisual"); // Jack shows in 3D
        // The model loads later, so currentCharacter can be null until then; the holder's scale
        // also has to settle.
        Assert.True(Until(() => Field<Transform>(view, "characterHolder").localScale == Vector3.one && Field<GameObject>(view, "currentCharacter")?.name.StartsWith("Hero_Jack") == true));
        var buy = Field<Transform>(unlock, "goBuyContainer").GetChild(0);
        Assert.Equal("300", buy.Find("cost/frame/txt_cost").GetComponent<TMPro.TMP_Text>().text);
        Tap(buy.GetComponent<Button>());

        var reveal = Shown<RewardHeroWindow>(w => w.IsVisible);
        Assert.Equal("Jack", Text(reveal, "txtName"));
        // The close button is tapped only once the reveal reports it can close.
        Assert.True(Until(() => reveal.CanClose));
        Tap(Field<Button>(reveal, "btnClose"));
        roster = Shown<ListHeroWindow>(w => w.IsVisible);
        // The roster rebuilds after the reveal closes, so the count is polled.
        Assert.True(Until(() => Slots(roster, "posContainHeroUnlock").Count == 2), "Jack is not listed");
        Assert.Equal(new[] { "Ryan", "Jack" }, Slots(roster, "posContainHeroUnlock").Select(s => Text(s, "txtName")));
        Assert.False(Field<GameObject>(roster, "objPartLockedHero").activeSelf);
        // Gems: 500 - 300 = 200.
        Assert.Equal(500 - 300, Me.gem);

        // With the heroes reloaded, the selected hero still puts a piece on and takes it off.
        var details = Details(roster, "Ryan");
        TapAndWait(PieceInfo(Tab<HeroInventorySheet>(details, 1), 231001), "btnEquip");
        Tap(ArmorSlot(details).GetComponent<LeanButton>());
        TapAndWait(Shown<EquipInfoInHeroPanel>(), "btnUnEquip");
        // After the armor comes off, Ryan wears only his pistol again.
        Assert.Equal(new[] { 201001 }, Worn(101001));
    }
    // ---- Two pieces are put on, the weapon is swapped and a piece is taken off ----

    private static HeroEquipmentItem Piece(HeroInventorySheet sheet, int ingameId, int rarity = 1)
    {
        HeroEquipmentItem item = null;
        // Padding slots have no SavedData, hence the null check. Rarity is matched too, because
        // two pistols share 201001 in the swap test.
        Assert.True(Until(() => (item = Field<List<HeroEquipmentItem>>(sheet, "_equipItems").FirstOrDefault(i => i.SavedData?.ingame_id == ingameId && i.SavedData.rarity == rarity)) != null));
        return item;
    }

    private static EquipInfoInHeroPanel PieceInfo(HeroInventorySheet sheet, int ingameId, int rarity = 1)
    {
        Tap(Piece(sheet, ingameId, rarity).BtnChoose);
        return Shown<EquipInfoInHeroPanel>();
    }

    // Taps a button of the equipment info, which closes once the server has answered.
    private static void TapAndWait(EquipInfoInHeroPanel panel, string button)
    {
        Tap(Field<LeanButton>(panel, button));
        Assert.True(Until(() => !panel.gameObject.activeSelf), button + " did not finish");
    }

    private static EquipGeneralItem ArmorSlot(HeroSelectionWindow details)
        => Field<List<EquipGeneralItem>>(Field<PanelHeroGeneralInfo>(details, "panelHeroGeneralInfo"), "equipGeneralItems").First(i => i.EquipType == CombatSystem.Core.EquipmentType.Armor);

    /// <summary>
    /// Equipped holds server equip ids, mapped here to ingame ids and sorted so asserts don't
    /// depend on the order pieces were put on.
    /// </summary>
    private static List<int> Worn(int ingameId) => Hero(Me, ingameId).Equipped.Select(id => Server.Equips[id].ingame_id).OrderBy(i => i).ToList();

    [Fact]
    public void PiecesArePutOnSwappedAndTakenOff()
    {
        // A second pistol at rarity 2 is added, for the swap below.
        var details = Details(Roster(p => Server.AddEquip(p, 201001, 2)), "Ryan");
        var sheet = Tab<HeroInventorySheet>(details, 1);
        // Five real pieces plus fifteen empty slots make 20.
        Assert.Equal(20, Field<List<HeroEquipmentItem>>(sheet, "_equipItems").Count); // his two pistols and three armor pieces, padded with empty slots

        TapAndWait(PieceInfo(sheet, 231001), "btnEquip");
        TapAndWait(PieceInfo(sheet, 241001), "btnEquip");
        Assert.Equal(new[] { 201001, 231001, 241001 }, Worn(101001));
        // Putting armor on Ryan also shows it on Jack.
        Assert.Equal(new[] { 231001, 241001 }, Worn(101002)); // armor is shared by every hero
        // Swap replaces the worn rarity-1 pistol with the rarity-2 copy.
        TapAndWait(PieceInfo(sheet, 201001, 2), "btnSwap");
        Assert.Equal(2, Server.Equips[Hero(Me, 101001).Equipped.First(id => Server.Equips[id].equipment_type == 1)].rarity);

        // The armor slot of the hero's equipment shows what he wears; from there it is taken off.
        var armorSlot = ArmorSlot(details);
        // The armor slot fills after the server answers, so it is polled.
        Assert.True(Until(() => armorSlot.SavedData?.ingame_id == 231001));
        Tap(armorSlot.GetComponent<LeanButton>());
        TapAndWait(Shown<EquipInfoInHeroPanel>(), "btnUnEquip");
        Assert.Equal(new[] { 201001, 241001 }, Worn(101001));
        // Taking the armor off Ryan removes it from Jack as well.
        Assert.Equal(new[] { 241001 }, Worn(101002));
    }
    // ---- The inventory lists, filters and sorts, shows a piece and extracts one ----

    private static InventoryWindow Inventory(Action<GameServer.Player> setup = null)
    {
        Tap(Field<Button>(MainMenu(setup), "buttonInventory"));
        return Shown<InventoryWindow>(w => w.IsVisible);
    }

    // The cells that show something, in the grid's order.
    private static List<InventoryCell> Cells() => UnityEngine.Object.FindObjectsOfType<InventoryCell>()
        .Where(c => c.Data != null && !c.IsEmpty()).OrderBy(c => c.Index).ToList();

    private static int[] Pieces() => Cells().Where(c => c.Data.EquipmentSaveData != null).Select(c => c.Data.EquipmentSaveData.ingame_id).ToArray();

    private static void TapCell(Func<InventoryItemData, bool> which) => Tap(Field<Button>(Cells().First(c => which(c.Data)), "btnClick"));

    [Fact]
    public void InventoryListsFiltersSortsShowsAndExtracts()
    {
        var inventory = Inventory(p =>
        {
            foreach (var e in Server.EquipsOf(p))
            {
                e.is_new = false; // seen before: a tap shows a piece at once
                if (e.ingame_id == 231001) e.level = 3;
                if (e.ingame_id == 231002) e.rarity = 2;
            }
        });
        // Pieces first, by rarity then level, then the materials and the chest.
        Assert.Equal(new[] { 201001, 231002, 231001, 241001 }, Pieces());
        Assert.Equal(new[] { 301001, 301002, 301003, 701001 }, Cells().Where(c => c.Data.EquipmentSaveData == null).Select(c => c.Data.GameItemSaveData.id).OrderBy(i => i));
        Assert.Equal("Item owned <color=#8D693E>8", Text(Field<InventoryExtract>(inventory, "inventoryExtract"), "txtItemOwned"));

        var filter = Field<InventoryFilter>(inventory, "inventoryFilter");
        Tap(Field<Button>(Field<FilterItem>(filter, "filterArmor"), "btnClick"));
        // Within armor, the rarity-2 piece comes before the level-3 rarity-1 piece.
        Assert.Equal(new[] { 231002, 231001 }, Pieces());
        var sort = Field<InventorySort>(inventory, "inventorySort");
        Tap(Field<Button>(sort, "btnSort"));
        Tap(Field<List<InventoryToggleSort>>(sort, "sortToggles")[1].toggle); // "Level"
        // Sorting by level puts 231001, at level 3, first.
        Assert.Equal(new[] { 231001, 231002 }, Pieces());
        Assert.Equal("Sort by Level", Text(sort, "txtBtnSort"));

        TapCell(d => d.EquipmentSaveData.ingame_id == 231002);
        var info = Shown<EquipInfoInInventoryPanel>();
        // "Rare" and a cap of 20 come from rarity 2; the rarity-1 armor below shows a cap of 10.
        Assert.Equal(("Rare Iron Armor", "Level 1/20"), (Text(info, "txtName"), Text(info, "txtLevel")));

        // Extraction lists the unworn pieces, previews what the chosen one gives back and returns it.
        Tap(Field<Button>(Field<InventoryExtract>(inventory, "inventoryExtract"), "btnExtract"));
        Tap(Field<Button>(Field<FilterItem>(filter, "filterAll"), "btnClick"));
        // The pistol is missing because Ryan wears it; only unworn pieces are offered.
        Assert.Equal(new[] { 231001, 231002, 241001 }, Pieces());
        TapCell(d => d.EquipmentSaveData.ingame_id == 231002);
        var detail = Field<PanelExtractDetail>(inventory, "panelExtractDetail");
        var preview = Field<Transform>(detail, "container").GetChild(0).GetComponent<PartItemUpgradeMat>();
        Assert.True(Until(() => Text(preview, "txtAmount") == "4"), "the preview did not show"); // EquipRarityUpData: 301003 x4 at rarity 2
        Tap(Field<Button>(detail, "btnExtract"));
        Confirm();
        Shown<RewardCollectedPopup>();
        Assert.DoesNotContain(Server.EquipsOf(Me), e => e.ingame_id == 231002);
        // Materials: 5 + 4 = 9.
        Assert.Equal(5 + 4, Me.upgrade_material.equipment);
    }
    // ---- A piece is levelled up for what its data costs, then fused with two copies into the next rarity ----

    [Fact]
    public void PieceIsLevelledUpAndFused()
    {
        // Two rarity-1 copies of the armor are kept as fusion fodder and checked by id afterwards.
        var copies = new List<GameServer.Equip>();
        var inventory = Inventory(p =>
        {
            copies.Add(Server.AddEquip(p, 231001, 1));
            copies.Add(Server.AddEquip(p, 231001, 1));
            foreach (var e in Server.EquipsOf(p)) e.is_new = false;
        });
        var armor = Server.EquipsOf(Me).First(e => e.ingame_id == 231001);
        // All three pieces share ingame id 231001, so the tap is matched by server id to reach the
        // one piece not used as a copy.
        TapCell(d => d.EquipmentSaveData?.id == armor.id);
        // The panel is waited on until it shows the rarity-1 armor at level 1.
        var info = Shown<EquipInfoInInventoryPanel>(p => Text(p, "txtLevel") == "Level 1/10");
        var coin = Field<CurrencyButton>(Field<PartItemConsumeEquip>(info, "partConsumeEquip"), "btnCoin");
        Assert.Equal("50", Text(coin, "textAmount")); // EquipLevelUpData: 401002 x50 and 301003 x1 to reach level 2

        Tap(Field<LeanButton>(info, "btnLevelUp"));
        Assert.True(Until(() => Text(info, "txtLevel") == "Level 2/10"), "the level-up did not land");
        // Gold 2000 - 50 = 1950; equipment materials 5 - 1 = 4.
        Assert.Equal((2, 2000 - 50, 5 - 1), (armor.level, Me.gold, Me.upgrade_material.equipment));

        Tap(Field<LeanButton>(info, "btnFuse"));
        var fuse = Shown<FuseItemPanel>();
        var cells = UnityEngine.Object.FindObjectsOfType<BlacksmithCell>().Where(c => c.Data != null).ToList();
        // The fusion list holds exactly the two copies, never the piece being fused.
        Assert.Equal(copies.Select(c => c.id).OrderBy(i => i), cells.Select(c => c.Data.SavedData.id).OrderBy(i => i));
        foreach (var cell in cells) Tap(Field<Button>(cell, "btnClick"));
        Tap(Field<LeanButton>(fuse, "btnFusion"));
        var reveal = Shown<RewardFusePanel>();
        var close = Field<GameObject>(reveal, "goTapToPlay");
        Assert.True(Until(() => close.activeSelf), "the fusion did not play");
        Tap(close.GetComponent<Button>());
        // armor is the server's own record, so its rarity is read without a reload.
        Assert.Equal(2, armor.rarity);
        Assert.DoesNotContain(Server.EquipsOf(Me), e => copies.Any(c => c.id == e.id));
    }

    // ---- A chest opens from its panel into what its pack holds ----

    [Fact]
    public void ChestOpensIntoWhatItsPackHolds()
    {
        var inventory = Inventory(p => { foreach (var e in Server.EquipsOf(p)) e.is_new = false; });
        Tap(Field<Button>(Field<FilterItem>(Field<InventoryFilter>(inventory, "inventoryFilter"), "filterSpecial"), "btnClick"));
        TapCell(d => d.GameItemSaveData.id == 701001);
        var pack = Shown<PackNormalItemInfoPanel>();
        Assert.Equal(("Normal Chest", "Own: 1"), (Text(pack, "txtName"), Text(pack, "txtAmount")));
        Assert.Equal(2, Field<Transform>(pack, "container").Cast<Transform>().Count(t => t.gameObject.activeSelf)); // gold and an armor piece

        Tap(Field<Button>(pack, "btnOpen"));
        var opened = Shown<BoxOpenPanel>(p => p.IsVisible);
        // The chest is used up, and the pack's gold adds 200 to the 2000.
        Assert.Equal((0, 2000 + 200), (Server.Balance(Me, 701001), Me.gold));
        // The starting armor plus the one from the chest.
        Assert.Equal(2, Server.EquipsOf(Me).Count(e => e.ingame_id == 231001));
    }
}
