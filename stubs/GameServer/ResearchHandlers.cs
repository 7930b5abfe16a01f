// Stand-in for the game's server: research (sciences). Each science the player owns is kept as the client
// reads it from "technologyInfo": {id, level, levelUpEndTime}; a level being researched is stored at its
// target level with the time it ends, and they come back at login. Prices and times come from the shipped GameConfigTechnology table.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ResearchHandlers
    {
        public static void Register(Server server)
        {
            Handlers.AddToLogin(server, (player, reply) => reply["gameProfile"]["technologyInfo"] = Sciences(player).DeepClone());
            // 22400 unlock: level 1 of a science the player's level has reached, given at once.
            server.handlers[22400] = (player, request) =>
            {
                if (player == null) return Handlers.Status(-2);
                int id = (int?)request["configId"] ?? 0;
                if (Row(id, 1) == null) return Handlers.Status(-2);
                JObject science = Find(player, id);
                if (science == null)
                {
                    science = new JObject { ["id"] = id, ["level"] = 1, ["levelUpEndTime"] = 0 };
                    Sciences(player).Add(science);
                }
                return new JObject { ["technologyInfo"] = new JArray(science.DeepClone()) };
            };

            // 22401 research the next level: one at a time, charged the next level's price.
            server.handlers[22401] = (player, request) =>
            {
                if (player == null) return Handlers.Status(-2);
                JObject science = Find(player, (int?)request["id"] ?? 0);
                if (science == null) return Handlers.Status(-2);
                foreach (JObject other in Sciences(player))
                {
                    if ((long)other["levelUpEndTime"] > Server.Now()) return Handlers.Status(-2);
                }
                JObject row = Row((int)science["id"], (int)science["level"] + 1);
                if (row == null) return Handlers.Status(-2);
                int sc = player.Pay(Tables.Costs(row));
                if (sc != 0) return Handlers.Status(sc);
                science["level"] = (int)science["level"] + 1;
                science["levelUpEndTime"] = Server.Now() + ((int?)row["costTime"] ?? 0);
                return new JObject { ["technologyInfo"] = new JArray(science.DeepClone()), ["costInfo"] = Handlers.Items(Tables.Costs(row)) };
            };

            // 22402 finish the running research now: diamonds for each started unit of the time left.
            server.handlers[22402] = (player, request) =>
            {
                if (player == null) return Handlers.Status(-2);
                JObject science = Find(player, (int?)request["id"] ?? 0);
                if (science == null || (long)science["levelUpEndTime"] <= Server.Now()) return Handlers.Status(-2);
                long unit = Tables.Value("technologySpeedUpMoneyCostUnit", 300);
                long price = ((long)science["levelUpEndTime"] - Server.Now() + unit - 1) / unit;
                var cost = new[] { new KeyValuePair<int, long>(Player.DIAMOND, price) };
                int sc = player.Pay(cost);
                if (sc != 0) return Handlers.Status(sc);
                science["levelUpEndTime"] = 0;
                return new JObject { ["technologyInfo"] = new JArray(science.DeepClone()), ["costInfo"] = Handlers.Items(cost) };
            };
        }

        /// <summary>The player's sciences, kept as the client reads them ("technologyInfo").</summary>
        public static JArray Sciences(Player player)
        {
            if (player.data["research"] == null) player.data["research"] = new JArray();
            return (JArray)player.data["research"];
        }

        private static JObject Find(Player player, int id)
        {
            foreach (JObject science in Sciences(player))
            {
                if ((int)science["id"] == id) return science;
            }
            return null;
        }

        private static JObject Row(int id, int level)
        {
            foreach (JObject row in Tables.Rows("GameConfigTechnology"))
            {
                if ((int)row["id"] == id && (int)row["level"] == level) return row;
            }
            return null;
        }
    }
}
