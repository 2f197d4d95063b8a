/*
 * Applies a lighting preset or clears it; hardClear selects the clearing mode.
 */
namespace CombatSystem.Core
{
    public interface IEnvironmentLightManager
    {
        IEnvironmentLightConfig CurrentConfig { get; }
        void ApplyConfig(IEnvironmentLightConfig config);
        void Clear(bool hardClear);
    }
}
