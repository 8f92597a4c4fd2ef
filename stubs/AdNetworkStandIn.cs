// Plain stand-in for the ad network: no ads are fetched or shown. Caching loads that kind of ad
// at once, and showing consumes it.
namespace AdNetwork
{
    using System;
    using CodeWriter.Ads;
    using CodeWriter.Async;

    public sealed class StandInAdsService : IAdsService
    {
        public bool isRewardedAdAvailable { get; private set; }
        public bool isInterstitialAdAvailable { get; private set; }

        public bool isRewardedAdLoading
        {
            get { return false; }
        }

        public bool isBannerShown { get; private set; }

        public void CacheRewarded()
        {
            isRewardedAdAvailable = true;
        }

        public void CacheInterstitial()
        {
            isInterstitialAdAvailable = true;
        }

        public Future ShowRewardedAd()
        {
            var loaded = isRewardedAdAvailable;
            isRewardedAdAvailable = false;
            return Shown(loaded);
        }

        public Future ShowInterstitialAd()
        {
            var loaded = isInterstitialAdAvailable;
            isInterstitialAdAvailable = false;
            return Shown(loaded);
        }

        public void ShowBanner()
        {
            isBannerShown = true;
        }

        public void HideBanner(bool force)
        {
            isBannerShown = false;
        }

        private static Future Shown(bool loaded)
        {
            return new Future(loaded ? null : new InvalidOperationException("no ad loaded"));
        }
    }
}
