/*
 * Spawns campaign enemies wave by wave for the current map. GenerateFirstTime or
 * GenerateLevelMonster stores the built map data, may wait TimeSpawn before wave 0, and then
 * creates the wave's monsters through the campaign game controller. After that it starts a
 * TimeDelay timer. When the timer ends, SpawnEnemyByDelayTime raises the session's wave and calls
 * GenerateLevelMonster again, so waves chain until the last one. After Init, the first wave's
 * timer is held back until a Start or UnPause state event arrives.
 */
namespace CombatSystem.GamePlay
{
    using System.Threading;
    using System.Threading.Tasks;
    using UnityEngine;
    using Cysharp.Threading.Tasks;
    using System;
    using LevelEditor.Core;
    using System.Collections.Generic;
    using CombatSystem.Core;

    public class CampainSpawnSystem : MonoBehaviour, ISpawnSystem
    {
        /// <summary>
        /// Cancels the pending between-waves wait. SpawnEnemyByDelayTime replaces it each time it
        /// starts a new wait.
        /// </summary>
        protected CancellationTokenSource delaySpawnEnemyCancel;
        /// <summary>
        /// Cancels the TimeSpawn wait that comes before wave 0.
        /// </summary>
        protected CancellationTokenSource timeSpawnEnemyCancel;
        protected ILevelSceneData levelMapData;
        protected IMapBuiltData mapBuiltData;
        /// <summary>
        /// Set by Init and cleared by the first Start or UnPause event. While it is set,
        /// GenerateLevelMonster does not start the between-waves timer and leaves that to
        /// OnGameStateChanged.
        /// </summary>
        protected bool isFirstSpawn;
        protected CampaignGameController gameController
        {
            get
            {
                return GameController.Instance as CampaignGameController;
            }
        }
        protected IDungeonPlayerSession playerScenesion
        {
            get
            {
                return gameController.DungeonPlayerSession;
            }
        }
        private float cTime = 0f;

        void Awake()
        {
            APIEventManager.Dispatcher.RegisterListener(EventID.GameStateChanged, OnGameStateChanged);
        }

        void OnDestroy()
        {   
            Debug.Log("remove campaign spawn system");
            APIEventManager.Dispatcher.RemoveListener(EventID.GameStateChanged, OnGameStateChanged);
        }

        protected virtual void OnGameStateChanged(object obj)
        {
            // The event payload must be a boxed GameStates, or this cast throws.
            var state = (GameStates)obj;
            if (state == GameStates.Start || state == GameStates.UnPause)
            {
                if (isFirstSpawn)
                {
                    isFirstSpawn = false;
                    // Levels that spawn by trigger, and levels with no TimeDelay, get no timer
                    // here.
                    if (levelMapData != null && levelMapData.TimeDelay > 0 && !levelMapData.IsSpawnByTrigger)
                    {
                        SpawnEnemyByDelayTime(mapBuiltData);
                    }
                }
            }
        }

        public async Task GenerateFirstTime(IMapBuiltData mapBuiltData)
        {
            this.mapBuiltData = mapBuiltData;
            levelMapData = mapBuiltData.LevelSceneData;
            // Trigger-spawned levels store the map data but create no monsters here.
            if (mapBuiltData.LevelSceneData.IsSpawnByTrigger == false)
                await GenerateLevelMonster(mapBuiltData);
        }

        public virtual async Task GenerateLevelMonster(IMapBuiltData mapBuiltData)
        {
            // When the controller turns off automatic monster creation, this returns before the
            // map data is even stored.
            if (!gameController.AutoCreateMonster()) return;

            try
            {
                this.mapBuiltData = mapBuiltData;
                levelMapData = mapBuiltData.LevelSceneData;

                if (IsDelaySpawnFirstWave(levelMapData))
                {
                    timeSpawnEnemyCancel = new CancellationTokenSource();
                    // TimeSpawn is in milliseconds and follows the game time scale. A cancel from
                    // Init or OnDisable throws OperationCanceledException, which the catch below
                    // logs, and no monsters are created.
                    await UniTask.Delay(levelMapData.TimeSpawn,
                            ignoreTimeScale: false,
                            cancellationToken: timeSpawnEnemyCancel.Token,
                            delayTiming: Cysharp.Threading.Tasks.PlayerLoopTiming.Update);
                }

                // Stops any pending between-waves wait, so a wave started here is not spawned a
                // second time when the old timer ends.
                if (delaySpawnEnemyCancel != null)
                    delaySpawnEnemyCancel.Cancel();

                var spawnAreas = mapBuiltData.LevelSceneData.GetSpawnAreaByWave(playerScenesion.CurrentWave);
                await gameController.CreateMonsters(spawnAreas, mapBuiltData.LevelMapConfig.SpawningGroupID, mapBuiltData.DungeonFloorConfig);

                // On the first spawn after Init the timer is left to OnGameStateChanged; later
                // waves start it here.
                if (!isFirstSpawn)
                {
                    if (levelMapData.TimeDelay > 0)
                    {
                        SpawnEnemyByDelayTime(mapBuiltData);
                    }
                }

                var tut = TutorialSystem.Instance;
                tut.ActiveTut(E_Tutorial.Tutorial2, E_TutorialTarget.Character_Enemies);
                tut.ActiveTut(E_Tutorial.Tutorial2, E_TutorialTarget.Controller);
                tut.ActiveTut(E_Tutorial.Tutorial2, E_TutorialTarget.Ability);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }


        protected virtual async Task SpawnEnemyByDelayTime(IMapBuiltData mapBuiltData)
        {
            var levelSceneData = mapBuiltData.LevelSceneData;

            if (delaySpawnEnemyCancel != null)
                delaySpawnEnemyCancel.Cancel();

            delaySpawnEnemyCancel = new CancellationTokenSource();

            await UniTask.Delay(levelSceneData.TimeDelay,
                    delayType: DelayType.DeltaTime,
                    cancellationToken: delaySpawnEnemyCancel.Token,
                    delayTiming: Cysharp.Threading.Tasks.PlayerLoopTiming.Update);

            var maxWave = levelSceneData.MaxWave;
            var curWave = playerScenesion.CurrentWave;
            // The wave only advances while a later wave exists. With MaxWave 3, waves 0 and 1 move
            // on to the next wave, and wave 2 ends the chain.
            if (curWave < maxWave - 1)
            {
                if (levelSceneData.ClearAllEnemy)
                {
                    // Removes every attackable unit except the local player, then waits 1.5
                    // seconds of scaled time on the same cancellable token.
                    var mc = gameController.GameControllerStates.LocalPlayer;
                    GameSpawnManager.Instance.RemoveAllAttackableUnit(new List<IAttackableUnit> { mc });
                    await UniTask.Delay(1500,
                     delayType: DelayType.DeltaTime,
                     cancellationToken: delaySpawnEnemyCancel.Token,
                     delayTiming: Cysharp.Threading.Tasks.PlayerLoopTiming.Update);
                }


                // The wave must be raised before GenerateLevelMonster runs, because it reads
                // CurrentWave to pick the spawn areas.
                playerScenesion.SetCurrentWave(curWave + 1);
                GenerateLevelMonster(mapBuiltData);
            }
        }

        private bool IsDelaySpawnFirstWave(ILevelSceneData levelSceneData)
        {
            // Reads the wave from the controller's session, the same object that playerScenesion
            // returns.
            return gameController.DungeonPlayerSession.CurrentWave == 0 &&
                        levelSceneData.IsSpawnByTrigger == false &&
                        levelSceneData.TimeSpawn > 0;
        }

        public void Init()
        {
            // Cancels both waits. isFirstSpawn only becomes true here, which holds back the first
            // wave's timer until the game starts.
            if (delaySpawnEnemyCancel != null)
            {
                delaySpawnEnemyCancel.Cancel();
            }

            if (timeSpawnEnemyCancel != null)
            {
                timeSpawnEnemyCancel.Cancel();
            }
            isFirstSpawn = true;
        }

        protected void OnDisable()
        {
            // Disabling the component cancels both waits, so no queued wave spawns while it is
            // inactive.
            if (delaySpawnEnemyCancel != null)
            {
                delaySpawnEnemyCancel.Cancel();
            }

            if (timeSpawnEnemyCancel != null)
            {
                timeSpawnEnemyCancel.Cancel();
            }
        }
    }
}
