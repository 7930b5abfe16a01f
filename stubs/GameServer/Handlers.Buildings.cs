// Stand-in for the game's server: buildings. The client changes its map and purse at once and sends the
// command after; the server keeps the same buildings and charges the same prices from the shipped tables,
// so the next login gives back what the client holds. The temporary warehouse (buildings taken off the
// map by the profile migration, 20004) is kept under player.data["buildings"]["tempWarehouse"] and sent
// at login; a building placed from it (22021) goes back among the player's buildings.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static partial class Handlers
    {
        private static int Level(JObject building)
        {
            return (int?)building["info"]["level"] ?? 0;
        }

        /// <summary>The costs summed by item, each sum times the return rate percent, fractions dropped (the client's refund rule).</summary>
        private static void Refund(Player player, List<KeyValuePair<int, long>> costs)
        {
            Dictionary<int, long> sums = new Dictionary<int, long>();
            foreach (KeyValuePair<int, long> cost in costs) sums[cost.Key] = (sums.ContainsKey(cost.Key) ? sums[cost.Key] : 0) + cost.Value;
            int rate = Tables.Value("buildingProcessCancelReturnRate", 70);
            foreach (KeyValuePair<int, long> sum in sums) player.Add(sum.Key, sum.Value * rate / 100);
        }

        /// <summary>Diamonds to finish now: whole units of the time left, plus one.</summary>
        private static long SpeedUpPrice(long endTime, string unitKey)
        {
            return Math.Max(0, endTime - Server.Now()) / Tables.Value(unitKey, 300) + 1;
        }

        /// <summary>The player's temporary warehouse: buildings off the map since the profile migration.</summary>
        public static JArray TempWarehouse(Player player)
        {
            JObject state = player.data["buildings"] as JObject;
            if (state == null) player.data["buildings"] = state = new JObject { ["tempWarehouse"] = new JArray() };
            return (JArray)state["tempWarehouse"];
        }

        /// <summary>
        /// A command on one of the player's buildings (on the map, in the warehouse or in the temporary
        /// warehouse): 1203 (invalid building id) when it is not found.
        /// </summary>
        private static CommandHandler ForBuilding(Func<Player, JObject, JObject, JObject> handler)
        {
            return ForPlayer((player, request) =>
            {
                string buildId = (string)request["buildId"];
                JObject building = player.FindBuilding(buildId) ?? TempWarehouse(player).Children<JObject>().FirstOrDefault(b => (string)b["buildId"] == buildId);
                return building == null ? Status(1203) : handler(player, building, request);
            });
        }

        private static JObject BuildingInfoRow(JObject building)
        {
            return Tables.Row("GameConfigBuildingInfo", "id", (int)building["configId"]);
        }

        /// <summary>A repaired server building: its service time again from now, as updateBuilding carries it.</summary>
        private static JObject Repaired(JObject building, JObject row)
        {
            building["info"]["life"] = (int)row["serviceTime"];
            building["info"]["updateTime"] = Server.Now();
            return new JObject { ["buildId"] = building["buildId"], ["info"] = building["info"].DeepClone() };
        }

        /// <summary>22014 / 22015: a server building (a service time in its row) whose service time has run out.</summary>
        private static bool CanRepair(JObject building, JObject row)
        {
            if (row == null || ((int?)row["serviceTime"] ?? 0) == 0) return false;
            long life = (long?)building["info"]["life"] ?? 0;
            return life - (Server.Now() - ((long?)building["info"]["updateTime"] ?? 0)) <= 0;
        }

        /// <summary>
        /// 22024 / 22025: speed-up items (GameConfigResource effectValue seconds each) taken from the bag
        /// and the build's or upgrade's end time brought forward by them.
        /// </summary>
        private static JObject SpeedUpWithItems(Player player, JObject building, JObject request, JObject owner, string endKey)
        {
            int type = (int?)request["resId"] ?? 0;
            int num = (int?)request["num"] ?? 0;
            JObject row = Tables.Row("GameConfigResource", "id", type);
            long end = (long?)owner[endKey] ?? 0;
            if (row == null || num < 1 || end <= Server.Now()) return Status(-2);
            int sc = player.Pay(One(type, num));
            if (sc != 0) return Status(sc);
            owner[endKey] = end - num * (long)row["effectValue"];
            return new JObject { ["costInfo"] = Items(One(type, num)) };
        }

        private static void Place(JObject building, JObject request)
        {
            building["position"] = new JObject { ["x"] = request["x"] ?? 0, ["y"] = request["y"] ?? 0 };
            if (request["doorDir"] != null) building["doorDir"] = request["doorDir"];
            building["isCollect"] = 0;
        }

        private static void RegisterBuildings(Server server)
        {
            // 22001 create: charged the level 0 price; timed builds end at buildEndTime.
            server.handlers[22001] = ForPlayer((player, request) =>
            {
                string buildId = (string)request["buildId"];
                int configId = (int?)request["configId"] ?? 0;
                JObject row = Tables.BuildingLevel(configId, 0);
                if (string.IsNullOrEmpty(buildId) || row == null) return Status(1203);
                if (player.FindBuilding(buildId) != null) return Status(1201);
                int sc = player.Pay(Tables.Costs(row));
                if (sc != 0) return Status(sc);
                int time = (int?)row["costTime"] ?? 0;
                JObject building = new JObject
                {
                    ["buildId"] = buildId, ["configId"] = configId, ["isCompleted"] = time == 0 ? 1 : 0,
                    ["buildEndTime"] = time == 0 ? 0 : Server.Now() + time, ["info"] = new JObject { ["level"] = 0, ["levelUpEndTime"] = 0 },
                };
                Place(building, request);
                player.buildings.Add(building);
                return null;
            });

            // 22002 move, 22005 back from the warehouse, 22021 back from the temporary warehouse.
            CommandHandler place = ForBuilding((player, building, request) =>
            {
                if (building.Parent == TempWarehouse(player))
                {
                    building.Remove();
                    player.buildings.Add(building);
                }
                Place(building, request);
                return null;
            });
            server.handlers[22002] = place;
            server.handlers[22005] = place;
            server.handlers[22021] = place;
            AddToLogin(server, (player, reply) =>
            {
                reply["gameProfile"]["tempWarehouse"] = TempWarehouse(player).DeepClone();
                // A repaired building's service time as left now (life counts from updateTime).
                foreach (JToken info in reply["gameProfile"]["buildingInfo"].Select(b => b["info"]).Where(i => i != null && ((long?)i["updateTime"] ?? 0) > 0))
                {
                    info["life"] = Math.Max(0, (long)info["life"] - (Server.Now() - (long)info["updateTime"]));
                }
            });

            // 22024 / 22025 speed a build / an upgrade with items.
            server.handlers[22024] = ForBuilding((player, building, request) => SpeedUpWithItems(player, building, request, building, "buildEndTime"));
            server.handlers[22025] = ForBuilding((player, building, request) => SpeedUpWithItems(player, building, request, (JObject)building["info"], "levelUpEndTime"));

            // 22014 repair a server building whose service ran out, for its serviceValue in coins.
            server.handlers[22014] = ForBuilding((player, building, request) =>
            {
                JObject row = BuildingInfoRow(building);
                if (!CanRepair(building, row)) return Status(-2);
                List<KeyValuePair<int, long>> cost = One(Player.COIN, (int)row["serviceValue"]).ToList();
                int sc = player.Pay(cost);
                if (sc != 0) return Status(sc);
                return new JObject { ["costInfo"] = Items(cost), ["updateBuilding"] = Repaired(building, row) };
            });

            // 22015 repair every building listed, for the sum of their prices (all or none).
            server.handlers[22015] = ForPlayer((player, request) =>
            {
                List<JObject> fix = new List<JObject>();
                long price = 0;
                foreach (JToken id in (request["repairInfo"] as JArray) ?? new JArray())
                {
                    JObject building = player.FindBuilding((string)id);
                    if (building == null || !CanRepair(building, BuildingInfoRow(building))) return Status(-2);
                    fix.Add(building);
                    price += (int)BuildingInfoRow(building)["serviceValue"];
                }
                int sc = player.Pay(One(Player.COIN, price));
                if (sc != 0) return Status(sc);
                return new JObject { ["costInfo"] = Items(One(Player.COIN, price)), ["updateBuildingInfo"] = new JArray(fix.Select(b => Repaired(b, BuildingInfoRow(b)))) };
            });

            // 22312 the savior building takes a dying patient: busy for its level's solveTime from operaTime.
            server.handlers[22312] = ForBuilding((player, building, request) =>
            {
                JObject row = BuildingInfoRow(building);
                JObject level = Tables.BuildingLevel((int)building["configId"], Level(building));
                long at = (long?)request["operaTime"] ?? Server.Now();
                if (row == null || (int)row["bulidType"] != 4 || level == null || ((long?)building["info"]["cdTime"] ?? 0) > at) return Status(-2);
                JObject patients = PatientHandlers.Patients(player);
                string patientId = (string)request["patientId"] ?? "";
                building["info"]["cdTime"] = at + (int)level["solveTime"];
                building["info"]["patientConfigId"] = patients[patientId] != null ? (string)patients[patientId]["configId"] : "";
                patients.Remove(patientId);
                return null;
            });

            // 22313 finish a savior's rescue now: a diamond a started saviorSpeedUpUnitTime left, plus one.
            server.handlers[22313] = ForBuilding((player, building, request) =>
            {
                long at = (long?)request["operaTime"] ?? Server.Now();
                long left = ((long?)building["info"]["cdTime"] ?? 0) - at;
                if (left <= 0) return Status(-2);
                List<KeyValuePair<int, long>> cost = One(Player.DIAMOND, left / Tables.Value("saviorSpeedUpUnitTime", 60) + 1).ToList();
                int sc = player.Pay(cost);
                if (sc != 0) return Status(sc);
                building["info"]["cdTime"] = at;
                return new JObject { ["costInfo"] = Items(cost), ["updateBuilding"] = new JObject { ["buildId"] = building["buildId"], ["info"] = building["info"].DeepClone() } };
            });

            // 22013 one more builder, for buyBuilderCostMoney's entry for the builders held (the last one repeats).
            server.handlers[22013] = ForPlayer((player, request) =>
            {
                JArray prices = JArray.Parse(Tables.Text("buyBuilderCostMoney", "[]"));
                if (prices.Count == 0 || player.builderCount < 1) return Status(-2);
                List<KeyValuePair<int, long>> cost = One(Player.DIAMOND, (long)prices[Math.Min(player.builderCount, prices.Count) - 1]).ToList();
                int sc = player.Pay(cost);
                if (sc != 0) return Status(sc);
                player.builderCount++;
                return new JObject { ["costInfo"] = Items(cost), ["builderCount"] = player.builderCount };
            });

            // 22003 into the warehouse.
            server.handlers[22003] = ForBuilding((player, building, request) => { building["isCollect"] = 1; return null; });

            // 22004 upgrade: charged the next level's price.
            server.handlers[22004] = ForBuilding((player, building, request) =>
            {
                JObject row = Tables.BuildingLevel((int)building["configId"], Level(building) + 1);
                if (row == null) return Status(1204);
                int sc = player.Pay(Tables.Costs(row));
                if (sc != 0) return Status(sc);
                int time = (int?)row["costTime"] ?? 0;
                if (time == 0) building["info"]["level"] = Level(building) + 1;
                else
                {
                    building["info"]["levelUpEndTime"] = Server.Now() + time;
                    building["isCompleted"] = 0;
                }
                return null;
            });

            // 22017 build complete, 22020 upgrade complete.
            server.handlers[22017] = ForBuilding((player, building, request) => { building["isCompleted"] = 1; return null; });
            server.handlers[22020] = ForBuilding((player, building, request) => { FinishUpgrade(building); return null; });

            // 22023 the store rating asked at a build: an answer is kept ("markTimes" at login: not asked again), and a
            // yes ("mark" 5) finishes that build free, as the client skips it.
            server.handlers[22023] = ForBuilding((player, building, request) =>
            {
                player.data["markTimes"] = ((int?)player.data["markTimes"] ?? 0) + 1;
                if ((int?)request["mark"] == 5)
                {
                    building["buildEndTime"] = 0;
                    building["isCompleted"] = 1;
                }
                return null;
            });
            AddToLogin(server, (player, reply) => reply["gameProfile"]["markTimes"] = player.data["markTimes"] ?? 0);

            // 22006 / 22007 finish a build / an upgrade now for diamonds.
            server.handlers[22006] = ForBuilding((player, building, request) =>
            {
                int sc = player.Pay(One(Player.DIAMOND, SpeedUpPrice((long)building["buildEndTime"], "buildingSpeedUpBuildMoneyCostUnit")));
                if (sc != 0) return Status(sc);
                building["buildEndTime"] = 0;
                building["isCompleted"] = 1;
                return null;
            });
            server.handlers[22007] = ForBuilding((player, building, request) =>
            {
                int sc = player.Pay(One(Player.DIAMOND, SpeedUpPrice((long?)building["info"]["levelUpEndTime"] ?? 0, "buildingSpeedUpUpgradeMoneyCostUnit")));
                if (sc != 0) return Status(sc);
                FinishUpgrade(building);
                return null;
            });

            // 22009 cancel a build: part of the price back, the building gone.
            server.handlers[22009] = ForBuilding((player, building, request) =>
            {
                Refund(player, Tables.Costs(Tables.BuildingLevel((int)building["configId"], 0)));
                building.Remove();
                return null;
            });

            // 22010 cancel an upgrade: part of the next level's price back.
            server.handlers[22010] = ForBuilding((player, building, request) =>
            {
                Refund(player, Tables.Costs(Tables.BuildingLevel((int)building["configId"], Level(building) + 1)));
                building["info"]["levelUpEndTime"] = 0;
                return null;
            });

            // 22008 one more warehouse place: the price list's entry for the places bought so far (the last one repeats).
            server.handlers[22008] = ForPlayer((player, request) =>
            {
                int init = Tables.Value("warehouseInitCapacity", 2);
                int capacity = Math.Max(player.warehouseCapacity, init);
                JArray prices = JArray.Parse(Tables.Text("warehouseUnlockMoney", "[]"));
                if (prices.Count == 0) return Status(-10);
                long price = (long)prices[Math.Min(capacity - init, prices.Count - 1)];
                int sc = player.Pay(One(Player.DIAMOND, price));
                if (sc != 0) return Status(sc);
                player.warehouseCapacity = capacity + 1;
                return new JObject { ["warehouseCapacity"] = player.warehouseCapacity, ["costInfo"] = Items(One(Player.DIAMOND, price)) };
            });

            // 22011 discard: part of everything spent up to its level back.
            server.handlers[22011] = ForBuilding((player, building, request) =>
            {
                List<KeyValuePair<int, long>> spent = new List<KeyValuePair<int, long>>();
                for (int level = 0; level <= Level(building); level++) spent.AddRange(Tables.Costs(Tables.BuildingLevel((int)building["configId"], level)));
                Refund(player, spent);
                building.Remove();
                return null;
            });

            server.handlers[22016] = ForPlayer(UnlockPlot);
            server.handlers[22012] = ForPlayer(BuyWallpaper);

            // 22018 put an owned wallpaper on a building, free.
            server.handlers[22018] = ForBuilding((player, building, request) =>
            {
                int id = (int?)request["paperId"] ?? 0;
                if (!player.wallpapers.Any(p => (int)p == id)) return Status(-2);
                building["info"]["wallpaper"] = id;
                return null;
            });
        }

        /// <summary>22016 unlock a map area (GameConfigPlots): once, from its unlock level, for its price.</summary>
        private static JObject UnlockPlot(Player player, JObject request)
        {
            int id = (int?)request["plotId"] ?? 0;
            JObject row = Tables.Row("GameConfigPlots", "id", id);
            if (row == null || player.plots.Any(p => (int)p == id)) return Status(-2);
            if (player.Level() < (int)row["unlockLevel"]) return Status(-2);
            List<KeyValuePair<int, long>> costs = Tables.Costs(row);
            int sc = player.Pay(costs);
            if (sc != 0) return Status(sc);
            player.plots.Add(id);
            return new JObject { ["rewardInfo"] = new JArray(), ["costInfo"] = Items(costs) };
        }

        /// <summary>22012 buy a wallpaper (GameConfigWallpaper) once, for its price.</summary>
        private static JObject BuyWallpaper(Player player, JObject request)
        {
            int id = (int?)request["paperId"] ?? 0;
            JObject row = Tables.Row("GameConfigWallpaper", "id", id);
            if (row == null || player.wallpapers.Any(p => (int)p == id)) return Status(-2);
            List<KeyValuePair<int, long>> costs = Tables.Costs(row);
            int sc = player.Pay(costs);
            if (sc != 0) return Status(sc);
            player.wallpapers.Add(id);
            return new JObject { ["rewardInfo"] = new JArray(), ["costInfo"] = Items(costs) };
        }

        private static void FinishUpgrade(JObject building)
        {
            if (((long?)building["info"]["levelUpEndTime"] ?? 0) == 0) return;
            building["info"]["level"] = Level(building) + 1;
            building["info"]["levelUpEndTime"] = 0;
            building["isCompleted"] = 1;
        }
    }
}
