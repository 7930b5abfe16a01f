/*
 * Shows one reused confirm/close popup, loaded from a Resources prefab and parented under the UI
 * anchor. CreateConfirm instantiates it on first use and afterwards only reactivates it. On every
 * call it then runs InitStart, InitText and InitConfirm to reset layer, depth, text and callbacks.
 * Both buttons route to OnCloseDlg, which runs the callback for the clicked button and then hides
 * the popup rather than destroying it.
 */
using UnityEngine;

//退出确定弹出
public class ExitBoxControl : MonoBehaviour
{
    /// <summary>
    /// Static cache of the single popup instance; each later call reuses it, so text and callbacks
    /// from an earlier call are overwritten.
    /// </summary>
    private static ExitBoxControl exitObj = null;

	private const string CONFIRM_DLG_NAME_PATH = "GUI/Base/ExitBox";

	public UILabel content_;  //弹出内容文字

	public GameObject titleObj;

	private UIEventListener.VoidDelegate confirmFun_;  //确定执行方法
	private UIEventListener.VoidDelegate closeFun_;    //关闭执行方法

	public UILabel close_;      //关闭按钮文字
	public UILabel confirm_;    //确定按钮文字
	public GameObject confirmBtn_;   //确定按钮
	public GameObject closeBtn_;  //关闭按钮

	/// <summary>
	/// 创建退出选项弹出符
	/// </summary>
	public static ExitBoxControl CreateConfirmDlg(UIEventListener.VoidDelegate confirmFun, UIEventListener.VoidDelegate closeFun, string text)
    {
        return CreateConfirm(confirmFun, closeFun, text);
    }

    public static ExitBoxControl CreateConfirm(UIEventListener.VoidDelegate confirmFun, UIEventListener.VoidDelegate closeFun, string text)
    {
        if (exitObj == null)
        {
			GameObject obj = Object.Instantiate(Resources.Load(CONFIRM_DLG_NAME_PATH)) as GameObject;
            exitObj = obj.GetComponent<ExitBoxControl>();
            exitObj.transform.SetParent(UIManager.GetInstance().GetUIAnchor().transform);
            exitObj.transform.localScale = new Vector3(1,1,1);
            exitObj.transform.localPosition = Vector3.zero;
        }
        else
        {
            exitObj.gameObject.SetActive(true);
        }

        exitObj.InitStart();
        exitObj.InitText(text);
        exitObj.InitConfirm(confirmFun, closeFun);

        return exitObj;
    }

    protected void InitStart()
    {
        // Clears the x rotation and, after CreateTopLayer, sets z to -10000 so the popup sits in
        // front of other UI. Every step acts on the shared exitObj.
        Vector3 rotation = exitObj.transform.localEulerAngles;
        rotation.x = 0;
        exitObj.transform.localEulerAngles = rotation;

		UIManager.GetInstance().CreateTopLayer(exitObj.transform);
		
		Vector3 vect = exitObj.transform.localPosition;
		vect.z = -10000;
		exitObj.transform.localPosition = vect;
    }

    /// <summary>
    /// 初始化确定和关闭的执行方法
    /// </summary>
    /// <param name="confirmFun"></param>
    /// <param name="closeFun"></param>
    public void InitConfirm(UIEventListener.VoidDelegate confirmFun, UIEventListener.VoidDelegate closeFun)
    {
        // InitInfo first sets both callbacks to closeFun, and the next line then replaces the
        // confirm callback, so these two steps must stay in this order.
        InitInfo(closeFun);

        confirmFun_ = confirmFun;
        confirm_.text = LanguageManager.GetInstance().GetText("dialog_button_enter");
		UIEventListener.Get(confirmBtn_).onClick = OnCloseDlg;
        close_.text = LanguageManager.GetInstance().GetText("dialog_button_close");
    }

    public void InitInfo(UIEventListener.VoidDelegate closeFun)
    {
		BJDebug.LogCR("init info dlg ");

		closeFun_ = closeFun;
        confirmFun_ = closeFun;

		UIEventListener.Get(confirmBtn_).onClick = OnCloseDlg;
		UIEventListener.Get(closeBtn_).onClick = OnCloseDlg;
        close_.text = LanguageManager.GetInstance().GetText("dialog_button_close");
        confirm_.text = LanguageManager.GetInstance().GetText("dialog_button_enter");
    }

    private void OnCloseDlg(GameObject go)
    {
        // The clicked object chooses the callback: the confirm button runs confirmFun_ and the
        // close button runs closeFun_. A null callback is skipped, and the popup is hidden in
        // every case.
        if (confirmFun_ != null && go == confirmBtn_)
        {
            confirmFun_(go);
        }
        else if (closeFun_ != null && go == closeBtn_)
        {
            closeFun_(go);
        }
        gameObject.SetActive(false);
    }

    public void InitText(string text)
    {
        content_.gameObject.SetActive(true);
        content_.text = text;

        // titleObj is optional; when it is assigned it is hidden, so only the content text shows.
        if (titleObj != null)
        {
            titleObj.SetActive(false);
        }
    }
}
