using System;
using BehaviorDesigner.Runtime;

namespace CombatSystem.GamePlay.AI
{
    /// A behaviour tree variable holding a uint (spell id or slot, monster level).
    [Serializable]
    public class SharedUInt : SharedVariable<uint>
    {
        public static implicit operator SharedUInt(uint value)
        {
            return new SharedUInt { mValue = value };
        }
    }
}
