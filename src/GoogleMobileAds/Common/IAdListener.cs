namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Provides ad events that occur for a single ad.
    /// </summary>
    internal interface IAdListener
    {
        /// <summary>
        /// Fires when an ad received.
        /// </summary>
        void FireAdLoaded();

        /// <summary>
        /// Fires when an ad request failed.
        /// </summary>
        void FireAdFailedToLoad(string message);

        /// <summary>
        /// Fires when an ad is shown.
        /// </summary>
        void FireAdOpened();

        /// <summary>
        /// Fires when the ad is about to return to the application after
        /// a click.
        /// </summary>
        void FireAdClosing();

        /// <summary>
        /// Fires when an ad is closed.
        /// </summary>
        void FireAdClosed();

        /// <summary>
        /// Fires when the ad is about to return to the application.
        /// </summary>
        void FireAdLeftApplication();
    }
}
