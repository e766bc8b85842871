/*
 * Shows a sprite icon at native size from the item's atlas and sprite, scales this object, and
 * applies the position offset to the separate scale transform rather than to this one.
 */
using UnityEngine;

public class SoldierIconItem : BaseIconItem {

	#region Public API
	public UISprite iconSprite;
	
	public Transform scale;
	
	public override void RefreshIcon(BaseAdaptedItemData pItem){
		
		if(pItem != null)
		{
			iconSprite.atlas = pItem.Atlas;
         	iconSprite.spriteName = pItem.SpriteName; 
			
			iconSprite.MakePixelPerfect();
			
			transform.localScale	= pItem.IconScale;
			scale.localPosition = pItem.IconPositionOffset;
		}

	}

	#endregion
}
