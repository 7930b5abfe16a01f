using UnityEngine;
using UnityEngine.EventSystems;

namespace QuavaNix
{
    /// <summary>
    /// Map object that takes pointer events. While isCanDrag, a drag carries the object cell by
    /// cell under the finger (StartDrag lifts it, ConfirmDrag sets it down); otherwise a drag on it
    /// pans the map as a drag on the ground would.
    /// </summary>
    public class QuavaNixClickableObj : QuavaNixObj, EventInterface
    {
        /// <summary>
        /// Set while a click animation plays, so clicks do not stack.
        /// </summary>
        protected bool clickProtect;

        public bool isCanDrag { get; set; }

        /// <summary>
        /// Pointer offset from the object at the start of a drag, in map units.
        /// </summary>
        Vector2 _dragOffset;

        protected override void OnBehaviorAwake()
        {
            base.OnBehaviorAwake();
            if (GetComponent<QuavaNixEventListener>() == null)
            {
                QuavaNixEventListener.Add(gameObject);
            }
        }

        #region Drag
        /// <summary>
        /// Lifts the object: it follows drags, shown on its cell.
        /// </summary>
        public virtual void StartDrag()
        {
            isCanDrag = true;
            isFixPos = true;
            minomexPos = minomexPos;
            if (QuavaNixObjManager.instance != null)
            {
                QuavaNixObjManager.instance.currentOperatorObj = this;
            }
        }

        /// <summary>
        /// Sets the object down on the cell it is over.
        /// </summary>
        public virtual void ConfirmDrag(bool ignoreCanBuild = false)
        {
            isCanDrag = false;
            minomexPos = gridPos;
            if (QuavaNixObjManager.instance != null && QuavaNixObjManager.instance.currentOperatorObj == this)
            {
                QuavaNixObjManager.instance.currentOperatorObj = null;
            }
        }

        /// <summary>
        /// True when something in use forbids the player's action on this object.
        /// </summary>
        public virtual bool DragProtect()
        {
            return false;
        }

        protected virtual void OnBeginDragFunc(PointerEventData eventData) { }

        protected virtual void OnDraggingFunc(PointerEventData eventData) { }

        protected virtual void OnEndDragFunc(PointerEventData eventData) { }
        #endregion

        /// <summary>
        /// A short swell and back; clickProtect holds until it has finished.
        /// </summary>
        public virtual void ClickAnim()
        {
            if (clickProtect)
            {
                return;
            }
            clickProtect = true;
            LeanTween.scale(gameObject, new Vector3(1.1f, 1.1f, 1.1f), 0.15f).setLoopPingPong(1).setOnComplete(() =>
            {
                clickProtect = false;
            });
        }

        #region EventInterface
        public virtual void OnEventClick(GameObject obj) { }

        public virtual void OnEventDown(PointerEventData eventData) { }

        public virtual void OnEventUp(PointerEventData eventData) { }

        public virtual void OnEventBeginDrag(PointerEventData eventData)
        {
            if (!isCanDrag)
            {
                QuavaNixObjManager.instance.OnEventBeginDrag(eventData);
                return;
            }
            _dragOffset = minomexPos - QuavaNixUtility.ExchangeScreenPosToMinomexPos(eventData.position);
            OnBeginDragFunc(eventData);
        }

        public virtual void OnEventDrag(PointerEventData eventData)
        {
            if (!isCanDrag)
            {
                QuavaNixObjManager.instance.OnEventDrag(eventData);
                return;
            }
            minomexPos = QuavaNixUtility.ExchangeScreenPosToMinomexPos(eventData.position) + _dragOffset;
            OnDraggingFunc(eventData);
        }

        public virtual void OnEventEndDrag(PointerEventData eventData)
        {
            if (!isCanDrag)
            {
                QuavaNixObjManager.instance.OnEventEndDrag(eventData);
                return;
            }
            OnEndDragFunc(eventData);
        }
        #endregion
    }
}
