using CombatSystem.Core;
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    /// <summary>
    /// Represent for a status of character. If this object is in effect, then the status will be hold true. 
    /// Otherwise, it is false.
    /// This object can receive a set of bool value and option for running bool logical operator such as AND or OR. 
    /// For instance, status AND with a set of bool include: true, true and false. The final result will be false.
    /// For Or operator, the result will be true.
    /// </summary>
    [System.Serializable]
    public class CharacterSingleStatus : IStatus
    {
        [field: SerializeField]
        public bool BaseValue { get; private set; }
        [field: SerializeField]
        public LogicalOperation Operation { get; private set; }
        public IEnumerable<bool> Modifiers => modifiers;

        [SerializeField] private List<bool> modifiers = new List<bool>();

        public CharacterSingleStatus(bool baseValue, LogicalOperation operation)
        {
            SetBaseValue(baseValue, operation);
            // The list is replaced, so a constructed status always starts with no modifiers.
            modifiers = new List<bool>();
        }

        public void AddModifier(bool value = true)
        {
            modifiers.Add(value);
        }

        /// <summary>
        /// Removes one matching entry only. Removing a value that is not in the list does nothing.
        /// </summary>
        public void RemoveModifier(bool value = true)
        {
            modifiers.Remove(value);
        }

        /// <summary>
        /// Running bool operator with base value and see the result.
        /// </summary>
        public bool GetValue()
        {
            // With no modifiers the result is BaseValue. Base true with And over [true, false]
            // gives false, and base false with Or over [false, true] gives true. An operation
            // other than And or Or leaves the base value unchanged.
            bool calculated = BaseValue;
            foreach (bool value in modifiers)
            {
                switch (Operation)
                {
                    case LogicalOperation.And:
                        calculated &= value;
                        break;
                    case LogicalOperation.Or:
                        calculated |= value;
                        break;
                }
            }
            return calculated;
        }
        /// <summary>
        /// Set base value for bool operator.
        /// </summary>
        public void SetBaseValue(bool value, LogicalOperation operation)
        {
            BaseValue = value;
            Operation = operation;
        }
    }
}
