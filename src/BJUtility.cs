using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// General helpers: JSON config tables (through DorberioDataManager: the downloaded copy under
/// the writable folder first, then the one shipped in Resources/Config), small JSON setting
/// files ("Setting/{name}.json" under Application.persistentDataPath), battle logs, file and
/// child-object housekeeping, base64, and time conversions (server times are Unix seconds).
/// </summary>
public class BJUtility
{
    private const string SETTING_FILE_FORMAT = "Setting/{0}.json";
    private const string BATTLE_LOG_FOLDER = "BattleLog/";

    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    #region Config tables
    /// <summary>The named config table; a null value (IsNull) when there is none.</summary>
    public static JsonValue LoadJsonConfig(string configName)
    {
        JsonValue json = DorberioDataManager.GetInstance().LoadConfig<JsonValue>(configName);
        return json ?? new JsonValue();
    }

    /// <summary>The config table shipped with the game, ignoring any downloaded copy.</summary>
    public static JsonValue LoadAssetsJsonConfig(string configName)
    {
        JsonValue json = DorberioDataManager.GetInstance().LoadAssetsConfig<JsonValue>(configName);
        return json ?? new JsonValue();
    }

    public static void RemoveConfig(string configName)
    {
        DorberioDataManager.GetInstance().RemoveConfig(configName);
    }

    /// <summary>Deletes every downloaded config table.</summary>
    public static void RemoveConfigs()
    {
        DorberioDataManager.GetInstance().RemoveConfigs();
    }

    public static void RemoveDataLogConfigs()
    {
        DorberioDataManager.GetInstance().RemoveDataLogs();
    }
    #endregion

    #region Setting files
    /// <summary>The saved JSON file of that name, or null when there is none.</summary>
    public static JsonValue ReadJsonFromFile(string fileName)
    {
        string path = GetWritablePath(string.Format(SETTING_FILE_FORMAT, fileName));
        if (!File.Exists(path))
        {
            return null;
        }
        try
        {
            return JsonUtility.ToObject(File.ReadAllText(path, Encoding.UTF8));
        }
        catch (Exception e)
        {
            BJDebug.Log("[BJUtility] ReadJsonFromFile: could not read " + path + ": " + e.Message);
            return null;
        }
    }

    public static void WriteJsonToFile(JsonValue json, string fileName)
    {
        WriteJsonToFile(JsonUtility.ToString(json), fileName);
    }

    /// <summary>Saves JSON text as it is.</summary>
    public static void WriteJsonToFile(string jsonText, string fileName)
    {
        WriteText(GetWritablePath(string.Format(SETTING_FILE_FORMAT, fileName)), jsonText);
    }

    public static void RemoveSomeFile(string fileName)
    {
        string path = GetWritablePath(string.Format(SETTING_FILE_FORMAT, fileName));
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
    #endregion

    #region Battle logs
    public static JsonValue LoadBattleLog(string battleName)
    {
        return DorberioDataManager.GetInstance().LoadBattleLog(battleName);
    }

    public static void SaveBattleLog(string battleName, JsonValue json)
    {
        DorberioDataManager.GetInstance().SaveBattleLog(battleName, json);
    }

    public static void RemoveBattleLog(string battleName)
    {
        DorberioDataManager.GetInstance().RemoveBattleLog(battleName);
    }

    public static void RemoveBattleLogConfigs()
    {
        string path = GetWritablePath(BATTLE_LOG_FOLDER);
        if (Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }
    }
    #endregion

    #region Files
    public static string GetWritablePath(string fileName)
    {
        return DorberioDataManager.GetWritablePath(fileName);
    }

    public static void WriteBytesToFile(byte[] bytes, string fileName)
    {
        string path = GetWritablePath(fileName);
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }
        catch (Exception e)
        {
            BJDebug.Log("[BJUtility] WriteBytesToFile: could not write " + path + ": " + e.Message);
        }
    }

    private static void WriteText(string path, string text)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text, Encoding.UTF8);
        }
        catch (Exception e)
        {
            BJDebug.Log("[BJUtility] WriteFile: could not write " + path + ": " + e.Message);
        }
    }
    #endregion

    #region Child objects
    /// <summary>Removes every child of parent: at once (immediate) or at the end of the frame,
    /// either way detached from parent now. With includeInactive false, hidden children (such as
    /// a template kept under the list) stay.</summary>
    public static void PurgeChildren(GameObject parent, bool immediate, bool includeInactive = true)
    {
        if (parent == null)
        {
            return;
        }
        Transform t = parent.transform;
        for (int i = t.childCount - 1; i >= 0; i--)
        {
            Transform child = t.GetChild(i);
            if (!includeInactive && !child.gameObject.activeSelf)
            {
                continue;
            }
            child.SetParent(null, false);
            if (immediate)
            {
                UnityEngine.Object.DestroyImmediate(child.gameObject);
            }
            else
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
    }

    public static void ClearChild(GameObject parent)
    {
        PurgeChildren(parent, false);
    }

    /// <summary>Moves go (and with recursive, everything under it) to the named layer.</summary>
    public static void ChangeLayer(GameObject go, string layerName, bool recursive)
    {
        int layer = LayerMask.NameToLayer(layerName);
        if (layer < 0)
        {
            return;
        }
        SetLayer(go.transform, layer, recursive);
    }

    private static void SetLayer(Transform t, int layer, bool recursive)
    {
        t.gameObject.layer = layer;
        if (!recursive)
        {
            return;
        }
        for (int i = 0; i < t.childCount; i++)
        {
            SetLayer(t.GetChild(i), layer, true);
        }
    }

    public static T AddComponentIfNull<T>(GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        return component != null ? component : go.AddComponent<T>();
    }
    #endregion

    #region Text
    /// <summary>Length with wide characters (Chinese, full-width symbols) counted as two.</summary>
    public static int GetStringCharacterLength(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return 0;
        }
        int length = 0;
        for (int i = 0; i < text.Length; i++)
        {
            length += text[i] > 0xFF ? 2 : 1;
        }
        return length;
    }

    public static string EncodeBase64(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
    }

    public static string DecodeBase64(string text)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(text ?? string.Empty));
    }
    #endregion

    #region Time
    /// <summary>Local date and time of a server time (Unix seconds).</summary>
    public static DateTime ToDataTimeSec(long seconds)
    {
        return UnixEpoch.AddSeconds(seconds).ToLocalTime();
    }

    /// <summary>ToDataTimeSec of a server time given as text ("0" for an unparsable one).</summary>
    public static DateTime ConvertToTimeSec(string seconds)
    {
        double value;
        double.TryParse(seconds, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
        return ToDataTimeSec((long)value);
    }

    /// <summary>The current time as a Windows file time (100 ns steps since 1601).</summary>
    public static long GetStandardFileTime()
    {
        return DateTime.Now.ToFileTime();
    }

    /// <summary>Time left until endTime (server seconds) as a clock, never below zero.</summary>
    public static string GetCountdown(long endTime)
    {
        long left = endTime - GameManager.GetInstance().GetCurrentTime();
        return Timer.GetFormatTime(left < 0 ? 0 : left);
    }
    #endregion
}
