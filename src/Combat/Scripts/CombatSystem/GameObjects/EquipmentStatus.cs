/*
 * An IEquipmentStatus with no members beyond an empty constructor.
 */
using CombatSystem.Core;

namespace CombatSystem.GamePlay
{
    public class EquipmentStatus : IEquipmentStatus
    {
        public EquipmentStatus()
        {
        }
    }
}
