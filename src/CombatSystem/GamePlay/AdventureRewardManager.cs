/*
 * Collects the items and equipment earned when an adventure dungeon floor is cleared and adds them
 * to the play history asset. On the level-cleared event it reads the player's progress for the
 * session's dungeon and decides whether the selected floor is a first clear or a retry. It then
 * takes the reward configs for that floor and sums their item and equipment amounts into per-id
 * totals. Start sets the history's collected reward fields to null, and the event listener is
 * registered in Awake and removed in OnDestroy.
 */
using RenneRen;
using LevelEditor;
using LevelEditor.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class AdventureRewardManager : MonoBehaviour
    {
        [SerializeField] AAdventureSession adventureSession;
        [SerializeField] AAdventureSessionState adventureSessionState;
        [SerializeField] ScriptableAdventurePlayHistory adventurePlayHistory;

        DungeonGameViewModel GameViewModel
        {
            get
            {
                return APIManager.Data.GameViewModel;
            }
        }

        /// <summary>
        /// Refreshed by OnLevelCleared on every clear; it may be null when the player has no
        /// progress for this dungeon.
        /// </summary>
        IDungeonProgress dungoenProgress;

        void Awake()
        {
            APIEventManager.Dispatcher.RegisterListener(EventID.GameLevelCleared, OnLevelCleared);
        }

        void OnDestroy()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.GameLevelCleared, OnLevelCleared);
        }

        private void Start()
        {
            adventurePlayHistory.collectedRewardedGameItem = null;
            adventurePlayHistory.collectedRewardedEquipments = null;
        }



        protected void OnLevelCleared(object obj)
        {
            dungoenProgress = GameViewModel.GetDungeonProgress(adventureSession.AdventureConfig.DungeonID);

            var isFirstReward = false;
            // The first floor not yet unlocked is UnlockedLevel + 1, or 1 when there is no
            // progress. Example: UnlockedLevel 3 gives 4, so clearing floor 4 or higher counts as
            // a first reward and clearing floor 2 counts as a retry.
            var unlockedLevel = dungoenProgress != null ? dungoenProgress.UnlockedLevel + 1 : 1;

            if (adventureSessionState.SelectedFloor >= unlockedLevel)
            {
                isFirstReward = true;
            }
            var rewards = GetRewardAtFloor(adventureSession.AdventureConfig.DungeonID, adventureSessionState.SelectedFloor);
            ReceiveRewards(rewards, isFirstReward);
        }

        /// <summary>
        /// When the floor has no config, nothing is claimed and the history is left untouched.
        /// Otherwise items are claimed before equipment.
        /// </summary>
        protected virtual void ReceiveRewards(IDungeonRewardConfig[] rewards, bool isFirstReward)
        {
            if (rewards.Length == 0)
            {
                return;
            }
            ClaimGameItemReward(rewards, isFirstReward);
            ClaimEquipmentReward(rewards, isFirstReward);
        }

        void ClaimEquipmentReward(IDungeonRewardConfig[] rewards, bool isFirstReward)
        {
            var equipments = GetRewardEquipments(rewards, isFirstReward);
            adventurePlayHistory.AddEquip(equipments);
        }

        void ClaimGameItemReward(IDungeonRewardConfig[] rewards, bool isFirstReward)
        {
            var items = GetRewardItems(rewards, isFirstReward);
            adventurePlayHistory.AddGameItem(items);
        }

        /// <summary>
        /// Sums equipment amounts per id across every reward config, using the first-clear lists or
        /// the retry lists. Ids and values are paired by index, so each values list must be at
        /// least as long as its ids list. Example: ids [5, 5, 8] with values [2, 3, 1] give {5: 5,
        /// 8: 1}.
        /// </summary>
        protected virtual Dictionary<int, int> GetRewardEquipments(IDungeonRewardConfig[] rewards, bool isFirstReward)
        {
            var items = new Dictionary<int, int>();
            // Adds to an existing total for a repeated id instead of calling Add again, which
            // would throw on a duplicate key.
            void AddItemToDictionary(int itemId, int amount)
            {
                if (items.ContainsKey(itemId))
                {
                    items[itemId] += amount;
                }
                else
                {
                    items.Add(itemId, amount);
                }
            }

            foreach (var reward in rewards)
            {
                if (isFirstReward)
                {
                    var ids = reward.FirstRewardEquipments.ToList();
                    var values = reward.FirstRewardEquipmentValues.ToList();
                    for (int i = 0; i < ids.Count(); i++)
                    {
                        AddItemToDictionary(ids[i], values[i]);
                    }
                }
                else
                {
                    var retryIds = reward.RetryRewardEquipments.ToList();
                    var retryValues = reward.RetryRewardEquipmentValues.ToList();
                    for (int i = 0; i < retryIds.Count(); i++)
                    {
                        AddItemToDictionary(retryIds[i], retryValues[i]);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Same accumulation as GetRewardEquipments, but over the game item lists
        /// FirstRewards/FirstRewardValues and RetryRewards/RetryRewardValues.
        /// </summary>
        protected virtual Dictionary<int, int> GetRewardItems(IDungeonRewardConfig[] rewards, bool isFirstReward)
        {
            var items = new Dictionary<int, int>();
            void AddItemToDictionary(int itemId, int amount)
            {
                if (items.ContainsKey(itemId))
                {
                    items[itemId] += amount;
                }
                else
                {
                    items.Add(itemId, amount);
                }
            }

            foreach (var reward in rewards)
            {
                if (isFirstReward)
                {
                    var ids = reward.FirstRewards.ToList();
                    var values = reward.FirstRewardValues.ToList();
                    for (int i = 0; i < ids.Count(); i++)
                    {
                        AddItemToDictionary(ids[i], values[i]);
                    }
                }
                else
                {
                    var retryIds = reward.RetryRewards.ToList();
                    var retryValues = reward.RetryRewardValues.ToList();
                    for (int i = 0; i < retryIds.Count(); i++)
                    {
                        AddItemToDictionary(retryIds[i], retryValues[i]);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Keeps the dungeon's reward configs whose ModeLevel equals the floor; an empty array
        /// means the floor gives nothing.
        /// </summary>
        protected virtual IDungeonRewardConfig[] GetRewardAtFloor(int dungeonID, int floor)
        {
            return APIManager.Data.GameViewModel.GetAllDungeonReward(dungeonID).Where(reward => reward.ModeLevel == floor).ToArray();
        }
    }
}
