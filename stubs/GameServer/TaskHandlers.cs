// Stand-in for the game's server: tasks and rewards. Each player's main line, sign-in, daily tasks, running
// events and donate boxes are kept as the client reads them from the profile ("mainlineId", "mainlineValue",
// "skipTimes", "isSigned", "signInCount", "dailyTaskInfo", "eventInfo", "donateCoinBoxInfo", "donateExpBoxInfo")
// and sent back at each login; a new player starts at the tables' first main line task and box levels, and the
// daily fields start again each day (the sign-in count each month). Rewards, limits and the boxes' upgrade costs come
// from the shipped tables.
// The update gifts a player may claim ("gifts": [{id, title, desc, begin, end, rewardInfo}]) and the running
// events ("eventInfo": [{eventId, beginTime, endTime}]) are set by whoever runs the server.
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class TaskHandlers
    {
        private static readonly ConditionalWeakTable<Player, JObject> states = new ConditionalWeakTable<Player, JObject>();

        /// <summary>The fields of the state that the login's profile carries.</summary>
        private static readonly string[] loginFields =
        {
            "mainlineId", "mainlineValue", "skipTimes", "isSigned", "signInCount", "dailyTaskInfo", "eventInfo", "donateCoinBoxInfo", "donateExpBoxInfo",
        };

        /// <summary>The player's task fields, as they go into the profile; the daily ones as of today.</summary>
        public static JObject State(Player player)
        {
            JObject state = states.GetValue(player, p => new JObject
            {
                ["day"] = Server.Now() / 86400,
                ["mainlineId"] = (int)Tables.Row("GameConfigMainlineTask", "preId", 0)["id"],
                ["mainlineValue"] = 0,
                ["skipTimes"] = 0,
                ["isSigned"] = 0,
                ["signInCount"] = 0,
                ["dailyTaskInfo"] = DailyTasks(),
                ["eventInfo"] = new JArray(),
                ["donateCoinBoxInfo"] = new JObject { ["level"] = FirstLevel(1), ["produceCoin"] = 0, ["lastProduceCoinTime"] = Server.Now(), ["nextStealTime"] = 0 },
                ["donateExpBoxInfo"] = new JObject { ["level"] = FirstLevel(2), ["produceExp"] = 0, ["lastProduceExpTime"] = Server.Now() },
                ["donateLog"] = new JArray(),
                ["gifts"] = new JArray(),
            });
            long day = Server.Now() / 86400;
            if ((long)state["day"] != day)
            {
                if (Month((long)state["day"]) != Month(day)) state["signInCount"] = 0;
                state["day"] = day;
                state["skipTimes"] = 0;
                state["isSigned"] = 0;
                state["dailyTaskInfo"] = DailyTasks();
            }
            return state;
        }

        public static void Register(Server server)
        {
            Handlers.AddToLogin(server, (player, reply) =>
            {
                JObject state = State(player);
                foreach (string field in loginFields) reply["gameProfile"][field] = state[field].DeepClone();
            });

            // 20015 a new day: the day's fields again (sign-in, skips, daily tasks, lottery counts) with the next
            // reset time, beside what another area's handler answers.
            CommandHandler newDay;
            server.handlers.TryGetValue(20015, out newDay);
            server.handlers[20015] = Handlers.ForPlayer((player, request) =>
            {
                JObject reply = (newDay == null ? null : newDay(player, request)) ?? new JObject();
                if (reply["nextResetTime"] == null) reply["nextResetTime"] = (Server.Now() / 86400 + 1) * 86400;
                JObject state = State(player);
                foreach (string field in new[] { "skipTimes", "isSigned", "signInCount", "dailyTaskInfo" }) reply[field] = state[field].DeepClone();
                foreach (JProperty field in LotteryHandlers.State(player).Properties())
                {
                    if (field.Name != "day") reply[field.Name] = field.Value.DeepClone();
                }
                return reply;
            });

            // 21303 main line: claim (isSkip 0) or skip (isSkip 1, a limited number a day) the current task;
            // the next one is the row whose preId is the current id.
            server.handlers[21303] = (player, request) =>
            {
                if (player == null) return Handlers.Status(-2);
                JObject state = State(player);
                int id = (int?)request["id"] ?? 0;
                JObject row = Tables.Row("GameConfigMainlineTask", "id", id);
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
                JObject next = Tables.Row("GameConfigMainlineTask", "preId", id);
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
                JArray log = (JArray)State(player)["donateLog"];
                log.Add(new JObject
                {
                    ["stealTime"] = now, ["type"] = 1,
                    ["stealInfo"] = new JObject { ["gpId"] = player.gpId, ["name"] = player.name, ["rewardInfo"] = new JArray(new JObject { ["type"] = Player.COIN, ["num"] = made }) },
                });
                while (log.Count > Tables.Value("donateStealLogNum", 10)) log.RemoveAt(0);
                return new JObject
                {
                    ["rewardInfo"] = new JArray(new JObject { ["type"] = Player.COIN, ["num"] = made }),
                    ["donateCoinBoxInfo"] = box.DeepClone(),
                };
            };

            // 22605 the donate box's log: the entries (oldest first, as the client puts each newest on top) after the
            // time the client last fetched up to.
            server.handlers[22605] = Handlers.ForPlayer((player, request) =>
            {
                JArray logInfo = new JArray();
                foreach (JToken entry in (JArray)State(player)["donateLog"])
                {
                    if ((long)entry["stealTime"] > ((long?)request["time"] ?? 0)) logInfo.Add(entry.DeepClone());
                }
                return new JObject { ["logInfo"] = logInfo };
            });

            // 21302 a daily task's reward (id 1-3), or the day's reward for them all (id 0) once each is claimed.
            server.handlers[21302] = Handlers.ForPlayer((player, request) =>
            {
                JObject daily = (JObject)State(player)["dailyTaskInfo"];
                int id = (int?)request["id"] ?? -1;
                JObject task = id == 0 ? daily : null;
                bool done = true;
                foreach (JObject t in (JArray)daily["taskInfo"])
                {
                    bool reached = (int)t["curValue"] >= (int)t["targetValue"];
                    if ((int)t["id"] == id)
                    {
                        task = t;
                        done = reached;
                    }
                    if (id == 0) done = done && reached && (int)t["hasRecv"] == 1;
                }
                // 1802 the task is not done (or there is no such task), 1803 its reward was claimed.
                if (task == null || !done) return Handlers.Status(1802);
                if ((int)task["hasRecv"] == 1) return Handlers.Status(1803);
                task["hasRecv"] = 1;
                return new JObject { ["rewardInfo"] = Give(player, task["rewardInfo"].ToString()) };
            });

            // 22320 a cure's end (answered by PatientHandlers, registered before this file) counts toward the daily
            // tasks once they are open (the open level of GameConfigBuildingInit's row -9): each patient who leaves
            // is a visitor (2), a cured one a cure (3) and its coin (GameConfigPatient) the money task's income (1).
            CommandHandler cureEnd = server.handlers[22320];
            server.handlers[22320] = (player, request) =>
            {
                if (player != null && player.Level() >= (int)Tables.Row("GameConfigBuildingInit", "id", -9)["openLevel"])
                {
                    JToken onMap = PatientHandlers.Patients(player)[(string)request["patientId"] ?? ""];
                    JObject patient = onMap == null ? null : Tables.Row("GameConfigPatient", "id", (int)onMap["configId"]);
                    Progress(player, 2, 1);
                    if ((int?)request["status"] == 3)
                    {
                        Progress(player, 3, 1);
                        Progress(player, 1, patient == null ? 0 : (int)patient["coin"]);
                    }
                }
                return cureEnd(player, request);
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

            // 22602 / 22603 raise the donate / exp box a level: the next level's unlock level and cost, what the box
            // made so far kept at the old level's rate.
            foreach (int code in new[] { 22602, 22603 })
            {
                int type = code == 22602 ? 1 : 2;
                string field = type == 1 ? "donateCoinBoxInfo" : "donateExpBoxInfo", made = type == 1 ? "produceCoin" : "produceExp";
                server.handlers[code] = Handlers.ForPlayer((player, request) =>
                {
                    JObject box = (JObject)State(player)[field];
                    JObject row = null, next = null;
                    foreach (JObject r in Tables.Rows("GameConfigDonateBox"))
                    {
                        if ((int)r["type"] == type && (int)r["level"] == (int)box["level"]) row = r;
                        if ((int)r["type"] == type && (int)r["level"] == (int)box["level"] + 1) next = r;
                    }
                    if (row == null || next == null || player.Level() < (int)next["unlockLevel"]) return Handlers.Status(-2);
                    int sc = player.Pay(Tables.Costs(next));
                    if (sc != 0) return Handlers.Status(sc);
                    long now = Server.Now();
                    string time = type == 1 ? "lastProduceCoinTime" : "lastProduceExpTime";
                    box[made] = Math.Min((long)box[made] + (now - (long)box[time]) / (int)row["produceUnit"] * (int)row["produceSpeed"], (long)row["produceLimit"]);
                    box[time] = now;
                    box["level"] = next["level"];
                    return new JObject { ["costInfo"] = Handlers.Items(Tables.Costs(next)), [field] = box.DeepClone() };
                });
            }

            // 21803 redeem code: the stand-in issues no codes, so every code is invalid (8501).
            server.handlers[21803] = (player, request) => Handlers.Status(8501);
        }

        private static void Progress(Player player, int id, int value)
        {
            foreach (JObject task in (JArray)State(player)["dailyTaskInfo"]["taskInfo"])
            {
                if ((int)task["id"] == id) task["curValue"] = (int)task["curValue"] + value;
            }
        }

        /// <summary>A day's tasks as GameConfigDailyTask gives them (id 0: the reward for them all), none done.</summary>
        private static JObject DailyTasks()
        {
            JObject info = new JObject { ["hasRecv"] = 0, ["rewardInfo"] = new JArray(), ["taskInfo"] = new JArray() };
            foreach (JObject row in Tables.Rows("GameConfigDailyTask"))
            {
                JArray reward = JArray.Parse((string)row["rewardInfo"]);
                if ((int)row["id"] == 0) info["rewardInfo"] = reward;
                else ((JArray)info["taskInfo"]).Add(new JObject { ["id"] = row["id"], ["curValue"] = 0, ["targetValue"] = row["targetValue"], ["hasRecv"] = 0, ["rewardInfo"] = reward });
            }
            return info;
        }

        /// <summary>The lowest level of a donate box type (1 coins, 2 exp) in GameConfigDonateBox.</summary>
        private static int FirstLevel(int type)
        {
            int level = int.MaxValue;
            foreach (JObject row in Tables.Rows("GameConfigDonateBox"))
            {
                if ((int)row["type"] == type) level = Math.Min(level, (int)row["level"]);
            }
            return level;
        }

        private static int Month(long day)
        {
            return DateTimeOffset.FromUnixTimeSeconds(day * 86400).Month;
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
