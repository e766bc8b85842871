/*
 * A button for one building in a quick-build list. Setting Building shows its name, and IsChoosed
 * switches the background sprite and name color. A click marks the item chosen and passes it to
 * the building UI.
 */
using UnityEngine;

public class QuickBuildingItem : MonoBehaviour
{
	public UILabel nameLabel;
	public UISprite backgroundSprite;
	
	Building building;
	public Building Building
	{
		get
		{
			return building;
		}
		set
		{
			// The building must be non-null, since its name is read at once.
			building = value;
			nameLabel.text = building.NameText;
		}
	}
	
	bool isChoosed;
	public bool IsChoosed
	{
		get
		{
			return isChoosed;
		}
		set
		{
			isChoosed = value;
			
			string sprName = value ? "comp_1007" : "comp_1006";
			backgroundSprite.spriteName = sprName;
			// Colors are given as 0–255 bytes: bright yellow (251,255,0) when chosen, a pale
			// yellow-grey otherwise.
			nameLabel.color = value ? Constant.ColorByteToFloat(251, 255, 0, 255) : Constant.ColorByteToFloat(218, 219, 147, 255);
		}
	}

	public void QuickBuildingItemOnClick()
	{
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		IsChoosed = true;
		UISystem.Instance.buildingUI.QuickBuildingItemOnClick(this);
	}
}
