/*
 * Gameplay helpers used by combat code. The `Trigger…` methods post damage, heal, buff and
 * buff-process events through `APIEventManager.Dispatcher`, with the buff-process payload wrapped
 * in `ProcessBuffEventExtendData`. `GetDashFinalPosition` clamps a dash target against obstacles
 * using physics raycasts, stepping the target back until it reaches a spot the dash may end on.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Helper
{
    public static class GameplayHelper
    {
        public const float POSITION_HEIGHT_RAYCAST_CHECK = 30f;
        public const float RAYCAST_MAX_DISTANCE = 40f;
        
        public static void TriggerTakeDamageAction(IDamageEventParameters damageEventParameters)
        {
            APIEventManager.Dispatcher.PostEvent(EventID.DamageEvent, damageEventParameters);
        }

        public static void TriggerTakeHealAction(IHealEventParameters healEventParameters)
        {
            APIEventManager.Dispatcher.PostEvent(EventID.HealEvent, healEventParameters);
        }

        public static void TriggerTakeBuffAction(ITakeBuffParameters takeBuffParameters)
        {
            APIEventManager.Dispatcher.PostEvent(EventID.BuffEvent, takeBuffParameters);
        }

        public static void TriggerBuffEventProcess(IProcessBuffEventInfo parameters, IBuffEffectEventTriggerInfo triggerData = null)
        {
            APIEventManager.Dispatcher.PostEvent(EventID.ProcessBuffEvent, new ProcessBuffEventExtendData(parameters, triggerData));
        }

        public static Vector3 GetDashFinalPosition(Vector3 startDashPosition, Vector3 endPosition, float characterRadius, int obstacleMask)
        {
            var canDashThrough = false;
            
            var dashDir = endPosition - startDashPosition;
            var distanceToCheck = Vector3.Magnitude(endPosition - startDashPosition);
            while (distanceToCheck > 0)
            {
                // Casts straight down from height 30 at the target's x and z to find what lies
                // under the target. An `Obstacle` there allows the dash only if it is walkable and
                // does not block dashing through.
                if (Physics.Raycast(new Vector3(endPosition.x, POSITION_HEIGHT_RAYCAST_CHECK, endPosition.z), Vector3.down, out var hit,
                    RAYCAST_MAX_DISTANCE, obstacleMask))
                {
                    if (hit.collider.TryGetComponent(out Obstacle obstacle))
                    {
                        canDashThrough = obstacle.Walkable && !obstacle.PreventDashThrough;
                    }
                }
                if (canDashThrough)
                {
                    return endPosition;
                }

                var ray = new Ray(startDashPosition, dashDir.normalized);
                // Casts from the start toward the target against only the obstacle found below. If
                // that hits, the target is pulled back to one character radius before the hit. For
                // example, start (0,0,0), target (10,0,0), radius 0.5 and a face at x=6 move the
                // target to 5.5, and the remaining check distance drops from 10 to 5.5.
                if (hit.collider && hit.collider.Raycast(ray, out var raycastHit,
                    Vector3.Magnitude(startDashPosition - endPosition)))
                {
                    var checkPos = endPosition;
                    endPosition = raycastHit.point - dashDir.normalized * characterRadius;
                    distanceToCheck -= Vector3.Magnitude(checkPos - endPosition);
                    Debug.Log($"check dash: {distanceToCheck}");
                }
                else
                {
                    // If nothing was found below, or the obstacle is not crossed on the way, the
                    // current target is accepted.
                    return endPosition;
                }
            }

            // Once the stepped-back distance uses up the whole dash length, the dash ends where it
            // started.
            return startDashPosition;
        }
    }
}
