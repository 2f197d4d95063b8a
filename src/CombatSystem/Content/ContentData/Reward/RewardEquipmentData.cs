/*
 * Pairs an equipment definition with an integer rarity; the constructor stores both as given,
 * without any checks.
 */
using CombatSystem.Core;

namespace CombatSystem.Content
{
    public class RewardEquipmentData
    {
        public IEquipmentData equipment;
        public int rarity;
        
        public RewardEquipmentData(IEquipmentData equipment, int rartiy)
        {
            this.equipment = equipment;
            this.rarity = rartiy;
        }
    }
}
