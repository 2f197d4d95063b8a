/*
 * Spell settings that may be overridden: damage bonus, ammo, cooldown, reload timing and reload
 * effects. Nullable types let each value be left unset.
 */
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class SpellOverrideData : ISpellOverrideData {
        public float? SpellPhysicDamageBonus { get; set; }
        public int? MaxAmmoCount { get; set; }
        public float? Cooldown { get; set; }
        public float? ReloadTimePerAmmo { get; set; }
        public int? AmmoPerReload { get; set; }
        public int[] ReloadVfxIDs { get; set; }
        public int? ReloadSfxID { get; set; }
    }
}
