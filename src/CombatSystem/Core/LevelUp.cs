/*
 * Level-up entry that reuses the Upgradeable cost and stat parsing. Its Upgrade only raises
 * OnUpgradeSuccess with the configured level.
 */
namespace CombatSystem.Core
{
    public class LevelUp : Upgradeable, ILevelUp
    {
        public ILevelUpData LevelUpData => Data as ILevelUpData;

        public LevelUp(ILevelUpData data)
        {
            InitData(data);
            // SetupData reads Data, so it must run after InitData.
            SetupData();
        }

        public override void Upgrade()
        {
            OnUpgradeSuccess?.Invoke(LevelUpData.level);
        }
    }
}
