// Stand-in for the game's server: the hospital overview and the daily report (player.data["overview"]). The
// cure commands count each patient's end and income into the overview, the day's report (new each day) and the
// patient type's statistics, as the client's OverviewManager counts them; the departments and workers are
// counted from the player's buildings and workers; staff changes are recorded as workers come and go between
// logins. All go back at login.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class OverviewHandlers
    {
        public static void Register(Server server)
        {
            Handlers.AddToLogin(server, (player, reply) =>
            {
                JObject overview = Overview(player);
                JObject info = (JObject)overview["overviewInfo"].DeepClone();
                info["workerCount"] = player.workers.Count;
                info["departmentCount"] = Departments(player);
                info["totalCureRate"] = Rate((int?)info["totalCureCount"] ?? 0, (int?)info["patientVisitCount"] ?? 0);
                info["score"] = Score(player);
                JObject profile = (JObject)reply["gameProfile"];
                profile["overviewInfo"] = info;
                profile["todayTreatInfo"] = overview["todayTreatInfo"].DeepClone();
                profile["todayTreatInfo"]["addedPatientCount"] = PatientHandlers.AddedToday(player);
                profile["todayTreatInfo"]["nextRefreshTime"] = (Server.Now() / 86400 + 1) * 86400;
                profile["patientStatistics"] = new JArray(((JObject)overview["patientStatistics"]).PropertyValues());
                foreach (JToken stats in profile["patientStatistics"]) stats["totalCureRate"] = Rate((int)stats["cureCount"], (int)stats["visitCount"]);
                profile["staffChangeInfo"] = Staff(player);
                profile["extraScore"] = player.data.SelectToken("inspector.extraScore") ?? 0;
            });
        }

        /// <summary>
        /// The hospital's score by the client's rule (OverviewInfo.RefreshScore, in its float arithmetic): the level,
        /// departments and workers by their factors, each outcome count raised to its factor (visits and cures add,
        /// deaths, leaves and kick-outs take away), plus the inspector's extra score; never below 0.
        /// </summary>
        public static int Score(Player player)
        {
            JObject info = (JObject)Overview(player)["overviewInfo"];
            Func<string, float, float> factor = (key, fallback) =>
            {
                float value;
                return float.TryParse(Tables.Text(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
            };
            Func<string, string, float, int> power = (count, key, fallback) => (int)Math.Floor((float)Math.Pow((int?)info[count] ?? 0, factor(key, fallback)));
            int score = (int)Math.Floor(factor("hospitalLevelScoreFactor", 5f) * player.Level())
                + (int)Math.Floor(factor("departmentScoreFactor", 2.6f) * Departments(player))
                + (int)Math.Floor(factor("workerCountScoreFactor", 1.2f) * player.workers.Count)
                + power("patientVisitCount", "patientVisitScoreFactor", 0.2f) + power("totalCureCount", "patientCureScoreFactor", 0.39f)
                - power("deadCount", "patientDeadScoreFactor", 0.65f) - power("leaveCount", "goAwayScoreFactor", 0.2f)
                - power("kickOutCount", "kickOutScoreFactor", 0.1f) + ((int?)player.data.SelectToken("inspector.extraScore") ?? 0);
            return Math.Max(0, score);
        }

        /// <summary>A cure step's income, for the overview, today and the patient type.</summary>
        public static void Income(Player player, int configId, long income)
        {
            JObject overview = Overview(player);
            foreach (JToken counts in new[] { overview["overviewInfo"], overview["todayTreatInfo"], Statistics(overview, configId) })
            {
                counts["income"] = (long)counts["income"] + income;
            }
        }

        /// <summary>A patient's end (22320 status: 3 cured, 1 left, 2 died, 4 kicked out), counted as the client counts it (not during a challenge).</summary>
        public static void Outcome(Player player, int configId, int status)
        {
            JObject overview = Overview(player);
            JObject info = (JObject)overview["overviewInfo"], today = (JObject)overview["todayTreatInfo"], stats = Statistics(overview, configId);
            string key = status == 3 ? "totalCureCount" : status == 2 ? "deadCount" : status == 4 ? "kickOutCount" : "leaveCount";
            // During a challenge only a kick-out counts, as the client counts it.
            JObject challenge;
            if (status != 4 && ChallengeHandlers.challenges.TryGetValue(player, out challenge) && challenge["current"] is JObject) return;
            Add(info, "patientVisitCount");
            Add(info, key);
            Add(today, "visitCount");
            Add(stats, "visitCount");
            if (status == 3)
            {
                Add(today, "cureCount");
                Add(stats, "cureCount");
            }
            if (status == 2) Add(stats, "deathCount");
        }

        public static int CureCount(Player player, int configId)
        {
            JToken stats = Overview(player)["patientStatistics"][configId.ToString()];
            return stats == null ? 0 : (int)stats["cureCount"];
        }

        /// <summary>Cures per hundred visits of a type, floored (OverviewManager.GetPatientCureRate).</summary>
        public static int CureRate(Player player, int configId)
        {
            JToken stats = Overview(player)["patientStatistics"][configId.ToString()];
            return stats == null || (int)stats["visitCount"] == 0 ? 0 : 100 * (int)stats["cureCount"] / (int)stats["visitCount"];
        }

        /// <summary>Cures over visits as the client writes it (GlobalFormat.GetRate): whole percent, "0%" with no visit.</summary>
        private static string Rate(int cures, int visits)
        {
            return (visits == 0 ? 0 : (int)(1.0f * cures / visits * 100)) + "%";
        }

        private static void Add(JToken counts, string key)
        {
            counts[key] = ((int?)counts[key] ?? 0) + 1;
        }

        private static JObject Statistics(JObject overview, int configId)
        {
            JObject all = (JObject)overview["patientStatistics"];
            if (all[configId.ToString()] == null)
            {
                all[configId.ToString()] = new JObject { ["patientId"] = configId, ["visitCount"] = 0, ["cureCount"] = 0, ["deathCount"] = 0, ["income"] = 0 };
            }
            return (JObject)all[configId.ToString()];
        }

        /// <summary>Diagnosis, treatment and ancillary rooms (groupType 1 to 3) on the map.</summary>
        private static int Departments(Player player)
        {
            var groups = new Dictionary<int, int>();
            foreach (JObject row in Tables.Rows("GameConfigBuildingInfo")) groups[(int)row["id"]] = (int)row["groupType"];
            int count = 0;
            foreach (JObject building in player.buildings)
            {
                int group;
                if (groups.TryGetValue((int)building["configId"], out group) && group >= 1 && group <= 3 && (int?)building["isCollect"] != 1) count++;
            }
            return count;
        }

        /// <summary>
        /// The hire and fire records, newest first: a worker not yet recorded is hired (status 1), a hired one
        /// no longer among the workers is dismissed (status 2); its level from its exp (GameConfigWorkerLevel), its type from the worker id (21 doctor, 22 nurse, 23 cleaner).
        /// </summary>
        private static JArray Staff(Player player)
        {
            JArray records = (JArray)Overview(player)["staffChangeInfo"];
            var present = new HashSet<string>();
            foreach (JObject worker in player.workers)
            {
                string id = (string)worker["workerId"];
                present.Add(id);
                bool known = false;
                int level = 1;
                foreach (JObject row in Tables.Rows("GameConfigWorkerLevel")) if (((long?)worker["exp"] ?? 0) >= (long)row["totalExp"]) level = (int)row["level"];
                foreach (JObject record in records) known |= (string)record["workerId"] == id;
                if (known) continue;
                int configId = (int)worker["configId"];
                records.Insert(0, new JObject
                {
                    ["workerId"] = id, ["type"] = configId / 1000 == 21 ? 1 : configId / 1000 == 22 ? 2 : configId / 1000 == 23 ? 3 : 0,
                    ["name"] = worker["name"], ["time"] = Server.Now(), ["status"] = 1, ["level"] = level,
                });
            }
            foreach (JObject record in records)
            {
                if ((int)record["status"] == 1 && !present.Contains((string)record["workerId"]))
                {
                    record["status"] = 2;
                    record["time"] = Server.Now();
                }
            }
            return (JArray)records.DeepClone();
        }

        /// <summary>The player's overview; today's report starts again each day.</summary>
        private static JObject Overview(Player player)
        {
            if (player.data["overview"] == null)
            {
                player.data["overview"] = new JObject
                {
                    ["overviewInfo"] = new JObject { ["income"] = 0 }, ["patientStatistics"] = new JObject(), ["staffChangeInfo"] = new JArray(),
                };
            }
            JObject overview = (JObject)player.data["overview"];
            if ((long?)overview["day"] != Server.Now() / 86400)
            {
                overview["day"] = Server.Now() / 86400;
                overview["todayTreatInfo"] = new JObject { ["income"] = 0, ["visitCount"] = 0, ["cureCount"] = 0 };
            }
            return overview;
        }
    }
}
