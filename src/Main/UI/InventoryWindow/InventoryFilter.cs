/*
 * Builds the inventory grid's item list for the chosen filter tab, and sets the new-item badges on
 * those tabs. It also defines a sort toggle that reports its key when the toggle turns on. Each
 * filter click marks its tab as chosen and gathers equipment from the API data model, counted game
 * items from the user inventory, or both. OnCompare then sorts the equipment, the list is padded
 * to 24 slots and handed to the grid, and OnFilter is raised with the real item count. Extract
 * mode, read from InventoryWindow, leaves out equipped gear and hides the special tab.
 * ResetCurFilter and OnActiveExtractMode rebuild the list by replaying the current tab's click.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Core;
using CombatSystem.Content;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class InventoryToggleSort : MonoBehaviour
{
    public Toggle toggle;
    public Action<string> OnToggle;
    public string keySort;
    /// <summary>
    /// Holds the last isOn value seen, so that OnToggle fires only on an off-to-on change. OnEnable
    /// resyncs it with the toggle.
    /// </summary>
    public bool curIsOn;
    private void Awake()
    {
        toggle.onValueChanged.AddListener(OnToggleValueChange);
    }

    private void OnEnable()
    {
        curIsOn = toggle.isOn;
    }
    private void OnDestroy()
    {
        toggle.onValueChanged.RemoveAllListeners();
    }

    /// <summary>
    /// Raises OnToggle only when the new value is true and curIsOn was false. Off to on fires; on
    /// to on and on to off do not. Every call then stores the new value.
    /// </summary>
    private void OnToggleValueChange(bool isChange)
    {
        if (isChange)
        {
            if (isChange != curIsOn)
                OnToggle?.Invoke(keySort);
        }
        curIsOn = isChange;
    }

    /// <summary>
    /// Trace from off: the manual Invoke(true) fires OnToggle and sets curIsOn to true. Setting
    /// isOn then raises onValueChanged(true) again, but curIsOn already matches, so OnToggle does
    /// not fire twice.
    /// </summary>
    public void Init()
    {
        this.toggle.onValueChanged.Invoke(true);
        this.toggle.isOn = true;
    }
}

public class InventoryFilter : MonoBehaviour
{
    [SerializeField] private FilterItem filterAll;
    [SerializeField] private FilterItem filterWeapon;
    [SerializeField] private FilterItem filterGloves;
    [SerializeField] private FilterItem filterArmor;
    [SerializeField] private FilterItem filterBoost;
    [SerializeField] private FilterItem filterNecklec;
    [SerializeField] private FilterItem filterRing;
    [SerializeField] private FilterItem filterPet;
    [SerializeField] private FilterItem filterHat;
    [SerializeField] private FilterItem filterSpecial;
    [SerializeField] private InventoryGridView gridView;
    [SerializeField] private InventoryExtract inventoryExtract;

    /// <summary>
    /// Null until the first SetCurFilter call, which Init makes through FilterAll. ResetCurFilter
    /// and OnActiveExtractMode dereference it, so Init must run first.
    /// </summary>
    FilterItem curFilter;
    /// <summary>
    /// The last list given to the grid, padding included. It stays null until a filter has run,
    /// which UpdateMaterialData checks.
    /// </summary>
    private List<InventoryItemData> curItems;
    public Action<int> OnFilter;
    public Action<List<InventoryItemData>> OnCompare;
    /// <summary>
    /// Counts only the real items of the last list, because it is taken before AddEmpty pads the
    /// list.
    /// </summary>
    public int AmountItem;

    ScriptableUserEquipInventory equipInventory => UserInventoryManager.Instance.EquipInventoryData;
    ScriptableUserInventory userInventory => UserInventoryManager.Instance.UserInventory;
    ContentManager content => ContentManager.Instance;
    private bool isExtractMode => InventoryWindow.IsExtractMode;
    /// <summary>
    /// Game-item entries from the last FilterAll (outside extract mode) or FilterSpecial, keyed by
    /// item id, so that UpdateMaterialData can update their counts in place.
    /// </summary>
    Dictionary<int, InventoryItemData> dicMaterialItems = new Dictionary<int, InventoryItemData>();

    public FilterItem _filterSpecial => filterSpecial;
    /// <summary>
    /// The tab-to-type pairs here must match GetFilterByType, so that a badge appears on the same
    /// tab that filters its type. For example, filterRing is paired with Backpack and filterBoost
    /// with Boots.
    /// </summary>
    private void Awake()
    {
        filterAll.OnClick = (f) => { FilterAll(f); };
        filterWeapon.OnClick = (f) => { FilterEquip(EquipmentType.Weapon, f); };
        filterGloves.OnClick = (f) => { FilterEquip(EquipmentType.Gloves, f); };
        filterArmor.OnClick = (f) => { FilterEquip(EquipmentType.Armor, f); };
        filterBoost.OnClick = (f) => { FilterEquip(EquipmentType.Boots, f); };
        filterNecklec.OnClick = (f) => { FilterEquip(EquipmentType.Necklace, f); };
        filterRing.OnClick = (f) => { FilterEquip(EquipmentType.Backpack, f); };
        filterPet.OnClick = (f) => { FilterEquip(EquipmentType.Pet, f); };
        filterHat.OnClick = (f) => { FilterEquip(EquipmentType.Hat, f); };
        filterSpecial.OnClick = (f) => { FilterSpecial(f); };
    }

    private void OnDestroy()
    {
        OnFilter = null;
    }

    /// <summary>
    /// Shows the All tab first, then sets each tab's badge. The All badge is lit if any equipment
    /// type or the special tab has a new item. Each OnNotifyEquipment call scans the whole
    /// equipment list, so there are eight scans.
    /// </summary>
    public void Init()
    {
        FilterAll(filterAll);

        //on notify equipment
        bool isNotifyWeapon = OnNotifyEquipment(EquipmentType.Weapon);
        bool isNotifyGloves = OnNotifyEquipment(EquipmentType.Gloves);
        bool isNotifyArmor = OnNotifyEquipment(EquipmentType.Armor);
        bool isNotifyBoost = OnNotifyEquipment(EquipmentType.Boots);
        bool isNotifyNecklec = OnNotifyEquipment(EquipmentType.Necklace);
        bool isNotifyRing = OnNotifyEquipment(EquipmentType.Backpack);
        bool isNotifyPet = OnNotifyEquipment(EquipmentType.Pet);
        bool isNotifyHat = OnNotifyEquipment(EquipmentType.Hat);

        //on notify special
        bool isSpecialNotify = OnNotifySpecilal();

        //on notify all
        bool isNotify = isNotifyWeapon 
            || isNotifyGloves 
            || isNotifyArmor 
            || isNotifyBoost
            || isNotifyNecklec
            || isNotifyRing
            || isNotifyPet
            || isNotifyHat
            || isSpecialNotify;
        OnNotifyAll(isNotify);
    }
    public void FilterAll(FilterItem f)
    {
        SetCurFilter(f);

        List<InventoryItemData> listSort = new List<InventoryItemData>();
        // The grid first receives the new list while it is still empty; UpdateGrid hands over the
        // same list once it is filled and padded.
        gridView.UpdateContents(listSort);
        //add equip
        var datas = APIManager.Data.EquipmentViewModel.ListEquipmentDataModel.data;
        foreach (var equipSaveData in datas)
        {
            // In extract mode, equipment worn by any character or by the current one is left out.
            if (isExtractMode)
            {
                bool isEquiped = IsItemEquiped(equipSaveData);
                if (!isEquiped)
                    listSort.Add(new InventoryItemData(equipSaveData));
            }
            else
            {
                listSort.Add(new InventoryItemData(equipSaveData));
            }
        }

        //add game items
        OnCompare?.Invoke(listSort);
        // Game items are added after OnCompare has run, so only the equipment part is sorted. Game
        // items follow in the order DicItemByItem.Values yields them. In extract mode, no game
        // items are added at all.
        if (!isExtractMode)
        {
            Dictionary<int, SavedInventoryItem>.ValueCollection collection = userInventory.DicItemByItem.Values;
            dicMaterialItems.Clear();
            foreach (var item in collection)
            {
                // Coin, gem and energy are left out, as are items with a count of zero or less.
                if (!IsSpecialGameItem(item.id) && item.count > 0)
                {
                    var itemData = new InventoryItemData(item);
                    listSort.Add(itemData);
                    // Item ids must be unique across the collection, since Dictionary.Add throws
                    // on a repeated key.
                    dicMaterialItems.Add(item.id, itemData);
                }
            }
        }

        //update data
        AmountItem = listSort.Count;
        AddEmpty(listSort);
        UpdateGrid(listSort);
    }
    /// <summary>
    /// Keeps only the equipment whose content-data type equals equipType. The type is looked up
    /// through ContentManager by ingame_id for every entry.
    /// </summary>
    private void FilterEquip(EquipmentType equipType, FilterItem f)
    {
        SetCurFilter(f);

        List<InventoryItemData> listSort = new List<InventoryItemData>();
        gridView.UpdateContents(listSort);

        //add data
        var datas = APIManager.Data.EquipmentViewModel.ListEquipmentDataModel.data;
        foreach (var equipSaveData in datas)
        {
            var equipType2 = content.GetEquipmentData(equipSaveData.ingame_id).EquipmentType;
            if (equipType2 == equipType)
            {
                if (isExtractMode)
                {
                    bool isEquiped = IsItemEquiped(equipSaveData);
                    if (!isEquiped)
                        listSort.Add(new InventoryItemData(equipSaveData));
                }
                else
                {
                    listSort.Add(new InventoryItemData(equipSaveData));
                }
            }
        }

        //update data
        OnCompare?.Invoke(listSort);
        AmountItem = listSort.Count;
        AddEmpty(listSort);
        UpdateGrid(listSort);
    }
    /// <summary>
    /// Collects the same game items as FilterAll, but with no OnCompare sort and no extract-mode
    /// check. Its tab is hidden while extract mode is on.
    /// </summary>
    private void FilterSpecial(FilterItem f)
    {
        SetCurFilter(f);

        List<InventoryItemData> listSort = new List<InventoryItemData>();
        gridView.UpdateContents(listSort);

        Dictionary<int, SavedInventoryItem>.ValueCollection collection = userInventory.DicItemByItem.Values;
        dicMaterialItems.Clear();
        foreach (var item in collection)
        {
            if (!IsSpecialGameItem(item.id) && item.count > 0)
            {
                var itemData = new InventoryItemData(item);
                listSort.Add(itemData);
                dicMaterialItems.Add(item.id, itemData);
            }
        }

        AmountItem = listSort.Count;
        AddEmpty(listSort);
        UpdateGrid(listSort);
    }

    private bool IsSpecialGameItem(int id)
    {
        return id == ScriptableUserInventory.coinId ||
            id == ScriptableUserInventory.gemId ||
            id == ScriptableUserInventory.energyId;
    }

    /// <summary>
    /// Pads the list to 24 slots with empty entries. For example, 10 items get 14 empty slots. At
    /// 24 or more items, the count is zero or negative and nothing is added.
    /// </summary>
    private void AddEmpty(List<InventoryItemData> items)
    {
        int amountEmpty = 24 - items.Count;
        if (amountEmpty > 0)
        {
            for (int i = 0; i < amountEmpty; i++)
            {
                items.Add(new InventoryItemData());
            }
        }
    }
    public void OnNotify(FilterItem filter, bool isNotify)
    {
        filter.ActiveNotify(isNotify);
    }
    /// <summary>
    /// This overload asks the helper whether there is any new item. The overload below takes a
    /// value already computed, as Init does.
    /// </summary>
    public bool OnNotifyAll()
    {
        var isNotify = Helper.EquipmentDataHelper.IsHaveNewItem();
        OnNotify(filterAll, isNotify);
        return isNotify;
    }
    public void OnNotifyAll(bool isNotify)
    {
        OnNotify(filterAll, isNotify);
    }
    /// <summary>
    /// Stops at the first new item of the given type. It sets that type's tab badge and returns
    /// whether a new item was found.
    /// </summary>
    public bool OnNotifyEquipment(EquipmentType type)
    {
        var listEqData = APIManager.Data.EquipmentViewModel.ListEquipmentDataModel.data;
        bool isNotify = false;
        foreach (var eqData in listEqData)
        {
            if (!eqData.IsNew) continue;
            var equipType2 = content.GetEquipmentData(eqData.ingame_id).EquipmentType;
            if (equipType2 == type)
            {
                isNotify = true;
                break;
            }
        }
        OnNotify(GetFilterByType(type), isNotify);
        return isNotify;
    }
    public bool OnNotifySpecilal()
    {
        var isNotify = Helper.EquipmentDataHelper.IsHaveNewGameItem();
        OnNotify(filterSpecial, isNotify);
        return isNotify;
    }
    /// <summary>
    /// Rebuilds the list by replaying the current tab's click, which picks up a changed OnCompare
    /// or extract mode.
    /// </summary>
    public void ResetCurFilter()
    {
        curFilter.OnClick?.Invoke(curFilter);
    }

    /// <summary>
    /// Copies the current counts into the stored game-item entries, then redraws the grid with the
    /// same list instead of rebuilding it.
    /// </summary>
    public void UpdateMaterialData()
    {
        if (curItems == null) return;

        foreach (var item in userInventory.DicItemByItem.Values)
        {
            if (dicMaterialItems.ContainsKey(item.id))
            {
                dicMaterialItems[item.id].GameItemSaveData.count = item.count;
            }
        }
        gridView.UpdateContents(curItems);
    }

    /// <summary>
    /// Returns null for any type without a case here.
    /// </summary>
    private FilterItem GetFilterByType(EquipmentType type)
    {
        FilterItem filter = null;
        switch (type)
        {
            case EquipmentType.Boots: filter = filterBoost; break;
            case EquipmentType.Weapon: filter = filterWeapon; break;
            case EquipmentType.Backpack: filter = filterRing; break;
            case EquipmentType.Necklace: filter = filterNecklec; break;
            case EquipmentType.Armor: filter = filterArmor; break;
            case EquipmentType.Gloves: filter = filterGloves; break;
            case EquipmentType.Hat: filter = filterHat; break;
            case EquipmentType.Pet: filter = filterPet; break;
        }
        return filter;
    }
    /// <summary>
    /// Order: report the count, clear the selected data, show the items, then remember them as
    /// curItems.
    /// </summary>
    private void UpdateGrid(List<InventoryItemData> items)
    {
        OnFilter?.Invoke(AmountItem);
        gridView.ResetDataSelected();
        gridView.UpdateContents(items);
        curItems = items;
    }
    /// <summary>
    /// The previous tab is unmarked before the new one is marked, so that only one tab looks
    /// chosen.
    /// </summary>
    private void SetCurFilter(FilterItem filter)
    {
        if (curFilter != null)
        {
            curFilter.ActiveChoose(false);
        }
        curFilter = filter;
        curFilter.ActiveChoose(true);
    }

    /// <summary>
    /// The special tab is hidden in extract mode, so a current special tab falls back to All.
    /// Otherwise the current tab is replayed, so its list drops or restores equipped gear.
    /// </summary>
    public void OnActiveExtractMode(bool isActive)
    {
        filterSpecial.gameObject.SetActive(!isActive);
        if (curFilter == filterSpecial)
        {
            filterAll.OnClick?.Invoke(filterAll);
        }
        else
        {
            curFilter.OnClick?.Invoke(curFilter);
        }
    }
    /// <summary>
    /// True when the item is worn by any character or by the current character.
    /// </summary>
    private bool IsItemEquiped(EquipmentDataModel savedData)
    {
        return equipInventory.IsEquipByAnyChar(savedData) || equipInventory.IsEquipedCurChar(savedData);
    }
}
