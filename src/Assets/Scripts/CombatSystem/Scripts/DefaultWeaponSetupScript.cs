/*
 * Mounts an equipment graphic on the holder's bone named in its graphic data and applies that
 * data's position and Euler rotation offsets relative to the bone. Detaching only unparents it.
 */
using UnityEngine;
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class DefaultWeaponSetupScript : IEquipmentSetupScript
    {
        public void AttachGraphic(IEquipmentHolderUnit unit, IEquipmentGraphic weapon)
        {
            var graphicData = weapon.GraphicData;
            var weaponBone = unit.GetWeaponHolder(graphicData.AttachBoneName);

            // Parenting comes first so the offsets set next are measured in the bone's local
            // space.
            weapon.GameObject.transform.SetParent(weaponBone);
            weapon.GameObject.transform.localPosition = new Vector3(graphicData.PositionOffsetX, graphicData.PositionOffsetY, graphicData.PositionOffsetZ);
            weapon.GameObject.transform.localRotation = Quaternion.Euler(graphicData.RotationOffsetX, graphicData.RotationOffsetY, graphicData.RotationOffsetZ);
        }

        public void DetachGraphic(IEquipmentHolderUnit unit, IEquipmentGraphic weapon)
        {
            // SetParent(null) moves the object to the scene root and keeps its current world
            // position and rotation.
            weapon.GameObject.transform.SetParent(null);
        }
    }
}
