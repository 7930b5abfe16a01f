/*
 * Collects game-server commands in a queue and sends them as one command whose body is an array of
 * each command's root content. The batch goes out at once, or every eight seconds while
 * openDelayListener is set. SendDelay queues a command and can close the current guide step for
 * it. Push drains the queue into one new command sent through SocketManager.Send. DelayJsonCheck
 * checks the sc of each entry in a batched reply and opens the exit dialog on the first failure.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SocketDelayManager : MonoBehaviour
{
    public static SocketDelayManager Instance { get; private set; }
    private Queue<SocketNetCommand> cq = new Queue<SocketNetCommand>();
    private Dictionary<string, string> opidDict = new Dictionary<string, string>();
    float delayCounter = 0;
    public bool openDelayListener = false;
    private float timeDelay = 8f;

    void Awake()
    {
        if (Instance)
            Debug.LogError("Constructor twice!!!");
        Instance = this;
        cq.Clear();
    }

    public void Clear()
    {
        cq.Clear();
    }

    void Update()
    {
        if (openDelayListener)
        {
            delayCounter += Time.deltaTime;
            // Subtracting instead of resetting keeps the overshoot: a counter of 8.3 leaves 0.3
            // toward the next push.
            if (delayCounter >= timeDelay)
            {
                delayCounter -= timeDelay;
                Push();
            }
        }
    }

    /// <summary>
    /// 推送
    /// </summary>
    public void Push()
    {
        if (cq.Count == 0)
            return;

        JsonValue root = JsonValue.Object();
        JsonValue commands = JsonValue.Array();
        SocketNetCommand curCmd = null;
        BlockType blockState = BlockType.BlockNoMask;
        string codesStr = string.Empty;

        // The whole queue goes into one request; a single BlockAndMask command makes the whole
        // batch use the mask.
        while (cq.Count > 0)
        {
            curCmd = cq.Dequeue();
            if (curCmd.IsBlockAndMask())
            {
               blockState = BlockType.BlockAndMask;
            }
            commands.Add(curCmd.GetRootContent());
        }

        // curCmd is now the last command dequeued, and it alone decides where the batch reports.
        // Either it goes to that command's own success and default fail callbacks, or to Success
        // and Fail, which only run DelayJsonCheck over every entry.
        bool isBlock = IsSendBlock(curCmd);
        SystemDelegate.NetDelegate successCallback = isBlock ? curCmd.successFunc : Success;
        SystemDelegate.NetDelegate failCallback = isBlock ? curCmd.GetDefaultFailFun() : Fail;

        SocketNetCommand newCmd = new SocketNetCommand(0, successCallback, failCallback);
        newCmd.Codes = codesStr;
        newCmd.SetField(commands);
        newCmd.SetBlockType(blockState);

        // The gpId setting of the last command also applies to the batch.
        if (!curCmd.IsAddGID())
            newCmd.UnAddGID();

        curCmd = null;
        SocketManager.GetInstance().Send(newCmd);
    }

    /// <summary>
    /// With SendImmediately false, the command waits in the queue for the next Push and its block
    /// type is lowered to BlockNoMask.
    /// </summary>
    public void SendDelay(SocketNetCommand cmd, bool SendImmediately = true)
    {
        if(GuideManager.GetInstance().IsGuiding())
        {
            cmd.AddField("isGuide", 1);
        }

        bool isSendForGuide = false;

        // A command matching the current step's action_ closes that step. Sent at once,
        // SendGuideEnd(false) is called before it is queued. Deferred, it is queued,
        // SendGuideEnd(true) and _NextStep are called, and the method returns without pushing or
        // changing the block type.
        if (GuideManager.GetInstance().IsGuiding()
            && cmd.GetCommandCode() != 20011)   // 发送开始、中间过程协议可以合并发送
        {
            GuideTask task = GuideManager.GetInstance().GetCureentTask();
            GuideStep step = GuideManager.GetInstance().GetCureentStep();

            if (step != null && task != null)
            {
                // 网络引导特殊处理
                if (step.action_ == cmd.GetCommandCode())
                {
                    if (SendImmediately)
                    {
                        GuideManager.GetInstance().SendGuideEnd(false);
                        cq.Enqueue(cmd);
                        isSendForGuide = true;
                    }
                    else
                    {
                        cq.Enqueue(cmd);
                        isSendForGuide = true;
                        GuideManager.GetInstance().SendGuideEnd(true);
                        GuideManager.GetInstance()._NextStep();
                        return;
                    }
                }
            }
        }

        if (!isSendForGuide)
        {
            cq.Enqueue(cmd);
        }

        if (SendImmediately)
        {
            Push();
        }
        else
        {
            cmd.SetBlockType(BlockType.BlockNoMask);
        }
    }

    /// <summary>
    /// 延时接口的状态检查 
    /// </summary>
    /// <param name="json"></param>
    /// <param name="ignoreLast"></param>
    /// <returns></returns>
    public static bool DelayJsonCheck(JsonValue json, bool ignoreLast)
    {
        JsonValue rspArray = json.Get("rsp");
        int length = rspArray.GetLength();
        
        // Response passes true because it handles the last entry itself; Success and Fail check
        // every entry. An empty rsp loops zero times and returns true.
        if(ignoreLast) length -= 1;
        
        for(int i = 0; i < length; i ++)
        {
            JsonValue rsp = rspArray.Get(i);
            
            int rspSc = rsp.Get("sc").GetInt();
            if (rspSc == NetStatusCode.SUCCESS)
            {
                continue;
            }
            else
            {
                string errorStr = string.Empty;
                if (PlatformMetaData.Instance.isDebugMode)
                {
                    int rspCmd = rsp.Get("command").GetInt();
					string errMsg = rsp.Get("er").GetString();
                    errorStr = string.Format("消息出错___Command : {0}, SC : {1} \n Error : {2}", rspCmd, rspSc, errMsg);
                }
                else
                {
                    errorStr = LanguageManager.GetInstance().GetText("delay_msg_error");
                }

                BasicWidgetFactory.GetInstance().CreateExitDlg(errorStr);
                return false;
            }
        }

        return true;
    }

    private void Success(JsonValue json)
    {
        DelayJsonCheck(json, false);
    }

    private void Fail(JsonValue json)
    {
        DelayJsonCheck(json, false);
    }

    /// <summary>
    /// 判断该命令是否连接正常的socket分支
    /// </summary>
    /// <param name="netCmd">Net command.</param>
    public bool IsSendBlock(SocketNetCommand netCmd)
    {
        // A null command gives false; otherwise the result is true when ServerManager exists and
        // has no handler for the command code.
        return netCmd != null 
            && ServerManager.Instance != null 
            && !ServerManager.Instance.handlerDict.ContainsKey(netCmd.GetCommandCode());
    }
}
