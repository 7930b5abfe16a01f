/*
 * Draws one row in the language list: it shows a language's sprite and display name from its JSON
 * entry. When its button is clicked, it reports that entry's language code through the given
 * delegate.
 */
using UnityEngine;
public class LanguageSettingItem : MonoBehaviour
{
    private const string PREFAB_PATH = "GuiPrefab/Setting/Panel_Language";

    public GameObject mToggleBtn = null;
    public GameObject mToggle = null;
    public UISprite   mSprite = null;
    public UILabel mLanguageLab = null;

    private bool mIsShow = false;

    private JsonValue languageJson = null;
    private SystemDelegate.StringDelegate strDele = null;

    public static LanguageSettingItem Create(bool isShow, GameObject prefabItem,UIGrid parent,
     JsonValue languageJson,SystemDelegate.StringDelegate strDel)
    {
        // The template is switched on only while it is cloned, so the clone starts active while
        // the template itself stays hidden in the grid.
        prefabItem.SetActive(true);
        GameObject obj = NGUITools.AddChild(parent.gameObject, prefabItem);
        LanguageSettingItem item = obj.GetComponent<LanguageSettingItem>();
        item.Init(isShow,languageJson,strDel);
        prefabItem.SetActive(false);
        return item;
    }

    private void Init(bool isShow,JsonValue lanJson,SystemDelegate.StringDelegate strDel)
    {
        mIsShow = isShow;
        languageJson = lanJson;
        strDele = strDel;
        // startsActive is set right after cloning, before the toggle's Start runs, so the row for
        // the current language starts checked.
        mToggle.GetComponent<UIToggle>().startsActive = mIsShow;
        mSprite.spriteName = lanJson.Get("sprite").GetString();
        mLanguageLab.text = lanJson.Get("display").GetString();
         UIEventListener.Get(mToggleBtn).onClick = OnToggleBtn;
    }

    private void OnToggleBtn(GameObject go)
    {
        if(strDele != null && languageJson != null)
        {
            strDele(languageJson.Get("language").GetString());
        }
    }
}
