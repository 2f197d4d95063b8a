/*
 * Describes one dungeon entry: display data, an unlock condition, floor count, play costs, reward
 * IDs, power and experience settings, two buff pools, and IDs pointing to revive and reroll
 * payment configs.
 */
using CombatSystem.Core;
using System.Collections.Generic;

namespace LevelEditor.Core
{
    public interface IDungeonConfig
    {
        int ID { get; set; }
        string IconPath { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        bool IsListingOnUI { get; set; }
        int UnlockConditionID { get; set; }
        int FloorNum { get; set; }
        int DungeonID { get; set; }
        int PlayCostItem { get; set; }
        int PlayCostItemAmount { get; set; }
        int EnergyPlayCost { get; set; }

        IEnumerable<int> RewardIDs { get; set; }
        int PowerUp { get; set; }
        int PowerUpMaxFloor { get; set; }
        float ExperiencePerPower { get; set; }

        float ExperienceGain { get; set; }
        /// <summary>
        /// ExperienceGain is paired with a gain type of Undefined, Flat or Percent; Undefined is
        /// the type an unset value holds.
        /// </summary>
        ExperienceGainType ExperienceGainType { get; set; }

        IEnumerable<int> BuffIDs { get; set; }
        IEnumerable<int> BuffIDsPlus { get; set; }

        int DungeonReviveConfigID { get; set; }
        int BuffRerollPaymentConfigID { get; set; }
    }
}
