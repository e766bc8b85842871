/*
 * Member slot that shows a hero's portrait and short name when its id resolves, with a forbidden
 * mark when the hero cannot be dispatched. An unknown id shows the empty-slot sprite. A click
 * plays a sound and opens the hero's description.
 */
using UnityEngine;

public class HeroGroupMemberItem : MonoBehaviour 
{	
	public UILabel heroNameLabel;
	public UITexture heroTexture;
	public UISprite noHeroSprite;
	public UISprite forbiddenSprite;
	
	HeroId mHeroId;
	
	public void Reset(HeroId heroId)
	{
		Hero hero = null;
		// The id is stored even when the lookup fails, so a click must check it again.
		this.mHeroId = heroId;
		if(GameSystem.Heros.TryGetValue(heroId, out hero))
		{
			noHeroSprite.gameObject.SetActive(false);
			heroTexture.gameObject.SetActive(true);
			heroNameLabel.text = hero.NameSimpleText;
			
			ArtResManager.LoadHeroImage(hero.SpriteNameText, heroTexture, true, 1);
			
			if(HeroDispatch.DiapatchPossibility(hero, null) == HerpDispatchPossibility.undispatchable)
			{
				forbiddenSprite.gameObject.SetActive(true);
			}
			else
			{
				forbiddenSprite.gameObject.SetActive(false);
			}
		}
		else
		{
			noHeroSprite.gameObject.SetActive(true);
			heroTexture.gameObject.SetActive(false);
			forbiddenSprite.gameObject.SetActive(false);
			heroNameLabel.text = string.Empty;
		}
	}
	
	public void ItemOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// The click checks both NONE and the dictionary before opening anything.
		if(mHeroId != HeroId.NONE)
		{
			Hero hero = null;
			if(GameSystem.Heros.TryGetValue(mHeroId, out hero))
			{
				UISystem.ShowHeroDescDialog(hero, 0);
			}	
		}
	}
}
