/*
 * Shows the game's shared popups. Each Show method gets a popup by its enum name, fills its
 * component through SetData and then calls Show. The short ShowConfirm overloads pass preset
 * titles and button flags to the full ShowConfirm. The loading popup and the progress-bar popup
 * are kept in static fields so that a later Hide call reaches the same instance that Show opened.
 */
using Doozy.Runtime.UIManager.Containers;

namespace Game.UI {
    public static class ControllerPopup {
        /// <summary>
        /// Holds the popup between ShowLoading and HideLoading. Null means no loading popup is
        /// being tracked.
        /// </summary>
        private static UIPopup _popupApiLoading;
        public static void ShowConfirm (string message, string title, string textConfirm = "Ok",
            System.Action onConfirm = null, bool isShowConfirm = true,
            string textCancel = "Cancel", System.Action onCancel = null, bool isShowCancel = false,
            bool isCloseable = true, bool isConfirmOnLeft = false) {

            // The popup is looked up by the enum member's name string, so that name has to match
            // the popup's registered name.
            var popup = UIPopup.Get (UIId.UIPopupName.ConfirmPopup.ToString ());
            popup.GetComponent<ConfirmPopup> ().SetData (message, title, textConfirm,
                onConfirm, isShowConfirm, textCancel, onCancel, isShowCancel, isCloseable,
                isConfirmOnLeft);
            popup.Show ();
        }

        public static void ShowConfirm (string message, System.Action onConfirm) {
            // Notice dialog with both Confirm and Cancel shown. Cancel has no callback beyond the
            // popup closing itself.
            ShowConfirm (message, "Notice", "Confirm", onConfirm, true, "Cancel", null, true);
        }

        public static void ShowError (string message, System.Action onConfirm = null) {
            // Error dialog with only "Ok", because isShowCancel is false.
            ShowConfirm (message, "Error", "Ok", onConfirm, true, "Cancel", null, false);
        }

        public static void ShowIAPConfirm (string message, string title, float price, int itemPriceType, System.Action onConfirm = null) {
            var popup = UIPopup.Get (UIId.UIPopupName.IAPConfirmPopup.ToString ());
            popup.GetComponent<IAPConfirmPopup> ().SetData (message, title, price, itemPriceType, onConfirm);
            popup.Show ();
        }

        public static void ShowLoading () {
            // A second ShowLoading before HideLoading reuses the tracked popup and calls Show on
            // it again instead of getting another one.
            if (_popupApiLoading == null) {
                _popupApiLoading = UIPopup.Get (UIId.UIPopupName.ApiLoadingPopup.ToString ());
            }

            _popupApiLoading.Show ();
        }

        public static void HideLoading () {
            if (_popupApiLoading == null) {
                return;
            }

            _popupApiLoading.Hide ();
            // Clearing the field makes further HideLoading calls do nothing until ShowLoading runs
            // again.
            _popupApiLoading = null;
        }

        /// <summary>
        /// Tracks the progress-bar popup the same way _popupApiLoading tracks the loading popup.
        /// </summary>
        private static UIPopup loadingProcessBar;

        public static void ShowLoadingProcessBar () {
            if (loadingProcessBar == null) {
                loadingProcessBar = UIPopup.Get (UIId.UIPopupName.LoadingProcessBar.ToString ());
            }

            loadingProcessBar.Show ();
        }

        public static void HideLoadingProcessBar () {
            if (loadingProcessBar == null) {
                return;
            }

            loadingProcessBar.Hide ();
            loadingProcessBar = null;
        }

    }
}
