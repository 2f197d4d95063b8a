/*
 * An asset describing one level map: its spawning group, whether it may be flipped on X or Z, its
 * camera, light and music config ids, the barrier flag, and optional skybox and background
 * overrides.
 */
using LevelEditor.Core;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewLevelMapConfig", menuName = "ScriptableContent/LevelEditor/LevelMapConfig", order = 0)]
    public class ScriptableLevelMapConfig : ScriptableObject, ILevelMapConfig
    {
        [field: SerializeField]
        public int MapID { get; set; }
        
        [field: SerializeField]
        public int SpawningGroupID { get; set; }
        
        [field: SerializeField]
        public bool CanFlipX { get; set; }
        
        [field: SerializeField]
        public bool CanFlipZ { get; set; }
        
        [field: SerializeField]
        public int CameraID { get; set; }
        
        [field: SerializeField]
        public int LightConfigID { get; set; }
        
        [field: SerializeField]
        public int BackgroundMusicConfigID { get; set; }
        
        [field: SerializeField]
        public bool DontBuildBarriers { get; set; }
        
        /// <summary>
        /// Each Override flag is paired with the path that follows it; the path is stored whatever
        /// the flag says, and this class does not decide which one applies.
        /// </summary>
        [field: SerializeField]
        public bool OverrideSkyBoxPath { get; set; }
        
        [field: SerializeField]
        public string SkyBoxPath { get; set; }
        
        [field: SerializeField]
        public bool OverrideBackgroundPath { get; set; }
        
        [field: SerializeField]
        public string BackgroundPath { get; set; }
    }
}
