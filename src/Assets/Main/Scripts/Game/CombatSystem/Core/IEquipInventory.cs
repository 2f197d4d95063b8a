/*
 * Inventory entry that wraps equipment data and can be equipped or unequipped.
 */
namespace CombatSystem.Core
{
    public interface IEquipInventory
    {
        IEquipmentData Data { get; }
        void Equip();
        void Unequip();
    }
}
