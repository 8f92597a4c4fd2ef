namespace Assets.game.model.ads
{
    /// <summary>
    /// Ad config: one slot per ad kind and cache gate, each a list of gate actions.
    /// </summary>
    public class AdsDef
    {
        public AdsItemDef gameRewarded;
        public AdsItemDef rouletteRewarded;
        public AdsItemDef gameInterstitial;
        public AdsItemDef banner;
        public AdsItemDef collectionRewarded;
        public AdsItemDef dailybonusRewarded;
        public AdsItemDef skipQuestRewarded;
        public AdsItemDef continueAfterFailRewarded;
        public AdsItemDef cacheInterstitial;
        public AdsItemDef cacheRewarded;
        public AdsItemDef cacheStartVideo;
    }

    /// <summary>
    /// award lists the rewards a game rewarded ad may give.
    /// </summary>
    public class AdsItemDef
    {
        public AdsActionDef[] actions;
        public int[] award;
    }

    /// <summary>
    /// One gate action; type picks which of the other fields it reads.
    /// </summary>
    public class AdsActionDef
    {
        public string name;
        public string type;
        public string variable;
        public string comp;
        public int value;
        public string afterUse;
        public string serializeAs;
        public int countPerInterval;
        public float percent;
    }
}
