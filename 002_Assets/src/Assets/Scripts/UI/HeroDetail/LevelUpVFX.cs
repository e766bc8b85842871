/*
 * PlayAnimation restarts every child particle system and arms the timer. Update counts the timer
 * down in scaled time, and Finish then stops the particles and deactivates the object. If the
 * object is disabled early, the flag is cleared, so it stays idle after a later enable until
 * PlayAnimation is called again.
 */
using UnityEngine;

// The level-up burst: shown and played for duration, then hidden again.
public class LevelUpVFX : MonoBehaviour
{
	public float duration = 1f;

	private bool mIsPlay;
	private float mTimer;

	public bool IsPlay
	{
		get { return mIsPlay; }
	}

	public void PlayAnimation()
	{
		mTimer = duration;
		mIsPlay = true;
		gameObject.SetActive(true);

		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].Stop();
			particles[i].Play();
		}
	}

	void Update()
	{
		if (!mIsPlay)
		{
			return;
		}

		mTimer -= Time.deltaTime;
		if (mTimer <= 0f)
		{
			Finish();
		}
	}

	void OnDisable()
	{
		mIsPlay = false;
	}

	void Finish()
	{
		mIsPlay = false;

		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].Stop();
		}

		gameObject.SetActive(false);
	}
}
