/*
 * Wraps the game server's hero rental endpoints. The three GET calls read lease, market and rent
 * lists with the filter turned into a query string; the POST calls send key-value pairs to list a
 * hero on the market or for one renter, cancel a listing, recall, rent, cancel an offer or cancel
 * renting. The base URL and authorization header are read from APIManager's config, the header
 * joining the configured prefix, a colon and the current access token.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using Cysharp.Threading.Tasks;
using Game.Core;
using Game.Model;

namespace Game.Runtime
{
    /// A REST client the Factory hands out by its ApiType.
    public interface IApi
    {
    }

    /// Hero rental on the game server; Data keeps the last lists fetched so the card actions can update them in place.
    [Factory(ApiType.Renting, true)]
    public class ApiRenting : API, IApi
    {
        public class Cache
        {
            public ModelApiRentingLease Lease = new ModelApiRentingLease();
            public ModelApiRentingMarket Market = new ModelApiRentingMarket();
            public ModelApiRentingRent Rent = new ModelApiRentingRent();
        }

        /// <summary>
        /// The cached lists start as empty models rather than null and live as long as this client.
        /// </summary>
        public Cache Data { get; } = new Cache();

        protected override string BaseUrl => APIManager.Config.game.GetFinalUrl(APIManager.Config.Environment);
        /// <summary>
        /// Computed on each read, so it uses whatever access token is current at that moment.
        /// </summary>
        protected override string Authorization => APIManager.Config.game.authorizationHeader + ":" + APIGame.AccessToken;

        public UniTask<ModelApiRentingLease> GetLease(ModelRentingFilter filter)
            => Request<ModelApiRentingLease>("v1/renting/lease" + Query(filter), "data", null, HTTPMethods.Get);

        public UniTask<ModelApiRentingMarket> GetMarket(ModelRentingFilter filter, int page, int limit)
            => Request<ModelApiRentingMarket>("v1/renting/market" + Query(filter) + $"&page={page}&limit={limit}", "data", null, HTTPMethods.Get);

        public UniTask<ModelApiRentingRent> GetRent(ModelRentingFilter filter)
            => Request<ModelApiRentingRent>("v1/renting/rent" + Query(filter), "data", null, HTTPMethods.Get);

        public UniTask<ModelApiRentingCard> LeaseMarket(int heroId, int profit, int days)
            => Post<ModelApiRentingCard>("v1/renting/lease-market", ("hero_id", heroId), ("profit", profit), ("period_time", days));

        /// <summary>
        /// Leasing to one renter returns a list of cards, where the market listing returns a single
        /// card.
        /// </summary>
        public UniTask<List<ModelApiRentingCard>> LeaseIndividual(int heroId, int profit, int days, string renterMiraiId)
            => Post<List<ModelApiRentingCard>>("v1/renting/lease-individual", ("hero_id", heroId), ("profit", profit),
                ("period_time", days), ("renter_mirai_id", renterMiraiId));

        public UniTask<ModelApiRentingCard> CancelListing(int id) => Post<ModelApiRentingCard>("v1/renting/cancel-listing", ("id", id));
        public UniTask<ModelApiRentingCard> Recall(int id) => Post<ModelApiRentingCard>("v1/renting/recall", ("id", id));
        public UniTask<ModelApiRentingCard> Rent(int id) => Post<ModelApiRentingCard>("v1/renting/rent", ("id", id));
        public UniTask<ModelApiRentingCard> CancelOffer(int id) => Post<ModelApiRentingCard>("v1/renting/cancel-offer", ("id", id));
        public UniTask<ModelApiRentingCard> CancelRenting(int id) => Post<ModelApiRentingCard>("v1/renting/cancel-renting", ("id", id));

        /// <summary>
        /// Every POST goes through here with its pairs turned into the request body.
        /// </summary>
        private UniTask<T> Post<T>(string path, params (string key, object value)[] body)
            => Request<T>(path, "data", CreatePostBodyData(body), HTTPMethods.Post);

        private static string Query(ModelRentingFilter filter)
        {
            // Ids are comma-joined and escaped, so [3, 7] becomes heroes=3%2C7; a null list leaves
            // the value empty.
            string Join(List<int> values) => values == null ? "" : string.Join(",", values);
            // A range adds its pair only when present: Profit with Min 10 and Max 50 adds
            // &profit_min=10&profit_max=50.
            string Range(string name, ModelRentingFilterMinMax range) => range == null ? "" : $"&{name}_min={range.Min}&{name}_max={range.Max}";

            // A null filter is replaced by a default one, so the heroes and rarities keys are
            // always sent.
            filter ??= new ModelRentingFilter();
            return $"?heroes={Uri.EscapeDataString(Join(filter.Heroes))}&rarities={Uri.EscapeDataString(Join(filter.Rarities))}"
                   + Range("profit", filter.Profit) + Range("level", filter.Level) + Range("period_time", filter.PeriodTime);
        }
    }

    public static class ExtensionApi
    {
        // Shows a failed server call in the game's error popup.
        public static void ShowError(this Exception e, Action onClose = null) => e.ShowException(e, onClose);
    }
}
