/// <summary>
/// On entry it logs the state and asks LoginManager to wait for the player.
/// </summary>
public class IdleStateAction : StateAction
{
    public IdleStateAction()
    {

    }

    public override void OnEnter()
    {
        BJDebug.LogCG("[Dorberio][State] Idle");
        LoginManager.GetInstance().EnterWaitForPlayer();
    }
}
