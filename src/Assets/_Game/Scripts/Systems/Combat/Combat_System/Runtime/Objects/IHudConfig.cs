/*
 * HUD placement settings: an id, a position and a rotation split into per-axis floats, and a boss
 * HP bar flag.
 */
namespace CombatSystem.Core
{
    public interface IHudConfig
    {
        int HudID { get; set; }

        float PositionX { get; set; }

        float PositionY { get; set; }

        float PositionZ { get; set; }

        float RotationX { get; set; }

        float RotationY { get; set; }

        float RotationZ { get; set; }

        bool UseBossHpBar { get; set; }

    }


}
