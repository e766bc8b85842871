using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tweens a bare number: nothing moves, the onUpdate delegates read the value (through UITweener.current) as it goes.
/// </summary>
public class TweenValue : UITweener
{
	public float from;
	public float to = 1f;
	public List<EventDelegate> onUpdate = new List<EventDelegate>();

	float mValue;

	public float value
	{
		get { return mValue; }
		set { mValue = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);

		UITweener before = current;
		current = this;
		EventDelegate.Execute(onUpdate);
		current = before;
	}

	public static TweenValue Begin(GameObject go, float duration, float value)
	{
		TweenValue comp = Begin<TweenValue>(go, duration);
		comp.from = comp.value;
		comp.to = value;
		comp.EndNowIfInstant();
		return comp;
	}
}
