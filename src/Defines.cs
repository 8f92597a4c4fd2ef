namespace Assets.game
{
    /// <summary>
    /// Ids shared across the game.
    /// </summary>
    public static class Defines
    {
        public static class Tutorial
        {
            public const string GameSpeed = "game_speed";
        }
    }
}
