/*
 * Runs a standard game session. Entering the wait-for-start state arms a countdown, each update in
 * that state counts it down and switches to the start state at zero, and the local player's death
 * ends the level as not cleared. The listener registered in the constructor is removed only by
 * Dispose.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using CombatSystem.Inventory;
using CombatSystem.Repository;
using CombatSystem.Manager;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class NormalGameScript : BaseGameScript
    {
        protected int availablePowerUpPoint;

        protected float waitForStartDuration;
        protected float startDelayTime;

        public NormalGameScript(IGamePlayController gameController, IDungeonPlayerSession dungeonPlayerSession,
            IGameControllerStates gameControllerStates, IDungeonSession dungeonSession)
            : base(gameController, dungeonPlayerSession, gameControllerStates, dungeonSession)
        {
            availablePowerUpPoint = 0;

            // Read once here, so later changes to the controller's wait duration do not affect
            // this session.
            waitForStartDuration = gameController.WaitForStartPhaseDuration;

            APIEventManager.Dispatcher.RegisterListener(EventID.GameStateChanged, OnGameStateChange);
        }

        public override void Dispose()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.GameStateChanged, OnGameStateChange);
        }

        protected virtual void OnGameStateChange(object e)
        {
            if ((GameStates)e == GameStates.WaitForStart)
            {
                startDelayTime = waitForStartDuration;
            }
        }

        public override void OnUpdate(float deltaTime)
        {
            if (GameControllerStates.CurrentStates == GameStates.WaitForStart)
            {
                // Clamping at zero makes the equality check exact: a 1.0 s countdown with 0.4 s
                // steps goes 0.6, 0.2, then 0, so ChangeState is called on the third update.
                startDelayTime = Mathf.Max(0, startDelayTime - deltaTime);
                if (startDelayTime == 0)
                {
                    GameController.ChangeState(GameStates.Start);
                }
            }
        }

        public override void OnCharacterDie(ICharacterDieParameter parameter)
        {
            if (parameter.Victim == GameControllerStates.LocalPlayer)
            {
                OnLocalCharacterDie(parameter.Victim);
            }
            else
            {
                // A null victim that is not the local player is ignored; other victims go to the
                // empty monster hook.
                if (parameter.Victim != null)
                {
                    OnMonsterDie(parameter.Victim);
                }
            }
        }
        
        protected void OnLocalCharacterDie(IAttackableUnit victim)
        {
            GameController.LevelCleared(false);
        }

        protected void OnMonsterDie(IAttackableUnit victim)
        {
        }
    }
}
