/*
 * Gives the receiver of a rent offer two buttons, accept and decline. Each one asks for
 * confirmation first. Accepting calls Rent and adds the returned card to the renting collection.
 * Declining calls CancelOffer and removes the returned card from the offer collection. No
 * card-specific display is set, so OnSetData is empty.
 */
using Cysharp.Threading.Tasks;
using Doozy.Runtime.UIManager.Components;
using Game.Core;
using Game.Defines;
using Game.Runtime;
using UnityEngine;

namespace Game.UI
{
    public class RentingCardOverlayOffer : RentingCardOverlay
    {
        [SerializeField] private UIButton buttonAccept;
        [SerializeField] private UIButton bttonDecline;

        #region Unity
        /// <summary>
        /// Both listeners are added here and removed in OnDisable, keeping the pairs symmetric.
        /// </summary>
        private void OnEnable()
        {
            buttonAccept.onClickEvent.AddListener(OnAcceptClick);
            bttonDecline.onClickEvent.AddListener(OnDeclineClick);
        }

        private void OnDisable()
        {
            buttonAccept.onClickEvent.RemoveListener(OnAcceptClick);
            bttonDecline.onClickEvent.RemoveListener(OnDeclineClick);
        }
        #endregion

        #region Events

        /// <summary>
        /// Unlike the other overlays, this message is not formatted with the hero id. A null
        /// localization falls back to an empty string.
        /// </summary>
        private void OnAcceptClick()
        {
            ControllerPopup.ShowConfirm
            (
                Localization.Get(TextId.Renting_ConfirmAcceptOffer) ?? "",
                async () =>
                {
                    var api = Factory<ApiType, IApi>.Get<ApiRenting>();
                    try
                    {
                        // Accepting an offer uses the same Rent call as renting from the market.
                        // Only the local collection updated afterwards differs.
                        var card = await api.Rent(_data.Card.id);
                        api.Data.Rent.AddToRenting(card);
                    }
                    catch (global::System.Exception e)
                    {
                        ExtensionApi.ShowError(e, null);
                    }
                }
            );
        }

        /// <summary>
        /// The decline path only touches the offer collection of the Rent data, and only after
        /// CancelOffer succeeds.
        /// </summary>
        private void OnDeclineClick()
        {
            ControllerPopup.ShowConfirm
            (
                Localization.Get(TextId.Renting_ConfirmDeclineOffer) ?? "",
                async () =>
                {
                    var api = Factory<ApiType, IApi>.Get<ApiRenting>();
                    try
                    {
                        var card = await api.CancelOffer(_data.Card.id);
                        api.Data.Rent.RemoveFromOffer(card);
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
        /// Nothing to refresh for this overlay when new card data arrives.
        /// </summary>
        protected override void OnSetData()
        {
        }
        #endregion
    }
}
