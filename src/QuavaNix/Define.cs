using System;
using UnityEngine;

namespace QuavaNix
{
    /// <summary>
    /// 动画状态枚举
    /// </summary>
    public enum Anim2DState
    {
        #region 角色移动动画
        /// <summary>
        /// 移动
        /// </summary>
        None = 0,
        /// <summary>
        /// None and Move share 0, so a None value is also Move, and the two cannot appear together
        /// as switch cases.
        /// </summary>
        Move = 0,
        /// <summary>
        /// 上移动
        /// </summary>
        MoveUp = 1,
        /// <summary>
        /// 下移动
        /// </summary>
        MoveDown = 2,
        /// <summary>
        /// 左移动
        /// </summary>
        MoveLeft = 3,
        /// <summary>
        /// 右移动
        /// </summary>
        MoveRight = 4,
        /// <summary>
        /// 右上移动
        /// </summary>
        MoveUpRight = 5,
        /// <summary>
        /// 右下移动
        /// </summary>
        MoveDownRight = 6,
        /// <summary>
        /// 左下移动
        /// </summary>
        MoveDownLeft = 7,
        /// <summary>
        /// 左上移动
        /// </summary>
        MoveUpLeft = 8,
        /// <summary>
        /// 开门
        /// </summary>
        Open = 9,
        /// <summary>
        /// 关门
        /// </summary>
        Close = 10,
        #endregion

        #region 角色待机动画
        /// <summary>
        /// 待机
        /// </summary>
        StandBy = 1000,
        /// <summary>
        /// 上待机
        /// </summary>
        StandByUp = 1001,
        /// <summary>
        /// 下待机
        /// </summary>
        StandByDown = 1002,
        /// <summary>
        /// 左待机
        /// </summary>
        StandByLeft = 1003,
        /// <summary>
        /// 右待机
        /// </summary>
      StandByRight = 1004,
        /// <summary>
        /// 右上待机
        /// </summary>
        StandByUpRight = 1005,
        /// <summary>
        /// 右下待机
        /// </summary>
        StandByDownRight = 1006,
        /// <summary>
        /// 左下待机
        /// </summary>
        StandByDownLeft = 1007,
        /// <summary>
        /// 左上待机
        /// </summary>
        StandByUpLeft = 1008,

        /// <summary>
        /// 开门待机
        /// </summary>
        StandByOpen = 1009,

        /// <summary>
        /// 关门待机
        /// </summary>
        StandByClose = 1010,
        #endregion

        #region 角色坐下的待机动画
        /// <summary>
        /// 坐下
        /// </summary>
        Sit = 2000,
        /// <summary>
        /// 上坐下
        /// </summary>
        SitUp = 2001,
        /// <summary>
        /// 下坐下
        /// </summary>
        SitDown = 2002,
        /// <summary>
        /// 左坐下
        /// </summary>
        SitLeft = 2003,
        /// <summary>
        /// 右坐下
        /// </summary>
        SitRight = 2004,
        #endregion

        #region 角色的动作动画
        /// <summary>
        /// 动作动画
        /// </summary>
        Action = 20,
        /// <summary>
        /// 上动作动画
        /// </summary>
        ActionUp = 21,
        /// <summary>
        /// 下动作动画
        /// </summary>
        ActionDown = 22,
        /// <summary>
        /// 左动作动画
        /// </summary>
        ActionLeft = 23,
        /// <summary>
        /// 右动作动画
        /// </summary>
        ActionRight = 24,
        // 扩充
        /// <summary>
        /// 停留
        /// </summary>
        // 养成游戏
        Stay = 120,
        /// <summary>
        /// 玩耍
        /// </summary>
        Play = 130,
        PlayUp = 131,
        PlayDown = 132,
        PlayLeft = 133,
        PlayRight = 134,
        #endregion

        #region 角色的HUD状态
        /// <summary>
        /// HUD
        /// </summary>
        HUD = 140,
        /// <summary>
        /// 反胃
        /// </summary>
        Confusion = 141,
        /// <summary>
        /// 放屁
        /// </summary>
        Sleepy = 142,
        /// <summary>
        /// 虐待
        /// </summary>
        Abuse = 143,
        /// <summary>
        /// 口渴
        /// </summary>
        Thirst = 144,
        /// <summary>
        /// 大便
        /// </summary>
        Defecate = 145,
        /// <summary>
        /// 冷淡
        /// </summary>
        Cold = 146,
        /// <summary>
        /// 生气
        /// </summary>
        Angry = 147,
        /// <summary>
        /// 高兴
        /// </summary>
        Happy = 148,
        /// <summary>
        /// 罢工
        /// </summary>
        Strike = 149,
        /// <summary>
        /// 过劳
        /// </summary>
        Overwork = 150,
        /// <summary>
        ///  恐惧
        /// </summary>
        Fear = 151,
        /// <summary>
        /// 死亡
        /// </summary>
        Dead = 152,
        /// <summary>
        /// 将亡
        /// </summary>
        Dying = 153,
        /// <summary>
        /// 紧急
        /// </summary>
        Emergency = 154,
        /// <summary>
        /// 解雇
        /// </summary>
        Fired = 155,
        /// <summary>
        /// 医疗
        /// </summary>
        Medical = 156,
        /// <summary>
        /// 科技不足
        /// </summary>
        NoScience = 157,
        /// <summary>
        /// VIP
        /// </summary>
        VIP = 158,
        #endregion

        #region 角色的攻击状态(包括病人打人)
        /// <summary>
        /// 攻击
        /// </summary>
        Attack = 160,
        /// <summary>
        /// 上攻击
        /// </summary>
        AttackUp = 161,
        /// <summary>
        /// 下攻击
        /// </summary>
        AttackDown = 162,
        /// <summary>
        /// 左攻击
        /// </summary>
        AttackLeft = 163,
        /// <summary>
        /// 右攻击
        /// </summary>
        AttackRight = 164,
        /// <summary>
        /// 右上功击
        /// </summary>
        AttackUpRight = 165,
        /// <summary>
        /// 右下功击
        /// </summary>
        AttackDownRight = 166,
        /// <summary>
        /// 左下功击
        /// </summary>
        AttackDownLeft = 167,
        /// <summary>
        /// 左上功击
        /// </summary>
        AttackUpLeft = 168,
        /// <summary>
        /// 威胁
        /// </summary>
        Threaten = 170,
        /// <summary>
        /// 上威胁
        /// </summary>
        ThreatenUp = 171,
        /// <summary>
        /// 下威胁
        /// </summary>
        ThreatenDown = 172,
        /// <summary>
        /// 左威胁
        /// </summary>
        ThreatenLeft = 173,
        /// <summary>
        /// 右威胁
        /// </summary>
        ThreatenRight = 174,
        /// <summary>
        /// 右上威胁
        /// </summary>
        ThreatenUpRight = 175,
        /// <summary>
        /// 右下威胁
        /// </summary>
        ThreatenDownRight = 176,
        /// <summary>
        /// 左下威胁
        /// </summary>
        ThreatenDownLeft = 177,
        /// <summary>
        /// 左上威胁
        /// </summary>
        ThreatenUpLeft = 178,
        /// <summary>
        /// 死神处决（加方向个位）
        /// </summary>
        SadWithDie = 180,
        /// <summary>
        /// 死神专注（加方向个位）
        /// </summary>
        MakeFocus = 190,
        /// <summary>
        /// 晕倒（加方向个位）
        /// </summary>
        Dizzy = 200,
        #endregion

        #region 角色隐藏状态
        /// <summary>
        /// 角色隐藏状态
        /// </summary>
        Hide = 3000,
        /// <summary>
        /// 角色隐藏状态但是能点击
        /// </summary>
        HideButCanClick = 3001,
        #endregion

        #region 角色的死亡状态
        /// <summary>
        /// 角色的死亡状态
        /// </summary>
        Die = 4000,
        #endregion

        #region 角色的创建状态
        /// <summary>
        /// 角色的创建状态
        /// </summary>
        Spawn = 5000,
        #endregion

        #region 角色的消失状态
        /// <summary>
        /// 角色的消失状态
        /// </summary>
        Disappear = 6000,
        DisappearUp = 6001,
        DisappearDown = 6002,
        DisappearLeft = 6003,
        DisappearRight = 6004,
        DisappearUpRight = 6005,
        DisappearDownRight = 6006,
        DisappearDownLeft = 6007,
        DisappearUpLeft = 6008,
        #endregion

        #region 病人各种病人状态Buff
        /// <summary>
        /// 病人状态Buff
        /// </summary>
        PatientBuff = 7000,
        /// <summary>
        /// 重症
        /// </summary>
        SeriousIllness = 7001,
        /// <summary>
        /// 并发症
        /// </summary>
        Complication = 7002,
        /// <summary>
        /// 抗药性
        /// </summary>
        DrugResistance = 7003,
        /// <summary>
        /// 稀有
        /// </summary>
        Rare = 7004,
        /// <summary>
        /// 难言之隐
        /// </summary>
        UnmentionableDisease = 7005,
        /// <summary>
        /// 恶化
        /// </summary>
        Deterioration = 7006,
        /// <summary>
        /// 暴躁
        /// </summary>
        Irritability = 7007

        #endregion
    }

    /// <summary>
    /// 方向枚举
    /// </summary>
    public enum DirectionType
    {
        None,
        Up,
        Down,
        Left,
        Right,
        UpRight,
        DownRight,
        DownLeft,
        UpLeft,
    }
}
