/*
 * Rows of the spell, projectile, VFX, SFX and SFX-play tables, each implementing its Core
 * interface. Besides its columns, SpellData works out several values when read: range indicator
 * configs parsed from a cell and then cached, whether the spell shows a non-targeting indicator, a
 * dash physics layer from the layer config asset, and additional data parsed from or joined into
 * its raw cell. VfxData parses its own cell the same way to find a plugin name. ProjectileData and
 * VfxData return their Path as the model name.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content.CSV
{
    public class SpellData : ISpellData
    {
        public int SpellID { get; set; }
        public SpellType SpellType { get; set; }
        public bool IsEquipmentSpell { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public float Cooldown { get; set; }
        public float SpellCost { get; set; }
        public float CastRange { get; set; }
        public bool UseAttackCastPoint { get; set; }
        public bool UseNormalAttackLogic { get; set; }
        public bool IsIndicatorRotate { get; set; }
        public string SpellIndicatorPath { get; set; }
        public TargetFilter TargetFilterFlags { get; set; }
        /// <summary>
        /// A flag enum, so a row may combine several casting types. NonTargetingIndicate tests it
        /// bitwise and is true only when none of Target, Location or SelfDirection is set.
        /// </summary>
        public CastingType CastingTypeFlags { get; set; }
        public SpellActionFlag ActionFlags { get; set; }
        public SpellSlotType SpellSlotType { get; set; }
        public ApplyEffectType ApplyEffectType { get; set; }
        public string CustomSpellAction { get; set; }
        public string OverrideLogicScript { get; set; }
        public bool IsSupportHoldingLogic { get; set; }
        public bool UseFaceDirectionDefault { get; set; }
        public bool AutoFindTarget { get; set; }
        public bool UseRaycastFindTarget { get; set; }
        public string CastAnimation { get; set; }
        public float CastAnimationSpeed { get; set; }
        public string FinishCastAnimation { get; set; }
        public float FinishCastAnimationSpeed { get; set; }
        public float AnimationCastPoint { get; set; }
        public float AnimationCastCancelPoint { get; set; }
        public bool CastLockRotation { get; set; }
        public bool ChannelLockRotation { get; set; }
        public bool CanReduceCooldown { get; set; }
        public bool CanExecuteWhenStunned { get; set; }
        public string ChannelAnimation { get; set; }
        public float ChannelAnimationSpeed { get; set; }
        public float ChannelDuration { get; set; }
        public float MinChannelTime { get; set; }
        public float AfterCastSoftLockRotationTime { get; set; }
        public int MaxAmmoCount { get; set; }
        public int AmmoConsumePerCast { get; set; }
        public bool CastImmediatelyAfterChannel { get; set; }
        public bool CastAfterChannel { get; set; }
        public bool CastCancelMovement { get; set; }
        public bool ChannelCancelMovement { get; set; }
        public bool CantCancelWhileChanneling { get; set; }
        public bool CantCancelWhileCasting { get; set; }
        public bool CantCancelWhileDashing { get; set; }
        public bool ForceFaceToDirect { get; set; }
        public int[] ChannelingVfxIDs { get; set; }
        public int[] CastingVfxIDs { get; set; }
        public int[] HitVfxIDs { get; set; }
        public int CastSfxID { get; set; }
        public int ChannelSfxID { get; set; }
        public int HitSfxID { get; set; }
        public int[] NormalAttackBuffs { get; set; }
        public int[] CastBuffIds { get; set; }
        public int[] ChannelBuffIds { get; set; }
        public int[] HitBuffIds { get; set; }
        public SpellAOEApplyType AOEApplyType { get; set; }
        public SpellAoeType AoeType { get; set; }
        public float AoeCircleRadius { get; set; }
        public float AoeConeAngle { get; set; }
        public Vector3 AoeOffset { get; set; }
        public Vector3 AoeRectSizes { get; set; }
        public int[] AoeVfxIDs { get; set; }
        public int AoeSfxID { get; set; }
        public float SpellPhysicDamageBonus { get; set; }
        public float SpellBasePhysicDamageMultiply { get; set; }
        public float SpellMagicDamageBonus { get; set; }
        public float SpellBaseMagicDamageMultiply { get; set; }
        public bool AlwaysCrit { get; set; }
        public bool AlwaysHit { get; set; }
        public int ProjectilePerLaunch { get; set; }
        public int ProjectileDataID { get; set; }
        public float DelayPerEmission { get; set; }
        public float RecoilPerProjectileLaunch { get; set; }
        public bool UseRandomRecoil { get; set; }
        public int[] LaunchProjectileVfxIDs { get; set; }
        public int[] ProjectileHitVfxIDs { get; set; }
        public float[] ProjectileStartPositionOffset { get; set; }
        public float OffsetByCastDirect { get; set; }
        public int LaunchProjectileSfxID { get; set; }
        public int ProjectileHitSfxID { get; set; }
        public int[] DashVfxIDs { get; set; }
        public int DashSfxID { get; set; }
        public int MaxDashHitCount { get; set; }
        public bool AllowDashHitSameTarget { get; set; }
        public float DashSpeed { get; set; }
        public float DashDistance { get; set; }
        public bool UseCalculatedDashDistance { get; set; }
        public bool DashColliding { get; set; }
        public string DashAnimation { get; set; }
        public bool DashVulnerable { get; set; }
        public bool DashSelfUseOnly { get; set; }
        public string ReloadAnimation { get; set; }
        public int AmmoPerReload { get; set; }
        public float ReloadTimePerAmmo { get; set; }
        public float AutoReloadTime { get; set; }
        public bool ForceFullReload { get; set; }
        public int[] ReloadVfxIDs { get; set; }
        public int ReloadSfxID { get; set; }
        /// <summary>
        /// Raw "label:value;label:value" text behind AdditionalDatas. The interface reads it parsed
        /// and writes it joined.
        /// </summary>
        public string AdditionalData { get; set; }

        /// <summary>
        /// A table row has no hit stack data; reading it through the interface always gives null.
        /// </summary>
        IHitStackData ISpellData.HitStackData => null;

        // The range indicators shown one after another while the spell is cast, as shape:radius cells ("Circle:2;Circle:2").
        public string RangeIndicators { get; set; }
        /// <summary>
        /// Cache for the parsed indicators, null until the first read or a set.
        /// </summary>
        private ISpellRangeIndicatorConfig[] rangeIndicatorConfig;

        ISpellRangeIndicatorConfig[] ISpellData.RangeIndicatorConfig
        {
            // Parsing runs once per instance, and each pair becomes a SpellRangeIndicator. The
            // label is parsed as a case-sensitive enum name and the value as an invariant-culture
            // float, so "Circle:2.5" gives shape Circle and radius 2.5 on any device locale. An
            // empty cell gives an empty array. An unknown shape name or a non-numeric radius
            // throws from Enum.Parse or float.Parse and leaves the cache null.
            get => rangeIndicatorConfig ??= CsvAdditionalData.Parse(RangeIndicators).Select(cell => (ISpellRangeIndicatorConfig)new SpellRangeIndicator
            {
                ShapeType = (SpellRangeIndicatorShapeType)System.Enum.Parse(typeof(SpellRangeIndicatorShapeType), cell.label),
                Radius = float.Parse(cell.value, System.Globalization.CultureInfo.InvariantCulture),
            }).ToArray();
            // A set replaces the cached configs but leaves the RangeIndicators string as it was,
            // so the two no longer match afterwards.
            set => rangeIndicatorConfig = value;
        }

        // Only an aimed spell (target, location or direction) shows an indicator while the joystick is dragged.
        bool ISpellData.NonTargetingIndicate =>
            (CastingTypeFlags & (CastingType.Target | CastingType.Location | CastingType.SelfDirection)) == 0;

        /// <summary>
        /// A dash that collides uses the default character layer; any other dash uses the
        /// ignore-walls layer. The result is that layer's LayerIndex, or 0 when the chosen layer
        /// entry is null.
        /// </summary>
        int ISpellData.DashLayer
        {
            get
            {
                // The layer config singleton is fetched on every read, not cached in the row.
                var layers = SingletonScriptableObject<ScriptableObjectLayerConfig>.GetInstance();
                return (DashColliding ? layers.defaultCharacterLayer : layers.ignoreWallsLayer)?.LayerIndex ?? 0;
            }
        }

        /// <summary>
        /// Reads parse the raw cell again each time. Writes join pairs back into it, so (speed, 2)
        /// and (mode, fast) become "speed:2;mode:fast", and setting null stores null.
        /// </summary>
        IEnumerable<AdditionalKeyValue> ISpellData.AdditionalDatas
        {
            get => CsvAdditionalData.Parse(AdditionalData);
            set => AdditionalData = CsvAdditionalData.Join(value);
        }

        /// <summary>
        /// MemberwiseClone copies field by field. Arrays such as HitBuffIds and the cached
        /// indicator array are shared with the original, so changing an element shows in both rows,
        /// while assigning a property changes only the copy.
        /// </summary>
        public ISpellData Clone()
        {
            return (ISpellData)MemberwiseClone();
        }
    }

    /// <summary>
    /// Describes how a projectile flies and hits: speed, turn rate and lifetime, its collider shape
    /// and size, and how many hits, wall passes and bounces it allows.
    /// </summary>
    public class ProjectileData : IProjectileData
    {
        public int ProjectileID { get; set; }
        public string Path { get; set; }
        public string Name { get; set; }
        public string ProjectileScript { get; set; }
        public SpellProjectileFlyType FlyType { get; set; }
        public ProjectileColliderType ColliderType { get; set; }
        public float LifeTime { get; set; }
        public float Speed { get; set; }
        public float TurnRate { get; set; }
        public float DelayDeadTime { get; set; }
        public bool AllowHitSameTarget { get; set; }
        public bool CanPierceWall { get; set; }
        public bool CanBounce { get; set; }
        public bool FaceToFlyDirection { get; set; }
        public int HitTargetTimeLimitation { get; set; }
        public int ThroughWallTimeLimitation { get; set; }
        public int BounceTimeLimitation { get; set; }
        public float SphereRadius { get; set; }
        public float[] BoxSize { get; set; }
        public float[] PositionOffset { get; set; }
        public float[] Scale { get; set; }

        /// <summary>
        /// The model name is the Path column itself, with no helper lookup.
        /// </summary>
        public string GetModelName()
        {
            return Path;
        }
    }

    public class VfxData : IVfxData
    {
        public int VfxID { get; set; }
        public int VariantID { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public VfxAttachType AttachType { get; set; }
        public VfxAttachTarget AttachTarget { get; set; }
        public string AttachBoneName { get; set; }
        public float LifeTime { get; set; }
        public float FollowSpeed { get; set; }
        public float OffsetX { get; set; }
        public float OffsetY { get; set; }
        public float OffsetZ { get; set; }
        public float RotationX { get; set; }
        public float RotationY { get; set; }
        public float RotationZ { get; set; }
        public float ScaleX { get; set; }
        public float ScaleY { get; set; }
        public float ScaleZ { get; set; }
        public bool IgnoreAttachModelScale { get; set; }
        public bool StopVisualizeWhenAttachObjectRemove { get; set; }
        public VfxRotationAttachType RotationAttachType { get; set; }
        public float DelayDeadTime { get; set; }
        /// <summary>
        /// Holds label:value pairs. PluginName asks GameHelper for the value labelled "plugin" and
        /// parses this cell again on every read.
        /// </summary>
        public string AdditionalData { get; set; }

        // The handler plugin is named in the additional data ("plugin:BurnVfxPlugin").
        string IVfxData.PluginName => GameHelper.GetDataValueByName("plugin", CsvAdditionalData.Parse(AdditionalData));

        /// <summary>
        /// The same parse-on-read and join-on-write round trip as SpellData's AdditionalDatas, over
        /// this row's own cell.
        /// </summary>
        IEnumerable<AdditionalKeyValue> IVfxData.AdditionalDatas
        {
            get => CsvAdditionalData.Parse(AdditionalData);
            set => AdditionalData = CsvAdditionalData.Join(value);
        }

        public string GetModelName()
        {
            return Path;
        }
    }

    public class SfxData : ISfxData
    {
        public int SfxID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Path { get; set; }
    }

    /// <summary>
    /// Refers to an SfxData row through SfxID and adds how that sound is played: volume, pitch,
    /// duration, delay, looping and whether it attaches to an object.
    /// </summary>
    public class SfxPlayData : ISfxPlayData
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public int SfxID { get; set; }
        public bool AttachToObject { get; set; }
        public float Volume { get; set; }
        public float Pitch { get; set; }
        public float Duration { get; set; }
        public float Delay { get; set; }
        public bool Loop { get; set; }
    }
}
