/*
 * Declares the player's account as observable values. Callers can set the Atom members directly,
 * but the IAtom members have no setter here, so callers change them through the three methods at
 * the end.
 */
namespace Assets.game.logic.account
{
    using CodeWriter.Async;
    using game.model.knife;

    /// <summary>
    /// The player's account: currencies, progress, roulette spin fees and purchases.
    /// </summary>
    public interface IAccount
    {
        /// <summary>
        /// Gives one best-score atom per mode; the tests expect an undefined mode such as 99 to
        /// throw KeyNotFoundException.
        /// </summary>
        Atom<int> BestScoreByKnifeMode(KnifeMode knifeMode);
        Atom<int> bestScore { get; }
        Atom<int> gold { get; }
        Atom<int> tickets { get; }
        Atom<string> activeLevel { get; }
        Atom<string> activeKnife { get; }
        Atom<string[]> knives { get; }
        Atom<string[]> levels { get; }
        IAtom<string[]> grabbedKnifeSets { get; }
        IAtom<int> spinGoldFee { get; }
        IAtom<int> spinTicketsFee { get; }
        Atom<bool> hasPurchases { get; }
        void IncrementGoldFeeIndex();
        void IncrementTicketFeeIndex();
        void AddGrabbedKnifeSet(string knifeSet);
    }
}
