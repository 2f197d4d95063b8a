/*
 * Gives heart drops by chance, up to a per-run limit. InitData sets the data and resets the
 * counter, and it must run before Drop because CanDrop reads Data.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Core
{
    public class HeartDropable : IHeartDropable
    {
        int CurDropAmount;
        public Action<int, object> OnDrop { get; set; }
        public Action OnClaim { get; set; }
        public IHeartDropableData Data { get; set; }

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
            // Each heart drop reports an amount of 1 with no payload.
            OnDrop?.Invoke(1, null);
            CurDropAmount++;
        }

        public void InitData(IHeartDropableData data)
        {
            Data = data;
            CurDropAmount = 0;
        }

        public bool CanDrop()
        {
            // The random roll happens first on every call. Example: DropPercent 0.3 with
            // LimitAmount 2 gives about a 30 percent chance per call, at most twice.
            return UnityEngine.Random.value <= Data.DropPercent && CurDropAmount < Data.LimitAmount;
        }
    }
}
