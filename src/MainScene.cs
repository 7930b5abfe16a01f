/*
 * Main game scene definition that loads directly. After loading, it sets a global shader value and
 * marks the model finished. That flag is what lets HTSceneManager's background handling run its
 * socket and restore steps.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainScene : HTScene
{
    private bool mIsStartGame;

    private List<string> openListWhenLoad = new List<string>();
    public MainScene() 
    {
        // The parameterless constructor leaves the start-game flag false.
        mIsStartGame = false;
    }

    public MainScene(bool isStartGame)
    {
        mIsStartGame = isStartGame;
    }

    public override void Init()
    {
        base.Init(HTSceneManager.sceneMain, true);
    }

    public override void OnPreLoad()
    {
        base.OnPreLoad();
        HTScene curScene = HTSceneManager.GetInstance().GetCurSceneBeforeLoad();
    }

    public override void OnPostLoad(HTScene lastScene)
    {
        base.OnPostLoad(lastScene);
        // Sets a global shader integer that every shader reading _IsPositiveRimLight receives
        // after the main scene loads.
        Shader.SetGlobalInt("_IsPositiveRimLight", -1);
        GameManager.GetInstance().SetIsModelFinished(true);
    }

    public override void OnPreUnLoad(HTScene nextScene)
    {
        base.OnPreUnLoad(nextScene);
    }

    public override void OnPostUnLoad()
    {
        base.OnPostUnLoad();
    }

    public void SetOpenPanelAfterLoadScene(List<string> panelList)
    {
        // Stores the caller's list by reference, so later changes the caller makes to that list
        // are seen here.
        openListWhenLoad = panelList;
    }
}
