/*
 * Receives pointer click, up, down, drag and scroll events on its GameObject and forwards them,
 * first to the EventInterface components that Start collected on the same object and then to the
 * matching public delegate. Outside guidance, an event is dropped when the global or the
 * per-object lock is set, or when a ray from the UI camera hits a collider under the mouse. During
 * guidance, GuideManager flags decide instead: they skip those checks, move guide steps forward on
 * some clicks and drags, and block drags while IsSpeedUp is set. _isDraging and _dragBanner carry
 * drag state from OnBeginDrag through OnDrag to OnEndDrag. Exceptions from forwarded handlers are
 * rethrown only in debug mode, except in OnPointerClick, which does not catch them.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace QuavaNix
{
    public class QuavaNixEventListener : EventTrigger
    {
        public delegate void EventDataDelegate(PointerEventData eventData);

        public delegate void VoidDelegate(GameObject go);

        /// <summary>
        /// When true, _EventChecker reports this listener as locked, so outside guidance its
        /// pointer handlers return before forwarding.
        /// </summary>
        public bool eventLocker;

        public EventDataDelegate onBeginDrag;
        public EventDataDelegate onDrag;
        public EventDataDelegate onEndDrag;

        public EventDataDelegate onUp;

        public EventDataDelegate onDown;

        public VoidDelegate onClick;

        /// <summary>
        /// Static, so setting it locks every listener at once; it is checked together with
        /// eventLocker.
        /// </summary>
        public static bool allEventLocker = false;

        /// <summary>
        /// Set by OnBeginDrag and cleared by OnEndDrag. Outside guidance it drops the click that
        /// ends a drag, and during guidance it stops the door deselection.
        /// </summary>
        private bool _isDraging = false;

        /// <summary>
        /// Counts drags that began with the pointer over UI. While it is above zero, OnDrag is
        /// ignored and OnEndDrag decrements it instead of forwarding.
        /// </summary>
        private int _dragBanner = 0;

        /// <summary>
        /// Starts empty so events that arrive before Start reach no components.
        /// </summary>
        private EventInterface[] _operators = new EventInterface[0];

        /// <summary>
        /// AddComponent creates a new listener on each call, so two calls on one object give two
        /// listeners that both forward events.
        /// </summary>
        public static QuavaNixEventListener Add(GameObject obj)
        {
            QuavaNixEventListener listener = obj.AddComponent<QuavaNixEventListener>();
            return listener;
        }

        void Start()
        {
            // Collected once, so EventInterface components added after Start are not notified.
            _operators = gameObject.GetComponents<EventInterface>();
        }

        /// <summary>
        /// Guidance applies only when OpenMapEvent is set. A name in neither LimitClickName nor
        /// EnableClick is consumed without forwarding, while names in either list are forwarded
        /// with no lock, drag or UI check. Without guidance, the lock, drag and UI checks apply in
        /// that order.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            List<string> limitClicks = GuideManager.GetInstance().LimitClickName;
            List<string> enableClicks = GuideManager.GetInstance().EnableClick;

            bool limitName = limitClicks.Contains(gameObject.name);
            bool enableName = enableClicks.Contains(gameObject.name);

            if (GuideManager.GetInstance().IsGuiding() && GuideManager.GetInstance().OpenMapEvent)
            {
                if (!limitName && !enableName)
                {
                    if (GuideManager.GetInstance().IsClickDoor && !_isDraging)
                    {
                        //取消选中的门
                        QuavaNixHUDManager.instance.RegisterBuilding(null);
                    }

                    // Checked after the possible deselection above. When no HUD target remains,
                    // the guide moves forward by two _NextStep calls.
                    if (QuavaNixHUDManager.instance._currentTarget == null)
                    {
                        GuideManager.GetInstance()._NextStep();
                        GuideManager.GetInstance()._NextStep();
                    }
                    return;
                }

                // Only a name in LimitClickName moves the guide panel forward here. Names found
                // only in EnableClick are forwarded below without moving it.
                if (GuideManager.GetInstance().IsDoorBuild && QuavaNixHUDManager.instance._currentTarget != null &&
                    QuavaNixHUDManager.instance._currentTarget.isCanBuild && GuidePanelController.GetInstance() != null)
                {
                    if (limitName)
                    {
                        GuidePanelController.GetInstance().NextGuide();
                    }
                    else if (enableName)
                    {
                    }
                }

                if (GuideManager.GetInstance().IsSpeedUp && QuavaNixHUDManager.instance._currentTarget != null)
                {
                    if (limitName)
                    {
                        GuidePanelController.GetInstance().NextGuide();
                    }
                    else if (enableName)
                    {
                    }
                }
            }
            else
            {
                if (_EventChecker())
                {
                    return;
                }

                // A drag ends with a pointer click on the same object, so this keeps a drag from
                // also counting as a tap.
                if (_isDraging)
                {
                    return;
                }

                //如果是UI height 返回
                if (_UIBanner())
                {
                    return;
                }
            }

            // Components run before onClick. This loop has no try/catch, so an exception stops the
            // rest and reaches the event system.
            for (int i = 0; i < _operators.Length; i++)
            {
                _operators[i].OnEventClick(gameObject);
            }

            if (onClick != null)
            {
                onClick(gameObject);
            }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            // With guidance and either OpenMapEvent set or the name in LimitDragName, the lock and
            // UI checks are skipped and the event is forwarded.
            if (GuideManager.GetInstance().IsGuiding() && (GuideManager.GetInstance().OpenMapEvent ||
                GuideManager.GetInstance().LimitDragName.Contains(gameObject.name)))
            {

            }
            else
            {
                if (_EventChecker())
                {
                    return;
                }

                if (_UIBanner())
                {
                    return;
                }
            }

            // An exception stops the remaining components and onUp. It is rethrown only when
            // PlatformMetaData reports debug mode and is discarded otherwise.
            try
            {
                for (int i = 0; i < _operators.Length; i++)
                {
                    _operators[i].OnEventUp(eventData);
                }

                if (onUp != null)
                {
                    onUp(eventData);
                }
            }
            catch (Exception e)
            {
                if(PlatformMetaData.Instance.isDebugMode)
                    throw e;
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            // Uses the same gating as OnPointerUp, so a press and its release pass or fail
            // together unless the lock or guide state changes between them.
            if (GuideManager.GetInstance().IsGuiding() && (GuideManager.GetInstance().OpenMapEvent ||
                GuideManager.GetInstance().LimitDragName.Contains(gameObject.name)))
            {

            }
            else
            {
                if (_EventChecker())
                {
                    return;
                }

                if (_UIBanner())
                {
                    return;
                }
            }
            try
            {
                for (int i = 0; i < _operators.Length; i++)
                {
                    _operators[i].OnEventDown(eventData);
                }

                if (onDown != null)
                {
                    onDown(eventData);
                }
            }
            catch (Exception e)
            {
                if (PlatformMetaData.Instance.isDebugMode)
                    throw e;
            }
        }

        /// <summary>
        /// Forwards a click without any of the guidance, lock, drag or UI checks in OnPointerClick,
        /// and catches handler exceptions the way the pointer handlers do.
        /// </summary>
        public void OnGuideClick()
        {
            try
            {
                for (int i = 0; i < _operators.Length; i++)
                {
                    _operators[i].OnEventClick(gameObject);
                }

                if (onClick != null)
                {
                    onClick(gameObject);
                }
            }
            catch (Exception e)
            {
                if (PlatformMetaData.Instance.isDebugMode)
                    throw e;
            }
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            // Set before any check, so clicks stay suppressed even when the drag itself is
            // filtered out.
            _isDraging = true;

            if (GuideManager.GetInstance().IsGuiding() &&
                (GuideManager.GetInstance().OpenMapDrag || GuideManager.GetInstance().OpenMapEvent))
            {
                // During guidance with map drag or map events open, IsSpeedUp is the only thing
                // that blocks the drag; the lock and UI checks are skipped.
                if(GuideManager.GetInstance().IsSpeedUp)
                {
                    return;
                }
            }
            else
            {
                if(_EventChecker())
                {
                    return;
                }

                if(_UIBanner())
                {
                    // Counted here so that OnDrag and OnEndDrag ignore the rest of a drag that
                    // started over UI.
                    _dragBanner++;
                    return;
                }
            }
            
            try
            {
                for (int i = 0; i < _operators.Length; i++)
                {
                    _operators[i].OnEventBeginDrag(eventData);
                }

                if (onBeginDrag != null)
                {
                    onBeginDrag(eventData);
                }
            }
            catch (Exception e)
            {
                if (PlatformMetaData.Instance.isDebugMode)
                    throw e;
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if(GuideManager.GetInstance().IsGuiding() &&
                (GuideManager.GetInstance().OpenMapDrag || GuideManager.GetInstance().OpenMapEvent))
            {
                if (GuideManager.GetInstance().IsSpeedUp)
                {
                    return;
                }
            }
            else
            {
                // Updates are dropped while locked or while a drag that started over UI is open.
                // No raycast runs per frame here.
                if (_EventChecker() || _dragBanner > 0)
                {
                    return;
                }
            }

            try
            {
                for (int i = 0; i < _operators.Length; i++)
                {
                    _operators[i].OnEventDrag(eventData);
                }

                if (onDrag != null)
                {
                    onDrag(eventData);
                }
            }
            catch (Exception e)
            {
                if (PlatformMetaData.Instance.isDebugMode)
                    throw e;
            }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            // Cleared before the checks, so a filtered drag still allows clicks again.
            _isDraging = false;

            if(GuideManager.GetInstance().IsGuiding() &&
                (GuideManager.GetInstance().OpenMapDrag || GuideManager.GetInstance().OpenMapEvent))
            {
                if (GuideManager.GetInstance().IsSpeedUp)
                {
                    return;
                }
            }
            else
            {
                // Takes back the count from OnBeginDrag before the lock check, so a drag that
                // started over UI ends without forwarding whatever the lock state.
                if (_dragBanner > 0)
                {
                    _dragBanner--;
                    return;
                }

                if (_EventChecker())
                {
                    return;
                }
            }

            try
            {
                for (int i = 0; i < _operators.Length; i++)
                {
                    _operators[i].OnEventEndDrag(eventData);
                }

                if (onEndDrag != null)
                {
                    onEndDrag(eventData);
                }
            }
            catch (Exception e)
            {
                if (PlatformMetaData.Instance.isDebugMode)
                    throw e;
            }

            // Reached only when the drag was not filtered above. The guide moves forward for a
            // clerk that passes _CanDown, for a wall building with isCanBuild set, or for any
            // other object whose name is in LimitDragName.
            List<string> limitDrags = GuideManager.GetInstance().LimitDragName;

            if (GuideManager.GetInstance().IsGuiding() && limitDrags.Contains(gameObject.name))
            {
                if (GetComponent<QuavaNixClerk>() != null)
                {
                    //检测服务员是否可以落座
                    if(GetComponent<QuavaNixClerk>()._CanDown())
                    {
                        GuidePanelController.GetInstance().NextGuide();
                    }
                }
                else if(GetComponent<QuavaNixWallBuilding>() != null)
                {
                    if(GetComponent<QuavaNixWallBuilding>().isCanBuild)
                    {
                        GuidePanelController.GetInstance().NextGuide();
                    }
                }
                else
                {
                    GuidePanelController.GetInstance().NextGuide();
                }
                
            }
        }

        public override void OnScroll(PointerEventData eventData)
        {
            // Not gated by guidance, locks or UI. scrollDelta.y is scaled by 0.1, so a wheel step
            // that reports 1 passes 0.1 to ChangeCameraSize.
            QuavaNixObjManager.instance.ChangeCameraSize(eventData.scrollDelta.y * 0.1f);
        }

        /// <summary>
        /// Returns true when either lock is set, and a true result means the caller ignores the
        /// event.
        /// </summary>
        private bool _EventChecker()
        {
            if(allEventLocker || eventLocker)
            {
                return true;
            }

            return false;
        }

        //判断鼠标位置是否包含UI Component
        private bool _UIBanner()
        {
            // Casts from the UI camera at Input.mousePosition rather than at eventData.position.
            // Any collider hit on the default raycast layers within 500 units counts as UI under
            // the pointer.
            Ray ray = QuavaNixObjManager.instance.uiCamera.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(ray, 500f))
            {
                return true;
            }
            return false;
        }
    }
}
