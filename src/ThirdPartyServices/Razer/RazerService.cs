/*
 * Handles a Razer payment in two phases. Buy asks the API for a transaction, keeps its id and
 * opens the payment page in the browser. When the application regains focus, Verify checks that
 * transaction and passes the verified bundle id, or an empty string on failure, to the stored
 * callback. The id is then cleared so each transaction is checked once.
 */
using System;
using Cysharp.Threading.Tasks;
using Helper.Singleton;
using UnityEngine;

namespace ThirdPartyServices.Razer
{
    public class RazerService : Singleton<RazerService>
    {
        private RazerServiceApi _api = new();
        private string _transactionId = "";

        private Action<string> _callback;

        public async UniTask Buy(string bundleId, Action<string> callback)
        {
            try
            {
                var response = await _api.Buy(bundleId);
                _transactionId = response.transaction_id;
                Application.OpenURL(response.extra_data.razer_payment_url);
            }
            catch
            {
                // On failure the caller hears right away with an empty bundle id.
                callback?.Invoke("");
                _callback = null;
            }

            // Runs after both branches, so the callback is stored even when Buy failed; it fires
            // later only if a transaction id is pending.
            _callback = callback;
        }

        private async UniTask Verify()
        {
            // With no pending transaction, focus events do nothing.
            if (_transactionId is "")
                return;
            try
            {
                var response = await _api.Verify(_transactionId);
                _callback?.Invoke(response.bundle_id);
            }
            catch
            {
                _callback?.Invoke("");
            }

            // Cleared after success or failure so that the next focus does not verify the same
            // transaction again.
            _transactionId = "";
        }

        private void OnApplicationFocus(bool focusStatus)
        {
            if (focusStatus)
                Verify().Forget();
        }
    }
}
