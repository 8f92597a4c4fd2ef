/*
 * Builds every game service from one save-file path and three loaded configs, then registers each
 * in Locator for later callers to resolve. Running it again builds fresh instances over the given
 * save file.
 */
namespace Assets.game.logic
{
    using account;
    using account.local;
    using ads;
    using adsStore;
    using adsTimeBonus;
    using analytics;
    using CodeWriter.Ads;
    using CodeWriter.Storage;
    using CodeWriter.Unity;
    using game.model.ads;
    using game.model.adsTimeBonus;
    using stats;
    using tutorial;

    /// <summary>
    /// The game's start-up: registers every service in Locator, each after those its field
    /// initialisers resolve.
    /// </summary>
    public sealed class Bootstrap
    {
        public Bootstrap(string storagePath, LocalAccountSettings accountSettings, AdsDef adsDef, AdsTimeBonusDef adsTimeBonusDef)
        {
            // Storage must go first because Stats and Tutorial resolve IStorage in their field
            // initialisers, so they would find nothing registered if it came later.
            Locator.Register<IStorage>(new JsonFileStorage(storagePath));
            Locator.Register<IAnalytics>(new global::Analytics.StandInAnalytics());
            Locator.Register<IAdsService>(new global::AdNetwork.StandInAdsService());
            // The account is registered under IAccount only, so callers must resolve IAccount and
            // not LocalAccount.
            Locator.Register<IAccount>(new LocalAccount(accountSettings));
            Locator.Register(new Stats());
            Locator.Register(new Tutorial());
            Locator.Register(new Ads(adsDef));
            Locator.Register(new AdsStore());
            Locator.Register(new AdsTimeBonus(adsTimeBonusDef));
        }
    }
}
