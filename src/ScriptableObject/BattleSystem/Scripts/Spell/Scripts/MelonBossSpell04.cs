/*
 * After the base effect is applied, each hit from this boss spell plays the VFX set by
 * dash_hit_vfx at the owner's position and rotation.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class MelonBossSpell04 : Spell
    {
        private int dashHitVfxId;
        
        public MelonBossSpell04(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        { }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            dashHitVfxId = Convert.ToInt32(GameHelper.GetDataValueByName("dash_hit_vfx", data.AdditionalDatas));
        }

        public override void ApplyEffect(ICastInfo castInfo, IAttackableUnit target,
            ISpellProjectile projectile, IEnumerable<int> buffs)
        {
            base.ApplyEffect(castInfo, target, projectile, buffs);
            // The VFX is anchored at the owner rather than at the unit that was hit.
            PlayVfx(dashHitVfxId, Owner.Position, Owner.Rotation, Owner, target, castInfo.Target);
        }
    }
}
