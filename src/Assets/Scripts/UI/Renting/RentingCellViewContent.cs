/*
 * Fills one content row of the renting scroller. Each pooled item slot receives one card from the
 * row model, and slots beyond the card count are hidden.
 */
using System.Collections.Generic;
using Game.Defines;
using Game.Model;
using UnityEngine;

namespace Game.UI
{
    public class RentingCellViewContent : ESCellView<ModelRentingCellView, RentingCardGeneric> , IESCellView<ModelRentingCellView>
    {
        public override void SetData(List<ModelRentingCellView> data, int index)
        {
            // Expects the entry at index to be a ModelRentingCellViewContent.
            var cell = data[index] as ModelRentingCellViewContent;
            for (var i = 0; i < items.Count; i ++)
            {
                if (i < cell.Cards.Count)
                {
                    items[i].GetComponent<RentingCardGeneric>().SetData(cell.Cards[i]);
                }
                // With 4 slots and 3 cards, slots 0 to 2 get data and slot 3 is deactivated.
                items[i].SetActive(i < cell.Cards.Count);
            }
        }
    }
}
