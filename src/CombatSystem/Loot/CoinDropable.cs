/*
 * Splits a randomized coin total into drop events spread over a known number of mobs. InitTotalMob
 * rolls the drop count and the coin total from the data and sets a per-mob share. Each Drop call
 * then raises OnDrop with the number of pieces for the current mob, for at most TotalMob calls.
 */
using System;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Core
{
    public class CoinDropable : ICoinDropable
    {
        public Action<int, object> OnDrop { get; set; }
        public Action OnClaim { get; set; }

        public ICoinDropableData Data { get; set; }

        public int TotalCoin { get; set; }
        public int TotalMob = 0;
        public int CurDropAmount = 0;
        public int ActualDropAmount = 0;
        /// <summary>
        /// Coins per piece: TotalCoin divided by ActualDropAmount, rounded up. Example: 110 coins
        /// over 10 pieces gives 11.
        /// </summary>
        public int EachDrop { get; set; }
        /// <summary>
        /// Pieces per mob: ActualDropAmount divided by TotalMob, rounded up.
        /// </summary>
        public int DropCount = 0;

        public CoinDropable(ICoinDropableData data)
        {
            InitData(data);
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
            // OnDrop fires before the increment, so GetDrop uses the index of the current mob.
            OnDrop?.Invoke(GetDrop(),null);
            CurDropAmount++;
        }

        public void InitData(ICoinDropableData data)
        {
            Data = data;
        }

        public bool CanDrop()
        {
            return CurDropAmount < TotalMob;
        }

        /// <summary>
        /// Must follow InitData because it reads Data. Unity's integer Random.Range excludes its
        /// maximum, so CoinDropNumber 10 with offset 2 gives 8 to 11 pieces. CoinAmount 100 with
        /// CoinAmountOffset 20 adds 0 to 20 percent, giving 100 to 120 before the min and max
        /// clamp.
        /// </summary>
        public void InitTotalMob(int totalMob)
        {
            CurDropAmount = 0;
            TotalMob = totalMob;
            ActualDropAmount = Data.CoinDropNumber + UnityEngine.Random.Range(-Data.CoinDropOffset, Data.CoinDropOffset);

            TotalCoin = Data.CoinAmount + (int)(UnityEngine.Random.Range(0, Data.CoinAmountOffset * 0.01f) * Data.CoinAmount);
            TotalCoin = Mathf.Clamp(TotalCoin, Data.CoinAmountMin, Data.CoinAmountMax);

            EachDrop = Mathf.CeilToInt((float)TotalCoin / (float)ActualDropAmount);
            //on mob die ,each mob die will be drop
            DropCount = Mathf.CeilToInt((float)ActualDropAmount / (float)TotalMob);
        }

        /// <summary>
        /// Example: 10 pieces over 4 mobs gives DropCount 3, so calls 0 to 3 return 3, 3, 3 and 1.
        /// The Max with 0 keeps later shares from going negative.
        /// </summary>
        private int GetDrop()
        {
            int time = DropCount * CurDropAmount;
            int step = Mathf.Min(DropCount, ActualDropAmount - time);
            //avoid mob kill this instance before another mob
            return Mathf.Max(step, 0);
        }
    }

}
