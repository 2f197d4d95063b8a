/*
 * Attaches a buff id to the target's normal-attack spell while this effect is active. The id from
 * the first cookie is added to the spell's hit buff list on add and removed on end.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class WeaponBulletBuffAttach : ABuffEffect
    {
        private int bulletHitBuffId;
        private ISpell weaponPrimarySpell;

        public WeaponBulletBuffAttach(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            bulletHitBuffId = (int)BuffEffectData.Cookie1;
            if (TargetUnit.NormalAttackSpell != null)
            {
                weaponPrimarySpell = TargetUnit.NormalAttackSpell;
            }
        }

        public override BuffEffectType GetType()
        {
            return BuffEffectType.WeaponAttachment;
        }

        public override void OnAdd()
        {
            base.OnAdd();
            // The null-conditional calls make both steps do nothing when the target had no
            // normal-attack spell at construction.
            weaponPrimarySpell?.HitBuffIds.Add(bulletHitBuffId);
        }

        public override void OnEnd()
        {
            base.OnEnd();
            weaponPrimarySpell?.HitBuffIds.Remove(bulletHitBuffId);
        }
    }
}
