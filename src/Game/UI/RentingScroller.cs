/*
 * The base for renting lists that fetch cards from the API and lay them out as rows in a
 * multi-type scroller. Load clears the list, shows the loading overlay, waits a quarter second and
 * then calls the subclass Fetch. The subclasses shown here fill the list through ProcessData and
 * SetData. After the fetch, the overlay shows a warning if no rows were set. ProcessData groups
 * cards into rows of up to three and picks each card's display type from the list kind and the
 * card's state or ownership.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Game.Defines;
using Game.Model;
using Game.Runtime;
using UnityEngine;

namespace Game.UI
{
    public abstract class RentingScroller : ESMulti<RentingCellViewType, ModelRentingCellView, IESCellView<ModelRentingCellView>, IESItem<ModelRentingCellView>>
    {
        [SerializeField] private RentingScrollerOverlay Overlay;

        public abstract UniTask Fetch(ModelRentingFilter filter, int page, int limit);

        protected List<ModelRentingCellView> ProcessData(ref List<ModelRentingCellView> modelCellViews, List<ModelApiRentingCard> data, RentingType type, RentingCellViewType cellViewType = RentingCellViewType.ContentWithProfit)
        {
            // i only advances inside the inner loop, so each outer pass uses up to three cards.
            // For example, 7 cards give rows of 3, 3 and 1, and an empty list adds nothing.
            for (int i = 0; i < data.Count;)
            {
                var cellViewContents = new ModelRentingCellViewContent(cellViewType);
                
                for (int j = 0; j < 3; j++)
                {
                    if (i >= data.Count)
                    {
                        break;
                    }
                    
                    // GetCardType reads data[i] before Card takes data[i++], because initializers
                    // run in order, so both refer to the same card.
                    cellViewContents.Cards.Add(new ModelRentingCard
                    {
                        Type = GetCardType(type, data[i]),
                        Card = data[i++]
                    });
                }
                
                modelCellViews.Add(cellViewContents);
            }

            // Returns the same list it appended to through ref, so callers can keep adding headers
            // and rows to it.
            return modelCellViews;
        }

        private RentingCardType GetCardType(RentingType type, ModelApiRentingCard card)
        {
            switch (type)
            {
                case RentingType.Market:
                    // In market lists the player's own cards are shown as Mine.
                    return card.IsMine
                        ? RentingCardType.Mine 
                        : RentingCardType.Market;

                case RentingType.Renting:
                    // In renting lists only the Offer and Rented states are accepted, and any
                    // other state throws.
                    return card.state switch
                    {
                        RentingCardState.Offer => RentingCardType.Offer,
                        RentingCardState.Rented => RentingCardType.Rented,
                        _ => throw new ArgumentOutOfRangeException()
                    };

                case RentingType.Lease:
                    // In lease lists any state other than Listing, Offer or Rented falls back to
                    // Lease.
                    return card.state switch
                    {
                        RentingCardState.Listing => RentingCardType.LeaseOnMarket,
                        RentingCardState.Offer => RentingCardType.LeaseForInvididual,
                        RentingCardState.Rented => RentingCardType.Leased,
                        _ => RentingCardType.Lease,
                    };

                case RentingType.Available:
                    return RentingCardType.Lease;
                
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public async UniTask Load(ModelRentingFilter filter, int page = 0, int limit = 0)
        {
            try
            {
                // Clears the previous rows first, so a failed fetch leaves an empty list.
                SetData(new List<ModelRentingCellView>());
                Overlay.SetLoading(true);
                
                // The delay comes after the spinner is shown, so even a fast fetch shows it
                // briefly.
                await UniTask.Delay(TimeSpan.FromSeconds(.25f));
                await Fetch(filter, page, limit);
                
                var data = GetData();
                // GetData is read after Fetch, so the warning reflects the rows the subclass set.
                Overlay.SetWarning(data.Count == 0);
                Overlay.SetLoading(false);
            }
            catch (Exception e)
            {
                // On failure the error is shown and both the warning and the spinner are hidden.
                e.ShowError();
                Overlay.SetWarning(false);
                Overlay.SetLoading(false);
            }
        }
    }
}
