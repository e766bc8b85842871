/*
 * Five-button variant of SaveDialog. Each button reports the integer in the clicked object's Tag
 * component to one shared callback. One id can be marked disabled, which ignores its clicks and
 * grays its label. ClearCallback resets the callback and the disabled id together.
 */
using UnityEngine;

public class SaveDialog5Btn : SaveDialog
{
	public UILabel buttonLabel1;
	public UILabel buttonLabel2;
	public UILabel buttonLabel3;
	public UILabel buttonLabel4;
	public UILabel buttonLabel5;
	
	protected System.Action<int> btnCallback;
	
	/// <summary>
	/// A value of -100 means no button is disabled.
	/// </summary>
	private int disableBtnId = -100;
	
	public void SetButton1Text(string text)
	{
		buttonLabel1.text = text;
	}
	
	public void SetButton2Text(string text)
	{
		buttonLabel2.text = text;
	}
	
	public void SetButton3Text(string text)
	{
		buttonLabel3.text = text;
	}
	
	public void SetButton4Text(string text)
	{
		buttonLabel4.text = text;
	}
	
	public void SetButton5Text(string text)
	{
		buttonLabel5.text = text;
	}
	
	public void SetButtonCallback(System.Action<int> callback)
	{
		btnCallback = callback;
	}
	
	public void ButtonCallback(GameObject button)
	{
		if (btnCallback != null)
		{
			int btnId = button.GetComponent<GOLib.Common.Tag>().intValue;
			if(btnId != disableBtnId)
			{
				btnCallback(btnId);
			}
		}
	}
	
	protected override void ClearCallback()
	{
		base.ClearCallback();
		btnCallback = null;
		disableBtnId = -100;
	}
	
	public void DisableButton(int buttonIndex)
	{
		disableBtnId = buttonIndex;
		// All labels are reset to green first, so only the latest disabled button stays gray. An
		// index outside 1 to 5 grays no label but still blocks clicks with that id.
		buttonLabel1.color = Constant.green_font_color;
		buttonLabel2.color = Constant.green_font_color;
		buttonLabel3.color = Constant.green_font_color;
		buttonLabel4.color = Constant.green_font_color;
		buttonLabel5.color = Constant.green_font_color;
		
		switch (disableBtnId)
		{
		case 1:
			buttonLabel1.color = Color.gray;
			break;
		case 2:
			buttonLabel2.color = Color.gray;
			break;
		case 3:
			buttonLabel3.color = Color.gray;
			break;
		case 4:
			buttonLabel4.color = Color.gray;
			break;
		case 5:
			buttonLabel5.color = Color.gray;
			break;
		}
	}
}
