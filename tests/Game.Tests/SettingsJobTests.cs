using System;
using UnityEngine;
using Xunit;

public class SettingsJobTests
{
    static void Click(GameObject button)
    {
        UIEventListener.Get(button).onClick(button);
    }

    [Fact]
    public void TheChosenLanguageIsAppliedAndKeptForTheNextLaunch()
    {
        GameHost.StartToLogin();
        Assert.Equal("確定", LanguageManager.GetInstance().GetText("confirm_lab"));
        LanguageSettingPanelController prefab = GameHost.AuthorPanel<LanguageSettingPanelController>("GuiPrefab/Setting/Panel_Language");
        if (prefab.mLanguageItem.GetComponent<LanguageSettingItem>() == null)
        {
            var item = prefab.mLanguageItem.AddComponent<LanguageSettingItem>();
            GameHost.Fill(item, 0, true);
            item.mToggle.AddComponent<UIToggle>();
        }

        LanguageSettingPanelController panel = LanguageSettingPanelController.Create();
        LanguageSettingItem[] items = panel.mGrid.GetComponentsInChildren<LanguageSettingItem>();
        Assert.Equal(2, items.Length);
        Click(Array.Find(items, i => i.mLanguageLab.text == "English").mToggleBtn);
        Click(panel.mConfirmBtn);
        Assert.Equal("Confirm", LanguageManager.GetInstance().GetText("confirm_lab"));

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
        Assert.True(panel.mMusicSprite.activeSelf);
        Click(panel.mMusic);
        Click(panel.mEffect);
        Assert.False(panel.mMusicSprite.activeSelf);
        Assert.True(Audio2DManager.instance.muteBGM);
        Assert.True(Audio2DManager.instance.muteSound);

        GameHost.StartToLogin(keepSaved: true);
        Assert.False(SessionManager.GetInstance().GetIsMusicOn());
        Assert.True(Audio2DManager.instance.muteBGM);
        Assert.True(Audio2DManager.instance.muteSound);
    }

    [Fact]
    public void TheResetButtonShowsOnlyOnceTheConfirmationWordIsTyped()
    {
        GameHost.StartToLogin();
        ResetPanelController prefab = GameHost.AuthorPanel<ResetPanelController>("GuiPrefab/Setting/Panel_Reset");
        prefab.mUIInput.label = prefab.mInputValue;
        ResetPanelController panel = ResetPanelController.Create();
        Assert.False(panel.mConfirmBtn.activeSelf);
        panel.mUIInput.value = "ye";
        Assert.False(panel.mConfirmBtn.activeSelf);
        panel.mUIInput.value = "YES";
        Assert.True(panel.mConfirmBtn.activeSelf);
        panel.mUIInput.value = "yes ";
        Assert.False(panel.mConfirmBtn.activeSelf);
    }
}
