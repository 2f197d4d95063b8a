/*
 * Boss variant of the orbiting spell. When one of its projectiles triggers on another spell
 * projectile, it kills that projectile and removes it from the spawn manager. Projectiles with
 * data id 26 and projectiles of the same owner are spared.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class JackBossSkill2 : JackSkill01
    {
        public JackBossSkill2(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        public override void OnSpellProjectileTriggerHit(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            base.OnSpellProjectileTriggerHit(hitObject, projectile);

            var obj = hitObject.ColliderCallback.GetGameObject();
            if (obj is ISpellProjectile)
            {
                var spellProjectory = obj as ISpellProjectile;
                
                if(spellProjectory.Data.ProjectileID == 26)
                    return;
                
                // Projectiles cast by this owner, including its own orbiting ones, are left alone.
                if (spellProjectory.OriginSpell.Owner == Owner)
                    return;

                // The projectile is marked dead before the spawn manager removes its object.
                spellProjectory.SetDie();
                GameSpawnManager.Instance.RemoveObject(obj);
            }
        }
    }
}
