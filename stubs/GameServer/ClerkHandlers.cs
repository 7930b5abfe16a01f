// Stand-in for the game's server: the player's clerks (workers). Each is kept in player.workers as the
// client reads it from "workerInfo": {workerId, configId, name, exp, equipInfo, buildId, status, mood, energy,
// isLocked, studyInfo, skillInfo}; status 4 is a strike. The recruit list (player.data["clerk"]: offers and the next
// refresh time) is drawn from the shipped GameConfigWorker's plain rows, three a kind, and renewed every
// workerRecruitRefreshTime minutes or for workerRecruitRefreshCost diamonds; hire prices are the rows'
// costInfo, elite (famous) clerks are hired by their row's id; a study is charged its GameConfigStudyHour row.
// The bonus price comes from GameConfigPlayerLevel's workerReward.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ClerkHandlers
    {
        const int LOCK = 100004;
        /// <summary>The attribute types (AttType) that raise a worker's maximum energy and mood.</summary>
        const int MAX_ENERGY = 4, MAX_MOOD = 5;
        static readonly string[] KINDS = { "doctorInfo", "nurseInfo", "cleanerInfo" };
        static readonly Random random = new Random();

        public static void Register(Server server)
        {
            Handlers.AddToLogin(server, (player, reply) =>
            {
                Offers(player);
                reply["gameProfile"]["departmentBindInfo"] = player.data["clerk"]["bind"] ?? new JObject();
            });

            // 22114 the no-leaving setting ("open" 1) binds each worker to the building it is in, as departmentBindInfo
            // {buildId: workerId}; 0 frees them.
            server.handlers[22114] = Handlers.ForPlayer((player, request) =>
            {
                Offers(player);
                JObject bind = new JObject();
                foreach (JObject worker in player.workers)
                {
                    if ((int?)request["open"] == 1 && !string.IsNullOrEmpty((string)worker["buildId"])) bind[(string)worker["buildId"]] = worker["workerId"];
                }
                player.data["clerk"]["bind"] = bind;
                return new JObject();
            });

            // 22100 the recruit list, drawn again once its refresh time has passed; 22101 drawn again for diamonds.
            server.handlers[22100] = Handlers.ForPlayer((player, request) => Recruit(player, false));
            server.handlers[22101] = Handlers.ForPlayer((player, request) =>
            {
                var cost = Handlers.One(Player.DIAMOND, Tables.Value("workerRecruitRefreshCost", 30));
                int sc = player.Pay(cost);
                if (sc != 0) return Handlers.Status(sc);
                JObject reply = Recruit(player, true);
                reply["costInfo"] = Handlers.Items(cost);
                return reply;
            });

            // 22102 hire the offered worker: charged its row's costInfo, added to the player's workers.
            server.handlers[22102] = (player, request) =>
            {
                if (player == null) return Handlers.Status(-2);
                string id = (string)request["workerId"];
                JObject offer = null;
                foreach (JObject worker in Offers(player))
                {
                    if ((string)worker["workerId"] == id) offer = worker;
                }
                if (offer == null || (int?)offer["isRecruited"] > 0 || Find(player, id) != null) return Handlers.Status(-2);
                List<KeyValuePair<int, long>> cost = Tables.Costs(Tables.Row("GameConfigWorker", "id", (int)offer["configId"]));
                int sc = player.Pay(cost);
                if (sc != 0) return Handlers.Status(sc);
                offer["isRecruited"] = 1;
                player.workers.Add(Hired(player, offer));
                return new JObject { ["costInfo"] = Handlers.Items(cost) };
            };

            // 22103 hire an elite (famous) clerk by its row's id, once: charged its costInfo, answered with the clerk.
            server.handlers[22103] = Handlers.ForPlayer((player, request) =>
            {
                int configId = (int?)request["configId"] ?? 0;
                JObject row = Tables.Row("GameConfigWorker", "id", configId);
                if (row == null || (int)row["isElite"] <= 0) return Handlers.Status(-2);
                foreach (JObject owned in player.workers)
                {
                    if ((int)owned["configId"] == configId) return Handlers.Status(-2);
                }
                List<KeyValuePair<int, long>> cost = Tables.Costs(row);
                int sc = player.Pay(cost);
                if (sc != 0) return Handlers.Status(sc);
                JObject worker = Hired(player, new JObject
                {
                    ["workerId"] = Guid.NewGuid().ToString("N"), ["configId"] = configId,
                    ["name"] = JArray.Parse((string)row["nameRand"])[0], ["equipInfo"] = new JArray(),
                });
                player.workers.Add(worker);
                return new JObject { ["addWorker"] = worker.DeepClone(), ["costInfo"] = Handlers.Items(cost) };
            });

            // 22104 / 22105 a worker starts / stops work in a building, with its energy. A study (skillId,
            // studyHour) is charged its GameConfigStudyHour row and recorded; a study left early for diamonds
            // (speedUp) is charged a diamond a speedUpStudyTimePerDiamond seconds left.
            server.handlers[22104] = (player, request) =>
            {
                JObject worker = player == null ? null : Find(player, (string)request["workerId"]);
                if (worker == null) return Handlers.Status(-2);
                long at = (long?)request["operaTime"] ?? Server.Now();
                Drain(player, worker, at);
                if (request["skillId"] != null)
                {
                    int hours = (int)request["studyHour"];
                    JObject row = null;
                    foreach (JObject each in Tables.Rows("GameConfigStudyHour"))
                    {
                        if ((int)each["hour"] == hours) row = each;
                    }
                    if (row == null) return Handlers.Status(-2);
                    int sc = player.Pay(Tables.Costs(row));
                    if (sc != 0) return Handlers.Status(sc);
                    worker["studyInfo"] = new JObject { ["skillId"] = request["skillId"], ["studyBeginTime"] = at, ["studyEndTime"] = at + hours * 3600 };
                }
                worker["buildId"] = request["buildId"];
                worker["energy"] = request["energy"] ?? worker["energy"];
                return new JObject();
            };
            server.handlers[22105] = (player, request) =>
            {
                JObject worker = player == null ? null : Find(player, (string)request["workerId"]);
                if (worker == null) return Handlers.Status(-2);
                long at = (long?)request["operaTime"] ?? Server.Now();
                Drain(player, worker, at);
                // The client counts the intervals again from the end of a rest, and on from where they stopped after a study.
                if (Resting(player, worker)) worker["lastMinusTime"] = at;
                else if (worker["studyInfo"] != null) worker["lastMinusTime"] = ((long?)worker["lastMinusTime"] ?? at) + at - (long)worker["studyInfo"]["studyBeginTime"];
                JToken study = worker["studyInfo"];
                if (study != null && (int?)request["speedUp"] > 0)
                {
                    double left = Math.Max(0, (long)study["studyEndTime"] - Server.Now());
                    int sc = player.Pay(Handlers.One(Player.DIAMOND, (long)Math.Ceiling(left / Tables.Value("speedUpStudyTimePerDiamond", 300))));
                    if (sc != 0) return Handlers.Status(sc);
                }
                worker.Remove("studyInfo");
                worker["buildId"] = "";
                worker["energy"] = request["energy"] ?? worker["energy"];
                return new JObject();
            };
            // 22112 a worker forgets a mastery ("skillId", its building type): its skillInfo ([{buildId, exp}], the
            // row's initSkillInfo until first changed) without it; refused while it studies that mastery.
            server.handlers[22112] = Handlers.ForPlayer((player, request) =>
            {
                JObject worker = Find(player, (string)request["workerId"]);
                int skillId = (int?)request["skillId"] ?? 0;
                if (worker == null || (int?)worker["studyInfo"]?["skillId"] == skillId) return Handlers.Status(-2);
                JArray skills = worker["skillInfo"] as JArray ?? JArray.Parse((string)Tables.Row("GameConfigWorker", "id", (int)worker["configId"])?["initSkillInfo"] ?? "[]");
                JArray kept = new JArray();
                foreach (JToken skill in skills) if ((int)skill["buildId"] != skillId) kept.Add(skill);
                if (kept.Count == skills.Count) return Handlers.Status(-2);
                worker["skillInfo"] = kept;
                return new JObject();
            });
            // 22106 a worker is fired: what it wore goes back to the bag.
            server.handlers[22106] = (player, request) =>
            {
                JObject worker = player == null ? null : Find(player, (string)request["workerId"]);
                if (worker == null) return Handlers.Status(-2);
                foreach (JToken equip in (JArray)worker["equipInfo"] ?? new JArray()) EquipHandlers.Bag(player).Add(equip.DeepClone());
                worker.Remove();
                return new JObject();
            };
            // 22108 lock a worker for one Lock item; 22109 unlock it.
            server.handlers[22108] = (player, request) => Lock(player, request, true);
            server.handlers[22109] = (player, request) => Lock(player, request, false);
            // 22110 a worker goes on strike.
            server.handlers[22110] = (player, request) => Update(player, request, w => w["status"] = 4);

            // 22107 a bonus: charged the level's workerReward, the strike ends and mood is full again.
            server.handlers[22107] = (player, request) =>
            {
                JObject worker = player == null ? null : Find(player, (string)request["workerId"]);
                if (worker == null) return Handlers.Status(-2);
                long price = 0;
                foreach (JObject row in Tables.Rows("GameConfigPlayerLevel"))
                {
                    if ((int)row["level"] <= player.Level()) price = (long?)row["workerReward"] ?? 0;
                }
                var cost = new[] { new KeyValuePair<int, long>(Player.COIN, price) };
                int sc = player.Pay(cost);
                if (sc != 0) return Handlers.Status(sc);
                Drain(player, worker, Server.Now());
                worker["status"] = 1;
                worker["mood"] = (int?)Tables.Row("GameConfigWorker", "id", (int)worker["configId"])["maxMood"] ?? 100;
                return new JObject { ["costInfo"] = Handlers.Items(cost), ["updateWorker"] = Worker(player, worker) };
            };
        }

        /// <summary>The workers on offer for hire (the recruit list), kept in player.data["clerk"]["offers"].</summary>
        public static JArray Offers(Player player)
        {
            JObject area = player.data["clerk"] as JObject;
            if (area == null) player.data["clerk"] = area = new JObject { ["offers"] = new JArray() };
            return (JArray)area["offers"];
        }

        /// <summary>The recruit list as the panel reads it ("recruitInfo"), drawn anew when asked or when its time is up.</summary>
        private static JObject Recruit(Player player, bool draw)
        {
            JArray offers = Offers(player);
            JObject area = (JObject)player.data["clerk"];
            long now = Server.Now();
            if (draw || now >= ((long?)area["nextRefreshTime"] ?? 0))
            {
                offers.Clear();
                for (int kind = 21; kind <= 23; kind++)
                {
                    List<JObject> rows = new List<JObject>();
                    foreach (JObject row in Tables.Rows("GameConfigWorker"))
                    {
                        if ((int)row["id"] / 1000 == kind && (int)row["isElite"] == 0) rows.Add(row);
                    }
                    for (int i = 0; i < 3 && rows.Count > 0; i++)
                    {
                        JObject row = rows[random.Next(rows.Count)];
                        JArray names = JArray.Parse((string)row["nameRand"]);
                        offers.Add(new JObject
                        {
                            ["workerId"] = Guid.NewGuid().ToString("N"), ["configId"] = row["id"], ["name"] = names[random.Next(names.Count)],
                            ["equipInfo"] = new JArray(), ["isRecruited"] = 0,
                        });
                    }
                }
                area["nextRefreshTime"] = now + Tables.Value("workerRecruitRefreshTime", 180) * 60;
            }
            JObject info = new JObject { ["nextRefreshTime"] = area["nextRefreshTime"] };
            foreach (string kind in KINDS) info[kind] = new JArray();
            foreach (JObject offer in offers) ((JArray)info[KINDS[(int)offer["configId"] / 1000 - 21]]).Add(offer.DeepClone());
            return new JObject { ["recruitInfo"] = info };
        }

        /// <summary>A hired worker as the server keeps it: full energy and mood of its row, in no building.</summary>
        private static JObject Hired(Player player, JObject offer)
        {
            JObject worker = (JObject)offer.DeepClone();
            worker.Remove("isRecruited");
            long now = Server.Now();
            worker["buildId"] = "";
            worker["status"] = 1;
            worker["lastAddTime"] = now;
            worker["lastMinusTime"] = now;
            return Worker(player, worker);
        }

        /// <summary>The worker as an "updateWorker" answer carries it, its energy and mood as they stand now (Drain).</summary>
        public static JObject Worker(Player player, JObject worker)
        {
            Drain(player, worker, Server.Now());
            return (JObject)worker.DeepClone();
        }

        /// <summary>
        /// Brings a worker's energy and mood to a time as the client counts them down (ClerkInfo.ReduceUpdate): from the
        /// last values told (full ones until then), each reduce interval since lastMinusTime (medicalStaffReduceSpace
        /// seconds, stateReduceSpace for a cleaner) takes workerEnergyDownSpeed and, unless the worker is locked,
        /// workerMoodDownSpeed, within 0 and the worker's maxima (its row's and its equipment's); lastMinusTime moves on
        /// by the intervals counted. A worker resting or studying is not drained.
        /// </summary>
        public static void Drain(Player player, JObject worker, long at)
        {
            JObject row = Tables.Row("GameConfigWorker", "id", (int)worker["configId"]);
            double maxEnergy = (row == null ? 100 : (int)row["maxEnergy"]) + Extra(worker, MAX_ENERGY);
            double maxMood = (row == null ? 100 : (int)row["maxMood"]) + Extra(worker, MAX_MOOD);
            if (worker["energy"] == null) worker["energy"] = maxEnergy;
            if (worker["mood"] == null) worker["mood"] = maxMood;
            long last = (long?)worker["lastMinusTime"] ?? at;
            if (Resting(player, worker) || worker["studyInfo"] != null || at < last) return;
            int space = (int)worker["configId"] / 1000 == 23 ? Tables.Value("stateReduceSpace", 20) : Tables.Value("medicalStaffReduceSpace", 30);
            long intervals = (at - last) / space;
            worker["lastMinusTime"] = last + intervals * space;
            worker["energy"] = Math.Min(maxEnergy, Math.Max(0, (double)worker["energy"] - intervals * Tables.Value("workerEnergyDownSpeed", 1)));
            if ((int?)worker["isLocked"] != 1) worker["mood"] = Math.Min(maxMood, Math.Max(0, (double)worker["mood"] - intervals * Tables.Value("workerMoodDownSpeed", 1)));
        }

        /// <summary>True while the worker is in a room that restores energy (its level's energyUpSpeed).</summary>
        private static bool Resting(Player player, JObject worker)
        {
            JObject building = player.FindBuilding((string)worker["buildId"] ?? "");
            JObject level = building == null ? null : Tables.BuildingLevel((int)building["configId"], (int?)building["info"]?["level"] ?? 0);
            return level != null && ((double?)level["energyUpSpeed"] ?? 0) > 0;
        }

        /// <summary>The sum of an attribute (AttType) over what the worker wears.</summary>
        private static int Extra(JObject worker, int attrType)
        {
            int sum = 0;
            foreach (JToken equip in (JArray)worker["equipInfo"] ?? new JArray())
            {
                foreach (JToken line in (JArray)equip["attrInfo"] ?? new JArray()) if ((int)line["attrType"] == attrType) sum += (int)line["attrValue"];
            }
            return sum;
        }

        private static JObject Lock(Player player, JObject request, bool locked)
        {
            JObject worker = player == null ? null : Find(player, (string)request["workerId"]);
            if (worker == null || ((int?)worker["isLocked"] > 0) == locked) return Handlers.Status(-2);
            var cost = locked ? Handlers.One(LOCK, 1) : new KeyValuePair<int, long>[0];
            int sc = player.Pay(cost);
            if (sc != 0) return Handlers.Status(sc);
            Drain(player, worker, Server.Now());
            worker["isLocked"] = locked ? 1 : 0;
            return new JObject { ["costInfo"] = Handlers.Items(cost), ["updateWorker"] = Worker(player, worker) };
        }

        private static JObject Update(Player player, JObject request, Action<JObject> change)
        {
            JObject worker = player == null ? null : Find(player, (string)request["workerId"]);
            if (worker == null) return Handlers.Status(-2);
            change(worker);
            return new JObject();
        }

        public static JObject Find(Player player, string id)
        {
            foreach (JObject worker in player.workers)
            {
                if ((string)worker["workerId"] == id) return worker;
            }
            return null;
        }
    }
}
