/*
 * Obstacle that plays a begin animation when OnGameBegin is called. On the GameLevelCleared event
 * it plays an end animation and spawns the gameEndVfx effect at its own pose. It keeps that
 * effect's handler so Release can stop it. The event listener is registered in Awake and removed
 * in OnDestroy.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;
using Cysharp.Threading.Tasks;

namespace CombatSystem.GamePlay
{
    public class GameBarrier : Obstacle, IGameBarrier
    {
        [SerializeField] private string gameBeginAnimationName;
        [SerializeField] private string gameEndAnimationName;
        [SerializeField] private int gameBeginVfx;
        [SerializeField] private int gameEndVfx;
        private IVfxHandler endGameVfxHandler;

        public override void Awake()
        {
            base.Awake();
            APIEventManager.Dispatcher.RegisterListener(EventID.GameLevelCleared, OnGameFinishEvent);
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            APIEventManager.Dispatcher.RemoveListener(EventID.GameLevelCleared, OnGameFinishEvent);
        }
        public void OnGameBegin()
        {
            AnimationController?.PlayTriggerAnimation(gameBeginAnimationName);
        }
        private void OnGameFinishEvent(object e){
            OnGameFinish();
        }
        public async void OnGameFinish()
        {
            AnimationController?.PlayTriggerAnimation(gameEndAnimationName);
            // The handler is stored only after this await finishes. If Release runs before that,
            // there is no handler yet and the effect is not stopped by this object.
            var handler = await VfxManager.Instance.VisualizeAVfx(gameEndVfx, transform.position, transform.rotation, this);
            endGameVfxHandler = handler;
        }
        public override void Release(bool shouldDestroy)
        {
            endGameVfxHandler?.StopVisualize();
            base.Release(shouldDestroy);
        }
    }
}
