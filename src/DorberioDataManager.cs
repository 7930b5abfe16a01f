using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using System.Text;
using Newtonsoft.Json;
using System;

public class DorberioDataManager
{
	//持久化数据保存用的密钥 固定8位
	private const string CRYPT_KEY = "KEY-HERE";
	
	private const string CRYPT_IV = "IV--HERE";
	
    public static DorberioDataManager instance = new DorberioDataManager();

    private static JsonSerializer serializer = new JsonSerializer();

    private DorberioDataManager() {
        cryptic = new DESCryptoServiceProvider();
        cryptic.Key = Encoding.UTF8.GetBytes(CRYPT_KEY);
        cryptic.IV = Encoding.UTF8.GetBytes(CRYPT_IV);
        cryptic.Mode = CipherMode.CBC;
        cryptic.Padding = PaddingMode.PKCS7;

    }

    // Instance
    public static DorberioDataManager GetInstance() {
        return instance;
    }

	// Cryptic
	private static DESCryptoServiceProvider cryptic;
	
    public DESCryptoServiceProvider GetCryptic()
    {
        return cryptic;
    }

	private const string NORMAL_EXT_FORMAT = "{0}.json";

	private const string CRYPT_EXT_FORMAT = "{0}.bjs";

    private const string SETTING_FOLDER = "Setting/";

    private const string SETTING_FILE_FORMAT = "Setting/{0}";

	private const string CONFIG_FOLDER = "Config/";

    private const string CONFIG_FILE_FORMAT = "Config/{0}";

	private const string BATTLE_LOG_FOLDER = "BattleLog/";
	
	private const string BATTLE_LOG_WRITABLE_FORMAT = "BattleLog/{0}.json";

    private const string DATA_LOG_FOLDER = "DataLog/";

    public const string CONFIG_FINGERPRINT = "_MD5";

    public void RemoveConfigs() {
        string directoryPath = GetWritablePath(CONFIG_FOLDER);

        if (!Directory.Exists(directoryPath)) {
            return;
        }

        DirectoryInfo directory = new DirectoryInfo(directoryPath);
        directory.Delete(true);

        
    }
    public void RemoveDataLogs() {
        string directoryPath = GetWritablePath(DATA_LOG_FOLDER);

        if (Directory.Exists(directoryPath)) {
            DirectoryInfo directory = new DirectoryInfo(directoryPath);
            directory.Delete(true);
        }
    }
    public void RemoveConfig(string configName) {
		string dataDirPath = string.Format(CONFIG_FILE_FORMAT, configName);

        string relativePath = "";
        if (PlatformMetaData.Instance.isDebugMode)
        {
            relativePath = string.Format(NORMAL_EXT_FORMAT, dataDirPath);
        }
        else
        {
            relativePath = string.Format(CRYPT_EXT_FORMAT, dataDirPath);
        }
        RemoveFile(GetWritablePath(relativePath));

        BJDebug.Log("[BJUtility] RemoveConfig: " + configName);
    }

	public T LoadConfig<T>(string configName) {
		T t = LoadData<T>(string.Format(CONFIG_FILE_FORMAT, configName));
		if (null == t)
			BJDebug.Log("[DorberioUtility] LoadConfig: load file fail, config: "+configName);


		return t;
			
	}
    public T LoadExteralConfig<T>(string configName)
    {
        T t = LoadExteralData<T>(string.Format(CONFIG_FILE_FORMAT, configName));

        return t;

    }
    public T LoadAssetsConfig<T>(string configName)
    {
        T t = LoadAssetsData<T>(string.Format(CONFIG_FILE_FORMAT, configName));


        return t;

    }
	/// <summary>
	/// 优先加载外部数据后再加载内部数据
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="filePath"></param>
	/// <returns></returns>
	private T LoadData<T>(string filePath) {
        
		T t = default(T);

        t = LoadExteralData<T>(filePath);

        if (null != t)
        {
		    return t;
        }

        t = LoadAssetsData<T>(filePath);

		return t;
	}

    private T LoadAssetsData<T>(string filePath)
    {
        T t = default(T);
        try {
            TextAsset textAsset = Resources.Load(filePath) as TextAsset;
            if (null == textAsset) {
                BJDebug.Log("[DorberioUtility] could not read the asset data " + filePath);
                return t;
            }


            string json = textAsset.text;

            if (json == null) {
                BJDebug.Log("[DorberioUtility] could not load the asset data " + filePath);
                return t;
            }

            try {
                t = JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception e) {
                BJDebug.Log("[DorberioUtility] could not read the asset data ERROR:" + e.StackTrace);
            }

            if (null == t) {
                BJDebug.Log("[DorberioUtility] could not parse the asset data " + filePath);
            }
        }
        catch (Exception ex) {
            Debug.Log(ex.ToString());
        }

        return t;
    }

	private T LoadExteralData<T>(string filePath) {
		T t = default(T);
        string relativePath = string.Format(PlatformMetaData.Instance.isDebugMode? NORMAL_EXT_FORMAT : CRYPT_EXT_FORMAT, filePath);

        string configPath = GetWritablePath(relativePath);
        if (File.Exists(configPath))//防止找不到
        {
            try
            {
                using (FileStream fStream = File.OpenRead(configPath))
                {
                    if (PlatformMetaData.Instance.isDebugMode)
                    {
                        using (StreamReader reader = new StreamReader(fStream))
                        {
                            using (JsonReader jsonReader = new JsonTextReader(reader))
                            {
                                t = serializer.Deserialize<T>(jsonReader);
                            }
                        }
                    }
                    else
                    {
                        ICryptoTransform fromb64Trans = new FromBase64Transform();
                        ICryptoTransform trans = cryptic.CreateDecryptor();
                        using (CryptoStream fromb64Stream = new CryptoStream(fStream, fromb64Trans, CryptoStreamMode.Read))
                        {
                            using (CryptoStream cyrStream = new CryptoStream(fromb64Stream, trans, CryptoStreamMode.Read))
                            {
                                using (StreamReader reader = new StreamReader(cyrStream))
                                {
                                    using (JsonReader jsonReader = new JsonTextReader(reader))
                                    {
                                        t = serializer.Deserialize<T>(jsonReader);
                                    }
                                }
                            }
                        }
                        trans.Dispose();
                        fromb64Trans.Dispose();
                    }
                }
            }
            catch(Exception ex)
            {
                BJDebug.Log("[DorberioUtility] Load external data " + filePath + " fail");
                BJDebug.Log("[DorberioUtility] Load external data Error:" + ex.ToString());
            }
        }

		return t;
	}
	
	public string GetConfigWritePath(string configName)
	{
		string diagPath = GetWritablePath(CONFIG_FOLDER);

		if (!Directory.Exists(diagPath))
		{
			Directory.CreateDirectory(diagPath);
		}
		string configPath = GetWritablePath(string.Format(PlatformMetaData.Instance.isDebugMode ? NORMAL_EXT_FORMAT : CRYPT_EXT_FORMAT, string.Format(CONFIG_FILE_FORMAT, configName)));

		return configPath;
	}
	
	public void WriteConfig(string configName, object data) {
		string diagPath = GetWritablePath(CONFIG_FOLDER);
		
		if (!Directory.Exists(diagPath))
		{
			Directory.CreateDirectory(diagPath);
		}
		
		WriteData(string.Format(CONFIG_FILE_FORMAT, configName), data);
	}
	
	private void WriteData(string filePath, object data) {
        string configPath = GetWritablePath(string.Format(PlatformMetaData.Instance.isDebugMode ? NORMAL_EXT_FORMAT : CRYPT_EXT_FORMAT, filePath));

        try
        {
            using (FileStream fStream = File.Open(configPath, FileMode.Create))
            {
                if (PlatformMetaData.Instance.isDebugMode)
                {
                    using (StreamWriter writer = new StreamWriter(fStream))
                    {
                        using (JsonWriter jsonWriter = new JsonTextWriter(writer))
                        {
                            serializer.Serialize(jsonWriter, data);
                        }
                    }
                }
                else
                {
                    ICryptoTransform b64trans = new ToBase64Transform();
                    ICryptoTransform trans = cryptic.CreateEncryptor();
                    using (CryptoStream b64Stream = new CryptoStream(fStream, b64trans, CryptoStreamMode.Write))
                    {
                        using (CryptoStream cyrStream = new CryptoStream(b64Stream, trans, CryptoStreamMode.Write))
                        {
                            using (StreamWriter writer = new StreamWriter(cyrStream))
                            {
                                using (JsonWriter jsonWriter = new JsonTextWriter(writer))
                                {
                                    serializer.Serialize(jsonWriter, data);
                                }
                            }
                        }
                    }
                    trans.Dispose();
                    b64trans.Dispose();
                }
            }
        }
        catch (Exception ex)
        {
            BJDebug.Log("[DorberioUtility] Write file fail: " + configPath);
            BJDebug.Log("[DorberioUtility] Write file Error:" + ex.ToString());
            return;
        }
        
    }

    public string GetExternalConfigMD5(string configName)
    {
        string configPath = string.Format(CONFIG_FILE_FORMAT, configName + CONFIG_FINGERPRINT);
        string content = ReadTxtFromExternalFile(configPath);
        if (string.IsNullOrEmpty(content))
        {
            return string.Empty;
        }

        return content;
    }

    public string GetAssetsConfigMD5(string configName)
    {
        string configPath = string.Format(CONFIG_FILE_FORMAT, configName + CONFIG_FINGERPRINT);
        TextAsset textAsset = Resources.Load(configPath) as TextAsset;

        string content = string.Empty;

        if (textAsset != null)
        {
            content = textAsset.text;
        }

        if (string.IsNullOrEmpty(content))
        {
            return string.Empty;
        }

        return content;
    }

    public void WriteConfigFingerprint(string configName, string data)
    {
        string configPath = string.Format(CONFIG_FILE_FORMAT, configName + CONFIG_FINGERPRINT);

        WriteTxtToExternalFile(configPath, data);
    }

    private string ReadTxtFromExternalFile(string fileName)
    {
        bool isEncrypted = false;
        string relativePath = "";
        if (PlatformMetaData.Instance.isDebugMode)
        {
            relativePath = string.Format(NORMAL_EXT_FORMAT, fileName);
        }
        else
        {
            relativePath = string.Format(CRYPT_EXT_FORMAT, fileName);
            isEncrypted = true;
        }

        string txt = ReadFile(GetWritablePath(relativePath));
        if (null == txt)
        {
            return null;
        }
        if (isEncrypted)
            txt = Decrypt(txt);
        
        return txt;
    }

    private void WriteTxtToExternalFile(string fileName, string dataTxt)
    {
        bool isEncrypted = false;
        string relativePath = "";
        if (PlatformMetaData.Instance.isDebugMode)
        {
            relativePath = string.Format(NORMAL_EXT_FORMAT, fileName);
        }
        else
        {
            relativePath = string.Format(CRYPT_EXT_FORMAT, fileName);
            isEncrypted = true;
        }

        if (isEncrypted)
            dataTxt = Encrypt(dataTxt);

        WriteFile(GetWritablePath(relativePath), dataTxt);
    }

    private void RemoveFile(string filePath) {
        try {
            File.Delete(filePath);
        }
        catch (Exception) {
            BJDebug.Log("[DorberioUtility] RemoveFile: fail to remove the file " + filePath);
            return;
        }
    }

    private string ReadFile(string filePath) {
        if (!File.Exists(filePath)) {
            return null;
        }

        string text = string.Empty;

        try {
            text = File.ReadAllText(filePath, Encoding.UTF8);
        }
        catch (Exception) {
            BJDebug.Log("[DorberioUtility] ReadFile: could not read the file " + filePath);
        }
        return text;
    }

    private void WriteFile(string filePath, string text) {
        try {
            string dir = Path.GetDirectoryName(filePath);

            if (!Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }

            File.WriteAllText(filePath, text, Encoding.UTF8);
        }
        catch (Exception) {
            Debug.Log("[BJUtility] WriteFile : could not write the file " + filePath);
            return;
        }
    }

    private void WriteFile(string filePath, byte[] bytes) {
        try {
            string dir = Path.GetDirectoryName(filePath);

            if (!Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }

            File.WriteAllBytes(filePath, bytes);
        }
        catch (Exception) {
            Debug.Log("[BJUtility] WriteFile : could not write the file " + filePath);
            return;
        }
    }

    public string Encrypt(string data) {
        return CryptUtility.DESEncrypt(data,CRYPT_KEY,CRYPT_IV);
    }

    private byte[] Encrypt(byte[] data) {
        return CryptUtility.DESEncrypt(data, CRYPT_KEY, CRYPT_IV);
    }

    public string Decrypt(string data) {
        return CryptUtility.DESDecrypt(data,CRYPT_KEY,CRYPT_IV);
    }

    public static string GetWritablePath(string fileName) {
        string filePath = string.Empty;
		
        string rootPath = Application.persistentDataPath;

        if (string.IsNullOrEmpty(rootPath) || string.IsNullOrEmpty(rootPath.Trim()))
        {
            rootPath = BJAndroidFileUtility.persistentDataPath;
        }
		
        filePath = rootPath + "/" + fileName;

        return filePath;
    }

    /// <summary>
    /// Gets the platform folder.
    /// 对应平台不同的文件夹名，防止资源搜索文件在对应平台找不到文件
    /// </summary>
    /// <returns>The platform folder.</returns>
    public static string GetPlatformFolder() {
        string foler = string.Empty;

        #if UNITY_EDITOR || UNITY_IOS
        foler = "iPhone"+"/";
        #else
        foler = "Android/";
        #endif

        return foler;
    }


    public static string GetWritableWWWPath(string fileName) {
        string filePath = string.Empty;
        filePath = "file://" + Application.persistentDataPath + "/" + fileName;

        return filePath;
    }

    // Get Writable Path for assets
#pragma warning disable 0414
    public static string GetStreamingWWWAssetPath(string sourcefilename) {
        string filePath = string.Empty;
        #if UNITY_EDITOR
        filePath = "file://" + Application.streamingAssetsPath + "/" + sourcefilename;
        #elif UNITY_ANDROID
        filePath = "jar:file://" + Application.dataPath + "!/assets/" + sourcefilename;
        #elif UNITY_IPHONE
        filePath = Application.streamingAssetsPath + "/" + sourcefilename;
        #endif

        return filePath;
    }
    public static string GetStreamingAssetPath(string sourcefilename) {
        string filePath = string.Empty;
		filePath = Application.dataPath + "!assets/" + sourcefilename;
        return filePath;
    }
#pragma warning restore 0414

    public JsonValue LoadBattleLog(string battleName) {
        string battleJson = ReadFile(GetWritablePath(string.Format(BATTLE_LOG_WRITABLE_FORMAT, battleName)));

        if (battleJson == null) {
            return null;
        }

        JsonValue root = ToJsonValue(battleJson);

        if (root == null) {
            BJDebug.Log("[DorberioUtility] LoadJsonConfig: could not parse the json config " + battleName);
            return null;
        }

        return root;
    }

    private JsonValue ToJsonValue(string packet) {
        if (string.IsNullOrEmpty(packet)) {
            return null;
        }

        return JsonUtility.ToObject(packet);
    }

    public void SaveBattleLog(string battleName, JsonValue jsonData) {
        string battleDir = GetWritablePath(BATTLE_LOG_FOLDER);

        if (!Directory.Exists(battleDir)) {
            Directory.CreateDirectory(battleDir);
        }

        WriteFile(GetWritablePath(string.Format(BATTLE_LOG_WRITABLE_FORMAT, battleName)), JsonUtility.ToString(jsonData));

    }

    public void RemoveBattleLog(string battleName) {
        string savePath = GetWritablePath(string.Format(BATTLE_LOG_WRITABLE_FORMAT, battleName));
        RemoveFile(savePath);
    }
}
