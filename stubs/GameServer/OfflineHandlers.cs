// Stand-in for the game's server: offline mode. Per player: whether the mode is on ("isOfflineMode" in the
// player data) and the earnings waiting to be collected with the time away they came from; the login
// reply carries them as "offlineInfo" until they are collected, once (22309) or doubled after an ad (22310).
// While the mode is on, the time from the player's last heartbeat (20007) or login to the next login earns
// coins as the hospital earns them: each built treatment room (serviceValue above 0 in GameConfigBuildingInfo)
// cures a patient every solveTime seconds of its level (GameConfigBuildingLevel) for its solveEarn.
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class OfflineHandlers
    {
        /// <summary>"isOfflineMode" (0/1), "offlineTime" (seconds away) and "rewardInfo" ([{type, num}], waiting).</summary>
        public static readonly ConditionalWeakTable<Player, JObject> offline = new ConditionalWeakTable<Player, JObject>();

        public static void Register(Server server)
        {
            Handlers.AddToLogin(server, (player, reply) =>
            {
                JObject state = State(player);
                long away = Server.Now() - (long)state["lastSeen"];
                long coins = (int)state["isOfflineMode"] == 1 && (long)state["lastSeen"] > 0 ? Earnings(player, away) : 0;
                if (coins > 0)
                {
                    JArray rewards = (JArray)state["rewardInfo"];
                    JToken coin = rewards.SelectToken("[?(@.type == " + Player.COIN + ")]");
                    if (coin == null) rewards.Add(coin = new JObject { ["type"] = Player.COIN, ["num"] = 0 });
                    coin["num"] = (long)coin["num"] + coins;
                    state["offlineTime"] = (long)state["offlineTime"] + away;
                }
                state["lastSeen"] = Server.Now();
                reply["gameProfile"]["isOfflineMode"] = state["isOfflineMode"];
                if (((JArray)state["rewardInfo"]).Count > 0)
                {
                    reply["offlineInfo"] = new JObject { ["offlineTime"] = state["offlineTime"], ["rewardInfo"] = state["rewardInfo"].DeepClone() };
                }
            });

            // 20013 offline mode on or off (the same code binds a Facebook account, without "isOfflineMode").
            server.handlers[20013] = (player, request) =>
            {
                if (request["isOfflineMode"] == null) return null;
                if (player == null) return Handlers.Status(-2);
                State(player)["isOfflineMode"] = (int)request["isOfflineMode"] == 1 ? 1 : 0;
                State(player)["lastSeen"] = Server.Now();
                return null;
            };
            // 20007 the heartbeat: the player is still here.
            server.handlers[20007] = (player, request) =>
            {
                if (player != null) State(player)["lastSeen"] = Server.Now();
                return null;
            };
            server.handlers[22309] = (player, request) => Collect(player, 1);
            server.handlers[22310] = (player, request) => Collect(player, 2);
        }

        private static JObject Collect(Player player, int times)
        {
            JArray rewards = player == null ? null : (JArray)State(player)["rewardInfo"];
            if (rewards == null || rewards.Count == 0) return Handlers.Status(-2);
            JArray paid = new JArray();
            foreach (JToken one in rewards)
            {
                player.Add((int)one["type"], (long)one["num"] * times);
                paid.Add(new JObject { ["type"] = one["type"], ["num"] = (long)one["num"] * times });
            }
            State(player)["rewardInfo"] = new JArray();
            State(player)["offlineTime"] = 0;
            return new JObject { ["rewardInfo"] = paid };
        }

        public static JObject State(Player player)
        {
            JObject state = offline.GetOrCreateValue(player);
            if (state["rewardInfo"] == null)
            {
                state["isOfflineMode"] = 0;
                state["offlineTime"] = 0;
                state["rewardInfo"] = new JArray();
                state["lastSeen"] = 0;
            }
            return state;
        }

        /// <summary>The coins the player's built treatment rooms earn in the given seconds.</summary>
        private static long Earnings(Player player, long seconds)
        {
            long coins = 0;
            foreach (JObject building in player.buildings)
            {
                JObject level = Tables.BuildingLevel((int)building["configId"], (int?)building["info"]?["level"] ?? 0);
                bool treats = false;
                foreach (JObject row in Tables.Rows("GameConfigBuildingInfo"))
                {
                    if ((int)row["id"] == (int)building["configId"] && (int)row["serviceValue"] > 0) treats = true;
                }
                if (treats && level != null && (int?)building["isCompleted"] == 1 && (int?)building["isCollect"] != 1 && (int)level["solveTime"] > 0)
                {
                    coins += seconds / (int)level["solveTime"] * (int)level["solveEarn"];
                }
            }
            return coins;
        }
    }
}
