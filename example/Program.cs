// The engine's part, as an example: loads the data assets, starts the game logic and prints its
// state.
namespace Example
{
    using System;
    using System.IO;
    using Assets.game.logic;
    using Assets.game.logic.account;
    using Assets.game.logic.account.local;
    using Assets.game.logic.adsTimeBonus;
    using Assets.game.logic.stats;
    using Assets.game.model.ads;
    using Assets.game.model.adsTimeBonus;
    using CodeWriter.Unity;
    using Newtonsoft.Json;

    public static class Program
    {
        public static void Main(string[] args)
        {
            // The save path is the first argument, else save.json in the working directory; the
            // three configs are read from the data folder next to the executable. The Bootstrap
            // object is dropped because its constructor's only job is to register the services.
            new Bootstrap(args.Length > 0 ? args[0] : "save.json", Load<LocalAccountSettings>("account.json"), Load<AdsDef>("ads.json"), Load<AdsTimeBonusDef>("adsTimeBonus.json"));
            // Resolving works only after the line above has registered the services.
            var account = Locator.Resolve<IAccount>();
            Console.WriteLine("sessions {0}, gold {1}, tickets {2}, spin gold fee {3}, time bonus in {4:hh\\:mm\\:ss}",
                Locator.Resolve<Stats>().sessionsCount, account.gold.value, account.tickets.value,
                account.spinGoldFee.value, Locator.Resolve<AdsTimeBonus>().timeLeft.value);
        }

        /// <summary>
        /// A missing file throws, and JSON fields absent from the file keep their default values.
        /// </summary>
        private static T Load<T>(string fileName)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", fileName)));
        }
    }
}
