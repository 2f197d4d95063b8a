/*
 * The input handed to a spell action's ExecuteAction. Targets is backed by a private list that
 * AddTarget and ClearTargets can change after construction, and SpellDamageAction passes that same
 * sequence on into its damage event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class SpellActionParameter : ISpellActionParameter {
        private List<IAttackableUnit> targets;
        public ICastInfo CastInfo { get; set; }
        public ISpell Spell { get; set; }
        public IAttackableUnit Owner { get; set; }
        /// <summary>
        /// Exposes the live list, not a copy, so later AddTarget or ClearTargets calls show
        /// through; changing the list while it is being enumerated throws
        /// InvalidOperationException.
        /// </summary>
        public IEnumerable<IAttackableUnit> Targets => targets;
        public Action<IEnumerable<ISpellActionCallbackParameters>> Callback { get; set; }
        public ISpellProjectile Projectile { get; set; }
        public bool UseNormalAttackDamageLogic { get; set; }
        
        public DaggerNftDame DaggerNftDame { get; set; }
        public SpellActionParameter(ICastInfo castInfo, ISpell spell, bool useNormalAttackLogic, ISpellProjectile projectile, IAttackableUnit owner, IAttackableUnit target, Action<IEnumerable<ISpellActionCallbackParameters>> callback = null) {
            CastInfo = castInfo;
            Spell = spell;
            Projectile = projectile;
            Owner = owner;
            targets = new List<IAttackableUnit>() { target };
            Callback = callback;
            UseNormalAttackDamageLogic = useNormalAttackLogic;
        }

        public SpellActionParameter(ICastInfo castInfo, ISpell spell, bool useNormalAttackLogic, ISpellProjectile projectile, IAttackableUnit owner, IEnumerable<IAttackableUnit> targets, Action<IEnumerable<ISpellActionCallbackParameters>> callback) {
            CastInfo = castInfo;
            Spell = spell;
            Projectile = projectile;
            Owner = owner;
            // Copies the targets into a new list, so later changes to the caller's collection do
            // not reach it; a null targets throws ArgumentNullException.
            this.targets = targets.ToList();
            Callback = callback;
            UseNormalAttackDamageLogic = useNormalAttackLogic;
        }

        /// <summary>
        /// The other properties stay null or false; only the list is created, so that AddTarget
        /// works.
        /// </summary>
        public SpellActionParameter() {
            targets = new List<IAttackableUnit>();
        }

        public void AddTarget(IAttackableUnit target) {
            targets.Add(target);
        }

        public void ClearTargets() {
            targets.Clear();
        }
    }
}
