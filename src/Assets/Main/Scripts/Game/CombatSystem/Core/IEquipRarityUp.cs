/*
 * Upgrade step that raises equipment rarity, shaped like the level-up step but with a rarity ID
 * and a base value bonus; detach items appear as ID and count strings and as a dictionary.
 */
using System.Collections.Generic;

namespace CombatSystem.Core
{
    public interface IEquipRarityUp : IUpgradeable, IDataWrapper<IUpgradeableData>
    {
        Dictionary<IGameItem, int> detachItemDic { get; }
        IEquipRarityUpData EquipRarityData { get; }
    }

    public interface IEquipRarityUpData: IUpgradeableData
    {
        int ObjUpgradeId { get; set; }
        int RarityID { get; set; }
        string ItemDetachIDs { get; set; }
        string ItemDetachCounts { get; set; }
        float BaseValueBonus { get; set; }
    }
}
