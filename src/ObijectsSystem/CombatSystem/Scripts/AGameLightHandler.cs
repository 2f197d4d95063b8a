/*
 * Abstract base for environment lighting. It keeps the current light config and a light manager,
 * and loads the config by ID asynchronously.
 */
using System.Threading.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class AGameLightHandler : MonoBehaviour, IGameLightHandler
    {
        public abstract IEnvironmentLightConfig CurrentLightConfig { get; protected set; }
        
        public abstract IEnvironmentLightManager EnvironmentLightManager { get; }
        
        public abstract Task InitializeLightAsync(int environmentLightConfigID);
    }
}
