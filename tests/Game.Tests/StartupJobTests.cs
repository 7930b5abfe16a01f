/*
 * Tests of game startup: each test runs GameHost.StartToLogin into the login scene, changes saved
 * session data or files, calls it again with true, and checks what that second start read or
 * cleared.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartupJobTests
{
    private static string SavedConfig()
    {
        // The saved config file that the version check is expected to delete; it sits under
        // Application.persistentDataPath.
        return Path.Combine(Application.persistentDataPath, "Config", "GameConfigPlots.json");
    }

    [Fact]
    public void StartRunsToTheLoginSceneAndSavesTheVersion()
    {
        GameHost.StartToLogin();

        Assert.Equal(HTSceneManager.sceneLogin, SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find("SystemStartup"));
        Assert.False(GameManager.GetInstance().IsModelFinished());
        Assert.True(GamePlatform.GetInstance().IsInitSDK());
        // The managers the first scene holds on the GameManager object, kept across scenes.
        Assert.True(RuneManager.instance && TipManager.GetInstance() && HttpManager.Instance);

        GameHost.StartToLogin(true);
        Assert.Equal(PlatformMetaData.Instance.versionCode, SessionManager.GetInstance().GetConfigVersion());
    }

    [Fact]
    public void SavedConfigsAreClearedOnlyWhenTheVersionChanges()
    {
        GameHost.StartToLogin();
        // The Config folder may not exist yet, and File.WriteAllText throws if the directory is
        // missing.
        Directory.CreateDirectory(Path.GetDirectoryName(SavedConfig()));
        File.WriteAllText(SavedConfig(), "{\"root\":[]}");

        // The first start already stored the current versionCode, so the versions match and the
        // file stays.
        GameHost.StartToLogin(true);
        Assert.True(File.Exists(SavedConfig()));

        // Saving versionCode minus 1 forces a mismatch, and Save persists it before the restart
        // reads it.
        SessionManager.GetInstance().SetConfigVersion(PlatformMetaData.Instance.versionCode - 1);
        SessionManager.GetInstance().Save();
        GameHost.StartToLogin(true);
        Assert.False(File.Exists(SavedConfig()));
        Assert.Equal(PlatformMetaData.Instance.versionCode, SessionManager.GetInstance().GetConfigVersion());
    }

    [Fact]
    public void SavedSoundSettingsAndLanguageFileAreReadAtStart()
    {
        GameHost.StartToLogin();
        Assert.False(Audio2DManager.instance.muteBGM);
        // Only music is turned off, so the muteSound check below shows the two settings are read
        // separately.
        SessionManager.GetInstance().SetMusicOn(false);
        SessionManager.GetInstance().Save();
        JsonValue language = JsonValue.Object();
        language.Add("language", "_tw");
        BJUtility.WriteJsonToFile(language, "LanguageName");

        GameHost.StartToLogin(true);
        Assert.True(Audio2DManager.instance.muteBGM);
        Assert.False(Audio2DManager.instance.muteSound);
        Assert.Equal("_tw", LanguageManager.GetInstance().GetLanguageSuffix());
    }
}
