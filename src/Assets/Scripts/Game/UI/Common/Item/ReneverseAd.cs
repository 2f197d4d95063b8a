/*
 * On each enable, asks for a banner ad. If the callback reports success the ad is served; if it
 * reports failure the default image is shown instead.
 */
using UnityEngine;
using ReneVerse;
using UnityEngine.UI;

namespace Game.UI {
    public class ReneverseAd : MonoBehaviour {
        [SerializeField] private BannerAdImage bannerAdImage;
        [SerializeField] private Image imageAdDefault;

        private void OnEnable () {
            bannerAdImage.Show (status => {
                if (status) {
                    bannerAdImage.ServeAd ();
                }
                imageAdDefault.gameObject.SetActive (!status);
            });
        }

    }
}
