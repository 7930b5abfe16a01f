using UnityEngine;

public class DorberioLoginFinishStateAction : StateAction
{
    public DorberioLoginFinishStateAction() { }
    
    /// <summary>
    /// Without a login id it returns to DorberioLogin; otherwise it moves on to syncing config.
    /// </summary>
    public override void OnEnter()
    {
        BJDebug.LogCG("[Dorberio][State] DorberioLoginFinish");

        if(!SessionManager.GetInstance().HasLoginId())
        {
            //这里需要手动重置状态
            LoginManager.GetInstance().UpdateState(LoginState.DorberioLogin);
            return;
        }

        NextState();
    }

    void NextState()
    {
        LoginManager.GetInstance().UpdateState(LoginState.SyncConfig);
    }
}
