/*
 * Builds droppables keyed by dungeon id, adding level, mob count or floor where a drop needs them,
 * and returns a forest dealer by id.
 */
namespace CombatSystem.Core
{
    public interface ILootSystemService : IService
    {
        ICoinDropable GetCoinDropable(int dungeonId, int level, int totalMob);

        ILevelDropable GetHeartDropable(int dungeonId);

        IForestDealer GetForestDealer(int id);

        IEquipDropable GetEquipDropable(int dungeonId);

        IEquipDropable GetEquipDropable(int dungeonId, int level);

        IItemDropable GetItemDropable(int dungeonId, int floor);
    }
}
