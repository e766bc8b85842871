/*
 * Shows one family icon outline choice, sized to a fixed length on one axis while keeping the
 * sprite's aspect ratio. Reset sets the sprite name and scales at once if the atlas is present.
 * Otherwise scaling waits until the dynamic atlas provider calls SetScaleAfterAtlasLoaded.
 * Clicking stores the outline id on the family UI and hides the chooser.
 */
using UnityEngine;

public class FamilyIconOutlineItem : MonoBehaviour 
{
	/// <summary>
	/// The outline sprite.
	/// </summary>
	public UISprite outlineSprite;

    public UISprite[] dynamicSprites;
    private int familyIconOutlineId;

    private bool mNeedSetScaleAfterAtlasLoaded = false;

    public int FamilyIconOutlineId
    {
        get { return familyIconOutlineId; }
    }

	public int length = 100;
	public bool baseOnWidth = true;

    private void Start()
    {
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Family, gameObject, dynamicSprites, SetScaleAfterAtlasLoaded);
    }

	/// <summary>
	/// Reset the specified iconOutlineId.
	/// </summary>
	/// <param name="iconOutlineId">Icon outline identifier.</param>
	public void Reset(int iconOutlineId)
	{
        familyIconOutlineId = iconOutlineId;
		string iconOutlineString = string.Empty;
		HeadIconChoosingUI.TranslateFamilyIconOutlineId(iconOutlineId, out iconOutlineString);
		outlineSprite.spriteName = iconOutlineString;

        if (outlineSprite.atlas == null)
        {
            mNeedSetScaleAfterAtlasLoaded = true;
        }
        else
        {
            mNeedSetScaleAfterAtlasLoaded = false;

            SetScale();
        }
	}

    private void SetScale()
    {
        // If the name is not in the atlas, falls back to the outline for id 0 so that its width
        // and height can be read.
        if (outlineSprite.GetAtlasSprite() == null)
        {
            string iconOutlineString = string.Empty;
            HeadIconChoosingUI.TranslateFamilyIconOutlineId(0, out iconOutlineString);
            outlineSprite.spriteName = iconOutlineString;
        }

        int width = outlineSprite.GetAtlasSprite().width;
        int height = outlineSprite.GetAtlasSprite().height;

        float ratio = 1f;

        if (baseOnWidth)
        {
            // With length 100 and an 80x120 sprite, this gives width 100 and height 150. With
            // baseOnWidth false, it gives height 100 and width 66, because the cast truncates
            // 66.67.
            ratio = (float)length * height / width;
            outlineSprite.width = length;
            outlineSprite.height = (int)ratio;
        }
        else
        {
            ratio = (float)length * width / height;
            outlineSprite.height = length;
            outlineSprite.width = (int)ratio;
        }
    }

    private void SetScaleAfterAtlasLoaded()
    {
        // Only a Reset that found no atlas leaves this flag set, so an atlas load after an already
        // scaled Reset changes nothing.
        if (mNeedSetScaleAfterAtlasLoaded)
        {
            SetScale();

            mNeedSetScaleAfterAtlasLoaded = false;
        }
    }

	/// <summary>
	/// Raises the item on click event.
	/// </summary>
	public void ItemOnClick()
	{
		UISystem.Instance.familyUI.SelectedFamilyIconOutlineId = familyIconOutlineId;
		UISystem.Instance.headIconChoosingUI.SetPageVisible(false, 0, 0);
	}
}
