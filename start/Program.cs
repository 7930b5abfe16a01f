// The host's part: Unity would load the first scene and run its player loop. The scenes are not
// written, so this builds the first scene's root objects (the start object and the scene-held
// singletons the start path reads through GetInstance), then runs frames and prints the log.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
        BuildFirstScene();
        EngineLoop.RunFrames(frames);
        Console.WriteLine("start: ran " + frames + " frames, scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        return 0;
    }

    /// <summary>
    /// The first scene's root objects. The managers live together on the GameManager object,
    /// which keeps itself across scene loads (DontDestroyOnLoad in GameManager.Awake).
    /// </summary>
    public static GameObject BuildFirstScene()
    {
        GameObject managers = new GameObject("GameManager");
        managers.AddComponent<GameManager>();
        managers.AddComponent<GamePlatform>();
        managers.AddComponent<SessionManager>();
        managers.AddComponent<ApplicationManager>();
        managers.AddComponent<Audio2DManager>();
        managers.AddComponent<HTSceneManager>();
        managers.AddComponent<GameModuleManager>();
        managers.AddComponent<SocketManager>();
        managers.AddComponent<SocketDelayManager>();
        managers.AddComponent<ServerManager>();
        managers.AddComponent<UIManager>();
        managers.AddComponent<KnapsackManager>();
        managers.AddComponent<PlayerInfo>();
        managers.AddComponent<MessageManager>();
        managers.AddComponent<RuneManager>();
        managers.AddComponent<TipManager>();
        managers.AddComponent<HttpManager>();
        // The holder of the platform SDK's message handlers (keeps itself across scene loads in Awake).
        new GameObject("MobileSDKPlatformMsgHandler").AddComponent<MobileSDKPlatformMsgHandler>();
        new GameObject("SystemStartup").AddComponent<SystemStartup>();
        return managers;
    }
}
