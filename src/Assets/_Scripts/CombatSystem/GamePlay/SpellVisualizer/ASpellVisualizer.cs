/*
 * Abstract component base for spell visualizers, where subclasses implement activation by spell
 * slot, direction visualization with or without a slot, disabling and clearing.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class ASpellVisualizer : MonoBehaviour, ISpellVisualizer
    {
        public abstract IAttackableUnit Actor { get; }
        public abstract void ActiveVisualizer(byte spellSlot);
        public abstract void Clear();
        public abstract void DisableVisualizer();

        public abstract void VisualizeSpell(Vector2 direction);
        public abstract void VisualizeSpell(byte spellSlot, Vector2 direction);
    }
}
