/*
 * Draws a hero-soul icon: a hero portrait plus top and bottom frame sprites chosen by the hero's
 * quality. RefreshIcon takes the hero id from an adapted item and also applies its scale and
 * offset. RefreshHeroSoulIcon takes an id directly and leaves the transform alone. Both look the
 * id up in GameSystem.Heros, and an unknown id falls back to the default portrait and the first
 * frame sprites. mCachedMaterial is passed to the loader by reference on every call, so whatever
 * material the loader stores there is kept for the next refresh.
 */
using UnityEngine;

public class HeroSoulIconItem : BaseIconItem {

	#region Public Api
	public UISprite					soulHighlightSprite;

	public UISprite					soulBackgroundSprite;

	public UITexture				heroTexture;

	private HeroId					mHeroId;

	private Hero					mHero;

    private Material mCachedMaterial;
    public override void RefreshIcon(BaseAdaptedItemData pItem){
		
		if(pItem == null) return;
		
		// The adapted item's ItemId is read as a HeroId.
		mHeroId = (HeroId)pItem.ItemId;
		
		mHero = null;
		
		if(GameSystem.Heros.TryGetValue(mHeroId,out mHero))
		{
            Hero.LoadHeroImageForHeroSoul(GameSystem.Heros[mHeroId].SpriteNameText, heroTexture, ref mCachedMaterial);

            // Quality counts from 1, so quality 1 uses entry 0 and quality 3 uses entry 2.
            soulHighlightSprite.spriteName = Constant.soulTopSpriteNameArray[mHero.HeroData.Quality-1];
		
			soulBackgroundSprite.spriteName = Constant.soulBottomSpriteNameArray[mHero.HeroData.Quality-1];
		}
		else
		{
            Hero.LoadHeroImageForHeroSoul(ArtResManager.default_hero_sprite_name, heroTexture, ref mCachedMaterial);

            soulHighlightSprite.spriteName = Constant.soulTopSpriteNameArray[0];
		
			soulBackgroundSprite.spriteName = Constant.soulBottomSpriteNameArray[0];
		}
		
		
		transform.localScale	= pItem.IconScale;

        transform.localPosition = pItem.IconPositionOffset;
	}
    public void RefreshHeroSoulIcon(HeroId whichId)
    {
        mHeroId = whichId;

        mHero = null;

        if (GameSystem.Heros.TryGetValue(mHeroId, out mHero))
        {
            Hero.LoadHeroImageForHeroSoul(GameSystem.Heros[mHeroId].SpriteNameText, heroTexture, ref mCachedMaterial);

            soulHighlightSprite.spriteName = Constant.soulTopSpriteNameArray[mHero.HeroData.Quality - 1];

            soulBackgroundSprite.spriteName = Constant.soulBottomSpriteNameArray[mHero.HeroData.Quality - 1];
        }
        else
        {
            Hero.LoadHeroImageForHeroSoul(ArtResManager.default_hero_sprite_name, heroTexture, ref mCachedMaterial);

            soulHighlightSprite.spriteName = Constant.soulTopSpriteNameArray[0];

            soulBackgroundSprite.spriteName = Constant.soulBottomSpriteNameArray[0];
        }
    }
	#endregion
}
