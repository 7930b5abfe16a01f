/*
 * Keeps the latest round-trip time reported through AddPing. Normally it forwards that value to
 * the UpdataPing delegate; during a test started by TestPing, it collects the value into a list
 * until TEST_COUNT samples are held.
 */
using SystemDelegate;
using UnityEngine;
using System.Collections.Generic;

public class NetPingManager{
    public const int LOW_PING_VAL = 100;
    public const int MEDIUM_PING_VAL = 300;
	public const int MEDIUM_B_PING_VAL = 500; //中偏高的网络状态分割线，300ms和500ms之间要计算加载统计
    public const int HIGH_PING_VAL = 1000;
    public const int NO_PING_VAL = -1;
    public const int TEST_COUNT = 10;

    private static NetPingManager instance = new NetPingManager();
    private bool isTest;
    private List<int> testPingList = new List<int>();
    private int lastSpanTime;

    public IntDelegate UpdataPing;

    public static NetPingManager GetInstance()
    {
        return instance;
    }

    public void AddPing(int spanTime)
    {
        lastSpanTime = spanTime;
        // While testing, samples are only stored and are neither logged nor sent to UpdataPing;
        // the tenth sample ends the test, and IsFinishTest then returns true.
        if (isTest)
        {
            testPingList.Add(spanTime);
            if (testPingList.Count >= TEST_COUNT)
            {
                isTest = false;
            }
        }
        else
        {
            BJDebug.LogCG("[NetPingManager] Ping: " + lastSpanTime + "ms");
            if (UpdataPing != null)
            {
                UpdataPing(lastSpanTime);
            }
        }
    }

    public void SetDelegate(IntDelegate updataPing)
    {
        // Replaces any earlier delegate rather than adding to it.
        UpdataPing = updataPing;
    }

    public int GetP()
    {
        return lastSpanTime;
    }

    //-----------test ping ------------
    public void TestPing()
    {
        testPingList.Clear();
        isTest = true;
    }

    public bool IsFinishTest()
    {
        return !isTest;
    }

    public List<int> GetTestPingList()
    {
        // The live list is returned, and the next TestPing clears it.
        return testPingList;
    }
}
