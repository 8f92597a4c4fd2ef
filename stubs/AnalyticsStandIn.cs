// Plain stand-in for the analytics backend: events are logged and counted, not sent.
namespace Analytics
{
    using Assets.game.logic.analytics;
    using CodeWriter.Logging;

    public sealed class StandInAnalytics : IAnalytics
    {
        private static readonly ILog m_log = LogManager.GetLogger("Analytics");

        public int grabHourBonusCount { get; private set; }

        public void GrabHourBonus()
        {
            grabHourBonusCount++;
            m_log.Debug("GrabHourBonus");
        }
    }
}
