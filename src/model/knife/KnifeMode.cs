namespace Assets.game.model.knife
{
    /// <summary>
    /// The numbers are storage keys of the best scores, so they must not change.
    /// </summary>
    public enum KnifeMode
    {
        Classic = 0,
        Timed = 1,
        Endless = 2,
    }

    public static class KnifeUtils
    {
        public static readonly KnifeMode[] AllKnifeModes = {KnifeMode.Classic, KnifeMode.Timed, KnifeMode.Endless};
    }
}
