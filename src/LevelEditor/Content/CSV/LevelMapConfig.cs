/*
 * Map settings: a spawning group, whether the map may flip on X and Z, camera, light and music
 * config IDs, and a barrier-building switch. It also holds sky box and background paths, each with
 * an override flag.
 */
using LevelEditor.Core;

namespace LevelEditor.Content.CSV
{
    public class LevelMapConfig : ILevelMapConfig
    {
        public int MapID { get; set; }
        public int SpawningGroupID { get; set; }
        public bool CanFlipX { get; set; }
        public bool CanFlipZ { get; set; }
        public int CameraID { get; set; }
        public bool DontBuildBarriers { get; set; }
        public int LightConfigID { get; set; }
        public int BackgroundMusicConfigID { get; set; }
        public string SkyBoxPath { get; set; }
        public string BackgroundPath { get; set; }
        public bool OverrideSkyBoxPath { get; set; }
        public bool OverrideBackgroundPath { get; set; }
    }
}
