/*
 * Once opened, the gate waits for a champion to stay inside its trigger. Unless the tutorial check
 * holds the player back, it then posts GoToNextLevel and turns its colliders off, so trigger
 * callbacks stop until Open runs again. Open sets IsOpen and turns the colliders on.
 * TriggerStayWith does nothing while the gate is closed.
 */
using CombatSystem.Core;
using ScriptableObjectArchitecture;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ExitGate : InGameObject, IExitGate
    {
        [SerializeField] private Collider[] colliders;
        public bool IsOpen { get; private set; }
        [field: SerializeField] public Transform ExitPoint { get; private set; }

        public void Open()
        {
            IsOpen = true;
            TurnOnCollider(true);
            Debug.Log("Open gate");
        }

        public override void TriggerStayWith(ICollisionDetector detector)
        {
            if(!IsOpen) return;
            var go = detector.ColliderCallback?.GetGameObject();
            if(go != null && go is IChampion){
                var tut = TutorialSystem.Instance;
                if(tut != null){
                    // While Tutorial2 is incomplete and its step is below 8, a champion standing
                    // in the open gate is ignored. With no TutorialSystem instance the check is
                    // skipped.
                    if(!tut.IsCompleteTut(E_Tutorial.Tutorial2) && tut.CurStep() < 8){
                        return;
                    }
                }
                Debug.Log("trigger event player walk into exit gate");
                APIEventManager.Dispatcher.PostEvent(EventID.GoToNextLevel, null);
                TurnOnCollider(false);
            }
        }

        void TurnOnCollider(bool action){
            foreach(var col in colliders){
                col.enabled = action;
            }
        }
    }
}
