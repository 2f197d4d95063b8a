/*
 * Fills a renting card. The info panel always gets the data. In the overlay list, only the entry
 * whose index equals the card's Type is filled and left active; all others are hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Model;
using Game.Runtime;
using CombatSystem.Core;
using I2.Loc;

namespace Game.UI {
    public class RentingCardGeneric : MonoBehaviour,IESItem<ModelRentingCellView> {
        [SerializeField] private RentingCardInfo rentingInfo;
        [SerializeField] private List<RentingCardOverlay> rentingCards;

        /// <summary>
        /// The IESItem overload leaves the card unchanged. Content arrives through the
        /// ModelRentingCard overload.
        /// </summary>
        public void SetData(ModelRentingCellView data){}

        public void SetData (ModelRentingCard data) {
            rentingInfo.SetData(data);
            for (int i = 0; i < rentingCards.Count; i++)
            {
                if(i == (int) data.Type){
                    rentingCards[i].SetData(data);
                }
                rentingCards[i].gameObject.SetActive(i==(int)data.Type);
            }
        }
    }
}
