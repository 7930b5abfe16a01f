// Stand-in for the game's server: hospital events. The inspector's visit starts (25303, counted for the day) and ends with the
// score it gave (25304); the score, rounded, is added to the hospital's extra score ("extraScore" in the
// player data under "inspector"), which the reply carries. A cleaner clearing garbage (22111) gains its exp and spends its energy. The scalper is hired (22321) for the patient
// types asked until operaTime + hours, and stopped (22322); his state ("scalperInfo") is kept under "scalper".
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class HospitalEventHandlers
    {
        static JObject Inspector(Player player)
        {
            if (player.data["inspector"] == null) player.data["inspector"] = new JObject { ["extraScore"] = 0 };
            return (JObject)player.data["inspector"];
        }

        public static void Register(Server server)
        {
            // The day's inspector visits (examinerCount, started with 25303) and the hired scalper come back at login.
            Handlers.AddToLogin(server, (player, reply) =>
            {
                reply["gameProfile"]["examinerCount"] = (long?)player.data.SelectToken("inspector.day") == Server.Now() / 86400 ? player.data.SelectToken("inspector.examinerCount") : 0;
                if (player.data["scalper"] != null) reply["gameProfile"]["scalperInfo"] = player.data["scalper"].DeepClone();
            });
            server.handlers[25303] = (player, request) =>
            {
                if (player != null)
                {
                    JObject state = Inspector(player);
                    bool today = (long?)state["day"] == Server.Now() / 86400;
                    state["examinerCount"] = today ? (int)state["examinerCount"] + 1 : 1;
                    state["day"] = Server.Now() / 86400;
                }
                return new JObject();
            };
            // 22111 a cleaner has cleared a heap of garbage: its rubbishCleanExp gained, its rubbishCleanEnergyCost spent.
            server.handlers[22111] = Handlers.ForPlayer((player, request) =>
            {
                JObject worker = ClerkHandlers.Find(player, (string)request["workerId"]);
                if (worker == null) return Handlers.Status(-2);
                worker["exp"] = ((long?)worker["exp"] ?? 0) + Tables.Value("rubbishCleanExp", 10);
                ClerkHandlers.Drain(player, worker, Server.Now());
                worker["energy"] = Math.Max(0, (double)worker["energy"] - Tables.Value("rubbishCleanEnergyCost", 5));
                return new JObject();
            });
            server.handlers[25304] = (player, request) =>
            {
                int extra = (int)Math.Round((double)request["score"]);
                if (player != null)
                {
                    JObject state = Inspector(player);
                    extra += (int)state["extraScore"];
                    state["extraScore"] = extra;
                }
                return new JObject { ["extraScore"] = extra };
            };
            server.handlers[22321] = (player, request) =>
            {
                var types = new JArray();
                foreach (JToken type in (JArray)request["patientsInfo"])
                {
                    types.Add((int)type);
                }
                var info = new JObject { ["patientsInfo"] = types, ["endTime"] = (long)request["operaTime"] + 3600 * (long)request["hours"] };
                if (player != null)
                {
                    player.data["scalper"] = info;
                }
                return new JObject { ["scalperInfo"] = info };
            };
            server.handlers[22322] = (player, request) =>
            {
                if (player != null)
                {
                    player.data.Remove("scalper");
                }
                return new JObject();
            };
        }
    }
}
