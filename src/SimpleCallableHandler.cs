
/// <summary>
/// Carries an async network result back to its SocketNetCommand. Success copies the span time and
/// passes the body on. Failure sets span time to -1 and feeds the command a generated reply with sc
/// NET_ERROR. The final callback sets isDone.
/// </summary>
public class SimpleCallableHandler : NetCallableHandler
{
    protected SocketNetCommand command_;
    public SimpleCallableHandler(SocketNetCommand command)
    {
        command_ = command;
    }
    public virtual void SuccessCallback(NetResponse response)
    {
        command_.SpanTime = response.SpanTime;
        if (response.Code == 20007)
        {
            // Only code 20007 is recorded as a ping sample; on failure, -1 is recorded for that
            // same code.
            NetPingManager.GetInstance().AddPing(command_.SpanTime);
        }
        command_.Response(response.Body);
        
    }
    public virtual void FailCallback()
    {
        command_.SpanTime = -1;
        if (command_.GetCommandCode() == 20007)
        {
            NetPingManager.GetInstance().AddPing(command_.SpanTime);
        }
        Error("server_timeout");
    }
    public virtual void FinalCallback()
    {
        command_.isDone = true;
    }
    
    protected void Error(string errorStr)
    {
        JsonValue jsonValue = new JsonValue();
        jsonValue.Add("errorMsg", LanguageManager.GetInstance().GetText(errorStr));
        jsonValue.Add("sc", NetStatusCode.NET_ERROR);
        command_.Response(JsonUtility.ToString(jsonValue));
        BJDebug.Log("[SimpleCallableHandler] net has a error: " + errorStr);
    }
}
