/*
 * Plays one trail effect with HOTween. PlayTrail runs three motions over the same duration:
 * posTransform slides from the start to the target position, rotTransform turns from the start to
 * the target angles, and tHeadTransform moves along its local x axis between 0 and maxRad as
 * moveType selects. Each earlier tween is killed before its replacement starts, so replaying
 * mid-flight restarts the effect instead of stacking motions.
 */
using UnityEngine;
using Holoville.HOTween;

public class SingleTrailFX : MonoBehaviour
{
	public Transform posTransform;
	public Transform rotTransform;
	public Transform tHeadTransform;

	private Tweener mPosTweener;
	private Tweener mRotTweener;
	private Sequence mTrailSequence;
	
	[ContextMenu("PlayTrail")]
	public void PlayTrail(Vector3 startPosition, Vector3 targetPosition, Vector3 startAngle, Vector3 targetAngle,  float maxRad, float duration, TrailMoveType moveType = TrailMoveType.MoveOutIn)
	{
	    if(mPosTweener != null)
        {
            mPosTweener.Kill();
        }
        
        posTransform.localPosition = startPosition;            
		TweenParms parms = new TweenParms();
		parms.Prop("localPosition", targetPosition)
		     .Ease(EaseType.EaseInSine)
		     .Delay(0f);
		
		mPosTweener = HOTween.To(posTransform, duration, parms);

        if(mRotTweener != null)
        {
            mRotTweener.Kill();
        }
        
		rotTransform.localEulerAngles = startAngle;            
		TweenParms parms2 = new TweenParms();
		parms2.Prop("localEulerAngles", targetAngle)
		      .Ease(EaseType.EaseOutSine)
		      .Delay(0f);
		      
		mRotTweener = HOTween.To(rotTransform, duration, parms2);
        
        if(mTrailSequence != null)
        {
            mTrailSequence.Kill();
        }
        
        // MoveIn starts the head at maxRad so its single tween can bring it back to zero; the
        // other types start it at zero.
        if(moveType == TrailMoveType.MoveIn)
        {
            tHeadTransform.localPosition = new Vector3(maxRad, 0f, 0f);
        }
        else
        {
		    tHeadTransform.localPosition = Vector3.zero;
		}
		TweenParms parms3 = new TweenParms();
		parms3.Prop("localPosition", new Vector3(maxRad, 0f, 0f))
		      .Ease(EaseType.EaseInSine);
		      
		TweenParms parms4 = new TweenParms();
		parms4.Prop("localPosition", Vector3.zero)
		      .Ease(EaseType.EaseOutSine);
		      
		mTrailSequence = new Sequence();
		// MoveOutIn splits the time 52/48: with duration 1, the head goes out to maxRad in 0.52
		// seconds and back in 0.48. Any type other than MoveIn or MoveOutIn moves only outward.
		if(moveType == TrailMoveType.MoveOutIn)
		{
		    mTrailSequence.Append(HOTween.To(tHeadTransform, duration * 0.52f, parms3));
		    mTrailSequence.Append(HOTween.To(tHeadTransform, duration * 0.48f, parms4));    
		}
		else if(moveType == TrailMoveType.MoveIn)
        {
            mTrailSequence.Append(HOTween.To(tHeadTransform, duration, parms4));
        }
        else
        {
            mTrailSequence.Append(HOTween.To(tHeadTransform, duration, parms3));
        }
		mTrailSequence.Play();
	}
}
