/*
 * Visual part of an equipment piece: loaded from graphic data with size and rarity, assigned to or
 * removed from a holder unit, and set up by a script loaded by name.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IEquipmentGraphic : IGraphicObject
    {
        IEquipmentGraphicData GraphicData { get; }
        IEquipmentSetupScript SetupScript { get; }
        IEquipmentHolderUnit Holder { get; }
        void LoadData(IEquipmentGraphicData data, EquipmentSize equipmentSize, EquipmentRarity rarity);
        void AssignOnHolder(IEquipmentHolderUnit holder);
        void UnAssignOnHolder(IEquipmentHolderUnit holder);
        void LoadScript(string scriptName);
    }
}
