// Stand-in for the game's server: challenge mode (start, start of the clock, result, a level's ranking) and the hospital gates
// (claiming a gate's reward). Per player: the challenge attempts used today, the best record of each level
// cleared and the running attempt; the current gate and its tasks. Levels, pass conditions, star times and
// rewards come from the shipped GameConfigChallangeTask table, gates from GameConfigGate/GameConfigGateItem
// (an item's "gateId" says which gate it belongs to). A gate's tasks follow what the server sees: cures and
// visits (outside a challenge) and three-star clears as they come, the hospital's score, staff, level and
// coins at login and when its reward is claimed; the reward is paid only when every task has reached its target.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ChallengeHandlers
    {
        /// <summary>"count" (attempts on "day"), "levels" ([{id, clearTime, rank}]), "current" ({id, begin}).</summary>
        public static readonly ConditionalWeakTable<Player, JObject> challenges = new ConditionalWeakTable<Player, JObject>();
        /// <summary>"id" (the current gate) and "info" ([{id, value}], its tasks).</summary>
        public static readonly ConditionalWeakTable<Player, JObject> gates = new ConditionalWeakTable<Player, JObject>();

        private const int TASK_NOT_COMPLETED = 1801;

        public static void Register(Server server)
        {
            Handlers.AddToLogin(server, (player, reply) =>
            {
                JObject profile = (JObject)reply["gameProfile"];
                JObject challenge = Challenge(player);
                profile["challangeTaskCount"] = challenge["count"];
                profile["challangeTaskInfo"] = challenge["levels"].DeepClone();
                JObject gate = Gate(player);
                Measure(player);
                profile["missionId"] = gate["id"];
                profile["missionInfo"] = gate["info"].DeepClone();
            });

            // 25000 start a level: free while today's attempts last, then for diamonds.
            server.handlers[25000] = (player, request) =>
            {
                if (player == null) return Handlers.Status(-2);
                JObject row = Tables.Row("GameConfigChallangeTask", "id", (int?)request["id"] ?? 0);
                if (row == null) return Handlers.Status(-2);
                JObject challenge = Challenge(player);
                JObject reply = new JObject();
                if ((int)challenge["count"] >= Tables.Value("dailyChallangeFreeCount", 4))
                {
                    var cost = new[] { new KeyValuePair<int, long>(Player.DIAMOND, Tables.Value("buyChallangeCountMoneyCost", 4)) };
                    int sc = player.Pay(cost);
                    if (sc != 0) return Handlers.Status(sc);
                    reply["costInfo"] = new JArray(new JObject { ["type"] = Player.DIAMOND, ["num"] = cost[0].Value });
                }
                challenge["count"] = (int)challenge["count"] + 1;
                challenge["current"] = new JObject { ["id"] = row["id"], ["begin"] = Server.Now() };
                return reply;
            };

            // 25005 the clock of the running attempt starts at the client's time.
            server.handlers[25005] = (player, request) =>
            {
                JObject current = player == null ? null : Challenge(player)["current"] as JObject;
                if (current == null) return Handlers.Status(-2);
                current["begin"] = (long?)request["operaTime"] ?? (long)current["begin"];
                return null;
            };

            // 25006 the result: both pass conditions met gives the clear time, the stars (one for each star
            // time beaten) and the reward of that many stars; otherwise the run's patients, as failed.
            server.handlers[25006] = (player, request) =>
            {
                JObject challenge = player == null ? null : Challenge(player);
                JObject current = challenge == null ? null : challenge["current"] as JObject;
                if (current == null) return Handlers.Status(-2);
                challenge["current"] = null;
                JObject row = Tables.Row("GameConfigChallangeTask", "id", (int)current["id"]);
                if (!Passed((string)row["condition1"], (int?)request["value1"] ?? 0) || !Passed((string)row["condition2"], (int?)request["value2"] ?? 0))
                {
                    JArray patients = new JArray();
                    foreach (JToken one in JArray.Parse((string)row["patients"])) patients.Add(new JObject { ["configId"] = one["id"], ["num"] = one["num"] });
                    return new JObject { ["sc"] = TASK_NOT_COMPLETED, ["patientInfo"] = patients };
                }
                int clearTime = (int)Math.Max(0, ((long?)request["operaTime"] ?? 0) - (long)current["begin"]);
                int stars = 0;
                foreach (JToken time in JArray.Parse((string)row["starTime"])) if (clearTime < (int)time) stars++;
                JObject level = null;
                foreach (JObject one in (JArray)challenge["levels"]) if ((int)one["id"] == (int)row["id"]) level = one;
                if (level == null)
                {
                    level = new JObject { ["id"] = row["id"], ["clearTime"] = clearTime, ["rank"] = 1 };
                    ((JArray)challenge["levels"]).Add(level);
                }
                level["clearTime"] = Math.Min((int)level["clearTime"], clearTime);
                JObject reply = new JObject { ["clearTime"] = clearTime, ["stars"] = stars, ["rank"] = level["rank"] };
                JArray rewards = JArray.Parse((string)row["reward"]);
                if (stars >= 3)
                {
                    Count(player, 5);
                    Count(player, 2000 + (int)row["id"]);
                }
                if (stars > 0 && stars <= rewards.Count)
                {
                    player.Add((int)rewards[stars - 1]["type"], (long)rewards[stars - 1]["num"]);
                    reply["rewardInfo"] = new JArray(rewards[stars - 1]);
                }
                return reply;
            };

            // 25002 a challenge patient arrives: kept with the player's patients by id and config id, as 22300 keeps them.
            server.handlers[25002] = Handlers.ForPlayer((player, request) =>
            {
                if (request["patientId"] == null) return Handlers.Status(-2);
                ((JObject)(player.data["patients"] ?? (player.data["patients"] = new JObject())))[(string)request["patientId"]] = (int?)request["configId"] ?? 0;
                return new JObject();
            });

            // 25004 a level's ranking: each player's best clear of it ({name, clearTime}), fastest first.
            server.handlers[25004] = (player, request) =>
            {
                List<JObject> ranks = new List<JObject>();
                foreach (Player one in server.players.Values)
                {
                    foreach (JObject level in (JArray)Challenge(one)["levels"])
                    {
                        if ((int)level["id"] == ((int?)request["id"] ?? 0)) ranks.Add(new JObject { ["name"] = one.name, ["clearTime"] = level["clearTime"] });
                    }
                }
                ranks.Sort((a, b) => ((int)a["clearTime"]).CompareTo((int)b["clearTime"]));
                return new JObject { ["rankList"] = new JArray(ranks) };
            };

            Handlers.After(server, 22320, (player, request, reply) =>
            {
                if ((int?)request["status"] == 3 && Challenge(player)["current"] == null) Count(player, 1);
            });
            Handlers.After(server, 22300, (player, request, reply) =>
            {
                if (Challenge(player)["current"] == null) Count(player, 2);
            });

            // 25100 claim the current gate's reward; the next gate is the one whose preId is this one (after the
            // last, the last stays current with no tasks left).
            server.handlers[25100] = (player, request) =>
            {
                if (player == null) return Handlers.Status(-2);
                JObject gate = Gate(player);
                if ((int?)request["missionId"] != (int)gate["id"] || ((JArray)gate["info"]).Count == 0) return Handlers.Status(TASK_NOT_COMPLETED);
                Measure(player);
                foreach (JObject item in (JArray)gate["info"])
                {
                    if ((int)item["value"] < (int)Tables.Row("GameConfigGateItem", "id", (int)item["id"])["targetValue"]) return Handlers.Status(TASK_NOT_COMPLETED);
                }
                JObject row = Tables.Row("GameConfigGate", "id", (int)gate["id"]);
                JArray rewards = JArray.Parse((string)row["rewardInfo"]);
                foreach (JToken one in rewards) player.Add((int)one["type"], (long)one["num"]);
                int next = Next((int)gate["id"]);
                if (next != 0) SetGate(gate, next);
                else gate["info"] = new JArray();
                return new JObject { ["rewardInfo"] = rewards, ["missionId"] = gate["id"], ["missionInfo"] = gate["info"].DeepClone() };
            };
        }

        /// <summary>One more event for each task of the current gate that counts taskId (GateManager.AddGateValue(taskId)).</summary>
        private static void Count(Player player, int taskId)
        {
            foreach (JObject item in (JArray)Gate(player)["info"])
            {
                if ((int)Tables.Row("GameConfigGateItem", "id", (int)item["id"])["taskId"] == taskId) item["value"] = (int)item["value"] + 1;
            }
        }

        /// <summary>The tasks the server measures rather than counts: coins, the hospital's score, staff and level.</summary>
        private static void Measure(Player player)
        {
            Reach(player, 3, player.Count(Player.COIN));
            Reach(player, 7, OverviewHandlers.Score(player));
            Reach(player, 9, player.workers.Count);
            Reach(player, 10, player.Level());
        }

        /// <summary>A level reached for each task counting taskId: a cumulative task (isCount 1) keeps the best, others the latest.</summary>
        private static void Reach(Player player, int taskId, long value)
        {
            foreach (JObject item in (JArray)Gate(player)["info"])
            {
                JObject row = Tables.Row("GameConfigGateItem", "id", (int)item["id"]);
                if ((int)row["taskId"] == taskId && ((int?)row["isCount"] != 1 || (int)item["value"] < value)) item["value"] = (int)Math.Min(value, int.MaxValue);
            }
        }

        private static JObject Challenge(Player player)
        {
            JObject state = challenges.GetOrCreateValue(player);
            if (state["levels"] == null) state["levels"] = new JArray();
            // A new day (UTC) gives the day's free attempts again.
            if (state["count"] == null || ((long?)state["day"] ?? Server.Now() / 86400) != Server.Now() / 86400) state["count"] = 0;
            state["day"] = Server.Now() / 86400;
            return state;
        }

        private static JObject Gate(Player player)
        {
            JObject state = gates.GetOrCreateValue(player);
            if (state["id"] == null) SetGate(state, Next(0));
            return state;
        }

        private static void SetGate(JObject gate, int id)
        {
            JArray info = new JArray();
            foreach (JObject item in Tables.Rows("GameConfigGateItem"))
            {
                if ((int)item["gateId"] == id) info.Add(new JObject { ["id"] = item["id"], ["value"] = 0 });
            }
            gate["id"] = id;
            gate["info"] = info;
        }

        /// <summary>The gate that follows preId (the first gate for 0), or 0 when none is.</summary>
        private static int Next(int preId)
        {
            foreach (JObject row in Tables.Rows("GameConfigGate"))
            {
                if ((int?)row["preId"] == preId) return (int)row["id"];
            }
            return 0;
        }

        /// <summary>A pass condition ({conditionType, num}): cures, cure rate and profit must reach num; deaths and leaves stay within it.</summary>
        private static bool Passed(string condition, int value)
        {
            JObject c = JObject.Parse(condition);
            int type = (int)c["conditionType"];
            return type == 2 || type == 3 ? value <= (int)c["num"] : value >= (int)c["num"];
        }
    }
}
