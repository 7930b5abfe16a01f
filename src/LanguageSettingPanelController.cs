/*
 * Lets the player pick a game language from a list held in the localized "language_setting" JSON
 * text. CreateItem builds one row per entry and remembers the entry that matches the current
 * language suffix. Row clicks call OnSelectToggle, which replaces the remembered entry. Confirm
 * applies the choice only if it differs from the current language: it sets the language, writes
 * the entry to the "LanguageName" file, reloads texts and logs out. Return goes back to the
 * settings panel, while Close just ends this one.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageSettingPanelController : MonoBehaviour {
    private const string PREFAB_PATH = "GuiPrefab/Setting/Panel_Language";

    public GameObject mReturnBtn = null;
    public GameObject mCloseBtn = null;

    public GameObject mLanguageItem = null;
    public UIScrollView mScrollview = null;
    public UIGrid mGrid = null;
    public UILabel mTitle = null;

    public GameObject mConfirmBtn = null;

    public UILabel mConfirmLab = null;

    private List<MenuEnterItem> _cacheItem = new List<MenuEnterItem>();

    private JsonValue mLanguageName = null;

    public static LanguageSettingPanelController Create()
    {
        GameObject prefab = Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
		NGUIUtility.SetParent(prefab, UIManager.GetInstance().GetUIAnchor());
        LanguageSettingPanelController handler = prefab.GetComponent<LanguageSettingPanelController>();
        handler.Init();
        return handler;
    }

    private void Init()
    {

        UIEventListener.Get(mReturnBtn).onClick = OnClickReturn;
        UIEventListener.Get(mCloseBtn).onClick = OnClickClose;
        UIEventListener.Get(mConfirmBtn).onClick = OnClickConfirm;
        mTitle.text = GetText("language_lab");
        mConfirmLab.text = GetText("confirm_lab");
        CreateItem();
    }

    private void CreateItem()
    {
        bool isShow = false;
        JsonValue lanJson = JsonUtility.ToObjectFromJS(LanguageManager.GetInstance().GetText("language_setting"));
        for(int i = 0; i < lanJson.GetLength();i++)
        {
            JsonValue tempJson = lanJson.Get(i);
            isShow = false;
            // If no entry matches the current suffix, mLanguageName stays null and Confirm only
            // closes the panel.
            if(LanguageManager.GetInstance().GetLanguageSuffix() == tempJson.Get("language").GetString())
            {
                mLanguageName = tempJson;
                isShow = true;
            }
            // Every row is cloned from the one template and shares the one OnSelectToggle
            // callback; isShow is reset for each entry, so only the matching row starts checked.
            LanguageSettingItem.Create(isShow,mLanguageItem,mGrid ,tempJson,OnSelectToggle);
        }
    }

    private void OnSelectToggle(string languageName)
    {
        // The list is parsed again rather than kept from CreateItem. If several entries share a
        // language code, the last one wins; an unknown code leaves the previous choice in place.
        JsonValue lanJson = JsonUtility.ToObjectFromJS(LanguageManager.GetInstance().GetText("language_setting"));
        for(int i = 0; i < lanJson.GetLength();i++)
        {
            JsonValue tempJson = lanJson.Get(i);
            if(languageName == tempJson.Get("language").GetString())
            {
                mLanguageName = tempJson;
            }
        }

    }

    private void OnClickReturn(GameObject go)
    {
        // The settings panel is rebuilt after this one ends, since opening this panel ended it.
        GetComponent<UIComponent>().End();
        SettingPanelController.Create();
    }

    private void OnClickClose(GameObject go)
    {
        GetComponent<UIComponent>().End();
    }

    private void OnClickConfirm(GameObject go)
    {
        // Underscores are stripped before comparing, so an entry "a_b" counts as the current
        // language when GetLanguage returns "ab".
        if(mLanguageName == null || mLanguageName.Get("language").ToString().Replace("_",string.Empty) == LanguageManager.GetInstance().GetLanguage())
        {
            OnClickClose(null);
            return;
        }
        LanguageManager.GetInstance().SetLanguage(mLanguageName.Get("language").ToString());
        BJUtility.WriteJsonToFile(mLanguageName,"LanguageName");
        LanguageManager.GetInstance().InitImmediately();
        HTSceneManager.GetInstance().Logout();
    }

    public void OnClickToLogin(GameObject go)
    {
        HTSceneManager.GetInstance().Logout();
    }

    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
