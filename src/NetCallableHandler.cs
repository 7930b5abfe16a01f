/// <summary>
/// Receives the outcome of a NetCallable on the main thread: success or failure, then the final step.
/// </summary>
public interface NetCallableHandler
{
    void SuccessCallback(NetResponse response);

    void FailCallback();

    void FinalCallback();
}
