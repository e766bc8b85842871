/*
 * Tab button for one hero group: setting Index or HeroGroupName relabels both the pressed and
 * unpressed labels, and a click switches the group UI to this index.
 */
using UnityEngine;

public class HeroGroupButtonItem : MonoBehaviour 
{
	public UILabel pressedLabel;
	public UILabel unpressedLabel;
	public UIButtonStateEx button;
	
	int index;
	string heroGroupName = string.Empty;
	
	public int Index
	{
		get{ return index; }
		set
		{
			index = value;
			RefreshLabel();
		}
	}
	
	public string HeroGroupName
	{
		get{ return heroGroupName; }
		set
		{
			heroGroupName = value;
			RefreshLabel();
		}
	}
	
	void RefreshLabel()
	{
		// A null or empty name falls back to a numbered default shown 1-based, so index 0 reads as
		// group 1.
		if(string.IsNullOrEmpty(heroGroupName))
		{
			pressedLabel.text = string.Format(LocalizationTool.GetText("default_hero_group_name_"), (index+1));
			unpressedLabel.text = string.Format(LocalizationTool.GetText("default_hero_group_name_"), (index+1));
		}
		else
		{
			pressedLabel.text = heroGroupName;
			unpressedLabel.text = heroGroupName;
		}
	}
	
	public void ItemOnClick()
	{		
		UISystem.Instance.heroGroupUI.SwitchToHeroGroup(index, true);
	}
}
