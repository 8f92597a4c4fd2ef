/*
 * An ad rule that passes only when the player is close to affording a roulette spin: gold must be
 * below the current gold spin fee but above that fee multiplied by the configured percent. For
 * example, if the fee is 100 and the fee times percent is 50, any gold from 51 to 99 passes.
 */
namespace Assets.game.logic.ads.actions
{
    using System;
    using CodeWriter.Logging;
    using CodeWriter.Unity;
    using game.model.ads;
    using game.logic.account;

    internal class RouletteGoldFeePercentAction : IAction
    {
        private static readonly ILog m_log = LogManager.GetLogger("Ads");
        private readonly AdsActionDef m_def;
        private readonly IAccount m_account = Locator.Resolve<IAccount>();

        public RouletteGoldFeePercentAction(AdsActionDef def)
        {
            m_def = def;
            // Zero or negative percents are rejected when the rule is created.
            if (def.percent <= 0)
                throw new ArgumentOutOfRangeException("percent", def.percent + " at " + name);
        }

        public string name { get { return m_def.name; } }

        public bool IsTrue(string caller)
        {
            var gold = m_account.gold.value;
            var gold_fee = m_account.spinGoldFee.value;
            var gold_fee_percent = gold_fee * m_def.percent;

            // Both bounds are strict, so gold exactly equal to the fee, or to the fee times
            // percent, locks the rule.
            if (gold < gold_fee && gold > gold_fee_percent)
                return true;

            if (m_log.isDebugEnabled)
                m_log.DebugFormat("{0} locked by {1} : {2} < {3}", caller, m_def.name, gold, gold_fee_percent);

            return false;
        }

        public void OnUse()
        {}

        public void OnView()
        {}
    }
}
