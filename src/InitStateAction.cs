/// <summary>
/// Start state of the login flow: on entry it logs and at once advances to VersionCheck.
/// </summary>
public class InitStateAction : StateAction
{
    public InitStateAction()
    {

    }

    public override void OnEnter()
    {
        BJDebug.LogCG("[Dorberio][State] Init");
        LoginManager.GetInstance().UpdateState(LoginState.VersionCheck);
    }
}
