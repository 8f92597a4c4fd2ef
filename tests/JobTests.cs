/*
 * Runs the game end to end: each test calls Game.Start, which runs Bootstrap over the shipped data
 * files, then resolves services from Locator and checks their values. Tests that pass one save
 * path to Game.Start twice check what survives a restart, because the second start builds every
 * service again from that file. The ads service is cast to its concrete type, so tests can see
 * whether an ad is loaded and whether the banner is shown.
 */
namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AdNetwork;
    using Analytics;
    using Assets.game.logic.account;
    using Assets.game.logic.ads;
    using Assets.game.logic.adsStore;
    using Assets.game.logic.adsTimeBonus;
    using Assets.game.logic.analytics;
    using Assets.game.logic.tutorial;
    using Assets.game.model.knife;
    using CodeWriter.Ads;
    using CodeWriter.Unity;
    using Xunit;

    /// <summary>
    /// One test for each job of shared/JOBS.md, through the start class and the shipped data.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// These properties resolve on every read, so after a second Game.Start they return the new
        /// instances.
        /// </summary>
        private static IAccount account
        {
            get { return Locator.Resolve<IAccount>(); }
        }

        private static Ads ads
        {
            get { return Locator.Resolve<Ads>(); }
        }

        /// <summary>
        /// The cast relies on Bootstrap registering StandInAdsService as the IAdsService.
        /// </summary>
        private static StandInAdsService adsService
        {
            get { return (StandInAdsService)Locator.Resolve<IAdsService>(); }
        }

        [Fact]
        public void AccountStartsFromSettingsAndKeepsChanges()
        {
            var save = Game.NewSavePath();
            Game.Start(save);
            // These are the values the shipped account.json is expected to give a new save.
            Assert.Equal(500, account.gold.value);
            Assert.Equal(3, account.tickets.value);
            Assert.Equal("level_1", account.activeLevel.value);
            Assert.Equal("knife_1", account.activeKnife.value);
            Assert.Equal(new[] {"knife_1"}, account.knives.value);
            Assert.Equal(new[] {"level_1"}, account.levels.value);
            Assert.False(account.hasPurchases.value);

            // Each set writes to the save file, so the second Start below reads these values back
            // instead of the settings.
            account.gold.value = 42;
            account.tickets.value = 7;
            account.bestScore.value = 31;
            account.activeKnife.value = "knife_2";
            account.knives.value = new[] {"knife_1", "knife_2"};
            account.hasPurchases.value = true;
            Game.Start(save);
            Assert.Equal(42, account.gold.value);
            Assert.Equal(7, account.tickets.value);
            Assert.Equal(31, account.bestScore.value);
            Assert.Equal("knife_2", account.activeKnife.value);
            Assert.Equal(new[] {"knife_1", "knife_2"}, account.knives.value);
            Assert.True(account.hasPurchases.value);
        }

        [Fact]
        public void SpinFeesFollowTheStepAndStopAtTheLastEntry()
        {
            var save = Game.NewSavePath();
            Game.Start(save);
            // A new save starts at 100 gold and 1 ticket, and one increment moves each fee to 200
            // and 2.
            Assert.Equal(100, account.spinGoldFee.value);
            Assert.Equal(1, account.spinTicketsFee.value);
            account.IncrementGoldFeeIndex();
            account.IncrementTicketFeeIndex();
            Assert.Equal(200, account.spinGoldFee.value);
            Assert.Equal(2, account.spinTicketsFee.value);
            // The five more increments are expected to leave the gold fee at 800. The restart then
            // shows that both reached positions were stored.
            for (int i = 0; i < 5; i++)
                account.IncrementGoldFeeIndex();
            Assert.Equal(800, account.spinGoldFee.value);
            Game.Start(save);
            Assert.Equal(800, account.spinGoldFee.value);
            Assert.Equal(2, account.spinTicketsFee.value);
        }

        [Fact]
        public void BestScoreIsStoredPerKnifeMode()
        {
            var save = Game.NewSavePath();
            Game.Start(save);
            // Only Endless is set, and Classic still reads 0 after the restart, so each mode keeps
            // its own stored score.
            account.BestScoreByKnifeMode(KnifeMode.Endless).value = 12;
            Game.Start(save);
            Assert.Equal(12, account.BestScoreByKnifeMode(KnifeMode.Endless).value);
            Assert.Equal(0, account.BestScoreByKnifeMode(KnifeMode.Classic).value);
            Assert.Throws<KeyNotFoundException>(() => account.BestScoreByKnifeMode((KnifeMode)99));
        }

        [Fact]
        public void GrabbedKnifeSetsAppendOnlyNewSets()
        {
            Game.Start();
            // A new account already holds set_1. Adding set_1 again leaves the list unchanged,
            // while set_2 is appended at the end.
            Assert.Equal(new[] {"set_1"}, account.grabbedKnifeSets.value);
            account.AddGrabbedKnifeSet("set_2");
            account.AddGrabbedKnifeSet("set_1");
            Assert.Equal(new[] {"set_1", "set_2"}, account.grabbedKnifeSets.value);
        }

        [Fact]
        public void AdIsReadyOnlyWhenLoadedAndItsGatesPass()
        {
            Game.Start();
            // Nothing is loaded yet, so no slot is ready. CheckBanner is expected to cache a
            // rewarded ad, as the banner test checks, and that makes these slots ready.
            Assert.False(ads.IsCollectionRewardedReady);
            ads.CheckBanner();
            Assert.True(ads.IsCollectionRewardedReady);
            Assert.True(ads.IsSkipQuestReady);
            Assert.True(ads.IsContinueAfterFailReady);
            // StandInAdsService reports isRewardedAdLoading as false, so this holds whatever the
            // gates say.
            Assert.False(ads.IsRewardedAdLoading);
            Assert.False(ads.IsStartVideoReady);
            // CacheStartVideo leaves an interstitial loaded in the ads service, as the preload
            // test checks, and after that the start video is ready.
            ads.CacheStartVideo();
            Assert.True(ads.IsStartVideoReady);
            // The first session fails gameInterstitial's sessions_count gate.
            Assert.False(ads.IsGameInterstitialReady);

            // After a purchase the start video is no longer ready, but the collection rewarded ad
            // still is, so a purchase closes some slots and not others.
            account.hasPurchases.value = true;
            Assert.False(ads.IsStartVideoReady);
            Assert.True(ads.IsCollectionRewardedReady);
        }

        [Fact]
        public void ShowingUsesTheSlotOrFailsWhenNotReady()
        {
            Game.Start();
            ads.CheckBanner();
            // With no defeats yet, the gameRewarded gates fail, and the show returns a future
            // whose error is AdsNotAvailableException instead of throwing.
            Assert.IsType<AdsNotAvailableException>(ads.ShowGameRewarded().error);
            ads.OnGameDefeat();
            ads.OnGameDefeat();
            // After two defeats the show succeeds and uses up the cached rewarded ad, because the
            // ads service clears its flag when it shows an ad.
            Assert.Null(ads.ShowGameRewarded().error);
            Assert.False(adsService.isRewardedAdAvailable);
            // This loads a rewarded ad again, so the not-ready result below comes from the slot's
            // gate and not from a missing ad.
            ads.CheckBanner();
            // Its "restart" gate counts losses again from the show.
            Assert.False(ads.IsGameRewardedReady);
            // The reloaded ad lets skipQuest show; it was ready straight after CheckBanner in the
            // readiness test, without any defeats.
            Assert.Null(ads.ShowSkipQuest().error);
        }

        [Fact]
        public void BannerShowsAfterTheCheckAndCanBeForcedHidden()
        {
            Game.Start();
            ads.CheckBanner();
            Assert.True(adsService.isBannerShown);
            Assert.True(adsService.isRewardedAdAvailable);
            // A forced hide clears the shown flag even though the banner check passed a moment
            // before.
            ads.ForceHideBanner();
            Assert.False(adsService.isBannerShown);
            ads.CheckBanner();
            // With purchases set before the check, the banner is expected to stay hidden
            // afterwards.
            account.hasPurchases.value = true;
            ads.CheckBanner();
            Assert.False(adsService.isBannerShown);
        }

        [Fact]
        public void InterstitialIsPreloadedWhenTheCacheGatesAllow()
        {
            Game.Start();
            // The first game start is expected to leave no interstitial loaded, while
            // CacheStartVideo does load one.
            ads.OnGameStarted();
            Assert.False(adsService.isInterstitialAdAvailable);
            ads.CacheStartVideo();
            Assert.True(adsService.isInterstitialAdAvailable);
            Assert.Null(ads.ShowStartVideo().error);
            // This sets the game_speed step's stored flag. The next OnGameStarted is expected to
            // leave an interstitial loaded.
            Locator.Resolve<Tutorial>().Get(Assets.game.Defines.Tutorial.GameSpeed).completed = true;
            ads.OnGameStarted();
            Assert.True(adsService.isInterstitialAdAvailable);
        }

        [Fact]
        public void DefeatsAreCountedAndAViewRestartsTheCount()
        {
            Game.Start();
            ads.CheckBanner();
            ads.OnGameDefeat();
            // One defeat is not enough and the second makes the slot ready; the view then resets
            // the count, so the slot is closed again.
            Assert.False(ads.IsGameRewardedReady);
            ads.OnGameDefeat();
            Assert.True(ads.IsGameRewardedReady);
            ads.ViewGameRewared();
            Assert.False(ads.IsGameRewardedReady);
        }

        [Fact]
        public void RewardedGameAdGivesAConfiguredEntry()
        {
            Game.Start();
            // The Select is lazy and runs once, when the assertion enumerates it. The 200 draws
            // are there so every configured entry is expected to appear, and the sorted distinct
            // results must equal 25, 50 and 100.
            var rewards = Enumerable.Range(0, 200).Select(i => ads.GetNextGameRewardedAdsReward());
            Assert.Equal(new[] {25, 50, 100}, rewards.Distinct().OrderBy(r => r));
        }

        [Fact]
        public void AdCountersAddUpAcrossLaunches()
        {
            var save = Game.NewSavePath();
            Game.Start(save);
            // Left(key, limit) is expected to give the limit minus the stored count, with zero as
            // the lowest result in these cases: 5 - 3 = 2, then 5 - 10 gives 0. After the restart,
            // 20 - 10 = 10 shows that the total of 10 was kept.
            Locator.Resolve<AdsStore>().Add("video", 3);
            Assert.Equal(2, Locator.Resolve<AdsStore>().Left("video", 5));
            Locator.Resolve<AdsStore>().Add("video", 7);
            Assert.Equal(0, Locator.Resolve<AdsStore>().Left("video", 5));
            Game.Start(save);
            Assert.Equal(10, Locator.Resolve<AdsStore>().Left("video", 20));
        }

        [Fact]
        public void TimeBonusWaitsIsGrantedAndAwardsGold()
        {
            var save = Game.NewSavePath();
            Game.Start(save);
            var bonus = Locator.Resolve<AdsTimeBonus>();
            Assert.False(bonus.hasBonus.value);
            // A new save is expected to wait for firstAward's interval, between 4 and 5 minutes,
            // and GrantFirst then makes the bonus available at once.
            Assert.InRange(bonus.timeLeft.value, TimeSpan.FromMinutes(4), TimeSpan.FromMinutes(5));
            bonus.GrantFirst();
            Assert.True(bonus.hasBonus.value);
            // A restart keeps the granted first bonus.
            Game.Start(save);
            bonus = Locator.Resolve<AdsTimeBonus>();
            Assert.True(bonus.hasBonus.value);
            // Fee 100 at 0.5 gives 50, raised to firstAward's minimum of 100.
            Assert.Equal(100, bonus.Take().result.gold);
            // The second Start registered new analytics, so this count of 1 comes only from the
            // Take above.
            Assert.Equal(1, ((StandInAnalytics)Locator.Resolve<IAnalytics>()).grabHourBonusCount);
            // After a take, the wait is expected to restart at defaultAward's interval, between 59
            // and 60 minutes.
            Assert.InRange(bonus.timeLeft.value, TimeSpan.FromMinutes(59), TimeSpan.FromMinutes(60));
            // Fee 800 at defaultAward's 0.25 gives 200, above its minimum of 50.
            for (int i = 0; i < 3; i++)
                account.IncrementGoldFeeIndex();
            Assert.Equal(200, bonus.Take().result.gold);
        }
    }
}
