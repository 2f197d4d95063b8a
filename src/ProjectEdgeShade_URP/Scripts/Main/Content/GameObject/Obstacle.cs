/*
 * Sets up an obstacle's physics and navigation from serialized flags at Start. Each optional box
 * collider gets the shared size and center, and is made solid or a trigger by walkable,
 * preventBulletGoThrough and preventDashThough. When the obstacle is not walkable, a
 * NavMeshObstacle carves the nav mesh. A positive buffId gives that buff to champions entering the
 * trigger and ends it when they leave.
 */
using CombatSystem.Component;
using CombatSystem.Core;
using UnityEngine;
using UnityEngine.AI;

namespace CombatSystem.GamePlay
{
    public class Obstacle : InGameObject, IObstacle
    {
        [SerializeField] private bool walkable;
        [SerializeField] private bool preventBulletGoThrough;
        [SerializeField] private bool preventDashThough;
        [SerializeField] private Vector3 boxColliderSize;
        [SerializeField] private Vector3 boxColliderCenter;
        [SerializeField] private BoxCollider dashCollider;
        [SerializeField] private BoxCollider bulletCollider;
        [SerializeField] private BoxCollider bulletRayCastBlock;
        [SerializeField] private BoxCollider obstacleCollider;
        [SerializeField] private NavMeshObstacle navMeshObstacle;
        [SerializeField] private Unity.AI.Navigation.NavMeshModifier navMeshModifier;
        /// <summary>
        /// Zero or negative turns off the enter/exit buff behaviour.
        /// </summary>
        [SerializeField] private int buffId;
        public bool Walkable { get => walkable; }
        public bool PreventBulletGoThrough { get => preventBulletGoThrough; }
        public bool PreventDashThrough { get => preventDashThough; }
        public Vector3 BoxColliderSize { get => boxColliderSize; }
        public Vector3 BoxColliderCenter { get => boxColliderCenter; }

        private void SetBoxColliderSize(Vector3 size, Vector3 center, BoxCollider boxCollider)
        {
            boxCollider.size = size;
            boxCollider.center = center;
        }

        /// <summary>
        /// Each of the four colliders is optional and skipped when unassigned. Every assigned one
        /// gets the same boxColliderSize and boxColliderCenter.
        /// </summary>
        private void UpdateCollidersSize()
        {
            if (obstacleCollider)
            {
                // A walkable obstacle turns its main collider into a trigger, so units pass
                // through while trigger callbacks still fire.
                obstacleCollider.isTrigger = walkable;
                SetBoxColliderSize(boxColliderSize, boxColliderCenter, obstacleCollider);
            }
            if (bulletCollider)
            {
                // The bullet collider is solid only when bullets must be blocked.
                bulletCollider.isTrigger = !preventBulletGoThrough;
                SetBoxColliderSize(boxColliderSize, boxColliderCenter, bulletCollider);
            }
            if (bulletRayCastBlock)
            {
                // The raycast blocker is active only while bullets are blocked, so raycasts ignore
                // it otherwise.
                bulletRayCastBlock.gameObject.SetActive(preventBulletGoThrough);
                SetBoxColliderSize(boxColliderSize, boxColliderCenter, bulletRayCastBlock);
            }
            if (dashCollider)
            {
                dashCollider.isTrigger = !preventDashThough;
                SetBoxColliderSize(boxColliderSize, boxColliderCenter, dashCollider);
            }
        }

        private void UpdateNavMeshSetup()
        {
            // The modifier is changed only for walkable obstacles. ignoreFromBuild set to true
            // leaves this object out of nav mesh baking. For non-walkable obstacles the modifier
            // keeps its serialized state.
            if (navMeshModifier && walkable)
            {
                navMeshModifier.enabled = walkable;
                navMeshModifier.ignoreFromBuild = walkable;
            }
            if (navMeshObstacle)
            {
                // The carving obstacle runs only when the obstacle is not walkable. Inside this
                // branch carving is always true. carveOnlyStationary makes it cut the mesh only
                // while it is not moving.
                navMeshObstacle.enabled = !walkable;
                if (!walkable)
                {
                    navMeshObstacle.center = boxColliderCenter;
                    navMeshObstacle.size = boxColliderSize;
                    navMeshObstacle.carving = !walkable;
                    navMeshObstacle.carveOnlyStationary = true;
                }
            }
        }

        public override void Start()
        {
            base.Start();
            // Nav mesh setup runs before collider sizing. Both read only serialized fields, so
            // neither step depends on the other's result.
            UpdateNavMeshSetup();
            UpdateCollidersSize();
        }

        public override void TriggerEnterWith(ICollisionDetector detector)
        {
            base.TriggerEnterWith(detector);
            if (buffId <= 0) return;
            if (detector.ColliderCallback == null) return;
            var go = detector.ColliderCallback.GetGameObject();
            if (go is IAttackableUnit)
            {
                var unit = go as IAttackableUnit;
                // Only champions get the buff. Other attackable units pass through with no effect.
                if (unit.CharData.CharacterType == CharacterType.Champion)
                {
                    unit.CharacterBuff.AddBuff(buffId, unit, unit);
                }
            }
        }
        public override void TriggerExitWith(ICollisionDetector detector)
        {
            base.TriggerExitWith(detector);
            if (buffId <= 0) return;
            if (detector.ColliderCallback == null) return;
            var go = detector.ColliderCallback.GetGameObject();
            if (go is IAttackableUnit)
            {
                var unit = go as IAttackableUnit;
                if (unit.CharData.CharacterType == CharacterType.Champion)
                {
                    // Ends the same buffId that TriggerEnterWith added, so the buff lasts only
                    // while the champion is inside.
                    unit.CharacterBuff.EndBuff(buffId);
                }
            }
        }
    }
}
