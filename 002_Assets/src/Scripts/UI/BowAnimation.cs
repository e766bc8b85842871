/*
 * Every three seconds on NGUI's RealTime clock, replays a light particle burst, an ease-in
 * position tween and an alpha tween, each from its beginning.
 */
using UnityEngine;

public class BowAnimation : MonoBehaviour {

	public ParticleSystem lightParticle;
	public TweenAlpha panelTweenAlpha;
	public TweenPosition controlTweenPosition;

	private float timer;

	// Use this for initialization
	void Start () {
		lightParticle.playOnAwake = false;
	}
	
	// Update is called once per frame
	void Update () {
		timer += RealTime.deltaTime;
		if (timer > 3f) {
			DoAnimation ();
			// The timer resets to zero rather than subtracting three seconds, so any overshoot of
			// a frame is dropped.
			timer = 0f;
		}
	}

	void DoAnimation () {
		lightParticle.Play ();

		controlTweenPosition.ResetToBeginning ();
		controlTweenPosition.method = UITweener.Method.EaseIn;
		controlTweenPosition.PlayForward ();

		panelTweenAlpha.ResetToBeginning ();
		panelTweenAlpha.PlayForward ();
	}
}
