/*
 * Default callback whose handlers do nothing and whose GetGameObject returns null; subclasses
 * override what they need.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class CollisionDetectorCallback : MonoBehaviour, IColliderCallback
    {
        /// <summary>
        /// Returning null makes callers that test the object for null or for an interface treat
        /// this callback as having no object.
        /// </summary>
        public virtual IGameObject GetGameObject()
        {
            return null;
        }

        public virtual void CollisionEnterWith(ICollisionDetector detector, Collision other)
        {
            
        }

        public virtual void CollisionStayWith(ICollisionDetector detector, Collision other)
        {
            
        }

        public virtual void CollisionExitWith(ICollisionDetector detector, Collision other)
        {
            
        }

        public virtual void TriggerEnterWith(ICollisionDetector detector)
        {
           
        }

        public virtual void TriggerExitWith(ICollisionDetector detector)
        {
           
        }

        public virtual void TriggerStayWith(ICollisionDetector detector)
        {
            
        }

    }
}
