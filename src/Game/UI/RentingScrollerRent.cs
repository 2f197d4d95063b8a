/*
 * The rent tab's list. It splits the rent model's cards into a rented section and an offered
 * section, each under a localized header, once after Fetch and again on the rent change event
 * while enabled.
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
    public class RentingScrollerRent : RentingScroller
    {
        private void OnEnable()
        {
            ModelApiRentingRent.OnChanged += OnDataChanged;
        }

        private void OnDisable()
        {
            ModelApiRentingRent.OnChanged -= OnDataChanged;
        }

        private void OnDataChanged(ModelApiRentingRent data)
        {
            ProcessData(data);
        }

        private void ProcessData(ModelApiRentingRent data)
        {
            var modelCellViews = new List<ModelRentingCellView>();
            
            var rented = data.data.FindAll(x => x.state == RentingCardState.Rented);
            // Cards in any state other than Rented or Offer are dropped, which also keeps
            // GetCardType from throwing for RentingType.Renting.
            var lease = data.data.FindAll(x => x.state == RentingCardState.Offer);
            
            if (rented.Count > 0)
            {
                modelCellViews.Add(new ModelRentingCellViewHeader { Title = Localization.Get(TextId.Renting_RentedHeroes) });
                // Both sections use RentingType.Renting, so each card shows as Rented or Offer
                // according to its state.
                ProcessData(ref modelCellViews, rented, RentingType.Renting);
            }

            if (lease.Count > 0)
            {
                modelCellViews.Add(new ModelRentingCellViewHeader { Title = Localization.Get(TextId.Renting_ListingHeroes) });
                ProcessData(ref modelCellViews, lease, RentingType.Renting);
            }
            
            SetData(modelCellViews);
        }
        
        public override async UniTask Fetch(ModelRentingFilter filter, int page, int limit)
        {
            var api = Factory<ApiType, IApi>.Get<ApiRenting>();
            var data = await api.GetRent(filter);
            // Stores the fetched model in the shared API data before building the rows.
            api.Data.Rent = data;
            
            ProcessData(data);
        }
    }
}
