/*
 * Shows a tip dialog with no yes/no buttons. When it has a target transform, closing shrinks the
 * dialog, flies it to the target and fades the character sprite, then hides it and pulses a flash
 * over a sprite on the target. SetContent snapshots the starting layout once through
 * InitCloseAnimation and restores it on every reuse, so the state left by a previous close
 * animation does not carry over. Without a target, closing just hides the dialog.
 */
using UnityEngine;
using Holoville.HOTween;

public class HelpTipOnceDialog : AutoDialog
{
	public Transform rootTransform;
	public GameObject contentObject;
	public UISprite xiaochanSprite;
	public UISprite flashSprite;
	public UIPanel contentPanel;
	
	Tweener scaleTween;
	Tweener positionTween;
	Tweener alphaTween;
	Tweener flashTween;
	Tweener contentTween;
	
	Transform mTransform;
	
	bool closeAnimationInited = false;
	Vector3 originPosition;
	Vector3 originScale;
	float originAlpha;
	Vector2 originOffset;
	
	void Start()
	{
		yesButton.SetActive(false);
		noButton.SetActive(false);
	}

	public void SetContent(string titleText, string contentText, Transform toTransform)
	{
		// The snapshot must be taken here, before any tween has run, so that the following lines
		// can undo a previous close animation.
		InitCloseAnimation();
		contentObject.SetActive(true);
		titleLabel.text = titleText;
		contentLabel.text = contentText;
		
		rootTransform.position = originPosition;
		rootTransform.localScale = originScale;
		xiaochanSprite.alpha = originAlpha;
		contentPanel.clipOffset = originOffset;

		// A null target makes CloseButtonOnClick hide the dialog immediately instead of animating
		// it.
		mTransform = null;
		if(toTransform != null)
		{
			mTransform = toTransform;
		}
	}
	
	void OnDialogClosed()
	{
		InitCloseAnimation();
		
		// Killing tweens left from an earlier close keeps two tweens from driving the same
		// property at once.
		if(scaleTween != null)
		{
			scaleTween.Kill();
		}
		if(positionTween != null)
		{
			positionTween.Kill();
		}
		if(alphaTween != null)
		{
			alphaTween.Kill();
		}
		if(contentTween != null)
		{
			contentTween.Kill();
		}
		
		TweenParms scaleParms = new TweenParms();
		scaleParms.Prop("localScale", new Vector3(0.24f, 0.24f, 0.24f));
		scaleParms.Delay(0);
		scaleParms.Ease(EaseType.EaseInBack);
		scaleParms.OnComplete(OnCloseAnimationFinished);
		// Only this 0.4 s scale tween triggers the hide and the flash. The position tween runs
		// from 0.2 to 0.47 s and the fade runs from 0.28 to 0.53 s.
		scaleTween = HOTween.To(rootTransform, 0.4f, scaleParms);
		
		TweenParms positionParms = new TweenParms();
		positionParms.Prop("position", mTransform.position);
		positionParms.Ease(EaseType.EaseInOutSine);
		positionParms.Delay(0.2f);
		positionTween = HOTween.To(rootTransform, 0.27f, positionParms);
		
		TweenParms alphaParms = new TweenParms();
		alphaParms.Prop("alpha", 0f);
		alphaParms.Delay(0.28f);
		alphaTween = HOTween.To(xiaochanSprite, 0.25f, alphaParms);
		
		TweenParms contentParms = new TweenParms();
		contentParms.Prop("clipOffset", new Vector2(0f, 470f));
		contentTween = HOTween.To(contentPanel, 0.2f, contentParms);
	}
	
	void DoFlashAnimation()
	{
		if(flashTween != null)
		{
			flashTween.Kill();
		}
		
		if(mTransform == null)
		{
			return;
		}
		
		UISprite targetSprite = null;
		UISprite[] uiSprites = mTransform.GetComponentsInChildren<UISprite>();
		if(uiSprites == null)
		{
			return;
		}
		
		for(int i = 0; i < uiSprites.Length; i++)
		{
			// Only the first sprite under the target with exactly this sprite name gets the flash.
			// If no sprite matches, no flash is shown.
			if(uiSprites[i].spriteName == "ui_component_0104")
			{
				targetSprite = uiSprites[i];
				break;
			}
		}
		if(targetSprite == null)
		{
			return;
		}
		
		// The flash is reparented before its world position is copied, so it stays attached to the
		// target.
		flashSprite.transform.parent = mTransform;
		flashSprite.transform.localScale = targetSprite.transform.localScale;
		
		flashSprite.alpha = 0;
		flashSprite.transform.position = targetSprite.transform.position;
		flashSprite.width = targetSprite.width;
		flashSprite.height = targetSprite.height;
		
		TweenParms flashParms = new TweenParms();
		flashParms.Prop("alpha", 0.9f);
		// Six 0.2 s yoyo loops give three fade-in/fade-out pulses over 1.2 s, ending at alpha 0.
		flashParms.Loops(6, LoopType.Yoyo);
		flashTween = HOTween.To(flashSprite, 0.2f, flashParms);
	}
	
	void InitCloseAnimation()
	{
		if(!closeAnimationInited)
		{
			originScale = rootTransform.localScale;
			originPosition = rootTransform.position;
			originAlpha = 1;
			originOffset = contentPanel.clipOffset;
			closeAnimationInited = true;
		}
	}
	
	void OnCloseAnimationFinished()
	{
		DoShow(false);
		DoFlashAnimation();
	}
	
	public override void CloseButtonOnClick() 
	{
		// Clicks are ignored unless anyTouchClose is set. The close callback runs right away, not
		// after the animation.
		if(anyTouchClose){
			if(mTransform == null)
			{
				DoShow(false);
			}
			else
			{
				OnDialogClosed();
			}
			
			if (closeCallback != null) 
			{
				closeCallback();
			}				
			if (!newInstanceCalled) 
			{
				ClearCallback();
			}
		}
	}
}
