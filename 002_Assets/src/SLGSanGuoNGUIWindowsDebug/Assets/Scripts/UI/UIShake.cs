using UnityEngine;

/// <summary>
/// Shakes an object (a quick swing to and fro, then a pause) to draw the eye, until stopped.
/// </summary>
public class UIShake : MonoBehaviour
{
	public float angle = 12f;
	public float shakeTime = 0.5f;
	public int swingCount = 3;
	public float pauseTime = 1.5f;

	bool mShaking;
	bool mOriginSaved;
	Quaternion mOriginRotation;
	float mTimer;

	/// <summary>
	/// randomStart: begin at a random point of the cycle, so that objects shaking together don't move as one.
	/// </summary>
	public void StartShake(bool randomStart = false)
	{
		if (!mOriginSaved)
		{
			mOriginRotation = transform.localRotation;
			mOriginSaved = true;
		}
		mShaking = true;
		mTimer = randomStart ? Random.Range(0f, shakeTime + pauseTime) : 0f;
	}

	public void StopShake()
	{
		mShaking = false;
		if (mOriginSaved)
		{
			transform.localRotation = mOriginRotation;
		}
	}

	void Update()
	{
		if (!mShaking)
		{
			return;
		}
		mTimer = (mTimer + RealTime.deltaTime) % (shakeTime + pauseTime);
		float z = 0f;
		if (mTimer < shakeTime)
		{
			z = angle * Mathf.Sin(mTimer / shakeTime * swingCount * 2f * Mathf.PI);
		}
		transform.localRotation = mOriginRotation * Quaternion.Euler(0f, 0f, z);
	}
}
