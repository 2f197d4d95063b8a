using CombatSystem.Core;

namespace Helper
{
    /// Checks on a vfx's data.
    public static class VfxDataHelper
    {
        public static bool HasBoneName(IVfxData data)
        {
            return !string.IsNullOrEmpty(data.AttachBoneName);
        }
    }
}
