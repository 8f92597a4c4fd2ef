/*
 * An ad rule that always fails, which blocks every key it is attached to; it writes a debug log
 * naming the blocked caller, and use and view do nothing.
 */
namespace Assets.game.logic.ads.actions
{
    using CodeWriter.Logging;
    using game.model.ads;

    internal class DisableAction : IAction
    {
        private static readonly ILog m_log = LogManager.GetLogger("Ads");
        private readonly AdsActionDef m_def;

        public DisableAction(AdsActionDef def)
        {
            m_def = def;
        }

        public bool IsTrue(string caller)
        {
            if (m_log.isDebugEnabled)
                m_log.DebugFormat("{0} locked by {1}", caller, m_def.name);
            return false;
        }

        public void OnUse()
        {
        }

        public void OnView()
        {
        }
    }
}
