/*
 * Read-only per-unit display settings: whether the nameplate shows a bullet bar, which HUD to use
 * by ID, and a VFX scale.
 */
namespace CombatSystem.Core
{
    #region Unit Specific Config

    public interface IUnitAdditionalData
    {
        #region Nameplate

        bool ShowBulletBar { get; }

        #endregion

        #region Hud

        int HudID { get; }

        #endregion

        #region Vfx

        float VfxScale { get; }

        #endregion
    }
    #endregion
}
