// Stand-in for the game's server: the lottery wheel. Each player's wheel ("lotteryInfo": its slots [{id, type, num,
// weight}], at first and after each reset the rows of GameConfigLottery), the day's spins ("lotteryCount") and the
// spins since the last reset ("remainLotteryResetCount", as the client counts it) are kept under
// player.data["lottery"] and sent back at login; the day's counts start again each day. A prize whose type is a
// GameConfigEquip id is an equipment, kept in the equipment bag (EquipHandlers) as the client reads it ({equipId, configId, attrInfo}).
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class LotteryHandlers
    {
        private static readonly Random random = new Random();

        public static void Register(Server server)
        {
            Handlers.AddToLogin(server, (player, reply) =>
            {
                foreach (JProperty field in State(player).Properties())
                {
                    if (field.Name != "day") reply["gameProfile"][field.Name] = field.Value.DeepClone();
                }
            });

            // 22500 a spin: free for the day's first lotteryFreeCount spins, then lotteryBaseCostMoney diamonds and
            // lotteryEveryCostMoney more for each spin after (the client's price), from the wheel's open level (1005
            // below it: GameConfigBuildingInit's row -1). A slot is drawn by weight, its prize paid, and the slot holds
            // lotteryReplaceRewardInfo until the next reset.
            server.handlers[22500] = Handlers.ForPlayer((player, request) =>
            {
                JObject open = Tables.Row("GameConfigBuildingInit", "id", -1);
                if (open != null && player.Level() < (int)open["openLevel"]) return Handlers.Status(1005);
                JObject state = State(player);
                JArray slots = (JArray)state["lotteryInfo"];
                int count = (int)state["lotteryCount"];
                int free = Tables.Value("lotteryFreeCount", 1);
                long cost = count < free ? 0 : Tables.Value("lotteryBaseCostMoney", 7) + Tables.Value("lotteryEveryCostMoney", 1) * (count - free);
                if (slots.Count == 0) return Handlers.Status(-2);
                int sc = player.Pay(Handlers.One(Player.DIAMOND, cost));
                if (sc != 0) return Handlers.Status(sc);
                int pick = Draw(slots);
                JObject slot = (JObject)slots[pick];
                JObject reply = new JObject { ["pickLotteryId"] = slot["id"] };
                if (cost > 0) reply["costInfo"] = Handlers.Items(Handlers.One(Player.DIAMOND, cost));
                int type = (int)slot["type"];
                if (IsEquip(type))
                {
                    JObject equip = new JObject { ["equipId"] = Guid.NewGuid().ToString("N"), ["configId"] = type, ["attrInfo"] = new JArray() };
                    EquipHandlers.Bag(player).Add(equip);
                    reply["addEquips"] = new JArray(equip.DeepClone());
                }
                else
                {
                    player.Add(type, (long)slot["num"]);
                    reply["rewardInfo"] = Handlers.Items(Handlers.One(type, (long)slot["num"]));
                }
                JObject replacement = JObject.Parse(Tables.Text("lotteryReplaceRewardInfo", "{\"type\":101,\"num\":4000,\"weight\":1}"));
                replacement["id"] = slot["id"];
                slots[pick] = replacement;
                state["lotteryCount"] = count + 1;
                state["remainLotteryResetCount"] = (int)state["remainLotteryResetCount"] + 1;
                return reply;
            });

            // 22501 reset: the table's wheel again, once a spin has been made since the last reset.
            server.handlers[22501] = Handlers.ForPlayer((player, request) =>
            {
                JObject state = State(player);
                if ((int)state["remainLotteryResetCount"] == 0) return Handlers.Status(-2);
                state["lotteryInfo"] = Wheel();
                state["remainLotteryResetCount"] = 0;
                return new JObject { ["lotteryInfo"] = state["lotteryInfo"].DeepClone() };
            });
        }

        public static JObject State(Player player)
        {
            JObject state = player.data["lottery"] as JObject;
            if (state == null)
            {
                state = new JObject { ["day"] = Server.Now() / 86400, ["lotteryInfo"] = Wheel(), ["lotteryCount"] = 0, ["remainLotteryResetCount"] = 0 };
                player.data["lottery"] = state;
            }
            if ((long)state["day"] != Server.Now() / 86400)
            {
                state["day"] = Server.Now() / 86400;
                state["lotteryCount"] = 0;
                state["remainLotteryResetCount"] = 0;
            }
            return state;
        }

        private static JArray Wheel()
        {
            JArray slots = new JArray();
            foreach (JObject row in Tables.Rows("GameConfigLottery"))
            {
                slots.Add(new JObject { ["id"] = row["id"].ToString(), ["type"] = row["type"], ["num"] = row["num"], ["weight"] = row["weight"] });
            }
            return slots;
        }

        /// <summary>A slot's index, drawn by the slots' weights.</summary>
        private static int Draw(JArray slots)
        {
            int total = 0;
            foreach (JToken slot in slots) total += (int)slot["weight"];
            int roll = random.Next(Math.Max(total, 1));
            for (int i = 0; i < slots.Count; i++)
            {
                roll -= (int)slots[i]["weight"];
                if (roll < 0) return i;
            }
            return slots.Count - 1;
        }

        private static bool IsEquip(int type)
        {
            return Tables.Row("GameConfigEquip", "id", type) != null;
        }
    }
}
