/*
 * Shows a card that is currently leased out: a countdown over the lease time, the receiver's name
 * and avatar, and a recall button. Recall goes through a confirm popup to the renting API. The
 * server's returned card is then added back to the lease collection. Errors are reported through
 * ExtensionApi.ShowError.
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
    public class RentingCardOverlayLeased : RentingCardOverlay
    {
        [SerializeField] private RentingCardProgress progress;
        [SerializeField] private Image imageAvatar;
        [SerializeField] private TMP_Text textName;
        [SerializeField] private UIButton buttonRecall;

        #region Unity

        private void OnEnable()
        {
            buttonRecall.onClickEvent.AddListener(OnRecallClick);
        }

        private void OnDisable()
        {
            buttonRecall.onClickEvent.RemoveListener(OnRecallClick);
        }

        #endregion

        #region Events
        /// <summary>
        /// Same confirm-then-call pattern as the other overlays. Here the API call is Recall, keyed
        /// by the card id.
        /// </summary>
        private void OnRecallClick()
        {
            ControllerPopup.ShowConfirm
            (
                string.Format(Localization.Get(TextId.Renting_ConfirmRecall), _data.Card.hero.id),
                async () =>
                {
                    var api = Factory<ApiType, IApi>.Get<ApiRenting>();
                    try
                    {
                        var card = await api.Recall(_data.Card.id);
                        // Reached only when Recall succeeds. The server's copy of the card is what
                        // gets stored.
                        api.Data.Lease.AddToLease(card);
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
        /// async void: the countdown and name are set at once, while the avatar arrives later. If
        /// the returned sprite is null, imageAvatar keeps whatever sprite it already had.
        /// </summary>
        protected override async void OnSetData()
        {
            var card = _data.Card;
            progress.SetDuration(card.GetLeaseTime());
            textName.text = card.GetOfferReceiverName();
            var sprite = await card.GetOfferReceiverAvatar();
            if (sprite != null)
            {
                imageAvatar.sprite = sprite;
            }
        }
        #endregion
    }
}
