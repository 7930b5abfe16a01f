// Stand-in for the game's server: settings. 20014 resets the game: the player becomes a new player again under
// the same gpId and account, so every area's state kept on the player starts over. 20012 renames the hospital: free
// while the hard guide (GameConfigGuideTask's type 0 tasks open at the player's level) is still running, as the
// client asks no price then; else for refreshPlayerNameMoneyNum diamonds.
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class SettingsHandlers
    {
        public static void Register(Server server)
        {
            server.handlers[20014] = Handlers.ForPlayer((player, request) =>
            {
                Handlers.NewPlayer(server, player.gpId, player.loginId, player.areaId);
                return new JObject();
            });

            server.handlers[20012] = Handlers.ForPlayer((player, request) =>
            {
                string name = ((string)request["name"] ?? "").Trim();
                if (name.Length == 0) return Handlers.Status(-2);
                bool guiding = false;
                foreach (JObject task in Tables.Rows("GameConfigGuideTask"))
                {
                    bool ended = false;
                    foreach (JObject guide in GuideHandlers.guides.GetOrCreateValue(player)) ended |= (int)guide["guideId"] == (int)task["taskId"] && (int)guide["guideIsEnd"] == 1;
                    guiding |= (int)task["type"] == 0 && (int)task["level"] <= player.Level() && !ended;
                }
                JArray cost = Handlers.Items(Handlers.One(Player.DIAMOND, guiding ? 0 : Tables.Value("refreshPlayerNameMoneyNum", 10)));
                int sc = player.Pay(Handlers.One(Player.DIAMOND, (long)cost[0]["num"]));
                if (sc != 0) return Handlers.Status(sc);
                player.name = name;
                return new JObject { ["costInfo"] = cost };
            });
        }
    }
}
