/*
 * Shows a card that is listed on the market, with a countdown to when the listing expires and a
 * button to cancel it. Pressing cancel opens a confirm popup. On confirm, the listing is cancelled
 * through the renting API. The returned card is then moved from the market's lease collection back
 * into the lease collection. If the request throws, the error is shown and neither collection
 * changes.
 */
using Cysharp.Threading.Tasks;
using Doozy.Runtime.UIManager.Components;
using Game.Core;
using Game.Defines;
using Game.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class RentingCardOverlayLeaseOnMarket : RentingCardOverlay
    {
        [SerializeField] private RentingCardProgress progress;
        [SerializeField] private UIButton buttonCancel;

        #region Unity

        /// <summary>
        /// The click listener is tied to the enable/disable cycle, so a hidden overlay cannot react
        /// to the button.
        /// </summary>
        private void OnEnable()
        {
            buttonCancel.onClickEvent.AddListener(OnCancelClick);
        }

        private void OnDisable()
        {
            buttonCancel.onClickEvent.RemoveListener(OnCancelClick);
        }

        #endregion

        #region Events

        private void OnCancelClick()
        {
            // The confirm text is formatted with the hero id. The async callback runs only after
            // the user confirms.
            ControllerPopup.ShowConfirm
            (
                string.Format(Localization.Get(TextId.Renting_ConfirmCancelListing), _data.Card.hero.id),
                async () =>
                {
                    var api = Factory<ApiType, IApi>.Get<ApiRenting>();
                    try
                    {
                        var card = await api.CancelListing(_data.Card.id);
                        // Both updates use the card returned by the server, not _data.Card. They
                        // run only if CancelListing completed without throwing.
                        api.Data.Lease.AddToLease(card);
                        api.Data.Market.RemoveFromLease(card);
                    }
                    catch (global::System.Exception e)
                    {
                        ExtensionApi.ShowError(e, null);
                    }
                }
            );
        }

        #endregion

        #region Override

        /// <summary>
        /// Base-class hook for new card data. It restarts the countdown from the card's expire
        /// time.
        /// </summary>
        protected override void OnSetData()
        {
            var card = _data.Card;
            progress.SetDuration(card.GetExpireTime());
        }

        #endregion
    }
}
