// Stand-in for the game's server: the player's clerks (workers). Each is kept in player.workers as the
// client reads it from "workerInfo": {workerId, configId, name, exp, equipInfo, buildId, status, mood, energy};
// status 4 is a strike. Hire prices come from the shipped GameConfigWorker table, the bonus price from
// GameConfigPlayerLevel's workerReward.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ClerkHandlers
    {
        public static void Register(Server server)
        {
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
                if (offer == null || Find(player, id) != null) return Handlers.Status(-2);
                List<KeyValuePair<int, long>> cost = Tables.Costs(Row((int)offer["configId"]));
                int sc = player.Pay(cost);
                if (sc != 0) return Handlers.Status(sc);
                player.workers.Add(offer.DeepClone());
                return new JObject { ["costInfo"] = Handlers.Items(cost) };
            };

            // 22104 / 22105 a worker starts / stops work in a building.
            server.handlers[22104] = (player, request) => Update(player, request, w => w["buildId"] = request["buildId"]);
            server.handlers[22105] = (player, request) => Update(player, request, w => w["buildId"] = "");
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
                worker["status"] = 1;
                worker["mood"] = (int?)Row((int)worker["configId"])["maxMood"] ?? 100;
                return new JObject { ["costInfo"] = Handlers.Items(cost), ["updateWorker"] = worker.DeepClone() };
            };
        }

        /// <summary>The workers on offer for hire (the recruit list), kept in player.data["clerk"]["offers"].</summary>
        public static JArray Offers(Player player)
        {
            JObject area = player.data["clerk"] as JObject;
            if (area == null) player.data["clerk"] = area = new JObject { ["offers"] = new JArray() };
            return (JArray)area["offers"];
        }

        private static JObject Update(Player player, JObject request, System.Action<JObject> change)
        {
            JObject worker = player == null ? null : Find(player, (string)request["workerId"]);
            if (worker == null) return Handlers.Status(-2);
            change(worker);
            return new JObject();
        }

        private static JObject Find(Player player, string id)
        {
            foreach (JObject worker in player.workers)
            {
                if ((string)worker["workerId"] == id) return worker;
            }
            return null;
        }

        private static JObject Row(int configId)
        {
            foreach (JObject row in Tables.Rows("GameConfigWorker"))
            {
                if ((int)row["id"] == configId) return row;
            }
            return null;
        }
    }
}
