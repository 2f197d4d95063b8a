/*
 * Moves a bot with one of two exclusive drivers: NavMeshAgent pathing normally, and a
 * CharacterController during a dash. SwitchToCharacterController turns one driver on, turns the
 * other off and sets useCharacterController. Every move method checks that flag, so position calls
 * are ignored while dashing and direction calls are ignored otherwise. When the dash ends, the
 * agent is warped to the unit's position. On HeroRevived the agent is off for one second, then
 * turned on and restarted.
 */
using UnityEngine;
using UnityEngine.AI;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using CombatSystem.GamePlay.Statistic;

namespace CombatSystem.GamePlay
{
    public class BotMovementController : GameObjectMovementController
    {
        [SerializeField] CharacterController characterController;
        [SerializeField] NavMeshAgent navAgent;
        private bool useCharacterController = false;
        /// <summary>
        /// Reported from the agent even while the CharacterController is driving.
        /// </summary>
        public override float CharacterRadius { get => navAgent.radius; }
        public override void MoveToPosition(Vector3 position)
        {
            if (useCharacterController) return;
            if (!navAgent.isActiveAndEnabled) return;
            navAgent.SetDestination(position);
        }

        public override void MoveToPosition(Vector3 position, float speed)
        {
            if (useCharacterController) return;
            // Speed is set before the enabled check, so it is kept even when the agent is inactive
            // and cannot take a destination.
            navAgent.speed = speed;
            if (!navAgent.isActiveAndEnabled) return;
            navAgent.SetDestination(position);
        }

        public override void MoveDirection(Vector3 direction)
        {
            if (!useCharacterController) return;
            characterController.Move(direction);
        }

        public override void MoveDirection(Vector3 direction, float speed)
        {
            if (!useCharacterController) return;
            // CharacterController.Move takes a displacement, so direction times speed is applied
            // as given, with no deltaTime scaling here.
            characterController.Move(direction * speed);
        }

        public override void StopMovement()
        {
            if (useCharacterController) return;
            if (!navAgent.isActiveAndEnabled) return;
            // Velocity is cleared as well as setting isStopped, so the agent halts at once instead
            // of sliding to a stop.
            navAgent.velocity = Vector3.zero;
            navAgent.isStopped = true;
        }

        public override void StartMovement()
        {
            if (useCharacterController) return;
            if (navAgent == null) return;
            if (!navAgent.isActiveAndEnabled) return;
            navAgent.isStopped = false;
            navAgent.velocity = Vector3.zero;
        }

        protected override void WhenStopDashing()
        {
            base.WhenStopDashing();
            // The agent must be on again before Warp. Warp moves it to where the
            // CharacterController left the unit, so pathing resumes from the right spot.
            SwitchToCharacterController(false);
            if (!navAgent.isActiveAndEnabled) return;
            navAgent.Warp(Unit.Position);
        }

        public override void DoDashingJob(IDashParameter parameter)
        {
            // Switches before the base dash starts, so MoveDirection calls made during the dash
            // reach the CharacterController.
            SwitchToCharacterController(true);
            base.DoDashingJob(parameter);
        }

        private void SwitchToCharacterController(bool useCC)
        {
            useCharacterController = useCC;
            navAgent.enabled = !useCC;
            characterController.enabled = useCC;
        }

        public override void Clear()
        {
            base.Clear();
            // Clearing always returns the bot to nav-agent mode.
            SwitchToCharacterController(false);
        }

        void Awake()
        {
            APIEventManager.Dispatcher.RegisterListener(EventID.HeroRevived, OnRevive);
        }

        void OnDestroy()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.HeroRevived, OnRevive);
        }

        private async void OnRevive(object data)
        {
            navAgent.enabled = false;
            // 1000 ms on scaled time (ignoreTimeScale false), counted on the Update loop.
            await UniTask.Delay(1000, false, PlayerLoopTiming.Update);
            navAgent.enabled = true;
            StartMovement();
        }
    }
}
