/*
 * Upgradeable step that raises rarity, reporting the target rarity ID through OnUpgradeSuccess
 * when Upgrade runs.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public class RarityUp : Upgradeable, IRarityUp
    {
        /// <summary>
        /// The as-cast yields null when the stored data is not rarity-up data.
        /// </summary>
        public IRarityUpData RarityUpData { get { return Data as IRarityUpData; } }
        public RarityUp(IRarityUpData data)
        {
            InitData(data);
            SetupData();
        }

        public override void Upgrade()
        {
            OnUpgradeSuccess?.Invoke(RarityUpData.RarityID);
        }
    }
}
