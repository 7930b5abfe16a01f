// Stand-in for the game's server: friends (request list, recommend, add, delete, gifts), the thief
// (send, speed up its cooldown) and the player ranking. Friendships and requests are shared by the
// players of this server.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class FriendHandlers
    {
        private const int GIFT_NONE = 0;
        private const int GIFT_DONE = 1;
        private const int GIFT_CAN_RECEIVE = 2;

        public static void Register(Server server)
        {
            // gpId -> friend gpId -> the friend's gift states as that player sees them.
            Dictionary<string, Dictionary<string, int[]>> friends = new Dictionary<string, Dictionary<string, int[]>>();
            // gpId -> the players who asked to be friends with them.
            Dictionary<string, HashSet<string>> requests = new Dictionary<string, HashSet<string>>();
            Dictionary<string, int> sent = new Dictionary<string, int>();
            Dictionary<string, int> received = new Dictionary<string, int>();
            Dictionary<string, long> thiefCd = new Dictionary<string, long>();
            Dictionary<string, int> mischief = new Dictionary<string, int>();

            Func<string, Dictionary<string, int[]>> friendsOf = gpId =>
            {
                Dictionary<string, int[]> list;
                if (!friends.TryGetValue(gpId, out list)) friends[gpId] = list = new Dictionary<string, int[]>();
                return list;
            };
            Func<string, HashSet<string>> requestsOf = gpId =>
            {
                HashSet<string> set;
                if (!requests.TryGetValue(gpId, out set)) requests[gpId] = set = new HashSet<string>();
                return set;
            };
            Func<string, int[], JObject> info = (gpId, gifts) =>
            {
                Player p;
                server.players.TryGetValue(gpId, out p);
                JObject entry = new JObject { ["gpId"] = gpId, ["name"] = p != null ? p.name : gpId, ["level"] = 1, ["icon"] = p != null ? p.icon : "0" };
                if (gifts != null)
                {
                    entry["sentGift"] = gifts[0];
                    entry["receiveGift"] = gifts[1];
                }
                return entry;
            };
            Func<string, int> count = gpId => sent.ContainsKey(gpId) ? sent[gpId] : 0;

            // 25409 the players asking to be friends.
            server.handlers[25409] = Handlers.ForPlayer((player, request) =>
                new JObject { ["friendInfo"] = new JArray(requestsOf(player.gpId).Select(id => info(id, null))) });

            // 25403 recommend: players who are not friends, with no request either way.
            server.handlers[25403] = Handlers.ForPlayer((player, request) =>
                new JObject
                {
                    ["recommendList"] = new JArray(server.players.Keys
                        .Where(id => id != player.gpId && !friendsOf(player.gpId).ContainsKey(id)
                            && !requestsOf(id).Contains(player.gpId) && !requestsOf(player.gpId).Contains(id))
                        .Select(id => info(id, null))),
                });

            // 25404 add: answering the other's request makes both friends; otherwise the request waits with them.
            server.handlers[25404] = Handlers.ForPlayer((player, request) =>
            {
                string id = (string)request["friendId"];
                if (id == null || id == player.gpId || !server.players.ContainsKey(id)) return Handlers.Status(-2);
                if (friendsOf(player.gpId).ContainsKey(id)) return Handlers.Status(2301);
                if (friendsOf(player.gpId).Count >= Tables.Value("friendLimit", 50)) return Handlers.Status(2302);
                if (requestsOf(player.gpId).Remove(id))
                {
                    friendsOf(player.gpId)[id] = new[] { GIFT_NONE, GIFT_NONE };
                    friendsOf(id)[player.gpId] = new[] { GIFT_NONE, GIFT_NONE };
                    return new JObject { ["friendInfo"] = info(id, friendsOf(player.gpId)[id]) };
                }
                requestsOf(id).Add(player.gpId);
                return new JObject { ["friendInfo"] = info(id, null) };
            });

            // 25405 delete, on both sides (or refuse a request).
            server.handlers[25405] = Handlers.ForPlayer((player, request) =>
            {
                string id = (string)request["friendId"] ?? string.Empty;
                friendsOf(player.gpId).Remove(id);
                friendsOf(id).Remove(player.gpId);
                requestsOf(player.gpId).Remove(id);
                return new JObject();
            });

            // 25407 send a gift: once a day a friend, up to the daily count; the friend can then receive it.
            server.handlers[25407] = Handlers.ForPlayer((player, request) =>
            {
                string id = (string)request["friendId"] ?? string.Empty;
                int[] gifts;
                if (!friendsOf(player.gpId).TryGetValue(id, out gifts)) return Handlers.Status(2303);
                if (gifts[0] == GIFT_DONE) return Handlers.Status(2304);
                if (count(player.gpId) >= Tables.Value("dailyGiftMaxCount", 5)) return Handlers.Status(2305);
                gifts[0] = GIFT_DONE;
                friendsOf(id)[player.gpId][1] = GIFT_CAN_RECEIVE;
                sent[player.gpId] = count(player.gpId) + 1;
                return new JObject { ["sentGiftCount"] = sent[player.gpId] };
            });

            // 25408 receive a friend's gift: one lottery ticket (item 104) a gift.
            server.handlers[25408] = Handlers.ForPlayer((player, request) =>
            {
                string id = (string)request["friendId"] ?? string.Empty;
                int[] gifts;
                if (!friendsOf(player.gpId).TryGetValue(id, out gifts) || gifts[1] != GIFT_CAN_RECEIVE) return Handlers.Status(2306);
                int got = received.ContainsKey(player.gpId) ? received[player.gpId] : 0;
                if (got >= Tables.Value("recvFriendGiftMaxCount", 5)) return Handlers.Status(2307);
                gifts[1] = GIFT_DONE;
                received[player.gpId] = got + 1;
                player.Add(104, 1);
                return new JObject
                {
                    ["recvFriendGiftCount"] = received[player.gpId],
                    ["rewardInfo"] = new JArray(new JObject { ["type"] = 104, ["num"] = 1 }),
                };
            });

            // 25500 send the thief to a player: it cools down for thiefCoolDownTime and brings back a share of their coins.
            server.handlers[25500] = Handlers.ForPlayer((player, request) =>
            {
                string id = (string)request["targetGpId"];
                long now = Server.Now();
                long cd;
                if (id == null || id == player.gpId || !server.players.ContainsKey(id)) return Handlers.Status(-2);
                if (thiefCd.TryGetValue(player.gpId, out cd) && cd >= now) return Handlers.Status(2402);
                Player target = server.players[id];
                long loot = target.Count(Player.COIN) / 100;
                target.Add(Player.COIN, -loot);
                player.Add(Player.COIN, loot);
                thiefCd[player.gpId] = now + Tables.Value("thiefCoolDownTime", 3600);
                mischief[player.gpId] = (mischief.ContainsKey(player.gpId) ? mischief[player.gpId] : 0) + 1;
                return new JObject
                {
                    ["ratKingInfo"] = new JObject { ["cdTime"] = thiefCd[player.gpId], ["rewardInfo"] = new JArray() },
                    ["mischiefCount"] = mischief[player.gpId],
                    ["rewardInfo"] = new JArray(new JObject { ["type"] = Player.COIN, ["num"] = loot }),
                };
            });

            // 25507 end the thief's cooldown for diamonds: one a started ten minutes left.
            server.handlers[25507] = Handlers.ForPlayer((player, request) =>
            {
                long now = Server.Now();
                long cd;
                if (!thiefCd.TryGetValue(player.gpId, out cd) || cd < now) return Handlers.Status(2403);
                long price = (cd - now) / 600 + 1;
                int sc = player.Pay(new[] { new KeyValuePair<int, long>(Player.DIAMOND, price) });
                if (sc != 0) return Handlers.Status(sc);
                thiefCd[player.gpId] = 0;
                return new JObject
                {
                    ["ratKingInfo"] = new JObject { ["cdTime"] = 0, ["rewardInfo"] = new JArray() },
                    ["costInfo"] = new JArray(new JObject { ["type"] = Player.DIAMOND, ["num"] = price }),
                };
            });

            // 22900 ranking by type (1 exp, 2 coins, 3 likes), highest first, with the asker's place (from 0).
            server.handlers[22900] = Handlers.ForPlayer((player, request) =>
            {
                int type = (int?)request["type"] ?? 1;
                Func<Player, long> score = p => type == 1 ? p.Count(Player.EXP) : type == 2 ? p.Count(Player.COIN) : 0;
                List<Player> ranked = server.players.Values.OrderByDescending(score).ThenBy(p => p.gpId).ToList();
                return new JObject
                {
                    ["rankList"] = new JArray(ranked.Select(p => new JObject
                    {
                        ["gpId"] = p.gpId, ["name"] = p.name, ["icon"] = p.icon, ["level"] = 1, ["likeCount"] = 0, ["score"] = score(p),
                    })),
                    ["myRank"] = ranked.IndexOf(player),
                };
            });
        }
    }
}
