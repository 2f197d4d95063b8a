/*
 * Read-only pairing of a string name with a bone Transform.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IBoneData
    {
        string Name { get; }
        Transform Bone { get; }
    }
}
