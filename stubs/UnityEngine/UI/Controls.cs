// Stand-in for the Unity engine's UI (UnityEngine.UI): Selectable, Button, Slider and the canvas helpers
// (CanvasScaler, GraphicRaycaster, GridLayoutGroup). They keep their values; a Button calls its onClick
// listeners when it receives a click or submit event (see ExecuteEvents).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour { }

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		/// <summary>The listeners of a click.</summary>
		public class ButtonClickedEvent
		{
			readonly List<System.Action> listeners = new List<System.Action>();

			public void AddListener(System.Action call) { listeners.Add(call); }
			public void RemoveAllListeners() { listeners.Clear(); }

			public void Invoke()
			{
				foreach (System.Action a in listeners.ToArray()) a();
			}
		}

		readonly ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (isActiveAndEnabled) m_OnClick.Invoke();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (isActiveAndEnabled) m_OnClick.Invoke();
		}
	}

	public class Slider : Selectable
	{
		float m_MaxValue = 1f;
		float m_Value;

		public float maxValue
		{
			get { return m_MaxValue; }
			set
			{
				m_MaxValue = value;
				m_Value = Mathf.Clamp(m_Value, 0f, m_MaxValue);
			}
		}

		/// <summary>Kept within 0..maxValue.</summary>
		public float value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp(value, 0f, m_MaxValue); }
		}
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800f, 600f);
	}

	public class GraphicRaycaster : UIBehaviour { }

	public abstract class LayoutGroup : UIBehaviour { }

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2(100f, 100f);
		public int constraintCount = 2;
	}
}
