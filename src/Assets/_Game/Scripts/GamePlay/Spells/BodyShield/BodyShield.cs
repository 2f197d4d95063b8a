/*
 * Keeps a shield status and its visual effect on the owner while the passive spell is enabled. The
 * shieldActive flag pairs each HasBodyShield modifier add with one removal and makes repeated
 * activation harmless. Interrupt drops the shield but leaves the spell enabled, so the GameBegin
 * listener raises it again.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class BodyShield : PassiveSpell
    {
        private IVfxHandler shieldVfxHandler;
        private bool shieldActive;

        public BodyShield(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        public override void Active()
        {
            if (Enabled)
                return;

            APIEventManager.Dispatcher.RegisterListener(EventID.GameBegin, OnGameBegin);
            Enabled = true;
            ActivateShield();
        }

        public override void Disable()
        {
            if (!Enabled)
                return;

            APIEventManager.Dispatcher.RemoveListener(EventID.GameBegin, OnGameBegin);
            Enabled = false;
            DisableShield();
        }

        private void OnGameBegin(object e)
        {
            ActivateShield();
        }

        /// <summary>
        /// Enabled and the GameBegin listener stay as they are, so the shield returns at the next
        /// game start.
        /// </summary>
        public override void Interrupt()
        {
            DisableShield();
        }

        private async void ActivateShield()
        {
            if (shieldActive)
                return;
            shieldActive = true;
            Owner.Status.HasBodyShield.AddModifier(true);
            // The flag is set before this await, so a DisableShield call during loading removes
            // the modifier while no handler is stored yet.
            var handler = await VfxManager.Instance.VisualizeAVfx(SpellData.CastingVfxIDs[0], Owner.Position, Quaternion.identity, Owner, null, null, -1);
            // In that case the handler that just finished loading is stopped here, because
            // DisableShield could not reach it.
            if (!shieldActive)
            {
                handler?.StopVisualize();
                return;
            }
            shieldVfxHandler = handler;
            Debug.Log("Activate shield");
        }

        private void DisableShield()
        {
            if (!shieldActive)
                return;
            shieldActive = false;
            Owner.Status.HasBodyShield.RemoveModifier(true);
            shieldVfxHandler?.StopVisualize();
            shieldVfxHandler = null;
            Debug.Log("Disable shield");
        }
    }
}
