/*
 * Confirm and cancel dialog set up by SetData. SetData sets the texts, shows or hides each
 * button's container, stores the callbacks and the closeable flag, and can move the confirm button
 * to the front. On a click, the popup hides first if it is closeable, then runs the stored
 * callback. A non-closeable setup also turns off hiding by back button, overlay click and any
 * button, so closing is left to the callbacks.
 */
using DG.Tweening;
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Game.UI {
    public class ConfirmPopup : MonoBehaviour {
        [SerializeField] private TMP_Text TextTitle;
        [SerializeField] private TMP_Text TextContent;

        [SerializeField] private TMP_Text TextConfirm;
        [SerializeField] private TMP_Text TextCancel;

        [SerializeField] private UIButton ButtonConfirm;
        [SerializeField] private UIButton ButtonCancel;

        /// <summary>
        /// The callbacks and the flag are written by SetData and read by the click handlers.
        /// </summary>
        private System.Action _onConfirm;
        private System.Action _onCancel;
        private bool _isCloseable;

        private void OnEnable () {
            ButtonConfirm.onClickEvent.AddListener (OnConfirmClick);
            ButtonCancel.onClickEvent.AddListener (OnCancelClick);
        }

        private void OnDisable () {
            ButtonConfirm.onClickEvent.RemoveListener (OnConfirmClick);
            ButtonCancel.onClickEvent.RemoveListener (OnCancelClick);
        }

        private void OnConfirmClick () {
            if (_isCloseable) {
                Hide ();
            }
            _onConfirm?.Invoke ();
        }

        private void OnCancelClick () {
            if (_isCloseable) {
                Hide ();
            }
            _onCancel?.Invoke ();
        }

        private void Hide () {
            GetComponent<UIPopup> ().Hide ();
        }

        public void SetData (string message, string title, string textConfirm = "Ok",
            System.Action onConfirm = null, bool isShowConfirm = true,
            string textCancel = "Cancel", System.Action onCancel = null, bool isShowCancel = false,
            bool isCloseable = true, bool isConfirmOnLeft = false) {
            TextTitle.text = title;
            TextContent.text = message;
            TextConfirm.text = textConfirm;
            TextCancel.text = textCancel;
            // Each button's parent holds that button's slot. Toggling the parent shows or hides
            // the whole slot, not just the button.
            ButtonConfirm.transform.parent.gameObject.SetActive (isShowConfirm);
            ButtonCancel.transform.parent.gameObject.SetActive (isShowCancel);

            _onConfirm = onConfirm;
            _onCancel = onCancel;
            _isCloseable = isCloseable;

            // Turns off the popup's own automatic hiding so that only the code can close it.
            if (!_isCloseable) {
                var componentPopup = GetComponent<UIPopup> ();
                componentPopup.HideOnBackButton = false;
                componentPopup.HideOnClickOverlay = false;
                componentPopup.HideOnAnyButton = false;
            }

            // First sibling puts the confirm slot first in its parent's child order, which is the
            // leftmost place in a horizontal layout.
            if (isConfirmOnLeft) {
                ButtonConfirm.transform.parent.SetAsFirstSibling ();
            }
        }

    }
}
