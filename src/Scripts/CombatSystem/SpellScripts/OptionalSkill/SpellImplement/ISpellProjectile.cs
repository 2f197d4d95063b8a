/*
 * A live projectile fired by a spell. It loads IProjectileData and a projectile script chosen by
 * name and fly type, and tracks lifetime, speed, turn rate, start point and direction, a target
 * unit or position, and the objects it has collided with. Counters for unit hits, wall passes,
 * ricochets and bounces sit beside flags for repeat hits, bouncing and wall piercing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface ISpellProjectile : IGameObject, IGraphicObject, IUpdate, IFixedUpdate
    {
        IProjectileData Data { get; }
        float CurrentLifeTime { get; }
        float LifeTime { get; set; }
        float Speed { get; set; }
        float TurnRate { get; set; }
        Vector3 StartPosition { get; set; }
        Vector3 StartDirection { get; set; }
        List<IGameObject> CollidedObjects { get; }
        bool AllowHitSameTarget { get; set; }
        bool AllowBounce { get; set; }
        bool AllowPierceWall { get; set; }
        
        IAttackableUnit Target { get; set; }
        Vector3 TargetPosition { get; set; }
        ISpell OriginSpell { get; set; }

        IProjectileScript ProjectileScript { get; }
        int UnitHitCount { get; set; }
        int WallThroughTime { get; set; }
        int RicochetTime { get; set; }
        int BounceTime { get; set; }
        /// <summary>
        /// flyType is a SpellProjectileFlyType flag set, e.g. FollowTarget | ThroughObstacle = 8 +
        /// 128 = 136.
        /// </summary>
        void LoadProjectileScript(string scriptName, SpellProjectileFlyType flyType);
        ICastInfo CastInfo { get; set; }
        bool IsAlive();
        void SetDie();
        void CreateProjectileCollider(IProjectileColliderData data, bool useTrigger = true);
        void LoadData(IProjectileData data);
    }
}
