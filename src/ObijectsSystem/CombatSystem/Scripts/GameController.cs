/*
 * Drives a combat session as a MonoBehaviour singleton. ChangeState stores each new GameStates
 * value in the serialized states component, posts GameStateChanged and then calls a per-state
 * virtual hook that subclasses fill in. The other serialized components (lights, map, loot,
 * records, music, objects) are exposed through interface properties. Champions and NPCs are built
 * from ContentManager data, and windows are opened and closed by posting events. Initialize starts
 * the flow. Retry and GotoFloor clear units and call Initialize again after a player-loop yield.
 * Exit sets Terminated, which makes later ChangeState and EndLevel calls return, and then loads
 * the main menu.
 */
using System;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Content.Scriptable;
using CombatSystem.Core;
using CombatSystem.Scripts;
using Cysharp.Threading.Tasks;
using Helper.Singleton;
using LevelEditor.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class GameController : MonoBehaviour, IGamePlayController, IUpdate
    {
        /// <summary>
        /// Awake sets this only while it is empty, so the first controller to wake claims it.
        /// OnDestroy sets it back to null.
        /// </summary>
        public static GameController Instance { get; protected set; }

        public virtual bool Terminated { get; protected set; }
        
        public virtual bool CompleteGame { get; protected set; }
        
        public virtual float WaitForStartPhaseDuration { get; protected set; }

        public ILevelUpIngameSystem LevelUpIngameSystem;
        
        public IGameLightHandler GameLightHandler => gameLightHandler;
        
        public ICharacterSessionState CharacterSessionState => characterSessionState;
        
        public IObjectManager ObjectManager => objectManager;
        
        public IGameControllerStates GameControllerStates => gameControllerStates;

        public IGameScript GameScript { get; protected set; }

        public IGameMapHandler GameMapHandler => gameMapHandler;

        public ISpawnSystem SpawnSystem { get; set; }
        
        public ILootSystem LootSystem => lootSystem;

        public IGameRecordController GameRecordController => gameRecordController;

        public IBackgroundMusicHandler GameBackgroundMusicHandler => gameMusicHandler;
        
        /// <summary>
        /// The service is looked up on first access and cached. Because ??= runs again whenever the
        /// field is still null, a null lookup result is retried on the next access.
        /// </summary>
        public ITrackingService TrackingService => trackingService ??= ServiceManager.Instance.GetService<ITrackingService>();
        
        private ITrackingService trackingService;

        /// <summary>
        /// These are assigned in the Inspector and returned directly by the interface properties
        /// above, so an unassigned one shows up as null where it is used.
        /// </summary>
        [SerializeField]
        private AGameControllerStates gameControllerStates;

        [SerializeField]
        private AGameLightHandler gameLightHandler;
        
        [SerializeField]
        private ACharacterSessionState characterSessionState;
        [SerializeField]
        
        private AGameRecordController gameRecordController;

        [SerializeField]
        private AObjectManager objectManager;

        [SerializeField]
        private AGameMapHandler gameMapHandler;

        [SerializeField]
        private AMusicHandler gameMusicHandler;

        [SerializeField]
        private LootSystem lootSystem;

        protected virtual void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }

            // Listeners are registered even when another controller already holds Instance.
            ApiEventsRegisterListeners();
        }

        protected virtual void OnDestroy()
        {
            Instance = null;
            // Removes the listeners that Awake registered through the same pair of virtual hooks.
            ApiEventsRemoveListeners();
        }

        protected virtual void Update()
        {
            // Unity's per-frame callback forwards the frame time to OnUpdate, which subclasses or
            // other callers can also drive.
            OnUpdate(Time.deltaTime);
        }
        
        /// <summary>
        /// Empty hook; subclasses subscribe here and unsubscribe in ApiEventsRemoveListeners, which
        /// OnDestroy calls.
        /// </summary>
        protected virtual void ApiEventsRegisterListeners()
        {

        }
        
        protected virtual void ApiEventsRemoveListeners()
        {

        }

        public virtual void ChangeState(GameStates nextState)
        {
            // After Exit sets Terminated, no further state change is stored, posted or hooked.
            if (Terminated)
            {
                return;
            }
            // Requesting the current state again does nothing, so neither the event nor the hook
            // fires twice.
            if(GameControllerStates.CurrentStates == nextState)
            {
                return;
            }
            // The state is stored before the event is posted and before the hook runs, so a hook
            // that calls ChangeState sees the new state in the same-state check above.
            GameControllerStates.SetCurrentState(nextState);
            APIEventManager.Dispatcher.PostEvent(EventID.GameStateChanged, GameControllerStates.CurrentStates);
            // A state with no case here is still stored and posted, but no hook runs for it.
            switch (nextState)
            {
                case GameStates.Initialize:
                    ChangeStateToInitialize();
                    break;
                case GameStates.WaitForStart:
                    ChangeStateToWaitForStart();
                    break;
                case GameStates.Start:
                    ChangeStateToStart();
                    break;
                case GameStates.Running:
                    ChangeStateToRunning();
                    break;
                case GameStates.Pause:
                    ChangeStateToPause();
                    break;
                case GameStates.UnPause:
                    ChangeStateToUnpause();
                    break;
                case GameStates.LevelCleared:
                    ChangeStateToLevelCleared();
                    break;
                case GameStates.End:
                    ChangeStateToEnd();
                    break;
            }
        }
        
        protected virtual void ChangeStateToLevelCleared()
        {
            
        }

        protected virtual void ChangeStateToInitialize()
        {

        }

        protected virtual void ChangeStateToWaitForStart()
        {
            
        }

        protected virtual void ChangeStateToStart()
        {
            
        }

        protected virtual void ChangeStateToRunning()
        {
            
        }

        protected virtual void ChangeStateToPause()
        {
            
        }

        protected virtual void ChangeStateToUnpause()
        {
            
        }

        protected virtual void ChangeStateToEnd()
        {
            
        }

        public virtual async Task<IAttackableUnit> CreateChampion(string championName, ICreateChampionParameters parameters, TeamId team, bool isLocalPlayer, Vector3 position, Quaternion rotation)
        {
            // While a living local player exists, a second local champion is refused and null is
            // returned, so callers must handle null. A dead local player can be replaced.
            if (isLocalPlayer)
            {
                if (GameControllerStates.LocalPlayer != null)
                {
                    if (!GameControllerStates.LocalPlayer.IsDead)
                    {
                        return null;
                    }
                }
            }
            // A missing character ID throws before anything is created. The stats and HUD lookups
            // below are not checked.
            ICharacterData characterData = ContentManager.Instance.GetCharacterData(parameters.CharacterID);
            if (characterData == null)
            {
                throw new Exception("character id is not match any data in content manager");
            }
            ICharacterStatsData characterStatsData = ContentManager.Instance.GetCharacterStatData(parameters.CharacterID);
            IHudConfig hudConfig = ContentManager.Instance.GetHudConfig(characterData.HudID);
            // Only the six equipment keys are copied from the parameters into the new champion
            // data.
            IChampionData attackableUnitData = new ChampionData()
            {
                WeaponIDKey = parameters.WeaponIDKey,
                GloverIDKey = parameters.GloverIDKey,
                UpperArmorIDKey = parameters.UpperArmorIDKey,
                LowerArmorIDKey = parameters.LowerArmorIDKey,
                RingIDKey = parameters.RingIDKey,
                NecklaceIDKey = parameters.NecklaceIDKey
            };
            // A null SkinID becomes -1. The skin is written onto the character data returned by
            // ContentManager before the object is created.
            characterData.SkinID = parameters.SkinID ?? -1;
            var champion = await ObjectManager.CreateChampion(championName, attackableUnitData, characterData, characterStatsData, position.x, position.y, position.z, rotation.eulerAngles.y);
            // The HUD and team are applied after creation. The event is posted last and carries
            // the isLocalPlayer flag, because this method does not set
            // GameControllerStates.LocalPlayer itself.
            champion.ApplyHUDConfig(hudConfig);
            champion.SetTeam(team);
            APIEventManager.Dispatcher.PostEvent(EventID.CreateChampion, new CreateChampionEventData(champion, isLocalPlayer));
            return champion;
        }

        public virtual async Task<IAttackableUnit> CreateNpc(ICreateNpcParameter parameter, Vector3 position, Quaternion rotation)
        {
            ICharacterData characterData = ContentManager.Instance.GetCharacterData(parameter.CharacterID);
            if (characterData == null)
            {
                throw new Exception("character id is not match any data in content manager");
            }
            ICharacterStatsData characterStatsData = ContentManager.Instance.GetCharacterStatData(parameter.CharacterID);
            IHudConfig hudConfig = ContentManager.Instance.GetHudConfig(characterData.HudID);
            // The parameter overrides the skin, both spell lists and the character type on the
            // looked-up data. The spell lists are assigned exactly as given.
            characterData.SkinID = parameter.SkinID ?? -1;
            characterData.ActiveSpellsID = parameter.OverrideActiveSpellIDs;
            characterData.PassiveSpellsID = parameter.OverridePassiveSpellIDs;
            characterData.CharacterType = parameter.CharacterType;
            
            // NPCs are spawned through GameSpawnManager, while champions go through ObjectManager.
            var result = await GameSpawnManager.Instance.CreateGameCharacter(parameter.Name, characterData, characterStatsData, position.x, position.y, position.z, rotation.eulerAngles.y);
            result.ApplyHUDConfig(hudConfig);
            // Only HUD configs flagged with UseBossHpBar post the boss registration event, with
            // the new unit as its payload.
            if (hudConfig.UseBossHpBar)
            {
                APIEventManager.Dispatcher.PostEvent(EventID.RegisterBossCharacter, result);
            }
            // The team is set after the HUD and after any boss registration.
            result.SetTeam(parameter.Team);
            return result;
        }

        public virtual void EndLevel()
        {
            if(Terminated)
            {
                return;
            }
            // Moves to End through ChangeState, so an End state that is already current is not
            // entered twice.
            ChangeState(GameStates.End);
        }

        public virtual void ForceExit()
        {
            Exit();
        }

        public virtual void Exit()
        {
            // Terminated is set before the scene load, so any ChangeState call made during
            // teardown returns at once.
            SetTerminated(true);
            GoToMainMenu();
        }
        
        protected virtual void GoToMainMenu()
        {
            // Loads the main menu with a loading screen that hides itself when the load finishes.
            Singleton<GameSceneManager>.Instance.LoadScene(new SceneLoadParameters()
            {
                SceneType = SceneNameType.MainMenu,
                ShowLoadingScreen = true,
                AutoHideLoadingScreen = true
            });
        }

        /// <summary>
        /// Default policy hooks; both return true unless a subclass overrides them.
        /// </summary>
        public virtual bool AutoCreateMonster()
        {
            return true;
        }

        public virtual bool AutoCreateLocalCharacter()
        {
            return true;
        }

        public virtual System.Collections.Generic.IEnumerable<IAttackableUnit> FindNearUnits(Vector3 position, ITargetFilterParameter parameter, float range, bool useRaycast, System.Collections.Generic.List<IGameObject> exceptions = null)
        {
            // Delegates to ObjectManager, reordering the arguments to fit its signature. A null
            // exceptions list is passed through unchanged.
            return ObjectManager.GetUnitInRanges(position, range, useRaycast, parameter, exceptions);
        }

        public virtual IAttackableUnit FindNearestUnit(Vector3 position, ITargetFilterParameter parameter, float range, bool useRaycast, System.Collections.Generic.List<IGameObject> exceptions = null)
        {
            return ObjectManager.GetNearestUnit(position, range, useRaycast, parameter, exceptions);
        }
        
        public virtual IAttackableUnit FindNearestUnit(Vector3 position, ITargetFilterParameter parameter, float range,
            bool useRaycast, Vector3 direct, float angle, System.Collections.Generic.List<IGameObject> exceptions = null)
        {
            // Same lookup, with a direction and angle added to narrow the search.
            return ObjectManager.GetNearestUnit(position, parameter, range, useRaycast, angle, direct, exceptions);
        }

        public virtual void LevelCleared(bool result)
        {
        }

        public virtual void BeforeInitial()
        {
            Initialize();
        }

        public virtual void Initialize()
        {
            ChangeState(GameStates.Initialize);
        }

        public virtual void LoadGameScript(string gameScriptName)
        {

        }

        public virtual void OnUpdate(float deltaTime)
        {
            // The game script gets the frame time first; nothing runs when no script is loaded.
            GameScript?.OnUpdate(deltaTime);
            // Every case is empty, so per-state frame work currently lives in GameScript or in
            // subclass overrides of OnUpdate.
            switch (GameControllerStates.CurrentStates)
            {
                case GameStates.Initialize:
                    break;
                case GameStates.WaitForStart:
                    break;
                case GameStates.Start:
                    break;
                case GameStates.Running:
                    break;
                case GameStates.Pause:
                    break;
            }
        }
        
        
        public virtual void OpenBuffSelectionWindow(IDungeonBuffConfig[] buffs, IDungeonBuffConfig[] collectedBuffs, int currentLevel, float currentLevelProgress, float currentMaxLevelProgress, Action<IDungeonBuffConfig> selectBuffCallback)
        {
            // Reads the local player's character ID, so a local player must be set before this
            // window opens.
            var properties = new  BuffSelectingWindowProperties(buffs, collectedBuffs, currentLevel, currentLevelProgress, currentMaxLevelProgress, true, selectBuffCallback)
            {
                playingCharacterId = GameControllerStates.LocalPlayer.CharData.CharID,
            };
            // The window is opened by event; the chosen buff comes back through
            // selectBuffCallback.
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.BuffSelectingWindow, properties));
        }
        
        public virtual void OpenInGameWindow(IAttackableUnit localCharacter, bool clearInfo, TypeModeGame modeGame)
        {
            // The properties are built from GameControllerStates.LocalPlayer.
            var properties = new InGameWindowProperties(GameControllerStates.LocalPlayer, true, true, clearInfo,  modeGame);
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.InGameWindow, properties));
        }

        public virtual void CloseInGameWindow()
        {
            APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.InGameWindow));
        }
        
        public virtual void Pause()
        {
            // Pausing is ignored while already paused or once the level is cleared.
            if (GameControllerStates.CurrentStates == GameStates.Pause)
                return;
            if (GameControllerStates.CurrentStates == GameStates.LevelCleared)
                return;
            ChangeState(GameStates.Pause);
        }

        public virtual void UnPause()
        {
            // Unpausing is blocked only when UnPause is already the current state, so it can be
            // called from any other state.
            if(GameControllerStates.CurrentStates == GameStates.UnPause)
                return;
            ChangeState(GameStates.UnPause);
        }

        public virtual void RemoveLocalCharacter()
        {
            // After the states component removes the player, the reference is set to null so
            // checks such as the one in CreateChampion see no local player.
            GameControllerStates.RemoveLocalPlayer();
            GameControllerStates.SetLocalPlayer(null);

        }

        /// <summary>
        /// Async void: the caller regains control at the first await, and the reload finishes
        /// later.
        /// </summary>
        public virtual async void Retry()
        {
            CloseInGameWindow();
            // Units, objects, champions and the local player are cleared before Initialize runs
            // again, so the new run starts with an empty scene.
            ObjectManager.RemoveAllAttackableUnit();
            ObjectManager.ClearAll();
            ObjectManager.ClearChampions();
            RemoveLocalCharacter();
            // Only Retry calls InitializeNecessaryData; GotoFloor skips it and does not clear
            // champions.
            InitializeNecessaryData();
            await ReloadGameAsync();
        }

        public virtual async void GotoFloor(int floor)
        {
            CloseInGameWindow();
            ObjectManager.RemoveAllAttackableUnit();
            ObjectManager.ClearAll();
            RemoveLocalCharacter();
            await ReloadGameAsync();
        }

        protected virtual void InitializeNecessaryData()
        {

        }

        protected virtual async Task ReloadGameAsync()
        {
            // Resumes at the LastPostLateUpdate point of the player loop before calling
            // Initialize. If the state is still Initialize, ChangeState treats the call as a
            // no-op.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            Initialize();
        }
        
        protected virtual string GenerateLoadingString()
        {
            return "";
        }

        public virtual void SetTerminated(bool value)
        {
            Terminated = value;
        }

        public virtual void OpenGameResultWindow(bool isGameWon, int floorPassed, float time, float damageGain, RewardGameItemData[] rewards, RewardEquipmentData[] rewardEquipments)
        {
            // The character renderer is shown before the window opens; the retry and home
            // callbacks hide it again.
            APIEventManager.Dispatcher.PostEvent(EventID.ShowCharacterRenderer, true);
            // The window's buttons are wired to the three virtual handlers below, so subclasses
            // can change what each button does.
            var properties = new GameResultWindowProperties(CharacterSessionState.CharacterID, isGameWon, floorPassed, damageGain, time, rewards, rewardEquipments)
            {
                retryCallback = GameResultRetryClicked, 
                goToHomeCallback = GameResultBackToHomeClicked,
                goToUpgradeHeroCallback = GameResultGoToUpgradeHeroClicked
            };
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.GameResultWindow, properties));
        }
        
        protected virtual void GameResultGoToUpgradeHeroClicked()
        {
            // Sets the main menu to open ListHeroWindow on start before Exit loads that scene. The
            // override has to be in place first, or the menu opens its default window.
            var mainmenuScene = SingletonScriptableObject<MainMenuSceneData>.GetInstance();
            mainmenuScene.useOverrideStartedWindow = true;
            mainmenuScene.overrideStartedWindowType = UINameType.ListHeroWindow;
            mainmenuScene.overrideStartedWindowProperties = null;
            APIEventManager.Dispatcher.PostEvent(EventID.OpenHeroDetailFromGameplay, null);
            Exit();
        }

        protected virtual void GameResultRetryClicked()
        {
            // Hides the renderer that OpenGameResultWindow showed, then starts the same reload as
            // Retry.
            APIEventManager.Dispatcher.PostEvent(EventID.ShowCharacterRenderer, false);
            Retry();
        }

        protected virtual void GameResultBackToHomeClicked()
        {
            APIEventManager.Dispatcher.PostEvent(EventID.ShowCharacterRenderer, false);
            Exit();
        }

        public virtual Task GenerateLevelMonsters(IMapBuiltData mapBuiltData)
        {
            // By default no monsters are generated and the task is already complete.
            return Task.CompletedTask;
        }

        protected virtual IGameScript CreateGameScript(string scriptName, IGamePlayController gamePlayController, IDungeonPlayerSession dungeonPlayerSession, IGameControllerStates gameControllerStates, IDungeonSession dungeonSession)
        {
            // Maps a script name to its class and passes the same controller, session and state
            // objects to either script. Any other name throws NotImplementedException.
            switch (scriptName)
            {
                case "NormalGameScript":
                    {
                        return new NormalGameScript(gamePlayController, dungeonPlayerSession, gameControllerStates, dungeonSession);
                    }
                case "SingleBossFightGameScript":
                    {
                        return new SingleBossFightGameScript(gamePlayController, dungeonPlayerSession, gameControllerStates, dungeonSession);
                    }
                default:
                    {
                        throw new NotImplementedException("Not implement game script " + scriptName);
                    }
            }
        }

        protected virtual void OnApplicationQuit()
        {
            // Quitting the application runs the normal Exit path, which sets Terminated and
            // requests the main menu scene.
            ForceExit();
        }
    }
}
