// Stand-in for the game's server: one player's state, kept in memory.
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Player
    {
        public string gpId;
        public string loginId;
        public string name;
        public long coin;
        public long money;
        public int level = 1;
        public long exp;
        public JArray buildings = new JArray();
    }
}
