/*
 * Defines the data models for a Razer purchase flow and an API client that starts a purchase and
 * verifies its receipt against the game backend. Buy posts a bundle id and returns the created
 * record, whose extra data holds a payment URL. Verify sends the reference id as a GET query
 * parameter and returns the bundle id.
 */
using System;
using BestHTTP;
using Cysharp.Threading.Tasks;

namespace ThirdPartyServices.Razer
{
    [Serializable]
    public class RazerBuyModel
    {
        public int id;
        public string bundle_id;
        public string source;
        public string transaction_id;
        public string user_id;
        public RazerBuyExtraData extra_data;
        public string updatedAt;
        public string createdAt;
        public string deletedAt;
    }

    [Serializable]
    public class RazerBuyExtraData
    {
        public string razer_payment_url;
    }

    [Serializable]
    public class RazerVerifyModel
    {
        public string bundle_id;
    }

    public class RazerServiceApi : API
    {
        protected override string BaseUrl => APIManager.Config.game.GetFinalUrl(APIManager.Config.Environment);
        /// <summary>
        /// The header value is the configured authorization prefix and the access token saved at
        /// login, joined by a colon.
        /// </summary>
        protected override string Authorization => APIManager.Config.game.authorizationHeader + ":" + LoginSavedDataHerlper.GetSavedData().accessToken;

        public async UniTask<RazerBuyModel> Buy(string bundle_id)
        {
            return await Request<RazerBuyModel>($"v1/shop/buy-razer", "data", new
            {
                bundle_id = bundle_id
            });
        }

        public async UniTask<RazerVerifyModel> Verify(string referenceId)
        {
            return await Request<RazerVerifyModel>($"v1/shop/verify-razer-receipt?referenceId={referenceId}", "data", null, HTTPMethods.Get);
        }
    }
}
