/*
 * Keeps the target's normal-attack spell ammo shown up to date. On add, end, restack and both
 * trigger forms, it posts an ammo-change event carrying the spell's current ammo as both old and
 * new value plus its max ammo, then asks the spell to start an auto reload. The spell is captured
 * once at construction, so a normal-attack spell given to the unit later is not seen here.
 */
using CombatSystem.Core;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class TriggerUpdateMainSpellAmmoEffect : ABuffEffect
    {
        /// <summary>
        /// Set only in the constructor; it stays null if the target had no normal-attack spell at
        /// that time.
        /// </summary>
        private ISpell weaponPrimarySpell;
        
        public TriggerUpdateMainSpellAmmoEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit,
            IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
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
            // In every override the event is posted before the reload request, so it carries the
            // ammo count read before TriggerAutoReload runs; the false flag is the same each time.
            APIEventManager.Dispatcher.PostEvent(EventID.MainWeaponSpellAmmoChange,
                new SpellAmmoChangeEventData(weaponPrimarySpell, weaponPrimarySpell.CurrentAmmo, weaponPrimarySpell.CurrentAmmo,
                    weaponPrimarySpell.GetMaxAmmo(), false));
            weaponPrimarySpell.TriggerAutoReload();
        }

        public override void OnEnd()
        {
            base.OnEnd();
            APIEventManager.Dispatcher.PostEvent(EventID.MainWeaponSpellAmmoChange,
                new SpellAmmoChangeEventData(weaponPrimarySpell, weaponPrimarySpell.CurrentAmmo, weaponPrimarySpell.CurrentAmmo,
                    weaponPrimarySpell.GetMaxAmmo(), false));
            weaponPrimarySpell.TriggerAutoReload();
        }

        public override void OnSetStack()
        {
            base.OnSetStack();
            APIEventManager.Dispatcher.PostEvent(EventID.MainWeaponSpellAmmoChange,
                new SpellAmmoChangeEventData(weaponPrimarySpell, weaponPrimarySpell.CurrentAmmo, weaponPrimarySpell.CurrentAmmo,
                    weaponPrimarySpell.GetMaxAmmo(), false));
            weaponPrimarySpell.TriggerAutoReload();
        }

        public override void OnTrigger()
        {
            base.OnTrigger();
            APIEventManager.Dispatcher.PostEvent(EventID.MainWeaponSpellAmmoChange,
                new SpellAmmoChangeEventData(weaponPrimarySpell, weaponPrimarySpell.CurrentAmmo, weaponPrimarySpell.CurrentAmmo,
                    weaponPrimarySpell.GetMaxAmmo(), false));
            weaponPrimarySpell.TriggerAutoReload();
        }

        public override void OnTrigger(IBuffEffectEventTriggerInfo triggerData = null)
        {
            // Same sequence as the parameterless trigger; the trigger data goes only to the base
            // class.
            base.OnTrigger(triggerData);
            APIEventManager.Dispatcher.PostEvent(EventID.MainWeaponSpellAmmoChange,
                new SpellAmmoChangeEventData(weaponPrimarySpell, weaponPrimarySpell.CurrentAmmo, weaponPrimarySpell.CurrentAmmo,
                    weaponPrimarySpell.GetMaxAmmo(), false));
            weaponPrimarySpell.TriggerAutoReload();
        }
    }
}
