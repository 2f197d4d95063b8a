/*
 * Hands out a fixed list of item drops across a run's mobs. It follows the same rule as
 * EquipDropableServer: a 50 percent chance per killed mob, and a flush of every remaining item on
 * the TotalMob-th Drop. Each event reports 1 and a tuple of the game item and its amount.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Core
{
    public class ItemDropableServer : IItemDropable
    {
        public int TotalMob = 0;
        public int DropCount = 0;
        public int CurDrop = 0;
        private List<ItemDrop> itemDrops;

        public Action<int, object> OnDrop { get; set; }
        public Action OnClaim { get; set; }

        public IItemDropableData Data { get; set; }

        public ItemDropableServer(List<ItemDrop> itemDrops)
        {
            this.itemDrops = itemDrops;
        }

        public bool CanDrop()
        {
            bool valid = UnityEngine.Random.value <= 0.5f;
            return CurDrop < itemDrops.Count & valid;
        }

        public void Claim()
        {
            OnClaim?.Invoke();
        }

        public void Drop()
        {
            DropCount++;
            // The final mob releases everything left. CurDrop then equals the list count, so the
            // chance check below stops a second drop.
            if (DropCount == TotalMob)
            {
                for (int i = CurDrop; i < itemDrops.Count; i++)
                {
                    OnDrop?.Invoke(1, GetDropDataAmount(itemDrops[i]));
                    CurDrop++;
                }
            }

            if (!CanDrop())
            {
                return;
            }
            
            OnDrop?.Invoke(1, GetDropDataAmount(itemDrops[CurDrop]));
            CurDrop++;
        }

        /// <summary>
        /// Must be called before drops begin; otherwise TotalMob is 0 and the final flush never
        /// happens.
        /// </summary>
        public void InitTotalMob(int totalMob)
        {
            CurDrop = 0;
            DropCount = 0;
            this.TotalMob = totalMob;
        }

        public void InitData(IItemDropableData data)
        {

        }

        private ValueTuple<IGameItem, int> GetDropDataAmount(ItemDrop itemDrop)
        {
            var content = ContentManager.Instance;
            // An item_id that is not a number yields (null, 0) instead of throwing, and the event
            // is still raised.
            bool parseCheck = int.TryParse(itemDrop.item_id, out var itemId);
            if (parseCheck)
            {
                return new ValueTuple<IGameItem, int>(content.GetGameItem(itemId), itemDrop.amount);
            }
            else
            {
                return new ValueTuple<IGameItem, int>(null, 0);
            }
        }
    }
}
