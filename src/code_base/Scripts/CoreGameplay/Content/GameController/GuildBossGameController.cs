/*
 * Runs the guild boss mode on top of the campaign controller. Initialization builds the map, spawn
 * system, player session and game script, enters the starter-buff state, then overwrites the
 * health of every monster-team unit with the boss values held in the guild data. In the
 * starter-buff state a window offers buffs; each pick adds the buff, takes it out of the available
 * pool and reopens the window until the pick counter reaches zero, then moves to WaitForStart.
 * Rerolls use the showedBuff list filled by the selection path to tell the pool query which IDs
 * were just offered. Game over and success end the same way: the damage dealt is posted for the
 * selected guild boss, and the result window opens only once that post succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CombatSystem.API;
using CombatSystem.Content;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using Behavior.Controller;
using UnityEngine;
using Cysharp.Threading.Tasks.Triggers;
using DG.Tweening;
using static Cysharp.Threading.Tasks.UniTask;


namespace CombatSystem.GamePlay
{
    public class GuildBossGameController : CampaignGameController
    {
        /// <summary>
        /// Number of offers requested per window from GetCurrentAvailableBuffs. It is not the
        /// number of picks, which starterBuffCount tracks.
        /// </summary>
        private const int START_BUFF_COUNT = 3;
        /// <summary>
        /// Starter picks still owed. Each selection decrements it, and reaching 0 moves the game to
        /// WaitForStart.
        /// </summary>
        protected int starterBuffCount;
        /// <summary>
        /// When true, entering the starter-buff state skips the window and goes straight to
        /// WaitForStart.
        /// </summary>
        protected bool isSelectedStarterBuff;
        /// <summary>
        /// Buff IDs offered in the latest starter window. A reroll passes them to the pool query
        /// and then empties the list.
        /// </summary>
        protected List<int> showedBuff = new List<int>();
        /// <summary>
        /// Shortcut to the session's dungeon config. The starter-buff state checks it for null
        /// before doing anything else.
        /// </summary>
        protected LevelEditor.Core.IDungeonConfig bossGuildDungeonConfig
        {
            get
            {
                return DungeonSession.DungeonConfig;
            }
        }
        /// <summary>
        /// Daily ad buffs take effect in this mode only when flagged for guild boss.
        /// </summary>
        protected override bool CheckAdBuffModeAvailable(DailyAdBuffData adbuff)
        {
            return adbuff.AffectGuildBossMode;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. The loading screen opened here stays up
        /// until the starter-buff state closes it.
        /// </summary>
        protected override async void ChangeStateToInitialize()
        {
            APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.SceneLoadingScreen));
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.LoadingScreen,
                new LoadingScreenProperties(true, isShowImage: true)));
            
            // The map for the dungeon and the current floor must finish building before
            // BuiltMapData is read below.
            await GameMapHandler.InitializeMapAsync(DungeonSession.DungeonConfig.ID, DungeonPlayerSession.CurrentDungeonFloor);
            
            LevelEditor.Core.IMapBuiltData builtMapData = GameMapHandler.BuiltMapData;

            // Falls back to the campaign spawn system when no spawn system has been assigned.
            if (SpawnSystem == null)
            {
                SpawnSystem = campainSpawnSystem;
            }
            SpawnSystem.Init();

            DungeonPlayerSession.Init();

            LoadGameScript(builtMapData.DungeonFloorConfig.GameScript);
            
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            
            await FinalizingMapBuildProcess();
            
            // Next state
            ChangeState(GameStates.SelectStarterBuff);

            // Runs after the state change, so the buff window has already been requested when boss
            // health is applied. It relies on the monsters existing once the map build is
            // finalized.
            InitHPBoss();
        }
        /// <summary>
        /// Looks for every monster-team object that is an IAttackableUnit with an HP stat. It sets
        /// that unit's base HP to bossMaxHp and its current HP to bossCurrentHp, then posts the
        /// unit as RegisterBossCharacter. For example, max 1,000,000 with 400,000 left starts the
        /// boss at 40%. Without guild boss data, nothing is changed.
        /// </summary>
        protected virtual void InitHPBoss()
        {
            GuildBossItemModel guildItemModel = APIManager.Data.GuildViewModel.GuildBossData;
            if (guildItemModel == null)
            {
                return;
            }

            List<IGameObject> listBosses = GameSpawnManager.Instance.FindAllGameObjects(TeamId.TeamMonster).ToList();

            foreach (var boss1 in listBosses)
            {
                if (boss1 != null)
                {
                    IAttackableUnit boss = boss1 as IAttackableUnit;
                    if (boss != null)
                    {
                        var stats = boss.Stats.Stats;

                        // Units with no HP stat are left as they are and are not registered as the
                        // boss.
                        if (stats.ContainsKey(StatsName.HP))
                        {
                            stats[StatsName.HP].BaseValue = guildItemModel.bossMaxHp;
                            boss.Stats.CurrentHealthPoint = guildItemModel.bossCurrentHp;
                            APIEventManager.Dispatcher.PostEvent(EventID.RegisterBossCharacter, boss);
                        }
                    }
                }
            }
        }

        protected override void InitializeDungeonBuffPool()
        {
            DungeonSession.SetDungeonConfig(APIManager.Data.GameViewModel.SelectedDungeon);
            DungeonSession.InitializeBuffsData(DungeonSession.DungeonConfig, false);
        }

        /// <summary>
        /// The base class performs the transition. This override only adds entry into starter-buff
        /// selection.
        /// </summary>
        public override void ChangeState(GameStates nextState)
        {
            base.ChangeState(nextState);
            
            if (nextState == GameStates.SelectStarterBuff)
            {
                ChangeStateToSelectStarterBuff();
            }
        }
        
        /// <summary>
        /// With a null config it only logs and returns, and the loading screen posted during
        /// initialization stays open.
        /// </summary>
        protected virtual void ChangeStateToSelectStarterBuff()
        {
            if(bossGuildDungeonConfig == null)
            {
                UnityEngine.Debug.Log("GUILD BOSS CONFIG NULL");
                return;
            }
            APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.LoadingScreen));

            // The pick counter is reset to 3 each time this state is entered.
            starterBuffCount = 3; 
            
            if (starterBuffCount > 0 && !isSelectedStarterBuff)
            {
                // Close all other window first
                APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.InGameWindow));
                ShowStarterPowerUpSelection();
            }
            else
            {
                ChangeState(GameStates.WaitForStart);
            }
        }

        /// <summary>
        /// Offers are drawn from the pool given the already collected buff IDs, up to
        /// START_BUFF_COUNT, and the local player's attack type. The progress bar maximum is the
        /// experience needed for the next power-up. The offered IDs are recorded after the window
        /// is requested, so a reroll from that window can pass them on.
        /// </summary>
        protected virtual void ShowStarterPowerUpSelection()
        {
            var collectedBuffs = DungeonPlayerSession.CollectedBuffs.ToArray(); // Lấy toàn bộ buff đã chọn trước đó
            var collectedBuffIDs = DungeonPlayerSession.CollectedBuffs.Select(buff => buff.BuffID); // Lấy ID Buff đã chọn trước đó
            var buffs = DungeonSession.GetCurrentAvailableBuffs(collectedBuffIDs, START_BUFF_COUNT, GameControllerStates.LocalPlayer.CharData.AttackType); // Lấy Buff hiện tại đã random (vv)
            float maxLevelProgress = DungeonSession.GetExperienceNeedForPowerUp(DungeonSession.DungeonConfig, DungeonPlayerSession.PowerReceived);
            
            var curBuff = buffs.ToArray();
            OpenBuffSelectionWindow(buffs.ToArray(), collectedBuffs, DungeonPlayerSession.CurrentLevel, 
                DungeonPlayerSession.CharacterExpEarned, maxLevelProgress, OnSlotStarterPowerUpSelected);

            showedBuff.Clear();
            foreach (IDungeonBuffConfig buff in curBuff)
            {
                showedBuff.Add(buff.BuffID);
            }
        }

        /// <summary>
        /// The parent buff is looked up before the new buff is added. If one exists, a
        /// RemoveDungeonBuff event follows the AddDungeonBuff event. With 3 picks owed, the counter
        /// goes 2, 1, 0, and the third pick starts WaitForStart instead of reopening the window.
        /// </summary>
        protected virtual void OnSlotStarterPowerUpSelected(IDungeonBuffConfig buff)
        {
            var parentBuff = DungeonPlayerSession.GetParentBuff(buff);
            
            DungeonPlayerSession.AddDungeonBuff(buff);
            DungeonSession.RemoveBuffAvailable(buff);
            APIEventManager.Dispatcher.PostEvent(EventID.AddDungeonBuff, buff);
            var characterGameController = GameControllerStates.LocalPlayer;

            if(parentBuff != null)
            {
                APIEventManager.Dispatcher.PostEvent(EventID.RemoveDungeonBuff, parentBuff);
            }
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

        /// <summary>
        /// Declared async void. It awaits the reroll payment config found by the dungeon's
        /// BuffRerollPaymentConfigID as a string. When none is found, the window opens with a null
        /// payment config. Reroll and ad counts are read per current level from rerollSession.
        /// </summary>
        public override async void OpenBuffSelectionWindow(IDungeonBuffConfig[] buffs, IDungeonBuffConfig[] collectedBuffs, int currentLevel, float currentLevelProgress, float currentMaxLevelProgress, Action<IDungeonBuffConfig> selectBuffCallback)
        {
            var config = await APIManager.Data.RerollConfigViewModel.GetConfigById(DungeonSession.DungeonConfig.BuffRerollPaymentConfigID.ToString());
            BuffSelectingWindowPayingConfig subConfig = null;
            if(config != null)
            {
                subConfig = new BuffSelectingWindowPayingConfig()
                {
                    rerollID = config.RerollID,
                    adsItemName = config.AdsItemName,
                    allowAdsReroll = config.AllowAdsReroll,
                    allowGemReroll = config.AllowGemReroll,
                    rerollAdPrice = config.RerollAdPrice,
                    rerolGemPrice = config.RerolGemPrice,
                    rerollLimit = config.RerollLimit,
                    currentRerolled = rerollSession.GetRerolledCount(currentLevel),
                    currentWatchAdRerolled = rerollSession.GetWatchAdReroll(currentLevel),
                    OnRerollRequested = OnRerollBuff,
                    OnReqestWatchAd = OnRequestWatchAdReroll
                };
            }

            var properties = new BuffSelectingWindowProperties(buffs, collectedBuffs, currentLevel, currentLevelProgress, currentMaxLevelProgress, false, selectBuffCallback);
            properties.playingCharacterId = GameControllerStates.LocalPlayer.CharData.CharID;
            properties.rerollPaymentConfig = subConfig;
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.BuffSelectingWindow, properties));
        }

        /// <summary>
        /// Counts one watched ad toward rerolling at the current level.
        /// </summary>
        protected virtual void OnRequestWatchAdReroll()
        {
            rerollSession.AddWatchAdReroll(DungeonPlayerSession.CurrentLevel);
        }

        /// <summary>
        /// Records a reroll for the current level and resets that level's ad count. It then draws
        /// fresh offers, passing showedBuff to the query, and reopens the window with the same
        /// starter pick callback. showedBuff is emptied afterwards, so a second reroll in a row
        /// passes an empty list.
        /// </summary>
        protected virtual void OnRerollBuff()
        {
            UnityEngine.Debug.Log("Reroll buff");
            rerollSession.AddLevelRerollHistory(DungeonPlayerSession.CurrentLevel);
            rerollSession.ResetWatchAdReroll(DungeonPlayerSession.CurrentLevel);
            
            var collectedBuffs = DungeonPlayerSession.CollectedBuffs.ToArray(); // Lấy toàn bộ buff đã chọn trước đó
            var collectedBuffIDs = DungeonPlayerSession.CollectedBuffs.Select(buff => buff.BuffID); // Lấy ID Buff đã chọn trước đó
            var buffs = DungeonSession.GetCurrentAvailableBuffs(collectedBuffIDs, START_BUFF_COUNT, GameControllerStates.LocalPlayer.CharData.AttackType, showedBuff); // Lấy Buff hiện tại đã random (vv)
            float maxLevelProgress = DungeonSession.GetExperienceNeedForPowerUp(DungeonSession.DungeonConfig, DungeonPlayerSession.PowerReceived);

            OpenBuffSelectionWindow(buffs.ToArray(), collectedBuffs, DungeonPlayerSession.CurrentLevel,
                DungeonPlayerSession.CharacterExpEarned, maxLevelProgress, OnSlotStarterPowerUpSelected);

            showedBuff.Clear();
        }

        /// <summary>
        /// Ignores isGameWon and always passes true as the second window flag, along with the
        /// character ID, floors, damage, time and rewards.
        /// </summary>
        public override void OpenGameResultWindow(bool isGameWon, int floorPassed, float time, float damageGain, RewardGameItemData[] rewards, RewardEquipmentData[] rewardEquipments)
        {
            var properties = new BossGuildGameResultWindowProperties(CharacterSessionState.CharacterID, true, floorPassed, damageGain, time, rewards, rewardEquipments);
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.GameResultWindow, properties));
        }
        
        /// <summary>
        /// Shows the API loading screen, posts the damage for the selected guild boss, hides the
        /// screen, and only then invokes success. On any exception the screen is hidden and an
        /// error is shown. Its action waits one second and calls this method again with the same
        /// damage and callback.
        /// </summary>
        protected virtual async Task SubmitGameResultAsync(int damage, Action success = null)
        {
            try
            {
                this.ShowApiLoadingScreen();
                var bossGuildId = APIManager.Data.GuildViewModel.SelectedGuildBossItemModel.id;
                await APIManager.Data.GuildViewModel.PostEndGameBossGuild(bossGuildId, damage);
                this.HideApiLoadingScreen();
                success?.Invoke();
            }
            catch(System.Exception err)
            {
                this.HideApiLoadingScreen();
                this.ShowException(err, async () =>
                {
                    await UniTask.Delay(1000);
                    SubmitGameResultAsync(damage ,success);
                });
            }
        }

        protected override void ShowGameOver()
        {
            Endgame();
        }

        protected override void ShowGameSuccess()
        {
            Endgame();
        }

        /// <summary>
        /// Plays the victory music for both outcomes and clears the local player. The float damage
        /// is truncated to int for the post, so 1234.9 becomes 1234, while the window receives the
        /// unrounded value.
        /// </summary>
        protected virtual void Endgame()
        {
            GameBackgroundMusicHandler.PlayGameResultVictoryBackgroundMusic();
            GameControllerStates.SetLocalPlayer(null);
            
            var damageGain = GameRecordController.CharacterDamageDeal;
            
            SubmitGameResultAsync((int)damageGain, success: () =>
            {
                OpenGameResultWindow(true, 0, 0, damageGain, null, null);
            });
        }

        /// <summary>
        /// Exit is called only from the success callback, after the damage post has gone through.
        /// </summary>
        public override async void ForceExit()
        {
            var damageGain = GameRecordController.CharacterDamageDeal;
            await SubmitGameResultAsync((int)damageGain, () => Exit());
        }
    }
}
