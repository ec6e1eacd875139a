using UnityEngine;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// An interface that defines the behavior of a banner ad plugin for Unity.
    /// </summary>
    internal interface IGoogleMobileAdsBannerClient
    {
        /// <summary>
        /// Creates an ad view with the specified ad unit ID and ad size.
        /// </summary>
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        /// <summary>
        /// Loads an ad.
        /// </summary>
        void LoadAd(AdRequest request);

        /// <summary>
        /// Shows the ad on the screen.
        /// </summary>
        void ShowBannerView();

        /// <summary>
        /// Hides the ad from the screen.
        /// </summary>
        void HideBannerView();

        /// <summary>
        /// Destroys the ad view.
        /// </summary>
        void DestroyBannerView();
    }
}
