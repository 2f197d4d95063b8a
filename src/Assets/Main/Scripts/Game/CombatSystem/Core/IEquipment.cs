using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Core
{
    /// <summary>
    /// Runtime equipment piece: loads from data, attaches to or detaches from a holder, owns its
    /// graphics and status, and casts a primary or optional spell toward a direction.
    /// </summary>
    public interface IEquipment : IUpdate
    {
        IEquipmentData EquipmentData { get; }
        List<IEquipmentGraphic> Graphics { get; }
        List<IEquipmentGraphicData> GraphicDatas { get; }
        IEquipmentStatus Status { get; }
        EquipmentRarity Rarity { get; }
        ISpell PrimarySpell { get; }
        ISpell OptionalSpell { get; }
        /// <summary>
        /// Only this overload takes rarity explicitly, though IEquipmentData also carries a Rarity
        /// field.
        /// </summary>
        void LoadData(IEquipmentData data, EquipmentRarity rarity);
        void LoadData(IEquipmentData data); 
        void Equip(IEquipmentHolderUnit unit);
        void UnEquip(IEquipmentHolderUnit unit);
        void ExecuteSpell(ISpell spell, IAttackableUnit unit, Vector3 direct);
        void ExecutePrimarySpell(IAttackableUnit unit, Vector3 direct);
        void ExecuteOptionalSpell(IAttackableUnit unit, Vector3 direct);
        ICharacterStatModifier GetBonusStat();
    }
}
