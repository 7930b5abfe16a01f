/*
 * Keeps a server connection alive by sending socket command 20007 from a coroutine at a fixed
 * interval while status is true. KeepHeartBeat starts the loop once, StopHeartBeat clears status
 * and stops the coroutine, and SendHeartBeatNow can send a beat out of turn.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Debug = UnityEngine.Debug;

public class NetHeartBeatManager : MonoBehaviour
{
    #region Fields

    private const int HeartRate = 50;

    /// <summary>
    /// Seconds counted toward the next send. StopHeartBeat does not reset it, so after a restart
    /// the count resumes where it stopped.
    /// </summary>
    private int HeartRateNow;

    private bool status = false;

    private Coroutine coroutine;

    private static NetHeartBeatManager mInstance;

    #endregion
    #region Properties

    public static NetHeartBeatManager Instance
    {
        get
        {
            return mInstance;
        }
    }

    #endregion

    /// <summary>
    /// NetHeartBeatManager is to help keeping alive
    /// </summary>
    void Start ()
	{
        if (mInstance != null)
		{
			Debug.LogError(string.Format("NetHeartBeatManager Constructor twice"));
		}
		mInstance = this;
	}

	public void KeepHeartBeat()
	{
        if (!status)
		{
			BJDebug.LogCR("Start HeartBeat. HeartRate : " + HeartRate);
            status = true;
            ResetHeartBeat(null);
			coroutine = StartCoroutine(HeartManage());
		}
	}

    public void ResetHeartBeat(JsonValue json)
	{
	}

	public void SendHeartBeatNow()
	{
		SendHeartBeat();
		ResetHeartBeat(null);
	}

    /// <summary>
    /// this method is for heart beat to stop
    /// </summary>
	public void StopHeartBeat()
	{
        status = false;
        ResetHeartBeat(null);
        if (coroutine != null) StopCoroutine(coroutine);
    }

    #region Private Methods

    private IEnumerator HeartManage()
    {
        while (status)
		{
			// Counting up in 5 second steps from 0 while the count is at most 50 gives 11 waits. A
			// beat therefore goes out about every 55 seconds, and the count then restarts at 0.
			if(HeartRateNow <= HeartRate)
			{
				HeartRateNow += 5;
				yield return new WaitForSeconds(5f);
			}
			else
			{
				HeartRateNow = 0;
				SendHeartBeatNow();
			}	    
		}
    }

    private void SendHeartBeat()
    {
        SocketNetCommand command = new SocketNetCommand
            ((short)20007, ResetHeartBeat, null);
        command.SetNoBlock();
        SocketManager.GetInstance().SendAsyncCMD(command);
    }
	#endregion
	private void OnDestroy()
	{
		mInstance = null;
        StopHeartBeat();
	}
}
