/*
 * Sets the radius of this object's SphereCollider, looked up on each call; enabling colliders
 * stays the base no-op.
 */
using CombatSystem.Core;

using LibCommon;

using Scripts.Configs;

using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ProjectileColliderController : BaseColliderController
    {
        public override void SetColliderRadius(float value)
        {
            GetComponent<SphereCollider>().radius = value;
        }
    }
}
