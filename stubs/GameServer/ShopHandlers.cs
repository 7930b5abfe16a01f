// Stand-in for the game's server: the shops. The cash shop's goods (301) and its orders (302): an order is
// only recorded, unpaid; no store payment ever reaches this stand-in, so nothing is credited for it.
// Elite-worker offers (22113) open the asked worker's pack for a day. The coin shop (23000) sells the packs of
// the shipped GameConfigShop table for diamonds, the shop centre (23003) the goods of GameConfigShopCenter at their cost
// (a skin row's skin is kept, and used by 22019; a guest row's guest is kept).
// Bag items (GameConfigResource) are bought for diamonds at their buyMoney (22700) and sold at their price (23002).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ShopHandlers
    {
        /// <summary>The scene skins by their shop-centre row id, as the client maps them (TransformSceneSkinClientToServer).</summary>
        private static readonly Dictionary<int, int> skins = new Dictionary<int, int> { { 3, 1 }, { 4, 3 }, { 5, 4 } };

        /// <summary>The elite workers sold as cash packs and offered by 22113.</summary>
        private static readonly int[] elites = { 21010, 21011, 21012, 21013, 22016, 23023 };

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
                JObject pack = Tables.Row("GameConfigShop", "id", (int?)request["id"] ?? 0);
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
                JObject good = Tables.Row("GameConfigShopCenter", "id", (int?)request["id"] ?? 0);
                if (good == null) return Handlers.Status(-2);
                List<KeyValuePair<int, long>> costs = Tables.Costs(good);
                int sc = player.Pay(costs);
                if (sc != 0) return Handlers.Status(sc);
                List<KeyValuePair<int, long>> rewards = new List<KeyValuePair<int, long>>();
                if ((int)good["shopType"] != 0) rewards.Add(new KeyValuePair<int, long>((int)good["shopType"], 1));
                // A skin row (tab 2) is the player's from now on, a guest row (tab 3) adds its guest.
                int skin;
                if ((int)good["tab"] == 2 && skins.TryGetValue((int)good["id"], out skin)) ((JArray)(player.data["sceneInfo"] ?? (player.data["sceneInfo"] = new JArray()))).Add(skin);
                if ((int)good["tab"] == 3) player.data["specialGuest"] = ((int?)player.data["specialGuest"] ?? 0) | (int)good["guestId"];
                foreach (KeyValuePair<int, long> item in rewards) player.Add(item.Key, item.Value);
                return new JObject { ["rewardInfo"] = Handlers.Items(rewards), ["costInfo"] = Handlers.Items(costs) };
            };

            // 22113 open an elite worker's offer ("type" is the worker's id) for one day, kept for the login.
            server.handlers[22113] = Handlers.ForPlayer((player, request) =>
            {
                int type = (int?)request["type"] ?? 0;
                if (Array.IndexOf(elites, type) < 0) return Handlers.Status(-2);
                JObject offer = new JObject { ["type"] = type, ["endTime"] = Server.Now() + 86400 };
                player.data["eliteWorkerPromotion"] = offer;
                return new JObject { ["updateEliteWorkerPromotion"] = offer.DeepClone() };
            });
            Handlers.AddToLogin(server, (player, reply) =>
            {
                if (player.data["eliteWorkerPromotion"] != null) reply["gameProfile"]["eliteWorkerPromotion"] = player.data["eliteWorkerPromotion"].DeepClone();
            });

            // 22019 use an owned scene skin ("sceneId"; 0 the plain scene), kept for the login with the skins and guests.
            server.handlers[22019] = Handlers.ForPlayer((player, request) =>
            {
                int id = (int?)request["sceneId"] ?? -1;
                bool owned = id == 0;
                foreach (JToken one in (JArray)player.data["sceneInfo"] ?? new JArray()) owned |= (int)one == id;
                if (!owned) return Handlers.Status(-2);
                player.data["sceneId"] = id;
                return new JObject();
            });
            // The goods bought for real money (month and week cards, store orders) come with the guests: none, as no
            // payment reaches the stand-in.
            Handlers.AddToLogin(server, (player, reply) =>
            {
                reply["gameProfile"]["boughtGoodInfo"] = new JArray();
                reply["gameProfile"]["boughtIapInfo"] = new JArray();
                foreach (string field in new[] { "sceneInfo", "sceneId", "specialGuest" })
                {
                    if (player.data[field] != null) reply["gameProfile"][field] = player.data[field].DeepClone();
                }
            });

            // 22700 buy the bag items asked ("buyInfo": [{type, num}]) for diamonds, each at its buyMoney.
            server.handlers[22700] = Handlers.ForPlayer((player, request) =>
            {
                JToken asked = request["buyInfo"];
                JArray items = asked is JArray ? (JArray)asked : JArray.Parse((string)asked ?? "[]");
                long diamonds = 0;
                foreach (JToken item in items)
                {
                    JObject row = Tables.Row("GameConfigResource", "id", (int)item["type"]);
                    if (row == null || (long)item["num"] <= 0) return Handlers.Status(-2);
                    diamonds += (int)row["buyMoney"] * (long)item["num"];
                }
                int sc = player.Pay(Handlers.One(Player.DIAMOND, diamonds));
                if (sc != 0) return Handlers.Status(sc);
                foreach (JToken item in items) player.Add((int)item["type"], (long)item["num"]);
                return new JObject { ["rewardInfo"] = items.DeepClone(), ["costInfo"] = Handlers.Items(Handlers.One(Player.DIAMOND, diamonds)) };
            });

            // 23002 sell "num" of a bag item ("resourceId") at its price.
            server.handlers[23002] = Handlers.ForPlayer((player, request) =>
            {
                int type = (int?)request["resourceId"] ?? 0;
                long num = (long?)request["num"] ?? 0;
                JObject row = Tables.Row("GameConfigResource", "id", type);
                if (row == null || num <= 0) return Handlers.Status(-2);
                int sc = player.Pay(Handlers.One(type, num));
                if (sc != 0) return Handlers.Status(sc);
                JArray price = JArray.Parse((string)row["price"]);
                foreach (JToken item in price)
                {
                    item["num"] = (long)item["num"] * num;
                    player.Add((int)item["type"], (long)item["num"]);
                }
                return new JObject { ["rewardInfo"] = price, ["costInfo"] = Handlers.Items(Handlers.One(type, num)) };
            });
        }
    }
}
