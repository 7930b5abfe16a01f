// Stand-in for the game's server: tasks and rewards. Each player's main line, sign-in and donate box are kept
// as the client reads them from the profile ("mainlineId", "mainlineValue", "skipTimes", "isSigned",
// "signInCount", "donateCoinBoxInfo", "donateExpBoxInfo"); rewards and limits come from the shipped tables.
// The update gifts a player may claim ("gifts": [{id, title, desc, begin, end, rewardInfo}]) are set by whoever runs the server.
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class TaskHandlers
    {
        private static readonly ConditionalWeakTable<Player, JObject> states = new ConditionalWeakTable<Player, JObject>();

        /// <summary>The player's task fields, as they go into the profile.</summary>
        public static JObject State(Player player)
        {
            return states.GetValue(player, p => new JObject
            {
                ["mainlineId"] = 1,
                ["mainlineValue"] = 0,
                ["skipTimes"] = 0,
                ["isSigned"] = 0,
                ["signInCount"] = 0,
                ["donateCoinBoxInfo"] = new JObject { ["level"] = 1, ["produceCoin"] = 0, ["lastProduceCoinTime"] = Server.Now(), ["nextStealTime"] = 0 },
                ["donateExpBoxInfo"] = new JObject { ["level"] = 1, ["produceExp"] = 0, ["lastProduceExpTime"] = Server.Now() },
                ["gifts"] = new JArray(),
            });
        }

        public static void Register(Server server)
        {
            // 21303 main line: claim (isSkip 0) or skip (isSkip 1, a limited number a day) the current task;
            // the next one is the row whose preId is the current id.
            server.handlers[21303] = (player, request) =>
            {
                if (player == null) return Handlers.Status(-2);
                JObject state = State(player);
                int id = (int?)request["id"] ?? 0;
                JObject row = Row("GameConfigMainlineTask", "id", id);
                if (row == null || id != (int)state["mainlineId"]) return Handlers.Status(-2);
                JObject reply = new JObject();
                if ((int?)request["isSkip"] == 1)
                {
                    if ((int)state["skipTimes"] >= Tables.Value("maxSkipTaskCountPerDay", 1)) return Handlers.Status(-2);
                    state["skipTimes"] = (int)state["skipTimes"] + 1;
                }
                else
                {
                    reply["rewardInfo"] = Give(player, (string)row["rewardInfo"]);
                }
                JObject next = Row("GameConfigMainlineTask", "preId", id);
                state["mainlineId"] = next != null ? (int)next["id"] : id + 1;
                state["mainlineValue"] = 0;
                reply["mainlineId"] = state["mainlineId"];
                reply["mainlineValue"] = 0;
                reply["skipTimes"] = state["skipTimes"];
                return reply;
            };

            // 21304 daily sign-in: once a day, the next day of this month's calendar.
            server.handlers[21304] = (player, request) =>
            {
                if (player == null) return Handlers.Status(-2);
                JObject state = State(player);
                int date = (int)state["signInCount"] + 1;
                JObject row = null;
                foreach (JObject r in Tables.Rows("GameConfigSignIn"))
                {
                    if ((int)r["month"] == DateTimeOffset.FromUnixTimeSeconds(Server.Now()).Month && (int)r["date"] == date) row = r;
                }
                if ((int)state["isSigned"] != 0 || row == null) return Handlers.Status(-2);
                state["isSigned"] = 1;
                state["signInCount"] = date;
                return new JObject { ["isSigned"] = 1, ["signInCount"] = date, ["rewardInfo"] = Give(player, (string)row["rewardInfo"]) };
            };

            // 22600 empty the donate box: what it made since it was last emptied, up to its level's limit.
            server.handlers[22600] = (player, request) =>
            {
                if (player == null) return Handlers.Status(-2);
                JObject box = (JObject)State(player)["donateCoinBoxInfo"];
                JObject row = null;
                foreach (JObject r in Tables.Rows("GameConfigDonateBox"))
                {
                    if ((int)r["type"] == 1 && (int)r["level"] == (int)box["level"]) row = r;
                }
                if (row == null) return Handlers.Status(-2);
                long now = Server.Now();
                long made = (long)box["produceCoin"] + (now - (long)box["lastProduceCoinTime"]) / (int)row["produceUnit"] * (int)row["produceSpeed"];
                made = Math.Min(made, (long)row["produceLimit"]);
                if (made <= 0) return Handlers.Status(-2);
                player.Add(Player.COIN, made);
                box["produceCoin"] = 0;
                box["lastProduceCoinTime"] = now;
                return new JObject
                {
                    ["rewardInfo"] = new JArray(new JObject { ["type"] = Player.COIN, ["num"] = made }),
                    ["donateCoinBoxInfo"] = box.DeepClone(),
                };
            };

            // 21800 the update gifts waiting for the player; 21801 claim one of them.
            server.handlers[21800] = (player, request) =>
                player == null ? Handlers.Status(-2) : new JObject { ["gifts"] = State(player)["gifts"].DeepClone() };
            server.handlers[21801] = (player, request) =>
            {
                JObject gift = null;
                if (player != null)
                {
                    foreach (JObject g in (JArray)State(player)["gifts"])
                    {
                        if ((string)g["id"] == (string)request["giftId"]) gift = g;
                    }
                }
                if (gift == null || Server.Now() < (long)gift["begin"] || Server.Now() > (long)gift["end"]) return Handlers.Status(-2);
                gift.Remove();
                return new JObject { ["rewardInfo"] = Give(player, gift["rewardInfo"].ToString()) };
            };

            // 22604 the exp box gives all it has made to one of the player's workers.
            server.handlers[22604] = (player, request) =>
            {
                if (player == null) return Handlers.Status(-2);
                JObject box = (JObject)State(player)["donateExpBoxInfo"];
                JObject worker = null;
                foreach (JObject w in player.workers)
                {
                    if ((string)w["workerId"] == (string)request["workerId"]) worker = w;
                }
                JObject row = null;
                foreach (JObject r in Tables.Rows("GameConfigDonateBox"))
                {
                    if ((int)r["type"] == 2 && (int)r["level"] == (int)box["level"]) row = r;
                }
                if (worker == null || row == null) return Handlers.Status(-2);
                long now = Server.Now();
                long made = (long)box["produceExp"] + (now - (long)box["lastProduceExpTime"]) / (int)row["produceUnit"] * (int)row["produceSpeed"];
                made = Math.Min(made, (long)row["produceLimit"]);
                if (made <= 0) return Handlers.Status(-2);
                worker["exp"] = (long)worker["exp"] + made;
                box["produceExp"] = 0;
                box["lastProduceExpTime"] = now;
                return new JObject { ["donateExpBoxInfo"] = box.DeepClone(), ["updateWorker"] = worker.DeepClone() };
            };

            // 21803 redeem code: the stand-in issues no codes, so every code is invalid (8501).
            server.handlers[21803] = (player, request) => Handlers.Status(8501);
        }

        private static JObject Row(string table, string key, int value)
        {
            foreach (JObject row in Tables.Rows(table))
            {
                if ((int)row[key] == value) return row;
            }
            return null;
        }

        /// <summary>A table's reward text ([{type, num}]) added to the bag, as the reply's rewardInfo.</summary>
        private static JArray Give(Player player, string rewardInfo)
        {
            JArray items = JArray.Parse(rewardInfo);
            foreach (JObject item in items) player.Add((int)item["type"], (long)item["num"]);
            return items;
        }
    }
}
