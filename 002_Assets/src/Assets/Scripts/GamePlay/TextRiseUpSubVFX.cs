/*
 * Raises the object from its first recorded local position by riseDistance while the label's alpha
 * falls from 1 to 0, then deactivates the object. Each PlayAnimation restarts from progress 0.
 */
using UnityEngine;

// One text that rises and fades out, then hides itself.
public class TextRiseUpSubVFX : MonoBehaviour
{
	public UILabel label;
	public float riseDistance = 100f;
	public float duration = 1f;

	private float mSpeedFactor = 1f;
	private Vector3 mStartPosition;
	private bool mInited;
	private bool mIsPlaying;
	private float mProgress;

	public float SpeedFactor
	{
		get { return mSpeedFactor; }
		set { mSpeedFactor = value; }
	}

	public void Init()
	{
		// The start position is captured only once, so each replay starts from the same spot even
		// though Apply has moved the transform.
		if (!mInited)
		{
			mStartPosition = transform.localPosition;
			mInited = true;
		}
	}

	public void SetText(string text)
	{
		label.text = text;
	}

	public void SetTextColor(Color color)
	{
		label.color = color;
	}

	public void PlayAnimation()
	{
		Init();
		gameObject.SetActive(true);
		mProgress = 0f;
		mIsPlaying = true;
		Apply();
	}

	void Update()
	{
		if (!mIsPlaying)
		{
			return;
		}

		// Progress grows by deltaTime times SpeedFactor over duration; with duration 1 and
		// SpeedFactor 2, the play ends after about 0.5 s, and a duration of 0 ends it on the first
		// frame.
		mProgress = duration > 0f ? Mathf.Min(1f, mProgress + Time.deltaTime * mSpeedFactor / duration) : 1f;
		Apply();

		if (mProgress >= 1f)
		{
			mIsPlaying = false;
			gameObject.SetActive(false);
		}
	}

	void OnDisable()
	{
		// Any disable stops the play, so reactivating the object does not resume it.
		mIsPlaying = false;
	}

	void Apply()
	{
		transform.localPosition = mStartPosition + Vector3.up * riseDistance * mProgress;
		label.alpha = 1f - mProgress;
	}
}
