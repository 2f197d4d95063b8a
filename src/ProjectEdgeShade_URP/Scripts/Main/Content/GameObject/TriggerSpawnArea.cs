/*
 * One-shot trigger: the first champion to enter posts OnTriggerSpawnArea and disables the
 * collider, so later entries do not post again.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    [RequireComponent(typeof(Collider))]
    public class TriggerSpawnArea : CollisionDetectorCallback
    {
        private Collider collider;
        private void Awake() {
            // RequireComponent guarantees a Collider, so this lookup finds one.
            collider = GetComponent<Collider>();
        }
        public override void TriggerEnterWith(ICollisionDetector detector)
        {
            var go = detector.ColliderCallback?.GetGameObject();
            if(go != null && go is IChampion){
                APIEventManager.Dispatcher.PostEvent(EventID.OnTriggerSpawnArea, null);
                collider.enabled = false;
                Debug.Log("trigger spawn enter");
            }
        }
    }
}
