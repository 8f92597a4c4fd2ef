/*
 * Decides when each kind of ad may be cached or shown, and shows it through IAdsService. Each
 * feature's gate combines three things: whether the service has an ad loaded, a shared "__cache__"
 * rule list, and a per-feature rule list held in an AdsEngine. The constructor registers the
 * numeric variables the rules compare against and one rule list per key from AdsDef. Every key
 * checked later must be registered here, or the engine throws. The Show methods check readiness
 * again inside a Future, then mark the feature's rules as used, then ask the service to show the
 * ad. Having a purchase suppresses interstitials, the start video and the banner.
 */
namespace Assets.game.logic.ads
{
    using System;
    using CodeWriter.Async;
    using CodeWriter.Ads;
    using CodeWriter.Logging;
    using CodeWriter.Unity;
    using game.logic.account;
    using game.logic.stats;
    using game.logic.tutorial;
    using UnityEngine;

    public class Ads
    {
        private static readonly ILog m_log = LogManager.GetLogger(typeof(Ads));
        private readonly model.ads.AdsDef m_def;
        private readonly IAdsService m_adsService = Locator.Resolve<IAdsService>();
        private readonly IAccount m_account = Locator.Resolve<IAccount>();
        private readonly Stats m_stats = Locator.Resolve<Stats>();
        private readonly Tutorial m_tutorial = Locator.Resolve<Tutorial>();
        private readonly AdsEngine m_engine = new AdsEngine();
        /// <summary>
        /// Counts defeats reported to this instance. It is not stored, so it starts at zero each
        /// time Ads is created, and it is exposed to rules as "game_losses".
        /// </summary>
        private int m_gameLosses;

        public Ads(model.ads.AdsDef def)
        {
            m_def = def;
            // The getters run every time a compare rule is checked, so the rules see current
            // statistics rather than values captured at registration.
            m_engine.RegisterVariable("sessions_count", () => m_stats.sessionsCount);
            m_engine.RegisterVariable("sessions_length_minutes", () => (int)m_stats.totalSessionsTimeSpan.TotalMinutes);
            m_engine.RegisterVariable("current_session_seconds", () => (int)m_stats.currentSessionTimeSpan.TotalSeconds);
            // Gives 1 when the GameSpeed tutorial is completed and 0 otherwise, so a rule can
            // require completion with an "equal" comparison against 1.
            m_engine.RegisterVariable("tutorial_completed", () => m_tutorial.Get(Defines.Tutorial.GameSpeed).completed ? 1 : 0);
            m_engine.RegisterVariable("game_losses", () => m_gameLosses);            
            m_engine.RegisterVariable("roulette_gold_fee", () => m_account.spinGoldFee.value);
            // Each key gets its own rule list built from its AdsDef entry; an invalid rule
            // definition throws here, while Ads is being constructed.
            m_engine.RegisterActions(ACTIONS.REWARDED.GAME, def.gameRewarded);
            m_engine.RegisterActions(ACTIONS.REWARDED.ROULETTE, def.rouletteRewarded);
            m_engine.RegisterActions(ACTIONS.INTERSTITIAL.GAME, def.gameInterstitial);
            m_engine.RegisterActions(ACTIONS.BANNER, def.banner);
            m_engine.RegisterActions(ACTIONS.REWARDED.COLLECTION, def.collectionRewarded);
            m_engine.RegisterActions(ACTIONS.REWARDED.ADSTIMEBONUS, def.dailybonusRewarded);
            m_engine.RegisterActions(ACTIONS.REWARDED.SKIP_QUEST, def.skipQuestRewarded);
            m_engine.RegisterActions(ACTIONS.REWARDED.CONTINUE_AFTER_FAIL, def.continueAfterFailRewarded    );
            // The cache keys control whether ads get preloaded and are also part of every
            // readiness check next to the feature key.
            m_engine.RegisterActions(ACTIONS.__CACHE__.INTERSTITIAL, def.cacheInterstitial);
            m_engine.RegisterActions(ACTIONS.__CACHE__.REWARDED, def.cacheRewarded);
            m_engine.RegisterActions(ACTIONS.__CACHE__.START_VIDEO, def.cacheStartVideo);
        }

        public bool IsGameRewardedReady
        {
            // All three conditions must hold; for example, a loaded rewarded ad still reports not
            // ready if the "__cache__rewarded" rules fail.
            get { return m_adsService.isRewardedAdAvailable && m_engine.CheckActions(ACTIONS.__CACHE__.REWARDED) && m_engine.CheckActions(ACTIONS.REWARDED.GAME); }
        }

        /// <summary>
        /// Skips the "game_rewarded" rules, and ShowGameDoubleRewarded never calls UseActions, so
        /// showing it leaves the counters and intervals of every rule list unchanged.
        /// </summary>
        public bool IsGameDoubleRewardedReady
        {
            get { return m_adsService.isRewardedAdAvailable && m_engine.CheckActions(ACTIONS.__CACHE__.REWARDED); }
        }

        public bool IsRouletteRewardedReady
        {
            get { return m_adsService.isRewardedAdAvailable && m_engine.CheckActions(ACTIONS.__CACHE__.REWARDED) && m_engine.CheckActions(ACTIONS.REWARDED.ROULETTE); }
        }

        public bool IsGameInterstitialReady
        {
            // A player with any purchase never gets a game interstitial, whatever the rules say.
            get { return !m_account.hasPurchases.value && m_adsService.isInterstitialAdAvailable && m_engine.CheckActions(ACTIONS.__CACHE__.INTERSTITIAL) && m_engine.CheckActions(ACTIONS.INTERSTITIAL.GAME); }
        }

        public bool IsStartVideoReady
        {
            // The start video plays through the interstitial slot and has only its cache rule,
            // with no separate feature rule.
            get { return !m_account.hasPurchases.value && m_adsService.isInterstitialAdAvailable && m_engine.CheckActions(ACTIONS.__CACHE__.START_VIDEO); }
        }

        public bool IsSkipQuestReady
        {
            get { return m_adsService.isRewardedAdAvailable && m_engine.CheckActions(ACTIONS.__CACHE__.REWARDED) && m_engine.CheckActions(ACTIONS.REWARDED.SKIP_QUEST); }
        }       

        public bool IsContinueAfterFailReady
        {
            get { return m_adsService.isRewardedAdAvailable && m_engine.CheckActions(ACTIONS.__CACHE__.REWARDED) && m_engine.CheckActions(ACTIONS.REWARDED.CONTINUE_AFTER_FAIL); }
        }

        public bool IsCollectionRewardedReady
        {
            get { return m_adsService.isRewardedAdAvailable && m_engine.CheckActions(ACTIONS.__CACHE__.REWARDED) && m_engine.CheckActions(ACTIONS.REWARDED.COLLECTION); }
        }

        public bool IsAdsTimeBonusRewardedReady
        {
            get { return m_adsService.isRewardedAdAvailable && m_engine.CheckActions(ACTIONS.__CACHE__.REWARDED) && m_engine.CheckActions(ACTIONS.REWARDED.ADSTIMEBONUS); }
        }
		
		/// <summary>
		/// Passed into AdsNotAvailableException so callers can tell "still loading" apart from
		/// "blocked by rules".
		/// </summary>
		public bool IsRewardedAdLoading
		{
			get { return m_adsService.isRewardedAdLoading; }
		}

        public int GetNextGameRewardedAdsReward()
        {
            // Unity's integer Random.Range excludes the upper bound, so each award entry is
            // equally likely; for example, with three entries it picks index 0, 1 or 2.
            return m_def.gameRewarded.award[UnityEngine.Random.Range(0, m_def.gameRewarded.award.Length)];
        }

        /// <summary>
        /// Asks the service to load an interstitial for the start video only when the
        /// "__cache__startVideo" rules pass.
        /// </summary>
        public void CacheStartVideo()
        {
            if (m_engine.CheckActions(ACTIONS.__CACHE__.START_VIDEO))
                m_adsService.CacheInterstitial();
        }

        /// <summary>
        /// Preloads an interstitial at game start so that it may already be loaded when
        /// ShowGameInterstitial runs later, provided the interstitial cache rules allow it.
        /// </summary>
        public void OnGameStarted()
        {
            if (m_engine.CheckActions(ACTIONS.__CACHE__.INTERSTITIAL))
                m_adsService.CacheInterstitial();
        }

        /// <summary>
        /// Feeds the "game_losses" variable; a compare rule with afterUse "restart" counts losses
        /// from its last use or view.
        /// </summary>
        public void OnGameDefeat()
        {
            m_gameLosses++;
        }

        public void ForceHideBanner()
        {
            m_adsService.HideBanner(true);
        }

        /// <summary>
        /// Requests a rewarded ad preload first, then shows the banner only for players without
        /// purchases whose banner rules pass; otherwise the banner is hidden.
        /// </summary>
        public void CheckBanner()
        {
            if (m_engine.CheckActions(ACTIONS.__CACHE__.REWARDED))
                m_adsService.CacheRewarded();
            if (!m_account.hasPurchases.value && m_engine.CheckActions(ACTIONS.BANNER))
                m_adsService.ShowBanner();
            else
                m_adsService.HideBanner(false);
        }

        /// <summary>
        /// Calls OnView on the game rewarded rules: compare rules with afterUse "restart" reset
        /// their baseline, while interval and gold rules do nothing.
        /// </summary>
        public void ViewGameRewared()
        {
            m_engine.ViewActions(ACTIONS.REWARDED.GAME);
        }

        /// <summary>
        /// Readiness is checked inside the Future.Run delegate, so it is evaluated when the
        /// delegate runs and an unready ad ends in the exception instead of a shown ad.
        /// </summary>
        public Future ShowGameInterstitial()
        {            
            return Future.Run(() =>
            {
                if (!IsGameInterstitialReady)
                    throw new AdsNotAvailableException("GameInterstitial", false);
                m_log.Debug("ShowGameInterstitialAd");
                // Rules are marked used before the ad is shown, so interval times and restart
                // baselines move forward even if the service then fails to show it.
                m_engine.UseActions(ACTIONS.INTERSTITIAL.GAME);
                return m_adsService.ShowInterstitialAd();
            });
        }

        public Future ShowCollectionRewarded()
        {
            return Future.Run(() =>
            {
                if (!IsCollectionRewardedReady)
                    throw new AdsNotAvailableException("CollectionRewarded", IsRewardedAdLoading);
                m_log.Debug("ShowCollectionRewarded");
                m_engine.UseActions(ACTIONS.REWARDED.COLLECTION);
                return m_adsService.ShowRewardedAd();
            });
        }

        public Future ShowAdsTimeBonusRewarded()
        {
            return Future.Run(() =>
            {
                if (!IsAdsTimeBonusRewardedReady)
                    throw new AdsNotAvailableException("AdsTimeBonusRewarded", IsRewardedAdLoading);
                m_log.Debug("ShowDailyBonusRewarded");
                m_engine.UseActions(ACTIONS.REWARDED.ADSTIMEBONUS);
                return m_adsService.ShowRewardedAd();
            });
        }

        public Future ShowGameDoubleRewarded()
        {
            return Future.Run(() =>
            {
                if (!IsGameDoubleRewardedReady)
                    throw new AdsNotAvailableException("GameDoubleRewarded", IsRewardedAdLoading);
                m_log.Debug("ShowGameDoubleRewarded");
                // No UseActions call here, so this ad consumes no interval slot and resets no
                // counter.
                return m_adsService.ShowRewardedAd();
            });
        }

        public Future ShowGameRewarded()
        {
            return Future.Run(() =>
            {
                if (!IsGameRewardedReady)
                    throw new AdsNotAvailableException("GameRewarded", IsRewardedAdLoading);                
                m_log.Debug("ShowGameRewarded");
                m_engine.UseActions(ACTIONS.REWARDED.GAME);
                return m_adsService.ShowRewardedAd();
            });
        }

        public Future ShowRouletteRewarded()
        {
            return Future.Run(() =>
            {
                if (!IsRouletteRewardedReady)
                    throw new AdsNotAvailableException("RouletteRewarded", IsRewardedAdLoading);
                m_log.Debug("ShowRouletteRewarded");
                m_engine.UseActions(ACTIONS.REWARDED.ROULETTE);
                return m_adsService.ShowRewardedAd();
            });
        }

        public Future ShowStartVideo()
        {
            return Future.Run(() =>
            {
                if (!IsStartVideoReady)
                    throw new AdsNotAvailableException("ShowStartVideo", IsRewardedAdLoading);
                return m_adsService.ShowInterstitialAd();
            });
        }

        public Future ShowSkipQuest()
        {
            return Future.Run(() =>
            {
                if (!IsSkipQuestReady)
                    throw new AdsNotAvailableException("ShowSkipQuest", IsRewardedAdLoading);
                m_engine.UseActions(ACTIONS.REWARDED.SKIP_QUEST);
                return m_adsService.ShowRewardedAd();
            });
        }

        public Future ShowContinueAfterFail()
        {
            return Future.Run(() =>
            {
                if (!IsContinueAfterFailReady)
                    throw new AdsNotAvailableException("ShowContinueAfterFail", IsRewardedAdLoading);
                m_engine.UseActions(ACTIONS.REWARDED.CONTINUE_AFTER_FAIL);
                return m_adsService.ShowRewardedAd();
            });
        }

        /// <summary>
        /// Action keys shared between registration and checks; CheckActions receives these values
        /// as the caller name that rules write into their debug logs.
        /// </summary>
        private static class ACTIONS
        {
            public const string BANNER = "banner";

            public static class INTERSTITIAL
            {
                public const string GAME = "game_interstitial";
            }

            public static class REWARDED
            {
                public const string GAME = "game_rewarded";
                public const string ROULETTE = "roulette_rewarded";
                public const string COLLECTION = "collection_rewarded";
                public const string ADSTIMEBONUS = "adsTimeBonus_rewarded";
                public const string CONTINUE_AFTER_FAIL = "continue_after_fail";
                public const string SKIP_QUEST = "skip_quest";
            }

            public static class __CACHE__
            {
                public const string REWARDED = "__cache__rewarded";
                public const string INTERSTITIAL = "__cache__interstitial";
                public const string START_VIDEO = "__cache__startVideo";
            }
        }
    }

    /// <summary>
    /// Thrown by the Show methods when an ad is not ready; IsAdsLoading separates an ad that is
    /// still loading from one blocked by rules or availability.
    /// </summary>
    public class AdsNotAvailableException : InvalidOperationException
    {
        public AdsNotAvailableException(string type, bool isLoading) : base(string.Format("{0} ads not available", type))
        {
            IsAdsLoading = isLoading;
        }

        public bool IsAdsLoading { get; private set; }
    }
}
