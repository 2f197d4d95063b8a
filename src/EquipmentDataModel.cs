/*
 * Holds one owned equipment record; Clone overwrites this instance in place from another one.
 */
using CombatSystem.Core;
using UnityEngine;

[System.Serializable]
public class EquipmentDataModel
{
    public int id;
    public int ingame_id;
    public int owner_id;
    public EquipmentType equipment_type;
    public int level;
    public bool is_new;
    public int rarity;

    public bool IsNew => is_new;

    /// <summary>
    /// Copies all seven fields from the argument into this instance, so the argument is the source
    /// and is left unchanged. A null argument throws NullReferenceException.
    /// </summary>
    public void Clone(EquipmentDataModel clone)
    {
        this.id = clone.id;
        this.ingame_id = clone.ingame_id;
        this.owner_id = clone.owner_id;
        this.equipment_type = clone.equipment_type;
        this.level = clone.level;
        this.rarity = clone.rarity;
        this.is_new = clone.is_new;
    }
}
