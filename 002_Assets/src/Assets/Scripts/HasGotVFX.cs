/*
 * Each PlayAnimation activates the object and starts its own coroutine, so overlapping plays are
 * counted, and IsPlaying holds until the last play's animationTime ends. OnFinished and
 * OnBufferTimeFinished fire once per play.
 */
using UnityEngine;
using System.Collections;

// The "has got" stamp: plays for animationTime, then OnFinished; bufferTime later, OnBufferTimeFinished.
public class HasGotVFX : MonoBehaviour
{
	public float animationTime = 0.5f;
	public float bufferTime = 1f;

	public event System.Action OnFinished;
	public event System.Action OnBufferTimeFinished;

	private int mPlayingCount;

	public bool IsPlaying
	{
		get { return mPlayingCount > 0; }
	}

	public void PlayAnimation()
	{
		gameObject.SetActive(true);
		StartCoroutine(PlayRoutine());
	}

	IEnumerator PlayRoutine()
	{
		mPlayingCount++;
		yield return new WaitForSeconds(animationTime);
		mPlayingCount--;

		if (OnFinished != null)
		{
			OnFinished();
		}

		yield return new WaitForSeconds(bufferTime);

		if (OnBufferTimeFinished != null)
		{
			OnBufferTimeFinished();
		}
	}

	void OnDisable()
	{
		// Deactivating the object stops its coroutines, so the decrements they still owed are
		// replaced by this reset to zero.
		mPlayingCount = 0;
	}
}
