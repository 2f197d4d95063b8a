/*
 * Upgrade data giving the upgraded object's id and a settable level.
 */
namespace CombatSystem.Core
{
    public interface ILevelUpData : IUpgradeableData, IData
    {
        int objUpgradeId { get; }

        int level { get; set; }
    }
}
