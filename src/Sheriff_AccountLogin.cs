/*
 * Two login state actions. AccountLogin starts the account login when the player is not logged in,
 * and otherwise moves to AccountLoginFinish. AccountLoginFinish sends the machine back to
 * AccountLogin if the player is still not logged in, or else removes the login-again button record
 * and goes to Idle.
 */
using UnityEngine;

public class AccountLoginFinishStateAction : StateAction
{
    public AccountLoginFinishStateAction() { }

    public override void OnEnter()
    {
        BJDebug.LogCG("[Dorberio][State] AccountLoginFinish");

        if(!DorberioAccountManager.GetInstance().IsLogined())
        {
            //这里需要手动重置状态
            LoginManager.GetInstance().UpdateState(LoginState.AccountLogin);
            return;
        }
        LoginManager.GetInstance().RemoveLoginAgainButton();//登录账号后，移除记录，重新登陆不会再弹出了
        NextState();
    }

    void NextState()
    {
        LoginManager.GetInstance().UpdateState(LoginState.Idle);
    }
}

public class AccountLoginStateAction : StateAction
{
    public AccountLoginStateAction() { }

    public override void OnEnter()
    {
        BJDebug.LogCG("[Dorberio][State] AccountLogin");

        if(!DorberioAccountManager.GetInstance().IsLogined())
        {
            // The state does not change after calling Login; it advances only when it is entered
            // while already logged in.
            DorberioAccountManager.GetInstance().Login();
            return;
        }

        NextState();
    }

    void NextState()
    {
        LoginManager.GetInstance().UpdateState(LoginState.AccountLoginFinish);
    }
}
