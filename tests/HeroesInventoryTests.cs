using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Game.Core;
using UnityEngine;
using Xunit;
using static TestHost;

// H1-H6, I1-I3: heroes, equipment and inventory, played against the server stand-in through the game's view models
// and the screens that stand without their prefab. A new player owns Ryan (101001, wearing the pistol) and Jack
// (101002), armor 231001 and 231002, boots 241001, 2000 gold, 5 of each upgrade material and one Normal Chest.
public class HeroesInventoryTests
{
    public HeroesInventoryTests() => TestHost.Begin();

    // ---- what InitResource holds, then the login as LoginWindowController does it for a guest ----

    private static void Boot()
    {
        Factory<StorageType, IStorage>.Get<StorageUserInfo>().Load(); // a new device: nothing saved yet
        var content = new GameObject("ContentManager").AddComponent<ContentManager>();
        new GameObject("ServiceManager").AddComponent<ServiceManager>();
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("GraphicLoader"));
        Assert.True(Until(() => content.Initialized), "content did not load");
    }

    private static GameServer.Player LoginAsGuest()
    {
        Boot();
        SaveLogin(Run(APIGame.LoginAsGuest(PetopiaExtentions.DeviceID)), true);
        Wait(APIManager.Data.EquipmentViewModel.GetListEquipmentDataModelAsync(0, 50));
        Run(APIManager.Data.VmMyInfo.FetchMyInfo());
        Run(APIManager.Data.VmListHero.FetchSelectedHero());
        return Me;
    }

    private static ListHeroViewModel Heroes => APIManager.Data.VmListHero;
    private static HeroInfoViewModel HeroVm(int ingameId) => Heroes.DictCachedHero.Values.First(h => h.HeroData.ingame_id == ingameId);
    private static GameServer.Hero ServerHero(int ingameId) => TestHost.Server.HeroesOf(Me).First(h => h.ingame_id == ingameId);
    private static EquipmentDataModel Owned(int ingameId) => APIManager.Data.EquipmentViewModel.ListEquipmentDataModel.data.First(e => e.ingame_id == ingameId);
    private static float StatOf(HeroInfoViewModel vm, Helper.StatType stat) => vm.GetFinalStatListCalculated().First(s => s.StatData.ID == (int)stat).Total;

    private static List<T> Shown<T>(Transform container) where T : Component
        => Enumerable.Range(0, container.childCount).Select(container.GetChild).Where(c => c.gameObject.activeSelf)
            .Select(c => c.GetComponent<T>()).Where(c => c != null).ToList();

    // ---- H1: the roster lists the owned heroes; choosing one saves it on the server and locally ----

    [Fact]
    public void RosterListsOwnedHeroesAndTheChosenHeroIsSaved()
    {
        LoginAsGuest();
        var window = new GameObject("ListHeroWindow").AddComponent<ListHeroWindow>();
        window.Show(new ListHeroWindowProperties());

        Assert.Equal("Peto <color=#6CE242>(2/2)", Text(window, "txtTitle"));
        var slots = Shown<ItemUISlotHero>(Field<Transform>(window, "posContainHeroUnlock"));
        Assert.Equal(new[] { "Ryan", "Jack" }, slots.Select(s => Text(s, "txtName")));
        Assert.False(Field<GameObject>(window, "objPartLockedHero").activeSelf);

        var jack = HeroVm(101002);
        Run(jack.PostSelectThisHero());
        Heroes.SelectedHero = jack;
        Assert.True(ServerHero(101002).shown);
        Assert.False(ServerHero(101001).shown);
        Assert.Equal(jack.HeroData.id, Factory<StorageType, IStorage>.Get<StorageUserInfo>().Get().SelectedHeroId);
    }

    // ---- H2: the details add equipment and the set bonus to the hero's base stats ----

    [Fact]
    public void HeroDetailsAddEquipmentAndSetBonusToBaseStats()
    {
        var me = LoginAsGuest();
        Assert.Equal(40 + 10, StatOf(HeroVm(101001), Helper.StatType.Attack)); // base + the pistol
        Assert.Equal(35, StatOf(HeroVm(101002), Helper.StatType.Attack));

        // Ryan puts on the Adventurer armor and boots: their bonuses and the two-piece set bonus join the base stats.
        var ryan = ServerHero(101001);
        ryan.Equipped.AddRange(TestHost.Server.EquipsOf(me).Where(e => e.ingame_id == 231001 || e.ingame_id == 241001).Select(e => e.id));
        Run(Heroes.ReloadHeroList());
        var vm = HeroVm(101001);
        Assert.Equal(500 + 80 + 50, StatOf(vm, Helper.StatType.MaxHP));
        Assert.Equal(10 + 5 + 3 + 5, StatOf(vm, Helper.StatType.Defend));
        Assert.Equal("2 Adventurer Set", vm.GetDictSetEquipVerified()[1].setTitle);
    }

    // ---- H3: a level-up spends its gold and raises the level and stats shown; a rarity-up wants its material ----

    [Fact]
    public void LevelUpSpendsGoldAndRaisesWhatTheUpgradeSheetShows()
    {
        var me = LoginAsGuest();
        var sheet = new GameObject("HeroUpgradeSheet").AddComponent<HeroUpgradeSheet>();
        sheet.Setup(HeroVm(101001));
        var level = Field<HeroUpgradeStatItem>(sheet, "levelItem");
        Assert.Equal("Level 1", Text(level, "txtCurStat"));
        Assert.Equal("Level 2", Text(level, "txtNextStat"));

        sheet.BtnLevelUp.OnClick.Invoke();
        Assert.True(Until(() => Text(level, "txtCurStat") == "Level 2"));
        Assert.Equal("Level 3", Text(level, "txtNextStat"));
        Assert.Equal(2, ServerHero(101001).level);
        Assert.Equal(2000 - 100, me.gold);
        Assert.True(UserInventoryManager.Instance.UserInventory.TryGetItem(ScriptableUserInventory.coinId, out var gold));
        Assert.Equal(1900u, gold.count);

        Run(Heroes.ReloadHeroList());
        Assert.Equal(40 + 10 + 5, StatOf(HeroVm(101001), Helper.StatType.Attack));
        Assert.Equal(500 + 50, StatOf(HeroVm(101001), Helper.StatType.MaxHP));
    }

    [Fact]
    public void RarityUpIsRefusedForWantOfHeroMaterial()
    {
        var me = LoginAsGuest();
        ServerHero(101001).level = 10; // the highest level of a common hero: the sheet offers the rarity-up
        Run(Heroes.ReloadHeroList());
        var toasts = new List<string>();
        Action<object> onOpen = o => { if (o is OpenWindowEventData w && w.properties is ToastProperties p) toasts.Add(p.txtContent); };
        APIEventManager.Dispatcher.RegisterListener(EventID.OpenWindow, onOpen);

        var sheet = new GameObject("HeroUpgradeSheet").AddComponent<HeroUpgradeSheet>();
        sheet.Setup(HeroVm(101001));
        var upgrade = Field<Lean.Gui.LeanButton>(sheet, "btnUpgrade");
        Assert.True(upgrade.gameObject.activeSelf);
        Assert.False(sheet.BtnLevelUp.gameObject.activeSelf);
        upgrade.OnClick.Invoke();
        EngineLoop.RunFrames(10);
        APIEventManager.Dispatcher.RemoveListener(EventID.OpenWindow, onOpen);

        Assert.Equal(new[] { "Insufficient Item" }, toasts);
        Assert.Equal(1, ServerHero(101001).rarity);
        Assert.Equal(5, me.upgrade_material.hero);
        // Past the screen's check (a stale inventory), the server refuses too and takes nothing.
        var error = Assert.ThrowsAny<Exception>(() => Run(HeroVm(101001).PostRarityUpHero()));
        Assert.Contains("Not enough hero upgrade material", error.Message);
        Assert.Equal(2000, me.gold);
    }

    // ---- H4: a locked hero shows how to unlock it; once granted it is revealed and joins the roster ----

    [Fact]
    public void LockedHeroShowsItsUnlockAndIsRevealedWhenGranted()
    {
        var me = LoginAsGuest(); // a player who has not unlocked Jack yet
        foreach (var h in TestHost.Server.HeroesOf(me).Where(h => h.ingame_id == 101002).ToList()) TestHost.Server.Heroes.Remove(h.id);
        Run(Heroes.ReloadHeroList());
        var window = new GameObject("ListHeroWindow").AddComponent<ListHeroWindow>();
        window.Show(new ListHeroWindowProperties());
        Assert.True(Field<GameObject>(window, "objPartLockedHero").activeSelf);
        var locked = Assert.Single(Shown<ItemUISlotHero>(Field<Transform>(window, "posContainHeroLock")));
        Assert.Equal("Jack", Text(locked, "txtName"));
        Assert.Equal("Clear floor 10 of Green Forest to unlock Jack", Text(locked, "txtUnlockCondition"));

        // The campaign grants Jack: the reveal names him and lets the player close it, and the roster lists him.
        TestHost.Server.Give(me, 101002, 1);
        Run(Heroes.ReloadHeroList());
        bool closed = false;
        var reveal = new GameObject("RewardHeroWindow").AddComponent<RewardHeroWindow>();
        reveal.Show(new RewardHeroWindowProperties { IdHeroUnlock = 101002, onClose = () => closed = true });
        Assert.Equal("Jack", Text(reveal, "txtName"));
        Assert.True(Until(() => reveal.CanClose));
        Field<UnityEngine.UI.Button>(reveal, "btnClose").onClick.Invoke();
        Assert.True(closed);
        window.Show(new ListHeroWindowProperties());
        Assert.Equal(new[] { "Ryan", "Jack" }, Shown<ItemUISlotHero>(Field<Transform>(window, "posContainHeroUnlock")).Select(s => Text(s, "txtName")));
        Assert.False(Field<GameObject>(window, "objPartLockedHero").activeSelf);
    }

    // ---- H5: a weapon swap changes the selected hero only ----

    [Fact]
    public void WeaponSwapChangesOnlyTheSelectedHero()
    {
        var me = LoginAsGuest();
        var shotgun = TestHost.Server.AddEquip(me, 201002, 1);
        Wait(APIManager.Data.EquipmentViewModel.GetListEquipmentDataModelAsync(0, 50));
        var jack = HeroVm(101002);
        Heroes.SelectedHero = jack;
        var changes = new List<ChangeEquipEventData>();
        Action<object> onChange = o => changes.Add((ChangeEquipEventData)o);
        APIEventManager.Dispatcher.RegisterListener(EventID.ChangeEquip, onChange);

        var sheet = new GameObject("HeroInventorySheet").AddComponent<HeroInventorySheet>();
        sheet.Setup(jack);
        var items = Field<List<HeroEquipmentItem>>(sheet, "_equipItems");
        Assert.Equal(20, items.Count); // Jack's shotgun and the three armor pieces, padded with empty slots
        Assert.Equal(new[] { 201002, 231001, 231002, 241001 }, items.Where(i => i.SavedData != null).Select(i => i.SavedData.ingame_id).OrderBy(i => i));

        Run(jack.PostChangeWeapon(Owned(201002)));
        APIEventManager.Dispatcher.RemoveListener(EventID.ChangeEquip, onChange);
        Assert.Equal(new[] { shotgun.id }, ServerHero(101002).Equipped);
        Assert.Equal(new[] { Owned(201001).id }, ServerHero(101001).Equipped);
        Assert.Equal(new[] { 201002 }, jack.HeroData.equipped.Select(e => e.equipment.ingame_id));
        Assert.Equal(new[] { 201001 }, HeroVm(101001).HeroData.equipped.Select(e => e.equipment.ingame_id));
        Assert.Equal(shotgun.id, Assert.Single(changes).equipmentId);
        Assert.True(Until(() => Field<List<HeroEquipmentItem>>(sheet, "_equipItems").Any(i => i.SavedData?.id == shotgun.id && i.IsEquipped)));
    }

    [Fact]
    public void ArmorIsSharedByEveryHeroAndWeaponsAreOnlySwapped()
    {
        var me = LoginAsGuest();
        var toasts = new List<string>();
        Action<object> onOpen = o => { if (o is OpenWindowEventData w && w.properties is ToastProperties p) toasts.Add(p.txtContent); };
        APIEventManager.Dispatcher.RegisterListener(EventID.OpenWindow, onOpen);

        bool done = false;
        Run(Heroes.PostEquipItem(Owned(231001), () => done = true));
        Assert.True(done);
        Assert.All(TestHost.Server.HeroesOf(me), h => Assert.Contains(Owned(231001).id, h.Equipped));
        Assert.All(Heroes.DictCachedHero.Values, h => Assert.Contains(h.HeroData.equipped, e => e.equipment.ingame_id == 231001));

        // Another armor takes the slot everywhere; taking it off empties the slot everywhere.
        Run(Heroes.PostEquipItem(Owned(231002)));
        Assert.All(TestHost.Server.HeroesOf(me), h => Assert.DoesNotContain(Owned(231001).id, h.Equipped));
        Run(Heroes.PostUnEquipItem(Owned(231002)));
        Assert.All(TestHost.Server.HeroesOf(me), h => Assert.DoesNotContain(Owned(231002).id, h.Equipped));
        Assert.All(Heroes.DictCachedHero.Values, h => Assert.DoesNotContain(h.HeroData.equipped, e => e.equipment_type == EquipmentType.Armor));

        // A weapon is not put on this way: it is swapped on its hero.
        Run(Heroes.PostEquipItem(Owned(201001)));
        APIEventManager.Dispatcher.RemoveListener(EventID.OpenWindow, onOpen);
        Assert.Equal(new[] { "Can not equip Weapon! You only can swap weapon" }, toasts);
        Assert.Empty(ServerHero(101002).Equipped);
    }

    // ---- H6: an equipment level-up passes the local check and the server; a fusion burns two copies ----

    [Fact]
    public void EquipmentLevelUpSpendsGoldAndMaterialOnce()
    {
        var me = LoginAsGuest();
        var pistol = Owned(201001);
        var equipService = ServiceManager.Instance.GetService<IEquipService>();
        EquipmentDataModel leveled = null;
        equipService.EquipLevelUp(pistol, ok =>
        {
            Assert.True(ok);
            Heroes.PostLevelUpItem(pistol, data => leveled = data).Forget();
        });
        Assert.True(Until(() => leveled != null));
        Assert.Equal(2, leveled.level);
        Assert.Equal(2000 - 50, me.gold);
        Assert.Equal(5 - 1, me.upgrade_material.weapon);
        Assert.Equal(2, HeroVm(101001).HeroData.equipped.Single().equipment.level);

        // Without weapon material the local check refuses before any call.
        me.upgrade_material.weapon = 0;
        Run(APIManager.Data.VmMyInfo.FetchMyInfo());
        bool? second = null;
        equipService.EquipLevelUp(leveled, ok => second = ok);
        Assert.False(second);
        Assert.Equal(2, TestHost.Server.Equips[pistol.id].level);
    }

    [Fact]
    public void FusionBurnsTwoUnwornCopiesIntoTheNextRarity()
    {
        var me = LoginAsGuest();
        var copies = new[] { TestHost.Server.AddEquip(me, 231001, 1), TestHost.Server.AddEquip(me, 231001, 1) };
        Wait(APIManager.Data.EquipmentViewModel.GetListEquipmentDataModelAsync(0, 50));
        var armor = Owned(231001);

        EquipmentDataModel fused = null;
        Run(Heroes.PostUpgradeRarityItem(armor, copies.Select(c => c.id).ToList(), data => fused = data));
        Assert.Equal(2, fused.rarity);
        Assert.Equal(2, TestHost.Server.Equips[armor.id].rarity);
        Assert.False(copies.Any(c => TestHost.Server.Equips.ContainsKey(c.id)));
        Assert.Equal(new[] { 201001, 231001, 231002, 241001 }, APIManager.Data.EquipmentViewModel.ListEquipmentDataModel.data.Select(e => e.ingame_id).OrderBy(i => i));

        // A worn piece is no fuel: the server refuses and burns nothing.
        var boots = TestHost.Server.AddEquip(me, 241001, 1);
        ServerHero(101001).Equipped.Add(boots.id);
        Wait(APIManager.Data.EquipmentViewModel.GetListEquipmentDataModelAsync(0, 50));
        var target = APIManager.Data.EquipmentViewModel.ListEquipmentDataModel.data.First(e => e.ingame_id == 241001 && e.id != boots.id);
        Run(Heroes.PostUpgradeRarityItem(target, new List<int> { boots.id }, _ => throw new InvalidOperationException("fused a worn piece")));
        Assert.True(TestHost.Server.Equips.ContainsKey(boots.id));
        Assert.Equal(1, TestHost.Server.Equips[target.id].rarity);
    }

    // ---- I1: the inventory sorts worn pieces first, then by rarity or by level ----

    [Fact]
    public void InventorySortsByRarityAndByLevel()
    {
        var me = LoginAsGuest();
        foreach (var e in TestHost.Server.EquipsOf(me))
        {
            if (e.ingame_id == 231001) e.level = 3;
            if (e.ingame_id == 231002) e.rarity = 2;
            if (e.ingame_id == 241001) e.level = 2;
        }
        Wait(APIManager.Data.EquipmentViewModel.GetListEquipmentDataModelAsync(0, 50));
        var items = APIManager.Data.EquipmentViewModel.ListEquipmentDataModel.data.Select(e => new InventoryItemData(e)).ToList();

        items.Sort(new InventoryRarityLevelComparer()); // "Sort by Rarity", the window's default
        Assert.Equal(new[] { 201001, 231002, 231001, 241001 }, items.Select(i => i.EquipmentSaveData.ingame_id));
        items.Sort(new InventoryLevelRarityComparer()); // "Sort by Level"
        Assert.Equal(new[] { 201001, 231001, 241001, 231002 }, items.Select(i => i.EquipmentSaveData.ingame_id));
    }

    [Fact]
    public void ExtractionPreviewsAndReturnsTheMaterialsOfUnwornPieces()
    {
        var me = LoginAsGuest();
        var rewards = new List<RewardCollectedPopupProperties>();
        Action<object> onOpen = o => { if (o is OpenWindowEventData w && w.properties is RewardCollectedPopupProperties r) rewards.Add(r); };
        APIEventManager.Dispatcher.RegisterListener(EventID.OpenWindow, onOpen);

        var panel = new GameObject("PanelExtractDetail").AddComponent<PanelExtractDetail>();
        panel.Add(Owned(231002));
        panel.Add(Owned(241001));
        var preview = Assert.Single(Shown<PartItemUpgradeMat>(Field<Transform>(panel, "container")));
        Field<UnityEngine.UI.Button>(panel, "btnExtract").onClick.Invoke();
        var confirm = UnityEngine.Object.FindObjectOfType<Game.UI.ConfirmPopup>();
        Field<Doozy.Runtime.UIManager.Components.UIButton>(confirm, "ButtonConfirm").onClickEvent.Invoke();

        Assert.True(Until(() => rewards.Count == 1));
        APIEventManager.Dispatcher.RemoveListener(EventID.OpenWindow, onOpen);
        Assert.Equal(5 + 2 + 2, me.upgrade_material.equipment);
        Assert.Equal(new[] { 201001, 231001 }, APIManager.Data.EquipmentViewModel.ListEquipmentDataModel.data.Select(e => e.ingame_id));
        Assert.Equal(9u, UserInventoryManager.Instance.UserInventory.DicItemByItem[ScriptableUserInventory.equipUpgradeId].count);

        // The worn pistol is not extracted.
        var error = Assert.ThrowsAny<Exception>(() => Wait(APIManager.Data.EquipmentViewModel.PostExtractItem(new List<int> { Owned(201001).id })));
        Assert.Contains("worn", error.Message);
    }

    // ---- I2: the owned-items cache is built from my info and the equipment list ----

    [Fact]
    public void OwnedItemsCacheHoldsCurrenciesMaterialsAndEquipmentByType()
    {
        int updates = 0;
        Action<object> onUpdate = _ => updates++;
        APIEventManager.Dispatcher.RegisterListener(EventID.UserInventoryItemUpdate, onUpdate);
        LoginAsGuest();
        APIEventManager.Dispatcher.RemoveListener(EventID.UserInventoryItemUpdate, onUpdate);

        var inventory = UserInventoryManager.Instance.UserInventory;
        Assert.True(inventory.HaveItems(new Dictionary<int, uint> { [401002] = 2000, [402001] = 200, [301001] = 5, [701001] = 1 }));
        Assert.False(inventory.HaveItems(new Dictionary<int, uint> { [301001] = 6 }));
        Assert.True(updates >= 1);

        var equips = UserInventoryManager.Instance.EquipInventoryData;
        Assert.Equal(new[] { 231001, 231002 }, equips.GetAllEquipByType(EquipmentType.Armor).Select(e => e.ingame_id));
        Assert.True(equips.IsEquipByAnyChar(Owned(201001)));
        Assert.False(equips.IsEquipByAnyChar(Owned(231001)));
        Assert.Equal(201001, equips.GetWeaponEquip(HeroVm(101001).HeroData).ingame_id);
        Heroes.SelectedHero = HeroVm(101002);
        Assert.True(equips.IsEquipedByOtherCharacter(Owned(201001)));
    }

    // ---- I3: a chest opened from its pack panel lands in the inventory ----

    [Fact]
    public void ChestOpenedFromItsPanelLandsInTheInventory()
    {
        var me = LoginAsGuest();
        var opened = new List<object>();
        Action<object> onOpen = o => { if (o is OpenWindowEventData w && w.windowType == UINameType.BoxOpenPanel) opened.Add(w.properties); };
        APIEventManager.Dispatcher.RegisterListener(EventID.OpenWindow, onOpen);

        var inventory = UserInventoryManager.Instance.UserInventory;
        Assert.True(inventory.TryGetItem(701001, out var chest));
        var pack = ServiceManager.Instance.GetService<IItemPackService>().GetItemPack(ContentManager.Instance.GetGameItem(701001));
        var panel = new GameObject("PackNormalItemInfoPanel").AddComponent<PackNormalItemInfoPanel>();
        panel.Setup(chest, pack);
        Assert.Equal("Own: 1", Text(panel, "txtAmount"));
        Assert.Equal(2, Shown<PackItemCell>(Field<Transform>(panel, "container")).Count); // gold and an armor piece

        Field<UnityEngine.UI.Button>(panel, "btnOpen").onClick.Invoke();
        Assert.True(Until(() => opened.Count == 1));
        APIEventManager.Dispatcher.RemoveListener(EventID.OpenWindow, onOpen);
        var shown = (BoxOpenProperties)opened[0];
        Assert.Equal(new[] { new KeyValuePair<int, int>(401002, 200) }, shown.items);
        Assert.Equal(new[] { new KeyValuePair<int, int>(231001, 1) }, shown.equipments);

        Assert.Equal(0, TestHost.Server.Balance(me, 701001));
        Assert.Equal(2200, me.gold);
        Assert.Equal(2200u, inventory.DicItemByItem[401002].count);
        Assert.Equal(0u, inventory.DicItemByItem[701001].count);
        Assert.Equal(2, APIManager.Data.EquipmentViewModel.ListEquipmentDataModel.data.Count(e => e.ingame_id == 231001));
    }
}
