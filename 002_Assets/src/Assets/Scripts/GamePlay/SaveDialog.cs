/*
 * Dialog that slides up from below the screen when shown and back down when hidden, and is
 * deactivated only after the slide out finishes. IsVisible reports the requested state, so it
 * turns false as soon as hiding starts. It shows the image of the gained hero with the highest
 * final wisdom seen so far, or the character sprite if no hero has been recorded yet.
 */
using UnityEngine;

using SLGSanGuo.DataClass;

public class SaveDialog : FixedDialog
{
	public UITexture heroTexture;
	public UISprite xiaochanSprite;
	
	Hero mHero;
	
	bool mIsVisible;
	
	Vector3 inScreenPosition = new Vector3(0, -572, 0);
	Vector3 outScreenPosition = new Vector3(0, -855, 0);
	
	public override bool IsVisible
	{
		get
		{
			return mIsVisible;
		}
	}

	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		mIsVisible = visible;
		
		if (visible)
		{		
			pageGameObject.SetActive(visible);
			
			TweenPosition flyInScreen = TweenPosition.Begin(pageGameObject, 0.2f, inScreenPosition);
			flyInScreen.from = outScreenPosition;
			flyInScreen.method = UITweener.Method.EaseOutBack;
			
			// Clearing first leaves exactly one one-shot handler, even when show and hide calls
			// overlap.
			flyInScreen.onFinished.Clear();
			EventDelegate.Add(flyInScreen.onFinished, FlyInScreenFinish, true);

			heroTexture.gameObject.SetActive(mHero != null);
			xiaochanSprite.gameObject.SetActive(mHero == null);
		}
		else
		{
			// No start point is set, so the slide begins from the page's current position.
			TweenPosition flyOutScreen = TweenPosition.Begin(pageGameObject, 0.2f, outScreenPosition);
			flyOutScreen.method = UITweener.Method.EaseInBack;
			
			flyOutScreen.onFinished.Clear();
			EventDelegate.Add(flyOutScreen.onFinished, FlyOutScreenFinish, true);
		}
	}
	
	void FlyInScreenFinish()
	{
		
	}
	
	void FlyOutScreenFinish()
	{
		pageGameObject.SetActive(false);
	}
	
	public void UpdateMostIntelligentHero(Hero gainedHero)
	{
		if(gainedHero == null || !gainedHero.Gained)
		{
			return;
		}
		
		if(mHero == null)
		{
			mHero = gainedHero;
			Hero.LoadHeroImageScalable(mHero.SpriteNameText, heroTexture, true, 1);
		}
		else if(mHero.FinalWisdom < gainedHero.FinalWisdom)
		{
			// The hero is replaced only on strictly greater final wisdom, so a tie keeps the
			// earlier hero.
			mHero = gainedHero;
			Hero.LoadHeroImageScalable(mHero.SpriteNameText, heroTexture, true, 1);
		}
	}
}
