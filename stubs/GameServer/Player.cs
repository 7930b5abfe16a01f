// Stand-in for the game's server: one player's state, kept in memory.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Player
    {
        public const int COIN = 101;
        public const int DIAMOND = 102;
        public const int EXP = 100003;

        public string gpId;
        public string loginId;
        public int areaId;
        public string name;
        public string icon = "0";
        public long createdAt;
        public int profileVersion = 2;
        public int builderCount = 2;
        public int warehouseCapacity;
        /// <summary>Knapsack: item type -> count (coins, diamonds and exp are items too).</summary>
        public readonly Dictionary<int, long> bag = new Dictionary<int, long>();
        /// <summary>Buildings as the client reads them from "buildingInfo".</summary>
        public readonly JArray buildings = new JArray();
        public readonly JArray wallpapers = new JArray();
        public readonly JArray plots = new JArray();
        public readonly JArray workers = new JArray();
        /// <summary>Each other area's state, under the area's name.</summary>
        public readonly JObject data = new JObject();

        public long Count(int type)
        {
            long n;
            return bag.TryGetValue(type, out n) ? n : 0;
        }

        /// <summary>Adds to an item; exp that reaches a new level pays that level's rewardInfo, as the client pays it on the level's change.</summary>
        public void Add(int type, long num)
        {
            int level = type == EXP ? Level() : 0;
            bag[type] = Count(type) + num;
            int reached = type == EXP ? Level() : 0;
            if (reached > level)
            {
                foreach (KeyValuePair<int, long> reward in Tables.Costs(new JObject { ["costInfo"] = Tables.Row("GameConfigPlayerLevel", "level", reached)["rewardInfo"] })) Add(reward.Key, reward.Value);
            }
        }

        /// <summary>Takes every cost, or none when one is short; returns the short item's status code (0 when paid).</summary>
        public int Pay(IEnumerable<KeyValuePair<int, long>> costs)
        {
            List<KeyValuePair<int, long>> list = new List<KeyValuePair<int, long>>(costs);
            foreach (KeyValuePair<int, long> cost in list)
            {
                if (Count(cost.Key) < cost.Value)
                {
                    return cost.Key == DIAMOND ? 1000 : cost.Key == COIN ? 1001 : cost.Key == EXP ? 1002 : 1004;
                }
            }
            foreach (KeyValuePair<int, long> cost in list) Add(cost.Key, -cost.Value);
            return 0;
        }

        /// <summary>The player's level from the exp held, as GameConfigPlayerLevel's totalExp steps give it.</summary>
        public int Level()
        {
            int level = 1;
            foreach (JObject row in Tables.Rows("GameConfigPlayerLevel"))
            {
                if (Count(EXP) >= (long)row["totalExp"]) level = (int)row["level"];
            }
            return level;
        }

        public JArray BagInfo()
        {
            JArray items = new JArray();
            foreach (KeyValuePair<int, long> item in bag) items.Add(new JObject { ["type"] = item.Key, ["num"] = item.Value });
            return items;
        }

        public JObject FindBuilding(string buildId)
        {
            foreach (JObject building in buildings)
            {
                if ((string)building["buildId"] == buildId) return building;
            }
            return null;
        }

        /// <summary>The profile the client's managers fill themselves from at login ("gameProfile").</summary>
        public JObject Profile()
        {
            return new JObject
            {
                ["gpId"] = gpId,
                ["name"] = name,
                ["icon"] = icon,
                ["createdAt"] = createdAt,
                ["profileVersion"] = profileVersion,
                ["nextResetTime"] = (Server.Now() / 86400 + 1) * 86400,
                ["vipLevel"] = 0,
                ["builderCount"] = builderCount,
                ["plotsInfo"] = plots.DeepClone(),
                ["bagInfo"] = BagInfo(),
                ["buildingInfo"] = buildings.DeepClone(),
                ["warehouseCapacity"] = warehouseCapacity,
                ["wallpaperInfo"] = wallpapers.DeepClone(),
                ["workerInfo"] = workers.DeepClone(),
            };
        }
    }
}
