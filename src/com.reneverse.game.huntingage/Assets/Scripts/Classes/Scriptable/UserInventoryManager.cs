/*
 * Creates one shared holder on first use of Instance. Each of its three inventories is loaded
 * once, at construction, from a Resources asset named after its type, or is a new in-memory
 * instance when no such asset exists. Item checks are passed on to the user inventory.
 */
using System.Collections.Generic;
using UnityEngine;

/// Holds the player's inventories: items, equipment and local user data.
public class UserInventoryManager
{
    private static UserInventoryManager instance;
    public static UserInventoryManager Instance => instance ??= new UserInventoryManager();

    public ScriptableUserInventory UserInventory { get; } = LoadAsset<ScriptableUserInventory>();
    public ScriptableUserEquipInventory EquipInventoryData { get; } = LoadAsset<ScriptableUserEquipInventory>();
    public ScriptableUserData UserData { get; } = LoadAsset<ScriptableUserData>();

    public bool IsInventoryHasItems(Dictionary<int, uint> items)
    {
        return UserInventory.HaveItems(items);
    }

    private static T LoadAsset<T>() where T : ScriptableObject
    {
        var asset = Resources.Load<T>(typeof(T).Name);
        return asset != null ? asset : ScriptableObject.CreateInstance<T>();
    }
}
