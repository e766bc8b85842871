/*
 * Shows a head icon either as an atlas sprite or as a loaded texture, sized by the scale that
 * HeadIconChoosingUI.TranslateHeadIconId returns. Setting HeadIconId or HeroId redraws the icon
 * immediately, and the hero path always uses the texture.
 */
using UnityEngine;

public class HeadIconForScaleItem : MonoBehaviour
{
    public UISprite iconSprite;
    public UITexture iconTexture;

    int headIconId = 0;
    int heroId = 0;

    public int HeadIconId
    {
        get
        {
            return headIconId;
        }
        set
        {
            headIconId = value;
            UpdateIcon();
        }
    }

    public int HeroId
    {
        get
        {
            return heroId;
        }
        set
        {
            heroId = value;
            UpdateHeroIcon();
        }
    }

    public void UpdateIcon()
    {
        int type;
        UIAtlas atlas;
        string iconName;
        float scale;
        HeadIconChoosingUI.TranslateHeadIconId(headIconId, out iconName, out atlas, out scale, out type);
        // Type 2 or a missing atlas takes the texture path, which passes the scale to the loader.
        if (type == 2 || atlas == null)
        {
            iconSprite.gameObject.SetActive(false);
            iconTexture.gameObject.SetActive(true);
            Hero.LoadHeroImageScalable(iconName, iconTexture, true, scale);
        }
        else if (type == 1 || type == 3 || type == 4)
        {
            iconSprite.gameObject.SetActive(true);
            iconTexture.gameObject.SetActive(false);
            iconSprite.atlas = atlas;
            iconSprite.spriteName = iconName;
            // Native size first, then scaled: a 64×40 sprite with scale 0.5 becomes 32×20;
            // Convert.ToInt32 rounds rather than truncates.
            iconSprite.MakePixelPerfect();
            iconSprite.width = System.Convert.ToInt32(iconSprite.width * scale);
            iconSprite.height = System.Convert.ToInt32(iconSprite.height * scale);
        }
        else
        {
            // Unknown types fall back to the Civilian worker's sprite in the returned atlas,
            // unscaled.
            iconSprite.gameObject.SetActive(true);
            iconTexture.gameObject.SetActive(false);
            iconSprite.atlas = atlas;
            iconSprite.spriteName = GameSystem.Workers[WorkerId.Civilian].SpriteNameText;
            iconSprite.MakePixelPerfect();
            Debug.LogWarning("HeadIconForScaleItem -> UpdateIcon : invalid 'type'");
        }
    }

    public void UpdateHeroIcon()
    {
        iconSprite.gameObject.SetActive(false);
        iconTexture.gameObject.SetActive(true);
        // A zero id is replaced by 1000 and stored, so HeroId reads 1000 afterwards.
        if (heroId == 0)
        {
            heroId = 1000;
        }
        Hero.LoadHeroImageScalable(GameSystem.Heros[(HeroId)heroId].SpriteNameText, iconTexture, true, 1f);
    }
}
