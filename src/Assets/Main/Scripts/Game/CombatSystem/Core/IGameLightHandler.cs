/*
 * Loads an environment light config by ID asynchronously and exposes that config and the light
 * manager.
 */
using System.Threading.Tasks;

namespace CombatSystem.Core
{
    public interface IGameLightHandler
    {
        IEnvironmentLightConfig CurrentLightConfig { get; }
        IEnvironmentLightManager EnvironmentLightManager { get; }
        Task InitializeLightAsync(int environmentLightConfigID);
    }
}
