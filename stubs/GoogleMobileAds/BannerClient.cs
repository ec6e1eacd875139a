// Stand-in for the ad network: it shows no ad and fetches nothing, and prints what the banner does.
using GoogleMobileAds.Api;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    internal class BannerClient : IGoogleMobileAdsBannerClient
    {
        public void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            Debug.Log("banner: created at the " + position);
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("banner: ad requested");
        }

        public void ShowBannerView()
        {
            Debug.Log("banner: shown");
        }

        public void HideBannerView()
        {
            Debug.Log("banner: hidden");
        }

        public void DestroyBannerView()
        {
            Debug.Log("banner: destroyed");
        }
    }
}
