/*
 * Describes one map's setup: camera, spawning group, light and music config IDs, flip permissions,
 * barrier building, and sky box and background paths, each path paired with an Override flag.
 */
namespace LevelEditor.Core
{
    public interface ILevelMapConfig
    {
        int MapID { get; set; }
        int CameraID {  get; set; }
        int SpawningGroupID {  get; set; }
        int LightConfigID { get; set; }
        int BackgroundMusicConfigID { get; set; }
        bool CanFlipX { get; set; }
        bool CanFlipZ { get; set; }
        bool DontBuildBarriers { get; set; }
        bool OverrideSkyBoxPath { get; set; }
        string SkyBoxPath { get; set; }
        bool OverrideBackgroundPath { get; set; }
        string BackgroundPath { get; set; }
    }
}
