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

        private void OnEnable() {
            if (agent) agent.enabled = false;
        }
        public override void MoveDirection(Vector3 direction)
        {
            if (agent && agent.enabled) return;
            characterController.Move(direction);
        }

        public override void MoveDirection(Vector3 direction, float speed)
        {
            if (agent && agent.enabled) return;
            characterController.Move(direction * speed);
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
        public override void DoForceRotate(IForceRotationParameters parameters)
        {
            currentForceRotationTime = 0f;
            RotationParameters = parameters;
            RotateToAngle(parameters.Angles);
        }
        public override void DoDashingJob(IDashParameter parameter)
        {
            if (agent && agent.enabled) return;
            base.DoDashingJob(parameter);
            
        }

        public override void MoveToPosition(Vector3 position)
        {
            MoveToPosition(position);
        }

        public override void MoveToPosition(Vector3 position, float speed)
        {
            if (!agent) return;
            agent.enabled = true;
            agent.speed = speed * 1f;
            agent.isStopped = false;
            agent.SetDestination(position);
        }
    }
}
