/*
 * Rarity tiers ordered 1 (Common) to 5 (Ancient), with 0 Undefined, so a higher value means a
 * higher tier.
 */
namespace CombatSystem.Core
{
    public enum EquipmentRarity
    {
        Undefined = 0,
        Common = 1,
        Rare = 2,
        Epic = 3,
        Legendary = 4,
        Ancient = 5,
    }
}
