// Stand-in for the game's server: offline mode. Per player: whether the mode is on ("isOfflineMode" in the
// player data) and the earnings waiting to be collected with the time away they came from; the login
// reply carries them as "offlineInfo" until they are collected, once (22309) or doubled after an ad (22310).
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
            }
            return state;
        }
    }
}
