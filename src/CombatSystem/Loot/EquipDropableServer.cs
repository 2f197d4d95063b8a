/*
 * Hands out a fixed list of equipment drops across a run's mobs. Each Drop counts one killed mob
 * and has a 50 percent chance to release the next item. The TotalMob-th Drop releases every
 * remaining item, so the whole list is given out by the last mob.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Core
{
    public class EquipDropableServer : IEquipDropable
    {
        public int TotalMob = 0;
        public int DropCount = 0;
        public int CurDrop = 0;

        private List<EquipmentDrop> equipDrops;

        public Action<int, object> OnDrop { get; set; }
        public Action OnClaim { get; set; }
        public IEquipDropableData Data { get; set; }
        

        public EquipDropableServer(List<EquipmentDrop> equipDrops)
        {
            this.equipDrops = equipDrops;
        }
        public bool CanDrop()
        {
            // The random roll happens on every call because it is computed before the bounds
            // check.
            bool valid = UnityEngine.Random.value <= 0.5f;
            return CurDrop < equipDrops.Count & valid;
        }

        public void Claim()
        {
            OnClaim?.Invoke();
        }

        public void Drop()
        {
            DropCount++;
            // Without InitTotalMob, TotalMob stays 0 and this flush never runs. After the flush,
            // CurDrop equals the list count, so the chance check below fails.
            if (DropCount == TotalMob)
            {
                for (int i = CurDrop; i < equipDrops.Count; i++)
                {
                    OnDrop?.Invoke(1, GetDataDrop(equipDrops[i]));
                    CurDrop++;
                }
            }

            if (!CanDrop())
            {
                return;
            }

            OnDrop?.Invoke(1, GetDataDrop(equipDrops[CurDrop]));
            CurDrop++;
        }

        public void InitTotalMob(int totalMob)
        {
            CurDrop = 0;
            DropCount = 0;
            this.TotalMob = totalMob;
        }

        public void InitData(IEquipDropableData data)
        {
            
        }

        private object[] GetDataDrop(EquipmentDrop equipDrop)
        {
            // int.Parse throws on an item_id that is not a number. The payload is the rarity
            // followed by the equipment data.
            var equip = ContentManager.Instance.GetEquipmentData(int.Parse(equipDrop.item_id));
            var data = new object[2] { equipDrop.item_rarity, equip };
            return data;
        }
    }
}
