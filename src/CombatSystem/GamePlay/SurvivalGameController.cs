/*
 * Runs a survival-style dungeon session on top of the campaign controller. After the map is built
 * it walks the player through three starter buff picks, one window at a time, and then moves to
 * WaitForStart. Buff windows get reroll payment settings fetched from the API, and the IDs of the
 * last shown buffs are kept so a reroll can pass them to the buff pool query. Both game over and
 * success submit the result and open a result window. SurvivalSpawnSystem spawns monsters per
 * wave, scales their stats by wave, and chains timed spawns through cancellation sources that are
 * cancelled when the game reaches End.
 */
using CombatSystem.Core;
using CombatSystem.Data;
using CombatSystem.Network;
using CombatSystem.UI;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using CombatSystem.GamePlay.AI;
using CombatSystem.GamePlay.Skill;
using CombatSystem.Network.SocketIO;
using CombatSystem.Networking;
using CombatSystem.Network.Model.Request;
using CombatSystem.Network.Response;
using CombatSystem.Network.UGCF;
using CombatSystem.Network.ViewModel;
using CombatSystem.Network.Model;
using CombatSystem.PlayerSession;
using DataDefine;
using DataDefine.API;
using Helper.Singleton;
using LevelEditor.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UI.API;
using UniRx;
using Cysharp.Threading.Tasks;


namespace CombatSystem.GamePlay
{
	public class SurvivalGameController : CampaignGameController
	{
		/// <summary>
		/// Starter picks still to make; set to 3 each time SelectStarterBuff is entered and
		/// decremented once per pick.
		/// </summary>
		protected int starterBuffCount;
		/// <summary>
		/// When true, entering SelectStarterBuff skips the picks and goes straight to WaitForStart.
		/// </summary>
		protected bool isSelectedStarterBuff = false;
		/// <summary>
		/// Steps run in order: swap the loading screens, build the map, set up spawning and the
		/// player session, load the floor's game script, let the frame finish, finalize the map,
		/// then start the starter buff picks.
		/// </summary>
		protected override async void ChangeStateToInitialize()
        {
            APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.SceneLoadingScreen));
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.LoadingScreen, new LoadingScreenProperties(showLoadingText: true), false));


            // BuiltMapData is read only after this await, because it is filled by the map build
            // for this dungeon ID and floor.
            await GameMapHandler.InitializeMapAsync(DungeonSession.DungeonConfig.ID, DungeonPlayerSession.CurrentDungeonFloor);
            IMapBuiltData mapData = GameMapHandler.BuiltMapData;

			// Initialize Spawn System and Playe Session
			if (SpawnSystem == null)
				SpawnSystem = campainSpawnSystem;
			SpawnSystem.Init();
            DungeonPlayerSession.Init();
          
            // The game script comes from the built map's floor config, so the map must already be
            // built.
            LoadGameScript(mapData.DungeonFloorConfig.GameScript);

            // Yields until LastPostLateUpdate so the rest of this frame runs before the map build
            // is finalized.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            await FinalizingMapBuildProcess();
            ChangeState(GameStates.SelectStarterBuff);
        }

        /// <summary>
        /// The dungeon config is set from the selected dungeon first, because the buff data is
        /// built from that config.
        /// </summary>
        protected override void InitializeDungeonBuffPool()
        {
            DungeonSession.SetDungeonConfig(APIManager.Data.GameViewModel.SelectedDungeon);
            DungeonSession.InitializeBuffsData(DungeonSession.DungeonConfig, false);
        }

        public override void ChangeState(GameStates nextState)
        {
            // The base transition runs first. Only SelectStarterBuff and WaitForStart get extra
            // handling here.
            base.ChangeState(nextState);

            switch (nextState)
            {
                case GameStates.SelectStarterBuff:
                    ChangeStateToSelectStarterBuff();
                    break;
                case GameStates.WaitForStart:
                    APIEventManager.Dispatcher.PostEvent(EventID.OnShowTimeIngame, null);
                    break;
            }
        }

        protected virtual void ChangeStateToSelectStarterBuff()
        {
            APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.LoadingScreen));
            starterBuffCount = 3;

            // The count has just been set to 3, so only isSelectedStarterBuff decides which branch
            // runs.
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

        protected virtual void ShowStarterPowerUpSelection()
        {
            // Already collected buffs go to the window as the chosen list, and their IDs go to the
            // pool query. The query asks for 3 candidates matching the local player's attack type.
            IDungeonBuffConfig[] chosenBuffs = DungeonPlayerSession.CollectedBuffs.ToArray();
            IEnumerable<int> chosenBuffIds = DungeonPlayerSession.CollectedBuffs.Select((IDungeonBuffConfig buff) => buff.BuffID);
            IEnumerable<IDungeonBuffConfig> availableBuffs = DungeonSession.GetCurrentAvailableBuffs(chosenBuffIds, 3, GameControllerStates.LocalPlayer.CharData.AttackType);

            // Experience needed for the next power-up, based on the power already received. It is
            // shown as the window's maximum level progress.
            float selectedLevelProgress = DungeonSession.GetExperienceNeedForPowerUp(DungeonSession.DungeonConfig, DungeonPlayerSession.PowerReceived);

            IDungeonBuffConfig[] buffArray = availableBuffs.ToArray();
            // The pick callback is OnSlotStarterPowerUpSelected, so each pick returns to the
            // starter loop.
            OpenBuffSelectionWindow(availableBuffs.ToArray(), chosenBuffs, DungeonPlayerSession.CurrentLevel, DungeonPlayerSession.CharacterExpEarned, selectedLevelProgress, OnSlotStarterPowerUpSelected);
            // showedBuff is replaced by the IDs of the buffs just offered, for a later reroll to
            // use.
            showedBuff.Clear();
            foreach (IDungeonBuffConfig buff in buffArray)
            {
                showedBuff.Add(buff.BuffID);
            }
        }

        protected virtual void OnSlotStarterPowerUpSelected(IDungeonBuffConfig buff)
        {
            // The parent buff is looked up before the new buff is added. If one exists, a remove
            // event for it is posted after the add event.
            IDungeonBuffConfig parentBuff = DungeonPlayerSession.GetParentBuff(buff);
            DungeonPlayerSession.AddDungeonBuff(buff);
            // The picked buff is taken out of the session's available buffs as well as added to
            // the player.
            DungeonSession.RemoveBuffAvailable(buff);
            APIEventManager.Dispatcher.PostEvent(EventID.AddDungeonBuff, buff);

            IAttackableUnit localPlayer = GameControllerStates.LocalPlayer;
            if (parentBuff != null)
            {
                APIEventManager.Dispatcher.PostEvent(EventID.RemoveDungeonBuff, parentBuff);
            }
      
            // Trace: the count goes from 3 to 2 and the window reopens, then 2 to 1 and it reopens
            // again, then 1 to 0 and the state becomes WaitForStart. Because the test is != 0,
            // this relies on the count starting above zero.
            starterBuffCount--;
            if (starterBuffCount != 0)
            {
                ShowStarterPowerUpSelection();
                return;
            }
            ChangeState(GameStates.WaitForStart);
        }

        public override async void OpenBuffSelectionWindow(IDungeonBuffConfig[] buffs, IDungeonBuffConfig[] collectedBuffs, int currentLevel, float currentLevelProgress, float currentMaxLevelProgress, Action<IDungeonBuffConfig> selectBuffCallback)
        {
            // The reroll config is fetched by the dungeon's payment config ID as a string. If it
            // comes back null, the window opens without any reroll payment settings.
            RerollConfigModel rerollConfigModel = await APIManager.Data.RerollConfigViewModel.GetConfigById(DungeonSession.DungeonConfig.BuffRerollPaymentConfigID.ToString());
            BuffSelectingWindowPayingConfig rerollPaymentConfig = null;
            if (rerollConfigModel != null)
            {
                // Reroll and ad-watch counts are read per level from rerollSession, so each level
                // keeps its own reroll history.
                rerollPaymentConfig = new BuffSelectingWindowPayingConfig()
                {
                    rerollID = rerollConfigModel.RerollID,
                    adsItemName = rerollConfigModel.AdsItemName,
                    allowAdsReroll = rerollConfigModel.AllowAdsReroll,
                    allowGemReroll = rerollConfigModel.AllowGemReroll,
                    rerollAdPrice = rerollConfigModel.RerollAdPrice,
                    rerolGemPrice = rerollConfigModel.RerolGemPrice,
                    rerollLimit = rerollConfigModel.Limit,
                    currentRerolled = rerollSession.GetRerolledCount(currentLevel),
                    currentWatchAdRerolled = rerollSession.GetWatchAdReroll(currentLevel),
                    OnRerollRequested = OnRerollBuff,
                    OnReqestWatchAd = OnRequestWatchAdReroll
                };
            }
            // Experience is hidden in this window, and the playing character ID comes from the
            // local player.
            BuffSelectingWindowProperties props = new BuffSelectingWindowProperties(buffs, collectedBuffs, currentLevel, currentLevelProgress, currentMaxLevelProgress, showExp: false, selectBuffCallback);
            props.playingCharacterId = GameControllerStates.LocalPlayer.CharData.CharID;
            props.rerollPaymentConfig = rerollPaymentConfig;

            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.BuffSelectingWindow, props));
        }

        /// <summary>
        /// Records one ad-watch reroll against the current level. OnRerollBuff resets this count
        /// for the level.
        /// </summary>
        protected virtual void OnRequestWatchAdReroll()
        {
            rerollSession.AddWatchAdReroll(DungeonPlayerSession.CurrentLevel);
        }

        /// <summary>
        /// Records a reroll for the level, clears its ad count, queries 3 fresh candidates with
        /// showedBuff passed in, and reopens the window with the same pick callback.
        /// </summary>
        protected virtual void OnRerollBuff()
        {
            Debug.Log("Reroll buff");
            rerollSession.AddLevelRerollHistory(DungeonPlayerSession.CurrentLevel);
            rerollSession.ResetWatchAdReroll(DungeonPlayerSession.CurrentLevel);

            IDungeonBuffConfig[] chosenBuffs = DungeonPlayerSession.CollectedBuffs.ToArray();
            IEnumerable<int> chosenBuffIds = DungeonPlayerSession.CollectedBuffs.Select((IDungeonBuffConfig buff) => buff.BuffID);
            IEnumerable<IDungeonBuffConfig> availableBuffs = DungeonSession.GetCurrentAvailableBuffs(chosenBuffIds, 3, GameControllerStates.LocalPlayer.CharData.AttackType, showedBuff);

            float selectedLevelProgress = DungeonSession.GetExperienceNeedForPowerUp(DungeonSession.DungeonConfig, DungeonPlayerSession.PowerReceived);
            // ToArray runs the candidate query before showedBuff is cleared below. After the
            // clear, a second reroll in a row passes an empty list.
            OpenBuffSelectionWindow(availableBuffs.ToArray(), chosenBuffs, DungeonPlayerSession.CurrentLevel, DungeonPlayerSession.CharacterExpEarned, selectedLevelProgress, OnSlotStarterPowerUpSelected);

            showedBuff.Clear();
        }

        /// <summary>
        /// The window gets the character ID, outcome, floors, damage and time. The rewards and
        /// equipment parameters are not passed on, and its last four values are null.
        /// </summary>
        public override void OpenGameResultWindow(bool isGameWon, int floorPassed, float time, float damageGain, RewardGameItemData[] rewards, RewardEquipmentData[] rewardEquipments)
        {
            RacingEventGameResultWindowProperties winProperties = new RacingEventGameResultWindowProperties(CharacterSessionState.CharacterID, isGameWon, floorPassed, damageGain, time, null, null, null, null);
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RacingEventGameResultWindow, winProperties));

        }

        /// <summary>
        /// Shows the API loading screen, posts the end-game event with floor 1, the finish time
        /// cast to int and the selected hero's in-game ID as a string, then hides the loading
        /// screen on success or failure.
        /// </summary>
        protected virtual async void SubmitGameResultAsync(int damage)
        {
            try
            {
                UIPetopiaExtionsion.ShowApiLoadingScreen(this);
                DungeonEventData dungeonEventData = new DungeonEventData();
                dungeonEventData.time = (int)GameRecordController.TimeFinish;
                dungeonEventData.floor = 1;
                dungeonEventData.hero_id = APIManager.Data.VmListHero.SelectedHero.HeroData.ingame_id.ToString();
                int dungeonId = APIManager.Data.GameViewModel.SelectedDungeonGameData.id;

                await APIManager.Data.GameViewModel.PostEndGameEvent(dungeonId, dungeonEventData.floor, dungeonEventData);
                UIPetopiaExtionsion.HideApiLoadingScreen(this);
            }
            catch (Exception ex)
            {
                UIPetopiaExtionsion.HideApiLoadingScreen(this);
                // The error dialog's callback loads the main menu scene with a loading screen.
                UIPetopiaExtionsion.ShowException(this, ex, () =>
                {
                    Singleton<GameSceneManager>.Instance.LoadScene(new SceneLoadParameters
                    {
                        SceneType = SceneNameType.MainMenu,
                        ShowLoadingScreen = true,
                        AutoHideLoadingScreen = true,
                    });
                });
            }
        }

        /// <summary>
        /// Game over and success both go through Endgame.
        /// </summary>
        protected override void ShowGameOver()
        {
            Endgame();
        }

        protected override void ShowGameSuccess()
        {
            Endgame();
        }

        protected virtual void Endgame()
        {
            // The victory track plays for either outcome, and the local player is cleared before
            // the records are read.
            GameBackgroundMusicHandler.PlayGameResultVictoryBackgroundMusic();
            GameControllerStates.SetLocalPlayer(null);

            float damage = GameRecordController.CharacterDamageDeal;
            float time = GameRecordController.TimeFinish;
            float floorPassed = DungeonPlayerSession.CurrentDungeonFloor;

            // The submission is not awaited. The result window opens at once with isGameWon false
            // and zero floors and damage, so only the time is real.
            SubmitGameResultAsync((int)damage);
            OpenGameResultWindow(false, 0, time, 0, null, null);
        }

        /// <summary>
        /// A level only counts as cleared if no monsters remain both now and one second later. Only
        /// then, with ForceSpawnDelay set and no forced death, does it move to the next wave, for
        /// example 2 to 3, and spawn.
        /// </summary>
        protected override async void CheckIsLevelCleared(CancellationToken token, bool isForceDie)
        {
            if (ObjectManager.FindAllGameObjects(TeamId.TeamMonster).Count() > 0)
                return;
            await UniTask.Delay(1000);
            if (ObjectManager.FindAllGameObjects(TeamId.TeamMonster).Count() > 0)
                return;
            IMapBuiltData mapBuiltData = GameMapHandler.BuiltMapData;
            int wave = DungeonPlayerSession.CurrentWave;
            try
            {
                if (mapBuiltData.LevelSceneData.ForceSpawnDelay && !isForceDie)
                {
                    dungeonPlayerSession.SetCurrentWave(++wave);
                    await SpawnSystem.GenerateLevelMonster(mapBuiltData);
                }
            }
            catch (Exception e)
            {
                // Spawn errors are logged and the check ends with no further wave change.
                Debug.LogError(e);
                return;
            }
        }

        /// <summary>
        /// IDs of the buffs most recently offered, which a reroll passes to the buff pool query.
        /// </summary>
        protected List<int> showedBuff = new List<int>();
	}

	public class SurvivalSpawnSystem : CampainSpawnSystem
    {
        protected override void OnGameStateChanged(object obj)
        {
            base.OnGameStateChanged(obj);
            // On End, any pending delayed spawn and timed spawn are cancelled. The
            // null-conditional covers sources that were never created.
            if ((GameStates)obj == GameStates.End)
            {
                delaySpawnEnemyCancel?.Cancel();
                timeSpawnEnemyCancel?.Cancel();
            }
            
        }

        /// <summary>
        /// Waits TimeDelay in scaled delta time. If the wait is cancelled, UniTask throws and
        /// nothing spawns. Trace with MaxWave 5: wave 3 is below 4, so it becomes 4. Wave 4 is not
        /// below 4, so it becomes 5, and wave 5 stays 5.
        /// </summary>
        protected override async Task SpawnEnemyByDelayTime(IMapBuiltData mapBuiltData)
        {
            ILevelSceneData levelSceneData = mapBuiltData.LevelSceneData;
            delaySpawnEnemyCancel = new CancellationTokenSource();
            await UniTask.Delay(levelSceneData.TimeDelay, DelayType.DeltaTime, PlayerLoopTiming.Update, delaySpawnEnemyCancel.Token);
            int maxWave = levelSceneData.MaxWave;
            int wave = playerScenesion.CurrentWave;
            if (wave < maxWave - 1)
            {
                playerScenesion.SetCurrentWave(wave + 1);
            } else
            {
                playerScenesion.SetCurrentWave(maxWave);
            }
         
            // This is not awaited. The spawn may schedule the next delayed spawn itself, which
            // forms a chain until it is cancelled.
            GenerateLevelMonster(mapBuiltData);
        }

        public override async Task GenerateLevelMonster(IMapBuiltData mapBuiltData)
        {
            // No spawning happens unless the controller allows monsters to be created
            // automatically.
            if (!gameController.AutoCreateMonster())
                return;
            try
            {
                // The stat bonus grows with the wave, divided by waveIncrease and multiplied by
                // percentIncrease. With no config the bonus is 0.
                ISurvivalConfig config = ContentManager.Instance.GetSurvivalConfig(1);
                int wave = playerScenesion.CurrentWave;

                float buffStats = 0;
                if (config != null)
                {
                    buffStats = wave / config.waveIncrease * config.percentIncrease;
                }


                this.mapBuiltData = mapBuiltData;
                levelMapData = mapBuiltData.LevelSceneData;
                // Any pending delayed spawn is cancelled first, so only the one scheduled at the
                // end of this spawn stays pending.
                delaySpawnEnemyCancel?.Cancel();
                
                int maxLimitMonster = levelMapData.LimitEnemy;
                // The live monster count and the enemy limit are both passed on, so CreateMonsters
                // can respect the cap.
                int currentMonster = GameSpawnManager.Instance.FindAllGameObjects(TeamId.TeamMonster).Count();
              
                // Spawn areas are chosen for the current wave through the scene's wave loop.
                ISpawnAreaData[] spawnZoneDatas = mapBuiltData.LevelSceneData.GetSpawnAreaByWaveLoop(playerScenesion.CurrentWave);
                await gameController.CreateMonsters(spawnZoneDatas, mapBuiltData.LevelMapConfig.SpawningGroupID, mapBuiltData.DungeonFloorConfig, maxLimitMonster, currentMonster, buffStats);
                // The next timed spawn is scheduled only after the first spawn and only when
                // TimeDelay is positive.
                if (!isFirstSpawn && levelMapData.TimeDelay > 0)
                {
                    SpawnEnemyByDelayTime(mapBuiltData);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
