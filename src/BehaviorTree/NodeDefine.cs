using UnityEngine;

namespace BehaviorTree
{
    //	1. 状态的执行动作
    public enum NodeState
    {
        None,
        Success,
        Failed,
        Running,
        Interrupt
    }

    //	2. 可以加在节点前的装饰器
    //  直接挂在节点前！！！
    public enum DecoratorType
    {
        None,   		//  无装饰
        Inverter,   	//  反转，成功为失败，失败为成功
        Succeeder, 		//	总是成功
        Failure,		//  总是失败
        /// <summary>
        /// Only a node that is currently Running can be interrupted; any other node ends
        /// immediately instead.
        /// </summary>
        RepeaterInfinite,//	一直循环(为Success时发送节点开始reStart命令,为Failed时发送命令forceInterrupt||interrupt),注意，正在running的节点才能打断，否则立刻结束
        RepeatUnitlSuccess,//	重复直到成功
        RepeatUnitlFail,		//	重复不到成功
        RepeaterDefinite,//	确定的几次循环结束
        RepeaterDefiniteUnitlSuccess,//	确定的几次循环结束，或者到Success
        RepeaterDefiniteUnitlFail,	//	确定的几次循环结束，或者到Failed
    }

    //	3. 组合行为
    //  	任务完成一个再进行下一个(即，只有前一个成功了才执行后面的，全成功的时候才算成功，否者执行到失败的地方就返回失败【失败了不再继续】)
    //		任务完成一个不完成返回(【失败了不再继续】并返回最后一个成功的任务)
    //		随机任务，每个任务轮流完成
    //		随机任务，任意一个任务完成则行为树返回成功，并返回
    public enum CompositeType
    {
        /// <summary>
        /// The node first sends itself an interrupt and then starts child 0, and completion of that
        /// start is reported back to this node.
        /// </summary>
        Sequences,          // 一个find成功后让自身开始一个interrupt命令，再发起child[0].start命令，child[0].start命令完成后发往自己身上
        Selector,           // 当有一个找到后，让自身退出前一个被找到的节点
        RandomSequences,    // 随机进行一个节点，这个节点执行完再随机找下一个
        RandomSelector,     // 随机完成一个节点
    }

    /// <summary>
    /// Implementers carry the decorator, the current state and the parent link. StartRun is called
    /// with isRestart true when a repeating decorator restarts the node.
    /// </summary>
    public interface TreeNodeInterface
    {
        /// <summary>
        /// node 的装饰器
        /// </summary>
        DecoratorType decoratorType { set; get; }
        NodeState state { get; set; }
        TreeNode parent { set; get; }
        void StartRun(bool isRestart = false);
    }

    /// <summary>
    /// 根据需要请自行添加, 主要是为了比较大或耗时行为的复用
    /// </summary>
    public enum BehaviorState
    {
        Standing,
        Running,
        Success,
        Failed,
    }

    /// <summary>
    /// 行为类型枚举
    /// </summary>
    public enum BehaviorType
    {
        // 病人
        NomalPatient = 0, // 普通病人
        // 正常行为
        Stroll = 1,                     // 散步
        FindStrollTarget = 2,           // 寻找散步目标
        Move = 3,                       // 移动
        FindStandWaitPos = 4,           // 寻找站立等待位置
        ChangeDirection = 5,            // 变更方向
        NullBehavior = 6,               // 空行为
        QueueUp = 7,                    // 让病人排队
        CureOperation = 8,              // 让病人进行治疗
        StandQueue = 9,                 // 排队

        // 特殊行为
        ToBuildingActivatePos = 10,     // 走到指定建筑建筑占用地方
        ChooseAndExchangeActivatePos = 11, // 选择并交换到指定位置
        EnterWallBuilding = 12,         // 走出墙体体建筑
        GetWallBuildingEntrance = 13,   // 获取墙体建筑入口
        OpenTheDoor = 14,               // 开门, 将玩家身体拿侧面, 不让他等等(没必须)
        ThroughTheDoorAndExchangeParentToBuilding = 15, // 进门然后父节点交换到建筑上
        /// <summary>
        /// The patient waits here until the clerk reacts.
        /// </summary>
        NoticeClerkImComeInAndWait = 16,// 通知员工阿姨我到你们家了，这边挂起等待
        StartCureOperation = 17,        // 开始治疗
        LeaveTheBuildingAndCheckNext = 18,// 离开当前建筑然后去寻找下一个合适的建筑
        OutAWallBuilding = 19,          // 走出墙体建筑
        GetWallBuildingExit = 20,       // 获取墙体建筑出口
        OutTheDoorAndExchangeParentToWorld = 21,// 走出门并交换父节点到世界
        RemoveThePersonFromBuilding = 22,// 将自己从建筑清除
        CheckNext = 23,

        //员工
        NomalClerk = 24,
        Work = 25,
        ReceptionRoomOperation = 26,
        WaitAndCallAPatient = 27,
        NormalTreatmentRoomOperation = 28,
        CurePatient = 29,
        GetNearestExit = 30, //获取最近的出口
        Destroy = 31,
        BeKickOut = 32,

        DieAnim = 33,           //死亡
        ToBuildingSide = 34,    //移动到某个建筑边上
        GetBuildingSidePos = 35,//获取建筑边上的位置
        ToBuildingQueueUp = 36, //到建筑排队

        RestRoomOperation = 37, //休息室操作
        Rest = 38,              //一般休息

        CleanGarbage = 39,      //清理垃圾
        LookJournal = 40,       //查看杂志
        MoveBowels = 41,        //排便
        DrinkWater = 42,        //喝水
        QueueDecision = 43,     //让病人自己做决定去哪里排队
        ToSit = 44,             //去事实
        Sit = 45,               //坐下
        Study = 46,             //学习
        StudyOperation = 47,
        MultiTreatmentRoomOperator = 48,//共享手术
        InitMultiCureData = 49,//初始化共享手术
        EliteClerk = 50, //尖端阿姨
        GetEliteChoosePos = 51, //尖端阿姨巡游
        ChangeDirectionToDown = 52,//处理一个瞬间转身问题//只转身，不执行任何操作
        MoveHandle = 53,
        //神经兮兮病人
        Flash = 54, //闪现
        //死亡
        DeathBehavior = 55, //死亡行为
        DeathStroll = 56,   //死亡行为
        DeathComing = 57,   //死亡靠近
        Disappear = 58,     //消失
        DieMotherFvcker = 59,//诈尸
        ImComingGuys = 60,//开始行动
        FearMeAsshole = 61,//小心你
        ToAPersonSide = 62,//走向某个单位
        MoveToSide = 63,//走到某个位置
        UpdateFollowTargetPos = 64,//更新跟随目标信息（可能会消失做到进行检测）
        CheckOperatorOnTargetSide = 65,//检查这是目标单位是不是最开始的那个   
        DontMovePutYourHandsUp = 66, //蹲下
        DieDieDieDie = 67,//快死
        RunAway = 68,//逃跑
        FindRunAwayPos = 69,//逃跑点
        NAMEKUJIOperation = 70,//真皮病

        ShitStroll = 71,//神经兮兮的散步
        //昏睡病人行为
        NarcolepsyOperation = 72,//睡着了
        //UFO行为
        UFOBehavior = 73,//UFO行为
        DieGarbage = 74,//死亡
        FindGarbage = 75,//找垃圾
        UFOMove = 76,//死亡移动至垃圾点
        WipeOutGarbage = 77,//清理

        WitchcraftRoomOperator = 78,//巫术科技馆特殊操作
        WitcherOperator = 79,//巫术大夫

        //检查员行为
        InspectorBehavior = 80,//检查点
        InspectorStroll = 81,//检查员散步
        InspectorSome = 82,//开始检查
        //在建筑里呆太久消失了，resestore的时候会发
        LeaveTheBuildingImmediatly = 83,//立即离开这个建筑
        StandBehavior = 84, //病人渴望 站立
        //票贩子
        ScalperBehavior = 85,//票贩子行为
        ScalperStand = 86,//票贩子行为
        TicketsTickets = 87,//卖票中
        StandLookTarget = 88, //看着目标晕了
        ComeHereBaby = 89,//过来用你的钱砸我吧
        HereYourTickets = 90,//成交了
        //小偷行为
        PoliceBehavior = 91,//警察行为
        Hide = 92,//藏起来
    }

    /// <summary>
    /// 行为消息类型
    /// </summary>
    public enum BehaviorMsgType
    {
        TO_BUILDING_QUEUE_UP = 0,
        TO_BUILDING_WORK = 1,
        ON_PATH_BLOCKER_CHANGE = 2,
        TO_BUILDING_CURE = 3,
        CHANGE_PATH_FAILED = 4,
        CLERK_IS_PREPARED = 5,
        CURE_END = 6,
        GO_HOME = 7,
        PATIENT_COME_IN = 8,
        PATIENT_LEAVE = 9,
        YOU_BUILDING_UP = 10,
        YOU_DIE = 11,
        YOU_FUCK_OFF = 12,
        YOU_OPERATOR_IS_GONE = 13,
        LEAVE_THE_BUILD_IMMEDIATLY = 14,
        PATIENT_DIE = 15,
        DOWN_TO_BUILDING = 16,
        STOP_WORK = 17,
        EXCHANGE_OPERATOR = 18,
        TO_BUILDING_SIDE_THEN_ASK_FOR_QUEUE = 19,
        TO_REST = 20,
        OOPS_YOU_BE_FIRED = 21,
        TO_JOURNAL = 22,
        TO_BATHROOM = 23,
        TO_SOME_SPECIAL_BUILDING = 24,
        RE_QUEUE = 25,
        GO_FOR_CHOOSE = 26,
        RETURN_TO_BORN_BUILDING = 27,
        DO_NOTHING = 28,
        CURE_SPEED_UP = 29,
        TO_KILL_PATIENT = 30,
        DISAPPEAR = 31,
        EIAAAAAA_DONT_RUN = 32,
        RUN_BABY = 33,
        YOU_ARE_FREE_NOW = 34,
        RE_FOLLOW = 35,
        GOT_YOU_BABY = 36,
        HOLY_SHIT = 37,
        GOOD_NIGHT = 38,
        NOT_OVER_YET = 39,
        TO_WORK = 40,
        INSPECTOR_SOME = 41,
        TO_GIVE_TICKETS = 42,
        BACK_TO_REST = 43,
        COME_HERE_BABY = 44,
    }
}
