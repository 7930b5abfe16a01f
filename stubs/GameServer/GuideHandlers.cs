// Stand-in for the game's server: the guide. Each guide task the player has ended is kept as the client
// reads it from "guideInfo" ({guideId, guideIsEnd}) at login.
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class GuideHandlers
    {
        /// <summary>The player's guide tasks (their "guideInfo").</summary>
        public static readonly ConditionalWeakTable<Player, JArray> guides = new ConditionalWeakTable<Player, JArray>();

        public static void Register(Server server)
        {
            Handlers.AddToLogin(server, (player, reply) =>
            {
                reply["gameProfile"]["guideInfo"] = guides.GetOrCreateValue(player).DeepClone();
            });

            // 20011 a guide task ended (or its step reached).
            server.handlers[20011] = (player, request) =>
            {
                if (player == null) return Handlers.Status(-2);
                int id = (int?)request["guideId"] ?? 0;
                JArray list = guides.GetOrCreateValue(player);
                JObject guide = null;
                foreach (JObject one in list) if ((int)one["guideId"] == id) guide = one;
                if (guide == null)
                {
                    guide = new JObject { ["guideId"] = id };
                    list.Add(guide);
                }
                guide["guideStep"] = request["guideStep"] ?? 0;
                guide["guideIsEnd"] = request["guideIsEnd"] ?? 0;
                return null;
            };
        }
    }
}
