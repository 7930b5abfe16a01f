/*
 * Turns guide configuration rows held in JsonValue into three records whose properties can only be
 * set from inside the class. GuideTask holds a task's trigger conditions and reward. GuideStep
 * holds one step's target path, pointer offsets, command, dialog text and placement.
 * GuideStartData holds the input and playback options nested in a step's startData. Each Init
 * reads fixed key names, and nested fields stored as JSON-encoded strings are decoded with
 * JsonUtility.ToObjectFromJS before they are parsed. Properties keep their defaults until Init is
 * called after construction.
 */
using System.Collections.Generic;
using UnityEngine;
public class GuideTask
{
    public int taskId_ { get; private set; }
    public GuideType type_ { get; private set; }
    public string page_ { get; private set; }
    public int level_ { get; private set; }
    public int levelLimit_ { get; private set; }
    public int preTaskId_ { get; private set; }
    public JsonValue otherCondition_ { get; private set; }
    public short action_ { get; private set; }
    public RewardInfo rewardInfo { get; private set; }

    /// <summary>
    /// Every key is read without an IsNull check, unlike GuideStartData.Init. The enum cast accepts
    /// any integer, so an id outside GuideType is stored as it is and is not rejected.
    /// </summary>
    public void Init(JsonValue data){
        taskId_ = data.Get("taskId").GetInt();
        type_ = (GuideType)data.Get("type").GetInt();
        page_ = data.Get("page").GetString();
        level_ = data.Get("level").GetInt();
        levelLimit_ = data.Get("levelLimit").GetInt();
        preTaskId_ = data.Get("preTaskId").GetInt();
        // otherCondition arrives as a JSON-encoded string, so it is decoded into a JsonValue here
        // and left unparsed for callers.
        otherCondition_ = JsonUtility.ToObjectFromJS(data.Get("otherCondition").GetString());
        // In the default unchecked context the short cast keeps only the low 16 bits, so 70000
        // becomes 4464.
        action_ = (short)data.Get("action").GetInt();
        // A fresh RewardInfo is always created here, so the controller's null check on rewardInfo
        // can only fail when Init never ran.
        rewardInfo = new RewardInfo();
        rewardInfo.InitRewardInfo(JsonUtility.ToObjectFromJS(data.Get("rewardInfo").ToString()));
    }
}

/// <summary>
/// One step of a task, keyed by taskId_ and step_. The controller uses cmd_ to choose the step's
/// behaviour and path_ to locate the target. complete_ values 1 to 5 select special cases, and the
/// step advances on a tap only when action_ is 0.
/// </summary>
public class GuideStep
{
    public int taskId_ { get; private set; }
    public int step_ { get; private set; }
    public string path_{ get; private set; }
    public float offsetX_{ get; private set; }
    public float offsetY_{ get; private set; }
    public short action_{ get; private set; }
    public GuideStartData startData_{ get; private set; }
    public JsonValue endData_{ get; private set; }
    public CMD cmd_{ get; private set; }
    public string content_{ get; private set; }
    public string dialogName_{ get; private set; }
    public ArrowPos arrowPos_{ get; private set; }
    public DialogPos dialogPos_{ get; private set; }
    public string dialogImg_{ get; private set; }
    public int complete_{ get; private set; }

    /// <summary>
    /// startData is decoded from a string and parsed into GuideStartData, while endData is decoded
    /// but kept raw. The controller uses arrowPos_ as an index 0 to 3 into its arrow objects.
    /// </summary>
    public void Init(JsonValue data){
        taskId_ = data.Get("taskId").GetInt();
        step_ = data.Get("step").GetInt();
        path_ = data.Get("path").GetString();
        offsetX_ = data.Get("offsetX").GetFloat();
        offsetY_ = data.Get("offsetY").GetFloat();
        action_ = (short)data.Get("action").GetInt();
        startData_ = new GuideStartData();
        startData_.Init(JsonUtility.ToObjectFromJS(data.Get("startData").GetString()));
        endData_ = JsonUtility.ToObjectFromJS(data.Get("endData").GetString());
        cmd_ = (CMD)data.Get("cmd").GetInt();
        content_ = data.Get("content").GetString();
        arrowPos_ = (ArrowPos)data.Get("arrowPos").GetInt();
        dialogPos_ = (DialogPos)data.Get("dialogPos").GetInt();
        dialogImg_ = data.Get("dialogImg").GetString();
        dialogName_ = data.Get("dialogName").GetString();
        complete_ = data.Get("complete").GetInt();
    }
}

/// <summary>
/// Per-step options. The constructor sets the defaults, so Init overrides only the keys that are
/// present and non-null.
/// </summary>
public class GuideStartData
{
    public float waitTime{ get; private set; }
    public bool openMapEvent{ get;private set; }
    public bool openUIEvent{ get;private set; }
    public bool openMapDrag{ get;private set; }
    public bool isDoorBuild{ get;private set; }
    public GuideAnim guideAnim{ get;private set; }
    public List<string> limitClick{ get;private set; }
    public List<string> limitDrag{ get;private set; }
    public List<string> enableClick{ get;private set; }
    public bool isPause{ get;private set; }
    public bool isClickDoor{ get;private set; }
    public bool isSpeedUp{ get;private set; }
    public string speedUpTarget{ get;private set; }

    /// <summary>
    /// The lists are created here and not in Init, so calling Init twice appends entries.
    /// guideAnim, isPause, isClickDoor, isSpeedUp and speedUpTarget keep their type defaults.
    /// </summary>
    public GuideStartData()
    {
        this.openMapEvent = false;
        this.openUIEvent = false;
        this.openMapDrag = false;
        this.isDoorBuild = false;
        this.waitTime = 0;
        this.limitClick = new List<string>();
        this.limitDrag = new List<string>();
        this.enableClick = new List<string>();
    }

    public void Init(JsonValue data){
        // Key names differ from property names: mapDrag sets openMapDrag, mapEvent sets
        // openMapEvent and uiEvent sets openUIEvent. A flag is true only for exactly 1, so 0, 2 or
        // -1 all give false.
        if (!data.Get("waitTime").IsNull()) this.waitTime = data.Get("waitTime").GetFloat();
        if (!data.Get("mapDrag").IsNull()) this.openMapDrag = data.Get("mapDrag").GetInt() == 1;
        if (!data.Get("mapEvent").IsNull()) this.openMapEvent = data.Get("mapEvent").GetInt() == 1;
        if (!data.Get("uiEvent").IsNull()) this.openUIEvent = data.Get("uiEvent").GetInt() == 1;
        // Null or empty entries are dropped, so ["a", "", "b"] yields two items.
        if (!data.Get("limitClick").IsNull())
        {
            for (int i = 0; i < data.Get("limitClick").GetLength(); i++)
            {
                string str = data.Get("limitClick").Get(i).GetString();
                if (!string.IsNullOrEmpty(str)) this.limitClick.Add(str);
            }
        }
        if (!data.Get("enableClick").IsNull())
        {
            for (int i = 0; i < data.Get("enableClick").GetLength(); i++)
            {
                string str = data.Get("enableClick").Get(i).GetString();
                if (!string.IsNullOrEmpty(str)) this.enableClick.Add(str);
            }
        }
        if (!data.Get("limitDrag").IsNull())
        {
            for (int i = 0; i < data.Get("limitDrag").GetLength(); i++)
            {
                string str = data.Get("limitDrag").Get(i).GetString();
                if (!string.IsNullOrEmpty(str)) this.limitDrag.Add(str);
            }
        }
        if (!data.Get("isDoorBuild").IsNull()) this.isDoorBuild = data.Get("isDoorBuild").GetInt() == 1;
        if (!data.Get("guideAnim").IsNull()) this.guideAnim = (GuideAnim)data.Get("guideAnim").GetInt();
        if (!data.Get("isPause").IsNull()) this.isPause = data.Get("isPause").GetInt() == 1;
        if (!data.Get("isClickDoor").IsNull()) this.isClickDoor = data.Get("isClickDoor").GetInt() == 1;
        if (!data.Get("isSpeedUp").IsNull()) this.isSpeedUp = data.Get("isSpeedUp").GetInt() == 1;
        if (!data.Get("speedUpTarget").IsNull()) this.speedUpTarget = data.Get("speedUpTarget").GetString();
    }
}
