/*
 * Runs two queues in coroutines started in Awake. Tip objects passed to OnTip are hidden, then
 * shown one at a time, and each waits for its coroutine delegate to finish before the next. Log
 * tips are queued only while the message record window flag is set. They are shown only when the
 * base panel is open and exactly one UI is open, expired entries are skipped, and each new one
 * waits for DelayCreateNewLogTip. A scene preload event clears both queues.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TipManager : MonoBehaviour
{
	private class TipWrap
	{	
		public GameObject go;
		public SystemDelegate.CoDelegate del;

	    public TipWrap(GameObject go, SystemDelegate.CoDelegate del)
		{
			this.go = go;
		    this.del = del;
		}
	}

	private class LogTipData
	{
		private string content;
		private long time;

		public LogTipData(string tip)
		{
			content = tip;
			time = GameManager.GetInstance().GetCurrentTime();
		}

		public string GetTipContent()
		{
			// A tip older than 300 units of GameManager's current time has expired and yields
			// null.
			if ((GameManager.GetInstance().GetCurrentTime() - time) > 300)
			{
				return null;
			}
			else
			{
				return content;
			}
		}
	}
	
		
	private Queue<TipWrap> mCurObjQueue = new Queue<TipWrap>();
    private Queue<LogTipData> mLogTipQueue = new Queue<LogTipData>();

    public float tipInterval = 0.5f;

	private static TipManager instance_;


	private bool isCanNewLogTip = false;

	public bool isTipPlant = false;
	public bool isTipHeater = false;
	public bool isTipStool = false;
	
	public static TipManager GetInstance()
	{
		return instance_;
	}
	
	public void Awake() 
	{
		// A second instance logs an error but still replaces the stored one.
		if (instance_)
		{
			Debug.LogError("Constructor twice!!!");
		}
		instance_ = this;

        EventNotificationCenter.GetInstance().AddListener<HTScene>("preload_new_scene", StopTip);
        StartCoroutine(TipImpl());
		isCanNewLogTip = false;
        StartCoroutine(TipLog());
    }

	public void OnTip(GameObject tipObj, SystemDelegate.CoDelegate startDel)
	{
        
		tipObj.SetActive(false);
        mCurObjQueue.Enqueue(new TipWrap( tipObj, startDel ));
  
    }

    public void NewLogTip(string tip)
    {
		if( MsgRecord.GetInstance().mShowWindow ) 
			mLogTipQueue.Enqueue(new LogTipData(tip));
    }
	
	private IEnumerator TipImpl()
	{
		while (true)
		{			
			if (mCurObjQueue.Count > 0)
			{
				TipWrap wrap_ = mCurObjQueue.Dequeue();
                wrap_.go.SetActive(true);

				// Waits for the tip's own coroutine, so tips never overlap.
				yield return StartCoroutine(wrap_.del());
			}
			else
			{
				yield return 1;
			}
		}
	}

    private IEnumerator TipLog()
    {
        while (true)
        {
            yield return 1;

            if (mLogTipQueue.Count > 0 && UIManager.GetInstance().IsOpenBasePanel() 
                && UIManager.GetInstance().GetUICount() == 1)
            {
                yield return 1;
                if (mLogTipQueue.Count > 0)
                {
                    string tip = mLogTipQueue.Dequeue().GetTipContent();
                        
                    // Expired entries are dropped until a live one is found or the queue is empty.
                    while (tip == null)
                    {
                        if (mLogTipQueue.Count == 0)
                        {
                            break;
                        }
                        tip = mLogTipQueue.Dequeue().GetTipContent();
                    }
                    if (tip != null && tip != string.Empty)
                    {
                        yield return new WaitForSeconds(0.3f);
                        LogTipController.Create(tip);


						// Further log tips wait until DelayCreateNewLogTip is called and its 1.7
						// second delay ends.
						while (!isCanNewLogTip)
						{
							yield return 1;
						}
						isCanNewLogTip = false;

                    }

                }

            }

            yield return 1;
        }
    }



	public void DelayCreateNewLogTip()
	{
		StartCoroutine (SetCanNewLogTip ());
	}

	IEnumerator SetCanNewLogTip()
	{
		yield return new WaitForSeconds (1.7f);
		isCanNewLogTip = true;
	}
    /// <summary>
    /// 停止之前的提示
    /// </summary>
    /// <param name="scene"></param>
	public void StopTip(HTScene scene)
	{
		// Only queued tips are cleared; one already showing continues.
		mCurObjQueue.Clear();
        mLogTipQueue.Clear();
	}

    public void StopLogTip()
    {
        mLogTipQueue.Clear();
    }

}
