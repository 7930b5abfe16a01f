
/// <summary>
/// On entry it only logs; it sends no request and changes no state.
/// </summary>
public class LoadPlayerDataStateAction : StateAction
{
    public LoadPlayerDataStateAction()
    {
    }

    public override void OnEnter()
    {
        BJDebug.Log("[State] LoadPlayerData");
    }
}
