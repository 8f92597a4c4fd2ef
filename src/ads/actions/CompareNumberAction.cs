/*
 * An ad rule that compares a registered variable, minus a stored offset, against the configured
 * value using the operator named in def.comp. When afterUse is "restart", a use or a view sets the
 * offset to the variable's current value, so the count starts again from there. For example, with
 * "game_losses" at 5 when the ad is used, value 3 and "greater_or_equal", the rule passes again
 * once losses reach 8.
 */
namespace Assets.game.logic.ads.actions
{
    using System;
    using CodeWriter.Logging;
    using game.model.ads;

    internal class CompareNumberAction : IAction
    {
        private static readonly ILog m_log = LogManager.GetLogger("Ads");
        private readonly AdsActionDef m_def;
        private readonly AdsEngine m_engine;
        private readonly IComp m_comp;
        private int m_offset;
        private int m_comparedValue;

        public CompareNumberAction(AdsActionDef def, AdsEngine engine)
        {
            m_def = def;
            m_engine = engine;
            // Missing variables and unknown comparators are rejected here, so bad configuration
            // fails while the engine registers its rules.
            if (def.variable == null)
                throw new ArgumentNullException("variable", "null at " + name);
            switch (def.comp)
            {
                case "greater_or_equal":
                    m_comp = new GreaterOrEqual();
                    break;
                case "equal":
                    m_comp = new Equal();
                    break;
                case "less_or_equal":
                    m_comp = new LessOrEqual();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("comp", def.comp + " at " + name);
            }
        }

        public string name { get { return m_def.name; } }

        public bool IsTrue(string caller)
        {
            m_comparedValue = GetValue() - m_offset;
            // The adjusted value is the left operand; for example, variable 12, offset 10 and
            // "less_or_equal" 3 compares 2 <= 3 and passes.
            if (m_comp.IsTrue(m_comparedValue, m_def.value))
                return true;
            if (m_log.isDebugEnabled)
                m_log.DebugFormat("{0} locked by {1}: {2}", caller, m_def.name, m_comp.Stringify(m_comparedValue, m_def.value));
            return false;
        }

        public void OnUse()
        {
            // A null afterUse leaves the offset unchanged, while any value other than "restart"
            // throws only when the ad is used, not at construction.
            if (m_def.afterUse == "restart")
                m_offset = GetValue();
            else if (m_def.afterUse != null)
                throw new ArgumentOutOfRangeException("afterUse", m_def.afterUse + " at " + name);
        }

        public void OnView()
        {
            // Views reset the baseline in the same way as uses.
            if (m_def.afterUse == "restart")
                m_offset = GetValue();
            else if (m_def.afterUse != null)
                throw new ArgumentOutOfRangeException("afterUse", m_def.afterUse + " at " + name);
        }

        private int GetValue()
        {
            return m_engine.GetVariable(m_def.variable);
        }

        /// <summary>
        /// Stringify prints the relation that made the check fail, for the debug log; for example,
        /// 2 and 3 become "2 &lt; 3".
        /// </summary>
        private class GreaterOrEqual : IComp
        {
            public bool IsTrue(int a, int b) { return a >= b; }
            public string Stringify(int a, int b) { return a + " < " + b; }
        }

        private class Equal : IComp
        {
            public bool IsTrue(int a, int b) { return a == b; }
            public string Stringify(int a, int b) { return a + " != " + b; }
        }

        private class LessOrEqual : IComp
        {
            public bool IsTrue(int a, int b) { return a <= b; }
            public string Stringify(int a, int b) { return a + " > " + b; }
        }

        private interface IComp
        {
            bool IsTrue(int a, int b);
            string Stringify(int a, int b);
        }
    }
}
