/*
 * Callback contract for map input: a click passes the clicked GameObject. Press, release and the
 * three drag phases each pass Unity's PointerEventData.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace QuavaNix
{
    /// <summary>
    /// 接收地图点击接口
    /// </summary>
    public interface EventInterface
    {
        void OnEventClick(GameObject obj);
        void OnEventDown(PointerEventData eventData);
        void OnEventUp(PointerEventData eventData);
        void OnEventBeginDrag(PointerEventData eventData);
        void OnEventDrag(PointerEventData eventData);
        void OnEventEndDrag(PointerEventData eventData);

    }
}
