/*
 * Deals contact damage through the spell's projectile, at most once per dame_interval
 * milliseconds. Hit-stay events damage any attackable unit, and a shared flag blocks further hits
 * until SetIsDamaged clears it after the delay. A CharacterDie listener, registered in Active and
 * removed in Disable, removes the spell projectile when its owner dies.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;

namespace CombatSystem.Scripts
{
    public class PotatoSkill : Spell
    {
        /// <summary>
        /// Cooldown between damage ticks in milliseconds, passed directly to UniTask.Delay.
        /// </summary>
        private int  dameInterval;
        /// <summary>
        /// One flag for all victims, so within an interval only one unit in total takes damage, not
        /// one per unit.
        /// </summary>
        private bool isDamaged;

        public PotatoSkill(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner,
            data, equipment)
        {
            isDamaged = false;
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

        protected override void LoadAdditionalData(ISpellData data)
        {
            dameInterval = System.Convert.ToInt32(GameHelper.GetDataValueByName("dame_interval", data.AdditionalDatas));
        }

        public override void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject,
            ISpellProjectile projectile)
        {
            var victim = hitObject.ColliderCallback.GetGameObject();
            if (victim == null)
            {
                return;
            }

            // Contacts with objects that are not attackable units are ignored and do not start the
            // cooldown.
            if (victim is IAttackableUnit)
            {
                if (isDamaged)
                    return;
                isDamaged = true;
                ProjectileHitCharacter(victim as IAttackableUnit, projectile);
                SetIsDamaged();
            }
        }

        private async void SetIsDamaged()
        {
            // With a 500 interval, contacts within the next 0.5 s are ignored.
            await UniTask.Delay(dameInterval);
            isDamaged = false;
        }

        private void OnDie(object obj)
        {
            // The listener hears every character death, so the victim check limits removal to this
            // spell's owner.
            var parameter = (ICharacterDieParameter)obj;
            if (parameter != null && parameter.Victim == Owner && spellProjectile!= null)
            {
                GameSpawnManager.Instance.RemoveObject(spellProjectile, true);
            }
        }
    }
}
