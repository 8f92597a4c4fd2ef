/*
 * Keeps the player's account state (currency, scores, active level and knife, owned items,
 * purchase flag) as atoms bound to IStorage keys, with the starting values taken from
 * LocalAccountSettings. The constructor creates every atom, so the account is complete as soon as
 * it exists. The two roulette spin fees are not stored directly. Instead, a stored index per
 * currency selects an entry from the settings fee arrays, and the fee atoms are functions of those
 * indexes built with the manual refresh strategy. The increment methods step those indexes forward
 * and stop at the last array entry.
 */
namespace Assets.game.logic.account.local
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CodeWriter.Async;
    using CodeWriter.Storage;
    using CodeWriter.Unity;
    using game.model.knife;
    using UnityEngine;

    public sealed class LocalAccount : IAccount
    {
        private readonly LocalAccountSettings m_settings;
        private readonly IStorage m_storage = Locator.Resolve<IStorage>();
        /// <summary>
        /// Holds one best-score atom per knife mode, filled in the constructor for each value in
        /// KnifeUtils.AllKnifeModes.
        /// </summary>
        private readonly Dictionary<KnifeMode, Atom<int>> m_bestScoreByKnifeMode = new Dictionary<KnifeMode, Atom<int>>();
        /// <summary>
        /// Stored positions into m_rouletteSpinGoldFee and m_rouletteSpinTicketFee; the spin fee
        /// atoms read the fee at these positions.
        /// </summary>
        private Atom<int> m_spinGoldFeeIndex;
        private Atom<int> m_spinTicketsFeeIndex;
        private Atom<string[]> m_grabbedKnifeSets;

        public LocalAccount(LocalAccountSettings settings)
        {
            m_settings = settings;

            // Each atom gets a short storage key and the settings value as its default, so the
            // storage keys must stay stable for saved progress to line up.
            m_spinGoldFeeIndex = AtomStorage.IntValue(m_storage, "sg", settings.m_initialSpinGoldFeeIndex);
            m_spinTicketsFeeIndex = AtomStorage.IntValue(m_storage, "st", settings.m_initialSpinTicketFeeIndex);
            bestScore = AtomStorage.IntValue(m_storage, "best", 0);
            gold = AtomStorage.IntValue(m_storage, "gold", settings.m_initialGold);
            tickets = AtomStorage.IntValue(m_storage, "tickets", settings.m_iitialTickets);
            activeLevel = AtomStorage.StringValue(m_storage, "al", settings.m_initialActiveLevel);
            activeKnife = AtomStorage.StringValue(m_storage, "ak", settings.m_initialActiveKnife);
            knives = AtomStorage.StringArrayValue(m_storage, "k", settings.m_initialKnives);
            levels = AtomStorage.StringArrayValue(m_storage, "l", settings.m_initialLevels);
            m_grabbedKnifeSets = AtomStorage.StringArrayValue(m_storage, "uks", settings.m_initialRevealedKnifeSets);
            hasPurchases = AtomStorage.BoolValue(m_storage, "hasp", false);
            // The fee is looked up by the stored index whenever the function runs, so a stored
            // index beyond the settings array throws IndexOutOfRangeException at that point.
            spinGoldFee = Atom.Func(() => settings.m_rouletteSpinGoldFee[m_spinGoldFeeIndex.value], AtomRefreshStrategy.Manual);
            spinTicketsFee = Atom.Func(() => settings.m_rouletteSpinTicketFee[m_spinTicketsFeeIndex.value], AtomRefreshStrategy.Manual);

            // The key is "bestKM" followed by the numeric enum value; for example, a mode whose
            // value is 2 is stored under "bestKM2".
            foreach (var v in game.model.knife.KnifeUtils.AllKnifeModes)
                m_bestScoreByKnifeMode.Add(v, AtomStorage.IntValue(m_storage, "bestKM" + (int)v, 0));
        }

        /// <summary>
        /// Throws KeyNotFoundException for a mode that is not in KnifeUtils.AllKnifeModes, because
        /// the dictionary is only filled from that list.
        /// </summary>
        public Atom<int> BestScoreByKnifeMode(KnifeMode knifeMode)
        {
            return m_bestScoreByKnifeMode[knifeMode];
        }

        public Atom<int> bestScore { get; private set; }

        public Atom<int> gold { get; private set; }

        public Atom<int> tickets { get; private set; }

        public Atom<string> activeLevel { get; private set; }

        public Atom<string> activeKnife { get; private set; }

        public Atom<string[]> knives { get; private set; }

        public Atom<string[]> levels { get; private set; }

        /// <summary>
        /// Exposed only as IAtom, so outside code adds sets through AddGrabbedKnifeSet rather than
        /// by assigning the value.
        /// </summary>
        public IAtom<string[]> grabbedKnifeSets
        {
            get { return m_grabbedKnifeSets; }            
        }

        public IAtom<int> spinGoldFee { get; private set; }

        public IAtom<int> spinTicketsFee { get; private set; }

        public Atom<bool> hasPurchases { get; private set; }

        /// <summary>
        /// Stops at the last fee entry; with three gold fees the index goes 0, 1, 2 and then stays
        /// at 2.
        /// </summary>
        public void IncrementGoldFeeIndex()
        {
            m_spinGoldFeeIndex.value = Math.Min(m_spinGoldFeeIndex.value + 1, m_settings.m_rouletteSpinGoldFee.Length - 1);
        }

        public void IncrementTicketFeeIndex()
        {
            m_spinTicketsFeeIndex.value = Math.Min(m_spinTicketsFeeIndex.value + 1, m_settings.m_rouletteSpinTicketFee.Length - 1);
        }

        /// <summary>
        /// Union drops duplicates, so adding a set that is already present keeps the same contents
        /// but still assigns a new array.
        /// </summary>
        public void AddGrabbedKnifeSet(string knifeSet)
        {
            m_grabbedKnifeSets.value = m_grabbedKnifeSets.value.Union(new[] {knifeSet}).ToArray();
        }
    }
}
