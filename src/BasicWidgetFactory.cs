/*
 * Lazily created singleton that turns dialog and tip requests into calls on ConfirmDlg,
 * LightTipController and WeakTip, giving callers one entry point. Info dialogs show only a confirm
 * button, and the confirm dialog adds cancel with empty button texts. Every weak-tip overload
 * shows its text at the bottom offset and returns null.
 */
using UnityEngine;


public class BasicWidgetFactory
{

	/// <summary>
	/// Private so GetInstance is the only way to obtain an instance.
	/// </summary>
	private BasicWidgetFactory() { }
	
	public static BasicWidgetFactory GetInstance(){
		
		if (instance_ == null){
			instance_ = new BasicWidgetFactory();
		}
		return instance_;
	}

    public GameObject CreateInfoDlg(string text)
    {

        return ConfirmDlg.CreateOnlyConfirm(text, null, true);
    }

    public GameObject CreateInfoDlg(UIEventListener.VoidDelegate closeFun, string text)
    {

        return ConfirmDlg.CreateOnlyConfirm(text, closeFun, true);
    }

    public GameObject CreateConfirmDlg(UIEventListener.VoidDelegate confirmFun, UIEventListener.VoidDelegate closeFun,
		string text) {

        return ConfirmDlg.CreateConfirmAndCancel(text, confirmFun, closeFun, string.Empty, string.Empty, false);
    }

	public GameObject CreateLightTip (string text, Vector3 point, int fontSize = 35) {
		return LightTipController.Create (text);
	}

    public GameObject CreateLightTip(string text)
    {
        return LightTipController.Create(text);
    }

	
	public GameObject CreateWeakTip (string text, bool isShowImmediately = true) {
		Debug.Log ("【temp weakTip】: " + text);
        WeakTip.CreateTip(TipOffset.Bottom, text);
        return null;
	}
	
	public GameObject CreateWeakTip (string text, Color colorVal) {
        WeakTip.CreateTip(TipOffset.Bottom, text);
        return null;
	}
	
	public GameObject CreateWeakTip (string text, SystemDelegate.GoDelegate callback){
        WeakTip.CreateTip(TipOffset.Bottom, text);
        return null;
	}
	
	public GameObject CreateWeakTip (string text, SystemDelegate.GoDelegate callback, Color colorVal, bool isShowImmediately = true){
        WeakTip.CreateTip(TipOffset.Bottom, text);
        return null;
	}

	public GameObject CreateExitDlg(string str)
	{
		// AI is stopped before the dialog appears, and confirming logs out through the scene
		// manager; the method returns null rather than the dialog.
		VirtualHospitalManagerSystem.HospitalManagerSystem.instance.StopAllAI ();

		ConfirmDlg.CreateOnlyConfirm (str, delegate(GameObject go)
			{
				HTSceneManager.GetInstance().Logout();
			}, true);

		return null;
	}
	
	private static BasicWidgetFactory instance_ = null;
}
