// Stand-in for NGUI's tweens: UITweener and TweenPosition, TweenScale, TweenAlpha, TweenRotation and
// TweenHeight, UIPlayTween and SpringPanel. Nothing moves over time: a tween that is played (or enabled)
// jumps to its end on its next Update, then, as a Once tween, disables itself and runs its onFinished
// delegates; a looping tween just takes its end value.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		EaseInBack,
		EaseOutBack,
	}

	public enum Style
	{
		Once,
		PingPong,
	}

	// The tween whose onFinished delegates are running.
	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	[HideInInspector] public GameObject eventReceiver;
	[HideInInspector] public string callWhenFinished;

	bool forward = true;
	bool pending;

	void OnEnable() { pending = true; }

	void Update()
	{
		if (!pending)
			return;
		pending = false;
		OnUpdate(forward ? 1f : 0f, true);
		if (style != Style.Once)
			return;
		enabled = false;
		UITweener before = current;
		current = this;
		EventDelegate.Execute(onFinished);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		current = before;
	}

	public void Play(bool forward)
	{
		this.forward = forward;
		pending = true;
		enabled = true;
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	// Back to where the current direction starts: the start value, or the end value when reversed.
	public void ResetToBeginning() { OnUpdate(forward ? 0f : 1f, false); }

	// Applies the value at a point of the tween: 0 is its start, 1 its end.
	protected abstract void OnUpdate(float factor, bool isFinished);

	// The tween of that type on the object (added if missing), set to play forward once.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>() ?? go.AddComponent<T>();
		comp.duration = duration;
		comp.style = Style.Once;
		comp.forward = true;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.pending = true;
		comp.enabled = true;
		return comp;
	}

	// A tween of no duration takes its end value at once, without its onFinished delegates.
	protected void EndNowIfInstant()
	{
		if (duration > 0f)
			return;
		OnUpdate(1f, true);
		pending = false;
		enabled = false;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Vector3.Lerp(from, to, factor); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		comp.EndNowIfInstant();
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Vector3.Lerp(from, to, factor); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		comp.EndNowIfInstant();
		return comp;
	}
}

// Drives the alpha of the widget or panel on its object (else the first one below it).
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float alphaValue = 1f;

	UIRect Rect { get { return GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>(); } }

	public float value
	{
		get
		{
			UIRect rect = Rect;
			return rect != null ? rect.alpha : alphaValue;
		}
		set
		{
			alphaValue = value;
			UIRect rect = Rect;
			if (rect != null)
				rect.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		comp.EndNowIfInstant();
		return comp;
	}
}

// From and to are Euler angles.
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Quaternion.Euler(Vector3.Lerp(from, to, factor)); }
}

// Drives the height of the widget on its object.
public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;

	int heightValue = 100;

	public int value
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			return widget != null ? widget.height : heightValue;
		}
		set
		{
			heightValue = value;
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
				widget.height = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.RoundToInt(Mathf.Lerp(from, to, factor)); }
}

// Plays the tweens on its target (its own object unless set) and runs onFinished once they all finished.
public class UIPlayTween : MonoBehaviour
{
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[SerializeField, HideInInspector] GameObject target;
	int running;

	public GameObject tweenTarget
	{
		get { return target != null ? target : gameObject; }
		set { target = value; }
	}

	public void Play(bool forward)
	{
		UITweener[] tweens = tweenTarget.GetComponents<UITweener>();
		running = tweens.Length;
		if (running == 0)
		{
			EventDelegate.Execute(onFinished);
			return;
		}
		foreach (UITweener tween in tweens)
		{
			EventDelegate.Add(tween.onFinished, TweenFinished, true);
			tween.Play(forward);
		}
	}

	void TweenFinished()
	{
		if (--running == 0)
			EventDelegate.Execute(onFinished);
	}
}

// Moves a scroll view's panel to a target position: on its next Update it is there (the panel's clip
// offset moving the other way), runs onUpdated and onFinished, and disables itself.
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public delegate void OnUpdated();

	public Vector3 target;
	public float strength = 10f;
	public OnFinished onFinished;
	public OnUpdated onUpdated;

	void Update()
	{
		Vector3 delta = target - transform.localPosition;
		transform.localPosition = target;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
			panel.clipOffset = new Vector2(panel.clipOffset.x - delta.x, panel.clipOffset.y - delta.y);
		UIScrollView scrollView = GetComponent<UIScrollView>();
		if (scrollView != null)
			scrollView.scrollOffset = delta;
		if (onUpdated != null)
			onUpdated();
		enabled = false;
		if (onFinished != null)
			onFinished();
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.onUpdated = null;
		sp.enabled = true;
		return sp;
	}
}
