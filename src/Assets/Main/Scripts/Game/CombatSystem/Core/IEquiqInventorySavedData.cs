/*
 * Saved data listing the player's equipment models.
 */
using System.Collections.Generic;

namespace CombatSystem.Core
{
    public interface IEquiqInventorySavedData : ISavedData
    {
        List<EquipmentDataModel> SaveEquips { get; }
    }
}
