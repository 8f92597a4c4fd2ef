/*
 * Offers a repeating gold bonus that unlocks once the current award's interval has passed since
 * the last take. The last take time and a first-take flag are stored, and the flag selects
 * firstAward or defaultAward. timeLeft is computed from those values, and hasBonus is true when
 * timeLeft reaches zero; both use the manual refresh strategy. Take restarts the interval, clears
 * the first flag, reports to analytics, and pays gold based on the current roulette spin gold fee.
 */
namespace Assets.game.logic.adsTimeBonus
{
    using System;
    using CodeWriter.Async;
    using CodeWriter.Storage;
    using CodeWriter.Unity;
    using game.logic.account;
    using game.logic.analytics;
    using game.model.adsTimeBonus;

    public class AdsTimeBonus
    {
        private readonly IStorage m_storage = Locator.Resolve<IStorage>();
        private readonly AdsTimeBonusDef m_def;
        private readonly IAnalytics m_analytics = Locator.Resolve<IAnalytics>();
        private TimerAtom m_timer;
        private readonly IAccount m_account = Locator.Resolve<IAccount>();
        private Atom<bool> m_isFirst;
        private Atom<DateTime> m_lastTime;

        public AdsTimeBonus(AdsTimeBonusDef def)
        {
            m_def = def;
            // Read inside the timeLeft function, which makes that function depend on this timer
            // atom.
            m_timer = new TimerAtom(1);
            m_isFirst = AtomStorage.BoolValue(m_storage, "dbf", true);
            // DateTime.MaxValue means nothing has been stored yet; it is replaced with the current
            // time, so the first interval starts when the game first runs.
            m_lastTime = AtomStorage.DateTimeValue(m_storage, "dbl", DateTime.MaxValue);
            if (m_lastTime.value == DateTime.MaxValue)
                m_lastTime.value = DateTime.Now;
            // The function reads the timeLeft property only when it runs, and timeLeft is assigned
            // in the next statement of the constructor.
            hasBonus = Atom.Func(() => timeLeft.value == TimeSpan.Zero, AtomRefreshStrategy.Manual);
            timeLeft = Atom.Func(() =>
            {
                m_timer.Get();
                var spendTime = DateTime.Now - m_lastTime.value;
                var intervalTime = TimeSpan.FromMinutes(GetAward().intervalMinutes);
                // For example, with a 60-minute interval, 45 minutes elapsed gives 15 minutes
                // left, and 70 minutes gives zero.
                if (spendTime >= intervalTime)
                    return TimeSpan.Zero;
                return intervalTime - spendTime;
            }, AtomRefreshStrategy.Manual);
        }

        public IAtom<bool> hasBonus { get; private set; }
        public IAtom<TimeSpan> timeLeft { get; private set; }

        private AdsTimeBonusAwardDef GetAward()
        {
            return m_isFirst.value ? m_def.firstAward : m_def.defaultAward;
        }

        public void GrantFirst()
        {
            // Only works before the first take; it sets the last time to DateTime.MinValue so that
            // the elapsed time exceeds any interval and the bonus becomes available at once.
            if (!m_isFirst.value)
                return;
            m_lastTime.value = DateTime.MinValue;
        }

        public Future<game.model.shared.award.AwardDef> Take()
        {
            return Future.Sync(() =>
            {
                // The award is chosen before the first flag is cleared, so the first take still
                // pays from firstAward.
                var award = GetAward();
                m_lastTime.value = DateTime.Now;
                if (m_isFirst.value)
                    m_isFirst.value = false;
                m_analytics.GrabHourBonus();
                // The percent amount is truncated and then floored at awardMin; for example, a fee
                // of 200, a percent of 0.25 and a minimum of 30 give max(30, 50) = 50.
                int gold = Math.Max(award.awardMin, (int)(m_account.spinGoldFee.value * award.awardRoulettePercent));
                return game.model.shared.award.AwardDef.NewGoldAward(gold);
            });
        }
    }
}
