/*
 * Holds a flat, ordered list of key=value text pairs, with typed readers and writers over it. A
 * static loader fills the list and records the path it read. LoadByFullPath reads from disk, and
 * Load reaches it through GetCfgDirPath. LoadSysCfg reads through UnityEngine.WWW from
 * GetAppDirPath. Both parse each line at its first '='. Set edits the list only in memory, and
 * Save writes every pair back as "key=value" lines. IsFileExist turns true only when a loader
 * actually read its source, and Clear depends on it.
 */
using UnityEngine;
using System.Collections.Generic;

public class IniFile
{
    /// <summary>
    /// One pair. When it comes from a loader, both halves are already trimmed.
    /// </summary>
    private class IniKV
    {
        public string key;

        public string value;

        public IniKV()
        {
        }

        public IniKV(string k, string v)
        {
            this.key = k;
            this.value = v;
        }
    }

    private const string m_strSDCardPath = "/sdcard/";

    /// <summary>
    /// Path recorded by the loader. Save() and Clear() write to it, so an instance from new
    /// IniFile() has none until a loader sets it.
    /// </summary>
    private string m_path;

    /// <summary>
    /// Set only by a loader after reading its source. Clear does nothing to the file or list while
    /// this is false.
    /// </summary>
    public bool IsFileExist;

    /// <summary>
    /// Pairs in load or insertion order. Duplicate keys read from a file are all kept.
    /// </summary>
    private List<IniFile.IniKV> m_kvList = new List<IniFile.IniKV>();

    /// <summary>
    /// Linear search that returns the value of the first pair whose key matches exactly
    /// (case-sensitive), or null when no key matches. A present key with an empty value returns "",
    /// not null.
    /// </summary>
    public string Get(string key)
    {
        for (int i = 0; i < this.m_kvList.Count; i++)
        {
            if (this.m_kvList[i].key == key)
            {
                return this.m_kvList[i].value;
            }
        }
        return null;
    }

    /// <summary>
    /// Same first-match search, but an absent key yields def. A present key with an empty value
    /// still returns "".
    /// </summary>
    public string Get(string key, string def)
    {
        for (int i = 0; i < this.m_kvList.Count; i++)
        {
            if (this.m_kvList[i].key == key)
            {
                return this.m_kvList[i].value;
            }
        }
        return def;
    }

    public int GetInt(string key)
    {
        return this.GetInt(key, 0);
    }

    /// <summary>
    /// A missing or empty value gives def. Any other text goes to Convert.ToInt32, so "12" yields
    /// 12, and "abc" throws FormatException. Each Get call here is a full scan of the list.
    /// </summary>
    public int GetInt(string key, int def)
    {
        if (this.Get(key) == null || this.Get(key) == string.Empty)
        {
            return def;
        }
        return System.Convert.ToInt32(this.Get(key));
    }

    public bool GetBool(string key)
    {
        return this.GetBool(key, false);
    }

    public bool GetBool(string key, bool def)
    {
        // As in GetInt, an empty string is treated as missing. Convert.ToBoolean accepts only
        // "True" or "False" in any case and throws on anything else.
        if (this.Get(key) == null || this.Get(key) == string.Empty)
        {
            return def;
        }
        return System.Convert.ToBoolean(this.Get(key));
    }

    /// <summary>
    /// Null is stored as "". Every existing pair with this key is updated, not just the first. A
    /// new pair is appended at the end only when none matched, so new keys come last in a saved
    /// file.
    /// </summary>
    public void Set(string key, string value)
    {
        if (value == null)
        {
            value = string.Empty;
        }
        bool flag = false;
        for (int i = 0; i < this.m_kvList.Count; i++)
        {
            if (this.m_kvList[i].key == key)
            {
                this.m_kvList[i].value = value;
                flag = true;
            }
        }
        if (!flag)
        {
            IniFile.IniKV iniKV = new IniFile.IniKV(key, value);
            this.m_kvList.Add(iniKV);
        }
    }

    /// <summary>
    /// Numbers and bools go through Convert.ToString, which uses the current culture for a double.
    /// Bools become "True" or "False", which GetBool reads back.
    /// </summary>
    public void Set(string key, double value)
    {
        this.Set(key, System.Convert.ToString(value));
    }

    public void Set(string key, int value)
    {
        this.Set(key, System.Convert.ToString(value));
    }

    public void Set(string key, bool value)
    {
        this.Set(key, System.Convert.ToString(value));
    }

    /// <summary>
    /// Creates the missing directory, then overwrites the loader's path with one "key=value" line
    /// per pair, in list order.
    /// </summary>
    public void Save()
    {
        System.IO.FileInfo fileInfo = new System.IO.FileInfo(this.m_path);
        if (!fileInfo.Directory.Exists)
        {
            fileInfo.Directory.Create();
        }
        System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(this.m_path);
        for (int i = 0; i < this.m_kvList.Count; i++)
        {
            streamWriter.WriteLine("{0}={1}", this.m_kvList[i].key, this.m_kvList[i].value);
        }
        streamWriter.Close();
    }

    /// <summary>
    /// Same output as Save(), but m_path is left unchanged, so a later Save() still targets the
    /// loaded path.
    /// </summary>
    public void Save(string path)
    {
        System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
        if (!fileInfo.Directory.Exists)
        {
            fileInfo.Directory.Create();
        }
        System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(path);
        for (int i = 0; i < this.m_kvList.Count; i++)
        {
            streamWriter.WriteLine("{0}={1}", this.m_kvList[i].key, this.m_kvList[i].value);
        }
        streamWriter.Close();
    }

    /// <summary>
    /// Opening with FileMode.Create truncates the file to zero length, and the in-memory list is
    /// emptied too. When IsFileExist is false, only a log line is written.
    /// </summary>
    public void Clear()
    {
        if (this.IsFileExist)
        {
            System.IO.FileStream fileStream = new System.IO.FileStream(this.m_path, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            fileStream.Close();
            this.m_kvList.Clear();
        }
        else
        {
            Debug.Log("Error,File doesn't exist!");
        }
    }

    /// <summary>
    /// Resolves relativePath under GetCfgDirPath, so "a/b.ini" becomes "&lt;cfg dir&gt;/a/b.ini",
    /// then reads it from disk.
    /// </summary>
    public static IniFile Load(string relativePath)
    {
        string fullPath = string.Format("{0}/{1}", IniFile.GetCfgDirPath(), relativePath);
        return IniFile.LoadByFullPath(fullPath);
    }

    /// <summary>
    /// Reads through UnityEngine.WWW from the URL built by GetAppDirPath. On a request error, the
    /// returned instance is empty with IsFileExist false, but it still carries the URL as its path.
    /// </summary>
    public static IniFile LoadSysCfg(string fileName)
    {
        string url = string.Empty;
        url = string.Format("{0}/{1}", IniFile.GetAppDirPath(), fileName);
        IniFile iniFile = new IniFile();
        iniFile.m_path = url;
        UnityEngine.WWW wWW = new UnityEngine.WWW(url);
        // Spins on the calling thread until the request reports done; no frame passes in between.
        while (!wWW.isDone)
        {
        }
        if (wWW.error != null)
        {
            Debug.Log("www.error " + wWW.error);
            return iniFile;
        }
        iniFile.IsFileExist = true;
        string text = wWW.text;
        // Splits on '\n' only. A trailing '\r' from CRLF text is removed later by Trim.
        char[] separator = new char[]
        {
            '\n'
        };
        string[] array = text.Split(separator);
        string[] array2 = array;
        for (int i = 0; i < array2.Length; i++)
        {
            string text2 = array2[i];
            // The key is the text before the first '=', and the value is everything after it, so
            // "a=b=c" gives key "a" and value "b=c". Lines without '=', such as blank lines or
            // section headers, are dropped.
            int num = text2.IndexOf('=');
            if (num != -1)
            {
                string text3 = text2.Substring(0, num);
                string text4 = text2.Substring(num + 1);
                try
                {
                    text3 = text3.Trim();
                    text4 = text4.Trim();
                    IniFile.IniKV value = new IniFile.IniKV(text3, text4);
                    iniFile.m_kvList.Add(value);
                }
                catch (System.ArgumentException ex)
                {
                    Debug.LogWarning("inifile key : " + text3 + " ex : " + ex.ToString());
                }
            }
        }
        return iniFile;
    }

    /// <summary>
    /// Returns an empty instance with IsFileExist false when the directory or the file is absent.
    /// Otherwise it reads line by line with the same first-'=' parsing and trimming as LoadSysCfg.
    /// </summary>
    public static IniFile LoadByFullPath(string fullPath)
    {
        IniFile iniFile = new IniFile();
        iniFile.m_path = fullPath;
        System.IO.FileInfo fileInfo = null;
        try
        {
            fileInfo = new System.IO.FileInfo(fullPath);
        }
        catch (System.Exception ex)
        {
            Debug.Log("Load" + ex.ToString());
        }
        if (!fileInfo.Directory.Exists)
        {
            return iniFile;
        }
        if (!fileInfo.Exists)
        {
            return iniFile;
        }
        iniFile.IsFileExist = true;
        System.IO.StreamReader streamReader = System.IO.File.OpenText(fullPath);
        while (!streamReader.EndOfStream)
        {
            string value = streamReader.ReadLine();
            int num = value.IndexOf('=');
            if (num != -1)
            {
                string text = value.Substring(0, num);
                string text2 = value.Substring(num + 1);
                try
                {
                    text = text.Trim();
                    text2 = text2.Trim();
                    IniFile.IniKV value2 = new IniFile.IniKV(text, text2);
                    iniFile.m_kvList.Add(value2);
                }
                catch (System.ArgumentException ex2)
                {
                    Debug.LogWarning("inifile key : " + text + " ex : " + ex2.ToString());
                }
            }
        }
        streamReader.Close();
        return iniFile;
    }

    /// <summary>
    /// On Android, iPhone and WP8 players this is persistentDataPath. Elsewhere it is dataPath with
    /// every "/Assets" occurrence removed, which in the editor is the project folder.
    /// </summary>
    public static string GetCfgDirPath()
    {
        string text = UnityEngine.Application.dataPath;
        text = text.Replace("/Assets", string.Empty);
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
        {
            text = UnityEngine.Application.persistentDataPath;
        }
        else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
        {
            text = UnityEngine.Application.persistentDataPath;
        }
        else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WP8Player)
        {
            text = UnityEngine.Application.persistentDataPath;
        }
        return text;
    }

    public static string GetStreamingWWWAssetPath(string sourcefilename)
    {
        string result = string.Empty;
        result = "jar:file://" + UnityEngine.Application.dataPath + "!/assets/" + sourcefilename;
        return result;
    }

    /// <summary>
    /// The returned value is always the jar URL form, with no trailing slash; LoadSysCfg appends
    /// "/" and the file name.
    /// </summary>
    public static string GetAppDirPath()
    {
        string result = UnityEngine.Application.dataPath + "/StreamingAssets";
        result = "jar:file://" + UnityEngine.Application.dataPath + "!/assets";
        return result;
    }
}
