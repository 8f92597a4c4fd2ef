namespace Assets.game.logic.analytics
{
    /// <summary>
    /// Game events reported to the analytics backend.
    /// </summary>
    public interface IAnalytics
    {
        void GrabHourBonus();
    }
}
