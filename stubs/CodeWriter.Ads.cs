// Small working replacement for the maker's CodeWriter.Ads library, written from its callers
// here: the interface the game shows ads through.
namespace CodeWriter.Ads
{
    using CodeWriter.Async;

    public interface IAdsService
    {
        bool isRewardedAdAvailable { get; }
        bool isInterstitialAdAvailable { get; }
        bool isRewardedAdLoading { get; }
        void CacheRewarded();
        void CacheInterstitial();
        Future ShowRewardedAd();
        Future ShowInterstitialAd();
        void ShowBanner();
        void HideBanner(bool force);
    }
}
