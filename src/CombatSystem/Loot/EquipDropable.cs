/*
 * Decides whether an equipment drop happens and which equipment and rarity it carries. InitData
 * turns the data's parallel id, limit, percent and rarity lists into EquipDropPercent entries and
 * sums their limits into TotalDropAmount. Drop calls CanDrop, which rolls an entry into
 * CurEquipDropPercent. GetDropData and GetRarity then read that field, so they only make sense
 * after CanDrop has succeeded. Each drop passes one item to OnDrop and counts toward the total
 * cap.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;
using CombatSystem.GamePlay;
using Helper;

namespace CombatSystem.Core
{
    public class EquipDropable : IEquipDropable
    {
        public Action<int, object> OnDrop { get; set; }
        public Action OnClaim { get; set; }
        public IEquipDropableData Data { get; set; }
        public IEquipmentData EquipDrop { get; set; }


        public int TotalDropAmount = 0;
        public int CurDropAmount = 0;

        List<EquipDropPercent> EquipDropPercents;
        private EquipDropPercent CurEquipDropPercent;
        private ContentManager content { get => ContentManager.Instance; }
        private ICampaignGameplayController gameController => GameController.Instance as CampaignGameController;

        public bool CanDrop()
        {
            if (this.Data == null)
            {
                return false;
            }
            var curLevel = gameController.DungeonPlayerSession.CurrentDungeonFloor;
            var canDropLevel = curLevel >= Data.MinLevelDrop;
            // The entry is rolled on every call, even when the floor check has already failed, so
            // each call replaces CurEquipDropPercent.
            CurEquipDropPercent = GetEquipDrop();
            var canDrop = CurEquipDropPercent != null;
            // From LevelFirstTimeArchive on, the roll is overridden with the first entry, but the
            // level check becomes an exact match. Example: with LevelFirstTimeArchive 5, floor 5
            // can drop, floors 6 and up cannot, and lower floors keep the normal roll.
            if (Data.IsFirstTimeArchive && curLevel >= Data.LevelFirstTimeArchive)
            {
                canDrop = true;
                CurEquipDropPercent = EquipDropPercents[0];
                canDropLevel = curLevel == Data.LevelFirstTimeArchive;
            }
            return canDropLevel &
                canDrop &
                CurDropAmount < TotalDropAmount;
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
            EquipDrop = GetDropData();
            var rarity = GetRarity();
            // Equipment drops one at a time; the payload is an object array holding the rarity id
            // and then the equipment data.
            OnDrop?.Invoke(1, new object[2] { rarity, EquipDrop });
            // Only the total counter is checked; an entry's LimitAmount adds to the cap but is not
            // counted per entry.
            CurDropAmount++;
        }

        private IEquipmentData GetDropData(int id)
        {
            var data = content.GetEquipmentData(id);
            return data;
        }

        private IEquipmentData GetDropData()
        {
            int id = CurEquipDropPercent.Id;
            return GetDropData(id);
        }

        public void InitData(IEquipDropableData data)
        {
            Data = data;
            CurDropAmount = 0;
            // The entry list is built only on the first call; later calls keep it, reset
            // CurDropAmount and re-sum the limits.
            if (EquipDropPercents == null)
            {
                EquipDropPercents = new List<EquipDropPercent>();
                var itemIDs = GameDataHelper.GetIds(this.Data.ItemIds);
                var limitAmounts = GameDataHelper.GetIds(this.Data.LimitAmounts);
                var dropPercents = GameDataHelper.GetIds(this.Data.DropPercents);
                var rarietis = GameDataHelper.GetStringIds(this.Data.Rarities);
                var percentRarities = GameDataHelper.GetStringIds(this.Data.PercentRarities);
                for (int i = 0; i < itemIDs.Count; i++)
                {
                    EquipDropPercent equip = new EquipDropPercent();
                    equip.Id = itemIDs[i];
                    // Lists are matched by position; an entry past the end of a shorter list keeps
                    // a 0 limit, a 0 percent or empty rarity lists.
                    if (i < limitAmounts.Count)
                    {
                        equip.LimitAmount = limitAmounts[i];
                    }
                    if (i < dropPercents.Count)
                    {
                        equip.DropPercent = dropPercents[i];
                    }
                    if (i < rarietis.Count)
                    {
                        equip.RarityIds = GameDataHelper.GetIds(rarietis[i]);
                    }
                    if (i < percentRarities.Count)
                    {
                        equip.PercentRarities = GameDataHelper.GetIds(percentRarities[i]);
                    }

                    EquipDropPercents.Add(equip);
                }
            }

            TotalDropAmount = 0;
            foreach (var equip in EquipDropPercents)
            {
                TotalDropAmount += equip.LimitAmount;
            }
        }

        private EquipDropPercent GetEquipDrop()
        {
            EquipDropPercent itemDrop=null;
            // Entries are tried in order and the first passing roll wins, so earlier entries
            // shadow later ones. Example: two entries at 50 give the first 50%, the second 25% and
            // none 25%.
            foreach (var item in EquipDropPercents)
            {
                if (UnityEngine.Random.value <= item.DropPercent / 100f)
                {
                    return item;
                }
            }
            return itemDrop;
        }

        private int GetRarity()
        {
            if (CurEquipDropPercent == null)
            {
                return 1;
            }
            // PercentRarities serve as weights for ChooseRandom, and the chosen index picks the
            // RarityIds value at the same position.
            var chances = new float[CurEquipDropPercent.PercentRarities.Count];
            for (int i = 0; i < chances.Length; i++)
            {
                chances[i] = CurEquipDropPercent.PercentRarities[i];
            }

            var index = GameHelper.ChooseRandom(chances);
            // An index outside RarityIds, which covers an empty list, falls back to rarity 1.
            if (index < 0 || index >= CurEquipDropPercent.RarityIds.Count)
            {
                return 1;
            }
            return CurEquipDropPercent.RarityIds[index];
        }

        public void InitTotalMob(int totalMob)
        {

        }
    }

    [System.Serializable]
    public class EquipDropPercent
    {
        public int Id;
        public int LimitAmount;
        public List<int> RarityIds;
        public List<int> PercentRarities;
        public int DropPercent;

        /// <summary>
        /// Lists start empty so GetRarity can read their Count for entries that have no rarity
        /// data.
        /// </summary>
        public EquipDropPercent()
        {
            RarityIds = new List<int>();
            PercentRarities = new List<int>();
        }
    }
}
