namespace Assets.game.model.adsTimeBonus
{
    /// <summary>
    /// Timed gold bonus config: the first award, then the default award for every later one.
    /// </summary>
    public class AdsTimeBonusDef
    {
        public AdsTimeBonusAwardDef firstAward;
        public AdsTimeBonusAwardDef defaultAward;
    }

    public class AdsTimeBonusAwardDef
    {
        public float intervalMinutes;
        public int awardMin;
        public float awardRoulettePercent;
    }
}
