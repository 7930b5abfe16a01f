// Stand-in for the game's server: hospital events. The inspector's visit starts (25303) and ends with the
// score it gave (25304); the score, rounded, is added to the hospital's extra score ("extraScore" in the
// player data under "inspector"), which the reply carries.
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class HospitalEventHandlers
    {
        public static void Register(Server server)
        {
            server.handlers[25303] = (player, request) => new JObject();
            server.handlers[25304] = (player, request) =>
            {
                int extra = (int)Math.Round((double)request["score"]);
                if (player != null)
                {
                    JObject state = player.data["inspector"] as JObject;
                    if (state == null)
                    {
                        player.data["inspector"] = state = new JObject { ["extraScore"] = 0 };
                    }
                    extra += (int)state["extraScore"];
                    state["extraScore"] = extra;
                }
                return new JObject { ["extraScore"] = extra };
            };
        }
    }
}
