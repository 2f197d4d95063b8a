/*
 * Runs the challenge-adventure variant of a campaign run. It reads the current challenge config
 * from the game view model on every access. It applies the challenge's debuffs when the game
 * enters WaitForStart, and it ends the run as a loss once the recorded time reaches the
 * challenge's Time win condition. At the end it posts the result and fetches the player's rank,
 * keeping both so OpenGameResultWindow can show server rewards and rank. Retry spends energy by
 * starting a new server game first, and going home reopens the adventure detail layout with the
 * config cached in InitializeDungeonBuffPool.
 */
using System;

namespace CombatSystem.GamePlay
{
    using CombatSystem.Content;
    using CombatSystem.Core;
    using Cysharp.Threading.Tasks;
    using LevelEditor.Content.Scriptable;
    using LevelEditor.Core;
    using System.Linq;
    using System.Threading.Tasks;
    using UnityEngine;

    public class AdventureMode2GameplayController : CampaignGameController
    {
        /// <summary>
        /// Server response from the end-game post. It stays null until SubmitGameResultAsync
        /// succeeds, and while null the result window uses only the reward arrays passed in.
        /// </summary>
        private AdventureV2EndgameModel endgameModel = null;
        /// <summary>
        /// Rank shown in the result window. It starts at 1 and becomes -1 when the rank request
        /// returns null.
        /// </summary>
        public int Rank = 1;

        /// <summary>
        /// Looked up by the challenge's adventure_id during buff pool setup, and later passed to
        /// the adventure detail window on the way home.
        /// </summary>
        private IAdventureConfig adventureConfig = null;

        /// <summary>
        /// Read anew from the game view model on each access, so it follows any reassignment there.
        /// ValidateData treats null as no active challenge.
        /// </summary>
        private IChallengeAdventureConfig config
        {
            get
            {
                return APIManager.Data.GameViewModel.ChallengeAdventureConfig;
            }
        }

        protected override void InitializeDungeonBuffPool()
        {
            base.InitializeDungeonBuffPool();
            // Relies on config being non-null here. The result is kept for
            // GameResultBackToHomeClicked.
            this.adventureConfig = APIManager.Data.GameViewModel.GetAdventureConfig(config.adventure_id);
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            if (!this.ValidateData())
                return;

            // Despite its name this holds the elapsed run time from the record controller, which
            // is compared against the time limit below.
            var dmgDeal = GameRecordController.TimeFinish;

            IChallengeWinConfig winConfig = null;
            // The loop does not break, so if several conditions have type Time the last one wins.
            // If there are none, winConfig stays null and no time limit is enforced.
            foreach (var item in config.Challenge_win_conditions)
            {
                if (string.Compare(item.type, "Time") == 0)
                    winConfig = item;
            }

            if (winConfig == null) return;
            
            // The time limit ends the run as a defeat. With amount 120 and an elapsed time of
            // 120.4 the check passes and LoseGame is called; the check runs again every frame.
            if (dmgDeal >= winConfig.amount)
            {
                LoseGame();
            }
        }

        public override void ChangeState(GameStates gamestates)
        {
            base.ChangeState(gamestates);
            // Tells listeners to show the in-game timer once the run is waiting to start.
            if (gamestates == GameStates.WaitForStart)
                APIEventManager.Dispatcher.PostEvent(EventID.OnShowTimeIngame, null);
        }

        protected override void ChangeStateToWaitForStart()
        {
            base.ChangeStateToWaitForStart();
            // Spell locks and buffs are applied after the base transition, using the spells and
            // enemies present at that moment.
            this.LockSpell();
            this.Buff();
        }

        protected override async Task SubmitGameResultAsync(int highestFloor)
        {
            // Runs before the try block, so an exception here is not caught by the handler below.
            FarmStatusHelper.ExportProducts();
            try
            {
                this.ShowApiLoadingScreen();

                var dungeonId = APIManager.Data.GameViewModel.SelectedDungeonGameData.id;
                var heroId = APIManager.Data.VmListHero.SelectedHero.HeroData.id;

                // The elapsed time is truncated by the int cast, so 95.8 is sent as 95.
                var endgameResponse = await APIManager.Data.GameViewModel.PostEndGameAdventureV2(dungeonId, heroId, (int)GameRecordController.TimeFinish);
                // The rank is requested only after the end-game post has completed.
                var rank = await APIManager.Data.GameViewModel.GetAdventureV2UserRank(this.config.challenge_id);
                this.Rank = rank != null ? rank.rank : -1;

                this.endgameModel = endgameResponse;

                this.HideApiLoadingScreen();
            }
            catch (Exception ex)
            {
                this.HideApiLoadingScreen();
                // On any failure the player is sent to the main menu once the error dialog invokes
                // this callback.
                this.ShowException(ex, () =>
                {
                    GameSceneManager.Instance.LoadScene(
                        new SceneLoadParameters()
                        {
                            SceneType = SceneNameType.MainMenu,
                            ShowLoadingScreen = true,
                            AutoHideLoadingScreen = true
                        }
                    );
                });
            }
        }

        protected override async void GameResultRetryClicked()
        {
            var dungeonConfig = this.DungeonSession.DungeonConfig;
            // Set before the energy check, so it stays true even when the retry ends in Exit.
            isRetry = true;

            SavedInventoryItem item = null;
            // Retry costs PlayCostItemAmount of the dungeon's PlayCostItem. With a cost of 5 and 4
            // in the inventory, the toast is shown and the game exits after 750 ms; a missing item
            // takes the same path.
            if (userInventory.TryGetItem(dungeonConfig.PlayCostItem, out item))
            {
                if (item.count >= dungeonConfig.PlayCostItemAmount)
                {
                    SubmitNewGameAsync(() =>
                    {
                        Retry();
                    },
                    () =>
                    {
                        Exit();
                    });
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
        /// Starts a new server game for the current challenge, refreshes user info, then updates
        /// the selected dungeon data before calling success. The error callback runs after the
        /// exception dialog.
        /// </summary>
        protected async void SubmitNewGameAsync(System.Action success, System.Action error)
        {
            try
            {
                this.ShowApiLoadingScreen();
                int heroId = APIManager.Data.VmListHero.SelectedHero.HeroData.id;
                var data = await APIManager.Data.GameViewModel.PostNewGameAdventureV2(this.config.challenge_id, heroId);
                await APIManager.Data.VmMyInfo.FetchMyInfo();

                APIManager.Data.GameViewModel.SelectedDungeonGameData = data;

                this.HideApiLoadingScreen();


                // This local config is the dungeon config, while this.config still reads the
                // challenge config from the view model.
                var config = APIManager.Data.GameViewModel.GetDungeonConfigById(this.config.dungeon_id);
                APIManager.Data.GameViewModel.SelectedDungeon = config;
                APIManager.Data.GameViewModel.ChallengeAdventureConfig = this.config;

                success?.Invoke();
            }
            catch (Exception ex)
            {
                // Closes the loading screen through an event instead of calling
                // HideApiLoadingScreen.
                APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.ApiLoadingScreen));
                this.ShowException(ex, () =>
                {
                    error?.Invoke();
                });
            }
        }

        public override void OpenGameResultWindow(bool isGameWon, int floorPassed, float time, float damageGain,
            RewardGameItemData[] rewards, RewardEquipmentData[] rewardEquipments)
        {
            var properties = new AdventureV2GameResultWindowProperties(CharacterSessionState.CharacterID,
                isGameWon, floorPassed, damageGain,
                time, rewards, rewardEquipments, null, null, null)
            {
                retryCallback = GameResultRetryClicked,
                goToHomeCallback = GameResultBackToHomeClicked,
                goToUpgradeHeroCallback = GameResultGoToUpgradeHeroClicked
            };

            // The challenge number is the second space-separated word of the name, so "Challenge
            // 7" gives 7. With fewer than two words, or a non-numeric second word, challengeId
            // keeps its constructor value.
            var arr = config.name.Split(' ');
            if (arr.Length >= 2 && int.TryParse(arr[1], out var numb))
            {
                properties.challengeId = numb;
            }
            properties.rank = this.Rank;

            // Server drops replace the passed-in reward arrays only when their lists are
            // non-empty. An id unknown to ContentManager leaves its slot null.
            if (endgameModel != null)
            {
                var itemDrops = endgameModel.reward_drop.item_drop;
                var equipmentDrops = endgameModel.reward_drop.equipment_drop;
                if (itemDrops.Count > 0)
                {
                    properties.rewardedItems = new RewardGameItemData[itemDrops.Count];
                    for (int i = 0; i < itemDrops.Count; i++)
                    {
                        var drop = itemDrops[i];
                        var gameItem = ContentManager.Instance.GetGameItem(drop.item_id);
                        if (gameItem != null)
                        {
                            properties.rewardedItems[i] = new RewardGameItemData(gameItem, drop.amount);
                        }
                    }
                }

                if (equipmentDrops.Count > 0)
                {
                    properties.rewardedEquipments = new RewardEquipmentData[equipmentDrops.Count];
                    for (int i = 0; i < equipmentDrops.Count; i++)
                    {
                        var drop = equipmentDrops[i];
                        var equipment = ContentManager.Instance.GetEquipmentData(drop.item_id);
                        if (equipment != null)
                        {
                            properties.rewardedEquipments[i] = new RewardEquipmentData(equipment, drop.item_rarity);
                        }
                    }
                }
            }

            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.AdventureGameResultWindow, properties, false, false));
        }

        protected override async void GameResultBackToHomeClicked()
        {
            try
            {
                this.ShowApiLoadingScreen();
                // Refreshes adventure user data, then sets the main menu to open
                // AdventureDetailLayout2 for the cached adventure config when it loads.
                await APIManager.Data.GameViewModel.FetchAdventureV2UserData();
                this.HideApiLoadingScreen();

                var scene = SingletonScriptableObject<MainMenuSceneData>.GetInstance();
                scene.useOverrideStartedWindow = true;
                scene.overrideStartedWindowType = UINameType.AdventureDetailLayout2;
                scene.overrideStartedWindowProperties = new AdventureDetailWindowProperties(this.adventureConfig);
                base.GameResultBackToHomeClicked();
            }
            catch (Exception ex)
            {
                // If the refresh fails, the menu override is not set here and the player goes home
                // through the base handler.
                this.HideApiLoadingScreen();
                base.GameResultBackToHomeClicked();
            }
        }

        public override void ForceExit() => this.Exit();

        protected override async void ShowGameOver()
        {
            GameBackgroundMusicHandler.PlayGameResultDefeatBackgroundMusic();
            // Waits endGameDelay at the end of the frame's late update before reading the final
            // stats.
            await UniTask.Delay(this.endGameDelay, delayTiming: PlayerLoopTiming.LastPostLateUpdate);
            var time = this.GameRecordController.TimeFinish;
            var dmgDeal = this.GameRecordController.CharacterDamageDeal;
            var floorPassed = this.DungeonPlayerSession.CurrentDungeonFloor;

            // Reward arrays are null here; OpenGameResultWindow fills them from endgameModel when
            // the server returned drops.
            this.OpenGameResultWindow(false, floorPassed, time, dmgDeal, null, null);
        }

        /// <summary>
        /// Locks the spells named by each debuff's hero_skill through OnLockSpell.
        /// </summary>
        private void LockSpell()
        {
            if (!this.ValidateData())
                return;

            var dicts = GameControllerStates.LocalPlayer.Spells;
            foreach (var item in config.Challenge_debuff)
            {
                var heroSkill = item.hero_skill;

                switch (heroSkill)
                {
                    // All locks every spell except the one in the normal attack slot.
                    case "All":
                        foreach (var spell in dicts)
                        {
                            if (spell.Value.SpellData.SpellSlotType == SpellSlotType.NormalAttackSlot)
                                continue;
                            OnLockSpell(spell.Value, true);
                        }

                        break;
                    // A digit picks the spell at that position in the Spells enumeration counting
                    // from zero, so 1 is the second entry. Any other hero_skill value is ignored.
                    case "1":
                        {
                            var spell = dicts.ElementAt(1);
                            OnLockSpell(spell.Value, true);
                        }
                        break;
                    case "2":
                        {
                            var spell = dicts.ElementAt(2);
                            OnLockSpell(spell.Value, true);
                        }
                        break;
                    case "3":
                        {
                            var spell = dicts.ElementAt(3);
                            OnLockSpell(spell.Value, true);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// For each debuff entry, a positive debuff id is applied to the player and a positive buff
        /// id to every TeamB unit present now. Ids of zero or less are skipped.
        /// </summary>
        private void Buff()
        {
            if (!this.ValidateData())
                return;

            var effectTargets = config.Challenge_debuff;
            var player = GameControllerStates.LocalPlayer;
            foreach (var item in effectTargets)
            {
                var buffOnPlayer = item.GetDebuffId();
                if (buffOnPlayer > 0)
                {
                    // The player is both the source and the target of the buff.
                    player.CharacterBuff.AddBuff(buffOnPlayer, player, player);
                }

                var buffOnEnemy = item.GetBuffId();
                if (buffOnEnemy > 0)
                {
                    // Only objects that implement IAttackableUnit are buffed, and each unit is its
                    // own source.
                    var enemies = ObjectManager.FindAllGameObjects(TeamId.TeamB);
                    foreach (var enemy in enemies)
                    {
                        if (enemy is not IAttackableUnit unit)
                            continue;
                        unit.CharacterBuff.AddBuff(buffOnEnemy, unit, unit);
                    }
                }
            }
        }

        private bool ValidateData()
        {
            if (config == null)
                return false;

            return true;
        }

        /// <summary>
        /// Only posts SpellLockByDebuff with the spell and flag; listeners carry out the lock
        /// itself.
        /// </summary>
        internal static void OnLockSpell(ISpell spell, bool isLock)
        {
            APIEventManager.Dispatcher.PostEvent(EventID.SpellLockByDebuff, (spell, isLock));
        }
    }
}
