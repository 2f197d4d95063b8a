/*
 * Expands an item pack's detail records into flat element lists, one for equipment and one for
 * game items. Each list holds one element per rarity and item ID combination.
 */
using System.Collections.Generic;
using Helper;
using UnityEngine;

namespace CombatSystem.Core
{
    public class ItemPack : IItemPack
    {
        public IItemPackData Data { get; set; }
        public List<ElementItemPack> EquipElements { get; set; }
        public List<ElementItemPack> GameItemElements { get; set; }

        public ItemPack(IItemPackData data)
        {
            this.Data = data;
            EquipElements = new List<ElementItemPack>();
            GameItemElements = new List<ElementItemPack>();
            SetElement(EquipElements, this.Data.EquipDetail);
            SetElement(GameItemElements, this.Data.GameItemDetail);
        }

        /// <summary>
        /// GameDataHelper.GetIds parses the three ItemPackDetail fields. The loops build the
        /// rarity-by-ID cross product, rarity outermost, and every element takes the first amount.
        /// Example: IDs [10,11], rarities [1,2], amounts [5] give (10,5,1), (11,5,1), (10,5,2),
        /// (11,5,2).
        /// </summary>
        private void SetElement(List<ElementItemPack> element, ItemPackDetail packDetail)
        {
            var itemIds = GameDataHelper.GetIds(packDetail.ItemIDs);
            var itemAmounts = GameDataHelper.GetIds(packDetail.ItemAmounts);
            var itemRarities = GameDataHelper.GetIds(packDetail.ItemRarities);
            foreach (var itemRarity in itemRarities)
            {
                foreach (var itemId in itemIds)
                {
                    // Needs at least one parsed amount whenever both the ID and rarity lists are
                    // non-empty.
                    var equip = new ElementItemPack { Id = itemId, Amount = itemAmounts[0], Rarity = itemRarity };
                    element.Add(equip);
                }
            }
        }
    }
    public class ElementItemPack
    {
        public int Id;
        public int Amount;
        public int Rarity;
        public int Random;
    }
}
