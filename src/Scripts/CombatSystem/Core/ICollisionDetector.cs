/*
 * Declares Unity's trigger and collision message methods alongside the IColliderCallback the
 * detector exposes.
 */
using CombatSystem.Entities;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface ICollisionDetector
    {
        IColliderCallback ColliderCallback { get; }
        void OnTriggerEnter(Collider other);
        void OnTriggerStay(Collider other);
        void OnTriggerExit(Collider other);
        void OnCollisionEnter(Collision other);
        void OnCollisionStay(Collision other);
    }
}
