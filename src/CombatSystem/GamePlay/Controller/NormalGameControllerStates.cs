/*
 * Keeps the current game state and the local player. The player is held both in a shared variable
 * asset, which LocalPlayer reads, and in a serialized field. SetLocalPlayer updates or clears both
 * together.
 */
using CombatSystem.Content;
using CombatSystem.Content.LogicElement;
using Cysharp.Threading.Tasks;
using UnityEngine;
using ScriptableObjectArchitecture;
using CombatSystem.Core.GameElement;
using CombatSystem.Core;
namespace CombatSystem.GamePlay
{
    public class NormalGameControllerStates : AGameControllerStates
    {
        [SerializeField]
        private AttackableUnitVariable localPlayer;
        [SerializeField]
        private AttackableUnit localUnit;
        [field: SerializeField]
        public override GameStates CurrentStates { get; protected set; }
        public override IAttackableUnit LocalPlayer => localPlayer.Value;

        public override void SetCurrentState(GameStates newState)
        {
            CurrentStates = newState;
        }
        public override void SetLocalPlayer(IAttackableUnit unit)
        {
            if (unit == null)
            {
                localUnit = null;
                localPlayer.Value = null; return;
            }
            // The cast throws InvalidCastException if the unit is not an AttackableUnit.
            localPlayer.Value = localUnit = (AttackableUnit)unit;
        }
        public override void RemoveLocalPlayer()
        {
            // Releases without destroying and leaves both references set; call
            // SetLocalPlayer(null) to clear them.
            localPlayer.Value?.Release(false);
        }

    }
}
