/*
 * A level upgrade step that wraps upgrade data and exposes its level-up data.
 */
namespace CombatSystem.Core
{
    public interface ILevelUp : IUpgradeable, IDataWrapper<IUpgradeableData>
    {
        ILevelUpData LevelUpData { get; }
       
    }
}
