/*
 * Overlay for a card the player can lease out. Its button opens the lease popup with the stored
 * card. Its label reads Lease for an Available card and Offer otherwise.
 */
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using Game.Defines;
using Game.Model;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Game.UI {
    public class RentingCardOverlayLease : RentingCardOverlay {
        [SerializeField] private TMP_Text textLease;
        [SerializeField] private UIButton buttonLease;

        /// <summary>
        /// Adding the listener on enable and removing it on disable keeps one OnLeaseClick
        /// registration across repeated enables.
        /// </summary>
        private void OnEnable () {
            buttonLease.onClickEvent.AddListener (OnLeaseClick);
        }

        private void OnDisable () {
            buttonLease.onClickEvent.RemoveListener (OnLeaseClick);
        }

        private void OnLeaseClick () {
            // A popup is fetched by its enum name and given this card's Card data before it is
            // shown.
            var popup = UIPopup.Get (UIId.UIPopupName.RentingPopupLease.ToString ());
            popup.GetComponent<RentingPopupLease> ().SetData (_data.Card);
            popup.Show ();
        }

        protected override void OnSetData () {
            var cardData = _data.Card;
            if (cardData.state == RentingCardState.Available) {
                textLease.text = Localization.Get (TextId.Common_Lease);
            }else{
                textLease.text = Localization.Get (TextId.Common_Offer);
            }
        }
    }
}
