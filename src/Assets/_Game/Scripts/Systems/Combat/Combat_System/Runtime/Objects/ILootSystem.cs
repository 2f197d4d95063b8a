/*
 * Loot handling: holds one drop control each for coins, hearts, equipment and items, keeps
 * collected equipment as data-and-count pairs and game items in a count dictionary, and manages a
 * forest dealer. Drop and Claim take any BaseDropControl, so one path serves every reward kind.
 */
using System.Collections.Generic;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface ILootSystem
    {
        CoinDropControl CoinDropControl { get; set; }

        HeartDropControl HeartDropControl { get; set; }

        EquipDropControl EquipDropControl { get; set; }

        ItemDropControl ItemDropControl { get; set; }

        List<(IEquipmentData, int)> CollectedEquipDatas { get; set; }

        Dictionary<IGameItem, int> CollectedGameItemDatas { get; set; }

        IForestDealer ForestDealer { get; set; }

        void Init(bool isRetry);

        void Drop(BaseDropControl dropControl, Vector3 pos);

        void Claim(BaseDropControl dropControl);

        void Reset(bool isRetry);

        void GetForesetDealer();

        void OpenForestDealerSpinWheel();

        void ActiveForestDealerView(bool isActive);

        int GetTotalCoinClaim();

        void SetCollectGameItem((IGameItem item, int amount) data);
    }
}
