/*
 * Rows of the equipment, equipment graphic and game item tables behind their Core interfaces.
 * EquipmentData carries an item's type, rarity, spells, bonus stats, effects and ammo settings.
 * Its GraphicsID never hands out null. EquipmentGraphicData names its model through
 * EquipmentDataHelper, and GameItem loads its box-opening Spine asset from Resources whenever it
 * is read.
 */
using CombatSystem.Core;
using Helper;
using Spine.Unity;
using UnityEngine;

namespace CombatSystem.Content.CSV
{
    public class EquipmentData : IEquipmentData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string IconPath { get; set; }
        public EquipmentType EquipmentType { get; set; }
        public AttackType AttackType { get; set; }
        public EquipmentRarity Rarity { get; set; }
        public EquipmentSize EquipmentSize { get; set; }
        public int PrimarySpellID { get; set; }
        public int OptionalSpellID { get; set; }
        public int[] BonusStatIDs { get; set; }
        public int[] BonusStatValues { get; set; }
        public int[] EffectIDs { get; set; }
        /// <summary>
        /// Stays null until the loader assigns the column; the getter turns that null into an empty
        /// array.
        /// </summary>
        private int[] graphicsID;
        // An empty cell reads as no graphics (an armor piece), as the game's equipment assets list none.
        public int[] GraphicsID { get => graphicsID ?? System.Array.Empty<int>(); set => graphicsID = value; }
        public int[] TargetHeros { get; set; }
        public int VfxID { get; set; }
        public int SfxID { get; set; }
        public float SpellPhysicDamageBonus { get; set; }
        public int MaxAmmoCount { get; set; }
        public float Cooldown { get; set; }
        public float ReloadTimePerAmmo { get; set; }
        public int AmmoPerReload { get; set; }
        public int[] ReloadVfxIDs { get; set; }
        public int ReloadingSfxIDs { get; set; }
        public string AdditionalAnimatorLayer { get; set; }
        public float AdditionalAnimatorLayerWeight { get; set; }
        public int SetID { get; set; }
    }

    public class EquipmentGraphicData : IEquipmentGraphicData
    {
        public int ID { get; set; }
        public int GraphicID { get; set; }
        public string AttachBoneName { get; set; }
        public string SetupScript { get; set; }
        public float PositionOffsetX { get; set; }
        public float PositionOffsetY { get; set; }
        public float PositionOffsetZ { get; set; }
        public float RotationOffsetX { get; set; }
        public float RotationOffsetY { get; set; }
        public float RotationOffsetZ { get; set; }

        /// <summary>
        /// The name comes from EquipmentDataHelper working on this row, not from a stored column.
        /// </summary>
        public string GetModelName()
        {
            return EquipmentDataHelper.GetModelName(this);
        }
    }

    public class GameItem : IGameItem
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public EquipmentRarity Rarity { get; set; }
        public string IconPath { get; set; }
        /// <summary>
        /// Limit is unsigned, so no negative cap can be stored; HasLimitation is a separate flag.
        /// </summary>
        public uint Limit { get; set; }
        public bool HasLimitation { get; set; }
        public int IdPackageItem { get; set; }
        /// <summary>
        /// boxOpen is not cached. Each read of a non-empty path calls Resources.Load again, and an
        /// empty path returns null without loading.
        /// </summary>
        public string BoxOpenPath { get; set; }

        // The opening animation of a pack item, when the row names one.
        SkeletonDataAsset IGameItem.boxOpen => string.IsNullOrEmpty(BoxOpenPath) ? null : Resources.Load<SkeletonDataAsset>(BoxOpenPath);
    }
}
