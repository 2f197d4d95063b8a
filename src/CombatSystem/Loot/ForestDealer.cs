/*
 * Picks one dealer item by weight each time it is asked and announces the pick through
 * OnGetDealer.
 */
using System;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Core
{
    public class ForestDealder : IForestDealer
    {
        public ForestDealder(IForestDealderData data)
        {
            InitData(data);
        }

        public IForestDealderData Data { get; private set; }
        public Action<DealerItem> OnGetDealer { get; set; }

        public DealerItem GetDealer()
        {
            var chances = new float[Data.DealerItems.Count];

            for (int i = 0; i < Data.DealerItems.Count; i++)
            {
                // Weights are scaled by 0.01, so weights 50, 30 and 20 become chances 0.5, 0.3 and
                // 0.2.
                chances[i] = Data.DealerItems[i].Weight*0.01f;
            }
            int randomId = GameHelper.ChooseRandom(chances);
            Debug.Log("random id " + randomId);
            // An index outside the item list returns null without raising OnGetDealer.
            if (randomId < 0 || randomId >= Data.DealerItems.Count)
            {
                return null;
            }
            OnGetDealer?.Invoke(Data.DealerItems[randomId]);
            return Data.DealerItems[randomId];
        }

        public void InitData(IForestDealderData data)
        {
            Data = data;
        }
    }
}
