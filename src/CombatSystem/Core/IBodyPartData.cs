/*
 * Read-only pairing of a string name with a body part GameObject.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IBodyPartData
    {
        string Name { get; }
        GameObject Part { get; }
    }
}
