using UnityEngine;
/// <summary>
/// 消息类型
/// </summary>
public enum MsgType
{
    /// <summary>
    /// Starts at 1, so Emergency_Timeout is 17 and ScienceCheck is 18.
    /// </summary>
    PatientDead = 1,//病人死亡
    HighAfforestation,//植被过高
    LowAfforestation,//植被偏低 
    HighTemperature,//温度过高
    LowTemperature,//温度过低
    queue_max,//队列人数已满
    PatientLeave,//病人离开
    CureLow,//治疗失败去研究科技
    no_science,//没有科技
    no_depatment,//没有该科室
    Build_End,//建造完毕
    Rubbish_much,//垃圾过多
    Build_Update_End,//升级完毕
    Need_WC, //上厕所
    Need_Water, //上水房间
    Need_Relax, //娱乐需求
    Emergency_Timeout, //急救超时
    ScienceCheck
}
