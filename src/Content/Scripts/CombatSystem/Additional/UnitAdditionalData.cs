/*
 * Plain settable per-unit display values behind IUnitAdditionalData, with no logic or validation
 * of its own.
 */
using CombatSystem.Core;

namespace CombatSystem.Content
{
    public class UnitAdditionalData : IUnitAdditionalData
    {
        public int   HPBarColorID { get; set; }
        public bool  ShowBulletBar { get; set; }
        public int   HudID { get; set; }
        public float VfxScale { get; set; }
    }
}
