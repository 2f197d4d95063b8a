/*
 * Stores dungeon progress records and looks them up by dungeon ID.
 */
namespace LevelEditor.Core
{
    public interface IDungeonPlayHistory
    {
        void AddNewRecord(IDungeonProgress dungeonProgress);
        IDungeonProgress GetRecord(int dungeonID);
        bool HasRecord(int dungeonID);
    }
}
