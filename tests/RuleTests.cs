/*
 * Tests for the ad rule engine. Each test builds an ads config with Game.Ads or the two helpers,
 * starts the game with Game.Start, then drives the Ads service from Locator and asserts whether a
 * slot is ready or what error a show returns. A save path from Game.NewSavePath is passed to both
 * starts when a test restarts, so it can check what carries into the next session. Reads of ready
 * flags and shows come after a CheckBanner or OnGameStarted call.
 */
namespace Tests
{
    using System;
    using Assets.game.logic.account;
    using Assets.game.logic.ads;
    using Assets.game.logic.tutorial;
    using Assets.game.model.ads;
    using CodeWriter.Unity;
    using Xunit;

    /// <summary>
    /// The gate actions and the ad rules that the jobs rest on, with config built here.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Resolved from Locator on every read rather than cached, so each use after a Game.Start
        /// goes through whatever Ads the locator holds at that moment.
        /// </summary>
        private static Ads ads
        {
            get { return Locator.Resolve<Ads>(); }
        }

        /// <summary>
        /// The name is fixed to "c". afterUse stays null unless a test passes one, as
        /// BadNamesThrowWhenTheSlotIsUsed does with "reset".
        /// </summary>
        private static AdsActionDef Compare(string variable, string comp, int value, string afterUse = null)
        {
            return new AdsActionDef {name = "c", type = "compare", variable = variable, comp = comp, value = value, afterUse = afterUse};
        }

        /// <summary>
        /// value carries the window length in minutes and countPerInterval the uses allowed in it.
        /// Only the test that passes serializeAs restarts on the same save and expects the earlier
        /// uses to still count.
        /// </summary>
        private static AdsActionDef Interval(int minutes, int count, string serializeAs = null)
        {
            return new AdsActionDef {name = "i", type = "interval_minutes", value = minutes, countPerInterval = count, serializeAs = serializeAs};
        }

        /// <summary>
        /// The three flags are the readiness after zero, one and two OnGameDefeat calls. For
        /// example, "equal" against 1 is ready only after exactly one defeat.
        /// </summary>
        [Theory]
        [InlineData("greater_or_equal", false, true, true)]
        [InlineData("equal", false, true, false)]
        [InlineData("less_or_equal", true, true, false)]
        public void CompareAgainstOne(string comp, bool atZero, bool atOne, bool atTwo)
        {
            Game.Start(adsDef: Game.Ads(gameRewarded: new[] {Compare("game_losses", comp, 1)}));
            ads.CheckBanner();
            Assert.Equal(atZero, ads.IsGameRewardedReady);
            ads.OnGameDefeat();
            Assert.Equal(atOne, ads.IsGameRewardedReady);
            ads.OnGameDefeat();
            Assert.Equal(atTwo, ads.IsGameRewardedReady);
        }

        [Fact]
        public void CompareReadsTheSessionTutorialAndFeeVariables()
        {
            var save = Game.NewSavePath();
            var def = Game.Ads(gameRewarded: new[]
            {
                Compare("sessions_count", "greater_or_equal", 2), Compare("current_session_seconds", "less_or_equal", 60),
                Compare("sessions_length_minutes", "less_or_equal", 1), Compare("tutorial_completed", "equal", 1),
                Compare("roulette_gold_fee", "equal", 100),
            });
            Game.Start(save, def);
            ads.CheckBanner();
            // Marked during the first session, yet the slot stays closed because sessions_count is
            // still below 2. Only the second start on the same save passes all five comparisons.
            Locator.Resolve<Tutorial>().Get(Assets.game.Defines.Tutorial.GameSpeed).completed = true;
            Assert.False(ads.IsGameRewardedReady);
            Game.Start(save, def);
            ads.CheckBanner();
            Assert.True(ads.IsGameRewardedReady);
            // After this call roulette_gold_fee no longer equals 100, so the slot closes again
            // without a restart.
            Locator.Resolve<IAccount>().IncrementGoldFeeIndex();
            Assert.False(ads.IsGameRewardedReady);
        }

        [Theory]
        [InlineData("compare", "game_losses", "bigger", 0, 0f)]
        [InlineData("compare", null, "equal", 0, 0f)]
        [InlineData("interval_minutes", null, null, -1, 0f)]
        [InlineData("roulette_gold_fee_percent", null, null, 0, 0f)]
        [InlineData("skip", null, null, 0, 0f)]
        public void BadActionConfigThrowsAtStart(string type, string variable, string comp, int value, float percent)
        {
            var action = new AdsActionDef {name = "bad", type = type, variable = variable, comp = comp, value = value, countPerInterval = 1, percent = percent};
            Assert.ThrowsAny<ArgumentException>(() => Game.Start(adsDef: Game.Ads(gameRewarded: new[] {action})));
        }

        [Fact]
        public void BadNamesThrowWhenTheSlotIsUsed()
        {
            // Unlike the rows above, afterUse "reset" and variable "level" get through Game.Start.
            // They only fail on use, and each slot reports it differently, as the next assertions
            // show.
            Game.Start(adsDef: Game.Ads(gameRewarded: new[] {Compare("game_losses", "equal", 0, "reset")}, gameInterstitial: new[] {Compare("level", "equal", 0)}));
            ads.CheckBanner();
            Assert.IsType<ArgumentOutOfRangeException>(ads.ShowGameRewarded().error);
            ads.OnGameStarted();
            Assert.Throws<ArgumentOutOfRangeException>(() => ads.IsGameInterstitialReady);
            // A fresh AdsEngine checking "game_rewarded" throws the same exception type as the
            // configured slots.
            Assert.Throws<ArgumentOutOfRangeException>(() => new AdsEngine().CheckActions("game_rewarded"));
        }

        [Fact]
        public void DisableLocksItsSlot()
        {
            Game.Start(adsDef: Game.Ads(gameRewarded: new[] {new AdsActionDef {name = "off", type = "disable"}}));
            ads.CheckBanner();
            Assert.False(ads.IsGameRewardedReady);
            // The disable action closes only its own slot; double rewarded is not configured here
            // and stays ready.
            Assert.True(ads.IsGameDoubleRewardedReady);
        }

        [Fact]
        public void IntervalAllowsCountUsesAndKeepsSerializedTimes()
        {
            var save = Game.NewSavePath();
            var def = Game.Ads(gameRewarded: new[] {Interval(10, 2, "ads.gr")});
            Game.Start(save, def);
            for (int i = 0; i < 2; i++)
            {
                ads.CheckBanner();
                Assert.Null(ads.ShowGameRewarded().error);
            }
            // Two uses in a ten-minute window are spent, so a third check is not ready. The same
            // holds after restarting on the save, because the times are kept under "ads.gr".
            ads.CheckBanner();
            Assert.False(ads.IsGameRewardedReady);
            Game.Start(save, def);
            ads.CheckBanner();
            Assert.False(ads.IsGameRewardedReady);
        }

        [Fact]
        public void RouletteGoldFeePercentBoundsAreStrict()
        {
            Game.Start(adsDef: Game.Ads(rouletteRewarded: new[] {new AdsActionDef {name = "r", type = "roulette_gold_fee_percent", percent = 0.5f}}));
            ads.CheckBanner();
            var gold = Locator.Resolve<IAccount>().gold;
            // With percent 0.5, the rows expect readiness only for gold strictly between 50 and
            // 100; both boundary values return false.
            foreach (var pair in new[] {Tuple.Create(100, false), Tuple.Create(99, true), Tuple.Create(51, true), Tuple.Create(50, false)})
            {
                gold.value = pair.Item1;
                Assert.Equal(pair.Item2, ads.IsRouletteRewardedReady);
            }
        }

        [Fact]
        public void InterstitialShowUsesItsSlotAndDoubleRewardedNone()
        {
            Game.Start(adsDef: Game.Ads(gameRewarded: new[] {Interval(10, 1)}, gameInterstitial: new[] {Interval(10, 1)}));
            ads.OnGameStarted();
            Assert.Null(ads.ShowGameInterstitial().error);
            ads.OnGameStarted();
            Assert.False(ads.IsGameInterstitialReady);
            ads.CheckBanner();
            Assert.Null(ads.ShowGameDoubleRewarded().error);
            ads.CheckBanner();
            Assert.True(ads.IsGameRewardedReady);
        }

        [Fact]
        public void SkipQuestAndContinueAfterFailUseTheirOwnSlots()
        {
            // Skip quest and continue after fail each get one use per ten minutes. Spending those
            // uses leaves the interstitial's own allowance intact.
            var def = Game.Ads(gameInterstitial: new[] {Interval(10, 1)});
            def.skipQuestRewarded.actions = new[] {Interval(10, 1)};
            def.continueAfterFailRewarded.actions = new[] {Interval(10, 1)};
            Game.Start(adsDef: def);
            ads.CheckBanner();
            Assert.Null(ads.ShowContinueAfterFail().error);
            ads.CheckBanner();
            Assert.False(ads.IsContinueAfterFailReady);
            Assert.Null(ads.ShowSkipQuest().error);
            ads.CheckBanner();
            Assert.False(ads.IsSkipQuestReady);
            ads.OnGameStarted();
            Assert.True(ads.IsGameInterstitialReady);
        }
    }
}
