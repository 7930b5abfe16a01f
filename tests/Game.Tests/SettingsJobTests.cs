using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SettingsJobTests
{
    /// <summary>
    /// What the panel prefab at <paramref name="path"/> holds (prefabs are engine assets, not in the
    /// project): the panel script on the root with its UIComponent, each object field a child
    /// (carrying a label, as the buttons do) and each widget field a child with that widget.
    /// </summary>
    static T AuthorPanel<T>(string path) where T : MonoBehaviour
    {
        var prefab = (GameObject)Resources.Load(path);
        T panel = prefab.GetComponent<T>();
        if (panel == null)
        {
            prefab.AddComponent<UIComponent>();
            panel = prefab.AddComponent<T>();
            Fill(panel, prefab);
        }
        return panel;
    }

    static void Fill(object owner, GameObject go)
    {
        foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object value = field.GetValue(owner);
            if (value is UnityEngine.Object && (UnityEngine.Object)value)
            {
                continue;
            }
            var child = new GameObject(field.Name);
            child.transform.SetParent(go.transform);
            if (field.FieldType == typeof(GameObject))
            {
                child.AddComponent<UILabel>();
                field.SetValue(owner, child);
            }
            else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
            {
                field.SetValue(owner, child.AddComponent(field.FieldType));
            }
        }
    }

    static void Click(GameObject button)
    {
        UIEventListener.Get(button).onClick(button);
    }

    [Fact]
    public void TheChosenLanguageIsAppliedAndKeptForTheNextLaunch()
    {
        GameHost.StartToLogin();
        Assert.Equal("確定", LanguageManager.GetInstance().GetText("confirm_lab"));
        LanguageSettingPanelController prefab = AuthorPanel<LanguageSettingPanelController>("GuiPrefab/Setting/Panel_Language");
        if (prefab.mLanguageItem.GetComponent<LanguageSettingItem>() == null)
        {
            var item = prefab.mLanguageItem.AddComponent<LanguageSettingItem>();
            Fill(item, prefab.mLanguageItem);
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
        AuthorPanel<SettingPanelController>("GuiPrefab/Setting/Panel_Setting");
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
        ResetPanelController prefab = AuthorPanel<ResetPanelController>("GuiPrefab/Setting/Panel_Reset");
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
