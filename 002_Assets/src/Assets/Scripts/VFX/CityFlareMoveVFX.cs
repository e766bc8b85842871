/*
 * Loops a ProFlare back and forth forever with HOTween. One tween moves the object's local
 * position, and the other shifts the anamorphic value of flare elements 5 and 6. Disabling the
 * object pauses both tweens and enabling it resumes them.
 */
using UnityEngine;
using Holoville.HOTween;

public class CityFlareMoveVFX :MonoBehaviour{

    public ProFlare flare;

    Tweener mTweener1;
    Tweener mTweener2;

    public Vector3 Position { get { return transform.localPosition; } set { transform.localPosition = value; } }
    /// <summary>
    /// HOTween reaches these properties through the name strings in Start, so renaming them breaks
    /// the tweens.
    /// </summary>
    public Vector3 FlareCastPosition { get { return flare.Elements[6].Anamorphic; } set { flare.Elements[6].Anamorphic = value; flare.Elements[5].Anamorphic = value; } }

	// Use this for initialization
	void Start () {
        TweenParms mTweenParms1 = new TweenParms();

        // One yoyo leg takes 58 seconds for the position and 9 seconds for the flare cast.
        mTweenParms1.Prop("Position", new Vector3(86f,609f, 18f)).Ease(EaseType.EaseInOutSine).Loops(-1, LoopType.Yoyo);
        mTweener1=HOTween.To(this,58f,mTweenParms1);

        TweenParms mTweenParms2 = new TweenParms();
        mTweenParms2.Prop("FlareCastPosition", new Vector3(0f, .1f, 0f)).Ease(EaseType.EaseInOutSine).Loops(-1, LoopType.Yoyo);
        mTweener2 = HOTween.To(this, 9f, mTweenParms2);
	}
	
    void OnDisable() {
        if (mTweener1 != null) {
            mTweener1.Pause();
        }

        if (mTweener2 != null) {
            mTweener2.Pause();
        }
    }

    void OnEnable() {
        // The null checks cover OnEnable running before Start has created the tweens.
        if (mTweener1 != null) {
            mTweener1.Play();
        }

        if (mTweener2 != null) {
            mTweener2.Play();
        }
    }
}
