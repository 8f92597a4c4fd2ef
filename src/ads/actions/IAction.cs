namespace Assets.game.logic.ads.actions
{
    /// <summary>
    /// One gate of an ad slot. caller is the slot's key, for the debug log.
    /// </summary>
    internal interface IAction
    {
        bool IsTrue(string caller);
        void OnUse();
        void OnView();
    }
}
