/*
 * The market tab's list. It joins a market model's lessor and market lists into one grid without
 * headers, once after Fetch and again on the market change event while enabled. Fetch passes page
 * and limit to the API and caches the result in the shared API data.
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
    public class RentingScrollerMarket : RentingScroller
    {
        private void OnEnable()
        {
            ModelApiRentingMarket.OnChanged += OnDataChanged;
        }

        private void OnDisable()
        {
            ModelApiRentingMarket.OnChanged -= OnDataChanged;
        }

        private void OnDataChanged(ModelApiRentingMarket data)
        {
            ProcessData(data);
        }
        
        private void ProcessData(ModelApiRentingMarket data)
        {
            var modelCellViews = new List<ModelRentingCellView>();
            var cards = new List<ModelApiRentingCard>();
            
            // Lessor cards come first and market cards follow, in a single run of rows.
            cards.AddRange(data.lessor_list);
            cards.AddRange(data.market_list);
            
            // With no cards, SetData gets an empty list, and Load then shows the warning.
            if (cards.Count > 0)
            {
                ProcessData(ref modelCellViews, cards, RentingType.Market);
            }
            
            SetData(modelCellViews);
        }
        
        public override async UniTask Fetch(ModelRentingFilter filter, int page, int limit)
        {
            var api = Factory<ApiType, IApi>.Get<ApiRenting>();
            var data = await api.GetMarket(filter, page, limit);
            api.Data.Market = data;
            
            ProcessData(data);
        }
    }
}
