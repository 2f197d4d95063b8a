/*
 * Unit that carries equipment: current weapon and equipped list, default and bone-named holder
 * transforms, and equip, unequip and unequip-all calls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IEquipmentHolderUnit
    {
        IAttackableUnit HolderUnit { get; }
        IEquipment CurrentWeapon { get; }
        List<IEquipment> Equipments { get; }
        Transform DefaultWeaponHolder { get; }
        Transform DefaultEquipmentHolder { get; }
        void EquipEquipment(IEquipment equipment);
        void UnEquipEquipment(IEquipment equipment);
        Transform GetWeaponHolder(string boneName);
        Transform GetEquipmentHolder(string boneName);
        void UnEquipAllEquipments();
    }
}
