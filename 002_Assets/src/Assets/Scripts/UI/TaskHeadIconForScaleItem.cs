/*
 * Fits a head icon, taken from an atlas sprite or a loaded hero texture, into a box. One side is
 * fixed at the sprite's first-seen width or height, and the other side is scaled to keep the
 * image's proportions.
 */
using GOLib;
using UnityEngine;

public class TaskHeadIconForScaleItem : MonoBehaviour {
    public UISprite iconSprite;
    public UITexture iconTexture;
    public bool baseOnWidth = false;

    /// <summary>
    /// Read from iconSprite on the first Reset and reused for both the sprite and the texture.
    /// </summary>
    int originalLength;
    bool isInited = false;

    private void Init()
    {
        if(!isInited)
        {
            if (baseOnWidth)
            {
                originalLength = iconSprite.width;
            }
            else
            {
                originalLength = iconSprite.height;
            }
            isInited = true;
        }
    }

    public void Reset(string spriteName, UIAtlas atlas)
    {
        Init();
        int width = 0;
        int height = 0;

        UIWidget widget;
        if (atlas != null)
        {
            iconSprite.gameObject.SetActive(true);
            iconTexture.gameObject.SetActive(false);

            iconSprite.atlas = atlas;
            iconSprite.spriteName = spriteName;

            if (iconSprite.GetAtlasSprite() != null)
            {
                width = iconSprite.GetAtlasSprite().width;
                height = iconSprite.GetAtlasSprite().height;
            }
            else
            {
                // A sprite name missing from the atlas falls back to a square of the original
                // length.
                width = originalLength;
                height = originalLength;
            }
            widget = iconSprite;
        }
        else
        {
            iconSprite.gameObject.SetActive(false);
            iconTexture.gameObject.SetActive(true);
            ArtResManager.LoadHeroImage(spriteName, iconTexture);
            // Textures are treated as square, so the texture widget gets originalLength on both
            // sides.
            width = originalLength;
            height = originalLength;
            widget = iconTexture;
        }

        if (baseOnWidth)
        {
            widget.width = originalLength;
            widget.height = System.Convert.ToInt32(height * originalLength / System.Convert.ToSingle(width));
        }
        else
        {
            widget.height = originalLength;
            // Example: originalLength 100 and a 50 by 80 sprite give height 100 and width 62.5,
            // which Convert.ToInt32 rounds half to even, giving 62. A zero height makes the
            // quotient non-finite, and Convert.ToInt32 then throws OverflowException.
            widget.width = System.Convert.ToInt32(width * originalLength / System.Convert.ToSingle(height));
        }
    }
}
