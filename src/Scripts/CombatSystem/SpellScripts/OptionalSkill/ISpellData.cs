/*
 * Full configuration of one spell, grouped by concern: basic targeting and casting, animation,
 * channeling and ammo, effects, buffs, area of effect, damage, projectiles, dashing, reload and
 * free-form key-value data. Effects, sounds, buffs and projectile data are referenced by integer
 * IDs, with arrays wherever a phase can trigger several VFX or buffs. Nearly every member is
 * settable; the few getter-only ones cannot be changed through this interface. It is hashable and
 * declares Clone.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CombatSystem.Core
{
    public interface ISpellData : IHashable
    {
        #region Basic
        int SpellID { get; set; }
        SpellType SpellType { get; set; }
        bool IsEquipmentSpell { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        string Icon { get; set; }
        /// <summary>
        /// ISpellOverrideData declares its own nullable Cooldown, as it does for ammo, reload and
        /// physic damage bonus values.
        /// </summary>
        float Cooldown { get; set; }
        float SpellCost { get; set; }
        float CastRange { get; set; }
        bool UseAttackCastPoint { get; set; }
        bool UseNormalAttackLogic { get; set; }
        bool IsIndicatorRotate { get; set; }
        string SpellIndicatorPath { get; set; }
        /// <summary>
        /// A TargetFilter flag set, so values combine; e.g. Enemy is AffectNormalMonster |
        /// AffectEliteMonster | OppositeTeam = 8 + 16 + 4 = 28.
        /// </summary>
        TargetFilter TargetFilterFlags { get; set; }
        CastingType CastingTypeFlags { get; set; }
        /// <summary>
        /// SpellActionFlag bits combine, e.g. Buff | Damage = 2 + 4 = 6; Custom is 1, so a zero
        /// value matches no named member.
        /// </summary>
        SpellActionFlag ActionFlags { get; set; }
        /// <summary>
        /// Byte-backed; NormalAttackSlot 255 and None 254 sit at the top of the byte range, away
        /// from PassiveSlot 0 and ActiveSlot 64.
        /// </summary>
        SpellSlotType SpellSlotType { get; set; }
        ApplyEffectType ApplyEffectType { get; set; }
        /// <summary>
        /// An array, so one spell can carry several indicator configs, each with its own shape,
        /// start time and duration.
        /// </summary>
        ISpellRangeIndicatorConfig[] RangeIndicatorConfig { get; set; }
        /// <summary>
        /// HitStackData, and NonTargetingIndicate below, have only getters here, unlike the
        /// settings around them.
        /// </summary>
        IHitStackData HitStackData { get; }
        string CustomSpellAction { get; set; }
        string OverrideLogicScript { get; set; }
        bool IsSupportHoldingLogic { get; set; }
        bool NonTargetingIndicate { get; }
        bool UseFaceDirectionDefault { get; set; }
        bool AutoFindTarget { get; set; }
        bool UseRaycastFindTarget { get; set; }
        #endregion

        #region Animation

        string CastAnimation { get; set; }
        float CastAnimationSpeed { get; set; }
        string FinishCastAnimation { get; set; }
        float FinishCastAnimationSpeed { get; set; }
        float AnimationCastPoint { get; set; } // dùng điểm chạm animation thay vì dùng trực tiếp cast point
        float AnimationCastCancelPoint { get; set; }
        bool CastLockRotation { get; set; }
        bool ChannelLockRotation { get; set; }

        #endregion

        #region Casting

        bool CanReduceCooldown { get; set; }
        bool CanExecuteWhenStunned { get; set; }
        #endregion

        #region Channel

        string ChannelAnimation { get; set; }
        float ChannelAnimationSpeed { get; set; }
        float ChannelDuration { get; set; }
        float MinChannelTime { get; set; }
        float AfterCastSoftLockRotationTime { get; set; }

        #region Ammo

        int MaxAmmoCount { get; set; }
        int AmmoConsumePerCast { get; set; }

        #endregion

        bool CastImmediatelyAfterChannel { get; set; }
        bool CastAfterChannel { get; set; }
        bool CastCancelMovement { get; set; }
        bool ChannelCancelMovement { get; set; }
        bool CantCancelWhileChanneling { get; set; }
        bool CantCancelWhileCasting { get; set; }
        bool CantCancelWhileDashing { get; set; }
        bool ForceFaceToDirect { get; set; }
        #endregion


        #region FX

        #region Vfx

        /// <summary>
        /// Each phase takes an array of VFX IDs, while each matching sound below is a single SFX
        /// ID.
        /// </summary>
        int[] ChannelingVfxIDs { get; set; }
        int[] CastingVfxIDs { get; set; }
        int[] HitVfxIDs { get; set; }

        #endregion

        #region Sfx

        int CastSfxID { get; set; }
        int ChannelSfxID { get; set; }
        int HitSfxID { get; set; }

        #endregion

        #endregion
        #region Buff

        /// <summary>
        /// Buff IDs grouped by the moment they belong to: normal attack, cast, channel and hit.
        /// </summary>
        int[] NormalAttackBuffs { get; set; }
        int[] CastBuffIds { get; set; }
        int[] ChannelBuffIds { get; set; }
        int[] HitBuffIds { get; set; }

        #endregion

        #region AOE
        /// <summary>
        /// A flags enum, so the area can apply at several moments; e.g. OnStartCast | OnCasting = 8
        /// + 16 = 24.
        /// </summary>
        SpellAOEApplyType AOEApplyType { get; set; }
        /// <summary>
        /// A plain enum, so a spell picks only one area shape; its values are 0, 2, 3 and 4, with 1
        /// unused.
        /// </summary>
        SpellAoeType AoeType { get; set; }

        float AoeCircleRadius { get; set; }

        /// <summary>
        /// No unit is given here; ISpellIndicator.SetAngleOfCone takes degrees.
        /// </summary>
        float AoeConeAngle { get; set; }

        Vector3 AoeOffset { get; set; }

        Vector3 AoeRectSizes { get; set; }

        #region FX

        #region Vfx

        int[] AoeVfxIDs { get; set; }

        #endregion
        #region Sfx

        int AoeSfxID { get; set; }

        #endregion
        #endregion

        #endregion

        #region Damage Basic
        /// <summary>
        /// Physic and magic damage each have a bonus and a base multiplier, stored as separate
        /// floats.
        /// </summary>
        float SpellPhysicDamageBonus { get; set; }
        float SpellBasePhysicDamageMultiply { get; set; }
        float SpellMagicDamageBonus { get; set; }
        float SpellBaseMagicDamageMultiply { get; set; }
        bool AlwaysCrit { get; set; }
        bool AlwaysHit { get; set; }
        #endregion
        #region Projectiles

        /// <summary>
        /// The projectile itself is referenced through ProjectileDataID, while these members set
        /// count and timing per launch.
        /// </summary>
        int ProjectilePerLaunch { get; set; }
        int ProjectileDataID { get; set; }
        float DelayPerEmission { get; set; }
        float RecoilPerProjectileLaunch { get; set; }
        bool UseRandomRecoil { get; set; }
        #region FX

        #region Vfx
        int[] LaunchProjectileVfxIDs { get; set; }
        int[] ProjectileHitVfxIDs { get; set; }
        /// <summary>
        /// A float array rather than a Vector3, so its length and axis order are up to whatever
        /// reads it.
        /// </summary>
        float[] ProjectileStartPositionOffset { get; set; }
        float OffsetByCastDirect { get; set; }
        #endregion

        #region Sfx
        int LaunchProjectileSfxID { get; set; }

        int ProjectileHitSfxID { get; set; }

        #endregion

        #endregion
        #endregion
        #region Dashing

        #region FX

        #region Vfx

        int[] DashVfxIDs { get; set; }

        #endregion

        #region Sfx

        int DashSfxID { get; set; }

        #endregion

        #endregion
        int MaxDashHitCount { get; set; }
        bool AllowDashHitSameTarget { get; set; }
        float DashSpeed { get; set; }
        float DashDistance { get; set; }
        bool UseCalculatedDashDistance { get; set; }
        bool DashColliding { get; set; }
        /// <summary>
        /// Getter-only, unlike the other dash settings.
        /// </summary>
        int DashLayer { get; }
        string DashAnimation { get; set; }
        bool DashVulnerable { get; set; }
        bool DashSelfUseOnly { get; set; }
        #endregion

        #region Reload
        /// <summary>
        /// ISpellOverrideData can replace ReloadTimePerAmmo, AmmoPerReload, ReloadVfxIDs and
        /// ReloadSfxID with its own values.
        /// </summary>
        string ReloadAnimation { get; set; }
        int AmmoPerReload { get; set; }
        float ReloadTimePerAmmo { get; set; }
        float AutoReloadTime { get; set; }
        bool ForceFullReload { get; set; }

        #region FX

        #region Vfx
        int[] ReloadVfxIDs { get; set; }

        #endregion

        #region Sfx
        int ReloadSfxID { get; set; }

        #endregion

        #endregion

        #endregion

        #region Additional Config
        /// <summary>
        /// Same AdditionalKeyValue sequence type as IVfxData.AdditionalDatas, for settings that
        /// have no typed member.
        /// </summary>
        IEnumerable<AdditionalKeyValue> AdditionalDatas { get; set; }

        #endregion

        ISpellData Clone();
    }
}
