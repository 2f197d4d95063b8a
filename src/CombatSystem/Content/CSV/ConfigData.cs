/*
 * Rows of the music, music theme, HUD, camera, environment light, dungeon buff and tier priority
 * tables, each implementing its Core interface. They are settable properties filled from the
 * tables, and they refer to one another only by ID numbers, such as a theme's three music config
 * IDs. EnvironmentLightConfig is the only type with behaviour: it hands out an empty light array
 * when none was assigned, so readers need no null check.
 */
using CombatSystem.Core;

namespace CombatSystem.Content.CSV
{
    public class BackgroundMusicConfig : IBackgroundMusicConfig
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string AudioPath { get; set; }
        public float Volume { get; set; }
        public bool UseLoop { get; set; }
        public bool UsePreLoad { get; set; }
    }

    /// <summary>
    /// Each of the three IDs names a BackgroundMusicConfig row by its ID; the theme holds no audio
    /// data itself.
    /// </summary>
    public class GameplayMusicThemeConfig : IGameplayMusicThemeConfig
    {
        public int ID { get; set; }
        public int BackgroundThemeMusicConfigID { get; set; }
        public int VictoryMusicThemeConfigID { get; set; }
        public int DefeatMusicThemeConfigID { get; set; }
    }

    /// <summary>
    /// Position and rotation are stored per axis as separate floats, so a reader rebuilds any
    /// vector it needs from three fields.
    /// </summary>
    public class HudConfig : IHudConfig
    {
        public int HudID { get; set; }
        public float PositionX { get; set; }
        public float PositionY { get; set; }
        public float PositionZ { get; set; }
        public float RotationX { get; set; }
        public float RotationY { get; set; }
        public float RotationZ { get; set; }
        public bool UseBossHpBar { get; set; }
    }

    public class CameraSettings : ICameraSettings
    {
        public int CameraID { get; set; }
        public float FieldOfView { get; set; }
        public float SmoothSpeed { get; set; }
        public float ActiveZoneWidth { get; set; }
        public float ActiveZoneHeight { get; set; }
        public float CameraOffsetX { get; set; }
        public float CameraOffsetY { get; set; }
        public float CameraOffsetZ { get; set; }
        public float ActiveZonePositionX { get; set; }
        public float ActiveZonePositionY { get; set; }
        public float ActiveZonePositionZ { get; set; }
        public float CameraRotationX { get; set; }
        public float CameraRotationY { get; set; }
        public float CameraRotationZ { get; set; }
        public bool FixedVertical { get; set; }
        public bool FixedHorizontal { get; set; }
        public string Note { get; set; }
    }

    public class EnvironmentLightConfig : IEnvironmentLightConfig
    {
        /// <summary>
        /// A row loaded from the table leaves this null; only a set through the interface fills it.
        /// </summary>
        private ILightConfig[] lightConfig;
        public int ID { get; set; }
        public string Name { get; set; }

        // A table row carries no lights: an empty set.
        ILightConfig[] IEnvironmentLightConfig.LightConfig
        {
            // When nothing was set, each read returns a new zero-length array that is not stored,
            // so a later set still replaces it cleanly.
            get => lightConfig ?? new ILightConfig[0];
            set => lightConfig = value;
        }
    }

    public class DungeonBuffConfig : IDungeonBuffConfig
    {
        public int BuffID { get; set; }
        public int ParentBuffID { get; set; }
        public string Name { get; set; }
        public string IconPath { get; set; }
        public int Level { get; set; }
        public string Note { get; set; }
        public string Description { get; set; }
        public int Tier { get; set; }
        public int EffectID { get; set; }
        public DungeonBuffType BuffType { get; set; }
        public AttackType TargetHeroAttackType { get; set; }
        public string BuffTypeIconPath { get; set; }
        public string BuffTypeBackgroundPath { get; set; }
        public int Turn { get; set; }
    }

    /// <summary>
    /// Pairs a tier number with a float priority, kept apart from DungeonBuffConfig, whose rows
    /// carry their Tier.
    /// </summary>
    public class TierBuffPriorityConfig : ITierBuffPriorityConfig
    {
        public int Tier { get; set; }
        public float Priority { get; set; }
    }
}
