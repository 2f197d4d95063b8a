/*
 * Per-target result records passed back through spell action callbacks, one for damage and one for
 * heal. Each reports a fixed ActionType, Damage or Heal, whatever values it was built with.
 */
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class SpellDamageActionCallbackParameters : ISpellActionCallbackParameters {
        /// <summary>
        /// The action type is fixed by the class, not by a constructor argument.
        /// </summary>
        public SpellActionType ActionType => SpellActionType.Damage;
        public IAttackableUnit Owner { get; set; }
        public IAttackableUnit Target { get; set; }
        public ISpellProjectile Projectile { get; set; }
        /// <summary>
        /// The result values have private setters, so only the constructor sets them, while Owner,
        /// Target and Projectile stay publicly settable.
        /// </summary>
        public float DamageDealt { get; private set; }
        public bool IsCrit { get; private set; }
        public bool IsMissed { get; private set; }
        public bool IsBlocked { get; private set; }

        public SpellDamageActionCallbackParameters(IAttackableUnit owner, IAttackableUnit target, ISpellProjectile projectile, float damageDealt, bool isCrit,
            bool isMissed, bool isBlocked) {
            Owner = owner;
            Target = target;
            DamageDealt = damageDealt;
            IsCrit = isCrit;
            IsMissed = isMissed;
            IsBlocked = isBlocked;
            Projectile = projectile;
        }
    }

    public class SpellHealActionCallbackParameters : ISpellActionCallbackParameters {
        public SpellActionType ActionType => SpellActionType.Heal;
        public IAttackableUnit Owner { get; set; }

        public IAttackableUnit Target { get; set; }

        /// <summary>
        /// Get-only, so the amount is fixed at construction.
        /// </summary>
        public float HealAmount { get; }
        public ISpellProjectile Projectile { get; set; }

        public SpellHealActionCallbackParameters(IAttackableUnit owner, IAttackableUnit target, ISpellProjectile projectile, float healAmount) {
            Owner = owner;
            Target = target;
            HealAmount = healAmount;
            Projectile = projectile;
        }
    }
}
