using System;
using UnityEngine;

/// <summary>
/// Plays the show animation of an object each time it is shown (it grows from nothing to its size)
/// and tells when it is fully shown.
/// </summary>
public class UIAnimation : MonoBehaviour
{
	public float duration = 0.3f;

	public Action Event_ShowEnd;

	bool mShowing;
	bool mOriginSaved;
	Vector3 mOriginScale;
	float mTimer;

	void OnEnable()
	{
		if (!mOriginSaved)
		{
			mOriginScale = transform.localScale;
			mOriginSaved = true;
		}
		mShowing = true;
		mTimer = 0f;
		transform.localScale = Vector3.zero;
	}

	void Update()
	{
		if (!mShowing)
		{
			return;
		}
		mTimer += RealTime.deltaTime;
		if (mTimer < duration)
		{
			transform.localScale = mOriginScale * (mTimer / duration);
			return;
		}
		transform.localScale = mOriginScale;
		mShowing = false;
		if (Event_ShowEnd != null)
		{
			Event_ShowEnd();
		}
	}
}
