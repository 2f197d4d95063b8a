/*
 * Holds the player's item counts keyed by item id. Init rebuilds the dictionary from the user info
 * in APIManager, adding gem, coin, energy, the three upgrade materials and each box, then posts an
 * inventory update event. The other methods read and change that dictionary, which starts empty
 * until Init runs.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using LanguageSystem;
using UnityEngine;

[CreateAssetMenu(fileName = "UserInventoryData", menuName = "RuntimeData/UserInventoryData", order = 1)]
public class ScriptableUserInventory : ScriptableObject
{
    public Dictionary<int, SavedInventoryItem> DicItemByItem { get; set; } = new Dictionary<int, SavedInventoryItem>();

    public static int energyId = 401001;
    public static int coinId = 401002;
    public static int gemId = 402001;
    public static int heroUpgradeId = 301001;
    public static int weaponUpgradeId = 301002;
    public static int equipUpgradeId = 301003;

    public bool HasItem(int itemId)
    {
        return DicItemByItem.ContainsKey(itemId);
    }

    public bool TryGetItem(int itemId, out SavedInventoryItem item)
    {
        if (HasItem(itemId))
        {
            item = DicItemByItem[itemId];
            return true;
        }

        item = null;
        return false;
    }

    /// <summary>
    /// Items unknown to ContentManager are ignored and get no entry; known items add onto an
    /// existing count or start a new entry.
    /// </summary>
    public void AddItem(int itemId, uint amount)
    {
        if (ContentManager.Instance.GetGameItem(itemId) == null)
        {
            return;
        }

        if (HasItem(itemId))
        {
            DicItemByItem[itemId].count += amount;
        }
        else
        {
            DicItemByItem.Add(itemId, new SavedInventoryItem(itemId, amount));
        }
    }

    public void RemoveItem(int itemId, uint amount)
    {
        if (!HasItem(itemId)) return;

        // Clamps at zero instead of letting the uint wrap: with a count of 3, removing 5 leaves 0.
        // The entry stays in the dictionary, so HasItem still returns true afterwards.
        if (DicItemByItem[itemId].count <= amount)
        {
            DicItemByItem[itemId].count = 0;
        }
        else
        {
            DicItemByItem[itemId].count -= amount;
        }
    }

    /// <summary>
    /// Every requested id must exist with at least the requested count; an empty request returns
    /// true. Example: holding 3 and asking for 4 returns false.
    /// </summary>
    public bool HaveItems(Dictionary<int, uint> items)
    {
        foreach (KeyValuePair<int, uint> kvp in items)
        {
            if (!HasItem(kvp.Key) || DicItemByItem[kvp.Key].count < kvp.Value)
            {
                return false;
            }
        }

        return true;
    }

    public void Init()
    {
        var userInfo = APIManager.Data.VmMyInfo;
        DicItemByItem.Clear();
        // Add throws if a box id equals one of these fixed ids or repeats among the boxes, since
        // Clear runs only once at the start.
        DicItemByItem.Add(gemId, new SavedInventoryItem(gemId, (uint)userInfo.MyInfo.gem));
        DicItemByItem.Add(coinId, new SavedInventoryItem(coinId, (uint)userInfo.MyInfo.gold));
        DicItemByItem.Add(energyId, new SavedInventoryItem(energyId, (uint)userInfo.MyInfo.energy));
        DicItemByItem.Add(heroUpgradeId,
            new SavedInventoryItem(heroUpgradeId, (uint)userInfo.MyInfo.upgrade_material.hero));
        DicItemByItem.Add(weaponUpgradeId,
            new SavedInventoryItem(weaponUpgradeId, (uint)userInfo.MyInfo.upgrade_material.weapon));
        DicItemByItem.Add(equipUpgradeId,
            new SavedInventoryItem(equipUpgradeId, (uint)userInfo.MyInfo.upgrade_material.equipment));
        foreach (var box in userInfo.MyInfo.boxes)
        {
            DicItemByItem.Add(box.id, new SavedInventoryItem(box.id, (uint)box.amount));
        }
        // Listeners are notified only after the whole dictionary is rebuilt, and the event carries
        // no payload.
        APIEventManager.Dispatcher.PostEvent(EventID.UserInventoryItemUpdate, null);
    }
}

[Serializable]
public class SavedInventoryItem
{
    public int id;
    public uint count;
    /// <summary>
    /// Every item built through this constructor starts with isNew set to false.
    /// </summary>
    public bool isNew;

    public SavedInventoryItem(int id, uint count)
    {
        this.id = id;
        this.count = count;
        this.isNew = false;
    }
}
