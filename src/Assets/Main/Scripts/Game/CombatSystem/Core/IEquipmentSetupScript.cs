/*
 * Attaches or detaches an equipment graphic on a holder unit.
 */
namespace CombatSystem.Core
{
    public interface IEquipmentSetupScript
    {
        void AttachGraphic(IEquipmentHolderUnit unit, IEquipmentGraphic weapon);
        void DetachGraphic(IEquipmentHolderUnit unit, IEquipmentGraphic weapon);
    }
}
