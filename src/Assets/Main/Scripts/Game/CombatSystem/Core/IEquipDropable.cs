/*
 * Loot drop that yields equipment, configured with item, limit, rarity and drop-chance settings
 * plus a first-time rule.
 */
namespace CombatSystem.Core
{
    public interface IEquipDropable : ILevelDropable, IDataWrapper<IEquipDropableData>
    {
        void InitTotalMob(int totalMob);
    }

    public interface IEquipDropableData : ILevelDropableData
    {
        /// <summary>
        /// These settings are strings rather than arrays, so implementations have to parse them.
        /// </summary>
        string ItemIds { get; }
        string LimitAmounts { get; }
        string Rarities { get;}
        string PercentRarities { get; }
        string DropPercents { get; }
        int MinLevelDrop { get; }
        
        bool IsFirstTimeArchive { get; }
        int LevelFirstTimeArchive { get; }
    }
}
