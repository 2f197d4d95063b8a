/*
 * Static helpers for spells: a target filter check that decides whether one unit may affect
 * another, a method that copies an equipment's override values onto a spell's data, and extension
 * predicates for phases, sounds and visual effects. Ids and durations count as set when above
 * zero, and effect id lists when they are non-null and non-empty.
 */
using System.Collections.Generic;
using CombatSystem.Core;

namespace Helper
{
    /// Spell checks: which phases and fx a spell's data sets (ids above 0, non-empty lists), and who a spell may target.
    public static class SpellHelper
    {
        /// <summary>
        /// Checks run in order and the first that applies decides: null, dead unless AffectDead,
        /// self, neutral, same team, OppositeTeam, then monster rank. Example: a living elite on
        /// the monster team, checked against a caster on another team with only
        /// AffectNormalMonster, fails because the elite branch needs AffectEliteMonster.
        /// </summary>
        public static bool IsValidTarget(IAttackableUnit from, IAttackableUnit target, TargetFilter filter)
        {
            if (target == null) return false;
            if (target.IsDead && !filter.HasFlag(TargetFilter.AffectDead)) return false;
            // A caster targeting itself passes with either AffectSelfOnly or AffectTeammate.
            if (target == from) return filter.HasFlag(TargetFilter.AffectSelfOnly) || filter.HasFlag(TargetFilter.AffectTeammate);
            // A filter that is exactly AffectSelfOnly rejects every other unit; combined with
            // other flags it falls through to the later checks.
            if (filter == TargetFilter.AffectSelfOnly) return false;
            if (target.Team == TeamId.Neutral) return filter.HasFlag(TargetFilter.AffectNeutral);
            // With a null caster this check is skipped, so no target matches as a teammate.
            if (from != null && from.Team == target.Team) return filter.HasFlag(TargetFilter.AffectTeammate);
            if (filter.HasFlag(TargetFilter.OppositeTeam)) return true;
            // Without OppositeTeam, only monster-team units remain eligible, split by rank.
            if (target.Team != TeamId.TeamMonster) return false;
            // Rank comes from monster data, then character data, and is a normal monster when both
            // are missing.
            var type = target.MonsterData?.CharacterType ?? target.CharData?.CharacterType ?? CharacterType.NormalMonster;
            return type == CharacterType.EliteMonster || type == CharacterType.BossMonster
                ? filter.HasFlag(TargetFilter.AffectEliteMonster)
                : filter.HasFlag(TargetFilter.AffectNormalMonster);
        }

        /// Puts an equipment's overrides (the values it sets) into the spell's own data.
        public static void ApplySpellOverrideData(this ISpell spell, ISpellOverrideData overrideData)
        {
            var data = spell?.SpellData;
            if (data == null || overrideData == null) return;
            // Each override replaces the spell's value only when it is set and meaningful: a
            // non-zero bonus, positive counts, times and ids, a non-empty vfx list; null leaves
            // the original.
            if (overrideData.SpellPhysicDamageBonus is float bonus && bonus != 0) data.SpellPhysicDamageBonus = bonus;
            // A new maximum also refills current ammo to that maximum.
            if (overrideData.MaxAmmoCount is int ammo && ammo > 0) spell.CurrentAmmo = data.MaxAmmoCount = ammo;
            if (overrideData.Cooldown is float cooldown && cooldown > 0) data.Cooldown = cooldown;
            if (overrideData.ReloadTimePerAmmo is float reloadTime && reloadTime > 0) data.ReloadTimePerAmmo = reloadTime;
            if (overrideData.AmmoPerReload is int ammoPerReload && ammoPerReload > 0) data.AmmoPerReload = ammoPerReload;
            if (overrideData.ReloadVfxIDs != null && overrideData.ReloadVfxIDs.Length > 0) data.ReloadVfxIDs = overrideData.ReloadVfxIDs;
            if (overrideData.ReloadSfxID is int reloadSfx && reloadSfx > 0) data.ReloadSfxID = reloadSfx;
        }

        public static bool HasDashPhase(this ISpellData data) => data.DashSpeed > 0;
        public static bool HasChannelPhase(this ISpellData data) => data.ChannelDuration > 0;
        public static bool HasAutoReload(this ISpellData data) => data.AutoReloadTime > 0;
        public static bool HasSpellProjectile(this ISpellData data) => data.ProjectileDataID > 0;

        public static bool HasLaunchSfxId(this ISpellData data) => data.LaunchProjectileSfxID > 0;
        public static bool HasHitSfx(this ISpellData data) => data.HitSfxID > 0;
        public static bool HasAoeSfx(this ISpellData data) => data.AoeSfxID > 0;
        public static bool HasCastingSfx(this ISpellData data) => data.CastSfxID > 0;
        public static bool HasChannelingSfx(this ISpellData data) => data.ChannelSfxID > 0;
        public static bool HasProjectileHitSfx(this ISpellData data) => data.ProjectileHitSfxID > 0;
        public static bool HasDashSfx(this ISpellData data) => data.DashSfxID > 0;
        public static bool HasReloadSfx(this ISpellData data) => data.ReloadSfxID > 0;

        public static bool HasLaunchVfxIds(this ISpell spell) => Any(spell.LaunchProjectileVfxIds);
        public static bool HasHitVfx(this ISpell spell) => Any(spell.HitVfxIds);
        public static bool HasAoeVfx(this ISpell spell) => Any(spell.AoeVfxIds);
        public static bool HasCastingVfx(this ISpell spell) => Any(spell.CastingVfxIds);
        public static bool HasChannelingVfx(this ISpell spell) => Any(spell.ChannelingVfxIds);
        public static bool HasProjectileHitVfx(this ISpell spell) => Any(spell.ProjectileHitVfxIds);
        public static bool HasDashVfx(this ISpell spell) => Any(spell.DashVfxIds);

        /// <summary>
        /// A null list counts as no effects, so a spell without ids just reports false.
        /// </summary>
        private static bool Any(List<int> ids) => ids != null && ids.Count > 0;
    }
}
