/*
 * Spawns adventure enemies wave by wave for a built map. GenerateFirstTime stores the map data and
 * spawns the first wave unless spawning is trigger-driven. GenerateLevelMonster may wait TimeSpawn
 * before wave 0, asks the game controller to create the wave's monsters, and can start
 * SpawnEnemyByDelayTime, which waits TimeDelay, advances the wave and calls GenerateLevelMonster
 * again. Two cancellation sources stop these pending waits, and the isFirstSpawn flag set by Init
 * keeps the timed chain from starting until the game state changes to Start.
 */
namespace CombatSystem.GamePlay
{
    using CombatSystem.Content;
    using Cysharp.Threading.Tasks;
    using LevelEditor.Content.Scriptable;
    using LevelEditor.Core;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using UnityEngine;

    public class AdventureSpawnSystem : MonoBehaviour, ISpawnSystem
    {
        [SerializeField]
        private AdventureGameController gameController;

        [SerializeField]
        private ADungeonPlayerSession dungeonPlayerSession;

        private CancellationTokenSource delaySpawnEnemyCancel;

        private CancellationTokenSource timeSpawnEnemyCancel;

        private ILevelSceneData levelMapData;

        private IMapBuiltData mapBuiltData;

        /// <summary>
        /// True from Init until the Start state. While it is true, GenerateLevelMonster does not
        /// start the timed chain, which leaves that to OnGameStateChanged.
        /// </summary>
        private bool isFirstSpawn = false;

        private void Awake()
        {
            APIEventManager.Dispatcher.RegisterListener(EventID.GameStateChanged, this.OnGameStateChanged);
        }

        private void OnDestroy()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.GameStateChanged, this.OnGameStateChanged);
        }

        private void OnGameStateChanged(object obj)
        {
            if ((GameStates)obj == GameStates.Start)
            {
                this.isFirstSpawn = false;
                // levelMapData must already be set by GenerateFirstTime or GenerateLevelMonster
                // before Start arrives.
                if (this.levelMapData.TimeDelay > 0 && !this.levelMapData.IsSpawnByTrigger)
                {
                    _ = this.SpawnEnemyByDelayTime(this.mapBuiltData);
                }
            }
        }

        /// <summary>
        /// Create the enemies for the first time that spawn
        /// </summary>
        public async Task GenerateFirstTime(IMapBuiltData mapBuiltData)
        {
            this.mapBuiltData = mapBuiltData;
            this.levelMapData = mapBuiltData.LevelSceneData;
            if (!mapBuiltData.LevelSceneData.IsSpawnByTrigger)
            {
                await this.GenerateLevelMonster(mapBuiltData);
            }
        }

        /// <summary>
        /// Create level monsters
        /// </summary>
        public async Task GenerateLevelMonster(IMapBuiltData mapBuiltData)
        {
            // Nothing is stored or spawned when the controller disables automatic creation.
            if (!this.gameController.AutoCreateMonster())
            {
                return;
            }

            try
            {
                this.mapBuiltData = mapBuiltData;
                var levelSceneData = mapBuiltData.LevelSceneData;
                this.levelMapData = mapBuiltData.LevelSceneData;
                // Only wave 0 of a non-trigger level with a positive TimeSpawn waits. A cancelled
                // wait throws, is logged below, and spawns nothing.
                if (this.IsDelaySpawnFirstWave(levelSceneData))
                {
                    this.timeSpawnEnemyCancel = new CancellationTokenSource();
                    await UniTask.Delay(levelMapData.TimeSpawn, cancellationToken: this.timeSpawnEnemyCancel.Token);
                }

                // Cancels any timed wave still waiting, so it does not spawn on top of this one.
                if (this.delaySpawnEnemyCancel != null)
                {
                    this.delaySpawnEnemyCancel.Cancel();
                }

                var spawnAreaDatasList = mapBuiltData.LevelSceneData.GetSpawnAreaByWave(dungeonPlayerSession.CurrentWave);
                await this.gameController.CreateMonsters(spawnAreaDatasList, mapBuiltData.LevelMapConfig.SpawningGroupID, mapBuiltData.DungeonFloorConfig);
                if (!this.isFirstSpawn && this.levelMapData.TimeDelay > 0)
                {
                    _ = this.SpawnEnemyByDelayTime(this.mapBuiltData);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }

        /// <summary>
        /// Spawn enemy / time gap
        /// </summary>
        private async Task SpawnEnemyByDelayTime(IMapBuiltData mapBuiltData)
        {
            var levelSceneData = mapBuiltData.LevelSceneData;
            this.delaySpawnEnemyCancel = new CancellationTokenSource();
            // A cancelled wait ends this task with a cancellation; callers discard the task, and
            // no wave is spawned.
            await UniTask.Delay(levelSceneData.TimeDelay, cancellationToken: this.delaySpawnEnemyCancel.Token);
            int maxWave = levelSceneData.MaxWave;
            int curWave = dungeonPlayerSession.CurrentWave;
            // With MaxWave 3, wave 0 moves to 1 and wave 1 moves to 2. Wave 2 ends the chain
            // because 2 is not less than 2.
            if (curWave < maxWave - 1)
            {
                if (levelSceneData.ClearAllEnemy)
                {
                    // ClearAllEnemy removes every attackable unit except the local player, then
                    // waits 1.5 seconds before the next wave.
                    var player = gameController.GameControllerStates.LocalPlayer;
                    GameSpawnManager.Instance.RemoveAllAttackableUnit(new System.Collections.Generic.List<CombatSystem.Core.IAttackableUnit>() { player }, false);
                    await UniTask.Delay(1500, cancellationToken: this.delaySpawnEnemyCancel.Token);
                }
                
                dungeonPlayerSession.SetCurrentWave(curWave + 1);
                // The next wave's spawn can start another timed wait, which continues the chain.
                _ = this.GenerateLevelMonster(mapBuiltData);
            }
        }

        private bool IsDelaySpawnFirstWave(ILevelSceneData levelSceneData)
        {
            return this.dungeonPlayerSession.CurrentWave == 0 && !levelSceneData.IsSpawnByTrigger && levelSceneData.TimeSpawn > 0;
        }

        /// <summary>
        /// Cancels both pending waits and sets isFirstSpawn. The sources are cancelled but kept,
        /// and new ones are created on the next wait.
        /// </summary>
        public void Init()
        {
            if (this.delaySpawnEnemyCancel != null)
            {
                this.delaySpawnEnemyCancel.Cancel();
            }

            if (this.timeSpawnEnemyCancel != null)
            {
                this.timeSpawnEnemyCancel.Cancel();
            }

            this.isFirstSpawn = true;
        }

        /// <summary>
        /// Stops pending waits when the component is disabled, without changing isFirstSpawn.
        /// </summary>
        private void OnDisable()
        {
            if (this.delaySpawnEnemyCancel != null)
            {
                this.delaySpawnEnemyCancel.Cancel();
            }

            if (this.timeSpawnEnemyCancel != null)
            {
                this.timeSpawnEnemyCancel.Cancel();
            }
        }
    }
}
