/*
 * Reply handler for a socket command. It runs the base success or failure handling, then
 * FinalCallback, which checks ExecutionManager for remaining tasks.
 */
using Executors;

public class BlockCallableHandler : SimpleCallableHandler
{
    public BlockCallableHandler(SocketNetCommand command) : base(command) {
    }

    public override void SuccessCallback(NetResponse response) {
        base.SuccessCallback(response);
        FinalCallback();
    }

    public override void FailCallback()
    {
        base.FailCallback();
        FinalCallback();
    }

    public override void FinalCallback()
    {
        if (!ExecutionManager.GetInstance().HasTask())
        {
        }
    }
}
