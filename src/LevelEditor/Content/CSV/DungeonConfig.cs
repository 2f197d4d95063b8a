/*
 * Settable record of one dungeon's configuration. It holds display data, an unlock condition, item
 * and energy play costs, a floor count, and reward and buff ID sequences. It also carries power-up
 * and experience settings and links to the revive and reroll payment configs.
 */
using CombatSystem.Core;
using LevelEditor.Core;
using System.Collections.Generic;

namespace LevelEditor.Content.CSV
{
    public class DungeonConfig : IDungeonConfig
    {
        public int ID { get; set; }
        public string IconPath { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsListingOnUI { get; set; }
        public int UnlockConditionID { get; set; }
        public int PlayCostItem { get; set; }
        public int PlayCostItemAmount { get; set; }
        public int FloorNum { get; set; }
        /// <summary>
        /// ID lists are typed as IEnumerable&lt;int&gt;, so they can be enumerated but not indexed
        /// or counted directly.
        /// </summary>
        public IEnumerable<int> RewardIDs { get; set; }
        public int DungeonID { get; set; }
        public int PowerUp { get; set; }
        public int PowerUpMaxFloor { get; set; }
        public float ExperiencePerPower { get; set; }
        public float ExperienceGain { get; set; }
        public ExperienceGainType ExperienceGainType { get; set; }
        public IEnumerable<int> BuffIDs { get; set; }
        public IEnumerable<int> BuffIDsPlus { get; set; }
        public int DungeonReviveConfigID { get; set; }
        public int EnergyPlayCost { get; set; }
        public int BuffRerollPaymentConfigID { get; set; }
    }
}
