// Stand-in for the game's server: settings. 20014 resets the game: the player becomes a new player again under
// the same gpId and account, so every area's state kept on the player starts over.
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
        }
    }
}
