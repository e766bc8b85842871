/*
 * Grid cell for one hero in the hero list. Setting Hero moves the gain, lose, level, evolve-level,
 * state and notify subscriptions from the old hero to the new one. Refresh then redraws the name,
 * level, notify dot, portrait, quality frame, nation and eye animation. Each later event redraws
 * only what it affects. A click opens the detail page with the whole list for a gained hero, or
 * only this hero otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroItem : MonoBehaviour 
{
	public UITexture heroTexture;
	public UILabel nameLabel1;
	public UILabel nameLabel2;
	public UILabel nameShadowLabel;
	public UISprite outlineSprite;
	public UIGradientSprite fillSprite;
	public int nation;
	public UISprite nationSprite;
	public UILabel levelLabel;

	public GameObject notifyDot;	
	public GameObject eyeAnimationContent;
	
	Hero hero;
	
	public Hero Hero
	{
		get{ return hero; }
		set
		{
			if (hero != null)
			{
				hero.Event_Gain -= GainHero;
				hero.Event_Lose -= LoseHero;
				hero.Event_ELevelChanged -= ELevelChanged;
				hero.Event_LevelChanged -= HeroLevelChanged;
				hero.Event_StateChanged -= HeroStateChanged;
				hero.Event_HasNotifyChanged -= HeroHasNofityChanged;
			}
			
			hero = value;
			if (hero != null)
			{
				hero.Event_Gain += GainHero;
				hero.Event_Lose += LoseHero;
				hero.Event_ELevelChanged += ELevelChanged;
				hero.Event_LevelChanged += HeroLevelChanged;
				hero.Event_StateChanged += HeroStateChanged;
				hero.Event_HasNotifyChanged += HeroHasNofityChanged;
			}
						
			Refresh();
		}
	}
	
	
	public void Refresh()
	{
		RefreshHeroName();
		RefreshHeroLevel();		
		RefreshNotifyDot();
		RefreshHeroTexture();
		RefreshHeroOutline();
		RefreshHeroNation();		
		RefreshEyeAnimation();
	}
	
	void RefreshHeroTexture()
	{
		// An ungained hero shows the shared unknown-hero portrait instead of its own.
		if (hero.Gained)
		{
			Hero.LoadHeroImageScalable(hero.SpriteNameText, heroTexture, true, 1);
		}
		else
		{
			Hero.LoadHeroImageScalable(Hero.UnknownHero.SpriteNameText, heroTexture, true, 1);
		}
	}
	
	void RefreshHeroName()
	{
		// Gradient and shadow colours are copied from the hero UI's reference labels at a fixed
		// index, so restyling those labels restyles every cell.
		nameLabel1.gradientTop = UISystem.Instance.heroUI.nameLabelList[3].gradientTop;
		nameLabel1.gradientBottom = UISystem.Instance.heroUI.nameLabelList[3].gradientBottom;
		nameLabel2.gradientTop = nameLabel1.gradientTop;
		nameLabel2.gradientBottom = nameLabel1.gradientBottom;
		nameShadowLabel.gradientTop = UISystem.Instance.heroUI.nameShadowLabelList[3].gradientTop;
		nameShadowLabel.gradientBottom = UISystem.Instance.heroUI.nameShadowLabelList[3].gradientBottom;
		nameShadowLabel.effectColor = UISystem.Instance.heroUI.nameShadowLabelList[3].effectColor;
		
		nameLabel1.text = hero.NameSimpleText;
		nameLabel2.text = hero.NameSimpleText;
		nameShadowLabel.text = hero.NameSimpleText;		
	}

	void RefreshHeroLevel()
	{
		levelLabel.text = string.Format(LocalizationTool.GetText("level_"), hero.Level);
		levelLabel.gameObject.SetActive(hero.Gained);
	}
	
	void RefreshHeroOutline()
	{
		// Quality is 1-based while the outline and colour arrays are 0-based: quality 3 reads
		// element 2.
		outlineSprite.spriteName = Constant.qualityOutlineSpriteNameArray2[hero.HeroData.Quality - 1];
		// The fill is shown only once the hero has evolved at least once, that is, with ELevel
		// above 0.
		if (this.Hero.ELevel > 0)
		{
			fillSprite.gameObject.SetActive (true);
			fillSprite.BottomColor = Constant.heroFillBottomColorArray[hero.HeroData.Quality - 1];
			fillSprite.TopColor = Constant.heroFillTopColorArray[hero.HeroData.Quality - 1];
		}
		else
		{
			fillSprite.gameObject.SetActive (false);
		}
	}
	
	void RefreshHeroNation()
	{
		if (hero.Gained)
		{
			nationSprite.gameObject.SetActive(true);
			this.nation = hero.Nation;
			// The sprite name is built from the nation number: nation 2 gives hero_nation_02, and
			// nation 12 would give hero_nation_012.
			nationSprite.spriteName = string.Format("hero_nation_0{0}", hero.Nation);
			this.nation = hero.Nation;
		}
		else
		{
			nationSprite.gameObject.SetActive(false);
		}
	}
	
	void RefreshEyeAnimation()
	{
		eyeAnimationContent.SetActive(Hero != null && Hero.Id == HeroId.DaFaNiZhang && Hero.Gained);
	}
	
	void RefreshNotifyDot()
	{
		notifyDot.SetActive(hero.HasNofity);
	}
	
	public void HeroItemOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.Instance.heroDetailUI.SetPageVisible(true, 0, 0);		
		if (hero.Gained)
		{
			UISystem.Instance.heroDetailUI.SetContent(UISystem.Instance.heroUI.HeroList, hero);
		}
		else
		{
			// An ungained hero is passed in a one-item list, so the detail page receives only this
			// hero.
			UISystem.Instance.heroDetailUI.SetContent(new List<Hero>(1){hero}, hero);
		}
		
		// During the tutorial step that points at hero detail, the list's scrolling is re-enabled
		// and the tutorial advances.
		if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoHeroDetail)
		{
			UISystem.Instance.heroUI.scrollView.enabled = true;
			TutorialManager.NextStep();
		}
	}
	
	void GainHero(Hero hero)
	{
		Refresh();
	}
	
	void LoseHero(Hero hero)
	{
		Refresh();
	}
		
	void ELevelChanged(Hero _hero)
	{		
		// An evolve-level change redraws the name and the quality frame, whose fill depends on
		// ELevel.
		RefreshHeroName();
		RefreshHeroOutline();
	}
	
	void HeroLevelChanged(Hero hero)
	{
		RefreshHeroLevel();
	}
	
	void HeroStateChanged(Hero hero)
	{
	}
	
	void HeroHasNofityChanged(Hero hero)
	{
		RefreshNotifyDot();
	}	
}
