/*
 * Defines a MonoBehaviour base for adventure sessions that expose an adventure config, leaving its
 * storage and assignment to subclasses.
 */
using CombatSystem.Core;
using LevelEditor.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class AAdventureSession : MonoBehaviour, IAdventureSession
    {
        public abstract IAdventureConfig AdventureConfig {get; protected set;}

        public abstract void SetAdventureConfig(IAdventureConfig config);
    }
}
