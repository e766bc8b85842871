/*
 * Lets the player enter a single character to use as the family icon. Longer input brings up an
 * error dialog, and the field is cut to its first character once that dialog's callback runs.
 */
using UnityEngine;
using SimpleJson;

public class InputFamilyIconStringUI : BaseUI {
	public UIInput playerNameInput;

	public void ButtonConfirmOnClick ()
	{
		if (playerNameInput.value.Length > 1) {
			UISystem.ShowDialog (LocalizationTool.GetText ("family_icon_string_length_error"), null, DataClass.DialogStyle.ConfirmStyle.NoButton, DataClass.DialogStyle.XiaoChanStyle.naughty, null, delegate() {
				playerNameInput.value = playerNameInput.value[0].ToString();
			});
			
		} else {
			// Empty input also passes the check above and is stored here.
			UISystem.Instance.familyUI.SelectedFamilyIconString = playerNameInput.value;
			UISystem.Instance.familyUI.SelectedFamilyIconId = 999999;
			SetPageVisible (false);
			UISystem.Instance.headIconChoosingUI.SetPageVisible(false);
		}
	}
	
	public void ButtonCLoseOnClick()
	{
		SetPageVisible (false);
	}
	
}
