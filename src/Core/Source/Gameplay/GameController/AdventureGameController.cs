/*
 * Runs one adventure-mode session on top of the campaign game controller. It loads the adventure
 * and dungeon configs for the selected floor, builds the map, spawns the local character and
 * monsters, and then offers a set number of starter buffs before play begins. Control moves
 * through ChangeState: Initialize builds the map and enters Adventure_SelectStarterBuff, which
 * repeats buff selection windows until the configured count is used up and then enters
 * WaitForStart. After a level ends, LevelCleared reports to the server, and the result window's
 * next, retry and home callbacks check floor availability, energy and play resources before
 * SubmitNewGameAsync and GotoFloor reload a floor, or ExitToModeScreen leaves the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CombatSystem.Core;
using CombatSystem.Content;
using Cysharp.Threading.Tasks;
using LevelEditor.Core;
using Unity.AI.Navigation;
using UnityEngine;
using Helper;
using Managers;

namespace CombatSystem.GamePlay
{
    public class AdventureGameController : CampaignGameController, IAdventureGameplayController
    {
        [Header("Adventure")]
        [SerializeField] private AdventureSpawnSystem adventureSpawnSystem;
        /// <summary>
        /// Session objects assigned in the inspector. The state object holds the selected floor and
        /// the play-again flag that reward, retry and result logic read throughout.
        /// </summary>
        [SerializeField] private AAdventureSessionState adventureSessionState;
        [SerializeField] private AAdventureSession adventureSession;
        /// <summary>
        /// Its reward counts decide whether leaving through the home button opens the mode screen
        /// in reward-display mode.
        /// </summary>
        [SerializeField] private ScriptableAdventurePlayHistory adventurePlayHistory;
        /// <summary>
        /// Written just before exit so the mode screen knows whether to show rewards, an error, or
        /// its normal view.
        /// </summary>
        [SerializeField] private ScriptableAdventureLayout1WindowData adventureLayout1WindowData;
        
        public IAdventureSessionState AdventureSessionState => adventureSessionState;
        public IAdventureSession AdventureSession => adventureSession;
        
        /// <summary>
        /// Cached server progress for this dungeon, read again after each clear. When it is null,
        /// the result window treats floor 2 as the next unlock and the retry and next flows treat
        /// floor 1 as the highest unlocked floor.
        /// </summary>
        private IDungeonProgress dungeonProgress;
        
        private DungeonGameViewModel GameViewModel => APIManager.Data.GameViewModel;
        
        private ScriptableUserInventory userInventory => UserInventoryManager.Instance.UserInventory;
        
        private IAdventureConfig adventureConfig;
        /// <summary>
        /// Becomes true only when WaitForStart is entered, so re-entering the starter-buff state
        /// afterwards goes straight to WaitForStart. InitializeDungeonBuffPool resets it to false.
        /// </summary>
        private bool isSelectedStarterBuff = false;
        /// <summary>
        /// Number of starter picks still owed in this selection round. It is loaded from the config
        /// and counted down once per pick.
        /// </summary>
        private int starterBuffCount = 0;
        /// <summary>
        /// The selection handler of the last opened buff window, kept so a reroll reopens the
        /// window with the same handler.
        /// </summary>
        private Action<IDungeonBuffConfig> lastBuffSelectCallback;
        /// <summary>
        /// Reason codes for ExitToModeScreen. Codes 1 and 2 map to an error type there; code 3 has
        /// no mapping, so only the general error flag takes effect.
        /// </summary>
        private const int EXIT_OUT_OF_RESOURCE_REASON_CODE = 1;
        private const int EXIT_OUT_OF_RETRY_TURN_REASON_CODE = 2;
        private const int EXIT_RESET_FLOOR_REASON_CODE = 3;
        /// <summary>
        /// The adventure config must be stored before its DungeonID is used to pick the dungeon
        /// config and progress. The buff pool is seeded from the selected floor's FirstBuffPool
        /// with an empty exclusion list.
        /// </summary>
        protected override void InitializeDungeonBuffPool()
        {
            isSelectedStarterBuff = false;
            var config = APIManager.Data.GameViewModel.GetAdventureConfig(AdventureSessionState.AdventureID);
            adventureSession.SetAdventureConfig(config);
            adventureConfig = config;
            DungeonSession.SetDungeonConfig(APIManager.Data.GameViewModel.GetDungeonConfigById(adventureConfig.DungeonID));
            var additionalConfig = ContentManager.Instance.GetAdventureMode1AdditionalConfig(AdventureSessionState.AdventureID, AdventureSessionState.SelectedFloor);
            DungeonSession.InitializeBuffData(additionalConfig.FirstBuffPool, Array.Empty<int>(), false, 0);
            dungeonProgress = GameViewModel.GetDungeonProgress(adventureConfig.DungeonID);
        }

        protected override void InitializeLevelSettings()
        {
            base.InitializeLevelSettings();
            // Runs after the base setup so the player session's floor matches the floor chosen for
            // this adventure.
            DungeonPlayerSession.SetCurrentDungeonFloor(AdventureSessionState.SelectedFloor);
        }

        public override void ChangeState(GameStates nextState)
        {
            // The base class handles the shared states first; only the adventure-specific
            // starter-buff state is dispatched here.
            base.ChangeState(nextState);
            if (nextState == GameStates.Adventure_SelectStarterBuff)
            {
                ChangeStateToSelectStarterBuff();
            }
        }

        /// <summary>
        /// Instead of ending the run, this reloads the player's current floor and shows the API
        /// loading screen over the reload.
        /// </summary>
        protected override void ChangeStateToEnd()
        {
            CloseInGameWindow();
            GotoFloor(DungeonPlayerSession.CurrentDungeonFloor);
            this.ShowApiLoadingScreen(true, GenerateLoadingString());
        }

        /// <summary>
        /// Replaces the scene loading screen with a loading screen titled by GenerateLoadingString,
        /// then builds the map for the current floor. The adventure spawn system is used only when
        /// no spawn system is already set. The controller waits for the last post-late-update point
        /// of the player loop before finishing the map build, and enters starter-buff selection
        /// last.
        /// </summary>
        protected override async void ChangeStateToInitialize()
        {
            APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.SceneLoadingScreen));
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.LoadingScreen, new LoadingScreenProperties(true, GenerateLoadingString())));
            await GameMapHandler.InitializeMapAsync(DungeonSession.DungeonConfig.ID, DungeonPlayerSession.CurrentDungeonFloor);
            var mapBuiltData = GameMapHandler.BuiltMapData;
            if (SpawnSystem == null)
            {
                SpawnSystem = this.adventureSpawnSystem;
            }
            SpawnSystem.Init();
            DungeonPlayerSession.Init();
            LoadGameScript(mapBuiltData.DungeonFloorConfig.GameScript);
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            await FinalizingMapBuildProcess();
            TrackingService.Setup();
            
            APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.LoadingScreen));
            ChangeState(GameStates.Adventure_SelectStarterBuff);
        }

        protected virtual void ChangeStateToSelectStarterBuff()
        {
            // The count comes from the config's FirstBuffs. If it is zero or less, or starter
            // buffs were already chosen, the state goes straight to WaitForStart. For example,
            // with FirstBuffs = 2, two selection windows open in turn.
            starterBuffCount = AdventureSession.AdventureConfig.FirstBuffs;
            if (starterBuffCount > 0 && !isSelectedStarterBuff)
            {
                APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.InGameWindow));
                ShowStarterPowerUpSelection();
            }
            else
            {
                ChangeState(GameStates.WaitForStart);
            }
        }

        private void ShowStarterPowerUpSelection()
        {
            // Each starter pick counts as a level-up, so level and power-received both go up by
            // one before the experience needed for the next power-up is computed from the new
            // power count. Three buffs are offered, excluding those already collected and matched
            // to the local character's attack type. Reroll and ad-reroll history are reset for the
            // new level.
            DungeonPlayerSession.SetCurrentLevel(DungeonPlayerSession.CurrentLevel + 1);
            DungeonPlayerSession.SetPowerReceived(DungeonPlayerSession.PowerReceived + 1);
            float currentMaxLevelProcess = DungeonSession.GetExperienceNeedForPowerUp(DungeonSession.DungeonConfig, DungeonPlayerSession.PowerReceived);
            var buffsCollected = DungeonPlayerSession.CollectedBuffs.ToArray();

            IEnumerable<int> collectedBuffIds = DungeonPlayerSession.CollectedBuffs.Select(buff => buff.BuffID);
            IEnumerable<IDungeonBuffConfig> randomBuffs = DungeonSession.GetCurrentAvailableBuffs(collectedBuffIds, 3, GameControllerStates.LocalPlayer.CharData.AttackType);
            rerollSession.ResetRerolHistory(DungeonPlayerSession.CurrentLevel);
            rerollSession.ResetWatchAdReroll(DungeonPlayerSession.CurrentLevel);
            OpenBuffSelectionWindow(randomBuffs.ToArray(), buffsCollected, DungeonPlayerSession.CurrentLevel, DungeonPlayerSession.CharacterExpEarned, currentMaxLevelProcess, OnSlotStarterPowerUpSelected);
        }

        public override void OpenBuffSelectionWindow(IDungeonBuffConfig[] buffs, IDungeonBuffConfig[] collectedBuffs, int currentLevel, float currentLevelProgress,
            float currentMaxLevelProgress, Action<IDungeonBuffConfig> selectBuffCallback)
        {
            // Stored before the window opens so that OnRerollBuff can reuse the same handler.
            lastBuffSelectCallback = selectBuffCallback;
            var rerollPaymentConfig = ContentManager.Instance.GetBuffRerollPaymentConfig(AdventureSession.AdventureConfig.BuffRerollPaymentConfigID);
            BuffSelectingWindowPayingConfig modifiedRerollPaymentConfig = null;
            // When no reroll payment config is found, null is passed and the window gets no reroll
            // pricing. The reroll and ad counts are read per level from rerollSession.
            if (rerollPaymentConfig != null)
            {
                modifiedRerollPaymentConfig = new BuffSelectingWindowPayingConfig()
                {
                    adsItemName = rerollPaymentConfig.AdsItemName,
                    allowAdsReroll = rerollPaymentConfig.AllowAdsReroll,
                    allowGemReroll = rerollPaymentConfig.AllowGemReroll,
                    rerollAdPrice = rerollPaymentConfig.RerollAdPrice,
                    rerolGemPrice = rerollPaymentConfig.RerolGemPrice,
                    rerollLimit = rerollPaymentConfig.Limit,
                    currentRerolled = rerollSession.GetRerolledCount(currentLevel),
                    currentWatchAdRerolled = rerollSession.GetWatchAdReroll(currentLevel),
                    OnRerollRequested = OnRerollBuff,
                    OnReqestWatchAd = OnRequestWatchAdReroll
                };
            }

            var properties = new BuffSelectingWindowProperties(buffs, collectedBuffs, currentLevel,
                currentLevelProgress, currentMaxLevelProgress, false, selectBuffCallback);
            // Property values are filled in after construction with the local character's ID and
            // the reroll settings built above.
            properties.playingCharacterId = GameControllerStates.LocalPlayer.CharData.CharID;
            properties.rerollPaymentConfig = modifiedRerollPaymentConfig;
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
                new OpenWindowEventData(UINameType.BuffSelectingWindow, properties));
        }
        
        /// <summary>
        /// Only records one watched ad for the current level. Drawing the new buffs happens in
        /// OnRerollBuff.
        /// </summary>
        private void OnRequestWatchAdReroll()
        {
            rerollSession.AddWatchAdReroll(DungeonPlayerSession.CurrentLevel);
        }

        /// <summary>
        /// Records a reroll for the current level, clears the ad count, draws three fresh buffs
        /// with the same filter, and reopens the window. If no handler was stored, it falls back to
        /// the starter-buff handler.
        /// </summary>
        private void OnRerollBuff()
        {
            rerollSession.AddLevelRerollHistory(DungeonPlayerSession.CurrentLevel);
            rerollSession.ResetWatchAdReroll(DungeonPlayerSession.CurrentLevel);

            var buffsCollected = DungeonPlayerSession.CollectedBuffs.ToArray();

            IEnumerable<int> collectedBuffIds = DungeonPlayerSession.CollectedBuffs.Select(buff => buff.BuffID);
            IEnumerable<IDungeonBuffConfig> randomBuffs = DungeonSession.GetCurrentAvailableBuffs(collectedBuffIds, 3, GameControllerStates.LocalPlayer.CharData.AttackType);

            float currentMaxLevelProcess = DungeonSession.GetExperienceNeedForPowerUp(DungeonSession.DungeonConfig, DungeonPlayerSession.PowerReceived);
            OpenBuffSelectionWindow(randomBuffs.ToArray(), buffsCollected, DungeonPlayerSession.CurrentLevel, DungeonPlayerSession.CharacterExpEarned, currentMaxLevelProcess, lastBuffSelectCallback ?? OnSlotStarterPowerUpSelected);
        }

        public override void OpenInGameWindow(IAttackableUnit localCharacter, bool clearInfo, TypeModeGame modeGame)
        {
            // The window properties are built from the stored local player in
            // GameControllerStates.
            InGameWindowProperties properties = new InGameWindowProperties(GameControllerStates.LocalPlayer, false, false, clearInfo, modeGame);
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.InGameWindow, properties));
        }
        
        /// <summary>
        /// The parent buff is looked up before the new buff is added. If one exists, a
        /// RemoveDungeonBuff event follows the AddDungeonBuff event. The picked buff is also taken
        /// out of the dungeon's available pool so it is not offered again.
        /// </summary>
        private void OnSlotStarterPowerUpSelected(IDungeonBuffConfig buff)
        {
            IDungeonBuffConfig parentBuff = DungeonPlayerSession.GetParentBuff(buff);
            DungeonPlayerSession.AddDungeonBuff(buff);
            DungeonSession.RemoveBuffAvailable(buff);
            APIEventManager.Dispatcher.PostEvent(EventID.AddDungeonBuff, buff);
            if (parentBuff != null)
            {
                APIEventManager.Dispatcher.PostEvent(EventID.RemoveDungeonBuff, parentBuff);
            }
            
            // With starterBuffCount = 2, the first pick leaves 1 and opens another window; the
            // second pick leaves 0 and moves to WaitForStart.
            starterBuffCount--;

            if (starterBuffCount == 0)
            {
                ChangeState(GameStates.WaitForStart);
            }
            else
            {
                ShowStarterPowerUpSelection();
            }
        }

        protected override void ChangeStateToWaitForStart()
        {
            // The null-conditional chain means a missing local player or game object gives the
            // camera a null target instead of throwing.
            CameraController.Instance.SetTarget(GameControllerStates.LocalPlayer?.GameObject?.transform);
            
            // Input listeners are registered here, so movement and spell input reach the player
            // only after starter selection is done.
            APIEventManager.Dispatcher.RegisterListener(EventID.OnMovementInputHold, OnLocalPlayerMove);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnSpellInputUp, OnLocalPlayerCastSpell);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnKeyboardSpellInputUp, OnLocalPlayerCastSpell);
            OpenInGameWindow(GameControllerStates.LocalPlayer, true, modeGame);
            // Marks starter selection as done so later entries into Adventure_SelectStarterBuff
            // skip the windows.
            isSelectedStarterBuff = true;
        }

        /// <summary>
        /// The character is created first. Music and lighting come from the level map config, the
        /// loading screen closes, and monsters are generated last.
        /// </summary>
        protected override async Task FinalizingMapBuildProcess()
        {
            IMapBuiltData mapBuiltData = GameMapHandler.BuiltMapData;
            await GenerateLocalCharacter(mapBuiltData);
            GameBackgroundMusicHandler.LoadMusicConfig(mapBuiltData.LevelMapConfig.BackgroundMusicConfigID);
            GameBackgroundMusicHandler.PlayGameRunningBackgroundMusic();
            await GameLightHandler.InitializeLightAsync(mapBuiltData.LevelMapConfig.LightConfigID);
            APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.LoadingScreen));
            await SpawnSystem.GenerateLevelMonster(mapBuiltData);
        }

        /// <summary>
        /// Only daily ad buffs flagged for adventure mode apply in this controller.
        /// </summary>
        protected override bool CheckAdBuffModeAvailable(DailyAdBuffData adbuff)
        {
            return adbuff.AffectAdventureMode;
        }

        /// <summary>
        /// The base call always receives false for isSpawnByDie. Only spawns that are not caused by
        /// a death make the unit appear at the spawn point and load its monster data; units spawned
        /// by a death are returned as the base created them.
        /// </summary>
        protected override async Task<IAttackableUnit> CreateMonster(int monsterId, uint monsterLevel, Vector3 spawnPoint, Quaternion rotation, bool isSpawnByDie = false)
        {
            IAttackableUnit unit = await base.CreateMonster(monsterId, monsterLevel, spawnPoint, rotation, false);
            if (unit != null && !isSpawnByDie)
            {
                unit.Appear(spawnPoint, rotation);
                unit.LoadMonsterData(ContentManager.Instance.GetMonsterData(monsterId));
            }

            return unit;
        }

        protected override string GenerateLoadingString()
        {
            // For a config named "Forest" on floor 3, this yields "Forest - 3".
            return $"{AdventureSession.AdventureConfig.Name} - {DungeonPlayerSession.CurrentDungeonFloor}";
        }
        
        /// <summary>
        /// On a win: the script hook runs, LevelClearedLogic opens the result window, the result
        /// for the current floor is posted, the first-clear reward is claimed, and user and dungeon
        /// data are fetched again. Progress is then re-read so the next and retry checks see the
        /// new unlock. Any failure hides the loading screen and shows the error, and dismissing it
        /// exits to the mode screen.
        /// </summary>
        public override async void LevelCleared(bool result)
        {
            if (result)
            {
                try
                {
                    GameScript?.OnLevelCleared();
                    LevelClearedLogic();
                    this.ShowApiLoadingScreen(true, "", false);
                    // sendGameResult
                    await GameViewModel.PostEndGame(GameViewModel.SelectedDungeonGameData.id, DungeonPlayerSession.CurrentDungeonFloor, modeGame);

                    await GameViewModel.ClaimDungeonFirstReward(adventureConfig.DungeonID);
                    
                    // refreshMyInfoAndListStage
                    await APIManager.Data.VmMyInfo.FetchMyInfo();
                    await GameViewModel.FetchDungeonUserData();
                    dungeonProgress = GameViewModel.GetDungeonProgress(adventureConfig.DungeonID);
                    
                    this.HideApiLoadingScreen();
                }
                catch (Exception ex)
                {
                    this.HideApiLoadingScreen();
                    this.ShowException(ex, () =>
                    {
                        ExitToModeScreen(false, -1);
                    });
                }
            }
            else
            {
                // A loss is reported to the server only if at least one monster was defeated. It
                // is reported as the previous floor, and its errors are only logged, so the
                // game-over screen always follows.
                if (MonsterDefeatViewModel.DictMonsterDefeated?.Count > 0)
                {
                    try
                    {
                        await GameViewModel.PostEndGame(GameViewModel.SelectedDungeonGameData.id, DungeonPlayerSession.CurrentDungeonFloor - 1, modeGame);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
                GameScript?.OnGameFailed();
                ShowGameOver();
            }
        }

        /// <summary>
        /// Has an empty body, so ending a level does nothing here for adventure runs; end-of-level
        /// work goes through LevelCleared.
        /// </summary>
        public override void EndLevel()
        {
        }
        
        protected virtual IDungeonRewardConfig[] GetRewardAtFloor(int dungeonID, int floor)
        {
            // Keeps only the dungeon rewards whose ModeLevel equals the given floor.
            return APIManager.Data.GameViewModel.GetAllDungeonReward(dungeonID).Where(reward => reward.ModeLevel == floor).ToArray();
        }

        /// <summary>
        /// Enters LevelCleared, which posts the cleared event, before collecting rewards. Rewards
        /// are requested with a first-clear flag that is true when the floor is not a replay. Buff
        /// selection detection runs after the result window has opened.
        /// </summary>
        protected override void LevelClearedLogic()
        {
            ChangeState(GameStates.LevelCleared);
            var rewardsAtFloor = GetRewardAtFloor(adventureSession.AdventureConfig.DungeonID, adventureSessionState.SelectedFloor);
            var rewardGameItemData = GetRewardGameItemData(rewardsAtFloor, !AdventureSessionState.IsPlayAgain).ToArray();
            var rewardEquips = GetRewardEquipmentData(rewardsAtFloor, !AdventureSessionState.IsPlayAgain).ToArray();
            var timeFinish = GameRecordController.TimeFinish;
            var damageDealt = GameRecordController.CharacterDamageDeal;
            OpenGameResultWindow(true, DungeonPlayerSession.CurrentDungeonFloor, timeFinish, damageDealt, rewardGameItemData, rewardEquips);
            DetectAndShowBuffSelection();
        }
        
        protected override void ShowGameOver()
        {
            // Clears the local player before opening a loss result with no rewards, reporting the
            // selected floor as the floor passed.
            GameControllerStates.SetLocalPlayer(null);
            var timeFinish = GameRecordController.TimeFinish;
            var damageDealt = GameRecordController.CharacterDamageDeal;
            int floorPassed = AdventureSessionState.SelectedFloor;
            OpenGameResultWindow(false, floorPassed, timeFinish, damageDealt, null, null);
        }

        public override void OpenGameResultWindow(bool isGameWon, int floorPassed, float time, float damageGain, RewardGameItemData[] rewardGameItems, RewardEquipmentData[] rewardEquipments)
        {
            var selectedFloor = AdventureSessionState.SelectedFloor;
            // The next-floor button needs a win, remaining plays, a floor that is not the
            // dungeon's last, and a selected floor at or past UnlockedLevel + 1. For example, with
            // UnlockedLevel 4 and FloorNum 10, winning floor 5 shows it and replaying floor 3 does
            // not; with no progress, floor 2 is used as the threshold.
            var unlockedFloor = dungeonProgress != null ? dungeonProgress.UnlockedLevel + 1 : 2;
            bool isMaxFloor = selectedFloor == DungeonSession.DungeonConfig.FloorNum;
            var unlockedNextLevelStage = selectedFloor >= unlockedFloor && !isMaxFloor;
            var showBackToLobby = false;
            bool availableToChange = AdventureHelper.CalculateCurrentPlayCount(adventureConfig, dungeonProgress) > 0;
            bool showChangeAndReset = true;
            unlockedNextLevelStage &= availableToChange;
            unlockedNextLevelStage &= isGameWon;
            showChangeAndReset = availableToChange;
            // The back-to-lobby button appears on any win or on any replayed floor.
            // Change-and-reset depends only on whether plays remain.
            if (AdventureSessionState.IsPlayAgain || isGameWon)
            {
                showBackToLobby = true;
            }
            var properties = new AdventureGameResultWindowProperties(CharacterSessionState.CharacterID, 
                isGameWon, floorPassed, damageGain, time, unlockedNextLevelStage, showChangeAndReset, showBackToLobby, rewardGameItems, rewardEquipments)
            {
                retryCallback = GameResultRetryClicked,
                goToHomeCallback = GameResultBackToHomeClicked,
                nextCallback = AdventureGameResultNextClicked,
                goToUpgradeHeroCallback = GameResultGoToUpgradeHeroClicked
            };
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.AdventureGameResultWindow, properties));
        }

        /// <summary>
        /// If this run collected any items or equipment, the mode screen is set to display them;
        /// otherwise it opens normally.
        /// </summary>
        protected override void GameResultBackToHomeClicked()
        {
            GameBackgroundMusicHandler.StopPlayBackgroundMusic();
            if (adventurePlayHistory.GetGameItemCount() > 0 || adventurePlayHistory.GetEquipCount() > 0)
            {
                adventureLayout1WindowData.showType = ScriptableAdventureLayout1WindowData.ShowType.ShowRewards;
                adventureLayout1WindowData.collectedGameItemReward = adventurePlayHistory.collectedRewardedGameItem;
                adventureLayout1WindowData.collectedEquipmentReward = adventurePlayHistory.collectedRewardedEquipments;
            }
            else
            {
                adventureLayout1WindowData.showType = ScriptableAdventureLayout1WindowData.ShowType.Normal;
            }
            ExitToModeScreen(false, -1);
        }
        
        private void ExitToModeScreen(bool isError, int reasonCode)
        {
            // isError only switches the screen to error mode. Codes 1 and 2 choose the error type,
            // and any other code, including -1 and 3, leaves the previous error type in place.
            if(isError)
            { 
                adventureLayout1WindowData.showType = ScriptableAdventureLayout1WindowData.ShowType.ShowError;
            }

            switch (reasonCode)
            {
                case EXIT_OUT_OF_RESOURCE_REASON_CODE:
                    adventureLayout1WindowData.showErrorType = ScriptableAdventureLayout1WindowData.ShowErrorType.NotEnoughResources;
                    break;
                case EXIT_OUT_OF_RETRY_TURN_REASON_CODE:
                    adventureLayout1WindowData.showErrorType = ScriptableAdventureLayout1WindowData.ShowErrorType.NotEnoughPlayTurn;
                    break;
            }
            
            // Makes the main menu open on this adventure's detail window instead of its default
            // start window, and then leaves the scene.
            var instance = SingletonScriptableObject<MainMenuSceneData>.GetInstance();
            instance.useOverrideStartedWindow = true;
            instance.overrideStartedWindowType = UINameType.AdventureDetailLayout1;
            instance.overrideStartedWindowProperties = new AdventureDetailWindowProperties(AdventureSession.AdventureConfig);
            
            Exit();
        }


        protected override void TrackExit()
        {
            // Posts two tracking events, one for every completion and one for the first
            // completion, each time the session exits.
            APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("all_complete_adventure_mode"));
            APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("first_complete_adventure_mode"));
        }

        /// <summary>
        /// After the availability check, energy is checked only when the play-cost item exists in
        /// the inventory; if it is missing, the check is skipped. Play resources for the next floor
        /// are removed before the server call. On success the floor advances, and the run counts as
        /// a replay when the new floor is at or below the unlocked level, with 1 used when progress
        /// is null.
        /// </summary>
        void AdventureGameResultNextClicked()
        {
            GameBackgroundMusicHandler.StopPlayBackgroundMusic();
            if (!CheckIfCurrentFloorIsAvailable())
            {
                ExitToModeScreen(true, EXIT_RESET_FLOOR_REASON_CODE);
                return;
            }
            var dungeonConfig = DungeonSession.DungeonConfig;
            SavedInventoryItem energyItem;
            if (userInventory.TryGetItem(dungeonConfig.PlayCostItem, out energyItem))
            {
                if (energyItem.count < dungeonConfig.PlayCostItemAmount)
                {
                    ToastNew.Show("Not enough energy.", 1.5f);
                    ExitToModeScreen(true, EXIT_RESET_FLOOR_REASON_CODE);
                    return;
                }
            }

            var additionalConfig = ContentManager.Instance.GetAdventureMode1AdditionalConfig(AdventureSession.AdventureConfig.ID, AdventureSessionState.SelectedFloor + 1);
                
            if (AdventureHelper.RemoveAdventureResource(additionalConfig.PlayResources, additionalConfig.PlayResourceValues, UserInventoryManager.Instance))
            {
                SubmitNewGameAsync(AdventureSessionState.SelectedFloor + 1, () =>
                {
                    var newSelectedFloor = AdventureSessionState.SelectedFloor + 1;
                    AdventureSessionState.SetSelectedFloor(newSelectedFloor);
                    DungeonPlayerSession.SetCurrentDungeonFloor(newSelectedFloor);
                    AdventureSessionState.SetIsPlayAgain(newSelectedFloor <= (dungeonProgress != null ? dungeonProgress.UnlockedLevel : 1));
                    GotoFloor(AdventureSessionState.SelectedFloor);
                }, () =>
                {
                    ExitToModeScreen(false, -1);
                });
            }
            else
            {
                // When resources for the next floor cannot be removed, the player is sent home as
                // if the home button were pressed.
                GameResultBackToHomeClicked();
            }
        }

        /// <summary>
        /// Records the floor and re-initializes data, then clears the in-game window, every unit,
        /// all objects and the local character before showing a loading screen and reloading the
        /// game for that floor.
        /// </summary>
        public override async void GotoFloor(int floor)
        {
            AdventureSessionState.SetSelectedFloor(floor);
            InitializeNecessaryData();
            CloseInGameWindow();
            ObjectManager.RemoveAllAttackableUnit();
            ObjectManager.ClearAll();
            RemoveLocalCharacter();
            DungeonPlayerSession.SetCurrentDungeonFloor(floor);
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.LoadingScreen, new LoadingScreenProperties(true, GenerateLoadingString())));
            await ReloadGameAsync();
        }
        
        private bool CheckIfCurrentFloorIsAvailable()
        {
            // Floor 1 is always available. Without an adventure config no floor is available;
            // otherwise the game view model decides.
            if (AdventureSessionState.SelectedFloor == 1) return true;
            if (adventureConfig == null) return false;
            return GameViewModel.IsAvailableAdventureDungeon(adventureConfig);
        }

        /// <summary>
        /// Uses the same availability and energy checks as the next flow, then branches on unlock
        /// state. A floor above the unlocked level, such as floor 4 with UnlockedLevel 3, is a
        /// first-clear attempt that needs only resources and sets play-again to false. An unlocked
        /// floor also needs a remaining play count and sets play-again to true.
        /// </summary>
        protected override void GameResultRetryClicked()
        {
            GameBackgroundMusicHandler.StopPlayBackgroundMusic();
            if (!CheckIfCurrentFloorIsAvailable())
            {
                ExitToModeScreen(true, EXIT_RESET_FLOOR_REASON_CODE);
                return;
            }
            var dungeonConfig = DungeonSession.DungeonConfig;
            SavedInventoryItem energyItem;
            if (userInventory.TryGetItem(dungeonConfig.PlayCostItem, out energyItem))
            {
                if (energyItem.count < dungeonConfig.PlayCostItemAmount)
                {
                    ToastNew.Show("Not enough energy.", 1.5f);
                    ExitToModeScreen(true, EXIT_RESET_FLOOR_REASON_CODE);
                    return;
                }
            }
            
            var selectionFloor = AdventureSessionState.SelectedFloor;
            var unlockedFloor = dungeonProgress != null ? dungeonProgress.UnlockedLevel : 1;
            if (selectionFloor > unlockedFloor)
            {
                Debug.Log("retry flow: level chưa unlock");
                // Resources are removed locally before the new game is posted. If the resources
                // cannot be removed, the player exits with the out-of-resource reason.
                var additionalConfig = ContentManager.Instance.GetAdventureMode1AdditionalConfig(AdventureSession.AdventureConfig.ID, AdventureSessionState.SelectedFloor);
                if (AdventureHelper.RemoveAdventureResource(additionalConfig.PlayResources, additionalConfig.PlayResourceValues, UserInventoryManager.Instance))
                {
                    Debug.Log("retry flow: đủ resource & chơi lại");
                    SubmitNewGameAsync(AdventureSessionState.SelectedFloor, () =>
                    {
                        AdventureSessionState.SetIsPlayAgain(false);
                        GotoFloor(AdventureSessionState.SelectedFloor);
                    }, () =>
                    {
                        ExitToModeScreen(false, -1);
                    });
                }
                else
                {
                    Debug.Log("retry flow: không đủ resource & về màn hình mode 1");
                    ExitToModeScreen(true, EXIT_OUT_OF_RESOURCE_REASON_CODE);
                }
            }
            else
            {
                Debug.Log("retry flow: level đã unlock");
                // With no plays left the player is sent home through the normal home path rather
                // than an error exit.
                var playCount = AdventureHelper.CalculateCurrentPlayCount(AdventureSession.AdventureConfig, dungeonProgress);
                Debug.Log("retry flow: kiểm tra số lần retry còn lại");
                if (playCount <= 0)
                {
                    Debug.Log("retry flow: không đủ số lần retry & về lại màn hình mode 1");
                    // not enough turn
                    GameResultBackToHomeClicked();
                }
                else
                {
                    Debug.Log("retry flow: kiểm tra resource");
                    var additionalConfig =
                        ContentManager.Instance.GetAdventureMode1AdditionalConfig(AdventureSession.AdventureConfig.ID,
                            AdventureSessionState.SelectedFloor);
                    if (AdventureHelper.RemoveAdventureResource(additionalConfig.PlayResources,
                            additionalConfig.PlayResourceValues, UserInventoryManager.Instance))
                    {
                        Debug.Log("retry flow: đủ resource & chơi lại");
                        SubmitNewGameAsync(AdventureSessionState.SelectedFloor, () =>
                        {
                            AdventureSessionState.SetIsPlayAgain(true);
                            GotoFloor(AdventureSessionState.SelectedFloor);
                        }, () =>
                        {
                            ExitToModeScreen(false, -1);
                        });
                    }
                    else
                    {
                        Debug.Log("retry flow: không đủ resource & về màn hình mode 1");
                        // not enough resource
                        GameResultBackToHomeClicked();
                    }
                }
            }
        }

        protected override void ChangeStateToLevelCleared()
        {
            // Posts the cleared event with the dungeon config's ID as the campaign, its DungeonID,
            // and the current floor, tagged as adventure mode.
            LevelClearEventData data = new LevelClearEventData
            {
                campaignID = DungeonSession.DungeonConfig.ID,
                floor = DungeonPlayerSession.CurrentDungeonFloor,
                dungeonID = DungeonSession.DungeonConfig.DungeonID,
                gameplayMode = GameplayModes.Adventure,
            };
            APIEventManager.Dispatcher.PostEvent(EventID.GameLevelCleared, data);
        }
        
        /// <summary>
        /// Opens the API loading screen, posts a new game for the floor, then fetches user info and
        /// the monster-defeat list again. It stores the returned game as the selected game before
        /// closing the loading screen, sets the selected dungeon, and runs success last. On any
        /// exception the loading screen is closed and error runs only after the shown error is
        /// dismissed.
        /// </summary>
        private async void SubmitNewGameAsync(int floor, Action success, Action error)
        {
            IDungeonConfig dungeon = ContentManager.Instance.GetDungeonConfig(adventureConfig.DungeonID);
            
            try
            {
                APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.ApiLoadingScreen, new LoadingScreenProperties(false, "", false)));
                DungeonGameModel gameModel = await APIManager.Data.GameViewModel.PostNewGame(adventureConfig.DungeonID, floor);
                await APIManager.Data.VmMyInfo.FetchMyInfo();
                await APIManager.Data.VmMonsterDefeat.VmListMonsterDefeat.Fetch();
                APIManager.Data.GameViewModel.SelectedDungeonGameData = gameModel;
                APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.ApiLoadingScreen));
                APIManager.Data.GameViewModel.SelectedDungeon = dungeon;
                success?.Invoke();
            }
            catch (Exception ex)
            {
                APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.ApiLoadingScreen));
                
                this.ShowException(ex, () =>
                {
                    error?.Invoke();
                });
            }
        }
    }
}
