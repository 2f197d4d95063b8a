/*
 * Spell whose projectile damages targets that stay inside it, throttled so that at most one hit
 * lands per configured interval across all targets. Hit-stay events must pass checks for a live
 * projectile, a valid target and the projectile's same-target rule before reaching
 * ProjectileHitCharacter. A CharacterDie listener, registered while the spell is active, removes
 * the spell's projectile when the owner dies.
 */
using System;
using Cysharp.Threading.Tasks;
using CombatSystem.Core;
using CombatSystem.GamePlay.UI;
using Helper;
using CombatSystem.GamePlay;

namespace CombatSystem.Scripts
{
    public class BomeGranadeSkill3 : Spell
    {
        bool canHit;
        int intervalHit;
        public BomeGranadeSkill3(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
            canHit = true;
        }
        protected override void LoadAdditionalData(ISpellData data)
        {
            // intervalHit stays in milliseconds and is passed straight to UniTask.Delay.
            intervalHit = Convert.ToInt32(GameHelper.GetDataValueByName("intervalHit", data.AdditionalDatas));
        }
        public override void Active()
        {
            base.Active();
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, OnDie);
        }
        public override void Disable()
        {
            base.Disable();
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, OnDie);
        }
        public override void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            if (projectile == null || !projectile.IsAlive()) return;
            IAttackableUnit target = hitObject.ColliderCallback.GetGameObject() as IAttackableUnit;
            if (!this.ValidateTarget(target)) return;
            if (!projectile.AllowHitSameTarget && projectile.CollidedObjects.Contains(target)) return;
            ProjectileHitCharacter(target, projectile);
        }
        protected async override void ProjectileHitCharacter(IAttackableUnit character, ISpellProjectile projectile)
        {
            // canHit is shared by all targets, so after any hit every further hit is ignored until
            // the delay ends. With intervalHit at 500, a unit standing in the area is hit at most
            // about twice per second.
            if (!canHit) return;
            base.ProjectileHitCharacter(character, projectile);
            canHit = false;
            await UniTask.Delay(intervalHit);
            canHit = true;
        }
        void OnDie(object obj)
        {
            ICharacterDieParameter characterDieParameter = (ICharacterDieParameter)obj;
            // Only the owner's death triggers removal; other deaths are ignored.
            if(characterDieParameter != null && characterDieParameter.Victim == Owner)
            {
                if (spellProjectile != null) GameSpawnManager.Instance.RemoveObject(spellProjectile);
            }
        }
    }
}
