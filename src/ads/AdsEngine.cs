/*
 * Evaluates named lists of ad rules. RegisterActions turns each AdsItemDef entry into an IAction,
 * using its type string to pick the class. CheckActions passes only if every rule in the list
 * passes, so an empty list always passes. UseActions and ViewActions forward the matching events
 * to every rule in the list. Integer variables are registered by name and read through
 * GetVariable, which compare rules call every time they are checked. Unknown keys, variable names
 * or rule types throw ArgumentOutOfRangeException.
 */
namespace Assets.game.logic.ads
{
    using System;
    using System.Collections.Generic;
    using CodeWriter.Async;
    using actions;
    using game.model.ads;

    internal class AdsEngine
    {
        private Dictionary<string, IAction[]> m_actions = new Dictionary<string, IAction[]>();
        private Dictionary<string, Func<int>> m_numberVariables = new Dictionary<string, Func<int>>();

        public AdsEngine()
        {}

        public void RegisterVariable(string name, Func<int> getter)
        {
            m_numberVariables.Add(name, getter);
        }

        /// <summary>
        /// Polls a rule list: it runs once through Timer.Run, and if the check fails it schedules
        /// itself again after intervalSeconds. The callback fires once, on the first pass, and
        /// polling goes on as long as the check keeps failing.
        /// </summary>
        public void OnActionsChecked(string key, float intervalSeconds, Action callback)
        {
            // The variable is declared before the lambda is assigned so the lambda can refer to
            // itself when it reschedules.
            Action func = null;
            func = () =>
            {
                if (CheckActions(key))
                    callback();
                else
                    Timer.Delayed(intervalSeconds, func);
            };
            Timer.Run(func);
        }

        public void RegisterActions(string key, AdsItemDef def)
        {
            var actions = new IAction[def.actions.Length];
            for (int i = 0; i < actions.Length; i++)
                actions[i] = CreateAction(def.actions[i]);
            // Dictionary.Add throws ArgumentException if the same key is registered twice.
            m_actions.Add(key, actions);
        }

        public int GetVariable(string name)
        {
            Func<int> func;
            if (!m_numberVariables.TryGetValue(name, out func))
                throw new ArgumentOutOfRangeException("name", "Variable name " + name + " not registered");
            // The getter is called on every lookup, so each check sees the value as it is at that
            // moment.
            return func();
        }

        public bool CheckActions(string name)
        {
            IAction[] actions;
            if (!m_actions.TryGetValue(name, out actions))
                throw new ArgumentOutOfRangeException("name", name);
            // Stops at the first failing rule, so later rules in the list are not evaluated and
            // write no debug log.
            foreach (var action in actions)
            {
                if (!action.IsTrue(name))
                    return false;
            }
            return true;
        }

        public void UseActions(string name)
        {
            IAction[] actions;
            if (!m_actions.TryGetValue(name, out actions))
                throw new ArgumentOutOfRangeException("name", name);
            foreach (var action in actions)
                action.OnUse();
        }

        public void ViewActions(string name)
        {
            IAction[] actions;
            if (!m_actions.TryGetValue(name, out actions))
                throw new ArgumentOutOfRangeException("name", name);
            foreach (var action in actions)
                action.OnView();
        }

        /// <summary>
        /// Maps the definition's type string to a rule class; "compare" rules get this engine so
        /// they can read variables.
        /// </summary>
        private IAction CreateAction(AdsActionDef def)
        {
            switch (def.type)
            {
                case "disable":
                    return new DisableAction(def);
                case "compare":
                    return new CompareNumberAction(def, this);
                case "interval_minutes":
                    return new IntervalMinutesAction(def);
                case "roulette_gold_fee_percent":
                    return new RouletteGoldFeePercentAction(def);
                default:
                    throw new ArgumentOutOfRangeException("type", def.type);
            }
        }
    }
}
