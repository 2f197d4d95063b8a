using LevelEditor.Core;

namespace Helper
{
    /// Where a level's scene prefab lies under Resources.
    public static class LevelEditorDataHelper
    {
        public static string GetScenePrefabName(ILevelMapConfig mapConfig)
        {
            // A MapID of 12 gives "LevelScenes/12". A null mapConfig throws.
            return $"LevelScenes/{mapConfig.MapID}";
        }
    }
}
