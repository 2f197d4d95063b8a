// Stand-in for the ReneVerse SDK (ReneVerse, reneverse.sdk, Com.Reneverse.GamedevEssentials.HRZ_Leaderboard):
// no ad network here, so an ad is available only when a test sets BannerAdImage.AdAvailable.
using System;
using UnityEngine;

namespace ReneVerse
{
    public class BannerAdImage : MonoBehaviour
    {
        public static bool AdAvailable;

        public void Show(Action<bool> onResult) => onResult?.Invoke(AdAvailable);

        public void ServeAd() => Debug.Log(AdAvailable ? "[ReneVerse] Banner ad served." : "[ReneVerse] No ad to serve.");
    }
}

namespace reneverse.sdk { }
namespace Com.Reneverse.GamedevEssentials.HRZ_Leaderboard { }
