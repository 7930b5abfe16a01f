/*
 * Keeps two static flags from the app's "system.ini", read and written through IniFile.LoadSysCfg.
 * Both report true until LoadSysCfg has run and found otherwise.
 */
using UnityEngine;
public class SystemConfig
{
    private const string FILE_NAME_SYS = "system.ini";

    private static bool isConfig = true;

    private static bool isGuide = true;

    public static bool IsGuide()
    {
        return SystemConfig.isGuide;
    }

    public static bool IsConfig()
    {
        return SystemConfig.isConfig;
    }

    /// <summary>
    /// A missing "IsGuide" key marks the config as absent and leaves isGuide true. A present but
    /// empty key also yields true, through GetBool's default.
    /// </summary>
    public static void LoadSysCfg()
    {
        IniFile iniPath = SystemConfig.GetIniPath();
        if (iniPath.Get("IsGuide") == null)
        {
            SystemConfig.isConfig = false;
        }
        else
        {
            SystemConfig.isGuide = iniPath.GetBool("IsGuide", true);
        }
    }

    /// <summary>
    /// Reloads the file first, so any other keys it holds are written back along with "IsGuide".
    /// The write goes to the path that IniFile.LoadSysCfg recorded.
    /// </summary>
    public static void SaveSysCfg()
    {
        IniFile iniPath = SystemConfig.GetIniPath();
        iniPath.Set("IsGuide", SystemConfig.isGuide);
        iniPath.Save();
    }

    private static IniFile GetIniPath()
    {
        IniFile iniFile = null;
        iniFile = IniFile.LoadSysCfg("system.ini");
        if (!iniFile.IsFileExist)
        {
            Debug.Log("sdk.ini doesn't exsit!");
        }
        return iniFile;
    }
}
