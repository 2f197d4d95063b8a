/*
 * Shows a card the user is renting: a countdown over the lease time, the lessor's name and avatar,
 * and a cancel button. Cancel confirms, calls CancelRenting, and then removes the returned card
 * from the rent collection.
 */
using System;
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
    public class RentingCardRented : RentingCardOverlay
    {
        [SerializeField] private RentingCardProgress progress;
        [SerializeField] private Image imageAvatar;
        [SerializeField] private TMP_Text textName;
        [SerializeField] private UIButton buttonCancel;

        #region Unity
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
            ControllerPopup.ShowConfirm
            (
                string.Format(Localization.Get(TextId.Renting_ConfirmCancelRenting), _data.Card.hero.id),
                async() =>
                    {
                        var api = Factory<ApiType, IApi>.Get<ApiRenting>();
                        try
                        {
                            var card = await api.CancelRenting(_data.Card.id);
                            // The second argument is passed as true. The removal happens only when
                            // CancelRenting returns without throwing.
                            api.Data.Rent.RemoveFromRent(card, true);
                        }
                        catch (Exception e)
                        {
                            ExtensionApi.ShowError(e, null);
                        }
                    }
            );
        }
        #endregion

        #region Override
        /// <summary>
        /// Same layout as the leased overlay, but it reads the lessor instead of the offer
        /// receiver. A null avatar leaves the current sprite in place.
        /// </summary>
        protected override async void OnSetData()
        {
            var card = _data.Card;
            progress.SetDuration(card.GetLeaseTime());
            textName.text = card.GetLessorName();
            var sprite = await card.GetLessorAvatar();
            if (sprite != null)
            {
                imageAvatar.sprite = sprite;
            }
        }
        #endregion
    }
}
