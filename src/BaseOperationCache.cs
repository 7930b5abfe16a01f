/// <summary>
/// Runs the subclass's DoOperation through Run, then calls onOperationComplete when one is set.
/// </summary>
public abstract class BaseOperationCache
{
    public delegate void OnOperationComplete();
    public OnOperationComplete onOperationComplete;

    public void Run()
    {
        DoOperation();
        if(onOperationComplete != null)
        {
            onOperationComplete();
        }
    }

	protected abstract void DoOperation();
}
