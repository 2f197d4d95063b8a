/*
 * Receives trigger and collision events from an ICollisionDetector; each call names the detector,
 * collision calls also carry the Unity Collision, and the callback exposes its game object.
 */
using CombatSystem.Entities;

using UnityEngine;

namespace CombatSystem.Core
{
	public interface IColliderCallback
	{
		void TriggerEnterWith(ICollisionDetector detector);
		void TriggerStayWith(ICollisionDetector detector);
		void TriggerExitWith(ICollisionDetector detector);
		void CollisionEnterWith(ICollisionDetector detector, Collision other);
		void CollisionStayWith(ICollisionDetector detector, Collision other);
		void CollisionExitWith(ICollisionDetector detector, Collision other);
		IGameObject GetGameObject();
	}
}
