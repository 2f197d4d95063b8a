/*
 * Compile-time constant folder paths for behavior tree assets and additional spell JSON data.
 */
namespace CombatSystem.Content
{
    public static class ContentDataPath
    {
        public const string BehaviorTreePath = "BehaviorTrees";
        public const string SpellDataBehaviorPath = "JSON/GameConfig/SpellJsonAdditionalData";
    }
}
