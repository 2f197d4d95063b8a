/*
 * Central controller of a match, updated through IUpdate. It owns the subsystems for script,
 * lighting, objects, state, session, records, music, map, spawning and loot, creates champions and
 * NPCs asynchronously, and searches for the nearest matching unit. It also handles pause, exit,
 * retry, floor changes and level end, and opens the in-game, buff-selection and result windows.
 * Setup is split into BeforeInitial and Initialize.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CombatSystem.Content;
using UnityEngine;
using CombatSystem.GamePlay;

namespace CombatSystem.Core
{
    public interface IGamePlayController : IUpdate
    {
        bool Terminated { get; }
        bool CompleteGame { get; }
        float WaitForStartPhaseDuration { get; }
        IGameScript GameScript { get; }
        IGameLightHandler GameLightHandler { get; }
        IObjectManager ObjectManager { get; }
        IGameControllerStates GameControllerStates { get; }
        ICharacterSessionState CharacterSessionState { get; }
        IGameRecordController GameRecordController { get; }
        IBackgroundMusicHandler GameBackgroundMusicHandler { get; }
        IGameMapHandler GameMapHandler { get; }
        ISpawnSystem SpawnSystem { get; }
        ILootSystem LootSystem { get; }
        void BeforeInitial();
        void Initialize();
        void ChangeState(GameStates nextState);
        void LoadGameScript(string gameScriptName);
        /// <summary>
        /// Both creation calls are async and resolve to the created unit; champion creation also
        /// takes a name, team and local-player flag.
        /// </summary>
        Task<IAttackableUnit> CreateChampion(string championName, ICreateChampionParameters parameters, TeamId team, bool isLocalPlayer, Vector3 position, Quaternion rotation);
        Task<IAttackableUnit> CreateNpc(ICreateNpcParameter createNpcParameter, Vector3 position, Quaternion rotation);
        /// <summary>
        /// The second overload adds a direction and angle; both take a range, a raycast flag and an
        /// optional list of objects to skip.
        /// </summary>
        IAttackableUnit FindNearestUnit(Vector3 position, ITargetFilterParameter filterParameter, float range, bool useRaycast, List<IGameObject> exceptions = null);
        IAttackableUnit FindNearestUnit(Vector3 position, ITargetFilterParameter filterParameter, float range, bool useRaycast, Vector3 direct, float angle, List<IGameObject> exceptions = null);
        void RemoveLocalCharacter();
        void Pause();
        void UnPause();
        void Exit();
        void ForceExit();
        void Retry();
        void GotoFloor(int floor);
        void LevelCleared(bool result);
        
        void EndLevel();
        void OpenInGameWindow(IAttackableUnit localCharacter, bool clearInfo, TypeModeGame modeGame);
        void CloseInGameWindow();
        /// <summary>
        /// The chosen buff comes back through selectBuffCallback; level and progress values are
        /// passed alongside the offered and collected buffs.
        /// </summary>
        void OpenBuffSelectionWindow(IDungeonBuffConfig[] buffs, 
            IDungeonBuffConfig[] collectedBuffs, int currentLevel, 
            float currentLevelProgress, float currentMaxLevelProgress, 
            System.Action<IDungeonBuffConfig> selectBuffCallback);
        void OpenGameResultWindow(bool isGameWon, int floorPassed, float time, float damageGain, 
            RewardGameItemData[] rewardGameItems, RewardEquipmentData[] rewardEquipments);
        /// <summary>
        /// Terminated is read-only, so this is its only setter.
        /// </summary>
        void SetTerminated(bool value);
    }
}
