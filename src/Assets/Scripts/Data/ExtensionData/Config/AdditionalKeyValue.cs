/*
 * Serializable label and value pair; ToString formats label hp with value 10 as "(hp:10)".
 */
using UnityEngine;
using System;

namespace CombatSystem.Core
{
    [Serializable]
    public struct AdditionalKeyValue
    {
        public string label;
        public string value;

        public override string ToString()
        {
            return $"({label}:{value})";
        }
    }
}
