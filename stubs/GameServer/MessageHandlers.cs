// Stand-in for the game's server: the thank-you letters (player.data["messages"]). A cure that carries a
// letterId (22320) keeps a letter with the level's thankReward (GameConfigPlayerLevel), at most
// letterOfThanksCountPerDay a day; the player takes one of its rewards (22311) and the letter is gone.
// The letters not yet taken and the day's count go back at login.
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class MessageHandlers
    {
        public static void Register(Server server)
        {
            Handlers.AddToLogin(server, (player, reply) =>
            {
                JObject messages = Messages(player);
                reply["gameProfile"]["thanksInfo"] = new JArray(((JObject)messages["letters"]).PropertyValues());
                reply["gameProfile"]["letterOfThanksCount"] = messages["today"];
            });

            // 22311 one reward of a letter ("type": the coin or the exp of its rewardInfo).
            server.handlers[22311] = Handlers.ForPlayer((player, request) =>
            {
                JObject letters = (JObject)Messages(player)["letters"];
                JToken letter = letters[(string)request["letterId"] ?? ""];
                if (letter == null) return Handlers.Status(-2);
                foreach (JObject item in letter["rewardInfo"])
                {
                    if ((int)item["type"] != ((int?)request["type"] ?? 0)) continue;
                    player.Add((int)item["type"], (long)item["num"]);
                    letters.Remove((string)request["letterId"]);
                    return new JObject { ["rewardInfo"] = new JArray(item.DeepClone()) };
                }
                return Handlers.Status(-2);
            });
        }

        /// <summary>A cured patient's letter, while the day's count is below letterOfThanksCountPerDay.</summary>
        public static void AddLetter(Player player, string letterId, int patientId)
        {
            JObject messages = Messages(player);
            if ((int)messages["today"] >= Tables.Value("letterOfThanksCountPerDay", 5)) return;
            messages["today"] = (int)messages["today"] + 1;
            JObject row = Tables.Row("GameConfigPlayerLevel", "level", player.Level());
            JArray reward = row == null ? new JArray() : JArray.Parse((string)row["thankReward"]);
            messages["letters"][letterId] = new JObject { ["letterId"] = letterId, ["patientId"] = patientId, ["rewardInfo"] = reward };
        }

        private static JObject Messages(Player player)
        {
            if (player.data["messages"] == null) player.data["messages"] = new JObject { ["letters"] = new JObject() };
            JObject messages = (JObject)player.data["messages"];
            if ((long?)messages["day"] != Server.Now() / 86400)
            {
                messages["day"] = Server.Now() / 86400;
                messages["today"] = 0;
            }
            return messages;
        }
    }
}
