// Stand-in for the game's server: the other game commands.
namespace GameServer
{
    public static partial class Handlers
    {
        private static void RegisterGame(Server server)
        {
        }
    }
}
