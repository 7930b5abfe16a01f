/*
 * Drives the settings and system panels the way a player would. Each test calls
 * GameHost.StartToLogin or ChallengeJobTests.Login, authors the panel prefab it needs, then clicks
 * through NGUI listeners. Saved settings (language, music, sound) are checked by restarting with
 * keepSaved: true. Server-backed actions (reset, rename) are checked against the server's player
 * record, and those tests always log out in finally.
 */
using System;
using UnityEngine;
using Xunit;

public class SettingsJobTests
{
    static void Click(GameObject button)
    {
        // Invokes the listener's onClick delegate directly, with no collider or raycast involved.
        // A button with no onClick assigned throws NullReferenceException here.
        UIEventListener.Get(button).onClick(button);
    }

    /// <summary>The language panel opened, the language shown as display chosen and confirmed.</summary>
    static void ChooseLanguage(string display)
    {
        LanguageSettingPanelController prefab = GameHost.AuthorPanel<LanguageSettingPanelController>("GuiPrefab/Setting/Panel_Language");
        // The check keeps a second ChooseLanguage call in the same test from adding a second
        // LanguageSettingItem or UIToggle to the same template.
        if (prefab.mLanguageItem.GetComponent<LanguageSettingItem>() == null)
        {
            var item = prefab.mLanguageItem.AddComponent<LanguageSettingItem>();
            GameHost.Fill(item, 0, true);
            item.mToggle.AddComponent<UIToggle>();
        }

        LanguageSettingPanelController panel = LanguageSettingPanelController.Create();
        LanguageSettingItem[] items = panel.mGrid.GetComponentsInChildren<LanguageSettingItem>();
        // Exactly two languages are expected. Array.Find below returns null when no label equals
        // display exactly, and reading mToggleBtn on that null throws.
        Assert.Equal(2, items.Length);
        Click(Array.Find(items, i => i.mLanguageLab.text == display).mToggleBtn);
        Click(panel.mConfirmBtn);
    }

    [Fact]
    public void TheChosenLanguageIsAppliedAndKeptForTheNextLaunch()
    {
        GameHost.StartToLogin();
        // Before any choice the default language's text is shown for confirm_lab.
        Assert.Equal("確定", LanguageManager.GetInstance().GetText("confirm_lab"));
        ChooseLanguage("English");
        Assert.Equal("Confirm", LanguageManager.GetInstance().GetText("confirm_lab"));

        // This restart keeps saved data, so English here must come from what the choice stored,
        // not from memory.
        GameHost.StartToLogin(keepSaved: true);
        Assert.True(LanguageManager.GetInstance().IsEnglish);
        Assert.Equal("Confirm", LanguageManager.GetInstance().GetText("confirm_lab"));
    }

    [Fact]
    public void MusicAndSoundSwitchesMuteAtOnceAndStayOffAtTheNextLaunch()
    {
        GameHost.StartToLogin();
        GameHost.AuthorPanel<SettingPanelController>("GuiPrefab/Setting/Panel_Setting");
        SettingPanelController panel = SettingPanelController.Create();
        // mMusicSprite being active marks music as on. After the two clicks it is hidden and both
        // mute flags are set at once, with no restart.
        Assert.True(panel.mMusicSprite.activeSelf);
        Click(panel.mMusic);
        Click(panel.mEffect);
        Assert.False(panel.mMusicSprite.activeSelf);
        Assert.True(Audio2DManager.instance.muteBGM);
        Assert.True(Audio2DManager.instance.muteSound);

        GameHost.StartToLogin(keepSaved: true);
        // After the restart the stored music setting reads off, and the audio manager mutes both
        // channels from it.
        Assert.False(SessionManager.GetInstance().GetIsMusicOn());
        Assert.True(Audio2DManager.instance.muteBGM);
        Assert.True(Audio2DManager.instance.muteSound);
    }

    [Fact]
    public void TheResetButtonShowsOnlyOnceTheConfirmationWordIsTyped()
    {
        GameHost.StartToLogin();
        ResetPanelController prefab = GameHost.AuthorPanel<ResetPanelController>("GuiPrefab/Setting/Panel_Reset");
        // The label is linked on the prefab before Create, so every panel made from it has its
        // input label set.
        prefab.mUIInput.label = prefab.mInputValue;
        ResetPanelController panel = ResetPanelController.Create();
        Assert.False(panel.mConfirmBtn.activeSelf);
        // Traced: "ye" keeps the button hidden, "YES" shows it (so case is ignored), and "yes "
        // hides it again (so a trailing space is not trimmed).
        panel.mUIInput.value = "ye";
        Assert.False(panel.mConfirmBtn.activeSelf);
        panel.mUIInput.value = "YES";
        Assert.True(panel.mConfirmBtn.activeSelf);
        panel.mUIInput.value = "yes ";
        Assert.False(panel.mConfirmBtn.activeSelf);
    }

    [Fact]
    public void TheEnglishPanelOffersTheWayBackToTraditionalChinese()
    {
        GameHost.StartToLogin();
        ChooseLanguage("English");
        Assert.Equal("Confirm", LanguageManager.GetInstance().GetText("confirm_lab"));
        ChooseLanguage("繁體中文");
        // Choosing the Traditional Chinese entry from the English panel switches the suffix to _tw
        // and restores the default text.
        Assert.Equal("_tw", LanguageManager.GetInstance().GetLanguageSuffix());
        Assert.Equal("確定", LanguageManager.GetInstance().GetText("confirm_lab"));
    }

    /// <summary>
    /// A panel that closes the one under it spares the base panel it opens over, but ends an
    /// ordinary panel open alone beneath it.
    /// </summary>
    [Fact]
    public void APanelThatClosesTheOneUnderItSparesOnlyTheBasePanel()
    {
        GameHost.StartToLogin();
        GameHost.AuthorPrefab<UIPanel>("GuiPrefab/Setting/Panel_Setting");
        GameHost.AuthorPanel<SettingPanelController>("GuiPrefab/Setting/Panel_Setting");
        // Each panel is built inactive with its flags set before it is activated, so the
        // components read isBasePanel and isCloseUnderPanel as soon as they wake.
        Func<bool, bool, UIComponent> open = (isBase, closesUnder) =>
        {
            var go = new GameObject(isBase ? "BasePanel" : "Panel");
            go.SetActive(false);
            go.AddComponent<UIPanel>();
            UIComponent panel = go.AddComponent<UIComponent>();
            panel.isBasePanel = isBase;
            panel.isCloseUnderPanel = closesUnder;
            go.SetActive(true);
            return panel;
        };

        UIComponent settings = SettingPanelController.Create().GetComponent<UIComponent>();
        open(false, true);
        // Closing happens over frames: three frames let the ordinary panel under the new one
        // close.
        EngineLoop.RunFrames(3);
        Assert.True(settings.IsClose());

        // Clears the first case's panels, so the second case has only the base panel beneath the
        // closing panel.
        UIManager.GetInstance().CloseAllUI();
        UIComponent basePanel = open(true, false);
        open(false, true);
        EngineLoop.RunFrames(3);
        Assert.False(basePanel.IsClose());
        // The spared panel is still the one UIManager records as its base panel.
        Assert.Same(basePanel, UIManager.GetInstance().mBasePanel);
    }

    /// <summary>
    /// Two confirmation dialogs open at once each keep their own action: confirming the first runs
    /// the first's action, and the second still runs its own.
    /// </summary>
    [Fact]
    public void TwoOpenConfirmationDialogsEachRunTheirOwnAction()
    {
        GameHost.StartToLogin();
        SceneContent.AuthorDialogPrefab();
        var confirmed = new System.Collections.Generic.List<string>();
        GameObject first = BasicWidgetFactory.GetInstance().CreateConfirmDlg(go => confirmed.Add("first"), null, "First?");
        GameObject second = BasicWidgetFactory.GetInstance().CreateConfirmDlg(go => confirmed.Add("second"), null, "Second?");

        SceneContent.Click(first.GetComponent<ConfirmDlg>().mConfirmBtn);
        Assert.Equal(new[] { "first" }, confirmed);
        SceneContent.Click(second.GetComponent<ConfirmDlg>().mConfirmBtn);
        Assert.Equal(new[] { "first", "second" }, confirmed);
    }

    static ConfirmDlg Dialog()
    {
        // Unity names instantiated copies with "(Clone)", and GameObject.Find only returns active
        // objects, so this is null while no dialog is showing.
        GameObject dialog = GameObject.Find("panel_ConfirmDlg(Clone)");
        return dialog == null ? null : dialog.GetComponent<ConfirmDlg>();
    }

    [Fact]
    public void AResetMakesThePlayerNewOnTheServerAndAtTheNextLogin()
    {
        GameServer.Server server = ChallengeJobTests.Login(p => p.bag[GameServer.Player.EXP] = 1000);
        try
        {
            // 1000 exp puts the player at level 5, so the reset has progress to remove.
            Assert.Equal(5, PlayerInfo.GetInstance().GetLevel());
            SceneContent.AuthorDialogPrefab();
            ResetPanelController prefab = GameHost.AuthorPanel<ResetPanelController>("GuiPrefab/Setting/Panel_Reset");
            prefab.mUIInput.label = prefab.mInputValue;
            ResetPanelController panel = ResetPanelController.Create();
            panel.mUIInput.value = "yes";
            bool loggedOut = false;
            EventNotificationCenter.GetInstance().AddListener("logout", () => loggedOut = true);
            // The reset takes three steps: the panel's confirm, a confirmation dialog, and then
            // waiting for the dialog whose text is the localized reset_success before confirming
            // it.
            Click(panel.mConfirmBtn);
            SceneContent.Click(Dialog().mConfirmBtn);
            string done = LanguageManager.GetInstance().GetText("reset_success");
            GameHost.RunUntil(() => Dialog() != null && Dialog().mContent.text == done);
            SceneContent.Click(Dialog().mConfirmBtn);
            GameServer.Player fresh = server.players["p1"];
            // The server's record for p1 is now a new player: the same login id, no exp, and the
            // starting coins.
            Assert.Equal("jc", fresh.loginId);
            Assert.Equal(0, fresh.Count(GameServer.Player.EXP));
            Assert.Equal(GameServer.Handlers.START_COIN, fresh.Count(GameServer.Player.COIN));

            // The reset ends in the logout; the next login loads the configs and the player's data again.
            GameHost.RunUntil(() => loggedOut && !HTSceneManager.GetInstance().IsLoadingScene());
            // Performs the next login by hand: reload the configs, call the login handler, and
            // broadcast its profile as fetch_player_info.
            GameHost.LoadConfigs();
            Newtonsoft.Json.Linq.JObject reply = server.handlers[20002](null, new Newtonsoft.Json.Linq.JObject { ["loginId"] = "jc", ["areaId"] = 0 });
            EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse(reply["gameProfile"].ToString()));
            Assert.Equal(1, PlayerInfo.GetInstance().GetLevel());
            Assert.Equal(GameServer.Handlers.START_COIN, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        }
        finally
        {
            ChallengeJobTests.Logout(server);
        }
    }

    [Fact]
    public void APlayerLevelsUpToTheLevelTheLastFeatureOpensAt()
    {
        GameServer.Server server = ChallengeJobTests.Login();
        try
        {
            // open is the highest of deathOpenLevel and the four fixed buildings' openLevel_. For
            // example, 8 with buildings at 3, 10, 6 and 12 gives 12.
            int open = GlobalConfig.GetInstance().deathOpenLevel;
            foreach (FixBuildingType type in new[] { FixBuildingType.Gate, FixBuildingType.Challenge, FixBuildingType.Tricky, FixBuildingType.MedicalMatch })
            {
                open = Math.Max(open, BuildingManager.GetInstance().GetFixBuilding(type).openLevel_);
            }
            // GetTotalExpByLevel(open) is granted as a single reward through ProcessCurrency, and
            // that must land exactly on that level.
            int exp = PlayerInfo.GetInstance().GetTotalExpByLevel(open);
            KnapsackManager.GetInstance().ProcessCurrency(JsonValue.Parse("{\"rewardInfo\":[{\"type\":100003,\"num\":" + exp + "}]}"));
            Assert.Equal(open, PlayerInfo.GetInstance().GetLevel());
        }
        finally
        {
            ChallengeJobTests.Logout(server);
        }
    }
    /// <summary>
    /// Past the guide a new hospital name costs its diamonds on both sides and is the server's too;
    /// one the server finds unaffordable keeps the old name.
    /// </summary>
    [Fact]
    public void TheHospitalIsRenamedForItsDiamondsAndAnUnaffordableNameIsRefused()
    {
        GameServer.Server server = ChallengeJobTests.Login(p =>
        {
            // 25 diamonds and guides 1, 2 and 3 marked ended put the player past the guide.
            p.Add(GameServer.Player.DIAMOND, 25);
            foreach (int id in new[] { 1, 2, 3 })
            {
                GameServer.GuideHandlers.guides.GetOrCreateValue(p).Add(new Newtonsoft.Json.Linq.JObject { ["guideId"] = id, ["guideIsEnd"] = 1 });
            }
        });
        try
        {
            GameServer.Player player = server.players["p1"];
            SceneContent.AuthorDialogPrefab();
            HospitalNameController prefab = GameHost.AuthorPanel<HospitalNameController>("GuiPrefab/Panel_HospitalName");
            // Adds the sprite and collider only when the prefab lacks a collider, so a reused
            // prefab is not given duplicates.
            if (prefab.mConfirmBtn.GetComponent<BoxCollider>() == null)
            {
                prefab.mConfirmBtn.AddComponent<UISprite>();
                prefab.mConfirmBtn.AddComponent<BoxCollider>();
            }
            Action<string> rename = name =>
            {
                HospitalNameController panel = HospitalNameController.Create();
                panel.mNameValue.value = name;
                Click(panel.mConfirmBtn);
                // The rename is confirmed with the dialog's buy button, not its plain confirm
                // button.
                Click(UIManager.GetInstance().GetUIAnchor().GetComponentInChildren<ConfirmDlg>().mBuyItemBtn);
            };

            rename("Clinic One");
            GameHost.RunUntil(() => PlayerInfo.GetInstance().GetName() == "Clinic One", 20000);
            Assert.Equal("Clinic One", player.name);
            // Client and server both end at 15 diamonds, so the rename charged both sides the same
            // amount.
            Assert.Equal(15, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
            Assert.Equal(15, player.Count(GameServer.Player.DIAMOND));

            // Diamonds spent elsewhere: the server refuses the next name.
            player.Add(GameServer.Player.DIAMOND, -10);
            rename("Clinic Two");
            // Lets the refused request's reply and any dialog settle before the checks.
            StaffJobTests.Settle();
            Assert.Equal("Clinic One", PlayerInfo.GetInstance().GetName());
            Assert.Equal("Clinic One", player.name);
            // The client still shows 15 diamonds: the server's deduction was never sent to it, and
            // the refused name charged nothing.
            Assert.Equal(15, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));
        }
        finally
        {
            ChallengeJobTests.Logout(server);
        }
    }
}
