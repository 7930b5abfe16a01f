// Stand-in for the game's server: the other game commands.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static partial class Handlers
    {
        /// <summary>Items as the client's RewardInfo reads them: [{type, num}].</summary>
        private static JArray Items(IEnumerable<KeyValuePair<int, long>> items)
        {
            JArray list = new JArray();
            foreach (KeyValuePair<int, long> item in items) list.Add(new JObject { ["type"] = item.Key, ["num"] = item.Value });
            return list;
        }

        private static void RegisterGame(Server server)
        {
            // 23003 shop centre buy: the row's price paid, one of its item (shopType) given.
            server.handlers[23003] = ForPlayer((player, request) =>
            {
                JObject row = null;
                foreach (JObject one in Tables.Rows("GameConfigShopCenter"))
                {
                    if ((int)one["id"] == ((int?)request["id"] ?? 0)) row = one;
                }
                if (row == null) return Status(-2);
                List<KeyValuePair<int, long>> costs = Tables.Costs(row);
                int sc = player.Pay(costs);
                if (sc != 0) return Status(sc);
                List<KeyValuePair<int, long>> rewards = new List<KeyValuePair<int, long>>();
                if ((int)row["shopType"] != 0) rewards.Add(new KeyValuePair<int, long>((int)row["shopType"], 1));
                foreach (KeyValuePair<int, long> item in rewards) player.Add(item.Key, item.Value);
                return new JObject { ["rewardInfo"] = Items(rewards), ["costInfo"] = Items(costs) };
            });
        }
    }
}
