/*
 * Boolean status made of a base value, a logical operation and a sequence of boolean modifiers
 * that are added and removed one at a time; GetValue returns the result.
 */
using System.Collections.Generic;

namespace CombatSystem.Core
{
    /// <summary>
    /// Byte-backed; Undefined = 0 is the default value.
    /// </summary>
    public enum LogicalOperation : byte
    {
        Undefined = 0,
        And = 1,
        Or = 2
    }
    public interface IStatus
    {
        bool BaseValue { get; }
        LogicalOperation Operation { get; }
        bool GetValue();
        IEnumerable<bool> Modifiers { get; }
        void AddModifier(bool value = true);
        void RemoveModifier(bool value = true);
        void SetBaseValue(bool value, LogicalOperation operation);
    }
}
