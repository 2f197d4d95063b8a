/*
 * Coin dropper driven by a CoinDrop record instead of random rolls. It spreads
 * coinDrop.drop_number pieces across TotalMob mobs and raises OnDrop with each mob's share.
 */
using System;
using UnityEngine;

namespace CombatSystem.Core
{
    public class CoinDropableServer : ICoinDropable
    {
        public Action<int, object> OnDrop { get; set; }
        public Action OnClaim { get; set; }

        public ICoinDropableData Data { get; set; }

        public int TotalCoin { get; set; }
        public int TotalMob = 0;
        public int CurDropAmount = 0;
        public int ActualDropAmount = 0;
        public int DropCount = 0;
        
        /// <summary>
        /// Source of drop_number and amount. InitTotalMob reads it, and Data stays unset unless
        /// InitData is called.
        /// </summary>
        private CoinDrop coinDrop;
        public CoinDropableServer(CoinDrop data)
        {
            coinDrop=data;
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
            OnDrop?.Invoke(GetDrop(),null);
            CurDropAmount++;
        }

        public void InitData(ICoinDropableData data)
        {
            Data = data;
        }

        public bool CanDrop()
        {
            // Limited by the number of pieces, not by mobs. Example: 10 pieces over 4 mobs gives
            // shares 3, 3, 3, 1, and calls 4 to 9 still raise OnDrop with 0.
            return CurDropAmount < ActualDropAmount;
        }

        public void InitTotalMob(int totalMob)
        {
            CurDropAmount = 0;
            TotalMob = totalMob;
            ActualDropAmount = coinDrop.drop_number;

            TotalCoin = coinDrop.amount;

            //on mob die ,each mob die will be drop
            DropCount = Mathf.CeilToInt((float)ActualDropAmount / (float)TotalMob);
        }

        private int GetDrop()
        {
            int time = DropCount * CurDropAmount;
            int step = Mathf.Min(DropCount, ActualDropAmount - time);
            //avoid mob kill this instance before another mob
            return Mathf.Max(step, 0);
        }
    }
    

}
