/*
 * Eases a VFX toward a target by covering a fraction speed*deltaTime of the remaining gap on each
 * call.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class VfxMovementController : GameObjectMovementController
    {
        public override void MoveToPosition(Vector3 position, float speed)
        {
            transform.position = Vector3.Lerp(transform.position, position, speed * Time.deltaTime);
        }
    }
}
