/*
 * Keeps VFX handlers attached to an object together with their data, and clears them all at once.
 */
namespace CombatSystem.Core
{
    public interface IVfxAttachController
    {
        void AddAttachingVfx(IVfxHandler vfxHandler, IVfxData vfxData);
        void ClearAttachingVfx();
    }
}
