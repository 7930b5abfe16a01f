/*
 * On entry it shows an info dialog: a network-unreachable text when the device has no connection,
 * and a server-maintenance text otherwise. Closing either dialog restarts the flow at
 * VersionCheck.
 */
using UnityEngine;

public class ServerMaintainStateAction : StateAction
{
    public ServerMaintainStateAction()
    {

    }

    public override void OnEnter()
    {
        BJDebug.LogCG("[Dorberio][State] ServerMaintain");

        // 网络不可用
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            BasicWidgetFactory.GetInstance().CreateInfoDlg(
				(go) => 
				{
					NextState();
				}
				, LanguageManager.GetInstance().GetText(LanguageErrorKey.network_not_reachable.ToString()));
        }
        else
        {
            BasicWidgetFactory.GetInstance().CreateInfoDlg(
				(go) => 
				{
					NextState();
				}
				, LanguageManager.GetInstance().GetText(LanguageErrorKey.dialog_server_maintain.ToString()));
        }
    }

    private void NextState()
    {
        LoginManager.GetInstance().UpdateState(LoginState.VersionCheck);
    }
}
