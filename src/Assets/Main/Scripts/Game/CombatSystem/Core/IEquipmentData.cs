/*
 * Static definition of an equipment item: identity and display text, type, attack type, rarity and
 * size, linked spells, bonus stats, effects and graphics, sound and effect IDs, and ammo and
 * reload tuning.
 */
namespace CombatSystem.Core
{
    public interface IEquipmentData : IHashable
    {
        int ID { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        string IconPath { get; set; }
        EquipmentType EquipmentType { get; set; }
        AttackType AttackType { get; set; }
        EquipmentRarity Rarity { get; set; }
        EquipmentSize EquipmentSize { get; set; }
        int PrimarySpellID { get; set; }
        int OptionalSpellID { get; set; }
        /// <summary>
        /// IDs and values are held in two separate arrays.
        /// </summary>
        int[] BonusStatIDs { get; set; }
        int[] BonusStatValues { get; set; }
        int[] EffectIDs { get; set; }
        int[] GraphicsID { get; set; }
        int[] TargetHeros { get; set; }
        int VfxID { get; set; }
        int SfxID { get; set; }
        float SpellPhysicDamageBonus { get; set; }
        int MaxAmmoCount { get; set; }
        float Cooldown { get; set; }
        float ReloadTimePerAmmo { get; set; }
        int AmmoPerReload { get; set; }
        int[] ReloadVfxIDs { get; set; }
        int ReloadingSfxIDs { get; set; }

        /// <summary>
        /// Unlike the fields above these are read-only: an animator layer name and weight, and the
        /// equipment set ID.
        /// </summary>
        string AdditionalAnimatorLayer { get; }
        float AdditionalAnimatorLayerWeight { get; }
        int SetID { get; }
    }
}
