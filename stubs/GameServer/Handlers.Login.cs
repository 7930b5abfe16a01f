// Stand-in for the game's server: version check, server list, account and player login, config sync.
using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static partial class Handlers
    {
        public const int AREA_ID = 1;
        public const long START_COIN = 5000;
        public const long START_DIAMOND = 50;

        /// <summary>A new player's state (its id a number, as the client parses it), kept on the server.</summary>
        public static Player NewPlayer(Server server, string gpId, string loginId, int areaId)
        {
            Player created = new Player { gpId = gpId, loginId = loginId, areaId = areaId, createdAt = Server.Now() };
            created.name = "Doctor" + created.gpId;
            created.Add(Player.COIN, START_COIN);
            created.Add(Player.DIAMOND, START_DIAMOND);
            // The starting area: the map areas (GameConfigPlots) open from level 1 at no cost.
            foreach (JObject plot in Tables.Rows("GameConfigPlots"))
            {
                if ((int)plot["unlockLevel"] <= 1 && Tables.Costs(plot).TrueForAll(c => c.Value == 0)) created.plots.Add((int)plot["id"]);
            }
            server.players[created.gpId] = created;
            return created;
        }

        private static void RegisterLogin(Server server)
        {
            // 304 version check: the server knows no newer version than the client's own.
            server.handlers[304] = (player, request) => new JObject
            {
                ["versionCode"] = request["versionCode"] ?? 0,
                ["force"] = 0,
                ["upgradeUrl"] = string.Empty,
                ["openSocial"] = 1,
            };

            // 200 server list: one area, this server itself on 127.0.0.1, as both its SLB and its game server.
            server.handlers[200] = (player, request) =>
            {
                JObject area = new JObject
                {
                    ["id"] = AREA_ID, ["order"] = 1, ["name"] = "127.0.0.1", ["host"] = "127.0.0.1", ["port"] = server.Port,
                    ["slbHost"] = "127.0.0.1", ["slbPort"] = server.Port, ["state"] = 1, ["isNew"] = 0, ["isAudit"] = 0, ["region"] = 3,
                };
                Player known = server.FindByLogin((string)request["loginId"], AREA_ID);
                if (known != null)
                {
                    area["playerName"] = known.name;
                    area["icon"] = known.icon;
                }
                return new JObject { ["areaList"] = new JArray(area) };
            };

            // 470 notices: none.
            server.handlers[470] = (player, request) => new JObject { ["notices"] = new JArray() };

            // 450 account login: one uid per third-party account and type, made on first sight.
            server.handlers[450] = (player, request) =>
            {
                string account = (string)request["account"];
                int accountType = (int?)request["accountType"] ?? 0;
                if (string.IsNullOrEmpty(account)) return Status(-2);
                string key = accountType + "/" + account;
                string uid;
                if (!server.accounts.TryGetValue(key, out uid))
                {
                    uid = "u" + (server.accounts.Count + 1);
                    server.accounts[key] = uid;
                }
                return new JObject
                {
                    ["uid"] = uid,
                    ["loginAccounts"] = new JArray(new JObject { ["accountType"] = accountType, ["account"] = account }),
                };
            };

            // 20006 config list: the tables of the server's config folder (none by default, so the client
            // keeps the tables it ships with), each with the md5 of its content and its address on this server.
            server.handlers[20006] = (player, request) =>
            {
                JArray list = new JArray();
                foreach (string file in server.configFolder == null ? new string[0] : Directory.GetFiles(server.configFolder, "*.json"))
                {
                    list.Add(new JObject
                    {
                        ["configId"] = Path.GetFileNameWithoutExtension(file),
                        ["md5"] = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))),
                        ["url"] = "http://127.0.0.1:" + server.Port + "/" + Path.GetFileName(file),
                    });
                }
                return new JObject { ["root"] = list };
            };

            // 20002 player login (by account), or a resync of the logged-in player (by gpId): the profile,
            // or exist 0 when the account has no player in the area yet.
            server.handlers[20002] = (player, request) =>
            {
                Player found = request["loginId"] == null ? player : server.FindByLogin((string)request["loginId"], (int?)request["areaId"] ?? 0);
                if (found == null) return new JObject { ["exist"] = 0 };
                return new JObject { ["exist"] = 1, ["gameProfile"] = found.Profile() };
            };

            // 20003 create the player, with the starting coins and diamonds.
            server.handlers[20003] = (player, request) =>
            {
                string loginId = (string)request["loginId"];
                int areaId = (int?)request["areaId"] ?? 0;
                if (string.IsNullOrEmpty(loginId)) return Status(-2);
                if (server.FindByLogin(loginId, areaId) != null) return Status(1104);
                Player created = NewPlayer(server, (server.players.Count + 1).ToString(), loginId, areaId);
                created.icon = ((int?)request["icon"] ?? 0).ToString();
                created.profileVersion = (int?)request["profileVersion"] ?? 2;
                return new JObject { ["createdAt"] = created.createdAt, ["gameProfile"] = created.Profile() };
            };

            // 20018 back from the background: the profile again.
            server.handlers[20018] = ForPlayer((player, request) => new JObject { ["gameProfile"] = player.Profile() });

            // 20004 old profiles brought to the current version (the new map): every building is taken off
            // the old map into the temporary warehouse, from which the new-map guide has the player place it.
            server.handlers[20004] = ForPlayer((player, request) =>
            {
                if (player.profileVersion >= 2) return Status(-2);
                player.profileVersion = 2;
                JArray temp = TempWarehouse(player);
                foreach (JToken building in player.buildings.ToList())
                {
                    building.Remove();
                    temp.Add(building);
                }
                return new JObject { ["buildingInfo"] = player.buildings.DeepClone(), ["tempWarehouse"] = temp.DeepClone(), ["workerInfo"] = player.workers.DeepClone() };
            });
        }
    }
}
