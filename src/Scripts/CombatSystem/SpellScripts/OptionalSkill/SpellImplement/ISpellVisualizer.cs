/*
 * Shows aiming visuals for an actor's spells by slot: it activates a slot's visualizer, draws a
 * spell toward a direction, and disables or clears it.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public interface ISpellVisualizer
    {
        IAttackableUnit Actor { get; }
        void ActiveVisualizer(byte spellSlot);
        void VisualizeSpell(Vector2 direction);
        void VisualizeSpell(byte spellSlot, Vector2 direction);
        void DisableVisualizer();
        void Clear();
    }
}
