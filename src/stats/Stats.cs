namespace Assets.game.logic.stats
{
    using System;
    using CodeWriter.Async;
    using CodeWriter.Storage;
    using CodeWriter.Unity;

    /// <summary>
    /// Play sessions kept in IStorage. Each Stats created starts one more session.
    /// </summary>
    public sealed class Stats
    {
        private readonly IStorage m_storage = Locator.Resolve<IStorage>();
        private readonly DateTime m_sessionStart = DateTime.Now;
        private readonly Atom<int> m_sessionsCount;
        private readonly Atom<int> m_totalSeconds;
        private readonly int m_previousSeconds;

        public Stats()
        {
            m_sessionsCount = AtomStorage.IntValue(m_storage, "sc", 0);
            m_sessionsCount.value++;
            m_totalSeconds = AtomStorage.IntValue(m_storage, "sts", 0);
            m_previousSeconds = m_totalSeconds.value;
        }

        public int sessionsCount
        {
            get { return m_sessionsCount.value; }
        }

        public TimeSpan currentSessionTimeSpan
        {
            get { return DateTime.Now - m_sessionStart; }
        }

        /// <summary>
        /// Earlier sessions plus this one. Reading it stores the total, so the time played up to
        /// the last read is kept for the next launch.
        /// </summary>
        public TimeSpan totalSessionsTimeSpan
        {
            get
            {
                m_totalSeconds.value = m_previousSeconds + (int)currentSessionTimeSpan.TotalSeconds;
                return TimeSpan.FromSeconds(m_totalSeconds.value);
            }
        }
    }
}
