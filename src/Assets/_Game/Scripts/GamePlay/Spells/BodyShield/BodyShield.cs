using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class BodyShield : PassiveSpell
    {
        private IVfxHandler shieldVfxHandler;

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

        public override void Interrupt()
        {
            DisableShield();
        }

        private async void ActivateShield()
        {
            Owner.Status.HasBodyShield.AddModifier(true);
            shieldVfxHandler = await VfxManager.Instance.VisualizeAVfx(SpellData.CastingVfxIDs[0], Owner.Position, Quaternion.identity, Owner, null, null, -1);
            Debug.Log("Activate shield");
        }

        private void DisableShield()
        {
            Owner.Status.HasBodyShield.RemoveModifier(true);
            shieldVfxHandler.StopVisualize();
            Debug.Log("Disable shield");
        }
    }
}
