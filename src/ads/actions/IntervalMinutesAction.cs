/*
 * Limits an ad to countPerInterval uses within each value minutes. It keeps a list of watch times
 * and passes once the oldest of them is at least value minutes old. The times are loaded from the
 * serializeAs storage key when present. Otherwise the list starts with a single DateTime.MinValue,
 * so the rule passes at once. Each use replaces the oldest time with the current time and, when
 * serializeAs is set, saves the list.
 */
namespace Assets.game.logic.ads.actions
{
    using System;
    using CodeWriter.Logging;
    using CodeWriter.Storage;
    using CodeWriter.Unity;
    using game.model.ads;

    internal class IntervalMinutesAction : IAction
    {
        private static readonly ILog m_log = LogManager.GetLogger("Ads");
        private readonly AdsActionDef m_def;
        private readonly IStorage m_storage = Locator.Resolve<IStorage>();
        private DateTime[] m_times;

        public IntervalMinutesAction(AdsActionDef def)
        {
            m_def = def;
            // Without serializeAs, watch times live only in memory and start over each time the
            // rule is created.
            if (m_def.serializeAs != null && m_storage.HasKey(m_def.serializeAs))
                m_times = AtomStorage.ParseDateTimeArray(m_storage.GetString(m_def.serializeAs, string.Empty));
            else
                m_times = new[] {DateTime.MinValue};
            if (def.value < 0)
                throw new ArgumentOutOfRangeException("value", def.value + " at " + name);
        }

        public string name { get { return m_def.name; } }

        public bool IsTrue(string caller)
        {
            // For example, with value 30 and times 10:00 and 10:20, at 10:25 the oldest time is 25
            // minutes old and the rule stays locked; at 10:30 it passes.
            var spendMinutes = (DateTime.Now - GetOldestWatchTime()).TotalMinutes;
            if (spendMinutes >= m_def.value)
                return true;
            if (m_log.isDebugEnabled)
                m_log.DebugFormat("{0} locked by {1}: {2} < {3}", caller, m_def.name, Math.Round(spendMinutes, 2), m_def.value);
            return false;
        }

        public void OnUse()
        {
            SetLastWatchTime(DateTime.Now);
        }

        public void OnView()
        {
        }

        private DateTime GetOldestWatchTime()
        {
            var min = GetMinDateIndex(m_times);
            // An empty list counts as never watched, so the rule passes.
            return min == -1 ? DateTime.MinValue : m_times[min];
        }

        private void SetLastWatchTime(DateTime dt)
        {
            // Sizes the list to countPerInterval: growing adds DateTime default entries, which
            // count as the oldest and get filled first, and shrinking drops trailing entries.
            Array.Resize(ref m_times, m_def.countPerInterval);
            var min = GetMinDateIndex(m_times);
            m_times[min] = dt;
            if (m_def.serializeAs != null)
            {
                if (m_log.isDebugEnabled)
                    m_log.DebugFormat("Save {0} as {1}", m_def.name, m_def.serializeAs);
                m_storage.SetString(m_def.serializeAs, AtomStorage.Stringify(m_times));
            }
        }

        /// <summary>
        /// Returns -1 for an empty array; when entries tie, the first one wins.
        /// </summary>
        private static int GetMinDateIndex(DateTime[] arr)
        {
            int idx = -1;
            for (int i = 0; i < arr.Length; i++)
            {
                if (idx == -1 || arr[i] < arr[idx])
                    idx = i;
            }
            return idx;
        }
    }
}
