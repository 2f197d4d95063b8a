/*
 * Lets the user rent a card shown on the market. After a confirm popup, Rent is called with the
 * card id. The returned card is removed from the market collection so it no longer appears there.
 * A failed request only shows an error.
 */
using Cysharp.Threading.Tasks;
using Doozy.Runtime.UIManager.Components;
using Game.Core;
using Game.Defines;
using Game.Runtime;
using UnityEngine;

namespace Game.UI
{
    public class RentingCardOverlayRent : RentingCardOverlay
    {
        [SerializeField] private UIButton buttonRent;

        #region Unity

        private void OnEnable()
        {
            buttonRent.onClickEvent.AddListener(OnRentClick);
        }

        private void OnDisable()
        {
            buttonRent.onClickEvent.RemoveListener(OnRentClick);
        }

        #endregion

        #region Events

        private void OnRentClick()
        {
            ControllerPopup.ShowConfirm
            (
                string.Format(Localization.Get(TextId.Renting_ConfirmRent), _data.Card.hero.id),
                async () =>
                {
                    var api = Factory<ApiType, IApi>.Get<ApiRenting>();
                    try
                    {
                        // The market entry is removed only after the server call succeeds. On an
                        // exception the card stays listed.
                        var card = await api.Rent(_data.Card.id);
                        api.Data.Market.RemoveFromMarket(card);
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
        protected override void OnSetData()
        {
        }
        #endregion
    }
}
