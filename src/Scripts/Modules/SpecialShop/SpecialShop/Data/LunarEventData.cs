/*
 * Special-shop event whose Data list starts empty and holds LunarEventItemData entries, each with
 * a ValentineLunarItemId.
 */
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;

[System.Serializable]
public class LunarEventData : BaseSpecialShopData
{
    public List<LunarEventItemData> Data = new List<LunarEventItemData>();
}
[System.Serializable]
public class LunarEventItemData : BaseItemSpecialShopData
{
    public string ValentineLunarItemId;
}
