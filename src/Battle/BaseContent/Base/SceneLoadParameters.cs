/*
 * Options for loading a scene: which scene to load, how the loading screen behaves, whether
 * loading can be interrupted, and a percent value.
 */
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class SceneLoadParameters : ISceneLoadParameters {
        public SceneNameType SceneType { get; set; }
        public bool ShowLoadingScreen { get; set; }
        public bool AutoHideLoadingScreen { get; set; }
        public bool CanBeInterrupted { get; set; }
        public float Percent { get; set; }
    }
}
