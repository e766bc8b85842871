/*
 * Draws a family emblem with an outline. For any icon id other than 999999 it shows the atlas
 * sprite, falls back to icon 0 when that sprite is missing, and scales it so one side equals
 * iconLength. For 999999 it hides the sprite and shows the first character of pIconString instead.
 * The outline sprite is set in every case.
 */
using UnityEngine;

public class FamilyIconContent : MonoBehaviour
{
    public UISprite iconSprite;
    public UISprite outlineSprite;
    public UILabel iconLabel;

    public UISprite[] dynamicSprites;

    public int iconLength = 82;
    public bool baseOnWidth = true;

    void Start()
    {
        // Replaces any inspector-set list, so only the outline sprite receives the dynamically
        // provided family atlas.
        dynamicSprites = new UISprite[] { outlineSprite };
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Family, this.gameObject, dynamicSprites);
    }

    public void Reset(int familyIconId, int familyIconOutlineId, string pIconString = "")
    {
        if (familyIconId != 999999)
        {
            iconSprite.gameObject.SetActive(true);
            iconLabel.gameObject.SetActive(false);
            string spriteName;
            HeadIconChoosingUI.TranslateFamilyIconId(familyIconId, out spriteName);
            iconSprite.spriteName = spriteName;
            if (iconSprite.GetAtlasSprite() == null)
            {
                HeadIconChoosingUI.TranslateFamilyIconId(0, out spriteName);
                iconSprite.spriteName = spriteName;
            }

            // Defaults of 1 keep the ratio finite if even the fallback sprite is absent.
            int originWidth = 1;
            int originHeight = 1;
            if (iconSprite.GetAtlasSprite() != null)
            {
                originWidth = iconSprite.GetAtlasSprite().width;
                originHeight = iconSprite.GetAtlasSprite().height;
            }


            float length = 1;
            // Example with iconLength 82 and a 100x50 atlas sprite: width becomes 82 and height
            // 82*50/100 = 41. The cast truncates, so 82*33/100 = 27.06 becomes 27.
            if (baseOnWidth)
            {
                length = (float)iconLength * originHeight / originWidth;
                iconSprite.width = iconLength;
                iconSprite.height = (int)length;
            }
            else
            {
                length = (float)iconLength * originWidth / originHeight;
                iconSprite.height = iconLength;
                iconSprite.width = (int)length;
            }
        }
        else
        {
            iconSprite.gameObject.SetActive(false);
            iconLabel.gameObject.SetActive(true);
            // Shows at most one character; a null or empty string clears the label.
            iconLabel.text = string.IsNullOrEmpty(pIconString) ? string.Empty : pIconString.Substring(0, Mathf.Min(pIconString.Length, 1));
        }
        string outlineName;
        HeadIconChoosingUI.TranslateFamilyIconOutlineId(familyIconOutlineId, out outlineName);
        this.outlineSprite.spriteName = outlineName;
    }
}
