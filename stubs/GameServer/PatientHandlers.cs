// Stand-in for the game's server: patients. The patients a player has on the map are kept by id
// (player.data["patients"]: {configId, level, emergency}) from their arrival until their cure ends. Each cure
// step (22319) pays the room's share of the patient's coin plus the room level's earning, as the client pays
// itself; a cure (22320 status 3) drops the patient row's rewardInfo at its rewardRate percent and may carry
// a thank-you letter. Special patient offers are kept by notice id (player.data["specialPatients"]) until the
// patient is taken in (its arrival names the notice) or refused; its cure leaves a box of its buffs' rewards
// (player.data["buffRewards"]) until opened (22315). Bought patients (22303), unlocked second
// levels (22323/22324) and the day's arrivals are kept in player.data["patientState"]; the ambulance's three
// waves and the running one in player.data["emergency"] (sizes from GameConfigEmergency). All go back at login.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class PatientHandlers
    {
        private static readonly Random random_ = new Random();
        /// <summary>The rune's effectType (GoodsEffectType) and the event's id (ActivityEffectType) that raise a cure's income.</summary>
        private const int CURE_COIN_ADD = 1, CURE_EXTRA_INCOME = 1008;

        public static void Register(Server server)
        {
            Handlers.AddToLogin(server, Fill);

            // 22300 a patient arrives (22306 an emergency patient, of the running wave).
            server.handlers[22300] = (player, request) => Arrive(player, request, false, true);
            server.handlers[22306] = (player, request) => Arrive(player, request, true, false);
            // 25209 a medical ship's patient arrives; 22314 a patient bitten becomes a vampire (prePatientId gone).
            server.handlers[25209] = (player, request) => Arrive(player, request, false, false);
            server.handlers[22314] = (player, request) =>
            {
                if (player != null) Patients(player).Remove((string)request["prePatientId"] ?? "");
                return Arrive(player, request, false, false);
            };

            // 22316 a special patient is offered: stored and echoed back as the notice.
            server.handlers[22316] = (player, request) =>
            {
                JToken buffs = request["buffInfo"];
                if (buffs != null && buffs.Type == JTokenType.String) buffs = JToken.Parse((string)buffs);
                var notice = new JObject { ["noticeId"] = request["noticeId"], ["patientId"] = request["patientId"], ["buffInfo"] = buffs ?? new JArray() };
                JObject offers = Offers(player);
                if (offers != null) offers[(string)notice["noticeId"]] = notice;
                return new JObject { ["specialPatientCount"] = offers == null ? 1 : offers.Count, ["addNotice"] = notice };
            };
            // 22317 a special patient is refused.
            server.handlers[22317] = (player, request) =>
            {
                JObject offers = Offers(player);
                if (offers != null) offers.Remove((string)request["noticeId"] ?? "");
                return new JObject { ["specialPatientCount"] = offers == null ? 0 : offers.Count };
            };

            server.handlers[22319] = Handlers.ForPlayer(CureStep);
            server.handlers[22320] = Handlers.ForPlayer(CureEnd);
            server.handlers[22303] = Handlers.ForPlayer(BuyPatients);
            server.handlers[22323] = Handlers.ForPlayer(UnlockLevel);

            // 22324 the level a type arrives at: one it has unlocked.
            server.handlers[22324] = Handlers.ForPlayer((player, request) =>
            {
                int level = (int?)request["level"] ?? 0;
                JObject unlock = (JObject)Unlocks(player)[(string)request["patientId"] ?? ""];
                if (level < 1 || level > (unlock == null ? 1 : (int)unlock["level"])) return Handlers.Status(-2);
                if (unlock != null) unlock["current"] = level;
                return new JObject();
            });

            // 22315 a special patient's box opened: each buff's rewardInfo (GameConfigPatientBuff by type and level).
            server.handlers[22315] = Handlers.ForPlayer((player, request) =>
            {
                JToken box = Boxes(player)[(string)request["rewardId"] ?? ""];
                if (box == null) return Handlers.Status(-2);
                List<KeyValuePair<int, long>> rewards = new List<KeyValuePair<int, long>>();
                foreach (JToken buff in box["buffInfo"])
                {
                    foreach (JObject row in Tables.Rows("GameConfigPatientBuff"))
                    {
                        if ((int)row["type"] == (int)buff["type"] && (int)row["level"] == (int)buff["level"]) rewards.AddRange(Tables.Costs(new JObject { ["costInfo"] = row["rewardInfo"] }));
                    }
                }
                foreach (KeyValuePair<int, long> reward in rewards) player.Add(reward.Key, reward.Value);
                box.Parent.Remove();
                return new JObject { ["rewardInfo"] = Handlers.Items(rewards) };
            });

            // 20015 the day's reset: the new day's patient, report and letter counts and waves, as the login gives
            // them (an area that answers 20015 before this is kept; its own fields win).
            CommandHandler reset;
            server.handlers.TryGetValue(20015, out reset);
            server.handlers[20015] = (player, request) =>
            {
                JObject reply = reset == null ? new JObject() : reset(player, request);
                if (player == null) return reply;
                JObject profile = Handlers.LoginProfile(server, player);
                foreach (string key in new[] { "nextResetTime", "recruitedPatientCount", "emergencyInfo", "specialPatientCount", "addedPatientCount", "todayTreatInfo", "letterOfThanksCount" })
                {
                    if (reply[key] == null) reply[key] = profile[key];
                }
                return reply;
            };

            server.handlers[22304] = Handlers.ForPlayer(StartWave);
            server.handlers[22305] = Handlers.ForPlayer(RefreshWaves);
            server.handlers[22307] = Handlers.ForPlayer(EndWave);
        }

        /// <summary>The patient fields of the login: the day's arrivals, bought patients, unlocks, offers and waves.</summary>
        private static void Fill(Player player, JObject reply)
        {
            JObject profile = (JObject)reply["gameProfile"];
            JObject state = State(player);
            JObject offers = Offers(player);
            JObject emergency = Emergency(player);
            profile["recruitedPatientCount"] = state["recruited"];
            profile["addedPatientCount"] = (int)state["addedForever"] + (int)state["addedToday"];
            profile["unlockPatientInfo"] = new JArray(Unlocks(player).PropertyValues());
            profile["specialPatientCount"] = offers.Count;
            profile["buffNoticeInfo"] = new JArray(offers.PropertyValues());
            profile["buffRewardInfo"] = new JArray(Boxes(player).PropertyValues());
            profile["emergencyInfo"] = emergency["list"].DeepClone();
            profile["currentEmergencyInfo"] = emergency["current"].DeepClone();
        }

        /// <summary>A patient on the map (22300, 22306 of the running wave, 25209, 22314); a plain arrival counts as the day's recruit.</summary>
        private static JObject Arrive(Player player, JObject request, bool emergency, bool recruit)
        {
            if (player == null) return new JObject();
            JObject current = (JObject)Emergency(player)["current"];
            string id = (string)request["patientId"];
            int configId = emergency ? ((int?)current["patientId"] ?? 0) : ((int?)request["configId"] ?? 0);
            JToken offer = request["noticeId"] == null ? null : Offers(player)[(string)request["noticeId"]];
            if (id != null)
            {
                Patients(player)[id] = new JObject
                {
                    ["configId"] = configId, ["level"] = (int?)request["level"] ?? 1, ["emergency"] = emergency, ["buffInfo"] = offer == null ? null : offer["buffInfo"],
                };
            }
            if (emergency && current["restCount"] != null) current["restCount"] = (int)current["restCount"] - 1;
            if (request["noticeId"] != null) Offers(player).Remove((string)request["noticeId"]);
            else if (recruit) State(player)["recruited"] = (int)State(player)["recruited"] + 1;
            return new JObject();
        }

        /// <summary>
        /// 22319 one cure step in a room: the room's serviceValue times the patient's coin over its
        /// totalWeight, plus the room level's solveEarn, times a CureCoinAdd rune's effectValue (1 without one) plus a
        /// running CureExtraIncome event's effectValue less one (the client's CureEndState rule).
        /// </summary>
        private static JObject CureStep(Player player, JObject request)
        {
            JObject patient = (JObject)Patients(player)[(string)request["patientId"] ?? ""];
            JObject building = player.FindBuilding((string)request["buildId"]);
            // A patient or room the server never heard of earns nothing here (the client is not stopped).
            if (patient == null || building == null) return new JObject();
            JObject row = Row((int)patient["configId"], (int)patient["level"]);
            JObject room = Tables.Row("GameConfigBuildingInfo", "id", (int)building["configId"]);
            JObject level = Tables.BuildingLevel((int)building["configId"], (int?)building["info"]["level"] ?? 0);
            if (row == null || room == null || level == null) return Handlers.Status(-2);
            long income = (long)((double)room["serviceValue"] * (double)row["coin"] / (double)row["totalWeight"]) + (long)level["solveEarn"];
            float rate = 1f;
            foreach (JObject rune in EquipHandlers.Runes(player))
            {
                JObject good = Tables.Row("GameConfigResource", "id", (int)rune["id"]);
                if (good != null && (int)good["effectType"] == CURE_COIN_ADD) rate = (float)good["effectValue"];
            }
            JObject effect = Tables.Row("GameConfigActivity", "id", CURE_EXTRA_INCOME);
            foreach (JObject running in TaskHandlers.State(player)["eventInfo"])
            {
                if ((int)running["eventId"] == CURE_EXTRA_INCOME && (long)running["endTime"] > Server.Now() && effect != null) rate += (float)effect["effectValue"] - 1f;
            }
            income = (long)(income * rate);
            player.Add(Player.COIN, income);
            OverviewHandlers.Income(player, (int)patient["configId"], income);
            return new JObject();
        }

        /// <summary>22320 a patient's end: status 3 cured, 1 left, 2 died, 4 kicked out; a cure may drop the row's goods.</summary>
        private static JObject CureEnd(Player player, JObject request)
        {
            string id = (string)request["patientId"] ?? "";
            JObject patient = (JObject)Patients(player)[id];
            if (patient == null) return new JObject { ["rewardInfo"] = new JArray(), ["costInfo"] = new JArray() };
            Patients(player).Remove(id);
            int status = (int?)request["status"] ?? 0;
            int configId = (int)patient["configId"];
            OverviewHandlers.Outcome(player, configId, status);
            JObject current = (JObject)Emergency(player)["current"];
            if ((bool)patient["emergency"] && (int?)current["patientId"] == configId)
            {
                string count = status == 3 ? "cureCount" : "deathCount";
                current[count] = (int)current[count] + 1;
            }
            List<KeyValuePair<int, long>> drops = new List<KeyValuePair<int, long>>();
            JObject row = Row(configId, (int)patient["level"]);
            if (status == 3 && patient["buffInfo"] is JArray && request["buffBoxId"] != null)
            {
                // A special patient's cure leaves a box of its buffs' rewards instead of drops.
                string box = (string)request["buffBoxId"];
                Boxes(player)[box] = new JObject { ["id"] = box, ["patientId"] = configId, ["buffInfo"] = patient["buffInfo"] };
                return new JObject { ["rewardInfo"] = new JArray(), ["buffRewardInfo"] = new JArray(Boxes(player).PropertyValues()) };
            }
            if (status == 3 && row != null && random_.NextDouble() * 100 < (double)row["rewardRate"])
            {
                drops = Tables.Costs(new JObject { ["costInfo"] = row["rewardInfo"] });
                foreach (KeyValuePair<int, long> drop in drops) player.Add(drop.Key, drop.Value);
            }
            if (status == 3 && request["letterId"] != null) MessageHandlers.AddLetter(player, (string)request["letterId"], configId);
            return new JObject { ["rewardInfo"] = Handlers.Items(drops), ["costInfo"] = new JArray() };
        }

        /// <summary>22303 more patients: row 1 and 2 for the level's patientAddCoinCost1/2 coins (today only), row 3 for its costInfo (for good).</summary>
        private static JObject BuyPatients(Player player, JObject request)
        {
            int id = (int?)request["id"] ?? 0;
            JObject row = Tables.Row("GameConfigPatientAdd", "id", id);
            if (row == null) return Handlers.Status(-2);
            List<KeyValuePair<int, long>> costs = id == 3 ? Tables.Costs(row)
                : new List<KeyValuePair<int, long>>(Handlers.One(Player.COIN, (long)Tables.Row("GameConfigPlayerLevel", "level", player.Level())["patientAddCoinCost" + id]));
            int sc = player.Pay(costs);
            if (sc != 0) return Handlers.Status(sc);
            int count = random_.Next((int)row["minAddCount"], (int)row["maxAddCount"] + 1);
            string key = id == 3 ? "addedForever" : "addedToday";
            State(player)[key] = (int)State(player)[key] + count;
            return new JObject { ["addedPatientCount"] = count, ["costInfo"] = Handlers.Items(costs) };
        }

        /// <summary>22323 a type's second level on the patient map: once, when its unlockConditions are met; gives its unlockReward.</summary>
        private static JObject UnlockLevel(Player player, JObject request)
        {
            int id = (int?)request["patientId"] ?? 0;
            JObject row = Row(id, 2);
            if (row == null || Unlocks(player)[id.ToString()] != null) return Handlers.Status(-2);
            foreach (JToken condition in JArray.Parse((string)row["unlockConditions"]))
            {
                int type = (int)condition["type"], value = (int)condition["value"];
                int reached = type == 1 ? player.Level() : type >= 200000 ? OverviewHandlers.CureRate(player, type - 200000)
                    : OverviewHandlers.CureCount(player, type - 100000);
                if (reached < value) return Handlers.Status(-2);
            }
            List<KeyValuePair<int, long>> rewards = Tables.Costs(new JObject { ["costInfo"] = row["unlockReward"] });
            foreach (KeyValuePair<int, long> reward in rewards) player.Add(reward.Key, reward.Value);
            Unlocks(player)[id.ToString()] = new JObject { ["id"] = id, ["level"] = 2, ["current"] = 1 };
            return new JObject { ["rewardInfo"] = Handlers.Items(rewards) };
        }

        /// <summary>A wave runs until its time is up or all its patients are cured or dead.</summary>
        private static bool Running(JObject current)
        {
            return current["patientId"] != null && (long)current["endTime"] > Server.Now()
                && (int)current["cureCount"] + (int)current["deathCount"] < (int)current["totalCount"];
        }

        /// <summary>22304 start one of the three waves (again for emergencySingleRefreshCost diamonds), when none runs.</summary>
        private static JObject StartWave(Player player, JObject request)
        {
            JObject emergency = Emergency(player);
            JObject wave = null;
            // The row of the type asked (the request names no row): one not yet started first.
            foreach (JObject one in emergency["list"])
            {
                if ((int)one["patientId"] == ((int?)request["patientId"] ?? 0) && (wave == null || (int)wave["started"] == 1)) wave = one;
            }
            if (wave == null || Running((JObject)emergency["current"])) return Handlers.Status(-2);
            List<KeyValuePair<int, long>> costs = new List<KeyValuePair<int, long>>();
            if ((int)wave["started"] == 1) costs.AddRange(Handlers.One(Player.DIAMOND, Tables.Value("emergencySingleRefreshCost", 1)));
            int sc = player.Pay(costs);
            if (sc != 0) return Handlers.Status(sc);
            wave["started"] = 1;
            emergency["current"] = new JObject
            {
                ["patientId"] = wave["patientId"], ["restCount"] = wave["totalCount"], ["totalCount"] = wave["totalCount"], ["cureCount"] = 0,
                ["deathCount"] = 0, ["endTime"] = Server.Now() + (int)Row((int)wave["patientId"], 1)["emergencyTime"],
            };
            return new JObject { ["currentEmergencyInfo"] = emergency["current"].DeepClone(), ["costInfo"] = Handlers.Items(costs) };
        }

        /// <summary>22305 three new waves for emergencyAllRefreshCost diamonds, when none runs.</summary>
        private static JObject RefreshWaves(Player player, JObject request)
        {
            JObject emergency = Emergency(player);
            if (Running((JObject)emergency["current"])) return Handlers.Status(-2);
            IEnumerable<KeyValuePair<int, long>> costs = Handlers.One(Player.DIAMOND, Tables.Value("emergencyAllRefreshCost", 1));
            int sc = player.Pay(costs);
            if (sc != 0) return Handlers.Status(sc);
            emergency["list"] = Waves(player);
            return new JObject { ["emergencyInfo"] = emergency["list"].DeepClone(), ["costInfo"] = Handlers.Items(costs) };
        }

        /// <summary>22307 a wave's end: the level's emergencyCoin and emergencyExp for each cured patient.</summary>
        private static JObject EndWave(Player player, JObject request)
        {
            JObject emergency = Emergency(player);
            JObject current = (JObject)emergency["current"];
            if (current["patientId"] == null) return Handlers.Status(-2);
            JObject level = Tables.Row("GameConfigPlayerLevel", "level", player.Level());
            int cured = (int)current["cureCount"];
            var rewards = new List<KeyValuePair<int, long>>
            {
                new KeyValuePair<int, long>(Player.COIN, (long)level["emergencyCoin"] * cured),
                new KeyValuePair<int, long>(Player.EXP, (long)level["emergencyExp"] * cured),
            };
            foreach (KeyValuePair<int, long> reward in rewards) player.Add(reward.Key, reward.Value);
            emergency["current"] = new JObject();
            return new JObject { ["rewardInfo"] = Handlers.Items(rewards) };
        }

        /// <summary>Three waves: GameConfigEmergency's sizes, each of a type open at the player's level (distinct while there are enough).</summary>
        private static JArray Waves(Player player)
        {
            List<int> types = new List<int>();
            foreach (JObject row in Tables.Rows("GameConfigPatient")) if ((int)row["unLockLevel"] <= player.Level()) types.Insert(random_.Next(types.Count + 1), (int)row["id"]);
            JArray waves = new JArray();
            foreach (JObject row in Tables.Rows("GameConfigEmergency"))
            {
                waves.Add(new JObject { ["patientId"] = types[waves.Count % types.Count], ["totalCount"] = row["totalCount"], ["started"] = 0 });
            }
            return waves;
        }

        /// <summary>A patient type's row at a level (GameConfigPatient, GameConfigPatient2 for the second).</summary>
        private static JObject Row(int id, int level)
        {
            return Tables.Row(level == 2 ? "GameConfigPatient2" : "GameConfigPatient", "id", id);
        }

        private static JObject Area(Player player, string name, Func<JObject> init)
        {
            if (player.data[name] == null) player.data[name] = init();
            return (JObject)player.data[name];
        }

        private static JObject Offers(Player player)
        {
            return player == null ? null : Area(player, "specialPatients", () => new JObject());
        }

        public static JObject Patients(Player player)
        {
            return Area(player, "patients", () => new JObject());
        }

        /// <summary>The special patients' unopened reward boxes, by id.</summary>
        private static JObject Boxes(Player player)
        {
            return Area(player, "buffRewards", () => new JObject());
        }

        private static JObject Unlocks(Player player)
        {
            return (JObject)State(player)["unlocks"];
        }

        /// <summary>The patients bought today (rows 1 and 2 of GameConfigPatientAdd).</summary>
        public static int AddedToday(Player player)
        {
            return (int)State(player)["addedToday"];
        }

        /// <summary>The day's arrivals and bought patients (today's start again each day), and the unlocked levels.</summary>
        private static JObject State(Player player)
        {
            JObject state = Area(player, "patientState", () => new JObject { ["addedForever"] = 0, ["unlocks"] = new JObject() });
            if ((long?)state["day"] != Server.Now() / 86400)
            {
                state["day"] = Server.Now() / 86400;
                state["recruited"] = 0;
                state["addedToday"] = 0;
            }
            return state;
        }

        /// <summary>The three waves on offer (new each day) and the running one ({} when none).</summary>
        private static JObject Emergency(Player player)
        {
            JObject emergency = Area(player, "emergency", () => new JObject { ["current"] = new JObject() });
            if ((long?)emergency["day"] != Server.Now() / 86400)
            {
                emergency["day"] = Server.Now() / 86400;
                emergency["list"] = Waves(player);
            }
            return emergency;
        }
    }
}
