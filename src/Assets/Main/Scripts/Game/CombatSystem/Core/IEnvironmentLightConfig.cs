/*
 * Named lighting preset made of an array of individual light configs.
 */
namespace CombatSystem.Core
{
    public interface IEnvironmentLightConfig
    {
        int ID { get; set; }
        string Name { get; set; }
        ILightConfig[] LightConfig { get; set; }
    }
}
