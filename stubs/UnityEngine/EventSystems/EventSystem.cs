// Stand-in for the Unity engine's event system (UnityEngine.EventSystems). There is no pointer input; events
// reach components only when code sends them with ExecuteEvents.Execute, which calls every active and enabled
// component of the target that handles that event.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		/// <summary>The enabled event system, if the scene has one.</summary>
		public static EventSystem current { get; set; }

		void OnEnable()
		{
			if (current == null) current = this;
		}

		void OnDisable()
		{
			if (current == this) current = null;
		}
	}

	public class BaseEventData
	{
		protected readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public Vector2 scrollDelta;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

	/// <summary>Receives every pointer event on its object and hands it to the overriding class.</summary>
	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
		IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler, ISubmitHandler
	{
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerClick(PointerEventData eventData) { }
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }
		public virtual void OnScroll(PointerEventData eventData) { }
		public virtual void OnSubmit(BaseEventData eventData) { }
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerClickHandler> pointerClickHandler
		{
			get { return (h, d) => h.OnPointerClick((PointerEventData)d); }
		}

		public static EventFunction<ISubmitHandler> submitHandler
		{
			get { return (h, d) => h.OnSubmit(d); }
		}

		/// <summary>Calls the handler on each active and enabled component of target; true if there was one.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null) return false;
			var handlers = new List<T>();
			foreach (Component c in target.GetComponents<Component>())
			{
				Behaviour b = c as Behaviour;
				if (c is T && (b == null || b.isActiveAndEnabled)) handlers.Add((T)(object)c);
			}
			foreach (T h in handlers)
			{
				try { functor(h, eventData); }
				catch (System.Exception e) { Debug.LogException(e); }
			}
			return handlers.Count > 0;
		}
	}
}
