/*
 * Every SetContent overload ends in the four-argument one. That one shows the icon only when a
 * sprite name is given, sizes it to the sprite's pixels, and then lets AutoDialog lay out the
 * title, text and buttons. The two-string overloads pass an empty sprite name, so their dialogs
 * show no icon.
 */
using UnityEngine;

/// <summary>
/// A dialog describing one thing: its icon, name and description.
/// </summary>
public class DescDialog : AutoDialog
{
	public UISprite iconSprite;

	public override void SetContent(string titleText, string messageText)
	{
		SetContent(string.Empty, titleText, messageText, ConfirmStyle.Yes);
	}

	public override void SetContent(string titleText, string messageText, ConfirmStyle confirmStyle)
	{
		SetContent(string.Empty, titleText, messageText, confirmStyle);
	}

	public virtual void SetContent(string spriteName, string titleText, string messageText, ConfirmStyle confirmStyle)
	{
		iconSprite.gameObject.SetActive(!string.IsNullOrEmpty(spriteName));
		iconSprite.spriteName = spriteName;
		iconSprite.MakePixelPerfect();
		base.SetContent(titleText, messageText, confirmStyle);
	}

	public virtual void SetContent(Resource resource, string spriteName, string titleText, string messageText, ConfirmStyle confirmStyle)
	{
		SetContent(spriteName, titleText, messageText, confirmStyle);
	}
}
