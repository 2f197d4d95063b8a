/*
 * Defines three assets that carry adventure state between the run and the menus: a running tally
 * of rewards won, the state the layout window shows on return, and the chosen adventure and start
 * floor. The tally merges each batch of id-to-amount rewards by summing amounts per id. Its counts
 * total the amounts, not the number of distinct ids.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    /// Rewards collected during the current adventure run.
    [CreateAssetMenu(fileName = "ScriptableAdventurePlayHistory", menuName = "Collections/GameData/AdventurePlayHistory")]
    public class ScriptableAdventurePlayHistory : ScriptableObject
    {
        /// <summary>
        /// Unity does not serialize a Dictionary auto-property, so the tally lives only in memory
        /// and stays null until the first add.
        /// </summary>
        public Dictionary<int, int> collectedRewardedGameItem { get; set; }
        public Dictionary<int, int> collectedRewardedEquipments { get; set; }

        public void AddGameItem(Dictionary<int, int> items)
        {
            collectedRewardedGameItem = Add(collectedRewardedGameItem, items);
        }

        public void AddEquip(Dictionary<int, int> equipments)
        {
            collectedRewardedEquipments = Add(collectedRewardedEquipments, equipments);
        }

        public int GetGameItemCount()
        {
            // Null-safe: before any add the count is 0, and a tally of {5:2, 7:3} gives 5.
            return collectedRewardedGameItem?.Values.Sum() ?? 0;
        }

        public int GetEquipCount()
        {
            return collectedRewardedEquipments?.Values.Sum() ?? 0;
        }

        private static Dictionary<int, int> Add(Dictionary<int, int> collected, Dictionary<int, int> items)
        {
            // Creates the dictionary on first use, so callers must keep the returned reference, as
            // AddGameItem and AddEquip do.
            collected ??= new Dictionary<int, int>();
            if (items == null) return collected;
            foreach (var item in items)
            {
                collected.TryGetValue(item.Key, out var amount);
                // A missing key reads as 0 through TryGetValue, so {5:2} merged with {5:1, 9:4}
                // becomes {5:3, 9:4}.
                collected[item.Key] = amount + item.Value;
            }
            return collected;
        }
    }

    /// What the adventure layout window shows when the player comes back from a run.
    [CreateAssetMenu(fileName = "ScriptableAdventureLayout1WindowData", menuName = "Collections/GameData/AdventureLayout1WindowData")]
    public class ScriptableAdventureLayout1WindowData : ScriptableObject
    {
        public enum ShowType
        {
            Normal,
            ShowRewards,
            ShowError
        }

        public enum ShowErrorType
        {
            NotEnoughResources,
            NotEnoughPlayTurn
        }

        public ShowType showType;
        public ShowErrorType showErrorType;
        public Dictionary<int, int> collectedGameItemReward;
        public Dictionary<int, int> collectedEquipmentReward;
    }

    /// The adventure and floor the player picked, kept across the scene change into the run.
    [CreateAssetMenu(fileName = "ScriptableAdventureGameData", menuName = "Collections/GameData/AdventureGameData")]
    public class ScriptableAdventureGameData : ScriptableObject
    {
        [field: SerializeField] public int SelectedAdventureID { get; set; }
        [field: SerializeField] public int SelectedStartLevel { get; set; } = 1;
        /// <summary>
        /// Unlike the two properties above, this one has no serialized backing field, so it is
        /// never saved into the asset.
        /// </summary>
        public bool IsPlayAgain { get; set; }
    }
}
