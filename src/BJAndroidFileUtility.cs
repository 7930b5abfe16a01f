using System.IO;

/// <summary>
/// Where the game keeps its files when Application.persistentDataPath gives nothing (on a phone:
/// the app's own files folder; on this host: "PersistentData" under the working folder).
/// </summary>
public class BJAndroidFileUtility
{
    public static string persistentDataPath
    {
        get
        {
            string path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
