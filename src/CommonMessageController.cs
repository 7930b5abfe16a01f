/*
 * Shows a message that no knapsack is available, with a button to the shop. Create stores the
 * owning ClerkInfoController before Init fills the texts and wires the button.
 */
using UnityEngine;

public class CommonMessageController : MonoBehaviour
{

    public const string OBJ_PATH = "GuiPrefab/Panel_Common";

    public UILabel title;
    public UILabel message;

    public GameObject button;
    public UILabel buttonLabel;

    private ClerkInfoController mController;
    public static CommonMessageController Create(ClerkInfoController controller)
    {
        GameObject obj = (GameObject)Instantiate((GameObject)Resources.Load(OBJ_PATH));
        CommonMessageController script = obj.GetComponent<CommonMessageController>();
        script.mController = controller;
        script.Init();
        return script;
    }

    //init gui button,etc
    void Init()
    {
        title.text = LanguageManager.GetInstance().GetText("choose_knapsack");
        message.text = LanguageManager.GetInstance().GetText("without_knapsack");
        buttonLabel.text = LanguageManager.GetInstance().GetText("go_to_shop");

        UIEventListener.Get(button).onClick =OnClickButton;
    }

    void OnClickButton(GameObject go)
    {
        ShopUIController.Create();
        // The shop opens first. OnClose then ends this panel and, when an owner was given, closes
        // the owner's panel too.
        OnClose();
    } 

    /// <summary>
    /// 点击空白处关闭面板。关闭小精灵面板
    /// </summary>
    public void OnClose()
    {
        GetComponent<UIComponent>().End();
        if (mController != null)
        {
            mController.ClosePanel();
        }
    }


    /// <summary>
    /// 点购买返回后关闭面板
    /// </summary>
    public void Close()
    {
        // Ends only this panel and leaves the owning ClerkInfoController open.
        GetComponent<UIComponent>().End();
    }
}
