/*
 * Shows a selectable head icon as either an atlas sprite or a texture, and on click passes
 * HeadIconId to playerInfoUI.ChangeMyIcon.
 */
using UnityEngine;

public class HeadIconItem : MonoBehaviour
{
    public UISprite iconSprite;
    public UITexture iconTexture;

    int headIconId = 0;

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

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ButtonOnClick()
    {
        UISystem.Instance.playerInfoUI.ChangeMyIcon(HeadIconId);
    }

    public void UpdateIcon()
    {
        int type;
        UIAtlas atlas;
        string iconName;
        float scale;
        HeadIconChoosingUI.TranslateHeadIconId(headIconId, out iconName, out atlas, out scale, out type);
        if (type == 2 || atlas == null)
        {
            iconSprite.gameObject.SetActive(false);
            iconTexture.gameObject.SetActive(true);
            // Unlike HeadIconForScaleItem, textures here always load at scale 1.
            Hero.LoadHeroImageScalable(iconName, iconTexture, true, 1f);
        }
        else if (type == 1 || type == 3 || type == 4)
        {
            iconSprite.gameObject.SetActive(true);
            iconTexture.gameObject.SetActive(false);
            iconSprite.atlas = atlas;
            iconSprite.spriteName = iconName;
            iconSprite.MakePixelPerfect();
            // The cast truncates: width 75 with scale 0.5 gives 37.
            iconSprite.width = (int)(iconSprite.width * scale);
            iconSprite.height = (int)(iconSprite.height * scale);
        }
        else
        {
            // Unknown types hide both widgets instead of showing a fallback.
            iconSprite.gameObject.SetActive(false);
            iconTexture.gameObject.SetActive(false);
        }
    }
}
