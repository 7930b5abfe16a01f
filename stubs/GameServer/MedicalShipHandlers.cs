// Stand-in for the game's server: the medical ship championship. A member takes one of the society task
// table's tasks (GameConfigSocietyTask), then completes it, adding its reward points to the society's
// score, or gives it up; the match ranking orders the societies by score.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class MedicalShipHandlers
    {
        public static void Register(Server server)
        {
            Dictionary<string, JObject> current = new Dictionary<string, JObject>();
            Func<int, JObject> config = id => Tables.Rows("GameConfigSocietyTask").OfType<JObject>().FirstOrDefault(row => (int)row["id"] == id);

            // 25201 start a task of the table: it runs for its required hours.
            server.handlers[25201] = Handlers.ForPlayer((player, request) =>
            {
                JObject row = config((int?)request["taskId"] ?? 0);
                if (SocietyHandlers.SocietyOf(server, player.gpId) == null) return Handlers.Status(1210);
                if (row == null) return Handlers.Status(-2);
                if (current.ContainsKey(player.gpId)) return Handlers.Status(2501);
                long now = Server.Now();
                JObject task = new JObject
                {
                    ["uid"] = (string)request["uid"] ?? Guid.NewGuid().ToString("N"), ["taskId"] = row["id"],
                    ["createTime"] = request["createTime"] ?? now, ["endTime"] = now + (int)row["requireHours"] * 3600, ["value"] = 0,
                };
                current[player.gpId] = task;
                return new JObject { ["updateCurrentSocietyTask"] = task.DeepClone() };
            });

            // 25202 end the task: status 2 completes it for its reward points, 3 gives it up.
            server.handlers[25202] = Handlers.ForPlayer((player, request) =>
            {
                JObject task;
                if (!current.TryGetValue(player.gpId, out task)) return Handlers.Status(2502);
                current.Remove(player.gpId);
                JObject society = SocietyHandlers.SocietyOf(server, player.gpId);
                if ((int?)request["status"] == 2 && society != null)
                {
                    society["shipScore"] = (int)society["shipScore"] + (int)config((int)task["taskId"])["rewardPoints"];
                }
                return new JObject();
            });

            // 25204 the match: every society by score, highest first, rank from 0.
            server.handlers[25204] = Handlers.ForPlayer((player, request) =>
            {
                List<JObject> ranked = SocietyHandlers.Societies.GetOrCreateValue(server).Values
                    .OrderByDescending(s => (int)s["shipScore"]).ThenBy(s => (string)s["id"]).ToList();
                return new JObject
                {
                    ["rankInfo"] = new JArray(ranked.Select((s, i) => new JObject
                    {
                        ["societyId"] = s["id"], ["rank"] = i, ["score"] = s["shipScore"], ["logoInfo"] = s["logoInfo"],
                    })),
                };
            });
        }
    }
}
