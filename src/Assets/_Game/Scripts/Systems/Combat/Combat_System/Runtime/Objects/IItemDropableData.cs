/*
 * Item drop data for a dungeon floor; item ids, limits and drop percents are strings, while Min
 * and Max are ints.
 */
namespace CombatSystem.Core
{
    public interface IItemDropableData : ILevelDropableData, IData
    {
        int DungeoFloor { get; }

        string ItemIds { get; }

        string LimitAmounts { get; }

        string DropPercents { get; }

        int MinLevelDrop { get; }

        int Min { get; }

        int Max { get; }

    }
}
