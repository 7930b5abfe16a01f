// Stand-in for the game's server: the workers' equipment and the runes (timed goods). The equipment not worn
// is kept in player.data["equip"] as the client reads it from "equipInfo" ({equipId, configId, attrInfo});
// what a worker wears is in its own "equipInfo"; its attribute lines are drawn again or opened in their
// GameConfigEquipAttrRandom ranges, the paid draws counted in player.data["equipRefreshed"]. Equipment sells for its GameConfigEquip row's price. A rune
// used (23001) is taken from the bag and, when its GameConfigResource row lasts (effectTime), kept in
// player.data["rune"] as the client reads it from "runeInfo" ({id, expireAt}) until it ends.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class EquipHandlers
    {
        const int MOOD_AND_ENERGY_MAX = 3;
        static readonly System.Random random = new System.Random();

        public static void Register(Server server)
        {
            Handlers.AddToLogin(server, (player, reply) =>
            {
                reply["gameProfile"]["equipInfo"] = Bag(player).DeepClone();
                reply["gameProfile"]["runeInfo"] = Runes(player).DeepClone();
                reply["gameProfile"]["refreshedEquipAttrFreeCount"] = player.data["equipRefreshed"] ?? 0;
            });

            // 22200 wear an item of the bag: one a wear position, of the worker's kind (limitWorkerType 0: any).
            server.handlers[22200] = Handlers.ForPlayer((player, request) =>
            {
                JObject worker = ClerkHandlers.Find(player, (string)request["workerId"]);
                JObject equip = Take(Bag(player), (string)request["equipId"], false);
                JObject row = equip == null ? null : Tables.Row("GameConfigEquip", "id", (int)equip["configId"]);
                if (worker == null || row == null) return Handlers.Status(-2);
                int kind = (int)row["limitWorkerType"];
                if (kind != 0 && kind != (int)worker["configId"] / 1000 - 20) return Handlers.Status(-2);
                JArray worn = (JArray)(worker["equipInfo"] ?? (worker["equipInfo"] = new JArray()));
                foreach (JToken each in worn)
                {
                    if ((int)Tables.Row("GameConfigEquip", "id", (int)each["configId"])["wearPos"] == (int)row["wearPos"]) return Handlers.Status(-2);
                }
                worn.Add(Take(Bag(player), (string)equip["equipId"], true));
                return new JObject { ["removeEquip"] = new JObject { ["equipId"] = equip["equipId"] }, ["updateWorker"] = ClerkHandlers.Worker(player, worker) };
            });

            // 22203 take an item off: back to the bag.
            server.handlers[22203] = Handlers.ForPlayer((player, request) =>
            {
                JObject worker = ClerkHandlers.Find(player, (string)request["workerId"]);
                JObject equip = worker == null ? null : Take((JArray)worker["equipInfo"], (string)request["equipId"], true);
                if (equip == null) return Handlers.Status(-2);
                Bag(player).Add(equip);
                return new JObject { ["addEquip"] = equip.DeepClone(), ["updateWorker"] = ClerkHandlers.Worker(player, worker) };
            });

            // 22201 draw a worn item's attribute line again within its GameConfigEquipAttrRandom range (an item whose
            // attributes change): free refreshEquipAttrFreeCount times, then refreshEquipAttrCoinCost's coins of its quality.
            server.handlers[22201] = Handlers.ForPlayer((player, request) =>
            {
                JObject worker = ClerkHandlers.Find(player, (string)request["workerId"]);
                JObject equip = worker == null ? null : Take((JArray)worker["equipInfo"], (string)request["equipId"], false);
                int index = (int?)request["index"] ?? -1;
                if (equip == null || (int)Tables.Row("GameConfigEquip", "id", (int)equip["configId"])["attrChangable"] == 0 || index < 0 || index >= ((JArray)equip["attrInfo"]).Count) return Handlers.Status(-2);
                int quality = (int)Tables.Row("GameConfigEquip", "id", (int)equip["configId"])["quality"];
                int used = (int?)player.data["equipRefreshed"] ?? 0;
                string prices = Tables.Text("refreshEquipAttrCoinCost", null);
                long price = prices != null && used >= Tables.Value("refreshEquipAttrFreeCount", 2) ? (long)JArray.Parse(prices)[quality - 1] : 0;
                var cost = Handlers.One(Player.COIN, price);
                int sc = player.Pay(cost);
                if (sc != 0) return Handlers.Status(sc);
                player.data["equipRefreshed"] = used + 1;
                JObject line = (JObject)equip["attrInfo"][index];
                line["attrValue"] = Draw((int)line["attrType"], quality);
                return new JObject { ["costInfo"] = Handlers.Items(cost), ["refreshedEquipAttrFreeCount"] = used + 1, ["updateWorker"] = ClerkHandlers.Worker(player, worker) };
            });

            // 22202 open a worn item's next attribute line (up to attrMaxCount): a type it lacks, drawn in its range.
            server.handlers[22202] = Handlers.ForPlayer((player, request) =>
            {
                JObject worker = ClerkHandlers.Find(player, (string)request["workerId"]);
                JObject equip = worker == null ? null : Take((JArray)worker["equipInfo"], (string)request["equipId"], false);
                JObject row = equip == null ? null : Tables.Row("GameConfigEquip", "id", (int)equip["configId"]);
                JArray lines = equip == null ? null : (JArray)(equip["attrInfo"] ?? (equip["attrInfo"] = new JArray()));
                if (row == null || lines.Count >= (int)row["attrMaxCount"]) return Handlers.Status(-2);
                foreach (JObject range in Tables.Rows("GameConfigEquipAttrRandom"))
                {
                    if ((int)range["quality"] != (int)row["quality"] || lines.Any(l => (int)l["attrType"] == (int)range["attrType"])) continue;
                    lines.Add(new JObject { ["attrType"] = range["attrType"], ["attrValue"] = Draw((int)range["attrType"], (int)row["quality"]) });
                    return new JObject { ["updateWorker"] = ClerkHandlers.Worker(player, worker) };
                }
                return Handlers.Status(-2);
            });

            // 22204 sell an item of the bag; 22205 sell every item of the bag of one quality.
            server.handlers[22204] = Handlers.ForPlayer((player, request) =>
            {
                JObject equip = Take(Bag(player), (string)request["equipId"], true);
                if (equip == null) return Handlers.Status(-2);
                return new JObject { ["rewardInfo"] = Sell(player, new[] { equip }), ["removeEquip"] = new JObject { ["equipId"] = equip["equipId"] } };
            });
            server.handlers[22205] = Handlers.ForPlayer((player, request) =>
            {
                List<JObject> sold = new List<JObject>();
                foreach (JObject equip in Bag(player))
                {
                    if ((int?)Tables.Row("GameConfigEquip", "id", (int)equip["configId"])["quality"] == (int?)request["quality"]) sold.Add(equip);
                }
                foreach (JObject equip in sold) equip.Remove();
                return new JObject { ["rewardInfo"] = Sell(player, sold) };
            });

            // 23001 use a good of the bag: one is taken; a lasting one (a rune) is in force for its effectTime,
            // one at a time of an effect; the energy drink fills every worker's energy and mood.
            server.handlers[23001] = Handlers.ForPlayer((player, request) =>
            {
                int type = (int?)request["type"] ?? 0;
                JObject good = Tables.Row("GameConfigResource", "id", type);
                if (good == null) return Handlers.Status(-2);
                int effect = (int)good["effectType"];
                foreach (JObject rune in Runes(player))
                {
                    if ((int)(Tables.Row("GameConfigResource", "id", (int)rune["id"]) ?? new JObject { ["effectType"] = 0 })["effectType"] == effect) return Handlers.Status(-2);
                }
                var cost = Handlers.One(type, 1);
                int sc = player.Pay(cost);
                if (sc != 0) return Handlers.Status(sc);
                if ((int)good["effectTime"] > 0)
                {
                    Runes(player).Add(new JObject { ["id"] = type, ["expireAt"] = Server.Now() + (int)good["effectTime"] });
                }
                if (effect == MOOD_AND_ENERGY_MAX)
                {
                    foreach (JObject worker in player.workers)
                    {
                        ClerkHandlers.Drain(player, worker, Server.Now());
                        worker.Remove("energy");
                        worker.Remove("mood");
                        ClerkHandlers.Drain(player, worker, Server.Now());
                    }
                }
                return new JObject { ["costInfo"] = Handlers.Items(cost) };
            });
        }

        /// <summary>The equipment in the player's bag (not worn).</summary>
        public static JArray Bag(Player player)
        {
            return (JArray)(player.data["equip"] ?? (player.data["equip"] = new JArray()));
        }

        /// <summary>The runes in force (ended ones dropped).</summary>
        public static JArray Runes(Player player)
        {
            JArray runes = (JArray)(player.data["rune"] ?? (player.data["rune"] = new JArray()));
            foreach (JToken ended in new List<JToken>(runes))
            {
                if ((long)ended["expireAt"] <= Server.Now()) ended.Remove();
            }
            return runes;
        }

        private static JObject Take(JArray list, string equipId, bool remove)
        {
            foreach (JObject equip in list ?? new JArray())
            {
                if ((string)equip["equipId"] != equipId) continue;
                if (remove) equip.Remove();
                return equip;
            }
            return null;
        }

        /// <summary>Pays the player the rows' prices of the sold items; answers them as a rewardInfo.</summary>
        private static JArray Sell(Player player, IEnumerable<JObject> sold)
        {
            Dictionary<int, long> price = new Dictionary<int, long>();
            foreach (JObject equip in sold)
            {
                foreach (JToken item in JArray.Parse((string)Tables.Row("GameConfigEquip", "id", (int)equip["configId"])["price"]))
                {
                    long n;
                    price.TryGetValue((int)item["type"], out n);
                    price[(int)item["type"]] = n + (long)item["num"];
                }
            }
            foreach (KeyValuePair<int, long> item in price) player.Add(item.Key, item.Value);
            return Handlers.Items(price);
        }

        /// <summary>An attribute's value drawn in its GameConfigEquipAttrRandom range for the quality.</summary>
        private static int Draw(int attrType, int quality)
        {
            foreach (JObject range in Tables.Rows("GameConfigEquipAttrRandom"))
            {
                if ((int)range["attrType"] == attrType && (int)range["quality"] == quality) return random.Next((int)range["attrMinValue"], (int)range["attrMaxValue"] + 1);
            }
            return 1;
        }
    }
}
