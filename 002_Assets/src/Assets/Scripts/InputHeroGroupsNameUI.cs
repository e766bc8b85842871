/*
 * Edits a hero group name of 1 to 4 characters. A valid name goes to
 * heroGroupUI.SaveCurrentHeroGroupsName and the page closes. Any other length shows an error
 * dialog whose callback clears the field.
 */
using UnityEngine;
using System;
using SimpleJson;

public class InputHeroGroupsNameUI : BaseUI {
	public UIInput heroGroupsNameInput;
	
	public UILabel yesButtonLabel;
	
	void Start ()
	{
		// Channels whose name contains "japan" get a smaller, higher confirm label.
		if(NetworkManager.GetChannelName().Contains("japan"))
		{
			yesButtonLabel.transform.localPosition = new Vector3(0f,10f,0f);
			yesButtonLabel.height = 46;
			yesButtonLabel.fontSize = 38;
		}
		else
		{
			yesButtonLabel.transform.localPosition = new Vector3(0f,4f,0f);
			yesButtonLabel.height = 60;
			yesButtonLabel.fontSize = 58;
		}
	}
	
	public void ButtonConfirmOnClick ()
	{
		// Examples: "a" through "abcd" are saved, while "" or "abcde" show the error.
		if (heroGroupsNameInput.value.Length >= 1 && heroGroupsNameInput.value.Length <= 4) {
			UISystem.Instance.heroGroupUI.SaveCurrentHeroGroupsName(heroGroupsNameInput.value);
			SetPageVisible (false);
		} else {
			UISystem.ShowDialog (LocalizationTool.GetText ("hero_groups_name_length_error"), null, DataClass.DialogStyle.ConfirmStyle.NoButton, DataClass.DialogStyle.XiaoChanStyle.naughty, null, () => {
				heroGroupsNameInput.value = string.Empty;
			});
		}
	}
	
	public void ButtonCLoseOnClick()
	{
		SetPageVisible (false);
	}
	
}
