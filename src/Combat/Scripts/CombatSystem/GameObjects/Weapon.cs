/*
 * Equipment whose two LoadData overloads run the base loading and then build the weapon's primary
 * spell. The spell comes from the content data for the equipment's PrimarySpellID and is set to
 * use normal-attack damage logic. The equipment's damage bonus, ammo, cooldown and reload values
 * are then applied to it as overrides.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using Helper;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class Weapon : BaseEquipment
    {
        ISpellScript electroScript;
        public override void LoadData(IEquipmentData data, EquipmentRarity rarity)
        {
            base.LoadData(data, rarity);
            // The spell is built after base loading so that the base class has already processed
            // the data first.
            LoadWeaponSpell(data);
        }

        public override void LoadData(IEquipmentData data)
        {
            base.LoadData(data);
            LoadWeaponSpell(data);
        }

        void LoadWeaponSpell(IEquipmentData data)
        {
            // Each LoadData call replaces PrimarySpell with a newly created spell, so overrides
            // from an earlier load are not carried over.
            PrimarySpell = SpellCreator.CreateSpell(null,
                ContentManager.Instance.GetSpellData(data.PrimarySpellID), this);
            PrimarySpell.UseNormalAttackDamageLogic = true;

            // Apply spell override data from equipment
            SpellHelper.ApplySpellOverrideData(PrimarySpell, new SpellOverrideData
            {
                SpellPhysicDamageBonus = data.SpellPhysicDamageBonus,
                MaxAmmoCount = data.MaxAmmoCount,
                Cooldown = data.Cooldown,
                ReloadTimePerAmmo = data.ReloadTimePerAmmo,
                AmmoPerReload = data.AmmoPerReload,
                ReloadVfxIDs = data.ReloadVfxIDs,
                ReloadSfxID = data.ReloadingSfxIDs
            });
        }
    }
}
