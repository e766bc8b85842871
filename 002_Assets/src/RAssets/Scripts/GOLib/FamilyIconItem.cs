/*
 * Shows a family icon the same way FamilyIconContent does, but without the outline or text, and
 * adds a click handler. On click, a normal icon id becomes the family UI's selected icon and the
 * chooser closes, while id 999999 opens the icon string input page.
 */
using UnityEngine;


public class FamilyIconItem : MonoBehaviour {
	
	public UISprite iconSprite;
	public UILabel iconLabel;
	
	private int familyIconId;
	
	public int FamilyIconId{
		get{
			return familyIconId;
		}
	}
	
	/// <summary>
	/// Target size for the side chosen by baseOnWidth; the other side follows the atlas sprite's
	/// aspect ratio.
	/// </summary>
	public int length = 82;
	
	public bool baseOnWidth = true;
	
	public void Reset(int iconId){
		familyIconId = iconId;
		if(familyIconId !=999999){
			iconSprite.gameObject.SetActive(true);
			iconLabel.gameObject.SetActive(false);
			string spriteName;
			HeadIconChoosingUI.TranslateFamilyIconId(iconId,out spriteName);
			iconSprite.spriteName = spriteName;
			if(iconSprite.GetAtlasSprite() == null){
				HeadIconChoosingUI.TranslateFamilyIconId(0,out spriteName);
				iconSprite.spriteName = spriteName;
			}
			
			int originWidth = iconSprite.GetAtlasSprite().width;
			int originHeight = iconSprite.GetAtlasSprite().height;
			
			float length = 1;
			if(baseOnWidth){
				length = (float)this.length*originHeight/originWidth;
				iconSprite.width = this.length;
				iconSprite.height = (int)length;
			}else{
				length = (float)this.length*originWidth/originHeight;
				iconSprite.height = this.length;
				iconSprite.width = (int)length;
			}
		}else{
			iconSprite.gameObject.SetActive(false);
			iconLabel.gameObject.SetActive(true);
		}
		
	}
	
	public void ItemOnClick() {
		if(familyIconId != 999999){
			UISystem.Instance.familyUI.SelectedFamilyIconId = familyIconId;
			UISystem.Instance.headIconChoosingUI.SetPageVisible(false);
		}else{
			UISystem.Instance.inputFamilyIconStringUI.SetPageVisible(true);
		}
		
	}
}
