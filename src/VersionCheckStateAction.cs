/*
 * Asks the top SLB for the current version and decides whether the player must update before the
 * flow continues to LoadServer. The request goes to the last saved top SLB when there is one, else
 * to the platform default. A newer server version shows either a forced update dialog or an
 * optional one whose close button continues. A timeout shows a dialog whose button switches the
 * top SLB and retries; any other failure continues to LoadServer.
 */
using System;
using UnityEngine;

public class VersionCheckStateAction : StateAction
{
    private const short CSS_SLBCheckVersion = 304;
    private const int REQUEST_TIMEOUT = -2000;

    public VersionCheckStateAction()
    {
    }

    public override void OnEnter()
    {
        BJDebug.LogCG("[Dorberio][State] VersionCheck");

        GetVersion();
    }

    private void GetVersion()
    {
        SocketNetCommand cmd = new SocketNetCommand(
            CSS_SLBCheckVersion,
            GetVersionSuccess,
            GetVersionFail
        );

        if (ApplicationManager.GetInstance().HasLastTopServer())
        {
            cmd.SetHost(ApplicationManager.GetInstance().GetLastTopSLBHost());
            cmd.SetPort(ApplicationManager.GetInstance().GetLastTopSLBPort());
        }
        else
        {
            cmd.SetHost(PlatformMetaData.Instance.topSLBHost);
            cmd.SetPort(PlatformMetaData.Instance.topSLBPort);
        }

        cmd.SetNoBlock();
        cmd.UnAddGID();
        cmd.AddField("versionCode", PlatformMetaData.Instance.versionCode);
        cmd.AddField("storeId", GamePlatform.GetInstance().GetDevice());
        cmd.AddField("channelId", GamePlatform.GetInstance().GetChannelName());

        SocketManager.GetInstance().SendAsyncCMD(cmd);
    }

    private void GetVersionSuccess(JsonValue jsonData)
    {
        if (ApplicationManager.GetInstance().HasLastTopServer())
        {
            ApplicationManager.GetInstance().Save();
        }

        int versionCode = jsonData.Get("versionCode").GetInt();
        // An openSocial value of 0 or below marks the session as QA; PlayerLoginStateAction later
        // skips the intro video for such a session.
        bool isForQA = jsonData.Get("openSocial").GetInt() <= 0;
        string updateUrl = jsonData.Get("upgradeUrl").GetString();
        SessionManager.GetInstance().SetForQA(isForQA);
        SessionManager.GetInstance().SetServerConfigVersion(versionCode);
        // An update is offered only for a positive version above the local one; for example,
        // server 12 against local 10 prompts, while 0 or 10 continues.
        if (versionCode > 0 && versionCode > PlatformMetaData.Instance.versionCode)
        {
            bool forceFlag = jsonData.Get("force").GetInt() > 0;
            if (forceFlag)
            {
                // The forced dialog has no path to NextState, so the flow stays in this state
                // after the player goes to update.
                BasicWidgetFactory.GetInstance().CreateInfoDlg(
					(go) => 
					{
						GoToUpdate(updateUrl);
					}
					, LanguageManager.GetInstance().GetText("update_request_dlg"));
            }
            else
            {
                BasicWidgetFactory.GetInstance().CreateConfirmDlg(
					(go) => 
					{
						GoToUpdate(updateUrl);	
					}
					, (go) => 
					{
						NextState();
					}
					, LanguageManager.GetInstance().GetText("update_request_dlg"));
            }
        }
        else
        {
            NextState();
        }

        // This broadcast is sent right after the dialog is shown or NextState is called, without
        // waiting for the player's choice.
        EventNotificationCenter.GetInstance().Broadcast("check_version_finish");
    }

    private void GetVersionFail(JsonValue jsonData)
    {
        int code = jsonData.Get("sc").GetInt();

        if (code == REQUEST_TIMEOUT)
        {
            BasicWidgetFactory.GetInstance().CreateInfoDlg(SwitchTopSLB, LanguageManager.GetInstance().GetText("server_timeout"));
        }
        else
        {
            NextState();
        }
    }

    private void SwitchTopSLB(GameObject go)
    {
        ApplicationManager.GetInstance().SwitchTopSLB();
        GetVersion();
    }

    private void NextState()
    {
        LoginManager.GetInstance().UpdateState(LoginState.LoadServer);
    }

    private void GoToUpdate(string url)
    {
        // A null, empty or whitespace-only URL falls back to RateApp instead of opening a link.
        if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(url.Trim()))
        {
            GamePlatform.GetInstance().RateApp();
        }
        else
        {
            GamePlatform.GetInstance().GoToURL(url);
        }
    }

}
