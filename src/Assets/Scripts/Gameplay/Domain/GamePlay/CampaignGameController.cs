/*
 * Runs one campaign dungeon run on top of the GameController state machine. It builds the floor
 * map, spawns the local hero and the monsters, and steps through the WaitForStart, Start, Running,
 * LevelCleared and End states before moving on to the next floor or a result screen. Progress
 * lives in the dungeon session objects: floor, wave, level, experience, power-ups and collected
 * buffs. InitializeNecessaryData resets these, and the level-clear, buff-selection and revive
 * flows read and update them. Combat is event-driven: damage, heal and buff requests reaching the
 * dispatcher are turned into info objects and posted again as before, take and after stages that
 * this class also handles. Each monster death schedules a delayed check that either spawns the
 * next wave or clears the level, and a run ends by submitting the floor reached to the server and
 * opening the result window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BehaviorDesigner.Runtime;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.Scripts;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Helper;
using Helper.Singleton;
using LevelEditor.Core;
using Med.SafeValue;
using Mirai.Runtime.SignalR;
using MyGame.Scripts.Common.Extension;
using MyGame.Scripts.Game.Block;
using Net.Res.EntityReferenceTable.SystemObject.User;
using Net.Res.User;
using Scripts.Script.API;
using ScriptableObjectArchitecture;
using UnityEngine;
using Logger = global::Logger;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace CombatSystem.GamePlay
{
    public class CampaignGameController : GameController, ICampaignGameplayController
    {
        #region Inspector Fields

        /// <summary>
        /// Session assets wired in the inspector. The properties further down expose them through
        /// their interfaces, and the rest of the class reads and writes run progress through those
        /// properties.
        /// </summary>
        [Header("Dependencies")]
        public ADungeonPlayerSession dungeonPlayerSession;
        public ADungeonSession dungeonSession;
        public ADungeonSessionState dungeonSessionState;
        public CampainSpawnSystem campainSpawnSystem;
        public BuffSelectorRerollSession rerollSession;

        /// <summary>
        /// modeGame is passed both to the in-game window and to the game-result submission, so both
        /// see the same mode value.
        /// </summary>
        [Header("Variables")]
        [SerializeField] protected TypeModeGame modeGame;
        /// <summary>
        /// Read through the WaitForStartPhaseDuration override, so the base controller takes this
        /// phase length from a shared variable asset.
        /// </summary>
        [SerializeField] private FloatVariable waitForStartPhaseDuration;
        /// <summary>
        /// Buff applied to the hero at the very end of ReviveHeroJob, after the collected dungeon
        /// buffs have been put back.
        /// </summary>
        [SerializeField] private IntVariable respawnBuffId;
        
        [Header("Cheat")]
        [SerializeField] private BoolVariable createMonsters;
        [SerializeField] private BoolVariable autoCreateLocalCharacter;
        /// <summary>
        /// Milliseconds that ShowGameSuccess and ShowGameOver wait before they submit the result
        /// and open the result window.
        /// </summary>
        [SerializeField] protected int endGameDelay = 3000;
      

        #endregion


        #region Properties

        public override float WaitForStartPhaseDuration => waitForStartPhaseDuration;
        /// <summary>
        /// Interface views of the serialized session fields; most of the controller goes through
        /// these rather than through the fields themselves.
        /// </summary>
        public IDungeonPlayerSession DungeonPlayerSession => dungeonPlayerSession;
        public IDungeonSession DungeonSession => dungeonSession;
        public IDungeonSessionState DungeonSessionState => dungeonSessionState;

        /// <summary>
        /// Stored in a SafeInt. It is reset to 0 in InitializeNecessaryData, raised by one in
        /// ReviveHeroJob, and compared with the revive config's MaxReviveTime in
        /// OnLocalCharacterDie.
        /// </summary>
        protected int CurrentReviveCount { get => currentReviveCount.Value; set => currentReviveCount.Value = value; }
        /// <summary>
        /// Both properties resolve their singleton on every access rather than caching it.
        /// </summary>
        protected TutorialSystem tutSystem => TutorialSystem.Instance;
        protected ScriptableUserInventory userInventory => UserInventoryManager.Instance.UserInventory;
        /// <summary>
        /// Replaced on every monster death: the previous source is cancelled and a new one is
        /// created, and its token is handed to CheckIsLevelCleared.
        /// </summary>
        protected CancellationTokenSource checkLevelClearTokenSource;
        /// <summary>
        /// Guard that lets LevelCleared act only once per floor. ChangeStateToInitialize clears it
        /// again for each new floor.
        /// </summary>
        protected bool IsCallLevelClear {get;set;}
        private SafeInt currentReviveCount;
        /// <summary>
        /// Holds the exact lambda registered for GoToNextLevel so that ApiEventsRemoveListeners can
        /// remove that same instance. A freshly written lambda would be a different delegate.
        /// </summary>
        private Action<object> endLevelEvent;
        /// <summary>
        /// Set by the retry button. While it is true, OnLocalCharacterDie skips the revive offer.
        /// It is cleared at the end of ChangeStateToInitialize.
        /// </summary>
        public bool isRetry;


        #endregion

        #region Core Methods

        /// <summary>
        /// Builds a floor in a fixed order. It swaps the scene loading screen for the loading
        /// screen, builds the map for the dungeon ID and current floor, prepares the spawn system,
        /// loads the floor's game script and initialises the player session. It then yields to the
        /// end of the frame, finalises the build (hero, music, light, monsters), creates the
        /// level-up system for the local player, prepares loot and tracking, and only then enters
        /// WaitForStart.
        /// </summary>
        protected override async void ChangeStateToInitialize()
        {
            //Trigger event close scene loading
            APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, 
                new CloseWindowEventData(UINameType.SceneLoadingScreen));
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData
                (UINameType.LoadingScreen, new LoadingScreenProperties(true, "", true), false, false));

            //Initialize the map
            await GameMapHandler.InitializeMapAsync(dungeonSessionState.DungeonID, dungeonPlayerSession.CurrentDungeonFloor);
            var mapBuiltData = GameMapHandler.BuiltMapData;
            // The serialized campaign spawn system is used only when the base controller has none
            // assigned.
            if (SpawnSystem == null)
                SpawnSystem = campainSpawnSystem;
            SpawnSystem.Init();

            //Initialize the game script
            LoadGameScript(mapBuiltData.DungeonFloorConfig.GameScript);

            DungeonPlayerSession.Init();

            //Delay for initializing the boss HUD
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

            //Finalize process
            await FinalizingMapBuildProcess();
            
            // Created after FinalizingMapBuildProcess because only then does GameControllerStates
            // hold the spawned local player.
            LevelUpIngameSystem = new NormaiLevelUpIngameSystem(GameControllerStates.LocalPlayer);
            if (LootSystem != null)
                LootSystem.Init(dungeonPlayerSession.CurrentDungeonFloor <= 1);
            TrackingService.Setup();
            
            ChangeState(GameStates.WaitForStart);
            CompleteGame = false;
            IsCallLevelClear = false;
            isRetry = false;
        }

        /// <summary>
        /// Shows the floor progress bar. It shows nothing on floor 1 or lower, or before Tutorial2
        /// is complete. Otherwise it passes the previous floor, the current floor and the total:
        /// floor 3 of a 10-floor dungeon gives (2, 3, 10).
        /// </summary>
        private void ShowStageProgressBarPanel()
        {
            var currentFloor = dungeonPlayerSession.CurrentDungeonFloor;
            if (currentFloor <= 1) return;
            var isClearTut = TutorialSystem.Instance.IsCompleteTut(E_Tutorial.Tutorial2);
            if (!isClearTut) return;
            var properties = new NextStateProgressPanelProperties(currentFloor - 1, currentFloor, DungeonSession.DungeonConfig.FloorNum);
            APIEventManager.Dispatcher.PostEvent(EventID.ShowPanel, new ShowPanelEventData(UINameType.StageProgressBarPanel, properties));
        }

        /// <summary>
        /// The new script is created before the old one is disposed. When the name yields nothing,
        /// a NormalGameScript bound to this controller and the current sessions is used instead.
        /// </summary>
        public override void LoadGameScript(string gameScriptName)
        {
            var loadedGameScript = LoadGameFromName(gameScriptName); 
            GameScript?.Dispose();
            GameScript = loadedGameScript ?? new NormalGameScript(this, dungeonPlayerSession, GameControllerStates, DungeonSession);
        }

        /// <summary>
        /// Virtual hook so a subclass can map script names differently; here it defers to the base
        /// CreateGameScript with this controller's sessions.
        /// </summary>
        protected virtual IGameScript LoadGameFromName(string gameScriptName)
        {
            return CreateGameScript(gameScriptName, this, dungeonPlayerSession, GameControllerStates, DungeonSession);
        }
        /// <summary>
        /// Closes the loading screen and points the camera at the local player; the target becomes
        /// null if there is no hero. It listens for movement and spell input so that the first such
        /// input starts the run, then opens the in-game window and the progress bar.
        /// </summary>
        protected override void ChangeStateToWaitForStart()
        {
            //Close loading panel
            APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow,
                    new CloseWindowEventData(UINameType.LoadingScreen));
            //Input trigger
            CameraController.Instance.SetTarget(GameControllerStates.LocalPlayer?.GameObject?.transform);
            // These three listeners are removed again in ChangeStateToRunning once the run has
            // started.
            APIEventManager.Dispatcher.RegisterListener(EventID.OnMovementInputHold, OnLocalPlayerMove);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnSpellInputUp, OnLocalPlayerCastSpell);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnKeyboardSpellInputUp, OnLocalPlayerCastSpell);
            
            //Open panel
            OpenInGameWindow(GameControllerStates.LocalPlayer,true,modeGame);
            ShowStageProgressBarPanel();
        }

        /// <summary>
        /// Sends a NewLevel buff event for the local player, when there is one, so that buffs
        /// reacting to a new floor fire before the state becomes Running and tracking begins.
        /// </summary>
        protected override void ChangeStateToStart()
        {
            if (GameControllerStates.LocalPlayer != null)
            {
                //process new level buff for multimode
                var eventInfo = new ProcessBuffEventInfo(GameControllerStates.LocalPlayer, BuffEventType.NewLevel);
                GameplayHelper.TriggerBuffEventProcess(eventInfo, null);
            }
            
            ChangeState(GameStates.Running);
            TrackingService.BeginTracking();
        }

        protected override void ChangeStateToRunning()
        {
            // GameBegin is posted only when the recorded state is still Start at this point, so
            // entering Running by another path does not post it.
            if (GameControllerStates.CurrentStates == GameStates.Start)
            {
                APIEventManager.Dispatcher.PostEvent(EventID.GameBegin, null);
            }

            APIEventManager.Dispatcher.RemoveListener(EventID.OnMovementInputHold, OnLocalPlayerMove);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnSpellInputUp, OnLocalPlayerCastSpell);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnKeyboardSpellInputUp, OnLocalPlayerCastSpell);
        }

        /// <summary>
        /// Freezes gameplay through Time.timeScale. OpenReviveWindow calls this directly, without
        /// changing the recorded state.
        /// </summary>
        protected override void ChangeStateToPause()
        {
            Time.timeScale = 0;
        }

        /// <summary>
        /// Restores normal time and re-enters Running; the revive and cancel paths call this before
        /// going on.
        /// </summary>
        protected override void ChangeStateToUnpause()
        {
            Time.timeScale = 1;
            ChangeState(GameStates.Running);
        }

        /// <summary>
        /// Announces the cleared floor with campaign ID, floor, dungeon ID and mode, then marks the
        /// game as complete.
        /// </summary>
        protected override void ChangeStateToLevelCleared()
        {
            LevelClearEventData eventData = default;
            eventData.campaignID = DungeonSession.DungeonConfig.ID;
            eventData.floor = DungeonPlayerSession.CurrentDungeonFloor;
            eventData.dungeonID = DungeonSession.DungeonConfig.DungeonID;
            eventData.gameplayMode = GameplayModes.Campaign;
            
            APIEventManager.Dispatcher.PostEvent(EventID.GameLevelCleared, eventData);
            
            CompleteGame = true;
        }

        /// <summary>
        /// Hides the forest dealer view first. On the last floor (CurrentDungeonFloor equals
        /// FloorNum) it shows the success flow. Otherwise it closes the in-game window and advances
        /// the floor, then branches on tutorial progress: it activates Tutorial2 step 8, or shows
        /// the reward hero window whose closing loads the main menu, or loads the next floor.
        /// </summary>
        protected override void ChangeStateToEnd()
        {
            LootSystem?.ActiveForestDealerView(false);
            if (DungeonPlayerSession.CurrentDungeonFloor == DungeonSession.DungeonConfig.FloorNum)
            {
                // Dungeon start again
                Debug.LogFormat("dungeon finish, start again");
                ShowGameSuccess();
            }
            else
            {    
                CloseInGameWindow();
                DungeonPlayerSession.SetCurrentDungeonFloor(DungeonPlayerSession.CurrentDungeonFloor + 1);
                if (!tutSystem.IsCompleteTut(E_Tutorial.Tutorial2))
                {
                    tutSystem.ActiveTut(E_Tutorial.Tutorial2, 8);
                }
                else if (!tutSystem.IsCompleteTut(E_Tutorial.Tutorial3)) 
                {
                    var rewardHeroWindowProperties = new RewardHeroWindowProperties();
                    rewardHeroWindowProperties.IdHeroUnlock = 101001; 
                    rewardHeroWindowProperties.onClose = () =>
                    {
                        SceneLoadParameters sceneLoadParameters = new SceneLoadParameters()
                        {
                            SceneType = SceneNameType.MainMenu, 
                            ShowLoadingScreen = true,
                            AutoHideLoadingScreen = false
                        };
                        GameSceneManager.Instance.LoadScene(sceneLoadParameters);
                    };
                    APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardHero, 
                            rewardHeroWindowProperties, false, false));
                }
                else
                {
                    // The floor was already raised above, so GotoFloor receives the new floor
                    // number and sets that same value again.
                    GotoFloor(DungeonPlayerSession.CurrentDungeonFloor);
                    APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData
                       (UINameType.LoadingScreen, new LoadingScreenProperties(true, "", true), false, false));
                }
            }
        }

        #endregion

        #region Game Initialization

        /// <summary>
        /// Data reset must come before Initialize, because initialisation reads the dungeon config
        /// and floor set up here.
        /// </summary>
        public override void BeforeInitial()
        {
            InitializeNecessaryData();

            Initialize();
        }

        /// <summary>
        /// Order matters: the buff pool needs the dungeon config that InitializeDungeonBuffPool
        /// sets, and InitializeLevelSettings then resets the player's per-run progress.
        /// </summary>
        protected override void InitializeNecessaryData()
        {
            CurrentReviveCount = 0;
            rerollSession = new BuffSelectorRerollSession();
            InitializeDungeonBuffPool();
            InitializeLevelSettings();
        }

        /// <summary>
        /// Builds the buff pool. It replaces the session's dungeon config with the dungeon selected
        /// through the API view model, then picks an experience config, and only then builds the
        /// buff data, because InitializeBuffsData reads the config that was just set.
        /// </summary>
        protected virtual void InitializeDungeonBuffPool()
        {
            // Initialize buff pool
            var usePassiveOnly = false;
            // For N configs, Random.Range(0, N) returns 0 to N-1, so the check passes for any
            // non-empty list and one config is picked at random. For an empty list it returns 0,
            // the check fails, and no experience config is set.
            var dungeonExpConfigs = ContentManager.Instance.GetDungeonExperienceConfigs(DungeonSessionState.DungeonID);
            //get config dungeon from API
            DungeonSession.SetDungeonConfig(APIManager.Data.GameViewModel.SelectedDungeon);
            //Set random Dungeon ExpConfig
            if (Random.Range(0, dungeonExpConfigs.Count) < dungeonExpConfigs.Count)
            {
                DungeonSession.SetDungeonExpConfig(dungeonExpConfigs[Random.Range(0, dungeonExpConfigs.Count)]);
            }
            DungeonSession.InitializeBuffsData(DungeonSession.DungeonConfig, usePassiveOnly);
        }

        /// <summary>
        /// While Tutorial2 is incomplete, it activates tutorial step 1 and leaves the floor
        /// unchanged. Otherwise the run starts on floor 1. In both cases experience, power-ups,
        /// level (back to 1), collected buffs, wave (back to 0) and the game record are reset.
        /// </summary>
        protected virtual void InitializeLevelSettings()
        {
            if (!tutSystem.IsCompleteTut(E_Tutorial.Tutorial2))
            {
                tutSystem.ActiveTut(E_Tutorial.Tutorial2, 1);
            }
            else
            {
                DungeonPlayerSession.SetCurrentDungeonFloor(1);
            }

            DungeonPlayerSession.SetCharacterExpEarned(0);
            DungeonPlayerSession.SetPowerReceived(0);
            DungeonPlayerSession.SetCurrentLevel(1);
            DungeonPlayerSession.CleanCollectedBuff();
            DungeonPlayerSession.SetCurrentWave(0);

            GameRecordController.Clear();
        }

        /// <summary>
        /// Returns true unconditionally, so campaign floors always spawn monsters.
        /// </summary>
        public override bool AutoCreateMonster()
        {
            return true;
        }

        /// <summary>
        /// Returns true unconditionally, so CreateLocalCharacter never returns early in this class.
        /// </summary>
        public override bool AutoCreateLocalCharacter()
        {
            return true;
        }

        /// <summary>
        /// The hero is placed before the monsters are generated, and lighting and music are set up
        /// in between; each step is awaited before the next one starts.
        /// </summary>
        protected virtual async Task FinalizingMapBuildProcess()
        {
            IMapBuiltData mapBuiltData = GameMapHandler.BuiltMapData;

            //Spawn local character
            await GenerateLocalCharacter(mapBuiltData);

            //Initialize background music
            GameBackgroundMusicHandler.LoadMusicConfig(mapBuiltData.LevelMapConfig.BackgroundMusicConfigID);
            GameBackgroundMusicHandler.PlayGameRunningBackgroundMusic();
            
            //Initialize Light
            await GameLightHandler.InitializeLightAsync(mapBuiltData.LevelMapConfig.LightConfigID);

            //Generate level monster
            await SpawnSystem.GenerateFirstTime(mapBuiltData);
        }

        /// <summary>
        /// Without a player spawn point it logs and returns, leaving no hero. A hero kept from the
        /// previous floor (GotoFloor keeps the local player) is teleported to the spawn point, has
        /// its rotation reset to zero and is registered with the spawn manager again. Only a
        /// missing hero is newly created.
        /// </summary>
        protected virtual async Task GenerateLocalCharacter(IMapBuiltData mapBuiltData)
        {
            var localChampionSpawnSpot = mapBuiltData.LevelSceneData.GetPlayerSpawnPoint();
            if (localChampionSpawnSpot == null)
            {
                Debug.LogError($"Cannot find map StartPoint {mapBuiltData.LevelMapConfig.MapID}");
                return;
            }

            if (GameControllerStates.LocalPlayer == null)
            {
                //Create local character
                await CreateLocalCharacter(localChampionSpawnSpot.Position, localChampionSpawnSpot.Rotation);
            }
            else
            {
                var adjustPosition = localChampionSpawnSpot.Position;

                GameControllerStates.LocalPlayer.TeleportTo(adjustPosition);
                GameControllerStates.LocalPlayer.SetRotation(Vector3.zero);

                GameSpawnManager.Instance.AddGameUnit(GameControllerStates.LocalPlayer);
            }
        }

        /// <summary>
        /// Picks a monster ID. It returns -1 for a null config, or when the config lists neither
        /// monster IDs nor NPC types. One listed ID is returned as it is, and several give a random
        /// one: with {11, 12, 13} each has an equal chance. With no IDs but some NPC types, the
        /// monster service picks an ID by type and theme.
        /// </summary>
        protected virtual int GetMonsterID(ILevelSpawningAreaConfig spawningAreaConfig, int themeId)
        {
            if (spawningAreaConfig == null)
            {
                return -1;
            }

            if (spawningAreaConfig.MonsterIDs.Length == 0 && spawningAreaConfig.NpcTypes.Length == 0)
            {
                return -1;
            }

            if (spawningAreaConfig.MonsterIDs.Length == 1)
            {
                return spawningAreaConfig.MonsterIDs[0];
            }

            if (spawningAreaConfig.MonsterIDs.Length > 1)
            {
                return spawningAreaConfig.MonsterIDs[Random.Range(0, spawningAreaConfig.MonsterIDs.Length)];
            }

            return ServiceManager.Instance.GetService<IMonsterService>()
                .GetMonsterIdByNpcTypes(spawningAreaConfig, themeId);
        }

        /// <summary>
        /// Merges the points of every area whose ID matches, so two areas with the same ID pool
        /// their points. It returns null rather than an empty list when nothing matches, and
        /// callers skip that area.
        /// </summary>
        protected virtual List<Vector3> GetSpawnPoint(int id, ISpawnAreaData[] areas)
        {
            List<Vector3> result = new List<Vector3>();
            foreach (ISpawnAreaData spawnAreaData in areas)
            {
                if (spawnAreaData.ID == id)
                {
                    result.AddRange(spawnAreaData.Points);
                }
            }

            if (result.Count == 0)
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Throws when the spawning group has no area configs. For each area, the monster ID is
        /// chosen once, so every spawn in that area uses the same monster. It then spawns
        /// SpawningNum monsters one after another, each at a random point of the area.
        /// </summary>
        public virtual async Task CreateMonsters(ISpawnAreaData[] spawnAreas, int spawningGroupID,
            IDungeonFloorConfig dungeonFloorConfig)
        {
            //Get area config
            var areaConfigs = ContentManager.Instance.GetAreaConfigs(spawningGroupID);

            if (areaConfigs == null)
            {
                throw new NullReferenceException($"Cannot find LevelSpawningAreaConfig {spawningGroupID}");
            }

            if (areaConfigs == null)
            {
                return;
            }

            //Create monster
            foreach (var area in areaConfigs)
            {
                if (area == null) continue;
                var monsterId = GetMonsterID(area, dungeonFloorConfig.ThemeID);
                var spawnPoints = GetSpawnPoint(area.SpawningAreaID, spawnAreas);
                if (spawnPoints == null) continue;
                for (var spawnNum = 0; spawnNum < area.SpawningNum; spawnNum++)
                {
                    await CreateMonster(monsterId, spawnPoints, dungeonFloorConfig.MonsterLevel);
                }
            }
        }

        /// <summary>
        /// Same walk as the overload above, but capped: allMonster is a local count that rises with
        /// each spawn, and spawning stops once it reaches limitMonster. With limit 10, count 7, and
        /// areas of 2 and 5, two spawn in the first area and one in the second. The break leaves
        /// only the inner loop, so later areas stop at the same check.
        /// </summary>
        public virtual async Task CreateMonsters(ISpawnAreaData[] spawnAreas, int spawningGroupID,
            IDungeonFloorConfig dungeonFloorConfig, int limitMonster, int allMonster, float percentIncrease)
        {
            //Get area config
            var areaConfigs = ContentManager.Instance.GetAreaConfigs(spawningGroupID);

            if (areaConfigs == null)
            {
                throw new NullReferenceException($"Cannot find LevelSpawningAreaConfig {spawningGroupID}");
            }

            if (areaConfigs == null)
            {
                return;
            }

            //Create monster
            foreach (var area in areaConfigs)
            {
                if (area == null) continue;
                var monsterId = GetMonsterID(area, dungeonFloorConfig.ThemeID);
                var spawnPoints = GetSpawnPoint(area.SpawningAreaID, spawnAreas);
                if (spawnPoints == null) continue;
                for (var spawnNum = 0; spawnNum < area.SpawningNum; spawnNum++)
                {
                    if (allMonster >= limitMonster) break;
                    await CreateMonsterByWave(monsterId, spawnPoints,percentIncrease, dungeonFloorConfig.MonsterLevel);
                    allMonster++;
                }
            }
        }

        /// <summary>
        /// Creates a monster at a random point of the list with a random yaw. It then raises its
        /// base HP, attack, defence and attack speed by percentIncrease, and move speed by half of
        /// it. With 0.2, HP 1000 becomes 1200 and move speed 5 becomes 5.5. Current HP is then
        /// reset to 100% so the monster starts at its new maximum. Creation errors are logged and
        /// swallowed.
        /// </summary>
        protected virtual async Task CreateMonsterByWave(int monsterId, List<Vector3> spawnPoints,
            float percentIncrease, uint level)
        {
            if (spawnPoints == null) return;
            var spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Count)];
            var rotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);

            try
            {
                var monster = await CreateMonster(monsterId, level, spawnPoint, rotation);
                monster.Appear(spawnPoint, rotation);
                //increase states
                var currentHp = monster.Stats.GetBaseStat(BaseStatDefinitions.hp).BaseValue;
                var currentAtk = monster.Stats.GetBaseStat(BaseStatDefinitions.atk).BaseValue;
                var currentDef = monster.Stats.GetBaseStat(BaseStatDefinitions.def).BaseValue;
                monster.Stats.GetBaseStat(BaseStatDefinitions.hp).BaseValue =
                    currentHp + (percentIncrease * currentHp);
                monster.Stats.GetBaseStat(BaseStatDefinitions.atk).BaseValue =
                    currentAtk + (percentIncrease * currentAtk);
                monster.Stats.GetBaseStat(BaseStatDefinitions.def).BaseValue =
                    currentDef + (percentIncrease * currentDef);
                
                var currentMoveSpeed = monster.Stats.GetBaseStat(BaseStatDefinitions.move_spd).BaseValue;
                var currentAttackSpeed = monster.Stats.GetBaseStat(BaseStatDefinitions.attack_spd).BaseValue;
                monster.Stats.GetBaseStat(BaseStatDefinitions.move_spd).BaseValue =
                    currentMoveSpeed + ((percentIncrease/2) * currentMoveSpeed);
                monster.Stats.GetBaseStat(BaseStatDefinitions.attack_spd).BaseValue =
                    currentAttackSpeed + (percentIncrease * currentAttackSpeed);
                monster.Stats.SetCurrentPercentHP(1);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        

        /// <summary>
        /// Same placement as CreateMonsterByWave but without stat scaling. While Tutorial2 is
        /// incomplete, each spawn also activates tutorial step 3. Errors are logged, not rethrown,
        /// so the spawning loops continue.
        /// </summary>
        protected virtual async Task CreateMonster(int monsterId, List<Vector3> spawnPoints, uint monsterLevel)
        {
            if (spawnPoints == null) return;
            var spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Count)];
            var rotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);

            try
            {
                IAttackableUnit monster = await CreateMonster(monsterId, monsterLevel, spawnPoint, rotation);
                monster.Appear(spawnPoint, rotation);
                TutorialSystem tutorialSystem = TutorialSystem.Instance;
                if(!tutorialSystem.IsCompleteTut(E_Tutorial.Tutorial2) ){
                    tutorialSystem.ActiveTut(E_Tutorial.Tutorial2,3);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Throws NullReferenceException when the monster data, its stat modifier or the strength
        /// config for the level is missing. It creates the NPC on the monster team and attaches
        /// percentage bonuses for stat IDs 1, 2 and 3 taken from the modifier config, so a value of
        /// 50 becomes 0.5. It then overwrites base move speed from the monster data and base HP,
        /// attack and defence from the strength config, applies the size settings, fills HP, sets
        /// god mode, and waits for the behaviour tree before returning.
        /// </summary>
        protected virtual async Task<IAttackableUnit> CreateMonster(int monsterId, uint monsterLevel, Vector3 spawnPoint,
            Quaternion rotation, bool isGodMod = false)
        {
            var monsterData = ContentManager.Instance.GetMonsterData(monsterId);
            var monsterStrength = ContentManager.Instance.GetMonsterStrengthConfig(monsterLevel);
            var monsterStatsModifier = ContentManager.Instance.GetMonsterStatModifier(monsterData.StatModifierID);

            if (monsterData == null)
            {
                throw new NullReferenceException($"MONSTER DATA NUL {monsterId}");
            }

            if (monsterStatsModifier == null)
            {
                throw new NullReferenceException($"MONSTER STAT NULL {monsterData.ID} {monsterData.StatModifierID}");
            }

            if (monsterStrength == null)
            {
                throw new NullReferenceException($"MONSTER STRENGTH NULL {monsterLevel}");
            }

            var data = new CreateNpcParameter(monsterData.CharacterID, null, monsterData.MonsterName,
                monsterData.CharacterType, TeamId.TeamMonster, monsterLevel, monsterData.OverridePassiveSkillIDs,
                monsterData.OverrideActiveSkillIDs);

            var monster = await CreateNpc(data, spawnPoint, rotation);
            monster.LoadMonsterData(monsterData);

            var statModifier = new CharacterStatsModifier(new IStatModifier[]
            {
                new StatModifier(1, 0f, 0f, 0f, 0f, 0f)
                    { PercentBonus = monsterStatsModifier.HealthPoint / 100f },
                new StatModifier(2, 0f, 0f, 0f, 0f, 0f)
                    { PercentBonus = monsterStatsModifier.AttackDamage / 100f },
                new StatModifier(3, 0f, 0f, 0f, 0f, 0f)
                    { PercentBonus = monsterStatsModifier.Defend / 100f },
            });

            monster.AddStatModifier(statModifier);

            monster.Stats.GetBaseStat(BaseStatDefinitions.move_spd).BaseValue = monsterData.OverrideMoveSpeed;
            monster.Stats.GetBaseStat(BaseStatDefinitions.hp).BaseValue = monsterStrength.HealthPoint;
            monster.Stats.GetBaseStat(BaseStatDefinitions.atk).BaseValue = monsterStrength.AttackDamage;
            monster.Stats.GetBaseStat(BaseStatDefinitions.def).BaseValue = monsterStrength.Defend;

            monster.SetModelScale(monsterData.ModelScale);
            monster.SetIndicatorScale(monsterData.IndicatorScale);
            monster.SetColliderRadius(monsterData.ColliderRadius);

            monster.Stats.SetCurrentPercentHP(1);
            monster.GodMode = isGodMod;

            await AddBehaviorTreeForBotAsync(monster, monsterData.BehaviorTree);
            return monster;
        }

        /// <summary>
        /// Removes any behaviour tree component already on the unit, then waits until the end of
        /// the frame. Unity destroys objects at the end of the frame, so the old component is gone
        /// before a new one is added. Each bot gets its own instantiated copy of the external
        /// behaviour, and because StartWhenEnabled is false the tree starts only through the
        /// explicit EnableBehavior call.
        /// </summary>
        protected async Task AddBehaviorTreeForBotAsync(IAttackableUnit monster, string behaviorTreeName)
        {
            var cacheBehaviorTree = monster.GameObject.GetComponent<BehaviorTree>();
            if (cacheBehaviorTree)
                Destroy(cacheBehaviorTree);

            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            var externalBehaviorTreePrefabForThisBot = Object.Instantiate(ContentManager.Instance.GetExternalBehaviorTree(behaviorTreeName));
            externalBehaviorTreePrefabForThisBot.Init();
            if (externalBehaviorTreePrefabForThisBot == null)
                return;

            var behaviorTree = monster.GameObject.AddComponent<BehaviorTree>();
            behaviorTree.StartWhenEnabled = false;
            behaviorTree.ExternalBehavior = externalBehaviorTreePrefabForThisBot;
            behaviorTree.EnableBehavior();
        }

        /// <summary>
        /// Creates the hero on team A under the account name. Daily ad buffs are applied before the
        /// unit is stored as the local player, and then the camera follows it.
        /// </summary>
        protected async Task CreateLocalCharacter(Vector3 position, Quaternion rotation)
        {
            if (!AutoCreateLocalCharacter()) return;
            var localPlayer =
                await CreateChampion(AccountData.UserName, CreateLocalChampionData(), TeamId.TeamA, true, position, rotation);
            
            await ApplyDailyAdBuff(localPlayer);
            
            GameControllerStates.SetLocalPlayer(localPlayer);
            CameraController.Instance.SetTarget(GameControllerStates.LocalPlayer.GameObject.transform);
        }
        
        /// <summary>
        /// Fetches the ad buffs currently in effect and applies those allowed in this mode, using
        /// each buff's remaining duration as the override duration. Any exception is swallowed, so
        /// the hero is still created, just without these buffs.
        /// </summary>
        protected virtual async Task ApplyDailyAdBuff(IAttackableUnit localPlayer)
        {
            try
            {
                var adBuffDatas = await APIManager.Data.DailyAdBuffViewModel.GetCurrentAffectedAdBuff();
                foreach (var adbuff in adBuffDatas)
                {
                    if (!CheckAdBuffModeAvailable(adbuff)) continue;
                    var takeBuffParameters = new TakeBuffParameters(adbuff.InGameBuffId, localPlayer, localPlayer, null, true, adbuff.RemainDuration());
                    GameplayHelper.TriggerTakeBuffAction(takeBuffParameters);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The campaign accepts only ad buffs flagged for campaign mode; subclasses can override
        /// this check for other modes.
        /// </summary>
        protected virtual bool CheckAdBuffModeAvailable(DailyAdBuffData adbuff)
        {
            return adbuff.AffectCampaignMode;
        }

        /// <summary>
        /// Builds the hero from the character session state: its equipment keys, no skin, and level
        /// 1. Power-ups are applied on top later through SetLevelUpIngame.
        /// </summary>
        protected virtual CreateChampionParameters CreateLocalChampionData()
        {
            return new CreateChampionParameters()
            {
                CharacterID = CharacterSessionState.CharacterID,
                SkinID = null,
                Level = 1,
                WeaponIDKey = CharacterSessionState.WeaponID,
                GloverIDKey = CharacterSessionState.GloverID,
                UpperArmorIDKey = CharacterSessionState.UpperArmorID,
                LowerArmorIDKey = CharacterSessionState.LowerArmorID,
                RingIDKey = CharacterSessionState.RingID,
                NecklaceIDKey = CharacterSessionState.NecklaceID
            };
        }

        /// <summary>
        /// For example, dungeon name "Cave" on floor 3 gives "Cave - 3".
        /// </summary>
        protected override string GenerateLoadingString()
        {
            return $"{DungeonSession.DungeonConfig.Name} - {DungeonPlayerSession.CurrentDungeonFloor}";
        }

        /// <summary>
        /// Clears the map and waits until the end of the frame before Initialize runs again for the
        /// floor now set in the session.
        /// </summary>
        protected override async Task ReloadGameAsync()
        {
            GameMapHandler.GameMapController.ClearMap();
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            Initialize();
        }

        /// <summary>
        /// Removes every unit and object except the local player, which is passed as the keep list,
        /// so the hero carries its state into the next floor. It then sets the floor, shows the
        /// loading screen and reloads.
        /// </summary>
        public override async void GotoFloor(int floor)
        {
            ObjectManager.RemoveAllAttackableUnit(new List<IAttackableUnit>() { GameControllerStates.LocalPlayer }, true);
            ObjectManager.ClearAll(new List<IGameObject>() { GameControllerStates.LocalPlayer });

            DungeonPlayerSession.SetCurrentDungeonFloor(floor);
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData
                (UINameType.LoadingScreen, new LoadingScreenProperties(true, "", true), false, false));

            await ReloadGameAsync();
        }

        /// <summary>
        /// Ignored once the controller has terminated. A death of the local player goes to the
        /// revive-or-lose path; any other death counts as a monster kill and is tracked.
        /// </summary>
        protected virtual void OnCharacterDie(object e)
        {
            if (Terminated) return;
            var charData = (ICharacterDieParameter)e;
            if (charData.Victim == GameControllerStates.LocalPlayer)
            {
                OnLocalCharacterDie(charData.Victim);
            }
            else
            {
                OnMonsterDie(charData.Victim);
                TrackingService.TrackingEnemy();
            }
        }


        /// <summary>
        /// The camera detaches first. A revive is offered only when a revive config exists, fewer
        /// revives than MaxReviveTime have been used, and the run is not a retry. With a maximum of
        /// 2, the third death loses the game.
        /// </summary>
        protected virtual void OnLocalCharacterDie(IAttackableUnit victim)
        {
            CameraController.Instance.SetTarget(null);

            var dungeonConfig = DungeonSession.DungeonConfig;
            var reviveConfig = ContentManager.Instance.GetDungeonReviveConfig(dungeonConfig.DungeonReviveConfigID);

            if (reviveConfig != null && CurrentReviveCount < reviveConfig.MaxReviveTime && !isRetry)
            {
                OpenReviveWindow(reviveConfig);
            }
            else
            {
                LoseGame();
            }
        }

        /// <summary>
        /// LevelCleared(false) runs while the local player is still set, so its end-of-run tracking
        /// can read the hero's level; only then is the player cleared.
        /// </summary>
        protected void LoseGame()
        {
           
            LevelCleared(false);
            GameControllerStates.SetLocalPlayer(null);
        }

        /// <summary>
        /// Time is frozen while the window is open. The window reports back through exactly one of
        /// the three callbacks given here.
        /// </summary>
        protected virtual void OpenReviveWindow(IDungeonReviveConfig reviveConfig)
        {
            ChangeStateToPause();

            var reviveWindow = new GameReviveWindowProperties()
            {
                waitTime = reviveConfig.WaitTime,
                onCancelRevive = OnCancelRevive,
                onUseItemRevive = OnUseItemRevive,
                onWatchAdRevive = OnWatchAdRevive,
                reviveItemConfigs = reviveConfig.ReviveItemsConfig,
            };

            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.ReviveHeroWindow, reviveWindow, false, false));
        }

        /// <summary>
        /// Time is restored before the loss, so the game-over flow runs with normal time.
        /// </summary>
        void OnCancelRevive()
        {
            ChangeStateToUnpause();
            LoseGame();
        }

        /// <summary>
        /// The dictionary's keys and values are read in the same enumeration order, so the ID and
        /// amount arrays stay paired. When the resources can be removed, the server is notified and
        /// the hero comes back with the paid health percentage. When they cannot, the game is lost
        /// just as on cancel.
        /// </summary>
        async void OnUseItemRevive(Dictionary<int, uint> itemNeed)
        {
            var reviveConfig = ContentManager.Instance.GetDungeonReviveConfig(DungeonSession.DungeonConfig.DungeonReviveConfigID);

            var itemIds = itemNeed.Keys.ToList();
            var itemVals = itemNeed.Values.ToList();

            var removeItemSuccess = AdventureHelper.RemoveAdventureResource(itemIds.ToArray(), itemVals.ToArray(), UserInventoryManager.Instance);
            if (removeItemSuccess)
            {
                await APIManager.Data.GameViewModel.PostRevive();
                ReviveHeroJob(reviveConfig.PayReviveHealthPercent);
            }
            else
            {
                ChangeStateToUnpause();
                LoseGame();
            }
        }

        /// <summary>
        /// Free revive path; it uses the config's free health percentage and, unlike the item path,
        /// makes no server call.
        /// </summary>
        void OnWatchAdRevive()
        {
            Debug.Log("Watch ad revived");
            var reviveConfig = ContentManager.Instance.GetDungeonReviveConfig(DungeonSession.DungeonConfig.DungeonReviveConfigID);
            ReviveHeroJob(reviveConfig.FreeReviveHealthPercent);
        }

        /// <summary>
        /// Unpauses and counts the revive. It keeps the old hero's position (with height set to 0)
        /// and its rotation, since ClearChampions removes that unit, then creates a fresh hero
        /// there. The fresh hero gets one level-up per power-up already received, HP set to the
        /// config percentage (30 becomes 0.3), every collected buff's effect re-applied and finally
        /// the respawn buff, after which the in-game window is reopened.
        /// </summary>
        async void ReviveHeroJob(float reviveHealthPercent)
        {
            ChangeStateToUnpause();
            CurrentReviveCount++;

            var lastLocalPlayerPosition = GameControllerStates.LocalPlayer.Position;
            lastLocalPlayerPosition.y = 0;
            var lastLocalPlayerRotation = GameControllerStates.LocalPlayer.Rotation;
            ObjectManager.ClearChampions();
            await CreateLocalCharacter(lastLocalPlayerPosition, lastLocalPlayerRotation);

            // Replays every earned power-up, for example 3 level-ups when PowerReceived is 3,
            // because the new hero starts again from the base stats in CreateLocalChampionData.
            for (var i = 0; i < DungeonPlayerSession.PowerReceived; i++)
            {
                SetLevelUpIngame();
            }

            var localPlayer = GameControllerStates.LocalPlayer;

            
            APIEventManager.Dispatcher.PostEvent(EventID.HeroRevived, localPlayer);
            var buffIdsToApply = DungeonPlayerSession.CollectedBuffs.Select(buff => buff.EffectID);
            
            localPlayer.Stats.SetCurrentPercentHP(reviveHealthPercent / 100);

            foreach (var buffIdToApply in buffIdsToApply)
            {
                var takeBuffParameters = new TakeBuffParameters(buffIdToApply, localPlayer, localPlayer);
                GameplayHelper.TriggerTakeBuffAction(takeBuffParameters);
            }
            
            var takeBuffParametersAfterResurrected = new TakeBuffParameters(respawnBuffId.Value, localPlayer, localPlayer);
            GameplayHelper.TriggerTakeBuffAction(takeBuffParametersAfterResurrected);
            OpenInGameWindow(GameControllerStates.LocalPlayer,false, modeGame);
        }

        /// <summary>
        /// Each death cancels the previous pending clear check and starts a new one. It then drops
        /// heart, coin, equipment and item loot at the victim's position.
        /// </summary>
        protected virtual void OnMonsterDie(IAttackableUnit victim)
        {
            //Cancel CheckIsLevelCleared token
            if (checkLevelClearTokenSource != null)
                checkLevelClearTokenSource.Cancel();
            //create new checkLevelClearToken
            checkLevelClearTokenSource = new CancellationTokenSource();
            var checkLevelClearToken = checkLevelClearTokenSource.Token;
            
            CheckIsLevelCleared(checkLevelClearToken, victim.IsForcedDie);

            var position = victim.Position;
            
            LootSystem?.Drop(LootSystem.HeartDropControl, position);
            LootSystem?.Drop(LootSystem.CoinDropControl, position);
            LootSystem?.Drop(LootSystem.EquipDropControl, position);
            LootSystem?.Drop(LootSystem.ItemDropControl, position);
            
        }

        /// <summary>
        /// Returns at once while any monster-team object remains. Otherwise it waits one second on
        /// FixedUpdate timing and checks again, so a monster spawned during the wait stops the
        /// clear.
        /// </summary>
        protected virtual async void CheckIsLevelCleared(CancellationToken token, bool isForceDie)
        {
            var monsters = ObjectManager.FindAllGameObjects(TeamId.TeamMonster);
            
            if (monsters.Count() > 0) return;
            await UniTask.Delay(1000, delayTiming: PlayerLoopTiming.FixedUpdate);
            
            monsters = ObjectManager.FindAllGameObjects(TeamId.TeamMonster);
            if (monsters.Count() > 0) return;
            
            var mapBuiltData = GameMapHandler.BuiltMapData;
            var maxWave = mapBuiltData.LevelSceneData.MaxWave;
            var currentWave = DungeonPlayerSession.CurrentWave;
            
            // Waves count from 0, so with MaxWave 3 the clear happens once wave index 2 is empty.
            // Loot is claimed and AllMonsterDied is posted before LevelCleared(true).
            if (currentWave >= maxWave - 1)
            {
                LootSystem?.Claim(LootSystem.CoinDropControl);
                LootSystem?.Claim(LootSystem.EquipDropControl);
                LootSystem?.Claim(LootSystem.ItemDropControl);
                
                APIEventManager.Dispatcher.PostEvent(EventID.AllMonsterDied, null);
                LevelCleared(true);
            }
            else if (mapBuiltData.LevelSceneData.ForceSpawnDelay && !isForceDie)
            {
                // The next wave is spawned here only when the scene forces spawning and the death
                // was not forced; otherwise this check spawns nothing. Spawn errors are logged so
                // they do not escape.
                try
                {
                    dungeonPlayerSession.SetCurrentWave(currentWave + 1);
                    await SpawnSystem.GenerateLevelMonster(mapBuiltData);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
        
        /// <summary>
        /// The guard makes repeated calls in the same floor do nothing. Tracking is closed first. A
        /// win runs the script hook, the clear logic and Tutorial2 step 7; a loss runs the script
        /// failure hook and then the game-over flow.
        /// </summary>
        public override void LevelCleared(bool result)
        {
            if (IsCallLevelClear) return;
            IsCallLevelClear = true;
            Debug.Log("On Game finish");
            TrackingOnEnd(true);
            if (result)
            {
                GameScript?.OnLevelCleared();
                LevelClearedLogic();
                tutSystem.ActiveTut(E_Tutorial.Tutorial2, 7);
            }
            else
            {
                GameScript?.OnGameFailed();
                ShowGameOver();
            }
        }

        /// <summary>
        /// On the final floor it posts GameLevelCleared itself and shows the success flow.
        /// Otherwise it tries to offer buff selections, and when none are due it turns on the
        /// forest dealer view, whose spin result later drives OnForestDealerSpinFinished.
        /// </summary>
        protected virtual void LevelClearedLogic()
        {
            if (DungeonPlayerSession.CurrentDungeonFloor == DungeonSession.DungeonConfig.FloorNum)
            {
                //Dungeon start again
                Debug.LogFormat("dungeon finish, start again");
                
                var levelClearEventData = new LevelClearEventData()
                {
                    campaignID = DungeonSession.DungeonConfig.ID,
                    dungeonID = DungeonSession.DungeonConfig.DungeonID,
                    floor = DungeonPlayerSession.CurrentDungeonFloor,
                    gameplayMode = GameplayModes.Campaign,
                };

                APIEventManager.Dispatcher.PostEvent(EventID.GameLevelCleared, levelClearEventData);
                
                ShowGameSuccess();
            }
            else if (!DetectAndShowBuffSelection())
            {
                LootSystem?.ActiveForestDealerView(true);
            } 
        }
        
        /// <summary>
        /// Pairs the i-th equipment ID with the i-th value, from either the first-clear lists or
        /// the retry lists. A null rewards array gives an empty list.
        /// </summary>
        protected virtual List<RewardEquipmentData> GetRewardEquipmentData(IDungeonRewardConfig[] rewards, bool useFirstReward = true)
        {
            List<RewardEquipmentData> rewardEquipmentDatas = new List<RewardEquipmentData>();
            if (rewards == null) return rewardEquipmentDatas;

            foreach (var reward in rewards)
            {
                if (useFirstReward)
                {
                    for (int i = 0; i < reward.FirstRewardEquipments.Count(); i++)
                    {
                        var equip = ContentManager.Instance.GetEquipmentData(reward.FirstRewardEquipments.ElementAt(i));
                        rewardEquipmentDatas.Add(
                            new RewardEquipmentData(equip, reward.FirstRewardEquipmentValues.ElementAt(i)));
                    }
                }
                else
                {
                    for (int i = 0; i < reward.RetryRewardEquipments.Count(); i++)
                    {
                        var equip = ContentManager.Instance.GetEquipmentData(reward.RetryRewardEquipments.ElementAt(i));
                        rewardEquipmentDatas.Add(
                            new RewardEquipmentData(equip, reward.RetryRewardEquipmentValues.ElementAt(i)));
                    }
                }
            }

            return rewardEquipmentDatas;
        }
        
        /// <summary>
        /// Same pairing as GetRewardEquipmentData, but for game items; each list is materialised
        /// once before indexing. A null array gives an empty list.
        /// </summary>
        protected virtual List<RewardGameItemData> GetRewardGameItemData(IDungeonRewardConfig[] rewards, bool useFirstReward = true)
        {
            List<RewardGameItemData> rewardItemDatas = new List<RewardGameItemData>();

            if (rewards != null)
            {
                foreach (var reward in rewards)
                {
                    if (useFirstReward)
                    {
                        var firstRewards = reward.FirstRewards.ToList();
                        var firstRewardValues = reward.FirstRewardValues.ToList();
                        for (int i = 0; i < firstRewards.Count; i++)
                        {
                            var item = ContentManager.Instance.GetGameItem(firstRewards[i]);
                            rewardItemDatas.Add(new RewardGameItemData(item, firstRewardValues[i]));
                        }
                    }
                    else
                    {
                        var retryRewards = reward.RetryRewards.ToList();
                        var retryRewardValues = reward.RetryRewardValues.ToList();

                        for (int i = 0; i < reward.RetryRewards.Count(); i++)
                        {
                            var item = ContentManager.Instance.GetGameItem(retryRewards[i]);
                            rewardItemDatas.Add(new RewardGameItemData(item, retryRewardValues[i]));
                        }
                    }
                }
            }

            return rewardItemDatas;
        }

        /// <summary>
        /// Handler for the forest dealer spin result; it moves to LevelCleared and asks the UI to
        /// refresh the collected-coin display.
        /// </summary>
        void OnForestDealerSpinFinished(object obj)
        {
            ChangeState(GameStates.LevelCleared);
            APIEventManager.Dispatcher
                .PostEvent(EventID.UpdateUICoinCollected, null);
        }

        /// <summary>
        /// Compares PowerReceived before and after experience is granted. A jump from 2 to 4 means
        /// two selections: two level-ups are applied, the state becomes SelectStarterBuff, and the
        /// first of two selections opens. With no new power-up it goes straight to LevelCleared and
        /// returns false.
        /// </summary>
        protected virtual bool DetectAndShowBuffSelection()
        {
            var powerReceivedBeforeExpEarned = DungeonPlayerSession.PowerReceived;
            CalculateDungeonExperience();
            var receivedBuffSlotToSelect = DungeonPlayerSession.PowerReceived - powerReceivedBeforeExpEarned;
            if (receivedBuffSlotToSelect <= 0)
            {
                ChangeState(GameStates.LevelCleared);
                return false;
            }

            //Set level up ingame
            for (var i = 0; i < receivedBuffSlotToSelect; i++)
            {
                SetLevelUpIngame();
            }

            ChangeState(GameStates.SelectStarterBuff);
            ShowBuffSelection(receivedBuffSlotToSelect);
            return true;
        }

        /// <summary>
        /// Asks for up to 3 buffs that have not been collected and fit the hero's attack type. If
        /// every slot comes back null, it skips selection and goes to LevelCleared. Otherwise it
        /// posts SelectDungeonBuff, waits 1.5 s, and opens the window. The local function captures
        /// selectionCount so the chosen buff returns with the number of selections still open.
        /// </summary>
        protected virtual async void ShowBuffSelection(int selectionCount)
        {
            //Get slot in backpack buff
            var experienceNeedForUnlockPowerUp = DungeonSession.GetExperienceNeedForPowerUp(DungeonSession.DungeonConfig,
                DungeonPlayerSession.PowerReceived);
            var collectedBuffs = DungeonPlayerSession.CollectedBuffs.ToArray();
            var buffIds = DungeonPlayerSession.CollectedBuffs.Select(buff => buff.BuffID);
            var availableBuffs = DungeonSession.GetCurrentAvailableBuffs(buffIds, 3, GameControllerStates.LocalPlayer.CharData.AttackType);
            
            Debug.Log($"-+--available buffs: {string.Join(",", availableBuffs.Where(b => b != null).Select(b => b.BuffID))}");
            var nullBuffsCount = availableBuffs.Count(buff => buff == null);
            Debug.Log($"null buff count: {nullBuffsCount}");
            if (nullBuffsCount == availableBuffs.Count())
            {
                ChangeState(GameStates.LevelCleared);
                return;
            }

            void SelectBuffAction(IDungeonBuffConfig buff) => OnSlotBuffChose(buff, selectionCount);

            //Delay before show buff selection
            APIEventManager.Dispatcher.PostEvent(EventID.SelectDungeonBuff, null);
            await UniTask.Delay(1500);

            OpenBuffSelectionWindow(availableBuffs.ToArray(), collectedBuffs, DungeonPlayerSession.CurrentLevel,
                DungeonPlayerSession.CharacterExpEarned, experienceNeedForUnlockPowerUp, SelectBuffAction);
        }


        /// <summary>
        /// The chosen buff is added to the player session and taken out of the available pool, so
        /// later offers never repeat it. With 2 selections open another window follows with 1; with
        /// 1, the floor moves to LevelCleared.
        /// </summary>
        protected virtual void OnSlotBuffChose(IDungeonBuffConfig buff, int remainBuffSelectTurn)
        {
            DungeonPlayerSession.AddDungeonBuff(buff);

            Debug.Log($"-+--received buff: {string.Join(", ", DungeonPlayerSession.CollectedBuffs.Select(b => b.BuffID))}");

            DungeonSession.RemoveBuffAvailable(buff);
            APIEventManager.Dispatcher.PostEvent(EventID.AddDungeonBuff, buff);

            //Show next slot buff if there are more than 1 selection
            if (remainBuffSelectTurn - 1 == 0)
            {
                ChangeState(GameStates.LevelCleared);
            }
            else
            {
                ShowBuffSelection(remainBuffSelectTurn - 1);
            }
        }

        /// <summary>
        /// Does nothing for a negative floor, above PowerUpMaxFloor, or when there is no experience
        /// entry at index floor-1. The floor entry is a percentage of the dungeon's total
        /// experience: 25 with a total of 400 adds 100. While earned experience covers the need, it
        /// levels up, adds a power-up, subtracts the need and looks up the next need. Each new
        /// level's requirement is recorded for the OnExpEarned event.
        /// </summary>
        protected virtual void CalculateDungeonExperience()
        {
            if (DungeonPlayerSession.CurrentDungeonFloor < 0) return;
            if (DungeonPlayerSession.CurrentDungeonFloor > DungeonSession.DungeonConfig.PowerUpMaxFloor) return;

            if ((DungeonPlayerSession.CurrentDungeonFloor - 1) >= DungeonSession.DungeonExpConfig.Experiences.Length)
            {
                Debug.Log("-+-- Current Level Larger than Experiences config");
                return;
            }

            var currentLevelExpInPercent =
                DungeonSession.DungeonExpConfig.Experiences[DungeonPlayerSession.CurrentDungeonFloor - 1] / 100f;
            var totalExperience = DungeonSession.DungeonTotalExperience;

            var charExpEarned = DungeonPlayerSession.CharacterExpEarned + currentLevelExpInPercent * totalExperience;
            var experienceNeed =
                DungeonSession.GetExperienceNeedForPowerUp(DungeonSession.DungeonConfig,
                    DungeonPlayerSession.PowerReceived);

            var dicPickLv = new Dictionary<int, float>()
            {
                { DungeonPlayerSession.CurrentLevel, experienceNeed }
            };

            Debug.Log(
                $"-+--CurrentLevel: {DungeonPlayerSession.CurrentLevel} | PowerUpReceived {DungeonPlayerSession.PowerReceived} | ExpEarned: {charExpEarned} Bonus: ({currentLevelExpInPercent} * {totalExperience} = {currentLevelExpInPercent * totalExperience}) | ExperienceNeed {experienceNeed}");
            // Example: 30 carried over plus 100 gives 130. A need of 50 leaves 80, a next need of
            // 60 leaves 20, and a third need of 70 stops the loop, giving two level-ups with 20
            // carried over.
            while (charExpEarned >= experienceNeed)
            {
                Debug.Log(
                    $"-+--CurrentLevel: {DungeonPlayerSession.CurrentLevel} | PowerUpReceived {DungeonPlayerSession.PowerReceived} | ExpdEarned: {charExpEarned} | ExperienceNeed {experienceNeed}");
                DungeonPlayerSession.SetCurrentLevel(DungeonPlayerSession.CurrentLevel + 1);
                DungeonPlayerSession.SetPowerReceived(DungeonPlayerSession.PowerReceived + 1);
                charExpEarned -= experienceNeed;
                experienceNeed = DungeonSession.GetExperienceNeedForPowerUp(DungeonSession.DungeonConfig,
                    DungeonPlayerSession.PowerReceived);
                dicPickLv.Add(DungeonPlayerSession.CurrentLevel, experienceNeed);
            }

            DungeonPlayerSession.SetCharacterExpEarned(charExpEarned);

            APIEventManager.Dispatcher.PostEvent(EventID.OnExpEarned, new ExpEarnedEventData
            {
                currentExp = DungeonPlayerSession.CharacterExpEarned,
                maxLevelExp = experienceNeed,
                currentLevel = DungeonPlayerSession.CurrentLevel,
                lastLevelMaxExp = dicPickLv
            });

            Debug.Log(
                $"-+--New Current Level: {DungeonPlayerSession.CurrentLevel} | Current Exp: {DungeonPlayerSession.CharacterExpEarned} | New Power Up Received {DungeonPlayerSession.PowerReceived}");
        }

        /// <summary>
        /// Applies one level-up modifier to the living hero and does nothing without a modifier or
        /// a living hero. When the modifier touches stat 1, the total before and after is compared
        /// and any increase is healed, so current HP grows with the maximum: 500 to 550 heals 50.
        /// It then plays the level-up effect on the hero.
        /// </summary>
        protected void SetLevelUpIngame()
        {
            if (LevelUpIngameSystem != null)
            {
                var statMod = LevelUpIngameSystem.GetChaStatModifier();
                if (statMod != null)
                {
                    var champion = GameControllerStates.LocalPlayer;

                    if (champion == null || champion.IsDead) return;

                    int hpStatId = 1;
                    bool hasHpStat = statMod.Modifiers.Find(x => x.StatID == hpStatId) != null;

                    float cachedOldHp = -1;
                    IStat newHpStat = null;

                    if (hasHpStat)
                    {
                        newHpStat = champion.Stats.Stats[hpStatId];
                        cachedOldHp = newHpStat.Total;
                    }

                    champion.AddStatModifier(statMod);

                    if (hasHpStat)
                    {
                        var totalHpChange = newHpStat.Total - cachedOldHp;

                        if (totalHpChange > 0)
                        {
                            GameplayHelper.TriggerTakeHealAction(new HealEventParameters()
                            {
                                From = champion,
                                Target = champion,
                                Amount = totalHpChange,
                                Projectile = null
                            });
                        }
                    }

                    var vfxId = 94;
                    VfxManager.Instance.VisualizeVfx(vfxId, champion.Position, champion.Rotation, champion, champion,
                        champion);
                }
            }
        }

        /// <summary>
        /// Records the floor config, the floor and the hero level, using 0 when there is no local
        /// player or character data, then finishes and stores the tracking session.
        /// </summary>
        protected void TrackingOnEnd(bool isCampain)
        {
            TrackingService.TrackingFloorConfig(GameMapHandler.BuiltMapData.DungeonFloorConfig, isCampain);
            TrackingService.TrackingFloor(DungeonPlayerSession.CurrentDungeonFloor);
            if(GameControllerStates.LocalPlayer != null && GameControllerStates.LocalPlayer.CharData != null)
            {
                TrackingService.TrackingLevelHero(GameControllerStates.LocalPlayer.CharData.SavedData.Level); 
            }
            else
            {
                TrackingService.TrackingLevelHero(0);
            }    
            TrackingService.FinishTracking();
            TrackingService.Record();
        }
        #endregion

        #region SHOW GAME END

        /// <summary>
        /// On a win where IsUnlockJackHero holds, the reward hero window comes first; closing it
        /// opens the normal result window and reloads the hero list. Every other case opens the
        /// result window directly.
        /// </summary>
        public override void OpenGameResultWindow(bool isGameWon, int floorPassed, float time, float damageGain,
            RewardGameItemData[] rewards, RewardEquipmentData[] rewardEquipments)
        {
            var idHeroUnlock = 101002;
            // Jack
            if (isGameWon && IsUnlockJackHero(idHeroUnlock))
            {
                var rewardHeroWindowProperties = new RewardHeroWindowProperties();
                rewardHeroWindowProperties.IdHeroUnlock = idHeroUnlock; 
                rewardHeroWindowProperties.onClose = () =>
                {
                    base.OpenGameResultWindow(isGameWon, floorPassed, time, damageGain, rewards, rewardEquipments);
                    APIManager.Data.VmListHero.ReloadHeroList();
                };
                APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardHero, 
                        rewardHeroWindowProperties, false, false));
            }
            else
            {
                base.OpenGameResultWindow(isGameWon, floorPassed, time, damageGain, rewards, rewardEquipments);
            }
        }

        /// <summary>
        /// Marks the run as a retry. A new game is requested only when the inventory holds at least
        /// PlayCostItemAmount of the play-cost item: success runs the base retry and an error
        /// exits. Without enough of the item, a toast shows and the game exits after 750 ms.
        /// </summary>
        protected override async void GameResultRetryClicked()
        {
            var dungeonConfig = DungeonSession.DungeonConfig;
            isRetry = true;
            if (userInventory.TryGetItem(dungeonConfig.PlayCostItem, out var inventoryItem))
            {
                if (inventoryItem.count >= dungeonConfig.PlayCostItemAmount)
                {
                    SubmitNewGameAsync(()=>base.GameResultRetryClicked(), Exit);
                }
                else
                {
                    ToastNew.Show("Not enough energy", 1.5f);
                    await UniTask.Delay(750);
                    Exit();
                }
            }
            else
            {
                ToastNew.Show("Not enough energy", 1.5f);
                await UniTask.Delay(750);
                Exit();
            }
        }
        
        /// <summary>
        /// False when any cached hero already has this in-game ID, or when the dungeon config ID is
        /// below 6, so dungeon 5 never unlocks it. True otherwise.
        /// </summary>
        private bool IsUnlockJackHero(int idHeroUnlock)
        {
            foreach (var hero in APIManager.Data.VmListHero.DictCachedHero)
            {
                if (hero.Value.HeroData.ingame_id == idHeroUnlock)
                {
                    return false;
                }
            }
            if (dungeonSession.DungeonConfig.ID < 6)
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Shows the API loading screen and requests a new game for the dungeon, then refreshes the
        /// user info. It stores the returned game data and the selected dungeon before calling
        /// success. Any exception hides the loading screen and shows an error dialog, and error
        /// runs only when that dialog is dismissed.
        /// </summary>
        protected async void SubmitNewGameAsync(Action success, Action error)
        {
            var dungeonConfig = DungeonSession.DungeonConfig;
            var dungeonGameConfig =  ContentManager.Instance.GetDungeonConfig(dungeonConfig.ID);
       
            try
            {
                // success
                UIPetopiaExtionsion.ShowApiLoadingScreen(this);
                var gameModel = await APIManager.Data.GameViewModel.PostNewGame(dungeonConfig.ID, 1);
                await APIManager.Data.VmMyInfo.FetchMyInfo();
                APIManager.Data.GameViewModel.SelectedDungeonGameData = gameModel;
                UIPetopiaExtionsion.HideApiLoadingScreen(this);
                APIManager.Data.GameViewModel.SelectedDungeon = dungeonConfig;
                success?.Invoke();
            }
            catch (System.Exception e)
            {
                // error
                UIPetopiaExtionsion.HideApiLoadingScreen(this);
                UIPetopiaExtionsion.ShowException(this, e, () =>
                {
                    error?.Invoke();
                });
            }
        }

        /// <summary>
        /// Plays victory music and waits endGameDelay. It submits the current floor as the highest
        /// reached, turns the loot system's collected items and equipment into reward arrays, and
        /// opens the result window as a win.
        /// </summary>
        protected virtual async void ShowGameSuccess()
        {
            GameBackgroundMusicHandler.PlayGameResultVictoryBackgroundMusic();
            await UniTask.Delay(endGameDelay, delayTiming: PlayerLoopTiming.LastPostLateUpdate);

            var playTime = GameRecordController.TimeFinish;
            var damageGain = GameRecordController.CharacterDamageDeal;
            
            var floorPassed = DungeonPlayerSession.CurrentDungeonFloor;
            
            await SubmitGameResultAsync(floorPassed);
  
            var itemRewards = new List<RewardGameItemData>();
            var equipmentRewards = new List<RewardEquipmentData>();
            foreach (var kvp in LootSystem.CollectedGameItemDatas)
            {
                itemRewards.Add(new RewardGameItemData(kvp.Key, kvp.Value));
            }
           
            foreach (var kvp in LootSystem.CollectedEquipDatas)
            {
                equipmentRewards.Add(new RewardEquipmentData(kvp.Item1, kvp.Item2));
            }
         
            OpenGameResultWindow(true, DungeonPlayerSession.CurrentDungeonFloor, playTime, damageGain, 
                itemRewards.ToArray(), equipmentRewards.ToArray());
        }

        /// <summary>
        /// Leaving early submits the floor before the current one, never below 0: quitting on floor
        /// 4 records 3, since floor 4 was not cleared.
        /// </summary>
        public override async void ForceExit()
        {
            await SubmitGameResultAsync(Mathf.Max(DungeonPlayerSession.CurrentDungeonFloor - 1, 0));
            base.ForceExit();
        }

        /// <summary>
        /// Same as ShowGameSuccess but with defeat music, and the server receives floor-1 (never
        /// below 0) while the window shows the current floor: losing on floor 1 submits 0.
        /// </summary>
        protected virtual async void ShowGameOver()
        {
            GameBackgroundMusicHandler.PlayGameResultDefeatBackgroundMusic();
            await UniTask.Delay(endGameDelay, delayTiming: PlayerLoopTiming.LastPostLateUpdate);

            var playTime = GameRecordController.TimeFinish;
            var damageGain = GameRecordController.CharacterDamageDeal;
            var floorPassed = DungeonPlayerSession.CurrentDungeonFloor;
            
            await SubmitGameResultAsync(Mathf.Max(floorPassed - 1, 0));
          
            var itemRewards = new List<RewardGameItemData>();
            var equipmentRewards = new List<RewardEquipmentData>();
            foreach (var kvp in LootSystem.CollectedGameItemDatas)
            {
                itemRewards.Add(new RewardGameItemData(kvp.Key, kvp.Value));
            }
           
            foreach (var kvp in LootSystem.CollectedEquipDatas)
            {
                equipmentRewards.Add(new RewardEquipmentData(kvp.Item1, kvp.Item2));
            }
           

            OpenGameResultWindow(false, floorPassed, playTime, damageGain, 
                itemRewards.ToArray(), equipmentRewards.ToArray());
        }

        /// <summary>
        /// Farm products are exported before the request, outside the try. The result is sent under
        /// the selected game's ID, the floor given and the mode. If the request fails, the error
        /// dialog's dismissal loads the main menu.
        /// </summary>
        protected virtual async Task SubmitGameResultAsync(int highestFloor)
        {
            FarmStatusHelper.ExportProducts();
            try
            {
                UIPetopiaExtionsion.ShowApiLoadingScreen(this);
                await dungeonSessionState.SubmitGameResult(APIManager.Data.GameViewModel.SelectedDungeonGameData.id, highestFloor, modeGame);
                UIPetopiaExtionsion.HideApiLoadingScreen(this);
            }
            catch (Exception e)
            {
                UIPetopiaExtionsion.HideApiLoadingScreen(this);
                UIPetopiaExtionsion.ShowException(this, e, () =>
                {
                    var sceneLoadParameters = new SceneLoadParameters()
                    {
                        SceneType = SceneNameType.MainMenu,
                        ShowLoadingScreen = true,
                        AutoHideLoadingScreen = true
                    };
                    GameSceneManager.Instance.LoadScene(sceneLoadParameters);
                });
            }
        }

        /// <summary>
        /// Music is stopped after the base handler has run.
        /// </summary>
        protected override void GameResultBackToHomeClicked()
        {
            base.GameResultBackToHomeClicked();
            GameBackgroundMusicHandler.StopPlayBackgroundMusic();
        }
        
        #endregion

        /// <summary>
        /// The exit tracking events are posted after the base exit.
        /// </summary>
        public override void Exit()
        {
            base.Exit();
            TrackExit();
        }

        /// <summary>
        /// Posts two tracking events with fixed names and a value of 0 on the tracking dispatcher.
        /// </summary>
        protected virtual void TrackExit()
        {
            APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("all_complete_dungeon", 0, null));
            APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("first_complete_dungeon", 0, null));
        }

        

        #region Api System Event Handler

        /// <summary>
        /// The GoToNextLevel lambda is stored in endLevelEvent before it is registered, so removal
        /// later uses the same delegate. Any listener added here must also be removed in
        /// ApiEventsRemoveListeners.
        /// </summary>
        protected override void ApiEventsRegisterListeners()
        {
            endLevelEvent = e => EndLevel();

            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, OnCharacterDie);
            APIEventManager.Dispatcher.RegisterListener(EventID.GoToNextLevel, endLevelEvent);
            APIEventManager.Dispatcher.RegisterListener(EventID.DamageEvent, OnDamageEvent);
            APIEventManager.Dispatcher.RegisterListener(EventID.BeforeTakeDamageEvent, BeforeTakeDamageEvent);
            APIEventManager.Dispatcher.RegisterListener(EventID.TakeDamageEvent, OnTakeDamageEvent);
            APIEventManager.Dispatcher.RegisterListener(EventID.AfterTakeDamageEvent, AfterTakeDamageEvent);
            APIEventManager.Dispatcher.RegisterListener(EventID.HealEvent, OnHealEvent);
            APIEventManager.Dispatcher.RegisterListener(EventID.BeforeTakeHealEvent, BeforeTakeHealEvent);
            APIEventManager.Dispatcher.RegisterListener(EventID.TakeHealEvent, TakeHealEvent);
            APIEventManager.Dispatcher.RegisterListener(EventID.AfterTakeHealEvent, AfterTakeHealEvent);
            APIEventManager.Dispatcher.RegisterListener(EventID.BuffEvent, OnTakeBuffEvent);
            APIEventManager.Dispatcher.RegisterListener(EventID.BeforeTakeBuffEvent, BeforeTakeBuffEvent);
            APIEventManager.Dispatcher.RegisterListener(EventID.TakeBuffEvent, TakeBuffEvent);
            APIEventManager.Dispatcher.RegisterListener(EventID.AfterTakeBuffEvent, AfterTakeBuffEvent);
            APIEventManager.Dispatcher.RegisterListener(EventID.ProcessBuffEvent, OnBuffEventProcess);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnMovementInputHold, OnLocalPlayerMove);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnSpellInputUp, OnLocalPlayerCastSpell);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnKeyboardSpellInputUp, OnLocalPlayerCastSpell);
            APIEventManager.Dispatcher.RegisterListener(EventID.SpawnMonster, OnSpawnMonster);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnTriggerSpawnArea, OnTriggerSpawnAreaListener);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnSpinFinished, OnForestDealerSpinFinished);
        }

        /// <summary>
        /// Mirrors ApiEventsRegisterListeners entry for entry, using the same delegates.
        /// </summary>
        protected override void ApiEventsRemoveListeners()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, OnCharacterDie);
            APIEventManager.Dispatcher.RemoveListener(EventID.GoToNextLevel, endLevelEvent);
            APIEventManager.Dispatcher.RemoveListener(EventID.DamageEvent, OnDamageEvent);
            APIEventManager.Dispatcher.RemoveListener(EventID.BeforeTakeDamageEvent, BeforeTakeDamageEvent);
            APIEventManager.Dispatcher.RemoveListener(EventID.TakeDamageEvent, OnTakeDamageEvent);
            APIEventManager.Dispatcher.RemoveListener(EventID.AfterTakeDamageEvent, AfterTakeDamageEvent);
            APIEventManager.Dispatcher.RemoveListener(EventID.HealEvent, OnHealEvent);
            APIEventManager.Dispatcher.RemoveListener(EventID.BeforeTakeHealEvent, BeforeTakeHealEvent);
            APIEventManager.Dispatcher.RemoveListener(EventID.TakeHealEvent, TakeHealEvent);
            APIEventManager.Dispatcher.RemoveListener(EventID.AfterTakeHealEvent, AfterTakeHealEvent);
            APIEventManager.Dispatcher.RemoveListener(EventID.BuffEvent, OnTakeBuffEvent);
            APIEventManager.Dispatcher.RemoveListener(EventID.BeforeTakeBuffEvent, BeforeTakeBuffEvent);
            APIEventManager.Dispatcher.RemoveListener(EventID.TakeBuffEvent, TakeBuffEvent);
            APIEventManager.Dispatcher.RemoveListener(EventID.AfterTakeBuffEvent, AfterTakeBuffEvent);
            APIEventManager.Dispatcher.RemoveListener(EventID.ProcessBuffEvent, OnBuffEventProcess);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnMovementInputHold, OnLocalPlayerMove);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnSpellInputUp, OnLocalPlayerCastSpell);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnKeyboardSpellInputUp, OnLocalPlayerCastSpell);
            APIEventManager.Dispatcher.RemoveListener(EventID.SpawnMonster, OnSpawnMonster);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnTriggerSpawnArea, OnTriggerSpawnAreaListener);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnSpinFinished, OnForestDealerSpinFinished);
        }

        /// <summary>
        /// The first movement input while waiting to start starts the run; in any other state it is
        /// ignored.
        /// </summary>
        protected virtual void OnLocalPlayerMove(object obj)
        {
            if (GameControllerStates.CurrentStates != GameStates.WaitForStart) return;
            ChangeState(GameStates.Start);
        }

        /// <summary>
        /// Same start trigger as OnLocalPlayerMove, but for spell input from screen or keyboard.
        /// </summary>
        protected virtual void OnLocalPlayerCastSpell(object obj)
        {
            if (GameControllerStates.CurrentStates != GameStates.WaitForStart) return;
            ChangeState(GameStates.Start);
        }

        /// <summary>
        /// Forwards the event to the target's buff component, passing trigger data only when the
        /// event carries some; a missing target or buff component is skipped.
        /// </summary>
        protected virtual void OnBuffEventProcess(object e)
        {
            var args = (ProcessBuffEventExtendData)e;
            if (args.triggerData != null)
                args.eventInfo.Target?.CharacterBuff?.ProcessEvents(args.eventInfo.EventType, args.triggerData);
            else
                args.eventInfo.Target?.CharacterBuff?.ProcessEvents(args.eventInfo.EventType);
        }

        /// <summary>
        /// Handles damage only in Running. For each target that can take this damage type, it rolls
        /// crit, miss and block, computes the damage, and posts before, take and after stages at
        /// once. One callback parameter is collected per processed target, and the callback gets
        /// all of them in a single call at the end.
        /// </summary>
        public virtual void OnDamageEvent(object e)
        {
            if (GameControllerStates.CurrentStates != GameStates.Running) return;
            var damageEventParam = (IDamageEventParameters)e;

            var callbackParameters = new List<ISpellActionCallbackParameters>();
            foreach (var target in damageEventParam.Targets)
            {
                if (target == null) continue;
                if (!target.CanTakeDamage(damageEventParam.DamageType)) continue;

                var targetEvade = target.Stats.GetBaseStat(BaseStatDefinitions.evade_rate).Total;
                // GameHelper.Chance gets a percentage, so a crit rate of 0.25 means a 25 chance.
                // Only damage using normal-attack damage can crit.
                var isCrit = GameHelper.Chance(damageEventParam.CritRate * 100) &&
                             damageEventParam.UseNormalAttackDamage;

                // A miss needs the evade roll to hit, the true-hit roll to fail, and normal-attack
                // damage.
                var isMiss = GameHelper.Chance(targetEvade * 100);
                var isIgnoredMiss = GameHelper.Chance(damageEventParam.TrueHitRate * 100);
                var isMissed = !isIgnoredMiss && isMiss && damageEventParam.UseNormalAttackDamage;

                var isBlocked = target.Status.HasBodyShield.GetValue();
                // True when the target's current HP share is at or below hpCatch: 200 of 1000 is
                // 0.2, which qualifies for a hpCatch of 0.3. A dagger hit in that range cannot
                // miss.
                var hpPercentCatch = target.Stats.CurrentHealthPoint /
                                     target.Stats.GetBaseStat(BaseStatDefinitions.hp).Total <= damageEventParam.DaggerNftDamage.hpCatch;
                if (hpPercentCatch)
                {
                    isMissed = isMissed && !damageEventParam.DaggerNftDamage.IsDaggerNft;
                }
                var damageInfo = new DamageInfo()
                {
                    FromUnit = damageEventParam.From,
                    TargetUnit = target,
                    SpellSource = damageEventParam.SpellSource,
                    Metadata = new DamageInfoMetadata()
                };

                var targetDef = target.Stats.GetBaseStat(BaseStatDefinitions.def).Total;
                var calculatedFinalDamage = 0f;

                if (!isMissed && !isBlocked)
                {
                    // Damage times crit multiplier, minus defence, floored at 0: 100 × 1.5 − 40 =
                    // 110, and 30 − 40 gives 0.
                    var finalDamage = damageEventParam.Damage *
                                      (isCrit ? damageEventParam.CritDamageRate : 1);
                    calculatedFinalDamage = Mathf.Max(0, finalDamage - targetDef);

                    // In the low-HP range, a dagger hit adds percentIncreaseDamage to champions
                    // and boss monsters. Any other target takes damage equal to its current HP
                    // plus its virtual HP.
                    if (hpPercentCatch && damageEventParam.DaggerNftDamage.IsDaggerNft)
                    {
                        if (target.CharData.CharacterType == CharacterType.Champion || target.CharData.CharacterType == CharacterType.BossMonster)
                        {
                            calculatedFinalDamage += calculatedFinalDamage * damageEventParam.DaggerNftDamage.percentIncreaseDamage;
                        } else
                        {
                            calculatedFinalDamage = target.Stats.CurrentHealthPoint + target.Stats.CurrentHpVirtual;
                        }
                        
                    }
                }

                if (damageInfo.FromUnit != null && damageInfo.FromUnit.OneShotKill)
                {
                    calculatedFinalDamage = 9999999;
                }

                // Every result becomes at least 1. Missed or blocked hits still carry this value,
                // but OnTakeDamageEvent and AfterTakeDamageEvent ignore them.
                calculatedFinalDamage = Mathf.Max(calculatedFinalDamage, 1);

                damageInfo.PhysicDamage = calculatedFinalDamage;
                damageInfo.IsCrit = isCrit;
                damageInfo.IsMissed = isMissed;
                damageInfo.IsBlocked = isBlocked;
                damageInfo.Metadata.IsBlockedFromBodyShield = target.Status.HasBodyShield.GetValue();

                APIEventManager.Dispatcher.PostEvent(EventID.BeforeTakeDamageEvent, damageInfo);
                APIEventManager.Dispatcher.PostEvent(EventID.TakeDamageEvent, damageInfo);
                APIEventManager.Dispatcher.PostEvent(EventID.AfterTakeDamageEvent, damageInfo);

                callbackParameters.Add(new SpellDamageActionCallbackParameters(damageEventParam.From, target,
                    damageEventParam.Projectile, calculatedFinalDamage, isCrit, isMissed, isBlocked));
            }


            damageEventParam.Callback?.Invoke(callbackParameters);
        }

        public virtual void BeforeTakeDamageEvent(object e)
        {
        }

        /// <summary>
        /// Missed or blocked hits are not applied. Applied damage is tracked against the local
        /// player.
        /// </summary>
        public virtual void OnTakeDamageEvent(object e)
        {
            var damageInfo = (IDamageInfo)e;
            if (damageInfo.IsMissed || damageInfo.IsBlocked) return;

            damageInfo.TargetUnit.TakeDamage(damageInfo);
            
            TrackingService.TrackingDamage(damageInfo, GameControllerStates.LocalPlayer);
        }

        /// <summary>
        /// Life steal applies only when the target is on the monster team (bit test), the attacker
        /// is known, and the source is the attacker's normal attack. It heals damage × life_steal
        /// through the heal event, so 200 × 0.1 gives 20.
        /// </summary>
        public virtual void AfterTakeDamageEvent(object e)
        {
            var damageInfo = (IDamageInfo)e;
            if (damageInfo.IsBlocked || damageInfo.IsMissed) return;
            float lifeStealAmount = 0;

            if ((damageInfo.TargetUnit.Team & TeamId.TeamMonster) != 0 && damageInfo.FromUnit != null &&
                damageInfo.SpellSource == damageInfo.FromUnit.NormalAttackSpell)
            {
                lifeStealAmount = damageInfo.PhysicDamage *
                                  damageInfo.FromUnit.Stats.GetAdditionalStat(AdditionalStatDefinitions.life_steal)
                                      .Total;
            }

            if (lifeStealAmount > 0)
            {
                GameplayHelper.TriggerTakeHealAction(new HealEventParameters()
                {
                    From = damageInfo.FromUnit,
                    Target = damageInfo.FromUnit,
                    SpellSource = damageInfo.SpellSource,
                    Amount = lifeStealAmount,
                    Projectile = null
                });
            }
        }

        /// <summary>
        /// Skips null or dead targets. A positive healing modifier scales the amount by 1 +
        /// modifier, so 100 with 0.25 becomes 125; zero or negative modifiers leave it unchanged. A
        /// zero result posts nothing. The callback runs between the take and after stages.
        /// </summary>
        protected virtual void OnHealEvent(object e)
        {
            var healEventParam = (IHealEventParameters)e;
            if (healEventParam.Target == null || healEventParam.Target.IsDead) return;

            var healAmount = healEventParam.Amount;
            var healMultiplier = healEventParam.Target.Stats
                .GetAdditionalStat(AdditionalStatDefinitions.healing_modify).Total;
            if (healMultiplier > 0)
            {
                healAmount *= (1 + healMultiplier);
            }

            if (healAmount == 0) return;

            var healInfo = new HealInfo()
            {
                FromUnit = healEventParam.From,
                TargetUnit = healEventParam.Target,
                SpellSource = healEventParam.SpellSource,
                HealAmount = healAmount
            };

            APIEventManager.Dispatcher.PostEvent(EventID.BeforeTakeHealEvent, healInfo);
            APIEventManager.Dispatcher.PostEvent(EventID.TakeHealEvent, healInfo);
            healEventParam.Callback?.Invoke(new SpellHealActionCallbackParameters(healEventParam.From,
                healEventParam.Target, healEventParam.Projectile, healAmount));
            APIEventManager.Dispatcher.PostEvent(EventID.AfterTakeHealEvent, healInfo);
        }

        protected virtual void BeforeTakeHealEvent(object e)
        {
        }

        /// <summary>
        /// Applies the healing computed in OnHealEvent to the target.
        /// </summary>
        protected virtual void TakeHealEvent(object e)
        {
            var healInfo = (IHealInfo)e;

            Debug.Log($"take heal {healInfo.HealAmount}");

            healInfo.TargetUnit.TakeHeal(healInfo);
        }

        protected virtual void AfterTakeHealEvent(object e)
        {
        }

        /// <summary>
        /// Turns the request into a BuffInfo and posts the three stages in order; requests without
        /// a target are dropped.
        /// </summary>
        protected virtual void OnTakeBuffEvent(object e)
        {
            var takeBuffParameter = (ITakeBuffParameters)e;
            if (takeBuffParameter.Target == null) return;

            var buffInfo = new BuffInfo(takeBuffParameter.BuffID, takeBuffParameter.From, takeBuffParameter.Target,
                takeBuffParameter.SpellSource, takeBuffParameter.IsEventBuff,
                takeBuffParameter.OverrideDuration);
            APIEventManager.Dispatcher.PostEvent(EventID.BeforeTakeBuffEvent, buffInfo);
            APIEventManager.Dispatcher.PostEvent(EventID.TakeBuffEvent, buffInfo);
            APIEventManager.Dispatcher.PostEvent(EventID.AfterTakeBuffEvent, buffInfo);
        }

        protected virtual void BeforeTakeBuffEvent(object e)
        {
        }

        /// <summary>
        /// Applies the buff; the target is the unit OnTakeBuffEvent checked for null.
        /// </summary>
        protected virtual void TakeBuffEvent(object e)
        {
            var buffInfo = (IBuffInfo)e;
            buffInfo.Target.TakeBuff(buffInfo, buffInfo.SpellSource);
        }

        protected virtual void AfterTakeBuffEvent(object e)
        {
        }

        protected virtual void OnSpawnMonster(object e)
        {
            SpawnMonster(e);
        }

        /// <summary>
        /// Uses the floor's monster level when asked to, otherwise the given level. The monster is
        /// created in god mode at the destination, moved to the origin, and jumps back to the
        /// destination (jump power 5, one jump, 0.5 s, linear). On landing, DelayIgnoreDamage ends
        /// its invulnerability 400 ms later.
        /// </summary>
        private async void SpawnMonster(object e)
        {
            var info = (ISpawnMonsterParameter)e;
            var monsterLevel = info.UseDungeonLevel ? GameMapHandler.BuiltMapData.DungeonFloorConfig.MonsterLevel : info.Level;
            var rotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);

            var monster = await CreateMonster(info.MonsterID, monsterLevel, info.Position, rotation, true);

            if (monster is AttackableUnit monsterScript)
            {
                var trans = monsterScript.transform;
                trans.position = info.OriginPos;

                monster.GodMode = true;

                trans.DOJump(info.Position, 5, 1, .5f).SetEase(Ease.Linear).OnComplete(delegate
                {
                    DelayIgnoreDamage(monster);
                });
            }
        }

        /// <summary>
        /// Keeps the unit invulnerable for 400 ms on FixedUpdate timing, then makes it damageable.
        /// </summary>
        private async void DelayIgnoreDamage(IAttackableUnit monster)
        {
            monster.GodMode = true;
            await UniTask.Delay(400, delayTiming: PlayerLoopTiming.FixedUpdate);
            monster.GodMode = false;
        }

        /// <summary>
        /// Switches the unit's behaviour tree off for 500 ms on FixedUpdate timing, then back on.
        /// </summary>
        private async void DelayBehaviorTree(IAttackableUnit monster)
        {
            var monsterScript = monster as AttackableUnit;
            monsterScript.ActiveBehaviorTree(false);
            await UniTask.Delay(500, delayTiming: PlayerLoopTiming.FixedUpdate);
            monsterScript.ActiveBehaviorTree(true);
        }
        
        /// <summary>
        /// Spawns the current map's level monsters when a spawn area is triggered; the returned
        /// task is not awaited.
        /// </summary>
        protected void OnTriggerSpawnAreaListener(object obj)
        {
            var mapBuiltData = GameMapHandler.BuiltMapData;
            SpawnSystem.GenerateLevelMonster(mapBuiltData);
        }
        #endregion
    }
}
