/*
 * A level drop over item drop data that also takes the total mob count.
 */
namespace CombatSystem.Core
{
    public interface IItemDropable : ILevelDropable, IDataWrapper<IItemDropableData>
    {
        void InitTotalMob(int totalMob);
    }
}
