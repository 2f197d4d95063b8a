/*
 * Per-spell overrides for a few ISpellData values. The members mirror their ISpellData
 * counterparts but are nullable, so each one can be left unset on its own; ReloadVfxIDs is an
 * array and is unset as null.
 */
namespace CombatSystem.Core
{
    public interface ISpellOverrideData
    {
        #region Basic
        float? SpellPhysicDamageBonus { get; set; }

        #endregion

        #region Ammo

        int? MaxAmmoCount { get; set; }

        #endregion

        float? Cooldown { get; set; }

        #region Reload

        float? ReloadTimePerAmmo { get; set; }

        int? AmmoPerReload { get; set; }

        #region FX

        #region Vfx
        int[] ReloadVfxIDs { get; set; }

        #endregion

        #region Sfx
        int? ReloadSfxID { get; set; }

        #endregion

        #endregion
        #endregion
    }
}
