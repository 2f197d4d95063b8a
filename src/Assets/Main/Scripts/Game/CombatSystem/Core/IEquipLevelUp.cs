/*
 * Upgrade step that raises equipment level; its data carries the upgrade object ID, level and
 * detach item IDs and counts, also exposed as an item-to-count dictionary.
 */
using System.Collections.Generic;

namespace CombatSystem.Core
{
    public interface IEquipLevelUp: IUpgradeable, IDataWrapper<IUpgradeableData>
    {
        Dictionary<IGameItem, int> detachItemDic { get; }
        IEquipLevelUpData EquipLevelUpData { get; }
    }

    public interface IEquipLevelUpData : IUpgradeableData
    {
        int objUpgradeId { get; }
        int level { get; set; }
        string ItemDetachIDs { get; set; }
        string ItemDetachCounts { get; set; }
    }
}
