/*
 * Keeps integer counters per key, stored under "as." plus the key. Atoms are created on first use
 * and then cached. Add increases a counter, and Left returns how much of a target remains, never
 * below zero. For example, with a counter of 2 and a target of 5 it returns 3, and with a counter
 * of 7 it returns 0.
 */
namespace Assets.game.logic.adsStore
{
    using System;
    using System.Collections.Generic;
    using CodeWriter.Async;
    using CodeWriter.Storage;
    using CodeWriter.Unity;

    public class AdsStore
    {
        private readonly IStorage m_storage = Locator.Resolve<IStorage>();
        private Dictionary<string, Atom<int>> m_values = new Dictionary<string, Atom<int>>();

        public AdsStore()
        {}

        public void Add(string key, int valueToAdd)
        {
            var atom = GetAtom(key);
            atom.value += valueToAdd;
        }

        public int Left(string key, int value)
        {
            var atom = GetAtom(key);
            return Math.Max(0, value - atom.value);
        }

        /// <summary>
        /// Caching means that each key maps to one atom instance for the lifetime of this store.
        /// </summary>
        private Atom<int> GetAtom(string key)
        {
            Atom<int> result;
            if (!m_values.TryGetValue(key, out result))
            {
                result = AtomStorage.IntValue(m_storage, "as." + key, 0);
                m_values.Add(key, result);
            }
            return result;
        }
    }
}
