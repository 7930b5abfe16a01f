// Stand-in for the game's server: the shops. The cash shop's goods (301) and its orders (302): an order is
// only recorded, unpaid; no store payment ever reaches this stand-in, so nothing is credited for it.
// Elite-worker offers (22113) open the asked worker's pack for a day. The coin shop (23000) sells the packs of
// the shipped GameConfigShop table for diamonds, the shop centre (23003) the goods of GameConfigShopCenter at their cost.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ShopHandlers
    {
        /// <summary>
        /// The cash goods as the client reads them (CashGoodsInfo): a diamond pack, and the elite
        /// workers' packs, typed by the worker's id and rewarding item 400000 + that id.
        /// </summary>
        public static JArray Goods()
        {
            JArray goods = new JArray
            {
                new JObject { ["id"] = 1, ["name"] = "diamond_60", ["type"] = 1, ["price"] = 0.99, ["money"] = 60, ["iapId"] = "diamond_60",
                    ["rewardInfo"] = new JArray(new JObject { ["type"] = Player.DIAMOND, ["num"] = 60 }) },
            };
            int[] elites = { 21010, 21011, 21012, 21013, 22016, 23023 };
            for (int i = 0; i < elites.Length; i++)
            {
                goods.Add(new JObject { ["id"] = 100 + i, ["name"] = "elite_" + elites[i], ["type"] = elites[i], ["price"] = 4.99, ["iapId"] = "elite_" + elites[i],
                    ["rewardInfo"] = new JArray(new JObject { ["type"] = 400000 + elites[i], ["num"] = 1 }) });
            }
            return goods;
        }

        public static void Register(Server server)
        {
            server.handlers[301] = (player, request) => new JObject { ["goods"] = Goods() };

            // 302 order: recorded under the player as unpaid, answered with its number.
            server.handlers[302] = (player, request) =>
            {
                if (player == null) return Handlers.Status(-2);
                int goodId = (int?)request["goodId"] ?? 0;
                bool found = false;
                foreach (JToken good in Goods()) found |= (int)good["id"] == goodId;
                if (!found) return Handlers.Status(-2);
                JObject shop = (JObject)(player.data["shop"] ?? (player.data["shop"] = new JObject { ["orders"] = new JArray() }));
                string orderNo = Guid.NewGuid().ToString("N");
                ((JArray)shop["orders"]).Add(new JObject { ["orderNo"] = orderNo, ["goodId"] = goodId, ["paid"] = false });
                return new JObject { ["orderNo"] = orderNo, ["goodId"] = goodId };
            };

            // 23000 buy a coin-shop pack: its diamonds paid, its goods given.
            server.handlers[23000] = (player, request) =>
            {
                if (player == null) return Handlers.Status(-2);
                JObject pack = null;
                foreach (JObject row in Tables.Rows("GameConfigShop"))
                {
                    if ((int)row["id"] == ((int?)request["id"] ?? 0)) pack = row;
                }
                if (pack == null) return Handlers.Status(-2);
                int cost = (int)pack["costMoney"];
                int sc = player.Pay(new[] { new KeyValuePair<int, long>(Player.DIAMOND, cost) });
                if (sc != 0) return Handlers.Status(sc);
                player.Add((int)pack["type"], (int)pack["num"]);
                return new JObject
                {
                    ["rewardInfo"] = new JArray(new JObject { ["type"] = pack["type"], ["num"] = pack["num"] }),
                    ["costInfo"] = new JArray(new JObject { ["type"] = Player.DIAMOND, ["num"] = cost }),
                };
            };

            // 23003 buy a shop-centre good: its cost paid, one of its goods given.
            server.handlers[23003] = (player, request) =>
            {
                if (player == null) return Handlers.Status(-2);
                JObject good = null;
                foreach (JObject row in Tables.Rows("GameConfigShopCenter"))
                {
                    if ((int)row["id"] == ((int?)request["id"] ?? 0)) good = row;
                }
                if (good == null) return Handlers.Status(-2);
                List<KeyValuePair<int, long>> costs = Tables.Costs(good);
                int sc = player.Pay(costs);
                if (sc != 0) return Handlers.Status(sc);
                List<KeyValuePair<int, long>> rewards = new List<KeyValuePair<int, long>>();
                if ((int)good["shopType"] != 0) rewards.Add(new KeyValuePair<int, long>((int)good["shopType"], 1));
                foreach (KeyValuePair<int, long> item in rewards) player.Add(item.Key, item.Value);
                return new JObject { ["rewardInfo"] = Handlers.Items(rewards), ["costInfo"] = Handlers.Items(costs) };
            };

            // 22113 open an elite worker's offer ("type" is the worker's id) for one day.
            server.handlers[22113] = (player, request) =>
            {
                int type = (int?)request["type"] ?? 0;
                long end = Server.Now() + 86400;
                return new JObject { ["updateEliteWorkerPromotion"] = new JObject { ["type"] = type, ["endTime"] = end } };
            };
        }
    }
}
