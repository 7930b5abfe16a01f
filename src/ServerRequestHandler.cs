/*
 * Base for handlers of one command code. Init must run first, because it fills in the command, its
 * code and a result object.
 */
using UnityEngine;


public abstract class ServerRequestHandler
{
    public bool IsDone { get; private set; }

    protected SocketNetCommand mCmd;

    protected short mCode;

    protected JsonValue mResult;
    
    public abstract void HandlerInit();

    public abstract void Handler(SocketNetCommand netCmd);

    protected void Init(SocketNetCommand netCmd)
    {
        mResult = new JsonValue();
        mCmd = netCmd;
        mCode = mCmd.GetCommandCode();
        // The result starts with the command code and an "sc" field of 0.
        mResult.Add("command", mCode);
        mResult.Add("sc", 0);
    }

    protected void AddHandler(short key)
    {
        // The first registration for a key wins.
        if (!ServerManager.Instance.handlerDict.ContainsKey(key))
            ServerManager.Instance.handlerDict.Add(key, this);
    }

    protected void SaveBagLog(string msg)
    {
        BJDebug.LogCR(msg);
    }
}
