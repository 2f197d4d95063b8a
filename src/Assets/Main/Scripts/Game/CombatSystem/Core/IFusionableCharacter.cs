/*
 * Character that accepts fusion data and exposes its fusion controller.
 */
namespace CombatSystem.Core
{
    public interface IFusionableCharacter
    {
        IFusionController FusionController { get; }
        void ApplyFusionData(ICharacterFusionData data);
    }
}
