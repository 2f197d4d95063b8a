/*
 * Boss unit whose death also schedules a delayed unit removal through the spawn manager.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using Helper;
using System;
using Cysharp.Threading.Tasks;
using Scripts.BehaviorTree;

using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class PineTreeBoss : AttackableUnit {

        /// <summary>
        /// Dead or undying bosses ignore the call; otherwise the base death runs before the removal
        /// is scheduled.
        /// </summary>
        public override void Die(ICharacterDieParameter dieParameter)
        {
            if (IsDead || IsUndying) return;
            base.Die(dieParameter);
            RemoveAllEnemies();
        }
        
        /// <summary>
        /// Waits 750 ms of scaled time on the FixedUpdate loop. It then passes a list holding only
        /// the local player, false and BossMonster to RemoveAllAttackableUnit.
        /// </summary>
        private async void RemoveAllEnemies()
        {
            await UniTask.Delay(750, false, PlayerLoopTiming.FixedUpdate);

            IAttackableUnit localPlayer = GameController.Instance.GameControllerStates.LocalPlayer;
            GameSpawnManager.Instance.RemoveAllAttackableUnit(new System.Collections.Generic.List<IAttackableUnit>()
            {
                localPlayer
            }, false, CharacterType.BossMonster);
        }
    }
}
