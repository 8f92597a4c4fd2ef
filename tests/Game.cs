// Locator is static, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    using System;
    using System.IO;
    using Assets.game.logic;
    using Assets.game.logic.account.local;
    using Assets.game.model.ads;
    using Assets.game.model.adsTimeBonus;
    using Newtonsoft.Json;

    /// <summary>
    /// Starts the game as the engine does, on a save file in a fresh temp folder.
    /// </summary>
    internal static class Game
    {
        public static string NewSavePath()
        {
            return Path.Combine(Directory.CreateTempSubdirectory().FullName, "save.json");
        }

        public static T Data<T>(string fileName)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", fileName)));
        }

        public static void Start(string savePath = null, AdsDef adsDef = null)
        {
            new Bootstrap(savePath ?? NewSavePath(), Data<LocalAccountSettings>("account.json"), adsDef ?? Data<AdsDef>("ads.json"), Data<AdsTimeBonusDef>("adsTimeBonus.json"));
        }

        /// <summary>
        /// Every slot without actions, but gameRewarded, gameInterstitial and rouletteRewarded
        /// with the ones given.
        /// </summary>
        public static AdsDef Ads(AdsActionDef[] gameRewarded = null, AdsActionDef[] gameInterstitial = null, AdsActionDef[] rouletteRewarded = null)
        {
            Func<AdsActionDef[], AdsItemDef> item = actions => new AdsItemDef {actions = actions ?? new AdsActionDef[0], award = new[] {10}};
            return new AdsDef
            {
                gameRewarded = item(gameRewarded), rouletteRewarded = item(rouletteRewarded), gameInterstitial = item(gameInterstitial),
                banner = item(null), collectionRewarded = item(null), dailybonusRewarded = item(null), skipQuestRewarded = item(null),
                continueAfterFailRewarded = item(null), cacheInterstitial = item(null), cacheRewarded = item(null), cacheStartVideo = item(null),
            };
        }
    }
}
