/*
 * Moves a character either directly through a CharacterController or along a NavMesh path with a
 * NavMeshAgent, with the agent taking priority. While the agent still has a path to follow, direct
 * moves and dashes are ignored. The agent is switched on only by MoveToPosition, and
 * IsAgentNavigating switches it off again once it has stopped or arrived.
 */
using UnityEngine;
using CombatSystem.Core;
using UnityEngine.AI;

namespace CombatSystem.GamePlay
{
    public class CharacterMovementController : GameObjectMovementController
    {
        [SerializeField] CharacterController characterController;
        [SerializeField] NavMeshAgent agent;
        private Vector3 unitPosition;

        public override float CharacterRadius { get => agent.radius; }

        /// <summary>
        /// The agent starts disabled, so the CharacterController handles movement until a
        /// MoveToPosition call turns the agent on.
        /// </summary>
        private void OnEnable() {
            if (agent) agent.enabled = false;
        }
        public override void MoveDirection(Vector3 direction)
        {
            if (IsAgentNavigating()) return;
            characterController.Move(direction);
        }

        public override void MoveDirection(Vector3 direction, float speed)
        {
            if (IsAgentNavigating()) return;
            characterController.Move(direction * speed);
            // After a speed-scaled move, any height above zero is flattened back to y = 0;
            // positions below zero are left as they are.
            if (Unit.Position.y > 0)
            {
                unitPosition = Unit.Position;
                unitPosition.y = 0;
                Unit.Position = unitPosition;
            }
        }

        public override void StopMovement()
        {
            if (agent && agent.enabled)
                agent.isStopped = true;
        }
        /// <summary>
        /// Snaps straight to the target angles and resets the timer that OnUpdate counts up to
        /// parameters.Time.
        /// </summary>
        public override void DoForceRotate(IForceRotationParameters parameters)
        {
            currentForceRotationTime = 0f;
            RotationParameters = parameters;
            RotateToAngle(parameters.Angles);
        }
        public override void DoDashingJob(IDashParameter parameter)
        {
            if (IsAgentNavigating()) return;
            base.DoDashingJob(parameter);
            
        }

        public override void MoveToPosition(Vector3 position)
        {
            if (!agent) return;
            MoveToPosition(position, agent.speed);
        }

        /// <summary>
        /// Returns true only while the agent is enabled, not stopped, and either still computing a
        /// path or farther than stoppingDistance. In every other enabled case it disables the agent
        /// as a side effect, so the next direct move goes through the CharacterController.
        /// </summary>
        private bool IsAgentNavigating()
        {
            if (!agent || !agent.enabled) return false;
            if (!agent.isStopped && (agent.pathPending || agent.remainingDistance > agent.stoppingDistance)) return true;
            agent.enabled = false;
            return false;
        }

        public override void MoveToPosition(Vector3 position, float speed)
        {
            if (!agent) return;
            // The agent is enabled and isStopped is cleared before SetDestination, so a previous
            // StopMovement does not keep the new path from running.
            agent.enabled = true;
            agent.speed = speed * 1f;
            agent.isStopped = false;
            agent.SetDestination(position);
        }
    }
}
