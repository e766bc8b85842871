/*
 * Loads a hero image into the texture by the item's sprite name, then applies the item's scale and
 * position offset; a null item leaves the icon unchanged.
 */
using UnityEngine;

public class HeroIconItem : BaseIconItem {

	#region Public Api
	public UITexture iconTexture;
	
	public override void RefreshIcon(BaseAdaptedItemData pItem){
		
		if(pItem != null)
		{
            Hero.LoadHeroImageScalable(pItem.SpriteName, iconTexture);
			transform.localPosition = pItem.IconPositionOffset;
			transform.localScale	= pItem.IconScale;
			transform.localPosition = pItem.IconPositionOffset;
		}
	}
	#endregion	
}
