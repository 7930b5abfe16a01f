// Stand-in for the game's server: the answers to the client's commands, by command code. Each group of
// commands is in its own file (Handlers.Login.cs, Handlers.Buildings.cs, ...; other areas as <Area>Handlers
// classes, found here by name). A command without a handler is acknowledged with sc 0.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static partial class Handlers
    {
        public static void Register(Server server)
        {
            RegisterLogin(server);
            RegisterBuildings(server);
            // Each other area's answers: a static class named <Area>Handlers with Register(Server).
            foreach (Type type in typeof(Handlers).Assembly.GetTypes())
            {
                MethodInfo register = type.GetMethod("Register", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(Server) }, null);
                if (type != typeof(Handlers) && type.Name.EndsWith("Handlers", StringComparison.Ordinal) && register != null)
                {
                    register.Invoke(null, new object[] { server });
                }
            }
            foreach (KeyValuePair<int, Action<Player, JObject, JObject>> after in afters.GetOrCreateValue(server))
            {
                CommandHandler inner;
                if (!server.handlers.TryGetValue(after.Key, out inner)) continue;
                Action<Player, JObject, JObject> then = after.Value;
                server.handlers[after.Key] = (player, request) =>
                {
                    JObject reply = inner(player, request);
                    if (player != null && (reply == null || ((int?)reply["sc"] ?? 0) == 0)) then(player, request, reply);
                    return reply;
                };
            }
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Server, List<KeyValuePair<int, Action<Player, JObject, JObject>>>> afters =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Server, List<KeyValuePair<int, Action<Player, JObject, JObject>>>>();

        /// <summary>
        /// Runs after another area's command has succeeded for a player (with the request and the answer), once every
        /// area has registered, so an area can follow the events it counts.
        /// </summary>
        public static void After(Server server, int code, Action<Player, JObject, JObject> then)
        {
            afters.GetOrCreateValue(server).Add(new KeyValuePair<int, Action<Player, JObject, JObject>>(code, then));
        }

        /// <summary>
        /// Adds an area's fields to the login replies (20002 login, 20003 create, 20018 resync) of the player they carry, as
        /// the real server sends the whole player at login.
        /// </summary>
        public static void AddToLogin(Server server, Action<Player, JObject> fill)
        {
            foreach (int code in new[] { 20002, 20003, 20018 })
            {
                CommandHandler inner;
                if (!server.handlers.TryGetValue(code, out inner)) continue;
                server.handlers[code] = (player, request) =>
                {
                    JObject reply = inner(player, request);
                    Player owner = null;
                    string gpId = reply == null ? null : (string)reply.SelectToken("gameProfile.gpId");
                    if (gpId != null && server.players.TryGetValue(gpId, out owner)) fill(owner, reply);
                    return reply;
                };
            }
        }

        /// <summary>The player's whole profile as the login gives it, every area's fields filled.</summary>
        public static JObject LoginProfile(Server server, Player player)
        {
            return (JObject)server.handlers[20018](player, new JObject())["gameProfile"];
        }

        /// <summary>A failure answer with the status code the client's handlers look for.</summary>
        public static JObject Status(int sc)
        {
            return new JObject { ["sc"] = sc };
        }

        /// <summary>For commands that need the logged-in player: -2 (bad parameter) when none is found.</summary>
        public static CommandHandler ForPlayer(CommandHandler handler)
        {
            return (player, request) => player == null ? Status(-2) : handler(player, request);
        }

        public static IEnumerable<KeyValuePair<int, long>> One(int type, long num)
        {
            yield return new KeyValuePair<int, long>(type, num);
        }

        /// <summary>Items as the client's RewardInfo reads them: [{type, num}].</summary>
        public static JArray Items(IEnumerable<KeyValuePair<int, long>> items)
        {
            JArray list = new JArray();
            foreach (KeyValuePair<int, long> item in items) list.Add(new JObject { ["type"] = item.Key, ["num"] = item.Value });
            return list;
        }
    }
}
