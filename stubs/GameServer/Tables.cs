// Stand-in for the game's server: reads the game tables that ship with the client (src/Resources/Config,
// found upward from the running program, or the folder named by GAME_RESOURCES) for the prices and times
// the server charges, as the real server holds the same tables.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Tables
    {
        private static readonly Dictionary<string, JArray> loaded_ = new Dictionary<string, JArray>();

        public static JArray Rows(string table)
        {
            lock (loaded_)
            {
                JArray rows;
                if (loaded_.TryGetValue(table, out rows)) return rows;
                rows = new JArray();
                string file = Find(table + ".json");
                if (file != null) rows = (JArray)JObject.Parse(File.ReadAllText(file))["root"] ?? rows;
                loaded_[table] = rows;
                return rows;
            }
        }

        /// <summary>The row of GameConfigBuildingLevel for a building at a level, or null.</summary>
        public static JObject BuildingLevel(int configId, int level)
        {
            foreach (JObject row in Rows("GameConfigBuildingLevel"))
            {
                if ((int)row["id"] == configId && (int)row["level"] == level) return row;
            }
            return null;
        }

        /// <summary>A row's "costInfo" (a JSON text of [{type, num}]) as type -> count.</summary>
        public static List<KeyValuePair<int, long>> Costs(JObject row)
        {
            List<KeyValuePair<int, long>> costs = new List<KeyValuePair<int, long>>();
            string text = row == null ? null : (string)row["costInfo"];
            if (string.IsNullOrEmpty(text)) return costs;
            foreach (JToken item in JArray.Parse(text)) costs.Add(new KeyValuePair<int, long>((int)item["type"], (long)item["num"]));
            return costs;
        }

        /// <summary>The first row of a table whose field key holds value, or null.</summary>
        public static JObject Row(string table, string key, int value)
        {
            foreach (JObject row in Rows(table))
            {
                if ((int)row[key] == value) return row;
            }
            return null;
        }

        /// <summary>A text of GameConfigValues, or the fallback the client uses when the key is absent.</summary>
        public static string Text(string key, string fallback)
        {
            foreach (JObject row in Rows("GameConfigValues"))
            {
                if ((string)row["key"] == key) return (string)row["value"];
            }
            return fallback;
        }

        /// <summary>An integer of GameConfigValues, or the fallback the client uses when the key is absent.</summary>
        public static int Value(string key, int fallback)
        {
            int value;
            return int.TryParse(Text(key, null), out value) ? value : fallback;
        }

        private static string Find(string name)
        {
            string root = Environment.GetEnvironmentVariable("GAME_RESOURCES");
            if (!string.IsNullOrEmpty(root) && File.Exists(Path.Combine(root, "Config", name))) return Path.Combine(root, "Config", name);
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "src", "Resources", "Config", name);
                    if (File.Exists(p)) return p;
                }
            }
            return null;
        }
    }
}
