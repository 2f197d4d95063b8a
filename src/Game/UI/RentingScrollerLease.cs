/*
 * The lease tab's list. It builds sections from a lease model once after Fetch and again each time
 * the lease model raises its change event while this list is enabled. Rented heroes come first,
 * then listed or offered heroes, then available heroes, each with a header and rows. Empty groups
 * are skipped. Fetch also stores the fetched model in the shared API data, which the lease popup
 * reads and adds to.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Game.Core;
using Game.Defines;
using Game.Model;
using Game.Runtime;

namespace Game.UI
{
    public class RentingScrollerLease : RentingScroller
    {
        private void OnEnable()
        {
            ModelApiRentingLease.OnChanged += OnDataChanged;
        }

        private void OnDisable()
        {
            ModelApiRentingLease.OnChanged -= OnDataChanged;
        }

        private void OnDataChanged(ModelApiRentingLease data)
        {
            ProcessData(data);
        }
        
        private void ProcessData(ModelApiRentingLease data)
        {
            var modelCellViews = new List<ModelRentingCellView>();

            if (data.rented_or_listing_nfts.Count > 0)
            {
                var rented = data.rented_or_listing_nfts.FindAll(x => x.state == RentingCardState.Rented);
                if (rented.Count > 0)
                {
                    // This header title is a literal string, while the other headers come from
                    // Localization.
                    modelCellViews.Add(new ModelRentingCellViewHeader { Title = "Rented Heroes" });
                    ProcessData(ref modelCellViews, rented, RentingType.Lease);
                }
                    
                // Listing and Offer cards share one section, and GetCardType still shows them as a
                // market lease or an individual lease.
                var listing = data.rented_or_listing_nfts.FindAll(x => x.state is RentingCardState.Listing or RentingCardState.Offer);
                if (listing.Count > 0)
                {
                    modelCellViews.Add(new ModelRentingCellViewHeader { Title = Localization.Get(TextId.Renting_ListingHeroes) });
                    ProcessData(ref modelCellViews, listing, RentingType.Lease);
                }
            }

            if (data.lease_nfts.Count > 0)
            {
                modelCellViews.Add(new ModelRentingCellViewHeader { Title = Localization.Get(TextId.Renting_AvailableHeroes) });
                // Available heroes use the plain Content cell type instead of ContentWithProfit.
                ProcessData(ref modelCellViews, data.lease_nfts, RentingType.Available, RentingCellViewType.Content);
            }

            SetData(modelCellViews);
        }
        
        public override async UniTask Fetch(ModelRentingFilter filter, int page, int limit)
        {
            var api = Factory<ApiType, IApi>.Get<ApiRenting>();
            var data = await api.GetLease(filter);
            // Replaces the shared cached lease data before building the rows.
            api.Data.Lease = data;
            
            ProcessData(data);
        }
    }
}
