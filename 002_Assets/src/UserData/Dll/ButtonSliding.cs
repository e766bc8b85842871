/*
 * Slides and fades a button between a hidden and a shown spot with HOTween. Init must run first to
 * record both spots and collect the child widgets; later calls to it do nothing. Show and Hide
 * each start 0.33-second position and Alpha tweens, delayed by index times 0.1 seconds, so index 3
 * starts 0.3 seconds after index 0.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;

public class ButtonSliding : MonoBehaviour {
	private Vector3 mHideLocalPosition;
	private Vector3 mShowLocalPosition;

	private UIWidget[] mWidgetArray;

	private float mAlpha = 1f;
	private bool mIsInited;
	private int mShowIndex;
	private int mHideIndex;

	private Tweener mAlphaTween;
	private Tweener mPositionTween;

	/// <summary>
	/// This is a property so HOTween can tween it by name. The setter pushes the value to every
	/// collected widget, or only stores it before Init.
	/// </summary>
	public float Alpha {
		get { return mAlpha; }
		set 
		{ 
			mAlpha = value;

			if (mWidgetArray!=null)
			{
				for(int i=0; i<mWidgetArray.Length; i++)
				{
					mWidgetArray[i].alpha = mAlpha;
				}
			}
		}
	}

	public void Init(Transform hideTransform, Transform showTransform, int showIndex, int hideIndex)
	{
		if (!mIsInited)
		{
			// Target world positions are converted into the parent's local space because the
			// tweens drive localPosition.
			mHideLocalPosition = transform.parent.InverseTransformPoint(hideTransform.position);
			mShowLocalPosition = transform.parent.InverseTransformPoint(showTransform.position);
			
			mWidgetArray = GetComponentsInChildren<UIWidget>(true);
			
			mShowIndex = showIndex;
			mHideIndex = hideIndex;
			
			mIsInited = true;
		}
	}

	public void Show()
	{
		TweenParms parms = new TweenParms();
		parms.Prop( "localPosition",  mShowLocalPosition );
		parms.Delay( mShowIndex* 0.1f );
		parms.Ease( EaseType.EaseOutSine );
		
		// Killing the running tween stops an earlier Show or Hide from fighting this one.
		if (mPositionTween!=null)
			mPositionTween.Kill();
		
		mPositionTween = HOTween.To( transform, 0.33f, parms );
		
		TweenParms alphaParms = new TweenParms();
		alphaParms.Prop( "Alpha",  1f );
		alphaParms.Delay( mShowIndex*0.1f );
		
		if (mAlphaTween!=null)
			mAlphaTween.Kill();
		
		mAlphaTween = HOTween.To( this, 0.33f, alphaParms );
	}

	public void Hide()
	{
		TweenParms parms = new TweenParms();
		parms.Prop( "localPosition",  mHideLocalPosition );
		parms.Delay( mHideIndex* 0.1f );
		parms.Ease( EaseType.EaseInOutSine );
		
		if (mPositionTween!=null)
			mPositionTween.Kill();
		
		mPositionTween = HOTween.To( transform, 0.33f, parms );
		
		TweenParms alphaParms = new TweenParms();
		alphaParms.Prop( "Alpha",  0f );
		alphaParms.Delay( mHideIndex*0.1f );
		
		if (mAlphaTween!=null)
			mAlphaTween.Kill();
		
		mAlphaTween = HOTween.To( this, 0.33f, alphaParms );
	}
}
