using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Keeps the game's config tables in step with the server. The server's config list (command
/// 20006) names every table with the md5 of its content and its address; a table is downloaded
/// into the persistent Config folder when its md5 differs from the one the client holds: the md5
/// saved with the last synced list, or else the md5 of the table shipped under Resources/Config.
/// Once every download is done the list is saved as GameConfigConfigFile.
/// </summary>
public class ConfigFileManager
{
    public const string CONFIG_FILE_NAME = "GameConfigConfigFile";

    private const string ROOT_KEY = "root";

    private const int DOWNLOAD_BUFFER_SIZE = 64 * 1024;

    private static ConfigFileManager instance_ = null;

    //登出后回到登录，还没有重新加载配置
    public bool isLoginOut = false;

    //上次同步保存的md5：配置名 -> md5
    private Dictionary<string, string> savedMD5_ = new Dictionary<string, string>();

    //这次同步服务器的列表
    private JsonValue serverList_ = null;
    private Dictionary<string, ConfigFileItem> serverItems_ = new Dictionary<string, ConfigFileItem>();

    private bool isError_ = false;

    public static ConfigFileManager GetInstance()
    {
        if (instance_ == null)
        {
            instance_ = new ConfigFileManager();
        }
        return instance_;
    }

    /// <summary>
    /// Drops the state of any earlier sync and rereads the saved list.
    /// </summary>
    public void Init()
    {
        isError_ = false;
        serverList_ = null;
        serverItems_.Clear();
        UpdateConfigMD5();
    }

    /// <summary>
    /// Rereads the md5 of every table in the list saved by the last sync. A list that was removed
    /// leaves only the shipped tables known, so every other table is downloaded again.
    /// </summary>
    public void UpdateConfigMD5()
    {
        savedMD5_.Clear();
        JToken saved = DorberioDataManager.GetInstance().LoadExteralConfig<JToken>(CONFIG_FILE_NAME);
        if (saved == null)
        {
            return;
        }
        JsonValue list = JsonUtility.ToObject(saved.ToString()).Get(ROOT_KEY);
        for (int i = 0; i < list.GetLength(); i++)
        {
            ConfigFileItem item = new ConfigFileItem();
            item.Init(list.Get(i));
            savedMD5_[item.GetConfigId()] = item.GetMD5();
        }
    }

    /// <summary>
    /// Names of the tables in the server's list whose md5 differs from the client's.
    /// </summary>
    public List<string> GetDownloadList(JsonValue serverInfo)
    {
        isError_ = false;
        serverList_ = serverInfo;
        serverItems_.Clear();

        List<string> downloadList = new List<string>();
        JsonValue list = serverInfo.Get(ROOT_KEY);
        for (int i = 0; i < list.GetLength(); i++)
        {
            ConfigFileItem item = new ConfigFileItem();
            item.Init(list.Get(i));
            string configId = item.GetConfigId();
            if (string.IsNullOrEmpty(configId))
            {
                continue;
            }
            serverItems_[configId] = item;
            if (!string.Equals(GetLocalMD5(configId), item.GetMD5(), StringComparison.OrdinalIgnoreCase))
            {
                downloadList.Add(configId);
            }
        }
        BJDebug.Log("[ConfigFileManager] configs to download: " + downloadList.Count);
        return downloadList;
    }

    /// <summary>
    /// Downloads one table of the server's list into the Config folder. A failed request, or
    /// content whose md5 is not the listed one, removes the file and sets the error.
    /// </summary>
    public IEnumerator DownLoadConfigFile(string configId)
    {
        ConfigFileItem item;
        if (!serverItems_.TryGetValue(configId, out item) || string.IsNullOrEmpty(item.GetUrl()))
        {
            BJDebug.Log("[ConfigFileManager] no address for config " + configId);
            isError_ = true;
            yield break;
        }

        ConfigFileDownloadHandler handler = new ConfigFileDownloadHandler(new byte[DOWNLOAD_BUFFER_SIZE], configId);
        using (UnityWebRequest www = UnityWebRequest.Get(item.GetUrl()))
        {
            www.downloadHandler = handler;
            yield return www.Send();

            if (www.isError)
            {
                BJDebug.Log("[ConfigFileManager] download " + configId + " failed: " + www.error);
                handler.Cancel();
                isError_ = true;
                yield break;
            }
        }

        string md5 = DorberioDataManager.GetInstance().GetExternalConfigMD5(configId);
        if (!string.Equals(md5, item.GetMD5(), StringComparison.OrdinalIgnoreCase))
        {
            BJDebug.Log("[ConfigFileManager] config " + configId + " md5 " + md5 + " is not " + item.GetMD5());
            DorberioDataManager.GetInstance().RemoveConfig(configId);
            isError_ = true;
        }
    }

    public bool IsError()
    {
        return isError_;
    }

    /// <summary>
    /// Saves the server's list as the synced one, so the next sync downloads only what changed.
    /// </summary>
    public void FinishSyncConfigs()
    {
        if (serverList_ == null || serverList_.IsNull())
        {
            return;
        }
        DorberioDataManager.GetInstance().WriteConfig(CONFIG_FILE_NAME, JToken.Parse(JsonUtility.ToString(serverList_)));
        UpdateConfigMD5();
    }

    /// <summary>
    /// The md5 the client holds for a table: the one saved by the last sync, or the md5 of the
    /// shipped table, or empty when the client has neither.
    /// </summary>
    private string GetLocalMD5(string configId)
    {
        string md5;
        if (savedMD5_.TryGetValue(configId, out md5) && !string.IsNullOrEmpty(md5))
        {
            return md5;
        }
        TextAsset asset = Resources.Load("Config/" + configId) as TextAsset;
        if (asset == null || string.IsNullOrEmpty(asset.text))
        {
            return string.Empty;
        }
        using (MD5 hasher = MD5.Create())
        {
            byte[] hash = hasher.ComputeHash(Encoding.UTF8.GetBytes(asset.text));
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
        }
    }
}
