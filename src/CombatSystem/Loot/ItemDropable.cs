/*
 * Decides whether a stackable item drops, which item and how many. InitData turns the data's
 * parallel id, limit and percent lists into ItemDropPercent entries and sums their limits into
 * TotalAmountCanDrop. Drop calls CanDrop to roll an entry into CurItemDrop and then rolls an
 * amount. It clamps that amount against both the overall cap and the entry's own limit, reports it
 * through OnDrop and updates both counters.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using UnityEngine;

namespace CombatSystem.Core
{
    public class ItemDropable : IItemDropable
    {
        public Action<int, object> OnDrop { get; set; }
        public Action OnClaim { get; set; }

        public IItemDropableData Data { get; set; }

        public int CurDropAmount;
        public int TotalAmountCanDrop;
        private List<ItemDropPercent> ItemDropPercents { get; set; }
        private ItemDropPercent CurItemDrop;
        /// <summary>
        /// Units dropped so far per entry, keyed by entry instance; an absent key reads as zero
        /// through TryGetValue.
        /// </summary>
        private Dictionary<ItemDropPercent, int> droppedPerItem = new Dictionary<ItemDropPercent, int>();
        private ContentManager content { get => ContentManager.Instance; }
        private ICampaignGameplayController gameController => GameController.Instance as CampaignGameController;

        public bool CanDrop()
        {
            if (this.Data == null) { return false; }
            var canDropLevel = gameController.DungeonPlayerSession.CurrentDungeonFloor >= Data.MinLevelDrop;
            // Rolled on every call, even when the floor check fails, replacing CurItemDrop each
            // time.
            CurItemDrop = GetItemDrop();
            var canDrop = CurItemDrop != null;
            return canDropLevel &
                canDrop &
                CurDropAmount < TotalAmountCanDrop;
        }

        public void Claim()
        {
            OnClaim?.Invoke();
        }

        public void Drop()
        {
            if (!CanDrop())
            {
                return;
            }

            int itemDropped;
            droppedPerItem.TryGetValue(CurItemDrop, out itemDropped);
            if (itemDropped >= CurItemDrop.LimitAmount)
            {
                return;
            }

            // Unity's integer Range excludes its upper bound, so the +1 makes Max reachable.
            int amount = UnityEngine.Random.Range(Data.Min, Data.Max + 1);
            // The amount is clamped first to what the overall cap allows, then to what the entry
            // has left. Example: a roll of 5 with CurDropAmount 8 of 10 becomes 2; if the entry's
            // limit is 4 with 3 already dropped, it becomes 1.
            if (amount + CurDropAmount > TotalAmountCanDrop)
            {
                amount = TotalAmountCanDrop - CurDropAmount;
            }
            if (amount + itemDropped > CurItemDrop.LimitAmount)
            {
                amount = CurItemDrop.LimitAmount - itemDropped;
            }
            
            // The payload is a tuple of the item data and the same amount.
            OnDrop?.Invoke(amount, GetDropDataAmount(amount));
            CurDropAmount += amount;
            droppedPerItem[CurItemDrop] = itemDropped + amount;
        }

        public void InitTotalMob(int totalMob)
        {

        }

        public void InitData(IItemDropableData data)
        {
            Data = data;
            var itemIDs = GameDataHelper.GetIds(this.Data.ItemIds);
            var limitAmounts = GameDataHelper.GetIds(this.Data.LimitAmounts);
            var dropPercents = GameDataHelper.GetIds(this.Data.DropPercents);
            // Unlike EquipDropable, this rebuilds the entry list on every call.
            ItemDropPercents = new List<ItemDropPercent>();
            for (int i = 0; i < itemIDs.Count; i++)
            {
                ItemDropPercent item = new ItemDropPercent();
                item.Id = itemIDs[i];
                // A position missing from a shorter list leaves that entry's limit or percent at
                // 0.
                if (i < limitAmounts.Count)
                {
                    item.LimitAmount = limitAmounts[i];
                }
                if (i < dropPercents.Count)
                {
                    item.DropPercent = dropPercents[i];
                }
                ItemDropPercents.Add(item);
            }

            TotalAmountCanDrop = 0;
            foreach (var item in ItemDropPercents)
            {
                TotalAmountCanDrop += item.LimitAmount;
            }
        }

        private IGameItem GetDropData(int id)
        {
            var data = content.GetGameItem(id);
            return data;
        }
        private ValueTuple<IGameItem, int> GetDropDataAmount(int amount)
        {
            if (CurItemDrop == null)
            {
                // Reached only when no entry is rolled; Drop calls this only after CanDrop
                // succeeds.
                return default;
            }
            return new ValueTuple<IGameItem, int>(GetDropData(CurItemDrop.Id), amount);
        }

        private ItemDropPercent GetItemDrop()
        {
            // The first entry whose independent roll passes wins; a DropPercent of 100 always
            // passes.
            foreach (var item in ItemDropPercents)
            {
                if (UnityEngine.Random.value <= item.DropPercent / 100f)
                {
                    return item;
                }
            }
            return null;
        }
    }

    [System.Serializable]
    public class ItemDropPercent
    {
        public int Id;
        public int LimitAmount;
        public int DropPercent;
    }
}
