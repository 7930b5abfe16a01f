/*
 * Shows a help panel with one toggle button per help category and a content block per category
 * that is built only when first needed. Create loads the prefab, parents it under the UI anchor
 * and runs Init, which makes the buttons, selects the first one and builds only that category's
 * content. Clicking another button builds its content once, caches it by id in introduceContent,
 * and then shows only that block by scaling the others to zero. Returning ends this panel and
 * opens the settings panel.
 */
using UnityEngine;
/// <summary>
/// 说明面板
/// </summary>
public class IntroducePanelController : MonoBehaviour {
    /// <summary>
    /// 预设的物体
    /// </summary>
    private const string PREFAB_PATH = "GuiPrefab/Setting/Panel_Introduce";

    /// <summary>
    /// 标题
    /// </summary>
    public UILabel mTitle;
    /// <summary>
    /// 返回按钮
    /// </summary>
    public GameObject mReturnBtn;
    /// <summary>
    /// 分类的按钮预设
    /// </summary>
    public GameObject mButtonPre;
    /// <summary>
    /// 分类的目录
    /// </summary>
    public GameObject mButtonParent;
    /// <summary>
    /// 问题的目录
    /// </summary>
    public GameObject mIntroduceParent;
    /// <summary>
    /// 每一类问题的预设
    /// </summary>
    public GameObject mIntroducePre;
    /// <summary>
    /// 各种类型的按钮
    /// </summary>
    private System.Collections.Generic.List<GameObject> buttons = new System.Collections.Generic.List<GameObject>();
    /// <summary>
    /// 每一种类型的问题
    /// </summary>
    private System.Collections.Generic.Dictionary<int, GameObject> introduceContent = new System.Collections.Generic.Dictionary<int, GameObject>();
    /// <summary>
    /// 帮助配置表
    /// </summary>
    private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<HelpConfig>> helpConfigs;

	/// <summary>
    /// 创建具体物体
    /// </summary>
    /// <returns></returns>
    public static IntroducePanelController Create()
    {
        GameObject obj = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());
        IntroducePanelController ctrl = obj.GetComponent<IntroducePanelController>();
        ctrl.Init();
        return ctrl;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void Init()
    {
        buttons.Clear();
        mTitle.text = GetText("introduce_set_lab");
        helpConfigs = MainLineManager.GetInstance().GetHelpConfig();
        foreach (int id in helpConfigs.Keys)
        {
            GameObject go = NGUITools.AddChild(mButtonParent, mButtonPre);
            go.SetActive(true);
            // The button name holds the category id; OnClickConfim parses it back with
            // Convert.ToInt32, so the name must stay numeric.
            go.name = id + "";
            go.GetComponent<MultiInitLabel>().Init(LanguageManager.GetInstance().GetText("introduce_type_" + id));
            UIEventListener.Get(go).onClick = OnClickConfim;
            buttons.Add(go);
        }

        UIEventListener.Get(mReturnBtn).onClick = OnClickReturn;

        // With no categories nothing is selected and no content is built.
        if(buttons.Count > 0)
        {
            buttons[0].GetComponent<UIToggle>().value = true;
            GameObject obj = NGUITools.AddChild(mIntroduceParent, mIntroducePre);
            obj.SetActive(true);
            // The first id comes from the same key enumeration that created the buttons, so it
            // matches buttons[0].
            int id = new System.Collections.Generic.List<int>(helpConfigs.Keys)[0];
            obj.GetComponent<IntroduceContentController>().Init(helpConfigs[id]);
            // Registering the first block here keeps OnClickConfim from building it a second time.
            introduceContent.Add(id, obj);
            SetContentShow(id);
            mIntroduceParent.GetComponent<UIScrollView>().ResetPosition();
        }
    }

    /// <summary>
    /// 点击回调
    /// </summary>
    /// <param name="go">确定的物体</param>
    void OnClickConfim(GameObject go)
    {
        int id = System.Convert.ToInt32(go.name);
        // Content for a category is built only on its first click and reused after that.
        if(!introduceContent.ContainsKey(id))
        {
            GameObject obj = NGUITools.AddChild(mIntroduceParent, mIntroducePre);
            obj.SetActive(true);
            obj.GetComponent<IntroduceContentController>().Init(helpConfigs[id]);
            introduceContent.Add(id, obj);
        }
        SetContentShow(id);
        // Resetting the scroll view puts the newly shown block back at its start position.
        mIntroduceParent.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// 设置显示
    /// </summary>
    /// <param name="type">类型</param>
    void SetContentShow(int type)
    {
        // Blocks are hidden by zero scale rather than deactivation; only the block whose key
        // equals type gets scale one, and a type with no block hides all of them.
        foreach (int id in introduceContent.Keys) 
        {
            if (id == type)
            {
                introduceContent[id].transform.localScale = Vector3.one;
            }
            else
            {
                introduceContent[id].transform.localScale = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// 返回
    /// </summary>
    /// <param name="go"></param>
    void OnClickReturn(GameObject go)
    {
        // Ends this panel through its UIComponent, then opens the settings panel in its place.
        GetComponent<UIComponent>().End();
        SettingPanelController.Create();
    }

    /// <summary>
    /// 获取文本
    /// </summary>
    /// <param name="key">键值</param>
    /// <returns></returns>
    string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
