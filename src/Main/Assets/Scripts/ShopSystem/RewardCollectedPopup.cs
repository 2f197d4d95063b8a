/*
 * Builds reward cells for the "rewards received" window and for any container that lists a shop
 * item's contents. The properties carry the item, equipment and hero lists plus a trophy count.
 * OnPropertiesSet removes the previous cells and spawns one per entry from a hidden template,
 * starting each cell's sprite load without waiting for it. The static helpers turn IShopItemData
 * into those lists and then either open the popup through the OpenWindow event or fill a given
 * container directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class RewardCollectedPopupProperties : WindowProperties
{
    public IEnumerable<KeyValuePair<int, int>> items;
    public IEnumerable<KeyValuePair<int, int>> equipments;
    public IEnumerable<int> heroes;
    public int trophies;
    public Action OnClose;

    public RewardCollectedPopupProperties()
    {
        // The list constructor chains here, so every instance is flagged as a popup.
        isPopup = true;
    }

    public RewardCollectedPopupProperties(IEnumerable<KeyValuePair<int, int>> receiveItem,
        IEnumerable<KeyValuePair<int, int>> equipments = null, IEnumerable<int> heroes = null) : this()
    {
        items = receiveItem;
        this.equipments = equipments;
        this.heroes = heroes;
    }

    /// <summary>
    /// Trophies are not part of the list constructor, so callers set them here before posting the
    /// window.
    /// </summary>
    public void SetTroph(int trophies)
    {
        this.trophies = trophies;
    }
}

/// The "rewards received" popup: one reward cell per item, equipment, hero and the guild trophies.
public class RewardCollectedPopup : AWindowController<RewardCollectedPopupProperties>
{
    [SerializeField] private RewardCell rewardCellPrefab;
    [SerializeField] private Transform container;
    [SerializeField] private Button btnClose;

    private readonly List<RewardCell> cells = new List<RewardCell>();

    protected override void AddListeners()
    {
        btnClose.onClick.AddListener(UI_Close);
    }

    protected override void RemoveListeners()
    {
        btnClose.onClick.RemoveListener(UI_Close);
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        // The template is hidden so that only its clones show; AddCell activates each clone.
        rewardCellPrefab.gameObject.SetActive(false);
        // Cells from an earlier opening are destroyed first, so reopening with new properties does
        // not stack rewards.
        foreach (var cell in cells)
        {
            if (cell != null) Destroy(cell.gameObject);
        }
        cells.Clear();

        // Null lists count as empty. Cells are added in a fixed order: items, equipment, heroes,
        // then the trophy cell when trophies is above zero. The sprite loads run with Forget, so
        // the cells appear at once and their icons fill in later.
        foreach (var item in Properties.items ?? Enumerable.Empty<KeyValuePair<int, int>>())
            AddCell(container).InitGameItem(item.Key, item.Value).Forget();
        foreach (var equip in Properties.equipments ?? Enumerable.Empty<KeyValuePair<int, int>>())
            AddCell(container).InitEquip(equip.Key, equip.Value).Forget();
        foreach (var hero in Properties.heroes ?? Enumerable.Empty<int>())
            AddCell(container).InitHero(hero).Forget();
        if (Properties.trophies > 0)
            AddCell(container).SetTrophy(Properties.trophies);
    }

    public override void UI_Close()
    {
        // The callback is read first and invoked after base.UI_Close, so it runs once the window's
        // own closing is done.
        var onClose = Properties.OnClose;
        base.UI_Close();
        onClose?.Invoke();
    }

    private RewardCell AddCell(Transform parent)
    {
        var cell = Instantiate(rewardCellPrefab, parent);
        cell.gameObject.SetActive(true);
        cells.Add(cell);
        return cell;
    }

    /// Opens this popup with what a bought shop item or bundle gives.
    public static void SetRewardPopup(IShopItemData data)
    {
        if (data == null) return;
        // Shop rewards carry no trophies, so this popup gets none.
        var properties = new RewardCollectedPopupProperties(GetItems(data), GetEquipments(data), GetHeroes(data));
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup, properties));
    }

    /// Fills a container with one reward cell per thing the shop item gives.
    public static void SetRewardContainer(IShopItemData data, RewardCell prefab, Transform parent)
    {
        if (data == null || prefab == null || parent == null) return;
        // Every child except the template itself is destroyed, so a template placed inside the
        // container survives and can be cloned again.
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            var child = parent.GetChild(i);
            if (child != prefab.transform) Destroy(child.gameObject);
        }

        foreach (var item in GetItems(data))
            NewCell(prefab, parent).InitGameItem(item.Key, item.Value).Forget();
        foreach (var equip in GetEquipments(data))
            NewCell(prefab, parent).InitEquip(equip.Key, equip.Value).Forget();
        foreach (var hero in GetHeroes(data))
            NewCell(prefab, parent).InitHero(hero).Forget();
    }

    private static RewardCell NewCell(RewardCell prefab, Transform parent)
    {
        var cell = Instantiate(prefab, parent);
        cell.gameObject.SetActive(true);
        return cell;
    }

    // Items summed by id; the bonus items come with a first purchase.
    private static List<KeyValuePair<int, int>> GetItems(IShopItemData data)
    {
        // For example, ids ["300001","300001"] with amounts [5,3] give one entry, 300001 with 8.
        // The bonus lists are added into the same sums only while AllPurchaseCount is 0.
        var result = new Dictionary<int, int>();
        Add(result, data.ItemIds, data.ItemAmount);
        if (data.AllPurchaseCount == 0) Add(result, data.BonusItem, data.BonusItemAmount);
        return result.ToList();
    }

    private static void Add(Dictionary<int, int> result, List<string> ids, List<int> amounts)
    {
        for (int i = 0; i < (ids?.Count ?? 0); i++)
        {
            // An id that is not a number makes Convert.ToInt32 throw FormatException. An amount
            // missing at that index counts as 0.
            var id = Convert.ToInt32(ids[i]);
            var amount = amounts != null && i < amounts.Count ? amounts[i] : 0;
            result[id] = result.TryGetValue(id, out var sum) ? sum + amount : amount;
        }
    }

    private static List<KeyValuePair<int, int>> GetEquipments(IShopItemData data)
    {
        var result = new List<KeyValuePair<int, int>>();
        for (int i = 0; i < (data.EquipmentIds?.Count ?? 0); i++)
        {
            // A missing or short rarity list gives rarity 1. Equipment entries are not merged, so
            // a repeated id shows twice.
            var rarity = data.EquipmentRarity != null && i < data.EquipmentRarity.Count ? data.EquipmentRarity[i] : 1;
            result.Add(new KeyValuePair<int, int>(Convert.ToInt32(data.EquipmentIds[i]), rarity));
        }
        return result;
    }

    private static List<int> GetHeroes(IShopItemData data)
    {
        return (data.HeroIds ?? new List<string>()).Select(id => Convert.ToInt32(id)).ToList();
    }
}
