// Stand-in for NGUI's events, controls and tools: EventDelegate, the controls that keep a value or a list
// of delegates (UIButton, UIEventTrigger, UIInput, UIProgressBar, UISlider, UIToggle), UICamera's state,
// RealTime and NGUITools. There is no device input: a click is an OnClick message sent to the object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

// A call to make later: a C# delegate.
public class EventDelegate
{
	public delegate void Callback();

	readonly Callback callback;

	public bool oneShot;

	public EventDelegate(Callback call) { callback = call; }

	bool Calls(Callback call) { return callback != null && callback.Equals(call); }

	// Runs the call; false when there is nothing to call.
	public bool Execute()
	{
		if (callback == null)
			return false;
		callback();
		return true;
	}

	// Runs each delegate of the list in turn; one-shot delegates leave the list as they run. A delegate
	// that throws is logged and the rest still run.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate del in list.ToList())
		{
			if (del == null || !list.Contains(del))
				continue;
			if (del.oneShot)
				list.Remove(del);
			try
			{
				del.Execute();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	// Adds the call unless the list already holds it.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		EventDelegate existing = list.FirstOrDefault(d => d != null && d.Calls(callback));
		if (existing != null)
			return existing;
		var del = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		return list != null && list.RemoveAll(d => d != null && d.Calls(callback)) > 0;
	}
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[HideInInspector] public GameObject tweenTarget;

	void OnClick() { EventDelegate.Execute(onClick); }
}

public class UIEventTrigger : MonoBehaviour
{
	// The trigger whose onClick delegates are running.
	public static UIEventTrigger current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		UIEventTrigger before = current;
		current = this;
		EventDelegate.Execute(onClick);
		current = before;
	}
}

// A text field: setting a different value writes it into its label and runs onChange.
public class UIInput : MonoBehaviour
{
	public UILabel label;
	public bool selectAllTextOnFocus = true;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string valueField = "";

	public string value
	{
		get { return valueField; }
		set
		{
			string v = value ?? "";
			if (v == valueField)
				return;
			valueField = v;
			if (label != null)
				label.text = v;
			EventDelegate.Execute(onChange);
		}
	}
}

// A bar from 0 to 1: setting a different value runs onChange.
public class UIProgressBar : MonoBehaviour
{
	public Transform thumb;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] float valueField = 1f;

	public float value
	{
		get { return valueField; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == valueField)
				return;
			valueField = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : UIProgressBar
{
}

public class UIToggle : MonoBehaviour
{
	[SerializeField] bool valueField;

	public bool value { get { return valueField; } set { valueField = value; } }
}

// The input camera's state; no device input sets it, callers (and tests) may.
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 totalDelta;
	}

	public static GameObject selectedObject;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static Vector3 lastWorldPosition;
}

// Time that ignores the time scale.
public static class RealTime
{
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

public static class NGUITools
{
	// A copy of the prefab under the parent, at the parent's origin, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
}
