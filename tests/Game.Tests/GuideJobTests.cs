using System;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 17, the guide: the hard guide's tasks run step by step on the guide panel as the main scene starts
/// them, each finished task told to the server; a step waiting on a game action goes on with that action's
/// reply, and a task waits for its level and its previous task.
/// </summary>
public class GuideJobTests : IDisposable
{
    Server server;

    public void Dispose()
    {
        ChallengeJobTests.Logout(server);
    }

    /// <summary>
    /// The guide panel prefab (an engine asset, not in the project): the overlay, the pointer with its
    /// four arrows and relay button, and the dialog with its text, name and next button.
    /// </summary>
    static void AuthorGuidePanel()
    {
        var prefab = (GameObject)Resources.Load("GuiPrefab/Guide/Panel_Guide");
        if (prefab.GetComponent<GuidePanelController>() != null)
        {
            return;
        }
        prefab.AddComponent<UIPanel>();
        GuidePanelController panel = prefab.AddComponent<GuidePanelController>();
        panel.mSkip = GameHost.Child(prefab, "Skip");
        panel.mBG = GameHost.Child(prefab, "BG");
        GameHost.Child(panel.mBG, "Texture").AddComponent<UITexture>();
        panel.mPanelClick = GameHost.Child(prefab, "PanelClick");
        panel.mClickOffset = GameHost.Child(panel.mPanelClick, "Offset");
        panel.mClickBtn = GameHost.Child(panel.mClickOffset, "ClickBtn");
        panel.mClickBtn.AddComponent<BoxCollider>();
        panel.mClickBtn.AddComponent<UISprite>();
        panel.mArrowPos = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            panel.mArrowPos[i] = GameHost.Child(panel.mClickOffset, "Arrow" + i);
        }
        panel.mPanelDialog = GameHost.Child(prefab, "Dialog");
        panel.mPanelDialog.AddComponent<TweenScale>();
        panel.mContent = GameHost.Child(panel.mPanelDialog, "Content").AddComponent<UILabel>();
        panel.mName = GameHost.Child(panel.mPanelDialog, "Name").AddComponent<UILabel>();
        panel.mDialogIcon = GameHost.Child(panel.mPanelDialog, "Icon").AddComponent<UISprite>();
        panel.mNextBtn = GameHost.Child(panel.mPanelDialog, "Next");
        panel.mPanelAnimParent = GameHost.Child(prefab, "Anim");
    }

    /// <summary>Runs until the guide shows the step with this text (or has ended, for null).</summary>
    static void WaitForStep(string content)
    {
        GameHost.RunUntil(() => content == null
            ? !GuideManager.GetInstance().IsGuiding()
            : GuidePanelController.GetInstance() != null && GuidePanelController.GetInstance().mPanelDialog.activeSelf
                && GuidePanelController.GetInstance().mContent.text == LanguageManager.GetInstance().GetText(content), 3000);
    }

    static void Next()
    {
        SceneContent.Click(GuidePanelController.GetInstance().mNextBtn);
    }

    static JToken Ended(Player player, int guideId)
    {
        foreach (JObject guide in GuideHandlers.guides.GetOrCreateValue(player))
        {
            if ((int)guide["guideId"] == guideId)
            {
                return guide["guideIsEnd"];
            }
        }
        return null;
    }

    [Fact]
    public void TheGuideRunsItsTasksInOrderAndTellsTheServerOfEach()
    {
        server = ChallengeJobTests.Login();
        AuthorGuidePanel();
        Player player = server.players["p1"];
        // Entering the main scene starts the guide.
        GuideManager.GetInstance()._NextTask();
        WaitForStep("guide_1_0");
        Assert.True(GuideManager.GetInstance().IsGuiding());
        Next();
        WaitForStep("guide_1_1");
        Next();

        // Task 2 starts at its own first step.
        WaitForStep("guide_2_0");
        GameHost.RunUntil(() => Ended(player, 1) != null, 3000);
        Assert.Equal(1, (int)Ended(player, 1));
        Next();
        WaitForStep("guide_2_1");
        // This step waits on the game's own action (offline mode switched on, 20013), not on a tap.
        Next();
        EngineLoop.RunFrames(10);
        Assert.Equal(2, GuideManager.GetInstance().GetCureentTask().taskId_);
        OffilineModeManager.GetInstance().SetOpen(true, null);
        WaitForStep(null);

        Assert.Equal(1, (int)Ended(player, 2));
        Assert.True(GuideManager.GetInstance().TaskEnd(2));
        GameHost.RunUntil(() => GuidePanelController.GetInstance() == null);
    }

    [Fact]
    public void AfterAReloginEndedTasksAreSkippedAndALevelUpLeavesTheRunningTaskOn()
    {
        // A first session, ended by the logout.
        server = ChallengeJobTests.Login();
        ChallengeJobTests.Logout(server);

        server = ChallengeJobTests.Login(player => GuideHandlers.guides.GetOrCreateValue(player).Add(
            JObject.Parse("{\"guideId\":1,\"guideStep\":1,\"guideIsEnd\":1}")));
        AuthorGuidePanel();
        GuideManager.GetInstance()._NextTask();
        WaitForStep("guide_2_0");
        // Reaching level 2 (task 3's level) while task 2 runs.
        KnapsackManager.GetInstance().AddItem(KnapsackType.Exp, 100);
        Assert.Equal(2, PlayerInfo.GetInstance().GetLevel());
        EngineLoop.RunFrames(10);
        Assert.True(GuideManager.GetInstance().IsGuiding());
        Assert.Equal(2, GuideManager.GetInstance().GetCureentTask().taskId_);
        Next();
        WaitForStep("guide_2_1");
        OffilineModeManager.GetInstance().SetOpen(true, null);
        WaitForStep("guide_3_0");
    }
}
