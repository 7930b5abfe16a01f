// Stand-in for the game's server: ads and sharing. Per player, for the day (player.data["ads"]): the ad rewards
// claimed ("watchedAdvCount", diamonds up to maxAdvCount, coins past it), whether a watched ad's reward waits
// ("watchedAdv"), and the shares rewarded ("shareAppCount", the share reward once a day). The ad networks'
// weights ("weights", in the client's order: Unity, AppLovin, Vungle, AdColony) are set by whoever runs the server.
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class AdsHandlers
    {
        public const long AD_DIAMONDS = 1;
        public const long AD_COINS = 500;

        public static int[] weights = { 100, 100, 100, 100 };

        public static void Register(Server server)
        {
            Handlers.AddToLogin(server, (player, reply) =>
            {
                JObject state = State(player);
                reply["gameProfile"]["watchedAdvCount"] = state["watchedAdvCount"];
                reply["gameProfile"]["watchedAdv"] = state["watchedAdv"];
                reply["gameProfile"]["shareAppCount"] = state["shareAppCount"];
            });

            // 310 the ad networks' weights.
            server.handlers[310] = (player, request) => new JObject { ["adsWeight"] = new JArray(weights) };

            // 24000 an ad watched: its reward waits to be claimed.
            server.handlers[24000] = Handlers.ForPlayer((player, request) =>
            {
                JObject state = State(player);
                state["watchedAdv"] = 1;
                return new JObject { ["watchedAdv"] = 1, ["watchedAdvCount"] = state["watchedAdvCount"] };
            });

            // 24001 the watched ad's reward: diamonds while the day's count is under maxAdvCount, coins past it.
            server.handlers[24001] = Handlers.ForPlayer((player, request) =>
            {
                JObject state = State(player);
                if ((int)state["watchedAdv"] != 1) return Handlers.Status(-2);
                int count = (int)state["watchedAdvCount"];
                bool diamonds = count < Tables.Value("maxAdvCount", 10);
                int type = diamonds ? Player.DIAMOND : Player.COIN;
                long num = diamonds ? AD_DIAMONDS : AD_COINS;
                player.Add(type, num);
                state["watchedAdv"] = 0;
                if (diamonds) state["watchedAdvCount"] = count + 1;
                return new JObject { ["rewardInfo"] = Handlers.Items(Handlers.One(type, num)), ["watchedAdv"] = 0, ["watchedAdvCount"] = state["watchedAdvCount"] };
            });

            // 25402 a share's reward (GameConfigValues' shareReward), once a day.
            server.handlers[25402] = Handlers.ForPlayer((player, request) =>
            {
                JObject state = State(player);
                if ((int)state["shareAppCount"] > 0) return Handlers.Status(-2);
                JArray reward = JArray.Parse(Tables.Text("shareReward", "[]"));
                foreach (JToken item in reward) player.Add((int)item["type"], (long)item["num"]);
                state["shareAppCount"] = 1;
                return new JObject { ["rewardInfo"] = reward };
            });
        }

        /// <summary>The player's ad and share counts for today (a new day starts them at 0; a waiting reward stays).</summary>
        public static JObject State(Player player)
        {
            long today = Server.Now() / 86400;
            JObject state = player.data["ads"] as JObject;
            if (state == null || (long)state["day"] != today)
            {
                state = new JObject { ["day"] = today, ["watchedAdvCount"] = 0, ["watchedAdv"] = state == null ? 0 : (int)state["watchedAdv"], ["shareAppCount"] = 0 };
                player.data["ads"] = state;
            }
            return state;
        }
    }
}
