/*
 * Login scene definition that loads directly, without the loading scene. Module data is prepared
 * for unloading before the switch and unloaded once the scene is loaded. The model-finished flag
 * is cleared so background handling stops touching the socket.
 */
using UnityEngine;
using VirtualHospitalManagerSystem;

public class LoginScene : HTScene
{
    public LoginScene() { }

    public override void Init()
    {
        // true makes HTSceneManager load this scene directly and asynchronously.
        base.Init(HTSceneManager.sceneLogin, true);
    }

    public override void OnPreLoad()
    {
        base.OnPreLoad();

        GameModuleManager.GetInstance().PreUnLoad();
    }

    public override void OnPostLoad(HTScene lastScene)
    {
        base.OnPostLoad(lastScene);

        GameModuleManager.GetInstance().UnLoad();

        GameManager.GetInstance().SetIsModelFinished(false);
    }

    public override void OnPreUnLoad(HTScene nextScene)
    {
        base.OnPreUnLoad(nextScene);
    }

    public override void OnPostUnLoad()
    {
        base.OnPostUnLoad();
    }
}
