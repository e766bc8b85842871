using UnityEngine;

/// <summary>
/// Makes an object throb (its scale swells and shrinks back) to draw the eye, until stopped.
/// </summary>
public class UIScale : MonoBehaviour
{
	public float maxScale = 1.1f;
	public float period = 0.8f;

	bool mScaling;
	bool mOriginSaved;
	Vector3 mOriginScale;
	float mTimer;

	public void StartScale()
	{
		if (!mOriginSaved)
		{
			mOriginScale = transform.localScale;
			mOriginSaved = true;
		}
		mScaling = true;
		mTimer = 0f;
	}

	public void StopScale()
	{
		mScaling = false;
		if (mOriginSaved)
		{
			transform.localScale = mOriginScale;
		}
	}

	void Update()
	{
		if (!mScaling)
		{
			return;
		}
		mTimer = (mTimer + RealTime.deltaTime) % period;
		float factor = Mathf.Sin(mTimer / period * Mathf.PI);
		transform.localScale = mOriginScale * (1f + (maxScale - 1f) * factor);
	}
}
