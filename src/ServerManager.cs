/*
 * Keeps a single scene-wide instance that queues outgoing commands and holds a table from command
 * code to handler. Send pushes a command onto the queue and drains it at once through Handler.
 * Handlers fill the table by registering themselves by code, but codes already present keep their
 * existing entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class ServerManager : MonoBehaviour
{
    bool isInit;

    bool mHandling;

    private readonly Queue<SocketNetCommand> mRequestQueue = new Queue<SocketNetCommand>();

    public Dictionary<short, ServerRequestHandler> handlerDict = new Dictionary<short, ServerRequestHandler>();

    private static ServerManager mInstance;

    public static ServerManager Instance
    {
        get { return ServerManager.mInstance; }
    }

    /// <summary>
    /// The latest instance to wake becomes Instance, and an error is logged if one was already set.
    /// </summary>
    void Awake()
    {
        if (mInstance)
            Debug.LogError("Constructor twice!!!");
        mInstance = this;

		mRequestQueue.Clear();

		// Pre-added codes map to null, and later registration does not replace these entries.
		handlerDict.Add(22001, null);
		handlerDict.Add(22002, null);
		handlerDict.Add(22005, null);
		handlerDict.Add(22003, null);
		handlerDict.Add(22004, null);
		handlerDict.Add(22006, null);
		handlerDict.Add(22007, null);
		handlerDict.Add(22009, null);
		handlerDict.Add(22010, null);
		handlerDict.Add(22011, null);
		handlerDict.Add(22300, null);
		handlerDict.Add(22301, null);
		handlerDict.Add(22319, null);
		handlerDict.Add(22104, null);
		handlerDict.Add(22105, null);
		handlerDict.Add(22110, null);
		handlerDict.Add(22106, null);
		handlerDict.Add(22111, null);
		handlerDict.Add(22308, null);
		handlerDict.Add(22017, null);
		handlerDict.Add(22020, null);
		handlerDict.Add(25002, null);
		handlerDict.Add(22306, null);
    }

    public void InitServer()
    {
        Initialize();
    }

    void Initialize()
    {
        this.isInit = true;
        InitLocalServer();
    }

    void InitLocalServer()
    {
        
    }

    public void Send(SocketNetCommand netCmd)
    {
        mRequestQueue.Enqueue(netCmd);
        Handler();
    }

    /// <summary>
    /// Each pass dequeues one command and then recurses while any remain, so a single Send empties
    /// the whole queue.
    /// </summary>
    void Handler()
    {
        mHandling = true;

        if (mRequestQueue.Count > 0)
        {
            var cmd = mRequestQueue.Dequeue();

        }

        mHandling = false;

        if (mRequestQueue.Count > 0)
            Handler();

    }
}
