using UnityEngine;
using UnityEngine.EventSystems;

namespace QuavaNix
{
    /// <summary>
    /// GridPosExchanger supplies gridPos, so every parent also exposes its grid position.
    /// </summary>
    public interface ObjParentInterface : GridPosExchanger
    {
        /// <summary>
        /// 把obj加入封锁范围
        /// </summary>
        /// <param name="obj"></param>
        void AddToBlockList(QuavaNixObj obj);
        /// <summary>
        /// 把obj移除封锁
        /// </summary>
        /// <param name="obj"></param>
        void RemoveFromBlockList(QuavaNixObj obj);
        /// <summary>
        /// 返回pos这个位置是否能通过
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        bool IsCanThrough(Vector2i pos);
        /// <summary>
        /// 深度物体scale
        /// </summary>
        Transform depthTrans { get; }
        /// <summary>
        /// 是否需要深度检测
        /// </summary>
        bool isNeedUpdateDepth { set; get; }
        /// <summary>
        /// obj加入到深度列表
        /// </summary>
        /// <param name="obj"></param>
        void AddToDepthList(QuavaNixObj obj);
        /// <summary>
        /// obj从深度列表移除
        /// </summary>
        /// <param name="obj"></param>
        void RemoveFromDepthList(QuavaNixObj obj);

        /// <summary>
        /// 返回pos所在位置的可用点，如果pos不能用俺就在pos的附近找个能用的点返回
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        Vector2i GetRandomAvailablePosition(Vector2i pos);
    }

    /// <summary>
    /// 门的父节点
    /// </summary>
    public interface DoorParent
    {
        /// <summary>
        /// 加入一个乘客
        /// </summary>
        bool AddAPassanger(QuavaNixCreature passanger);
        /// <summary>
        /// 移除一个乘客
        /// </summary>
        void RemoveAPassanger(QuavaNixCreature passanger);
    }

    /// <summary>
    /// 有获取地图上2d对应坐标能力的类
    /// </summary>
    public interface GridPosExchanger
    {
        Vector2i gridPos { get; }
    }
}
