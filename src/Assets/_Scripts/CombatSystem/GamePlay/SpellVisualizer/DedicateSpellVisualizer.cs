/*
 * Shows one prefab-loaded indicator per spell slot for the unit in inGameCharacter.
 * ActiveVisualizer loads and instantiates an indicator for a slot once, as a child of this object,
 * and stores it in a per-slot cache. VisualizeSpell with a slot picks the cached indicator and
 * draws it from this object's position along the given direction. DisableVisualizer hides
 * whichever indicator was picked last, and Clear empties the cache so slots load again.
 */
using CombatSystem.Core;
using System.Collections.Generic;
using UnityEngine;
using ISpellIndicator = CombatSystem.Core.ISpellIndicator;

namespace CombatSystem.GamePlay
{
    public class DedicateSpellVisualizer : ASpellVisualizer
    {
        [SerializeField]
        private AttackableUnit inGameCharacter;
        private ISpellIndicatorConfig currentSpellIndicatorConfig;
        private ISpellIndicator currentSpellIndicator;

        /// <summary>
        /// Maps each slot to its indicator; a null value marks a slot whose load is still in
        /// progress or whose prefab came back null.
        /// </summary>
        private Dictionary<byte, ISpellIndicator> cached = new();

        public override IAttackableUnit Actor => inGameCharacter;

        private void LateUpdate()
        {
            transform.rotation = Quaternion.identity;
        }

        public async override void ActiveVisualizer(byte spellSlot)
        {
            var spell = Actor.GetSpellBySlot(spellSlot);
            var indicatorConfig = spell.GetSpellIndicatorConfig();
            if (indicatorConfig == null)
                return;

            if (cached.ContainsKey(spellSlot))
                return;

            // The slot is reserved before the await so a second call for the same slot during the
            // load returns at the check above. If no prefab loads, the null entry stays until
            // Clear.
            cached.Add(spellSlot, null);
            ISpellIndicator spellIndicator = null;

            var prefab = await GraphicLoader.Instance.LoadSpellControlledIndicator(indicatorConfig.IndicatorConfigName);
            if (prefab == null)
                return;
            spellIndicator = Instantiate(prefab, transform);
            spellIndicator.SetIndicatorConfig(indicatorConfig);
            cached[spellSlot] = spellIndicator;
        }

        public override void DisableVisualizer()
        {
            currentSpellIndicator?.Hide();
        }

        public override void VisualizeSpell(Vector2 direction)
        {
            
        }

        public override void VisualizeSpell(byte spellSlot, Vector2 direction)
        {
            cached.TryGetValue(spellSlot, out currentSpellIndicator);
            if (Actor == null)
            {
                currentSpellIndicator = null;
                return;
            }
            if (currentSpellIndicator == null)
                return;
            currentSpellIndicator.Visualize(transform.position, direction);
        }

        public override void Clear()
        {
            cached.Clear();
        }
    }
}
