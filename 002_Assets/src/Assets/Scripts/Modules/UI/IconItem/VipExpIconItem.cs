/*
 * Shows a sprite icon: for a non-null item it sets the atlas and sprite at native size, then puts
 * the item's scale and position offset on this object.
 */
using UnityEngine;

public class VipExpIconItem : BaseIconItem {

	#region Public API
	public UISprite iconSprite;
	
	public override void RefreshIcon(BaseAdaptedItemData pItem){
		
		if(pItem != null)
		{
			iconSprite.atlas = pItem.Atlas;
         	iconSprite.spriteName = pItem.SpriteName; 
			
			iconSprite.MakePixelPerfect();
			transform.localScale	= pItem.IconScale;
			transform.localPosition = pItem.IconPositionOffset;
		}

	}

	#endregion
}
