// Stand-in for the NGUI widget kit: events and controls (EventDelegate, UIEventListener, UICamera, UIButtonColor,
// UIButton, UIToggle, UIToggledObjects, UIInput, UIPopupList, UIProgressBar, UISlider). There is no input: the
// delegates are public, and OnClick()/OnPress()… fire them the way NGUI's event camera would.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public void Execute() { if (mCallback != null) mCallback(); }

	/// <summary>Runs every delegate of the list. The list may change while it runs.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del != null) del.Execute();
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null || callback == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.mCallback == callback) return d;
		var del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return;
		list.Clear();
		if (callback != null) list.Add(new EventDelegate(callback));
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		return list.RemoveAll(d => d != null && d.mCallback == callback) > 0;
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public VoidDelegate onDragStart;
	public VoidDelegate onDragEnd;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;
	public VectorDelegate onDrag;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	public void OnClick() { if (onClick != null) onClick(gameObject); }
	public void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	public void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
	public void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
	public void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	public void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }
}

public class UICamera : MonoBehaviour
{
	static Camera mCurrentCamera;

	/// <summary>The camera of the last UI event; with no input, the main camera.</summary>
	public static Camera currentCamera { get { return mCurrentCamera != null ? mCurrentCamera : Camera.main; } set { mCurrentCamera = value; } }
}

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	protected State mState = State.Normal;
	public State state { get { return mState; } set { SetState(value, false); } }
	public virtual void SetState(State s, bool instant) { mState = s; }
}

public class UIButton : UIButtonColor
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	/// <summary>The game's own field on its copy of NGUI: data the guide passes with a triggered click.</summary>
	public string GuideData;

	/// <summary>Enabled, and its collider (if any) accepts touches. Setting it switches the collider and the Disabled state.</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null) { col.enabled = value; SetState(value ? State.Normal : State.Disabled, false); }
			else enabled = value;
		}
	}

	public void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

public class UIToggle : MonoBehaviour
{
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group;
	public bool startsActive;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	/// <summary>The game's own field on its copy of NGUI: data the guide passes with a triggered toggle.</summary>
	public string GuideData;

	bool mIsActive = true;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value);
		}
	}

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }

	/// <summary>Takes up startsActive and reports it through onChange, once.</summary>
	public void Start()
	{
		if (mStarted) return;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	public void OnClick() { if (enabled) value = !value; }

	public void Set(bool state, bool notify = true)
	{
		if (!mStarted) { mIsActive = state; startsActive = state; return; }
		if (mIsActive == state) return;
		if (group != 0 && state)
		{
			foreach (UIToggle t in list.ToArray())
				if (t != this && t.group == group) t.Set(false);
		}
		mIsActive = state;
		if (!notify) return;
		UIToggle prev = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = prev;
	}
}

public class UIToggledObjects : MonoBehaviour
{
	public List<GameObject> activate = new List<GameObject>();
	public List<GameObject> deactivate = new List<GameObject>();

	void Awake()
	{
		UIToggle toggle = GetComponent<UIToggle>();
		if (toggle != null) EventDelegate.Add(toggle.onChange, Toggle);
	}

	public void Toggle()
	{
		if (!enabled || UIToggle.current == null) return;
		bool val = UIToggle.current.value;
		foreach (GameObject go in activate) if (go != null) go.SetActive(val);
		foreach (GameObject go in deactivate) if (go != null) go.SetActive(!val);
	}
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public int characterLimit;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public bool isSelected { get; set; }

	string mValue = "";

	/// <summary>The typed text, cut at characterLimit; a change shows on the label and raises onChange.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (v == mValue) return;
			mValue = v;
			if (label != null) label.text = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue;

	public string value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			UIPopupList prev = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = prev;
		}
	}

	public void Clear() { items.Clear(); }
}

public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;

	/// <summary>0..1; a change raises onChange.</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (Mathf.Approximately(v, mValue)) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : UIProgressBar { }
