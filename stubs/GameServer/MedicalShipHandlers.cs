// Stand-in for the game's server: the medical ship championship. It runs each week from Monday 00:00 UTC, the
// next starting as one ends. Each society has a board of tasks of the society task table (GameConfigSocietyTask); a member takes
// one (it leaves a new task cooling down in its place), runs it, then completes it, adding its reward points to
// their own and the society's score, or gives it up. The society's score opens the stage rewards
// (GameConfigSocietyStageReward: the points and the two rewards to choose from); the match ranking orders the
// societies by score. A player's week (current task, the day's logs, score, claimed stages) is kept under
// player.data["medicalShip"] and comes back at login.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class MedicalShipHandlers
    {
        private const int OPEN = 3;
        private const int MISSED = 2;
        private const long WEEK = 7 * 86400;
        private const int NO_SOCIETY = 1210;
        private const int NOT_LORD = 1211;
        private const int TASK_RUNNING = 2501;
        private const int NO_TASK = 2502;
        private const int NOT_READY = 2503;
        private const int NOT_REACHED = 2504;

        /// <summary>A society's board: "week" (its begin time), "tasks" ([{uid, taskId, createTime, cdTime}]) and "made" (tasks made).</summary>
        private static readonly ConditionalWeakTable<JObject, JObject> boards = new ConditionalWeakTable<JObject, JObject>();
        private static readonly object lock_ = new object();
        private static long lastCreate;

        public static void Register(Server server)
        {
            Func<Player, JObject> societyOf = player => SocietyHandlers.SocietyOf(server, player.gpId);

            Handlers.AddToLogin(server, (player, reply) =>
            {
                JObject ship = Ship(player);
                long begin = Begin();
                int status = societyOf(player) == null ? MISSED : OPEN;
                JObject info = new JObject
                {
                    ["status"] = status, ["beginTime"] = begin, ["endTime"] = begin + WEEK, ["nextStartTime"] = begin + WEEK,
                    ["maxTaskCount"] = MaxTasks(), ["taskLogs"] = ship["logs"].DeepClone(),
                };
                if (ship["current"].Type == JTokenType.Object) info["currentSocietyTask"] = ship["current"].DeepClone();
                reply["gameProfile"]["championshipInfo"] = info;
                reply["gameProfile"]["championshipStageRewardList"] = new JArray(Tables.Rows("GameConfigSocietyStageReward").Select(row => new JObject
                {
                    ["points"] = row["points"], ["type"] = ship["stages"][(string)row["points"]] ?? 0, ["reward"] = JArray.Parse((string)row["reward"]),
                }));
            });

            // The other members' running tasks, as the task panel lists them.
            Func<Player, JObject, JArray> running = (player, society) => new JArray(((JArray)society["members"])
                .Select(id => server.players.ContainsKey((string)id) ? server.players[(string)id] : null)
                .Where(p => p != null && p != player && Ship(p)["current"].Type == JTokenType.Object)
                .Select(p => new JObject
                {
                    ["uid"] = Ship(p)["current"]["uid"], ["name"] = p.name, ["level"] = p.Level(), ["taskId"] = Ship(p)["current"]["taskId"],
                    ["value"] = Ship(p)["current"]["value"], ["endTime"] = Ship(p)["current"]["endTime"],
                }));
            Func<Player, JObject, JObject> taskState = (player, society) => new JObject
            {
                ["maxSocietyTaskCount"] = MaxTasks(), ["taskInfo"] = Board(society)["tasks"].DeepClone(),
                ["societyCurrentTaskInfo"] = running(player, society), ["score"] = society["shipScore"],
                ["societyInfo"] = new JObject { ["logoInfo"] = society["logoInfo"], ["minTaskScore"] = society["minTaskScore"] ?? 0 },
            };
            // Commands of a member of a society.
            Func<Func<Player, JObject, JObject, JObject>, CommandHandler> inSociety = handler => Handlers.ForPlayer((player, request) =>
            {
                JObject society = societyOf(player);
                if (society == null) return Handlers.Status(NO_SOCIETY);
                return handler(player, request, society);
            });
            // The board task the client names by its table id and creation time.
            Func<JObject, JObject, JObject> find = (society, request) => ((JArray)Board(society)["tasks"]).OfType<JObject>()
                .FirstOrDefault(t => (int)t["taskId"] == ((int?)request["taskId"] ?? 0) && (long)t["createTime"] == ((long?)request["createTime"] ?? 0));
            Func<JObject, JObject, long, JObject> replace = (society, task, cdTime) =>
            {
                JObject fresh = NewTask(Board(society), cdTime, 0);
                task.Replace(fresh);
                return fresh;
            };

            // 25200 the society's board, the other members' running tasks and the society's score.
            server.handlers[25200] = inSociety((player, request, society) => taskState(player, society));

            // 25201 take a board task that is ready and open at the player's level (past the day's count, for
            // extraSocietyTaskCost diamonds) while no task runs: it runs for its required hours (one past them, not
            // completed, has timed out); a new task cools down in its place.
            server.handlers[25201] = inSociety((player, request, society) =>
            {
                JObject ship = Ship(player);
                JObject task = find(society, request);
                long now = Server.Now();
                if (ship["current"].Type == JTokenType.Object && (long)ship["current"]["endTime"] < now)
                {
                    // A task past its time that was not completed has timed out, as the task panel shows it.
                    ship["current"] = null;
                    JObject late = ((JArray)ship["logs"]).OfType<JObject>().LastOrDefault(l => (int)l["status"] == 1);
                    if (late != null) late["status"] = 0;
                }
                if (ship["current"].Type == JTokenType.Object) return Handlers.Status(TASK_RUNNING);
                if (task == null) return Handlers.Status(-2);
                JObject row = Config((int)task["taskId"]);
                if ((long)task["cdTime"] > now || (int)row["unlockLevel"] > player.Level()) return Handlers.Status(NOT_READY);
                JArray costs = new JArray();
                if (((JArray)ship["logs"]).Count >= MaxTasks())
                {
                    costs.Add(new JObject { ["type"] = Player.DIAMOND, ["num"] = Tables.Value("extraSocietyTaskCost", 10) });
                    int sc = player.Pay(Handlers.One(Player.DIAMOND, Tables.Value("extraSocietyTaskCost", 10)));
                    if (sc != 0) return Handlers.Status(sc);
                }
                ship["current"] = new JObject
                {
                    ["uid"] = task["uid"], ["taskId"] = row["id"], ["createTime"] = task["createTime"],
                    ["endTime"] = now + (int)row["requireHours"] * 3600, ["value"] = 0, ["visitCount"] = 0,
                };
                JObject log = new JObject { ["taskId"] = row["id"], ["score"] = row["rewardPoints"], ["status"] = 1 };
                ((JArray)ship["logs"]).Add(log);
                return new JObject
                {
                    ["replaceTask"] = replace(society, task, now + Tables.Value("societyTaskCoolDownTime", 600)).DeepClone(),
                    ["addLog"] = log.DeepClone(), ["updateCurrentSocietyTask"] = ship["current"].DeepClone(),
                    ["societyCurrentTaskInfo"] = running(player, society), ["costInfo"] = costs,
                };
            });

            // 25202 end the running task: status 2 completes it for its reward points, 3 gives it up.
            server.handlers[25202] = Handlers.ForPlayer((player, request) =>
            {
                JObject ship = Ship(player);
                JObject task = ship["current"] as JObject;
                if (task == null) return Handlers.Status(NO_TASK);
                JObject society = societyOf(player);
                int status = (int?)request["status"] == 2 ? 2 : 3;
                ship["current"] = null;
                JObject log = ((JArray)ship["logs"]).OfType<JObject>().LastOrDefault(l => (int)l["status"] == 1);
                if (log != null) log["status"] = status;
                if (status == 2 && society != null)
                {
                    int points = (int)Config((int)task["taskId"])["rewardPoints"];
                    ship["score"] = (int)ship["score"] + points;
                    ship["taskCount"] = (int)ship["taskCount"] + 1;
                    society["shipScore"] = (int)society["shipScore"] + points;
                }
                JObject reply = new JObject { ["logInfo"] = ship["logs"].DeepClone() };
                if (society != null) reply["societyCurrentTaskInfo"] = running(player, society);
                return reply;
            });

            // 25203 the society's members by the points they brought this week, with the tasks they completed today.
            server.handlers[25203] = Handlers.ForPlayer((player, request) =>
            {
                JObject society = societyOf(player);
                if (society == null) return Handlers.Status(NO_SOCIETY);
                IEnumerable<Player> members = ((JArray)society["members"]).Select(id => (string)id).Where(server.players.ContainsKey).Select(id => server.players[id]);
                return new JObject
                {
                    ["maxSocietyTaskCount"] = MaxTasks(),
                    ["matchStatisticsInfo"] = new JArray(members.OrderByDescending(p => (int)Ship(p)["score"]).Select(p => new JObject
                    {
                        ["name"] = p.name, ["taskCount"] = Ship(p)["taskCount"], ["score"] = Ship(p)["score"],
                    })),
                };
            });

            // 25206 claim a stage the society's score has reached (progress from 1), taking the reward of the type chosen.
            server.handlers[25206] = Handlers.ForPlayer((player, request) =>
            {
                JObject society = societyOf(player);
                int progress = (int?)request["progress"] ?? 0;
                JArray stages = Tables.Rows("GameConfigSocietyStageReward");
                if (society == null) return Handlers.Status(NO_SOCIETY);
                if (progress < 1 || progress > stages.Count) return Handlers.Status(-2);
                JObject stage = (JObject)stages[progress - 1];
                JObject claimed = (JObject)Ship(player)["stages"];
                if ((int)society["shipScore"] < (int)stage["points"] || claimed[(string)stage["points"]] != null) return Handlers.Status(NOT_REACHED);
                JToken reward = JArray.Parse((string)stage["reward"]).FirstOrDefault(r => (int)r["type"] == ((int?)request["type"] ?? 0));
                if (reward == null) return Handlers.Status(-2);
                player.Add((int)reward["type"], (long)reward["num"]);
                claimed[(string)stage["points"]] = reward["type"];
                return new JObject { ["rewardInfo"] = new JArray(reward) };
            });

            // 25207 drop a board task: a new one cools down in its place.
            server.handlers[25207] = inSociety((player, request, society) =>
            {
                JObject task = find(society, request);
                if (task == null) return Handlers.Status(-2);
                return new JObject { ["replaceTask"] = replace(society, task, Server.Now() + Tables.Value("societyTaskCoolDownTime", 600)).DeepClone() };
            });

            // 25208 end a board task's cooldown for diamonds, one a started societySkipTimePerDiamond seconds left.
            server.handlers[25208] = inSociety((player, request, society) =>
            {
                JObject task = find(society, request);
                long left = task == null ? 0 : (long)task["cdTime"] - Server.Now();
                if (left <= 0) return new JObject();
                long price = (left + Tables.Value("societySkipTimePerDiamond", 450) - 1) / Tables.Value("societySkipTimePerDiamond", 450);
                int sc = player.Pay(Handlers.One(Player.DIAMOND, price));
                if (sc != 0) return Handlers.Status(sc);
                task["cdTime"] = 0;
                return new JObject { ["updateTask"] = task.DeepClone(), ["costInfo"] = Handlers.Items(Handlers.One(Player.DIAMOND, price)) };
            });

            // 25209 a patient of the running task has come (put on the map by PatientHandlers).
            Handlers.After(server, 25209, (player, request, reply) =>
            {
                JObject task = Ship(player)["current"] as JObject;
                if (task != null) task["visitCount"] = (int)task["visitCount"] + 1;
            });

            // 25210 the lord sets the lowest points a board task may give (within medicalAutoDelMin..Max).
            server.handlers[25210] = inSociety((player, request, society) =>
            {
                int min = (int?)request["minScore"] ?? -1;
                if ((string)society["lord"] != player.gpId) return Handlers.Status(NOT_LORD);
                if (min < Tables.Value("medicalAutoDelMin", 80) || min > Tables.Value("medicalAutoDelMax", 300)) return Handlers.Status(-2);
                society["minTaskScore"] = min;
                JObject reply = taskState(player, society);
                JObject detail = (JObject)society.DeepClone();
                detail.Remove("members");
                detail.Remove("applicants");
                detail.Remove("shipScore");
                reply["societyDetail"] = detail;
                return reply;
            });

            // 25211 ready board tasks worth less than the society's lowest points are replaced by ones worth enough.
            server.handlers[25211] = inSociety((player, request, society) =>
            {
                int min = (int?)society["minTaskScore"] ?? 0;
                foreach (JObject task in ((JArray)Board(society)["tasks"]).OfType<JObject>().ToList())
                {
                    if ((int)Config((int)task["taskId"])["rewardPoints"] < min && Server.Now() - (long)task["cdTime"] > 5) task.Replace(NewTask(Board(society), 0, min));
                }
                return taskState(player, society);
            });

            // 25204 the match: every society by score, highest first, rank from 0.
            server.handlers[25204] = Handlers.ForPlayer((player, request) =>
            {
                List<JObject> ranked = SocietyHandlers.Societies.GetOrCreateValue(server).Values.Where(s => Board(s) != null)
                    .OrderByDescending(s => (int)s["shipScore"]).ThenBy(s => (string)s["id"]).ToList();
                return new JObject
                {
                    ["rankInfo"] = new JArray(ranked.Select((s, i) => new JObject
                    {
                        ["societyId"] = s["id"], ["rank"] = i, ["score"] = s["shipScore"], ["logoInfo"] = s["logoInfo"],
                    })),
                };
            });
        }

        /// <summary>This week's match begins: Monday 00:00 UTC.</summary>
        private static long Begin()
        {
            long days = Server.Now() / 86400;
            return (days - (days + 3) % 7) * 86400;
        }

        private static int MaxTasks()
        {
            return Tables.Value("maxSocietyTaskCount", 8);
        }

        private static JObject Config(int id)
        {
            return Tables.Rows("GameConfigSocietyTask").OfType<JObject>().First(row => (int)row["id"] == id);
        }

        /// <summary>The player's week: "current" task, "score", "stages" (points -> type chosen), and the day's "logs" and "taskCount".</summary>
        private static JObject Ship(Player player)
        {
            JObject ship = player.data["medicalShip"] as JObject;
            if (ship == null || (long)ship["week"] != Begin())
            {
                player.data["medicalShip"] = ship = new JObject
                {
                    ["week"] = Begin(), ["current"] = null, ["logs"] = new JArray(), ["score"] = 0, ["taskCount"] = 0, ["stages"] = new JObject(),
                };
            }
            if ((long?)ship["day"] != Server.Now() / 86400)
            {
                ship["day"] = Server.Now() / 86400;
                ship["logs"] = new JArray();
                ship["taskCount"] = 0;
            }
            return ship;
        }

        /// <summary>The society's board this week, full (a new week starts its score from 0).</summary>
        private static JObject Board(JObject society)
        {
            JObject board = boards.GetOrCreateValue(society);
            lock (board)
            {
                if ((long?)board["week"] != Begin())
                {
                    board["week"] = Begin();
                    board["tasks"] = new JArray();
                    board["made"] = 0;
                    society["shipScore"] = 0;
                }
                JArray tasks = (JArray)board["tasks"];
                while (tasks.Count < MaxTasks()) tasks.Add(NewTask(board, 0, 0));
            }
            return board;
        }

        /// <summary>The table's next task in turn (of those worth at least minPoints, when the table has one), ready at cdTime.</summary>
        private static JObject NewTask(JObject board, long cdTime, int minPoints)
        {
            List<JObject> rows = Tables.Rows("GameConfigSocietyTask").OfType<JObject>().ToList();
            List<JObject> enough = rows.Where(r => (int)r["rewardPoints"] >= minPoints).ToList();
            if (enough.Count > 0) rows = enough;
            JObject row;
            long created;
            lock (lock_)
            {
                int made = (int)board["made"];
                board["made"] = made + 1;
                row = rows[made % rows.Count];
                created = lastCreate = Math.Max(Server.Now(), lastCreate + 1);
            }
            return new JObject { ["uid"] = Guid.NewGuid().ToString("N"), ["taskId"] = row["id"], ["createTime"] = created, ["cdTime"] = cdTime };
        }
    }
}
