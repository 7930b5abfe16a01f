// Stand-in for the game's server: societies (found, edit, recommend, seek, apply, cancel, applications, audit,
// expel, leave, detail, duties, impeachment) and the world and society chat (send, fetch, shield a player). Societies are shared by every player of
// this server; each player's inbox of chat and society messages is kept until the next fetch (21250).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class SocietyHandlers
    {
        private const int OPEN = 1;
        private const int NEED_AUDITING = 2;
        private const int WORLD_CHAT = 2;
        private const int SOCIETY_JOIN = 16;
        private const int SOCIETY_CHAT = 17;

        /// <summary>
        /// A server's societies, by id: the detail fields as the client reads them ("id", "name", "lord", ...)
        /// plus "members" and "applicants" (gpIds) and the medical ship score "shipScore".
        /// </summary>
        public static readonly ConditionalWeakTable<Server, Dictionary<string, JObject>> Societies = new ConditionalWeakTable<Server, Dictionary<string, JObject>>();

        /// <summary>The society a player is a member of, or null.</summary>
        public static JObject SocietyOf(Server server, string gpId)
        {
            foreach (JObject society in Societies.GetOrCreateValue(server).Values)
            {
                if (((JArray)society["members"]).Any(gpId)) return society;
            }
            return null;
        }

        public static void Register(Server server)
        {
            Dictionary<string, JObject> societies = Societies.GetOrCreateValue(server);
            Dictionary<string, JArray> inbox = new Dictionary<string, JArray>();

            Func<Player, JObject> societyOf = player => SocietyOf(server, player.gpId);
            Func<Player, int> applyCount = player =>
            {
                int count = 0;
                foreach (JObject society in societies.Values)
                {
                    if (((JArray)society["applicants"]).Any(player.gpId)) count++;
                }
                return count;
            };
            Func<JObject, Player, JObject> detail = (society, viewer) =>
            {
                JObject shown = (JObject)society.DeepClone();
                shown.Remove("members");
                shown.Remove("applicants");
                shown.Remove("shipScore");
                shown["memberCount"] = ((JArray)society["members"]).Count;
                shown["isApply"] = viewer != null && ((JArray)society["applicants"]).Any(viewer.gpId) ? 1 : 0;
                return shown;
            };
            // The login gives the player's society, as SocietyManager reads it at login ("societyDetail").
            Handlers.AddToLogin(server, (player, reply) =>
            {
                JObject society = societyOf(player);
                if (society != null) reply["gameProfile"]["societyDetail"] = detail(society, player);
            });
            Func<string, string, int, JObject> member = (gpId, lord, duty) =>
            {
                Player p;
                server.players.TryGetValue(gpId, out p);
                return new JObject
                {
                    ["gpId"] = gpId, ["name"] = p != null ? p.name : gpId, ["level"] = 1,
                    ["duty"] = gpId == lord ? 1 : duty, ["score"] = 0, ["lastUpdatedAt"] = 0,
                };
            };
            Func<JObject, JArray> members = society =>
            {
                JArray list = new JArray();
                foreach (JToken gpId in (JArray)society["members"]) list.Add(member((string)gpId, (string)society["lord"], ((JArray)society["viceLords"]).Any((string)gpId) ? 2 : 3));
                return list;
            };
            Action<string, JObject> post = (gpId, message) =>
            {
                JArray box;
                if (!inbox.TryGetValue(gpId, out box)) inbox[gpId] = box = new JArray();
                box.Add(message);
            };
            Action<JObject, string> join = (society, gpId) =>
            {
                foreach (JObject other in societies.Values) ((JArray)other["applicants"]).Drop(gpId);
                ((JArray)society["members"]).Add(gpId);
            };

            // 22800 found: the player, in no society, pays the creation coins and becomes its lord.
            server.handlers[22800] = Handlers.ForPlayer((player, request) =>
            {
                string name = ((string)request["name"] ?? string.Empty).Trim();
                if (name.Length == 0) return Handlers.Status(-2);
                if (societyOf(player) != null) return Handlers.Status(1201);
                foreach (JObject other in societies.Values)
                {
                    if ((string)other["name"] == name) return Handlers.Status(1202);
                }
                long price = Tables.Value("costMoneyOfCreateSociety", 10000);
                int sc = player.Pay(new[] { new KeyValuePair<int, long>(Player.COIN, price) });
                if (sc != 0) return Handlers.Status(sc);
                string id = "s" + (societies.Count + 1);
                JObject society = new JObject
                {
                    ["id"] = id, ["name"] = name, ["desc"] = request["desc"] ?? string.Empty,
                    ["type"] = request["type"] ?? OPEN, ["language"] = request["language"] ?? 1,
                    ["joinLevel"] = request["joinLevel"] ?? 1, ["logoInfo"] = request["logoInfo"] ?? new JObject(),
                    ["lord"] = player.gpId, ["viceLords"] = new JArray(),
                    ["members"] = new JArray(), ["applicants"] = new JArray(), ["shipScore"] = 0,
                };
                societies[id] = society;
                join(society, player.gpId);
                return new JObject
                {
                    ["societyId"] = id, ["societyDetail"] = detail(society, player),
                    ["costInfo"] = new JArray(new JObject { ["type"] = Player.COIN, ["num"] = price }),
                };
            });

            // 22807 edit: the lord's own society.
            server.handlers[22807] = Handlers.ForPlayer((player, request) =>
            {
                JObject society = societyOf(player);
                if (society == null || (string)society["lord"] != player.gpId) return Handlers.Status(1205);
                foreach (string key in new[] { "desc", "type", "language", "joinLevel", "logoInfo" })
                {
                    if (request[key] != null) society[key] = request[key];
                }
                return new JObject { ["societyId"] = society["id"], ["societyDetail"] = detail(society, player) };
            });

            // 22801 recommend / 22802 seek by name: societies the player is not in.
            CommandHandler list = Handlers.ForPlayer((player, request) =>
            {
                string name = (string)request["name"];
                JArray found = new JArray();
                foreach (JObject society in societies.Values)
                {
                    if (((JArray)society["members"]).Any(player.gpId)) continue;
                    if (!string.IsNullOrEmpty(name) && ((string)society["name"]).IndexOf(name, StringComparison.OrdinalIgnoreCase) < 0) continue;
                    found.Add(detail(society, player));
                }
                return new JObject { ["societyInfo"] = found, ["applySocietyCount"] = applyCount(player) };
            });
            server.handlers[22801] = list;
            server.handlers[22802] = list;

            // 22814 detail: the named society, or the player's own with no id; its members.
            server.handlers[22814] = Handlers.ForPlayer((player, request) =>
            {
                string id = (string)request["societyId"];
                JObject society = string.IsNullOrEmpty(id) ? societyOf(player) : (societies.ContainsKey(id) ? societies[id] : null);
                if (society == null) return Handlers.Status(1210);
                return new JObject
                {
                    ["societyDetail"] = detail(society, player), ["memberInfo"] = members(society),
                    ["applySocietyCount"] = applyCount(player),
                };
            });

            // 22803 apply: an open society takes the player at once; one needing auditing records the application.
            server.handlers[22803] = Handlers.ForPlayer((player, request) =>
            {
                string id = (string)request["societyId"];
                if (id == null || !societies.ContainsKey(id)) return Handlers.Status(1210);
                JObject society = societies[id];
                if (societyOf(player) != null) return Handlers.Status(1201);
                if ((int)society["type"] != OPEN && (int)society["type"] != NEED_AUDITING) return Handlers.Status(1211);
                if (((JArray)society["members"]).Count >= Tables.Value("maxSocietyMemberCount", 30)) return Handlers.Status(1212);
                if ((int)society["type"] == OPEN)
                {
                    join(society, player.gpId);
                }
                else if (!((JArray)society["applicants"]).Any(player.gpId))
                {
                    if (applyCount(player) >= Tables.Value("maxSocietyApplyCount", 10)) return Handlers.Status(1209);
                    ((JArray)society["applicants"]).Add(player.gpId);
                }
                return new JObject { ["applySocietyCount"] = applyCount(player) };
            });

            // 22804 cancel an application.
            server.handlers[22804] = Handlers.ForPlayer((player, request) =>
            {
                JObject society;
                if (societies.TryGetValue((string)request["societyId"] ?? string.Empty, out society)) ((JArray)society["applicants"]).Drop(player.gpId);
                return new JObject { ["applySocietyCount"] = applyCount(player) };
            });

            // 22805 the player's applications.
            server.handlers[22805] = Handlers.ForPlayer((player, request) =>
            {
                JArray applied = new JArray();
                foreach (JObject society in societies.Values)
                {
                    if (((JArray)society["applicants"]).Any(player.gpId)) applied.Add(detail(society, player));
                }
                return new JObject { ["applyInfo"] = applied };
            });

            // 22806 the applicants to the player's society (lord and vice lords).
            server.handlers[22806] = Handlers.ForPlayer((player, request) =>
            {
                JObject society = societyOf(player);
                if (society == null) return Handlers.Status(1210);
                JArray applicants = new JArray();
                foreach (JToken gpId in (JArray)society["applicants"]) applicants.Add(member((string)gpId, null, 3));
                return new JObject { ["applyInfo"] = applicants };
            });

            // 22808 audit: type 2 takes the applicant in (told by a society-join message), 1 refuses.
            server.handlers[22808] = Handlers.ForPlayer((player, request) =>
            {
                JObject society = societyOf(player);
                string memberId = (string)request["memberId"];
                if (society == null || ((string)society["lord"] != player.gpId && !((JArray)society["viceLords"]).Any(player.gpId))) return Handlers.Status(1205);
                if (memberId == null || !((JArray)society["applicants"]).Any(memberId)) return Handlers.Status(1213);
                ((JArray)society["applicants"]).Drop(memberId);
                if ((int?)request["type"] == 2)
                {
                    if (((JArray)society["members"]).Count >= Tables.Value("maxSocietyMemberCount", 30)) return Handlers.Status(1212);
                    if (server.players.ContainsKey(memberId) && societyOf(server.players[memberId]) != null) return Handlers.Status(1201);
                    join(society, memberId);
                    post(memberId, new JObject { ["type"] = SOCIETY_JOIN, ["societyDetail"] = detail(society, null), ["op"] = 1 });
                }
                return new JObject();
            });

            // 22809 expel: the lord or a vice lord puts out a member, who is told by a society message with no id.
            server.handlers[22809] = Handlers.ForPlayer((player, request) =>
            {
                JObject society = societyOf(player);
                string memberId = (string)request["memberId"];
                if (society == null || ((string)society["lord"] != player.gpId && !((JArray)society["viceLords"]).Any(player.gpId))) return Handlers.Status(1205);
                if (memberId == null || memberId == (string)society["lord"] || !((JArray)society["members"]).Any(memberId)) return Handlers.Status(1213);
                ((JArray)society["members"]).Drop(memberId);
                ((JArray)society["viceLords"]).Drop(memberId);
                post(memberId, new JObject { ["type"] = SOCIETY_JOIN, ["societyId"] = string.Empty });
                return new JObject();
            });

            // 22810 leave: a lord leaves only as the last member, which ends the society.
            server.handlers[22810] = Handlers.ForPlayer((player, request) =>
            {
                JObject society = societyOf(player);
                if (society == null) return Handlers.Status(1210);
                JArray list = (JArray)society["members"];
                if ((string)society["lord"] == player.gpId && list.Count > 1) return Handlers.Status(1214);
                list.Drop(player.gpId);
                ((JArray)society["viceLords"]).Drop(player.gpId);
                if (list.Count == 0) societies.Remove((string)society["id"]);
                return new JObject { ["societyCoolDownTime"] = Tables.Value("societyCoolDownTime", 300) };
            });

            // 22813 / 22811 / 22812 the lord hands over the lordship to a member, or makes one a vice lord or a plain member.
            Func<int, CommandHandler> duty = code => Handlers.ForPlayer((player, request) =>
            {
                JObject society = societyOf(player);
                string memberId = (string)request["memberId"];
                if (society == null || (string)society["lord"] != player.gpId) return Handlers.Status(1205);
                JArray vices = (JArray)society["viceLords"];
                if (memberId == null || memberId == player.gpId || !((JArray)society["members"]).Any(memberId) || (code != 22813 && vices.Any(memberId) != (code == 22812))) return Handlers.Status(1213);
                vices.Drop(memberId);
                if (code == 22813) society["lord"] = memberId;
                if (code == 22811) vices.Add(memberId);
                return new JObject();
            });
            foreach (int code in new[] { 22811, 22812, 22813 }) server.handlers[code] = duty(code);

            // 22815 impeach: a member takes the lordship, once an impeachCdTime after the society's last impeachment
            // (the lord's offline days are not kept here: every lord counts as long away).
            server.handlers[22815] = Handlers.ForPlayer((player, request) =>
            {
                JObject society = societyOf(player);
                if (society == null || (string)society["lord"] == player.gpId) return Handlers.Status(1205);
                long now = Server.Now();
                if (now - ((long?)society["impeachCdTime"] ?? 0) < Tables.Value("impeachCdTime", 3600)) return Handlers.Status(-2);
                ((JArray)society["viceLords"]).Drop(player.gpId);
                society["lord"] = player.gpId;
                society["impeachCdTime"] = now;
                return new JObject { ["societyDetail"] = detail(society, player) };
            });

            // 21246 shield a player: their chat no longer reaches the player.
            Dictionary<string, HashSet<string>> shielded = new Dictionary<string, HashSet<string>>();
            server.handlers[21246] = Handlers.ForPlayer((player, request) =>
            {
                string target = (string)request["targetGpId"];
                if (target == null || !server.players.ContainsKey(target)) return Handlers.Status(-2);
                if (!shielded.ContainsKey(player.gpId)) shielded[player.gpId] = new HashSet<string>();
                shielded[player.gpId].Add(target);
                return new JObject();
            });

            // 21242 world chat / 21244 society chat: to every other player, or to the other members.
            Func<int, CommandHandler> chat = type => Handlers.ForPlayer((player, request) =>
            {
                string msg = (string)request["msg"] ?? string.Empty;
                JObject society = societyOf(player);
                if (type == SOCIETY_CHAT && society == null) return Handlers.Status(1210);
                JObject message = new JObject
                {
                    ["gpId"] = player.gpId, ["icon"] = player.icon, ["name"] = player.name, ["level"] = 1,
                    ["time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["message"] = msg, ["type"] = type,
                };
                if (society != null) message["societyInfo"] = detail(society, null);
                IEnumerable<string> to = type == SOCIETY_CHAT ? ((JArray)society["members"]).Values<string>() : server.players.Keys;
                foreach (string gpId in to)
                {
                    if (gpId != player.gpId && !(shielded.ContainsKey(gpId) && shielded[gpId].Contains(player.gpId))) post(gpId, (JObject)message.DeepClone());
                }
                string text;
                try { text = Encoding.UTF8.GetString(Convert.FromBase64String(msg)); }
                catch (FormatException) { return Handlers.Status(-2); }
                return new JObject { ["msg"] = text };
            });
            server.handlers[21242] = chat(WORLD_CHAT);
            server.handlers[21244] = chat(SOCIETY_CHAT);

            // 21250 fetch: the player's waiting chat and society messages, then the inbox is emptied.
            server.handlers[21250] = Handlers.ForPlayer((player, request) =>
            {
                JArray box;
                if (!inbox.TryGetValue(player.gpId, out box)) box = new JArray();
                inbox.Remove(player.gpId);
                return new JObject { ["chatInfo"] = box };
            });
        }

        private static bool Any(this JArray list, string value)
        {
            foreach (JToken item in list)
            {
                if ((string)item == value) return true;
            }
            return false;
        }

        private static void Drop(this JArray list, string value)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if ((string)list[i] == value) list.RemoveAt(i);
            }
        }
    }
}
