/*
 * Lerps from "from" to "to" as UITweener advances its factor, and writes each value to every child
 * widget, inactive ones included. Begin starts from the current alpha, so the fade continues from
 * what is on screen.
 */
using UnityEngine;

/// <summary>
/// Tweens the alpha of every widget under the object (TweenAlpha drives one widget only).
/// </summary>
public class TweenAlphaAddon : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float mValue = 1f;

	public float value
	{
		get
		{
			// Reads the first active widget only; with none, it returns the last value set, so an
			// all-inactive object still reports its tweened alpha.
			UIWidget widget = GetComponentInChildren<UIWidget>();
			return widget != null ? widget.alpha : mValue;
		}
		set
		{
			mValue = value;
			foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
			{
				widget.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlphaAddon Begin(GameObject go, float duration, float alpha)
	{
		TweenAlphaAddon comp = Begin<TweenAlphaAddon>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		comp.EndNowIfInstant();
		return comp;
	}
}
