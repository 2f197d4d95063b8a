/*
 * Adds extra visuals to the target's normal attack for the buff's lifetime. Three VFX IDs from the
 * buff's cookies are added to that spell's launch, projectile and hit lists in OnAdd and removed
 * from the same lists in OnEnd.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class NormalAttackVfxAttach : ABuffEffect
    {
        private int bulletLaunchVfxId;
        private int bulletVfxId;
        private int bulletHitVfxId;
        
        /// <summary>
        /// Captured once at construction; if the unit had no normal attack then, OnAdd and OnEnd do
        /// nothing.
        /// </summary>
        private ISpell weaponPrimarySpell;
        
        public NormalAttackVfxAttach(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData)
            : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            bulletLaunchVfxId = (int)BuffEffectData.Cookie1;
            bulletVfxId = (int)BuffEffectData.Cookie2;
            bulletHitVfxId = (int)buffEffectData.Cookie3;

            if (TargetUnit.NormalAttackSpell != null)
            {
                weaponPrimarySpell = TargetUnit.NormalAttackSpell;
            }
        }

        public override BuffEffectType GetType()
        {
            return BuffEffectType.NormalAttackVfxAttachment;
        }

        public override void OnAdd()
        {
            base.OnAdd();
            weaponPrimarySpell?.ProjectileHitVfxIds.Add(bulletHitVfxId);
            weaponPrimarySpell?.LaunchProjectileVfxIds.Add(bulletLaunchVfxId);
            weaponPrimarySpell?.ProjectileVfxIds.Add(bulletVfxId);
        }

        public override void OnEnd()
        {
            base.OnEnd();
            // Removes the same three IDs that OnAdd added, each from the list it went into, so the
            // two methods must stay in step.
            weaponPrimarySpell?.ProjectileHitVfxIds.Remove(bulletHitVfxId);
            weaponPrimarySpell?.LaunchProjectileVfxIds.Remove(bulletLaunchVfxId);
            weaponPrimarySpell?.ProjectileVfxIds.Remove(bulletVfxId);
        }
    }
}
