// Stand-in for the game's server: the answers to the client's commands, by command code.
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Handlers
    {
        public static void Register(Server server)
        {
        }
    }
}
