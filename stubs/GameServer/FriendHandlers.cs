// Stand-in for the game's server: friends (request list, recommend, add, delete, gifts), the thief (targets, send,
// speed up its cooldown, reports, the guards, the security record and the thief ranking), visits and likes, and the player ranking; the daily counts start again each day
// (UTC). Friendships and requests are shared by the players of this server; a player's friends, gift counts, likes
// and thief state come back at login.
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
            Dictionary<string, int> likes = new Dictionary<string, int>();
            // gpId -> the hospitals they liked today.
            Dictionary<string, HashSet<string>> liked = new Dictionary<string, HashSet<string>>();
            Dictionary<string, long> days = new Dictionary<string, long>();
            // A new day (UTC) starts the daily counts again: gifts sent and received, thieves sent, hospitals liked.
            Action<string> daily = gpId =>
            {
                long day = Server.Now() / 86400;
                if (days.ContainsKey(gpId) && days[gpId] == day) return;
                days[gpId] = day;
                sent.Remove(gpId);
                received.Remove(gpId);
                mischief.Remove(gpId);
                liked[gpId] = new HashSet<string>();
                if (friends.ContainsKey(gpId)) foreach (int[] gifts in friends[gpId].Values) if (gifts[0] == GIFT_DONE) gifts[0] = GIFT_NONE;
            };
            Func<string, int> likesOf = gpId => likes.ContainsKey(gpId) ? likes[gpId] : 0;
            // gpId -> the reports of the thieves that stole from them, until they have seen them (25502).
            Dictionary<string, JArray> stolen = new Dictionary<string, JArray>();
            Func<string, JArray> stolenFrom = gpId =>
            {
                JArray list;
                if (!stolen.TryGetValue(gpId, out list)) stolen[gpId] = list = new JArray();
                return list;
            };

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
                JObject entry = new JObject { ["gpId"] = gpId, ["name"] = p != null ? p.name : gpId, ["level"] = p != null ? p.Level() : 1, ["icon"] = p != null ? p.icon : "0" };
                if (gifts != null)
                {
                    entry["sentGift"] = gifts[0];
                    entry["receiveGift"] = gifts[1];
                }
                return entry;
            };
            Func<string, int> count = gpId => sent.ContainsKey(gpId) ? sent[gpId] : 0;
            Func<string, long> cdOf = gpId => thiefCd.ContainsKey(gpId) ? thiefCd[gpId] : 0;
            // gpId -> the thefts at their hospital (the security record), their guards' end of duty, how often they called
            // the guards and how many thieves they caught; and the thefts each thief brought off (the thief ranking).
            Dictionary<string, JArray> thiefLog = new Dictionary<string, JArray>();
            Dictionary<string, long> guards = new Dictionary<string, long>();
            Dictionary<string, int> calls = new Dictionary<string, int>();
            Dictionary<string, int> caught = new Dictionary<string, int>();
            Dictionary<string, int> thefts = new Dictionary<string, int>();
            Func<string, JArray> logOf = gpId => thiefLog.ContainsKey(gpId) ? thiefLog[gpId] : thiefLog[gpId] = new JArray();
            Func<Dictionary<string, int>, string, int> countOf = (counts, gpId) => counts.ContainsKey(gpId) ? counts[gpId] : 0;
            Random chance = new Random();

            Handlers.AddToLogin(server, (player, reply) =>
            {
                JObject profile = (JObject)reply["gameProfile"];
                daily(player.gpId);
                profile["likeCount"] = likesOf(player.gpId);
                profile["likedHospitalCount"] = liked[player.gpId].Count;
                profile["friendInfo"] = new JArray(friendsOf(player.gpId).Select(pair => info(pair.Key, pair.Value)));
                profile["sentGiftCount"] = count(player.gpId);
                profile["recvFriendGiftCount"] = received.ContainsKey(player.gpId) ? received[player.gpId] : 0;
                profile["ratKingInfo"] = new JObject { ["cdTime"] = cdOf(player.gpId), ["rewardInfo"] = new JArray() };
                profile["mischiefCount"] = mischief.ContainsKey(player.gpId) ? mischief[player.gpId] : 0;
                profile["mischiefStolenInfo"] = stolenFrom(player.gpId).DeepClone();
                profile["securityCdTime"] = guards.ContainsKey(player.gpId) ? guards[player.gpId] : 0;
                profile["securityData"] = new JObject
                {
                    ["catchSuccessRate"] = Rate("catchThiefRate", 0.3).ToString(), ["redeemLossRate"] = Rate("thiefEscapeDropRate", 0.5).ToString(),
                    ["stolenCount"] = logOf(player.gpId).Count, ["onDutyCount"] = countOf(calls, player.gpId), ["catchCount"] = countOf(caught, player.gpId),
                };
            });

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
                daily(player.gpId);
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
                daily(player.gpId);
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

            // 25500 send the thief to a player: it cools down for thiefCoolDownTime and brings back a share of their coins
            // (the player robbed finds the report at their next login); past mischiefDailyCount sends it costs mischiefExtraCost.
            server.handlers[25500] = Handlers.ForPlayer((player, request) =>
            {
                string id = (string)request["targetGpId"];
                long now = Server.Now();
                long cd;
                if (id == null || id == player.gpId || !server.players.ContainsKey(id)) return Handlers.Status(-2);
                daily(player.gpId);
                if (thiefCd.TryGetValue(player.gpId, out cd) && cd >= now) return Handlers.Status(2402);
                JArray costs = new JArray();
                if ((mischief.ContainsKey(player.gpId) ? mischief[player.gpId] : 0) >= Tables.Value("mischiefDailyCount", 3))
                {
                    // Past the day's free sends, each costs mischiefExtraCost.
                    costs = JArray.Parse(Tables.Text("mischiefExtraCost", "[{\"type\":102,\"num\":5}]"));
                    int sc = player.Pay(costs.Select(c => new KeyValuePair<int, long>((int)c["type"], (long)c["num"])));
                    if (sc != 0) return Handlers.Status(sc);
                }
                Player target = server.players[id];
                long loot = target.Count(Player.COIN) / 100;
                // The target's guards on duty catch the thief at catchThiefRate; one that escapes them drops
                // thiefEscapeDropRate of the coins (result 1: no guards, 2: escaped, 3: caught).
                int result = 1;
                if (guards.ContainsKey(id) && guards[id] >= now)
                {
                    result = chance.NextDouble() < Rate("catchThiefRate", 0.3) ? 3 : 2;
                    loot = result == 3 ? 0 : (long)(loot * (1 - Rate("thiefEscapeDropRate", 0.5)));
                    if (result == 3) caught[id] = countOf(caught, id) + 1;
                }
                if (result != 3) thefts[player.gpId] = countOf(thefts, player.gpId) + 1;
                logOf(id).Add(new JObject
                {
                    ["time"] = now, ["level"] = player.Level().ToString(),
                    ["stealInfo"] = new JObject { ["gpId"] = player.gpId, ["name"] = player.name, ["coins"] = loot, ["mischiefResult"] = result },
                });
                target.Add(Player.COIN, -loot);
                player.Add(Player.COIN, loot);
                stolenFrom(id).Add(new JObject
                {
                    ["logId"] = Guid.NewGuid().ToString("N"),
                    ["stealInfo"] = new JObject
                    {
                        ["gpId"] = player.gpId, ["name"] = player.name, ["level"] = player.Level().ToString(), ["coins"] = loot, ["time"] = now, ["mischiefResult"] = result,
                    },
                });
                thiefCd[player.gpId] = now + Tables.Value("thiefCoolDownTime", 3600);
                mischief[player.gpId] = (mischief.ContainsKey(player.gpId) ? mischief[player.gpId] : 0) + 1;
                return new JObject
                {
                    ["ratKingInfo"] = new JObject { ["cdTime"] = thiefCd[player.gpId], ["rewardInfo"] = new JArray() },
                    ["mischiefCount"] = mischief[player.gpId],
                    ["rewardInfo"] = new JArray(new JObject { ["type"] = Player.COIN, ["num"] = loot }),
                    ["costInfo"] = costs,
                };
            });

            // 25503 call the guards: on duty for securityWorkHours, not again while on duty.
            server.handlers[25503] = Handlers.ForPlayer((player, request) =>
            {
                long now = Server.Now();
                if (guards.ContainsKey(player.gpId) && guards[player.gpId] >= now) return Handlers.Status(-2);
                guards[player.gpId] = now + Tables.Value("securityWorkHours", 8) * 3600;
                calls[player.gpId] = countOf(calls, player.gpId) + 1;
                return new JObject { ["securityCdTime"] = guards[player.gpId] };
            });

            // 25504 the security record: the thefts at the player's hospital since "lastLoadTime".
            server.handlers[25504] = Handlers.ForPlayer((player, request) =>
                new JObject { ["logInfo"] = new JArray(logOf(player.gpId).Where(e => (long)e["time"] >= ((long?)request["lastLoadTime"] ?? 0)).Select(e => e.DeepClone())) });

            // 25506 the thief ranking: the players by the thefts they brought off, with the asker's place (from 0; null unranked).
            server.handlers[25506] = Handlers.ForPlayer((player, request) =>
            {
                List<string> ranked = thefts.Keys.OrderByDescending(id => thefts[id]).ThenBy(id => id).ToList();
                return new JObject
                {
                    ["rankInfo"] = new JArray(ranked.Where(server.players.ContainsKey).Select(id => new JObject
                    {
                        ["gpId"] = id, ["name"] = server.players[id].name, ["level"] = server.players[id].Level().ToString(), ["count"] = thefts[id],
                    })),
                    ["myRank"] = ranked.Contains(player.gpId) ? (JToken)ranked.IndexOf(player.gpId) : JValue.CreateNull(),
                };
            });

            // 25502 a theft's report seen: it is not shown again.
            server.handlers[25502] = Handlers.ForPlayer((player, request) =>
            {
                JToken report = stolenFrom(player.gpId).FirstOrDefault(r => (string)r["logId"] == (string)request["logId"]);
                if (report == null) return Handlers.Status(-2);
                report.Remove();
                return new JObject();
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

            // 22900 ranking by type (1 exp, 2 coins, 3 the hospital's score), highest first, with the asker's place (from 0).
            server.handlers[22900] = Handlers.ForPlayer((player, request) =>
            {
                int type = (int?)request["type"] ?? 1;
                Dictionary<Player, long> scores = server.players.Values.ToDictionary(p => p, p =>
                    type == 1 ? p.Count(Player.EXP) : type == 2 ? p.Count(Player.COIN) : OverviewHandlers.Score(p));
                List<Player> ranked = server.players.Values.OrderByDescending(p => scores[p]).ThenBy(p => p.gpId).ToList();
                return new JObject
                {
                    ["rankList"] = new JArray(ranked.Select(p => new JObject
                    {
                        ["gpId"] = p.gpId, ["name"] = p.name, ["icon"] = p.icon, ["level"] = p.Level(), ["likeCount"] = likesOf(p.gpId), ["score"] = scores[p],
                    })),
                    ["myRank"] = ranked.IndexOf(player),
                };
            });

            // 25505 the thief's targets: the other players, the one the player picked first, at most nine.
            server.handlers[25505] = Handlers.ForPlayer((player, request) =>
            {
                string picked = (string)request["selectedGpId"];
                Random random = new Random();
                IEnumerable<Player> others = server.players.Values.Where(p => p.gpId != player.gpId)
                    .OrderBy(p => p.gpId == picked ? 0 : 1).ThenBy(p => random.Next()).Take(9);
                return new JObject
                {
                    ["mischiefPlayerInfo"] = new JArray(others.Select(p => new JObject
                    {
                        ["gpId"] = p.gpId, ["name"] = p.name, ["icon"] = p.icon, ["level"] = p.Level(), ["online"] = 0,
                    })),
                };
            });

            // 22902 like a player's hospital: once a day each, up to maxDailyLikeCount a day.
            server.handlers[22902] = Handlers.ForPlayer((player, request) =>
            {
                string id = (string)request["targetGpId"];
                if (id == null || id == player.gpId || !server.players.ContainsKey(id)) return Handlers.Status(-2);
                daily(player.gpId);
                if (liked[player.gpId].Contains(id) || liked[player.gpId].Count >= Tables.Value("maxDailyLikeCount", 5)) return Handlers.Status(2308);
                liked[player.gpId].Add(id);
                likes[id] = likesOf(id) + 1;
                return new JObject { ["likedHospitalCount"] = liked[player.gpId].Count, ["likeCount"] = likes[id] };
            });

            // 22901 look at or visit a player: their hospital as their own login gives it, with their coins,
            // exp, score and society.
            server.handlers[22901] = Handlers.ForPlayer((player, request) =>
            {
                Player target;
                if (!server.players.TryGetValue((string)request["targetGpId"] ?? string.Empty, out target)) return Handlers.Status(-2);
                JObject shown = Handlers.LoginProfile(server, target);
                shown["moneyTotal"] = target.Count(Player.COIN);
                shown["exp"] = target.Count(Player.EXP);
                shown["score"] = OverviewHandlers.Score(target);
                shown["likeCount"] = likesOf(target.gpId);
                daily(player.gpId);
                shown["myLikedCount"] = liked[player.gpId].Contains(target.gpId) ? 1 : 0;
                JObject society = SocietyHandlers.SocietyOf(server, target.gpId);
                if (society != null)
                {
                    JObject detail = (JObject)society.DeepClone();
                    detail.Remove("members");
                    detail.Remove("applicants");
                    detail.Remove("shipScore");
                    shown["societyId"] = society["id"];
                    shown["societyDetail"] = detail;
                }
                return new JObject { ["playerInfo"] = shown };
            });
        }

        /// <summary>A rate of GameConfigValues, or the fallback the client uses.</summary>
        private static double Rate(string key, double fallback)
        {
            double rate;
            return double.TryParse(Tables.Text(key, null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out rate) ? rate : fallback;
        }
    }
}
